/*
 * Lets the hammer car push a stone cart down its rails. After the base trigger wiring, a hammer
 * hit on pushTrigger extends the arm, frees the wheels and shoves the cart, then pulls the chains
 * out.
 */
using UnityEngine;
using System.Collections;

public class PushHammerStoneCar : HammerEvent {
    public GameObject pushTrigger;
    public GameObject stoneCar;
    public GameObject[] wheels;
    void Start() {
        HammerTriggerEvent();
        Collider2DEvent.Get(pushTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
            if (other.name == "Hammer") {
                pushTrigger.SetActive(false);
                // _hammerCar is only set by the base middle-trigger handler, which must have run
                // before this hit.
                TweenRotation.Begin(_hammerCar.arm_A, 0.3f, Quaternion.Euler(0, 0, 20));
                TweenPosition.Begin(_hammerCar.arm_B, 0.3f, new Vector2(3.5f, 0));
                DinosaurAnimation._instance.DinosaurHappy();
                StartCoroutine(PushStoneCar());
            }
        };
    }

    IEnumerator PushStoneCar() {
        for (int i = 0; i < wheels.Length; i++) {
            wheels[i].rigidbody2D.fixedAngle = false;
        }
        stoneCar.rigidbody2D.AddRelativeForce(Vector2.right * 15000);
        App.MgrAudio.Play("rocky_impact_3");
        yield return new WaitForSeconds(0.5f);
        App.MgrAudio.Play("rail_truck_loop");
        // Switching off the left and middle triggers stops the base handlers from moving the
        // chains again. The cart is destroyed four seconds later.
        LeftTrigger.SetActive(false);
        MiddleTrigger.SetActive(false);
        StartCoroutine(_hammerCar.ChainsTakeOut());
        yield return new WaitForSeconds(4f);
        Destroy(stoneCar);
    }
}
