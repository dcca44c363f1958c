/*
 * CollectionMove is a coroutine that carries a collected item into the object tagged CarBag. It
 * stops physics, parents the item to the bag, and tweens its position and scale. At the same time,
 * the child sprite hops up and then drops. After about 1 s it plays a sound, hides the sprite and
 * spawns effect at the bag. Both are destroyed 3 s later.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class Collection : MonoBehaviour {

    public GameObject spriteObject;         //被收集物子物体 
    public GameObject glitter;              //闪光动画
    public GameObject effect;               //粒子特效
    public float afterScale = 1f;           //收集后缩放的尺寸
    public int afterOrde = 50;              //收集后的sortingOrder
    GameObject targetObject;            //碗的引用

    public IEnumerator CollectionMove()
    {
        if (spriteObject == null) spriteObject = transform.GetChild(0).gameObject;  //获取子物体
        if (glitter != null) glitter.SetActive(false); //关闭星星闪烁动画
        if (rigidbody2D != null)
        {
            rigidbody2D.isKinematic = true;     //关闭物理控制
        }
        gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);     //转向前，不然被收集物会转身来   
        targetObject = GameObject.FindGameObjectWithTag("CarBag");          //获取挂挂车箱的位置
        gameObject.transform.parent = targetObject.transform;
        gameObject.transform.localScale = Vector2.one;

        // The sprite rises 5 units in 0.5 s, then drops 4.5, so it ends 0.5 above where it
        // started.
        iTween.MoveBy(spriteObject, iTween.Hash("y", 5f, "time", 0.5f, "easeType", iTween.EaseType.easeOutQuad));
        MyTween.PositionPlay(gameObject, 1, Vector3.zero, UITweener.Method.EaseIn);
        TweenScale.Begin(gameObject, 1, new Vector2(afterScale,afterScale));

        yield return new WaitForSeconds(0.5f);

        // The sorting order is raised only for the downward half of the hop.
        spriteObject.GetComponent<SpriteRenderer>().sortingOrder = afterOrde;
        iTween.MoveBy(spriteObject, iTween.Hash("y", -4.5, "time", 0.5f, "easeType", iTween.EaseType.easeInCubic));
        yield return new WaitForSeconds(0.5f);
		
		App.MgrAudio.MultPlay("gem_incar",1f,1f);
        spriteObject.GetComponent<SpriteRenderer>().enabled = false;

        // The effect is parented to the bag so it follows it until it is destroyed along with the
        // item.
        GameObject fx = (GameObject)Instantiate(effect, targetObject.transform.position, Quaternion.identity);
        fx.transform.parent = targetObject.transform;
        gameObject.transform.parent = targetObject.transform;
        yield return new WaitForSeconds(3f);
        Destroy(fx);
        Destroy(gameObject);   
    }
}
