/*
 * Drives a shears car under touch control and, when given a stone, rope or bomb job, takes over
 * the wheels, drives to a work x position and animates its arms to cut. Every physics step,
 * FixedUpdate keeps the body from tipping over. It then applies either the player's drive torque
 * or system steering toward workPosX, depending on _ControlState. When the car settles within 0.7
 * of the target, it locks the wheels and starts a job coroutine. That coroutine tweens the arms,
 * tells the target to break, and finally restores arm physics and returns control to the player.
 */
using UnityEngine;
using System.Collections;

public class ShearsCar : BaseCar
{
	/// <summary>
	/// Signed drive factor taken from drivePower by finger side: negative when pressing right of
	/// the car, positive when pressing left. CarDynamic multiplies it into the wheel torque.
	/// </summary>
	private float driveSpeed;
	
	public WorkingSite _workingSite;
	public enum WorkingSite
	{
		None = 0,
		ShearRope = 1,
		ShearBelowStone = 2,
		ShearAboveStone = 3,
		ShearBigGemStone = 4,
		ShearBomb = 5
	}
	
	public GameObject armA;
	private HingeJoint2D armAJoint;
	
	public GameObject armPar;
	
	public GameObject armC;
	private HingeJoint2D armCJoint;
	private SpriteRenderer armCSprite;
	
	/// <summary>
	/// True while the system steers toward workPosX; it is cleared on arrival and set again by the
	/// first stage of two-stage jobs.
	/// </summary>
	private bool isSysMove;
	private float workPosX;
	private int armaAngle;
	private int armpAngle;
	/// <summary>
	/// Counts arrivals for rope, bomb and gem-wall jobs; the count becomes the coroutine name
	/// suffix, so the first arrival runs stage 1 and the second runs stage 2. CarWorkEndSetting
	/// resets it to 0.
	/// </summary>
	private int wokeCount;
	private GameObject targetObj;
	
	
	void Start()
	{
		EngineAudioPlay();
		BorderEvent();
		rigidbody2D.centerOfMass = cOMofCar.transform.localPosition;

		armAJoint = armA.GetComponent<HingeJoint2D>();
		armCJoint = armC.GetComponent<HingeJoint2D>();
		armCSprite = armC.GetComponentInChildren<SpriteRenderer>();
	}
	
	void FixedUpdate()
	{
		RotationLimit();
		
		CarControlState();
		
		// When the frame count is a multiple of five, the brake particle emitters are moved to
		// 0.85 units below each wheel.
		if (Time.frameCount % 5 == 0)
		{
			psLeft.transform.position = new Vector2(wheels[0].transform.position.x, wheels[0].transform.position.y - 0.85f);
			psRight.transform.position = new Vector2(wheels[1].transform.position.x, wheels[1].transform.position.y - 0.85f);
		}
	}
	
	private void CarControlState()
	{
		// The engine plays at full volume while the car is being driven and at half volume
		// otherwise.
		switch (_ControlState)
		{
			case ControlState.PlayerControl:
				if (_CarState == CarState.Moving) {
					audioEngine.volume = 1;
					CarDynamic();
				} else {
					audioEngine.volume = 0.5f;
				}
				break;
			case ControlState.SystemControl:
				if (isDestination) {
					audioEngine.volume = 1;
					// isDestination, from BaseCar, takes priority over isSysMove and spins the
					// wheels in the -1 direction.
					CarSystemDynamic(-1);
				} else if (isSysMove) {
					audioEngine.volume = 1;
					SystemMoveToTagetPos();
				} else {
					audioEngine.volume = 0.5f;
				}
				break;
			case ControlState.LoseControl:
				audioEngine.volume = 0.5f;
				break;
		}
	}
	
	private void CarDynamic()
	{
		for (int i = 0; i < wheels.Length; i++)
		{
			// Torque is added only while the wheel's spin is at or below drivePower * 100, which
			// caps top speed; drivePower 3 caps it at 300 degrees per second.
			if (Mathf.Abs(wheels[i].rigidbody2D.angularVelocity) <= drivePower * 100)
			{
				wheels[i].rigidbody2D.angularDrag = 0;
				wheels[i].rigidbody2D.fixedAngle = false;
				wheels[i].rigidbody2D.AddTorque(160f * driveSpeed);
			}
		}		
	}
	
	private void CarSystemDynamic(int d)
	{
		for (int i = 0; i < wheels.Length; i++)
		{
			// System driving uses a fixed cap of 300 and a torque of 800 in direction d,
			// independent of drivePower.
			if (Mathf.Abs(wheels[i].rigidbody2D.angularVelocity) <= 300)
			{
				wheels[i].rigidbody2D.angularDrag = 0;
				wheels[i].rigidbody2D.fixedAngle = false;
				wheels[i].rigidbody2D.AddTorque(800f * d);
			}
		}		
	}
	
	public void OnBrake()
	{
		psLeft.Play();
		psRight.Play();
		BrakeAudioPlayTwo();
		_CarState = CarState.Brake;
		
		// High drag slows the wheels first; 0.2 s later fixedAngle freezes their rotation.
		for (int i = 0; i < wheels.Length; i++)
		{
			wheels[i].rigidbody2D.angularDrag = 100;
		}
		
		App.MgrTool.YieldMethod(0.2f, delegate() {
			for (int i = 0; i < wheels.Length; i++)
			{
				wheels[i].rigidbody2D.fixedAngle = true;
			}
		});
	}
	
	
	void OnFingerDown(FingerEvent fingerEvent)
	{
		CancelInvoke("CarInertia");
		// Touches on objects tagged UI or PressObj are ignored, as are all touches while the
		// player is not in control.
		if (UICamera.currentObject.CompareTag("UI") || UICamera.currentObject.CompareTag("PressObj") || _ControlState != ControlState.PlayerControl)
        {
            return;
        }
		Vector2 carPosition = Camera.main.WorldToScreenPoint(gameObject.transform.position);
		Vector2 fingerPos = fingerEvent.Position;
		// Comparing the finger with the car's screen position picks the direction: pressing right
		// of the car drives right, pressing left drives left.
		if (fingerPos.x >= carPosition.x)
		{
			if (_TravelLimit != TravelLimit.NoForward)
			{
				// Pressing right while already moving left faster than 2 units per second brakes
				// instead of reversing at once.
				if (gameObject.rigidbody2D.velocity.x <= -2f)
				{
					_CarState = CarState.Brake;
					OnBrake();
					DinosaurAnimation._instance.DinosaurIdle();
				}
				else
				{
					DinosaurAnimation._instance.DinosaurDriveIdle();
					_CarState = CarState.Moving;
					driveSpeed = -drivePower;
					// Velocity is sampled now and again 0.1 s later; a change of more than 2 plays
					// the wheel particles.
					float vA = rigidbody2D.velocity.x;
					App.MgrTool.YieldMethod(0.1f, delegate() {
						float vB = Mathf.Abs(rigidbody2D.velocity.x - vA);
						if (vB > 2) {
							psRight.Play();
						}
					});
				}
			}
		}
		else
		{
			if (_TravelLimit != TravelLimit.NoBackward)
			{
				if (gameObject.rigidbody2D.velocity.x >= 2f)
				{
					_CarState = CarState.Brake;
					OnBrake();
					DinosaurAnimation._instance.DinosaurIdle();
				}
				else
				{
					DinosaurAnimation._instance.DinosaurDriveIdle();
					_CarState = CarState.Moving;
					driveSpeed = drivePower;
					float vA = rigidbody2D.velocity.x;
					App.MgrTool.YieldMethod(0.1f, delegate() {
						float vB = Mathf.Abs(rigidbody2D.velocity.x - vA);
						if (vB > 2) {
							psLeft.Play();
						}
					});
				}
			}
		}
	}
	
	void OnFingerUp(FingerEvent fingerEvent)
	{
		if (_ControlState != ControlState.PlayerControl)
        {
            return;
        }
		if (_CarState == CarState.Moving)
		{
			CarInertia();
		}
	}
	
	private void CarInertia()
	{
		_CarState = CarState.Inertia;
		DinosaurAnimation._instance.DinosaurIdle();
		for (int i = 0; i < wheels.Length; i++)
		{
			wheels[i].rigidbody2D.fixedAngle = false;
			// Drag 8 slows the coasting wheels gradually, compared with 100 for braking and 160 at
			// a work stop.
			wheels[i].rigidbody2D.angularDrag = 8;
		}
	}
	
	private void RotationLimit()
	{
		float dAngle = gameObject.transform.rotation.eulerAngles.z;
		// Maps the 0 to 360 z angle into -180 to 180, so 300 becomes -60.
		if (dAngle > 180)
		{
			dAngle -=360;
		}
		
		// Past 80 degrees, a counter torque scaled by mass pushes the body back. Past 35 degrees,
		// the body is also turned back by 0.7 of its angle per second; at 40 degrees with a 0.02 s
		// step, that is 0.56 degrees.
		if (dAngle > 80 || dAngle < -80)
		{
			gameObject.rigidbody2D.AddTorque(-dAngle * gameObject.rigidbody2D.mass);
		}
		
		if (dAngle > 35||  dAngle < -35)
		{
			gameObject.transform.Rotate(0, 0, -dAngle * Time.fixedDeltaTime * 0.7f, Space.World);
		}
	}
	
	private void CarWorkStartSetting()
	{
		App.MgrAudio.Play("machine_up");
		// The arms become kinematic and lose their hinge joints so the rotation tweens fully
		// control them; CarWorkEndSetting reverses all of this.
		armA.rigidbody2D.isKinematic = true;
		armC.rigidbody2D.isKinematic = true;
		
		armAJoint.enabled = false;
		armCJoint.enabled = false;

		armA.transform.localPosition = Vector3.zero;
		armC.transform.localPosition = Vector3.zero;
		armCSprite.sortingOrder = 37;
	}
	
	private void CarShearsOpen(int angle)
	{
		TweenRotation.Begin(armC, 1f, Quaternion.Euler(0, 0, angle));
	}
	
	private void CarShearsClose()
	{
		string[] audioname = new string[4]{"scissors_1", "scissors_2", "scissors_3", "scissors_4"};
		App.MgrAudio.RandomPlay(audioname);
		// Closing is a fast 0.2 s tween to 79 degrees with a randomly chosen snip sound.
		TweenRotation.Begin(armC, 0.2f, Quaternion.Euler(0, 0, 79));
	}
	
	/// <summary>
	/// Tweens the arms back to rest in 0.5 s, then restores their physics. It also resets the job
	/// count and returns control to the player with the travel limit cleared and the wheels
	/// unlocked.
	/// </summary>
	private IEnumerator CarWorkEndSetting()
	{
		App.MgrAudio.Play("machine_up");
		TweenRotation.Begin(armA, 0.5f, Quaternion.Euler(0, 0, 90));
		TweenRotation.Begin(armPar, 0.5f, Quaternion.Euler(0, 0, 30));
		TweenRotation.Begin(armC, 0.5f, Quaternion.Euler(0, 0, 90));
		yield return new WaitForSeconds(0.4f);
		
		App.MgrAudio.Play("machine_start");
		yield return new WaitForSeconds(0.1f);
		
		armA.rigidbody2D.isKinematic = false;
		armC.rigidbody2D.isKinematic = false;
		
		armAJoint.enabled = true;
		armCJoint.enabled = true;
		
		armCSprite.sortingOrder = 60;
		
		wokeCount = 0;
		_ControlState = ControlState.PlayerControl;
		_TravelLimit = TravelLimit.None;
		CarInertia();
		
		DinosaurAnimation._instance.DinosaurIdle();
		
		for (int i = 0; i < wheels.Length; i++)
		{
			wheels[i].rigidbody2D.fixedAngle = false;
		}
	}
	
	/// <summary>
	/// Stores the job and hands the wheels to the system; FixedUpdate then steers toward posx
	/// through SystemMoveToTagetPos.
	/// </summary>
	public void CarShearWork(GameObject go, float posx, WorkingSite ws, int armaRot, int armpRot)
	{
		targetObj = go;
		workPosX = posx;
		_workingSite = ws;
		armaAngle = armaRot;
		armpAngle = armpRot;
		
		_ControlState = ControlState.SystemControl;
		DinosaurAnimation._instance.DinosaurDriveIdle();
		isSysMove = true;
	}
	
	/// <summary>
	/// Starts system steering like CarShearWork but keeps the earlier targetObj and arm angles.
	/// </summary>
	public void CarSystemMoveToTargetPos(float posx, WorkingSite ws)
	{
		workPosX = posx;
		_workingSite = ws;
		
		_ControlState = ControlState.SystemControl;
		DinosaurAnimation._instance.DinosaurDriveIdle();
		isSysMove = true;
	}
	
	private void SystemMoveToTagetPos()
	{
		// Uses a dead zone of 0.7 around workPosX. With a target of 17, a car at 18 is at or
		// beyond 17.7, so torque +1 drives it back left. Anywhere from 16.3 to 17.7 counts as
		// arrived.
		if (gameObject.transform.position.x >= workPosX + 0.7f)
		{
			CarSystemDynamic(1);
		}
		else if (gameObject.transform.position.x <= workPosX - 0.7f)
		{
			CarSystemDynamic(-1);
		}
		else
		{
			isSysMove = false;
			for (int i = 0; i < wheels.Length; i++)
			{
				wheels[i].rigidbody2D.angularDrag = 160;
			}
			
			App.MgrTool.YieldMethod(0.2f, delegate() {
				for (int i = 0; i < wheels.Length; i++)
				{
					wheels[i].rigidbody2D.fixedAngle = true;
				}
			});

			// Rope, bomb and gem-wall jobs run in two stages started by name. The bomb job reuses
			// the rope coroutines, which branch on _workingSite.
			switch (_workingSite)
			{
				case WorkingSite.ShearRope:
					wokeCount ++;
					StartCoroutine("WorkingShearRope" + wokeCount);
					break;
				case WorkingSite.ShearBelowStone:
					StartCoroutine(WorkingShearBelowStone());
					break;
				case WorkingSite.ShearAboveStone:
					StartCoroutine(WorkingShearAboveStone());
					break;
				case WorkingSite.ShearBigGemStone:
					wokeCount ++;
					StartCoroutine("WorkingShearGemsWall" + wokeCount);
					break;
				case WorkingSite.ShearBomb:
					wokeCount ++;
					StartCoroutine("WorkingShearRope" + wokeCount);
					break;
			}
		}
	}
	
	
	
	private IEnumerator WorkingShearRope1()
	{
		// Moves the target 2.5 to the right (17 becomes 19.5) and re-enables isSysMove, so the car
		// drives forward with the shears open; the next arrival runs stage 2.
		workPosX = workPosX + 2.5f;
		CarWorkStartSetting();
		
		TweenRotation.Begin(armA, 0.8f, Quaternion.Euler(0, 0, armaAngle));
		TweenRotation.Begin(armPar, 0.8f, Quaternion.Euler(0, 0, armpAngle));
		yield return new WaitForSeconds(0.4f);
		
		App.MgrAudio.Play("machine_start");
		
		// Bomb jobs open the shears to 90 degrees and rope jobs to 115.
		if (_workingSite == WorkingSite.ShearBomb) {
			CarShearsOpen(90);
		} else {
			CarShearsOpen(115);
		}
		yield return new WaitForSeconds(0.2f);
		
		_ControlState = ControlState.SystemControl;
		isSysMove = true;
	}
	
	private IEnumerator WorkingShearRope2()
	{
		yield return new WaitForSeconds(0.2f);
		CarShearsClose();
		
		yield return new WaitForSeconds(0.18f);
		
		if (_workingSite == WorkingSite.ShearBomb)
		{
			// The bomb branch needs a ShearStone on the target; the rope branch needs a ShearRope.
			StartCoroutine(targetObj.GetComponent<ShearStone>().ShearBombBroken());
			
			yield return new WaitForSeconds(0.4f);
			StartCoroutine(CarWorkEndSetting());
		}
		else
		{
			targetObj.GetComponent<ShearRope>().RopeBreak();
			yield return new WaitForSeconds(0.4f);
			StartCoroutine(CarWorkEndSetting());
		}
	}
	
	
	private IEnumerator WorkingShearBelowStone()
	{
		CarWorkStartSetting();
		// The shears open before the arms move. They half-close to 85 as the stone starts
		// breaking, then snap to 75 with a sound 0.5 s later.
		CarShearsOpen(95);
		yield return new WaitForSeconds(0.4f);
		
		App.MgrAudio.Play("machine_start");
		TweenRotation.Begin(armA, 0.5f, Quaternion.Euler(0, 0, armaAngle));
		TweenRotation.Begin(armPar, 0.5f, Quaternion.Euler(0, 0, armpAngle));
		yield return new WaitForSeconds(0.5f);
		
		TweenRotation.Begin(armC, 0.2f, Quaternion.Euler(0, 0, 85));
		StartCoroutine(targetObj.GetComponent<ShearStone>().ShearBelowStoneBroken());
		
		yield return new WaitForSeconds(0.5f);
		
		string[] audioname = new string[4]{"scissors_1", "scissors_2", "scissors_3", "scissors_4"};
		App.MgrAudio.RandomPlay(audioname);
		TweenRotation.Begin(armC, 0.1f, Quaternion.Euler(0, 0, 75));
		
		yield return new WaitForSeconds(0.4f);
		
		StartCoroutine(CarWorkEndSetting());
	}
	
	private IEnumerator WorkingShearAboveStone()
	{
		CarWorkStartSetting();
		// Same sequence as the below-stone job, but with a wider 105-degree opening and a slower
		// 0.8 s arm tween.
		CarShearsOpen(105);
		yield return new WaitForSeconds(0.4f);
		
		App.MgrAudio.Play("machine_start");
		TweenRotation.Begin(armA, 0.8f, Quaternion.Euler(0, 0, armaAngle));
		TweenRotation.Begin(armPar, 0.8f, Quaternion.Euler(0, 0, armpAngle));
		yield return new WaitForSeconds(0.8f);
		
		TweenRotation.Begin(armC, 0.2f, Quaternion.Euler(0, 0, 85));
		StartCoroutine(targetObj.GetComponent<ShearStone>().ShearAboveStoneBroken());
		
		yield return new WaitForSeconds(0.5f);
		
		string[] audioname = new string[4]{"scissors_1", "scissors_2", "scissors_3", "scissors_4"};
		App.MgrAudio.RandomPlay(audioname);
		TweenRotation.Begin(armC, 0.1f, Quaternion.Euler(0, 0, 75));
		
		yield return new WaitForSeconds(0.4f);
		
		StartCoroutine(CarWorkEndSetting());
	}
	
	private IEnumerator WorkingShearGemsWall1()
	{
		// First gem-wall stage: the same shift and re-drive as the first rope stage, with the
		// shears opened to 120 degrees.
		workPosX = workPosX + 2.5f;
		CarWorkStartSetting();
		
		TweenRotation.Begin(armA, 0.8f, Quaternion.Euler(0, 0, armaAngle));
		TweenRotation.Begin(armPar, 0.8f, Quaternion.Euler(0, 0, armpAngle));
		yield return new WaitForSeconds(0.4f);
		
		App.MgrAudio.Play("machine_start");
		CarShearsOpen(120);
		yield return new WaitForSeconds(0.2f);
		
		_ControlState = ControlState.SystemControl;
		isSysMove = true;
	}
	
	private IEnumerator WorkingShearGemsWall2()
	{
		yield return new WaitForSeconds(0.5f);
		// On the second arrival, the shears half-close while the gem wall's break sequence starts.
		TweenRotation.Begin(armC, 0.2f, Quaternion.Euler(0, 0, 85));
		StartCoroutine(targetObj.GetComponent<ShearStone>().ShearBigGemStoneBroken());
		
		yield return new WaitForSeconds(0.5f);
		
		string[] audioname = new string[4]{"scissors_1", "scissors_2", "scissors_3", "scissors_4"};
		App.MgrAudio.RandomPlay(audioname);
		TweenRotation.Begin(armC, 0.1f, Quaternion.Euler(0, 0, 75));
		
		yield return new WaitForSeconds(0.4f);
		
		StartCoroutine(CarWorkEndSetting());
	}
}
