/*
 * Drives a car with a three-segment arm and a nail, moved by touch or by scripted work sequences.
 * OnFingerDown and OnFingerUp set driveSpeed and _CarState, and FixedUpdate applies movement
 * according to _ControlState. CarDrillWork switches to system control: the car crawls to workPosX,
 * and SystemMoveToTagetPos starts the coroutine for _workingSite by name. Two-step sites
 * (DrillMiddle, PickStone) use wokeCount to pick step 1 and then step 2 after a second move. Each
 * sequence starts with CarWorkStartSetting, which hands the arms to tweens, and ends with
 * CarWorkEndSetting, which restores physics and player control; BombBalls drives the poke pair
 * from outside.
 */
using UnityEngine;
using System.Collections;

public class DrillCar : BaseCar 
{
	/// <summary>
	/// Signed drive speed: +drivePower to the right and -drivePower to the left, as set in
	/// OnFingerDown.
	/// </summary>
	private float driveSpeed;
	/// <summary>
	/// SystemMoveToTagetPos dispatches on this value; None and PokeBall have no case there.
	/// </summary>
	public enum WorkingSite{
		None,DrillAbove,DrillMiddle,DrillBelow,PokeBall,PickStone
	}
	public WorkingSite _workingSite;
	public GameObject armA;
	private HingeJoint2D armAJoint;
	public GameObject armB;
	private HingeJoint2D armBJoint;
	public GameObject armC;
	private HingeJoint2D armCJoint;
	public GameObject armD;
	public Transform armdPoint;
	public GameObject nail;
	private Animator nailAnim;
	
	/// <summary>
	/// True while system control should drive toward workPosX; cleared once the car is within 0.1
	/// of it.
	/// </summary>
	private bool isSystemMove;
	/// <summary>
	/// Fraction of drivePower used for system moves: 0.9 for the approach, 0.2 for the middle-drill
	/// crawl and 0.8 for the stone carry.
	/// </summary>
	private float sysMoveRatio;
	private float workPosX;
	private GameObject targetStone;
	/// <summary>
	/// Step counter appended to the coroutine name for two-step sites; CarWorkEndSetting resets it
	/// to 0.
	/// </summary>
	private int wokeCount;
	/// <summary>
	/// Scales player driving and wheel spin; CarPokeBallGoing halves it and CarPokeBallFinsh
	/// restores it to 1.
	/// </summary>
	private float moveRatio = 1;

	void Start () 
	{
		EngineAudioPlay ();
		BorderEvent ();
		
		rigidbody2D.centerOfMass = cOMofCar.transform.localPosition;
		nailAnim = nail.GetComponent<Animator> ();
		armAJoint = armA.GetComponent<HingeJoint2D>();
		armBJoint = armB.GetComponent<HingeJoint2D> ();
		armCJoint = armC.GetComponent<HingeJoint2D> ();
	}

	void FixedUpdate()
	{
		RotationLimit();
		// armD follows armA's angle: with armA at 45° it is -20 + 5 × 0.89 = -15.55°, and with
		// armA at 40° it is -20°.
		armD.transform.localEulerAngles = new Vector3(0,0,-20 + (armA.transform.localEulerAngles.z - 40) * 0.89f);
		CarControlState ();
	}

	/// <summary>
	/// Cancels any pending delayed CarInertia and runs it at once, so the car stops under
	/// LoseControl, where CarControlState only lowers engine volume.
	/// </summary>
	public void CarLoseControl()
	{
		CancelInvoke("CarInertia");

		_ControlState = ControlState.LoseControl;

		CarInertia ();
	}

	private void CarControlState()
	{
		switch (_ControlState) 
		{
		case ControlState.PlayerControl:
			if(_CarState == CarState.Moving)
			{
				audioEngine.volume = 1;
				CarDynamic();
			}
			else
			{
				audioEngine.volume = 0.5f;
			}
			break;
		case ControlState.SystemControl:
			// isDestination comes before the work target: the car drives forward at full
			// drivePower.
			if(isDestination)
			{
				audioEngine.volume = 1;
				CarSystemDynamic(1);
			}
			else if(isSystemMove)
			{
				audioEngine.volume = 1;
				SystemMoveToTagetPos();
			}
			else
			{
				audioEngine.volume = 0.5f;
			}
			break;
		case ControlState.LoseControl:
			audioEngine.volume = 0.5f;
			break;
		default:
			break;
		}
	}

	private void CarDynamic()
	{
		// Below 45° of tilt (z under 45 or over 315) the car moves along its own slope. Steeper
		// than that it moves in world space, so travel stays horizontal.
		if(transform.localEulerAngles.z < 45f || transform.localEulerAngles.z > 315) 
		{
			transform.Translate(Vector2.right * driveSpeed * Time.fixedDeltaTime * moveRatio, Space.Self);
		}else{
			transform.Translate(Vector2.right * driveSpeed * Time.fixedDeltaTime * moveRatio,Space.World);
		}
		for(int i = 0;i < wheels.Length;i++)
		{
			// Wheel spin follows the sign of driveSpeed, so reversing direction reverses the spin.
			wheels[i].transform.localEulerAngles += new Vector3(0,0,-driveSpeed * moveRatio);
		}
	}

	/// <summary>
	/// The sign of d sets direction and its size sets the fraction of drivePower. Wheels turn at
	/// 0.8 of that rate.
	/// </summary>
	private void CarSystemDynamic(float d)
	{
		transform.Translate(Vector2.right * drivePower * d * Time.fixedDeltaTime, Space.Self);
		for(int i = 0;i < wheels.Length;i++)
		{
			wheels[i].transform.localEulerAngles += new Vector3(0,0,drivePower * -d * 0.8f);
		}
	}

	private void OnFingerDown(FingerEvent fingerEvent)
	{
		// Cancelled before the guards, so any touch within the 0.3 s after a release keeps the car
		// from coasting, even one that is then ignored.
		CancelInvoke("CarInertia");

		if(UICamera.currentObject.CompareTag("UI") || UICamera.currentObject.CompareTag("PressObj") || _ControlState != ControlState.PlayerControl)
			return;

		DinosaurAnimation._instance.DinosaurDriveIdle();
		Vector2 carPosScreen = Camera.main.WorldToScreenPoint(gameObject.transform.position);
		// A touch to the right of the car's screen position drives it right, and a touch to the
		// left drives it left.
		if(fingerEvent.Position.x >= carPosScreen.x)
		{
			if(_TravelLimit != TravelLimit.NoForward)
			{
				driveSpeed = drivePower;
				if(_CarDirection != CarDirection.Right)
				{
					// Only on a change of direction: a backward kick on the body and a particle
					// burst on the trailing side.
					body.rigidbody2D.AddRelativeForce(Vector2.right * -1200);
					psLeft.Play();
				}
				_CarDirection = CarDirection.Right;
				_CarState = CarState.Moving;
			}
		}
		else
		{
			if(_TravelLimit != TravelLimit.NoBackward)
			{
				driveSpeed = -drivePower;
				if(_CarDirection != CarDirection.Left)
				{
					body.rigidbody2D.AddRelativeForce(Vector2.right * 1200);
					psRight.Play();
				}
				_CarDirection = CarDirection.Left;
				_CarState = CarState.Moving;
			}
		}
	}
	
	private void OnFingerUp(FingerEvent fingerEvent)
	{
		if(_ControlState != ControlState.PlayerControl)
			return;


		if(_CarState == CarState.Moving)
		{
			// Coasting begins 0.3 s after release unless a new touch cancels it.
			Invoke("CarInertia",0.3f);
		}
	}
	
	private void CarInertia()
	{
		// Leaving Moving stops CarDynamic from being called, so the car no longer translates
		// itself.
		_CarState = CarState.Inertia;
		_CarDirection = CarDirection.None;
		DinosaurAnimation._instance.DinosaurIdle();
		
		BrakeAudioPlayOne();
	}

	/// <summary>
	/// Pulls the car back toward level. Past ±80° a torque scaled by mass pushes back. Past ±35°
	/// the car is also rotated directly: at 50° with a 0.02 s step it turns by -0.7° per step.
	/// </summary>
	private void RotationLimit()
	{
		float zAngle = gameObject.transform.rotation.eulerAngles.z;
		if(zAngle>180)
		{
			// Maps 0–360 to -180–180, for example 350 becomes -10, so both tilt directions compare
			// against the same limits.
			zAngle-=360;
		}
		if(zAngle > 80 || zAngle<-80)
		{
			gameObject.rigidbody2D.AddTorque(-zAngle*gameObject.rigidbody2D.mass);
		}


		if(zAngle > 35 || zAngle<-35 )
		{

			gameObject.transform.Rotate(0,0,-zAngle * Time.fixedDeltaTime * 0.7f,Space.Self);
		}
	}

	/// <summary>
	/// Makes the arms kinematic with joints off so tweens can pose them, and snaps the segments
	/// onto their joint anchors. With rot, the body is also frozen and levelled: it is tweened back
	/// when z is under 180 and snapped otherwise.
	/// </summary>
	private void CarWorkStartSetting(bool rot)
	{
		armA.rigidbody2D.isKinematic = true;
		armB.rigidbody2D.isKinematic = true;
		armC.rigidbody2D.isKinematic = true;
		armAJoint.enabled = false;
		armBJoint.enabled = false;
		armCJoint.enabled = false;
		armA.transform.localPosition = Vector3.zero;
		armB.transform.localPosition = Vector3.zero;
		armC.transform.localPosition = Vector3.zero;

		if(rot)
		{
			body.rigidbody2D.isKinematic = true;
			if(body.transform.localEulerAngles.z < 180)
			{
				TweenRotation.Begin(body,0.15f,Quaternion.Euler(0,0,0));
			}else{
				body.transform.localRotation = Quaternion.Euler(0,0,0);
			}
		}
	}
	
	/// <summary>
	/// Tweens the arms to the rest pose (45, -40, -20) and then re-enables physics. With crot, armC
	/// first goes to 1°, then is set to -1° and tweened to -20°, taking 1.1 s before physics
	/// returns instead of 0.8 s.
	/// </summary>
	IEnumerator CarWorkEndSetting(bool crot)
	{
		App.MgrAudio.Play("machine_up");
		TweenRotation.Begin(armA,0.8f,Quaternion.Euler(0,0,45));
		TweenRotation.Begin(armB,0.8f,Quaternion.Euler(0,0,-40));
		if(crot)
		{
			TweenRotation.Begin(armC,0.8f,Quaternion.Euler(0,0,1));
			yield return new WaitForSeconds(0.8f);
			armC.transform.localRotation = Quaternion.Euler(0,0,-1);
			TweenRotation.Begin(armC,0.3f,Quaternion.Euler(0,0,-20));
		}else{
			TweenRotation.Begin(armC,0.8f,Quaternion.Euler(0,0,-20));
			yield return new WaitForSeconds(0.5f);
		}

		App.MgrAudio.Play("machine_start");
		yield return new WaitForSeconds(0.3f);
		
		armA.rigidbody2D.isKinematic = false;
		armB.rigidbody2D.isKinematic = false;
		armC.rigidbody2D.isKinematic = false;
		armAJoint.enabled = true;
		armBJoint.enabled = true;
		armCJoint.enabled = true;
		// Sets the exact rest angles once the tweens end, so the joints restart from the same
		// pose.
		armA.transform.localRotation = Quaternion.Euler(0,0,45);
		armB.transform.localRotation = Quaternion.Euler(0,0,-40);
		armC.transform.localRotation = Quaternion.Euler(0,0,-20);
		
		body.rigidbody2D.isKinematic = false;
		wokeCount = 0;
		yield return new WaitForSeconds(0.1f);
		// The 0.1 s pause lets the restored physics settle before travel limits clear and the
		// player regains control.
		_TravelLimit = TravelLimit.None;
		_ControlState = ControlState.PlayerControl;
		DinosaurAnimation._instance.DinosaurIdle();

	}
	

	/// <summary>
	/// Entry point for drilling or picking. It stops player driving and starts the approach to posx
	/// at 0.9 speed; the work itself begins in SystemMoveToTagetPos on arrival. The later steps
	/// read DrillStone or Pulverizer from go.
	/// </summary>
	public void CarDrillWork(GameObject go,float posx,WorkingSite ws)
	{
		_CarState = CarState.Inertia;
		_CarDirection = CarDirection.None;
		targetStone = go;
		_ControlState = ControlState.SystemControl;
		DinosaurAnimation._instance.DinosaurSystemIdle();
		
		_workingSite = ws;
		workPosX = posx;
		sysMoveRatio = 0.9f;
		isSystemMove = true;
	}
	
	IEnumerator CarDrillAboveWorkGoing()
	{
		CarWorkStartSetting (true);
		yield return new WaitForSeconds (0.2f);
		App.MgrAudio.Play("machine_up");
		TweenRotation.Begin (armA,0.5f,Quaternion.Euler(0,0,58));
		yield return new WaitForSeconds (0.3f);
		TweenRotation.Begin (armB,0.5f,Quaternion.Euler(0,0,-70));
		TweenRotation.Begin (armC,0.5f,Quaternion.Euler(0,0,-1));
		yield return new WaitForSeconds (0.5f);
		armC.transform.localRotation = Quaternion.Euler(0,0,1);
		TweenRotation.Begin (armC,1f,Quaternion.Euler(0,0,190));

		

		yield return new WaitForSeconds (0.5f);
		App.MgrAudio.Play("machine_start");
		yield return new WaitForSeconds (0.5f);
		nailAnim.enabled = true;
		App.MgrAudio.Play("digger_2_loop",true);
		yield return new WaitForSeconds (0.1f);
		

		TweenRotation.Begin (armA,2f,Quaternion.Euler(0,0,65));
		TweenRotation.Begin (armB,2.5f,Quaternion.Euler(0,0,-46.5f));
		TweenRotation.Begin (armC,2.5f,Quaternion.Euler(0,0,160));

		yield return new WaitForSeconds (1.3f);
		// The stone's break sequence starts 1.3 s into the arm sweep, so it overlaps the drilling
		// motion.
		StartCoroutine (targetStone.GetComponent<DrillStone> ().AboveStoneBroken ());
		yield return new WaitForSeconds (1.5f);
		nailAnim.enabled = false;
		App.MgrAudio.Stop("digger_2_loop");
		yield return new WaitForSeconds (0.3f);
		StartCoroutine(CarWorkEndSetting(true));
	}

	IEnumerator CarDrillMiddleWorkGoing1()
	{
		CarWorkStartSetting (true);

		yield return new WaitForSeconds (0.2f);
		App.MgrAudio.Play("machine_up");
		TweenRotation.Begin (armA,0.5f,Quaternion.Euler(0,0,58));
		yield return new WaitForSeconds (0.3f);
		TweenRotation.Begin (armB,0.5f,Quaternion.Euler(0,0,-75));
		TweenRotation.Begin (armC,0.5f,Quaternion.Euler(0,0,-1));
		yield return new WaitForSeconds (0.5f);
		armC.transform.localRotation = Quaternion.Euler(0,0,1);
		TweenRotation.Begin (armC,1f,Quaternion.Euler(0,0,105));
		
		
		
		yield return new WaitForSeconds (0.5f);
		App.MgrAudio.Play("machine_start");
		yield return new WaitForSeconds (0.5f);
		nailAnim.enabled = true;
		App.MgrAudio.Play("digger_2_loop",true);
		yield return new WaitForSeconds (0.1f);

		// Sets a new target 2 units ahead at 0.2 speed, so the car crawls while the nail runs.
		// Arrival increments wokeCount to 2 and starts CarDrillMiddleWorkGoing2, which ends the
		// work.
		workPosX += 2f;
		sysMoveRatio = 0.2f;
		isSystemMove = true;
		yield return new WaitForSeconds (1.3f);
		StartCoroutine (targetStone.GetComponent<DrillStone> ().MiddleStoneBroken());
	}

	IEnumerator CarDrillMiddleWorkGoing2()
	{
		yield return new WaitForSeconds (1f);
		nailAnim.enabled = false;
		App.MgrAudio.Stop("digger_2_loop");
		yield return new WaitForSeconds (0.5f);
		StartCoroutine (CarWorkEndSetting (true));
	}

	IEnumerator CarDrillBelowWorkGoing()
	{
		CarWorkStartSetting (true);
		yield return new WaitForSeconds (0.2f);
		App.MgrAudio.Play("machine_up");
		TweenRotation.Begin (armA,0.5f,Quaternion.Euler(0,0,55));
		yield return new WaitForSeconds (0.3f);
		TweenRotation.Begin (armB,0.5f,Quaternion.Euler(0,0,-35));
		TweenRotation.Begin (armC,0.5f,Quaternion.Euler(0,0,-25));
		App.MgrAudio.Play("machine_start");
		yield return new WaitForSeconds (0.5f);
		nailAnim.enabled = true;
		App.MgrAudio.Play("digger_2_loop",true);
		// The break sequence starts together with the nail, before the arms sweep down.
		StartCoroutine (targetStone.GetComponent<DrillStone> ().BelowStoneBroken());
		yield return new WaitForSeconds (0.2f);
		TweenRotation.Begin (armA,2f,Quaternion.Euler(0,0,46));
		TweenRotation.Begin (armB,2f,Quaternion.Euler(0,0,-56));
		TweenRotation.Begin (armC,2f,Quaternion.Euler(0,0,-1));

		yield return new WaitForSeconds (2.2f);
		nailAnim.enabled = false;
		App.MgrAudio.Stop("digger_2_loop");

		yield return new WaitForSeconds (0.3f);
		StartCoroutine (CarWorkEndSetting (false));
		yield return new WaitForSeconds (1f);
	}

	private void SystemMoveToTagetPos()
	{
		// A dead band of ±0.1 around workPosX. With a target of 5, a car at 5.3 backs up and a car
		// at 4.95 counts as arrived.
		if(gameObject.transform.position.x >= workPosX + 0.1f)
		{
			CarSystemDynamic(-sysMoveRatio);
		}else if(gameObject.transform.position.x <= workPosX - 0.1f)
		{
			CarSystemDynamic(sysMoveRatio);
		}else{
			isSystemMove = false;
			switch(_workingSite)
			{
				case WorkingSite.DrillAbove:
					StartCoroutine("CarDrillAboveWorkGoing");
					break;
				case WorkingSite.DrillMiddle:
					wokeCount ++;
					// With DrillMiddle, the first arrival starts "CarDrillMiddleWorkGoing1" and
					// the second starts "...2". Control stays with the system until
					// CarWorkEndSetting.
					StartCoroutine("CarDrillMiddleWorkGoing" + wokeCount);
					break;
				case WorkingSite.DrillBelow:
					StartCoroutine("CarDrillBelowWorkGoing");
					break;
				case WorkingSite.PickStone:
					wokeCount ++;
					StartCoroutine("CarPickStoneWorkGoing" + wokeCount);
				break;
			}
		}
	}

	IEnumerator CarPickStoneWorkGoing1()
	{
		CarWorkStartSetting (true);
		yield return new WaitForSeconds (0.2f);
		App.MgrAudio.Play("machine_up");
		TweenRotation.Begin (armA,0.5f,Quaternion.Euler(0,0,50));
		yield return new WaitForSeconds (0.3f);
		TweenRotation.Begin (armB,0.5f,Quaternion.Euler(0,0,-45));
		TweenRotation.Begin (armC,0.3f,Quaternion.Euler(0,0,-1));
		yield return new WaitForSeconds (0.3f);
		armC.transform.localRotation = Quaternion.Euler (0, 0, 1);
		TweenRotation.Begin (armC,0.3f,Quaternion.Euler(0,0,20));
		App.MgrAudio.Play("machine_start");
		yield return new WaitForSeconds (0.2f);
		nailAnim.enabled = true;
		App.MgrAudio.Play("digger_2_loop",true);
		// The stone starts following the nail while the arm lowers and then lifts it.
		StartCoroutine (targetStone.GetComponent<Pulverizer> ().StoneFollowNail());
		yield return new WaitForSeconds (0.2f);
		TweenRotation.Begin (armA,0.5f,Quaternion.Euler(0,0,33.2f));
		TweenRotation.Begin (armB,0.5f,Quaternion.Euler(0,0,-40.1f));
		TweenRotation.Begin (armC,0.5f,Quaternion.Euler(0,0,31.8f));
		yield return new WaitForSeconds (0.5f);
		nailAnim.enabled = false;
		App.MgrAudio.Stop("digger_2_loop");
		yield return new WaitForSeconds (0.2f);
		TweenRotation.Begin (armA,0.5f,Quaternion.Euler(0,0,45));
		TweenRotation.Begin (armB,0.5f,Quaternion.Euler(0,0,-30));
		TweenRotation.Begin (armC,0.8f,Quaternion.Euler(0,0,1));
		yield return new WaitForSeconds (0.8f);

		// Carries the stone 2 units forward at 0.8 speed. Arrival starts CarPickStoneWorkGoing2,
		// which releases it.
		workPosX = workPosX + 2f;
		sysMoveRatio = 0.8f;
		isSystemMove = true;
	}

	IEnumerator CarPickStoneWorkGoing2()
	{
		TweenRotation.Begin (armA,0.8f,Quaternion.Euler(0,0,55));
		TweenRotation.Begin (armB,0.8f,Quaternion.Euler(0,0,-1));
		TweenRotation.Begin (armC,0.8f,Quaternion.Euler(0,0,53));
		App.MgrAudio.Play("machine_up");
		yield return new WaitForSeconds (0.8f);
		// The stone is let go only after the 0.8 s lift has finished.
		StartCoroutine (targetStone.GetComponent<Pulverizer> ().StoneLeaveNail());
		nailAnim.enabled = false;
		App.MgrAudio.Stop("digger_2_loop");
		yield return new WaitForSeconds (0.7f);
		StartCoroutine (CarWorkEndSetting (true));
	}

	/// <summary>
	/// Started by BombBalls on entry. Passing false leaves the body under physics and the player in
	/// control, driving at half speed while the nail spins.
	/// </summary>
	public IEnumerator CarPokeBallGoing()
	{
		CarWorkStartSetting(false);
		moveRatio = 0.5f;
		yield return new WaitForSeconds (0.1f);
		App.MgrAudio.Play("machine_up");
		TweenRotation.Begin (armC,0.1f,Quaternion.Euler(0,0,-1));
		yield return new WaitForSeconds (0.1f);
		armC.transform.localRotation = Quaternion.Euler (0, 0, 1);
		TweenRotation.Begin (armC,0.5f,Quaternion.Euler(0,0,138));
		TweenRotation.Begin (armB,0.5f,Quaternion.Euler(0,0,-65));
		App.MgrAudio.Play("machine_start");
		yield return new WaitForSeconds (0.3f);
		TweenRotation.Begin (armA,0.5f,Quaternion.Euler(0,0,20));
		nailAnim.enabled = true;
		App.MgrAudio.Play("digger_2_loop",true);
	}
	
	public IEnumerator CarPokeBallFinsh()
	{
		yield return new WaitForSeconds (0.7f);
		nailAnim.enabled = false;
		App.MgrAudio.Stop("digger_2_loop");

		yield return new WaitForSeconds (0.3f);	
		// Sets the site to PokeBall and restores full drive speed before the arms return and
		// control is reset.
		_workingSite = WorkingSite.PokeBall;
		moveRatio = 1;
		StartCoroutine (CarWorkEndSetting (true));
	}
}
