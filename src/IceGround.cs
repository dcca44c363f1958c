/*
 * Four triggers manage an ice stretch. haveTrigger arms startTrigger and endTrigger and makes the
 * ground solid, while nohaveTrigger disarms them and lets the ground pass through. startTrigger
 * takes control from the car and, 1 s later, makes the dinosaur nervous. endTrigger restores
 * control and makes the ground pass-through again.
 */
using UnityEngine;

public class IceGround : MonoBehaviour {

	public GameObject haveTrigger;
	public GameObject nohaveTrigger;
	//减速
	public GameObject startTrigger;
	//加速
	public GameObject endTrigger;
	//背景
	public GameObject ground;
	//司机
	private ClampCar _clampCar;

	void Start () {
		
		Collider2DEvent.Get (haveTrigger).Event_TriggerEnter2D += (GameObject go, Collider2D other) => {
			if (other.tag == "Player") {
				if (_clampCar == null) {
					// The car is cached from whichever arming trigger it hits first. The start and
					// end handlers rely on this, so the car must pass haveTrigger or nohaveTrigger
					// before them.
					_clampCar = other.GetComponent<ClampCar>();
				}
				startTrigger.collider2D.enabled = true;
				endTrigger.collider2D.enabled = true;
				ground.GetComponent<PolygonCollider2D>().isTrigger = false;
			}
		};

		Collider2DEvent.Get (nohaveTrigger).Event_TriggerEnter2D += (GameObject go, Collider2D other) => {
			if (other.tag == "Player") {
				if (_clampCar == null) {
					_clampCar = other.GetComponent<ClampCar>();
				}
				startTrigger.collider2D.enabled = false;
				endTrigger.collider2D.enabled = false;
				ground.GetComponent<PolygonCollider2D>().isTrigger = true;
			}
		};

		Collider2DEvent.Get (startTrigger).Event_TriggerEnter2D += (GameObject go, Collider2D other) => {
			if (other.tag == "Player") {
				// Disabling it on the first hit means the loss of control fires once per arming by
				// haveTrigger.
				startTrigger.collider2D.enabled = false;
				_clampCar.CarLoseControl ();
				App.MgrTool.YieldMethod (1f, () => {
					DinosaurAnimation._instance.DinosaurNervous ();
					App.MgrAudio.Play ("magic-effect_snow", false, 1f, 1f);
				});
			}
		};

		Collider2DEvent.Get (endTrigger).Event_TriggerEnter2D += (GameObject go, Collider2D other) => {
			if (other.tag == "Player") {
				_clampCar._wheelParticle.Play ();
				endTrigger.collider2D.enabled = false;
				// Control is handed back by setting the state directly, and the wheel particles
				// restart.
				_clampCar._ControlState = BaseCar.ControlState.PlayerControl;
				ground.GetComponent<PolygonCollider2D>().isTrigger = true;
			}
		};
	}
}
