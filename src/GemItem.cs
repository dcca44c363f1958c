/*
 * A collectable gem whose sprite and glitter sorting orders can be set together, and which hands a
 * click to its parent Gemstones to run the collection sequence.
 */
using UnityEngine;

public class GemItem : Collection {
    public void ChangeGemOrde(int orde)
    {
        spriteObject.GetComponent<SpriteRenderer>().sortingOrder = orde;
        // The glitter is kept one sorting order above the gem sprite so it draws on top.
        glitter.GetComponent<SpriteRenderer>().sortingOrder = orde + 1;
    }
    public void GemCanClick()
    {
        // Each call adds another click handler to this gem.
        UIEventListener.Get(gameObject).onClick += delegate(GameObject go) {
            App.MgrAudio.Play("item_click_3", false, 1, 1);
            StartCoroutine(transform.parent.GetComponent<Gemstones>().GemsMove(gameObject));
            App.MgrTool.TweenPress(gameObject, 0.2f, 1.2f);
        };
    }
    public void GemMove()
    {
        StartCoroutine(CollectionMove());
    }
}
