/*
 * Collectible that flies into the car's CarBag. It is reparented under the bag and oriented to
 * match the car, then tweened to the bag's origin while its first child hops up 6 units and falls
 * back. Finally it plays a sound, destroys itself and leaves a one-second effect at the bag.
 */
using UnityEngine;
using System.Collections;

public class TreasureItem : MonoBehaviour {
    GameObject sonObject;
    SpriteRenderer sonSprite;
    Transform targetObject;
    GameObject car;
    public GameObject effect;
    public float afterScale = 1.0f;
    public int afterOrde = 50;

    public string audioName = "item_collect";

    // Use this for initialization
    void Start () {
        sonObject = transform.GetChild(0).gameObject;
        // The car is found by the object name BorerCar, so TreasureItemMove can only run after
        // Start.
        car = GameObject.Find("BorerCar");
    }

    public IEnumerator TreasureItemMove(bool isRot = false) {
        if(isRot) {
            // In rotating mode, the sprite is found among the children and the child's rotation
            // tween is enabled.
            sonSprite = sonObject.GetComponentInChildren<SpriteRenderer>();
            sonObject.GetComponentInChildren<TweenRotation>().enabled = true;
        } else
            sonSprite = sonObject.GetComponent<SpriteRenderer>();

        targetObject = car.transform.Find("CarBag");
        gameObject.transform.parent = targetObject;
        float carScaleX = car.transform.localScale.x;
        float carRotZ = car.transform.localEulerAngles.z;

        // Copying the car's x scale mirrors the item when the car is flipped.
        transform.localScale = new Vector2(carScaleX, 1);
        // A car rotated between 90° and 270° is upside down, so the item is turned 180° to match.
        transform.localRotation = (carRotZ >= 90f && carRotZ < 270f) ? Quaternion.Euler(0, 0, 180) : Quaternion.Euler(0, 0, 0);

        // Waiting zero seconds defers the tweens to the next frame, after the reparenting.
        yield return new WaitForSeconds(0);

        iTween.MoveBy(sonObject, iTween.Hash("y", 6.0f, "time", 0.5f, "easeType", iTween.EaseType.easeOutQuad));
        MyTween.PositionPlay(gameObject, 1.0f, Vector3.zero, UITweener.Method.EaseIn);
        TweenScale.Begin(gameObject, 1.0f, transform.localScale * afterScale);

        yield return new WaitForSeconds(0.5f);

        // The sorting order is raised at the top of the hop, before the item drops into the bag.
        if(sonSprite != null)
            sonSprite.sortingOrder = afterOrde;
        iTween.MoveBy(sonObject, iTween.Hash("y", -6, "time", 0.5f, "easeType", iTween.EaseType.easeInCubic));

        yield return new WaitForSeconds(0.5f);

        App.MgrAudio.MultPlay(audioName);

        // Destroy takes effect at the end of the frame, so the effect below is still spawned.
        Destroy(gameObject);

        GameObject go = (GameObject) Instantiate(effect, targetObject.position, Quaternion.identity);
        go.transform.parent = targetObject;

        Destroy(go, 1);
    }
}
