/*
 * Sets up a stone wall that the hammer car breaks. After the base trigger wiring, a hammer hit
 * scatters the wall's stones, and reaching the right trigger ends the sequence by rushing the
 * hammer out.
 */
using UnityEngine;

public class HammerStoneWall : HammerEvent {
    public GameObject stonesP;
    public Rigidbody2D[] stones;
    void Start() {
        HammerTriggerEvent();
        Collider2DEvent.Get(stonesP).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
            if (other.name == "Hammer") {
                App.MgrAudio.Play("rock_hit_1");
                // Turning off this collider makes the break happen only once.
                stonesP.collider2D.enabled = false;
                foreach (Rigidbody2D st in stones) {
                    st.rigidbody2D.isKinematic = false;
                    st.AddTorque(Random.Range(-5, 0) * 10);
                }
                // The first two stones are pushed separately from the rest, so stones must hold at
                // least two entries. The rest get 220 to 340 sideways and 100 to 240 upward.
                for (int i = 0; i < 2; i++) {
                    stones[i].AddForce(new Vector2(Random.Range(10, 18) * 10, Random.Range(10, 2) * 10));
                }
                for (int i = 2; i < stones.Length; i++) {
                    stones[i].AddForce(new Vector2(Random.Range(22, 35) * 10, Random.Range(10, 25) * 10));
                }
                App.MgrAudio.RandomPlay(new string[] { "rocks_down_1", "rocks_down_2" });
                App.MgrTool.YieldMethod(1f, delegate() {
                    StonesDisappear();
                });
            }
        };
        Collider2DEvent.Get(RightTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
            if (other.tag == "Player") {
                // All three triggers are switched off, so neither base handler can fire again.
                LeftTrigger.SetActive(false);
                MiddleTrigger.SetActive(false);
                RightTrigger.SetActive(false);
                StartCoroutine(_hammerCar.HammerRushingOut());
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
