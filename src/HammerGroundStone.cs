/*
 * Runs a breakable ground stone. A click on the stone tells the hammer car where to strike, and
 * the hammer's hit scatters the rubble and frees the gems. The click handler arms the hit trigger,
 * so the two steps must happen in that order.
 */
using UnityEngine;

public class HammerGroundStone : MonoBehaviour {
    public GameObject stonesP;//烂石资源单位
    public Rigidbody2D[] stones;//烂石个数
    public int hammerRot;
    public GameObject trigger;//触发器
    public GemItem[] gemItem;
    private HammerCar _hammerCar;
    public ParticleSystem _ps;
    public FingerTipClick _FTC;

    void Start() {
        if (_FTC) {
            StartCoroutine(_FTC.FingerTipShow(0));
        }
        // The object tagged Player must carry a HammerCar, because the click handler calls it
        // without a check.
        _hammerCar = GameObject.FindGameObjectWithTag("Player").GetComponent<HammerCar>();
        UIEventListener.Get(stonesP).onClick += delegate(GameObject go) {
            App.MgrAudio.Play("touch_blinking");
            App.MgrTool.TweenShake(stonesP);
            // Disabling the collider keeps later clicks from re-targeting the car, and the hit
            // trigger is only activated after this point.
            stonesP.collider2D.enabled = false;
            _hammerCar.GetTargetStonePosition(stonesP.transform.position.x, hammerRot);
            if (_FTC) {
                _FTC.FingerTipDisapperar();
            }
            trigger.SetActive(true);
        };
        Collider2DEvent.Get(trigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
            if (other.name == "Hammer") {
                App.MgrAudio.Play("rock_hit_1");
                _ps.Play();
                stonesP.GetComponent<SpriteRenderer>().enabled = false;
                for (int i = 0; i < stones.Length; i++) {
                    // Switching off kinematic lets physics move each fragment before the push is
                    // applied.
                    stones[i].rigidbody2D.isKinematic = false;
                    stones[i].rigidbody2D.AddForce(new Vector2(Random.Range(1, 2) * 40, Random.Range(-1, -5) * 100));
                }
                App.MgrAudio.Play("rock_creak_2");
                for (int i = 0; i < gemItem.Length; i++) {
                    gemItem[i].rigidbody2D.isKinematic = false;
                    gemItem[i].GemCanClick();
                }
                // The fragments start fading half a second after the hit, and each is destroyed
                // one second after that fade begins.
                App.MgrTool.YieldMethod(0.5f, delegate() {
                    StonesDisappear();
                });
            }
        };
    }

    void StonesDisappear() {
        for (int i = 0; i < stones.Length; i++) {
            TweenAlpha.Begin(stones[i].gameObject, 1, 0);
            Destroy(stones[i].gameObject, 1);
        }
    }
}
