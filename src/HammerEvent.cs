/*
 * Drives a three-trigger zone for the player's hammer car. Entering the middle trigger sends the
 * chains in with hammerRot and arms the side triggers. Entering the left one pulls the chains out
 * and re-arms the middle. Subclasses call HammerTriggerEvent from Start and attach their own
 * handler to RightTrigger.
 */
using UnityEngine;

public class HammerEvent : MonoBehaviour {
    public GameObject LeftTrigger;
    public GameObject MiddleTrigger;
    public GameObject RightTrigger;
    [HideInInspector]
    public HammerCar _hammerCar;
    public int hammerRot;
    public void HammerTriggerEvent() {
        LeftTrigger.collider2D.enabled = false;
        if (RightTrigger != null) RightTrigger.collider2D.enabled = false;
        Collider2DEvent.Get(LeftTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
            if (other.tag == "Player") {
                LeftTrigger.collider2D.enabled = false;
                MiddleTrigger.collider2D.enabled = true;
                if (RightTrigger != null) RightTrigger.collider2D.enabled = false;
                StartCoroutine(_hammerCar.ChainsTakeOut());
            }
        };
        Collider2DEvent.Get(MiddleTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
            if (other.tag == "Player") {
                // The car is taken from the first player to enter here, and the left handler
                // relies on it. That order holds because HammerTriggerEvent starts with
                // LeftTrigger disabled.
                if (_hammerCar == null) {
                    _hammerCar = other.GetComponent<HammerCar>();
                }
                LeftTrigger.collider2D.enabled = true;
                MiddleTrigger.collider2D.enabled = false;
                if (RightTrigger != null) RightTrigger.collider2D.enabled = true;
                StartCoroutine(_hammerCar.ChainsTakeIn(hammerRot));
            }
        };
    }
}
