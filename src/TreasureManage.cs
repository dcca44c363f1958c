/*
 * Treasure spot that fires once when the Player enters its trigger. It fades the flash, plays a
 * sound and runs one reveal routine chosen by _TreasureKind. Most kinds send each child
 * TreasureItem into the car 0.2 s apart. The coin kinds first enable each item's Animator: the bag
 * scatters its items outward and the box plays its own animator. Bomb instead shrinks the hole,
 * shows the cave and calls AfterCaveShow on the car. The child items are gathered once at Start.
 */
using UnityEngine;
using System.Collections;

public class TreasureManage : MonoBehaviour {
    public TreasureKind _TreasureKind = TreasureKind.Major;
    TreasureItem[] treasureItem;
    public GameObject flash;
    public SkeletonAnimation skeAnim;
    public Animator anim;
    public GameObject hole;
    public GameObject cave;

    // Use this for initialization
    void Start () {
        // By default, GetComponentsInChildren returns only active items.
        treasureItem = transform.GetComponentsInChildren<TreasureItem>();
        Collider2DEvent.Get(gameObject).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
            if(other.tag == "Player") {
                // Disabling the collider ensures the trigger fires only once.
                gameObject.collider2D.enabled = false;

                if(flash != null)
                    TweenAlpha.Begin(flash, 0.3f, 0f);

                App.MgrAudio.MultPlay("gem_incar");

                switch(_TreasureKind) {
                case TreasureKind.Major:
                    DinosaurAnimation._instance.DinosaurHappy();

                    StartCoroutine(TreasuresMove());
                    break;
                case TreasureKind.GoldCion:
                    DinosaurAnimation._instance.DinosaurHappy();

                    StartCoroutine(CionMove());
                    break;
                case TreasureKind.CoinBag:
                    DinosaurAnimation._instance.DinosaurHappy();

                    StartCoroutine(CoinBagBomb());
                    break;
                case TreasureKind.CoinBox:
                    DinosaurAnimation._instance.DinosaurHappy();

                    StartCoroutine(CoinBoxOpen());
                    break;
                case TreasureKind.Bomb:
                    DinosaurAnimation._instance.DinosaurNervous();

                    // The Player object must carry a BorerCar for BombExplosion.
                    StartCoroutine(BombExplosion(other.gameObject));
                    break;
                case TreasureKind.RotationMajor:
                    DinosaurAnimation._instance.DinosaurHappy();

                    StartCoroutine(TreasuresRotateMove());
                    break;
                }
            }
        };
    }

    IEnumerator TreasuresMove() {
        // Items start at 0.2 s intervals. For example, three items start at 0.2, 0.4 and 0.6 s.
        yield return new WaitForSeconds(0.2f);
        for(int i = 0; i < treasureItem.Length; i++) {
            StartCoroutine(treasureItem[i].TreasureItemMove());
            yield return new WaitForSeconds(0.2f);
        }
    }

    IEnumerator CionMove() {
        yield return new WaitForSeconds(0.2f);
        for(int i = 0; i < treasureItem.Length; i++) {
            // Each item must have an Animator in its children; enabling it starts the coin
            // animation.
            treasureItem[i].GetComponentInChildren<Animator>().enabled = true;
            StartCoroutine(treasureItem[i].TreasureItemMove());
            yield return new WaitForSeconds(0.2f);
        }
    }

    IEnumerator CoinBagBomb() {
        skeAnim.state.SetAnimation(0, "animation2", false);

        App.MgrAudio.Play("umbrella_open", false, 1f, 1f);

        yield return new WaitForSeconds(0.13f);

        MyTween.ScalePlay(hole, 0.04f, new Vector2(1.5f, 1.4f), UITweener.Method.EaseOut);

        for(int i = 0; i < treasureItem.Length; i++) {

            // Each item is placed at a radius of 1.5–3 and an angle of i × 40–49°. The 3.14 factor
            // converts degrees to radians. x and y draw separate random values, so the spread is
            // irregular. For example, i = 0 always lands on the +x axis.
            float x = (Random.Range(1.5f, 3.0f) * Mathf.Cos(i * Random.Range(40, 50) * 3.14f / 180));
            float y = (Random.Range(1.5f, 3.0f) * Mathf.Sin(i * Random.Range(40, 50) * 3.14f / 180));
            MyTween.PositionPlay(treasureItem[i].gameObject, 0.04f, new Vector2(x, y), UITweener.Method.EaseOut);

            treasureItem[i].GetComponentInChildren<Animator>().enabled = true;
        }

        yield return new WaitForSeconds(0.2f);

        // TreasuresMove adds its own 0.2 s delay before the first item flies.
        StartCoroutine(TreasuresMove());

        // The bag's Spine object is hidden while the items fly.
        skeAnim.gameObject.SetActive(false);
    }

    IEnumerator CoinBoxOpen() {
        // The box's Animator starts playing its opening.
        anim.enabled = true;
        App.MgrAudio.Play("open_small_wood_box", false, 1f, 1f);
        yield return new WaitForSeconds(0.3f);
        StartCoroutine(CionMove());
    }

    IEnumerator BombExplosion(GameObject go) {
        anim.enabled = true;

        yield return new WaitForSeconds(0.6f);

        // After a 0.6 s wait, the hole shrinks to zero over 0.1 s before the cave appears.
        TweenScale.Begin(hole, 0.1f, new Vector2(0, 0));

        App.MgrAudio.Play("bomb_cartoon", false, 1f, 1f);

        cave.SetActive(true);

        go.GetComponent<BorerCar>().AfterCaveShow();
    }

    IEnumerator TreasuresRotateMove() {
        yield return new WaitForSeconds(0.2f);
        for(int i = 0; i < treasureItem.Length; i++) {
            // Same timing as TreasuresMove, but the items spin on the way.
            StartCoroutine(treasureItem[i].TreasureItemMove(true));
            yield return new WaitForSeconds(0.2f);
        }
    }

    public enum TreasureKind {
        Major,
        GoldCion,
        CoinBox,
        CoinBag,
        Bomb,
        RotationMajor,
    }
}
