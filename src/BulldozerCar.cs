/*
 * Drives a player-controlled bulldozer. Screen touches on either side of the car set a signed
 * drive speed, and FixedUpdate applies it as a translation each physics step. Lifting the finger
 * schedules a coasting state 0.3 s later, unless another touch cancels it first. Each step also
 * keeps the body near upright and re-aims the middle arm segment. CarWorkStart and CarWorkEnd
 * lower and raise the blade, switch the pusher object on or off and cut forward speed to 40
 * percent; while the pusher is active, its collision handlers shove rolling stones and play stone
 * sounds.
 */
using UnityEngine;

public class BulldozerCar : BaseCar
{
	public ParticleSystem smokePs;
	public Animator wheelAnim;
	public GameObject armA;
	public GameObject armB;
	public GameObject armC;
	public GameObject pusher;
	
	/// <summary>
	/// Signed speed set by OnFingerDown: +drivePower to the right, -drivePower to the left. It
	/// keeps its last value after the finger lifts, but CarDynamic only runs while _CarState is
	/// Moving.
	/// </summary>
	private float driveSpeed;
	/// <summary>
	/// Multiplier on forward speed only: 1 normally, 0.4 while the blade is down.
	/// </summary>
	private float speedRatio = 1;

	// Use this for initialization
	void Start ()
	{
		EngineAudioPlay ();
		BorderEvent ();

		CarColliderEvent ();
		//推土机的重心
		rigidbody2D.centerOfMass=cOMofCar.transform.localPosition;
	}

	void CarColliderEvent ()
	{
		// On contact with a RollStone the pusher gives it a small push to the right. The big stone
		// starts a looping sound that the exit handler stops. Other stones play one of three
		// one-shot drag sounds; the integer Random.Range excludes its maximum, so the index is 0
		// to 2.
		Collider2DEvent.Get (pusher).Event_ColliderEnter2D += delegate(GameObject go, Collision2D other) {
			if (other.gameObject.tag == "RollStone") {
				other.gameObject.rigidbody2D.AddForce (Vector2.right * 20);
				if(other.gameObject.name == "BigRollStone")
				{
					App.MgrAudio.Play ("rolling_stone_loop", true, 1, 1);
				}
				else
				{
					string[] str = {"drag_rocks_loop_1","drag_rocks_loop_2","drag_rocks_loop_3"};
					App.MgrAudio.Play (str[UnityEngine.Random.Range(0, 3)], false, 1, 1);
				}
				
			}			
		};

		Collider2DEvent.Get (pusher).Event_ColliderExit2D += delegate(GameObject go, Collision2D other) {
			if (other.gameObject.name == "BigRollStone") {
				App.MgrAudio.Stop("rolling_stone_loop"); 
			}	
		};
	}	


	void FixedUpdate ()
	{
		RotationLimit ();	
		// LookAt points armB at armC, then the fixed Rotate offsets that orientation; repeating
		// this every step keeps armB following armC while armC is tweened.
		armB.transform.LookAt (armC.transform);
		armB.transform.Rotate (new Vector3 (0, 270, -220));	
		CarControlState ();	
	}
	
	void CarControlState ()
	{
		switch (_ControlState) {
		case ControlState.PlayerControl:
			if (_CarState == CarState.Moving) {
				audioEngine.volume=1f;
				CarDynamic ();//车移动
			} else {
				audioEngine.volume=0.5f;
			}
			break;
		case ControlState.SystemControl:
			if (isDestination) {
				// System control only drives forward at drivePower, ignoring driveSpeed and
				// speedRatio, and only while isDestination is set.
				transform.Translate (Vector2.right * drivePower * Time.fixedDeltaTime, Space.Self);			
				wheelAnim.SetInteger ("MoveRatio", 1);
				audioEngine.volume=1f;
			} else {
				audioEngine.volume=0.5f;
			}
			break;
		case ControlState.LoseControl:
			wheelAnim.SetInteger ("MoveRatio", 0);
			audioEngine.volume=0.5f;
			break;		
		}		
	}

	/// <summary>
	/// Invoked by name 0.3 s after the finger lifts; OnFingerDown cancels it, so a quick re-touch
	/// keeps the car in the Moving state.
	/// </summary>
	void CarInertia ()
	{
		_CarState = CarState.Inertia; 
		_CarDirection = CarDirection.None;

		DinosaurAnimation._instance.DinosaurIdle ();
		wheelAnim.SetInteger ("MoveRatio", 0);

		BrakeAudioPlayOne ();
	}

	public void WheelAnimStop ()
	{
		wheelAnim.SetInteger ("MoveRatio", 0);
	}

	void CarDynamic ()
	{		
		// Only forward motion is scaled. With driveSpeed 5 and speedRatio 0.4 the car moves 2
		// units per second and the wheel animation plays at 0.6; reverse ignores the ratio.
		if (driveSpeed > 0) {
			transform.Translate (Vector2.right * driveSpeed * Time.fixedDeltaTime * speedRatio, Space.Self);
			if (speedRatio < 1) {
				wheelAnim.speed = 0.6f;
			} else {
				wheelAnim.speed = 1;
			}
		} else {
			transform.Translate (Vector2.right * driveSpeed * Time.fixedDeltaTime, Space.Self);
			wheelAnim.speed = 1;
		}	

	}

	void OnFingerDown (FingerEvent fingerEvent)
	{		
		// The cancel runs before the guard, so even a touch on UI stops a pending coast.
		CancelInvoke ("CarInertia");
		if (UICamera.currentObject.CompareTag ("UI") || UICamera.currentObject.CompareTag ("PressObj") || _ControlState != ControlState.PlayerControl) {
			return;
		}
		Vector2 mPoint = Camera.main.WorldToScreenPoint (gameObject.transform.position);
		DinosaurAnimation._instance.DinosaurDriveIdle ();
		// A touch at or right of the car's screen x drives right, otherwise left. A relative force
		// of 700 against the new direction, plus a particle burst, fires only when the direction
		// changes.
		if (fingerEvent.Position.x >= mPoint.x) {
			if (_TravelLimit != TravelLimit.NoForward) {
				driveSpeed = drivePower;
				if (_CarDirection != CarDirection.Right) {
					body.rigidbody2D.AddRelativeForce (Vector2.right * -700);
					psLeft.Play ();
				}
				_CarDirection = CarDirection.Right;			
				_CarState = CarState.Moving;	
				wheelAnim.SetInteger ("MoveRatio", 1);			
			}
		} else {
			if (_TravelLimit != TravelLimit.NoBackward) {			
				driveSpeed = -drivePower;
				if (_CarDirection != CarDirection.Left) {
					body.rigidbody2D.AddRelativeForce (Vector2.right * 700);
					psRight.Play ();
				}
				_CarDirection = CarDirection.Left;			
				_CarState = CarState.Moving;	
				wheelAnim.SetInteger ("MoveRatio", -1);
			}
		}		
	}

	void OnFingerUp (FingerEvent fingerEvent)
	{
		if (_ControlState != ControlState.PlayerControl) {
			return;
		}
		if (_CarState == CarState.Moving) {
			// Only a moving car schedules coasting.
			Invoke ("CarInertia", 0.3f);
		}	
	}

	/// <summary>
	/// The z angle is mapped into (-180, 180], so 350 becomes -10. Beyond ±80 degrees a torque
	/// scaled by mass pushes back toward upright. Beyond ±40 the body is also turned directly: at
	/// 50 degrees with a 0.02 s step it turns back 0.7 degrees that step.
	/// </summary>
	void RotationLimit ()
	{		
		float euler = gameObject.transform.rotation.eulerAngles.z;

		if (euler > 180) {
			euler -= 360;
		}

		if (euler > 80 || euler < -80) {
			gameObject.rigidbody2D.AddTorque (-euler * gameObject.rigidbody2D.mass);			
		}
		if (euler > 40 || euler < -40) {
			gameObject.transform.Rotate (0, 0, -euler * Time.fixedDeltaTime * 0.7f, Space.Self);
		}
	}

	public void CarWorkStart ()
	{
		App.MgrAudio.Play ("digger_1_down", false, 1, 1);
		MyTween.RotationPlay (armC, 0.1f, Quaternion.Euler (new Vector3 (0, 0, 90)), UITweener.Method.Linear, UITweener.Style.Once, 0);
		// armA starts after a 0.1 s delay, once armC's 0.1 s rotation has finished.
		speedRatio = 0.4f;
		pusher.SetActive (true);
		MyTween.RotationPlay (armA, 0.2f, Quaternion.Euler (new Vector3 (0, 0, 89)), UITweener.Method.Linear, UITweener.Style.Once, 0.1f);
	}

	public void CarWorkEnd ()
	{
		App.MgrAudio.Play ("digger_1_up", false, 1, 1);
		MyTween.RotationPlay (armA, 0.2f, Quaternion.Euler (new Vector3 (0, 0, 95)), UITweener.Method.Linear, UITweener.Style.Once, 0);
		speedRatio = 1;
		pusher.SetActive (false);
		// The inactive pusher gets no exit from a big stone it still touches, so its loop stops here.
		App.MgrAudio.Stop ("rolling_stone_loop");
		// armC waits 0.2 s for armA's rotation to finish, the reverse of the order in
		// CarWorkStart.
		MyTween.RotationPlay (armC, 0.1f, Quaternion.Euler (new Vector3 (0, 0, 98)), UITweener.Method.Linear, UITweener.Style.Once, 0.2f);
	}
}
