/*
 * Tests the props a car can ride in the levels: flying platforms and a helicopter, rail carts and
 * background mine carts, and bridges and lifts. Each prop is made by Build, which adds a rider and
 * the main camera, builds the prop, and steps once so its Start has run. The tests then send
 * trigger, click, touch and visibility messages and move time on with Host.Run. Enter only
 * delivers to an enabled collider, so a trigger that switches itself off shows up as later
 * contacts being ignored. Looping sounds are kept by clip in m_Played so their playing state can
 * be checked after visibility changes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using CS = BaseCar.ControlState;

/// <summary>Flying vehicles, carts, bridges and lifts.</summary>
public class FlyCartsBridgesTests : CarScene
{
	/// <summary>
	/// The last AudioSource started for each clip, keyed by the clip name without its first six
	/// characters.
	/// </summary>
	readonly Dictionary<string, AudioSource> m_Played = new Dictionary<string, AudioSource>();

	/// <summary>
	/// xUnit makes a new instance for each test, so each test starts with an empty dictionary.
	/// </summary>
	public FlyCartsBridgesTests() { Host.SoundPlayed += s => m_Played[s.clip.name.Substring(6)] = s; }

	/// <summary>
	/// A named trigger collider, which can start off so that the prop has to switch it on.
	/// </summary>
	static GameObject Trigger(string name, bool on = true)
	{
		BoxCollider2D c = Add<BoxCollider2D>(name);
		c.isTrigger = true;
		c.enabled = on;
		return c.gameObject;
	}

	/// <summary>
	/// A body tagged with its own name, used to check that a prop reacts only to the right kind of
	/// collider.
	/// </summary>
	static Collider2D Tagged(string tag)
	{
		GameObject go = Body(tag);
		go.tag = tag;
		return go.collider2D;
	}

	/// <summary>The player's car with what the cars' own Start reads.</summary>
	static T Car<T>(float x = 0f, float y = 0f) where T : BaseCar
	{
		// Built through the base overload and then placed at both x and y.
		T car = Car<T>(typeof(T).Name, x);
		car.transform.localPosition = new Vector3(x, y, 0f);
		// A ClampCar also needs its arms and its wheel particle trigger; all three arm fields
		// share one body.
		if (car is ClampCar c)
		{
			c.arm_A = c.arm_B = c.arm_C = Body("Arm", car.transform);
			c.wheelParticleTrigger = Trigger("WheelParticleTrigger");
		}
		return car;
	}

	/// <summary>The host sends contacts only to colliders that are on.</summary>
	static void Enter(GameObject trigger, Component other, string message = "OnTriggerEnter2D")
	{
		if (trigger.collider2D.enabled) trigger.SendMessage(message, other.GetComponent<Collider2D>());
	}

	static void Click(GameObject button)
	{
		// The button is set as UICamera.currentObject before OnClick, so the click carries which
		// object was pressed.
		UICamera.currentObject = button;
		button.SendMessage("OnClick");
	}

	/// <summary>
	/// Sends a finger-down at the screen point of the given object, moved dx pixels sideways: -100
	/// lands left of it and 100 lands right.
	/// </summary>
	static void Finger(Component to, GameObject of, float dx)
	{
		Touch(to.gameObject, "OnFingerDown", (Vector2)Camera.main.WorldToScreenPoint(of.transform.position) + new Vector2(dx, 0f));
	}

	/// <summary>
	/// Raw euler z in 0..360, with no signed mapping, so a slight clockwise tilt reads between 340
	/// and 359.
	/// </summary>
	static float Z(GameObject go) { return go.transform.localEulerAngles.z; }
	static float Y(GameObject go) { return go.transform.localPosition.y; }

	static T Build<T>(System.Action<T> set) where T : MonoBehaviour
	{
		Rider();
		T it = null;
		// The prop is added after the main camera, since Finger turns world positions into screen
		// points through Camera.main.
		Host.Build(() => { MainCamera(); it = Add<T>(typeof(T).Name); set(it); });
		Host.Step();
		return it;
	}

	// ---- flying vehicles ----

	FlightVehicle Flight()
	{
		return Build<FlightVehicle>(fv =>
		{
			fv.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
			fv.gameObject.AddComponent<BoxCollider2D>();
			fv.gameObject.AddComponent<TweenPosition>().style = UITweener.Style.PingPong;
			fv.board = Make("Board", fv.transform);
			// Four bars, 0 to 3 along x; bars 0 and 1 at y 0 with zero height, bars 2 and 3 at
			// -0.3.
			fv.bars = Enumerable.Range(0, 4).Select(i => Make("Bar", fv.transform, i, i < 2 ? 0f : -0.3f)).ToArray();
			fv.bars[0].transform.localScale = fv.bars[1].transform.localScale = new Vector3(1f, 0f, 1f);
			fv.flame = new[] { Make("Flame", fv.transform) };
			fv.startTrigger = Trigger("StartTrigger");
			fv.dropTrigger = Trigger("DropTrigger");
			fv.recoverTrigger = Trigger("RecoverTrigger", false);
		});
	}

	[Fact]
	public void FlightVehicle_takes_off_by_itself_steers_by_touch_and_lands()
	{
		FlightVehicle fv = Flight();
		BaseCar car = Car<BaseCar>(-3f);
		// The start trigger parents the car to the platform, makes it kinematic and takes control
		// away.
		Enter(fv.startTrigger, car);
		Assert.Equal(CS.LoseControl, car._ControlState);
		Assert.Same(fv.transform, car.transform.parent);
		Assert.True(car.rigidbody2D.isKinematic);

		Host.Run(0.5f); // thrust of its own, nose down to the right
		Assert.True(fv.rigidbody2D.velocity.x > 0f);
		Assert.InRange(Z(fv.gameObject), 340f, 359f);
		Finger(fv, fv.gameObject, -100f);
		float vx = fv.rigidbody2D.velocity.x;
		Host.Run(1f); // a touch left pushes left, nose up
		Assert.True(fv.rigidbody2D.velocity.x < vx);
		// 1 to 15 degrees is a slight nose-up tilt in this unsigned form.
		Assert.InRange(Z(fv.gameObject), 1f, 15f);

		fv.gameObject.SendMessage("OnFingerUp", new FingerEvent(Vector2.zero));
		// With the finger up, terrain touching the drop trigger starts the landing; 1.1 s later
		// the car is free, gravity scale is 0.8 and bar 0 has folded back to zero height.
		Enter(fv.dropTrigger, Tagged("Terrain"));
		Host.Run(1.1f);
		Assert.True(car.transform.parent == null && !car.rigidbody2D.isKinematic);
		Assert.Equal(CS.PlayerControl, car._ControlState);
		Assert.Equal(0.8f, fv.rigidbody2D.gravityScale);
		Assert.Equal(0f, fv.bars[0].transform.localScale.y, 3);
		Assert.Contains("wood-impact-metal-short", Sounds);
	}

	HelicopterControl Helicopter()
	{
		return Build<HelicopterControl>(hc =>
		{
			// The helicopter has its own body under the control object, with the board 2 units
			// below it and its position tween switched off.
			hc.helicopter = Body("Helicopter", hc.transform);
			hc.helicopter.rigidbody2D.isKinematic = true;
			hc.helicopter.AddComponent<TweenPosition>().enabled = false;
			hc.board = Make("Board", hc.helicopter.transform, 0f, -2f);
			hc.showTrigger = Trigger("ShowTrigger");
			hc.startTrigger = Trigger("StartTrigger");
			hc.finishTrigger = Trigger("FinishTrigger");
			hc._dinosaurBlue = Add<DinosaurBlue>("DinosaurBlue", hc.helicopter.transform);
			hc._dinosaurBlue._SA = hc._dinosaurBlue.gameObject.AddComponent<SkeletonAnimation>();
		});
	}

	[Fact]
	public void HelicopterControl_flies_in_takes_off_steers_by_touch_and_lands()
	{
		HelicopterControl hc = Helicopter();
		BaseCar car = Car<BaseCar>(-20f);
		GameObject heli = hc.helicopter;
		Enter(hc.showTrigger, car);
		Host.Run(2f); // flown in; the bob starts where it is
		Assert.Equal(new Vector3(-9f, -11.5f, 0f), heli.transform.localPosition);

		Enter(hc.startTrigger, car);
		Assert.Same(hc.board.transform, car.transform.parent);
		Assert.Equal("kaichekaixin", hc._dinosaurBlue._SA.state.GetCurrent(0).Animation);
		Vector3 hovered = heli.transform.localPosition;
		Host.Run(0.5f);
		Assert.Equal(hovered, heli.transform.localPosition); // the bob is off: it flies by force
		Assert.True(heli.rigidbody2D.velocity.x > 0f);
		Finger(hc, heli, -100f);
		float vx = heli.rigidbody2D.velocity.x;
		Host.Run(0.2f);
		// A touch to the left lowers the horizontal speed within 0.2 s.
		Assert.True(heli.rigidbody2D.velocity.x < vx);

		Enter(hc.finishTrigger, Tagged("Terrain"));
		// Terrain at the finish trigger unparents the car and hands control back at once.
		Assert.Null(car.transform.parent);
		Assert.Equal(CS.PlayerControl, car._ControlState);
		Host.Run(5f); // home again, ready for another ride
		Assert.Equal(Vector3.zero, heli.transform.localPosition);
		Assert.True(hc.board.layer == 0 && hc.startTrigger.collider2D.enabled);
	}

	[Fact]
	public void Flights_take_touches_only_in_flight_cap_their_speed_sound_while_seen_and_recover()
	{
		FlightVehicle fv = Flight();
		BaseCar car = Car<BaseCar>();
		// Visibility drives the gas loop: while the platform waits, becoming invisible stops it.
		fv.board.SendMessage("OnBecameVisible");
		AudioSource gas = m_Played["gas_release_loop"];
		fv.board.SendMessage("OnBecameInvisible");
		Assert.False(gas.isPlaying);
		fv.board.SendMessage("OnBecameVisible");
		Enter(fv.startTrigger, Tagged("Stone")); // only the player starts it
		Assert.True(fv.startTrigger.collider2D.enabled);
		Enter(fv.startTrigger, car);
		fv.board.SendMessage("OnBecameInvisible"); // flying: the jets keep their sound
		Assert.True(gas.isPlaying);
		Finger(fv, fv.gameObject, -100f); // ignored while the system flies
		Host.Run(0.4f);
		// The touch before this was ignored, so x is still the system's 8.
		Assert.Equal(8f, fv.rigidbody2D.velocity.x); // pushed right until past 4
		Assert.InRange(fv.rigidbody2D.velocity.y, -4f, -3f);
		Host.Run(0.2f);
		Finger(fv, fv.gameObject, -100f);
		Host.Run(1f);
		// A touch after 0.6 s is taken, turning the speed to between -4.5 and -2.5.
		Assert.InRange(fv.rigidbody2D.velocity.x, -4.5f, -2.5f);
		Enter(fv.dropTrigger, Tagged("Stone")); // only terrain lands it
		Assert.True(fv.dropTrigger.collider2D.enabled);
		Enter(fv.dropTrigger, Tagged("Terrain"));
		// Landing on terrain stops the gas loop.
		Assert.False(gas.isPlaying);
		Host.Run(0.6f);
		Vector2 v = fv.rigidbody2D.velocity;
		Finger(fv, fv.gameObject, 100f); // landed: touches do nothing
		Host.Run(0.5f);
		Assert.Equal(v, fv.rigidbody2D.velocity);
		// The platform is moved far off first so that the reset to local zero can be seen; the
		// flame is rescaled to one.
		fv.transform.position = new Vector3(30f, -5f, 0f);
		Enter(fv.recoverTrigger, car); // the car comes back: ready again
		Assert.Equal(Vector3.zero, fv.transform.localPosition);
		Assert.True(fv.GetComponent<TweenPosition>().enabled && fv.dropTrigger.collider2D.enabled);
		Assert.Equal(Vector3.one, fv.flame[0].transform.localScale);
		fv.board.SendMessage("OnBecameVisible");
		Assert.True(gas.isPlaying);

		HelicopterControl hc = Helicopter();
		hc.board.SendMessage("OnBecameVisible");
		hc.board.SendMessage("OnBecameInvisible");
		// Becoming invisible before the ride starts stops the helicopter loop.
		Assert.False(m_Played["helicopters_loop"].isPlaying);
		Enter(hc.showTrigger, car);
		Enter(hc.startTrigger, car);
		Finger(hc, hc.helicopter, -100f); // ignored in the first half second
		// The downward 9 set by hand is replaced within one step by the fixed 8, -2.5.
		hc.helicopter.rigidbody2D.velocity = new Vector2(0f, -9f);
		Host.Step();
		Assert.Equal(new Vector2(8f, -2.5f), hc.helicopter.rigidbody2D.velocity);
	}

	// ---- carts ----

	TransferCar Transfer(out HammerCar hammer)
	{
		HammerCar car = null;
		TransferCar tc = Build<TransferCar>(t =>
		{
			t.systemTrigger = Trigger("SystemTrigger");
			t.loseTrigger = Trigger("LoseTrigger");
			t.finishTrigger = Trigger("FinishTrigger");
			t.resetTrigger = Trigger("ResetTrigger", false);
			t.getoffTrigger = Trigger("GetoffTrigger");
			t.leftborder = Trigger("LeftBorder", false);
			t.groundCollider = Body("Ground");
			// Three boards 4 apart and four wheels 3 apart; the wheels start with fixed angle and
			// sorting order 80, so the ride can be seen to free them and the get-off to reorder
			// them.
			t.boards = Enumerable.Range(0, 3).Select(i => Body("Board", t.transform, i * 4f)).ToArray();
			t.boardCom = t.boards.Select(b => b.transform).ToArray();
			t.wheels = Enumerable.Range(0, 4).Select(i => Body("Wheel", t.transform, i * 3f)).ToArray();
			foreach (GameObject w in t.wheels)
			{
				w.rigidbody2D.fixedAngle = true;
				w.AddComponent<SpriteRenderer>().sortingOrder = 80;
			}
			car = Car<HammerCar>(-5f);
			car.lightAnim = Add<Animator>("Light");
			car.screwsTween = Add<TweenRotation>("Screws");
			car.screwsTween.enabled = false;
			car.chainPar = Make("Chains", car.transform);
			car.chains = new[] { Body("Chain", car.chainPar.transform, 0f, -1f) };
			car.arm_A = car.arm_B = Make("Arm", car.transform);
			// FollowTarget on the main camera, whose deviation the cart sets during the ride.
			Camera.main.gameObject.AddComponent<FollowTarget>().target = car.transform;
		});
		hammer = car;
		return tc;
	}

	[Fact]
	public void TransferCar_runs_its_triggers_in_order_and_hands_control_back()
	{
		TransferCar tc = Transfer(out HammerCar car);
		// A stone at the system trigger changes nothing.
		Enter(tc.systemTrigger, Tagged("Stone"));
		Assert.Equal(CS.PlayerControl, car._ControlState);
		Enter(tc.systemTrigger, car); // system: chains in, the car drives itself on
		float x = car.transform.position.x;
		Host.Run(0.5f);
		// More than 2 units in 0.5 s shows the car is being driven.
		Assert.True(car.transform.position.x > x + 2f);
		Assert.True(car.chains[0].rigidbody2D.isKinematic);

		Enter(tc.loseTrigger, car); // lose: the cart takes the car and rolls
		Assert.Equal(CS.LoseControl, car._ControlState);
		Assert.Same(tc.boards[1].transform, car.transform.parent);
		// The follow camera is pulled back to a z deviation of -18 for the ride.
		Assert.Equal(-18f, Camera.main.GetComponent<FollowTarget>().deviation.z);
		Host.Run(1f);
		Assert.True(tc.boards[1].rigidbody2D.velocity.x > 0f);
		Assert.False(tc.wheels[0].rigidbody2D.fixedAngle);

		Enter(tc.finishTrigger, car); // only the last board ends the ride
		Assert.True(tc.finishTrigger.collider2D.enabled);
		// Enter sends the Collider2D of any component it is given, so passing board 2's transform
		// sends the last board's collider.
		Enter(tc.finishTrigger, tc.boards[2].transform); // finish: the cart brakes
		Assert.True(tc.wheels[0].rigidbody2D.fixedAngle);
		Assert.False(m_Played["rail_truck_loop"].isPlaying);
		Host.Run(0.3f);
		Assert.Equal(CS.PlayerControl, car._ControlState);
		Assert.True(car.transform.parent == null && !car.rigidbody2D.isKinematic);
		Assert.True(tc.leftborder.collider2D.enabled);

		Enter(tc.getoffTrigger, car); // get off: the border opens
		Assert.False(tc.leftborder.collider2D.enabled);
		// The get-off drops the last wheel's sorting order from 80 to 40.
		Assert.Equal(40, tc.wheels[3].GetComponent<SpriteRenderer>().sortingOrder);

		tc.boards[2].transform.localPosition = new Vector3(30f, -4f, 0f);
		Enter(tc.resetTrigger, car); // reset: set up for another ride
		// Reset puts board 2 back at x 8, where it was built at 2 times 4, and wheel sorting back
		// to 80.
		Assert.Equal(new Vector3(8f, 0f, 0f), tc.boards[2].transform.localPosition);
		Assert.True(new[] { tc.systemTrigger, tc.loseTrigger, tc.finishTrigger, tc.getoffTrigger }.All(t => t.collider2D.enabled));
		Assert.Equal(80, tc.wheels[2].GetComponent<SpriteRenderer>().sortingOrder);
	}

	[Fact]
	public void LongTransferCar_speeds_up_coasts_brakes_opens_its_door_and_recovers()
	{
		BaseCar car = Car<BaseCar>();
		LongTransferCar lt = Build<LongTransferCar>(l =>
		{
			l.wheels = new[] { Body("Wheel").rigidbody2D };
			l.boards = new[] { Body("Board", null, 1f).rigidbody2D };
			l.doorBar = Make("DoorBar");
			l.m_Trigger = Trigger("Trigger");
			l.m_Time = 1;
			l.border = Make("Border", l.transform, 1.45f);
			l.recoverTrigger = Trigger("RecoverTrigger");
		});
		Rigidbody2D board = lt.boards[0];
		Enter(lt.m_Trigger, car);
		// Speed is checked at 1, 3 and 6.2 s after the trigger, then the door at 7.7 s.
		Host.Run(1f);
		Assert.InRange(board.velocity.x, 3f, 4.5f); // speeding up
		Host.Run(2f);
		Assert.InRange(board.velocity.x, 8f, 8.3f); // full speed for m_Time
		Host.Run(3.2f);
		Assert.InRange(board.velocity.x, -0.3f, 0.3f); // braked
		Assert.True(lt.wheels[0].fixedAngle);
		Host.Run(1.5f); // the door opens, the border goes
		Assert.Equal(240f, Z(lt.doorBar), 1);
		Assert.False(lt.border.activeSelf);

		board.transform.position = new Vector3(40f, 0f, 0f);
		Enter(lt.recoverTrigger, car);
		// Recover puts the board back at world x 1, where it was built.
		Assert.Equal(new Vector3(1f, 0f, 0f), board.transform.position);
		Assert.True(lt.m_Trigger.activeSelf && lt.border.activeSelf);
	}

	[Fact]
	public void MineCar_leaves_after_its_delay_and_is_destroyed_and_background_carts_turn_at_their_triggers()
	{
		MineCar mc = Build<MineCar>(m =>
		{
			// With leaveDelay 1 the wheels are freed between 0.9 and 1.1 s after MineCarLeave;
			// with destroyDelay 2 the object is gone 2 s later.
			m.leaveDelay = 1;
			m.destroyDelay = 2;
			m.wheels = new[] { Body("Wheel", m.transform) };
			m.wheels[0].rigidbody2D.fixedAngle = true;
			m._dinosaurBlue = Add<DinosaurBlue>("DinosaurBlue", m.transform);
			m._dinosaurBlue._SA = m._dinosaurBlue.gameObject.AddComponent<SkeletonAnimation>();
		});
		mc.MineCarLeave();
		Host.Run(0.9f);
		Assert.True(mc.wheels[0].rigidbody2D.fixedAngle);
		Host.Run(0.2f);
		Assert.False(mc.wheels[0].rigidbody2D.fixedAngle);
		Assert.Contains("rail_truck_loop", Sounds);
		Assert.Equal("kaichekaixin", mc._dinosaurBlue._SA.state.GetCurrent(0).Animation);
		Host.Run(2f);
		// Unity's == treats a destroyed object as equal to null, so this checks the destroy.
		Assert.True(mc == null);

		// No wheels and no DinosaurBlue are set on this one.
		MineCar truck = Build<MineCar>(m => { m.name = "Truck"; m.wheels = new GameObject[0]; });
		truck.MineCarLeave(); // a truck without a rider starts its engine
		Host.Step();
		Assert.Contains("truck_engine_start", Sounds);

		MineBackground bg = Build<MineBackground>(b =>
		{
			b.startTrigger = Trigger("StartTrigger");
			b.endTrigger = Trigger("EndTrigger");
			b.mineCar = new[] { Body("MineCar"), Body("MineCar") };
			b.speed = 2;
		});
		Rigidbody2D cart = bg.mineCar[0].rigidbody2D;
		// The carts keep their own y and move at speed 2 on x; a stone at the end trigger changes
		// nothing.
		cart.velocity = new Vector2(0f, -1f);
		Enter(bg.endTrigger, Tagged("Stone"));
		Host.Step();
		Assert.Equal(new Vector2(2f, -1f), cart.velocity);
		// Cart 1 reaching the end trigger also turns cart 0, so the direction is shared; the start
		// trigger turns it back to +2.
		Enter(bg.endTrigger, bg.mineCar[1].transform);
		Host.Step();
		Assert.Equal(-2f, cart.velocity.x);
		Enter(bg.startTrigger, bg.mineCar[0].transform);
		Host.Step();
		Assert.Equal(2f, cart.velocity.x);
	}

	// ---- bridges and lifts ----

	BrokenBridge Broken(bool recover, bool disappear)
	{
		return Build<BrokenBridge>(b =>
		{
			b.gameObject.AddComponent<BoxCollider2D>();
			b.isDisappear = disappear;
			// Four stones at x 0 to 3, kinematic on layer 10; a recovery trigger, starting off, is
			// only made when asked for.
			b.stones = Enumerable.Range(0, 4).Select(i => Body("Stone", b.transform, i)).ToArray();
			foreach (GameObject st in b.stones)
			{
				st.rigidbody2D.isKinematic = true;
				st.layer = 10;
				st.AddComponent<SpriteRenderer>();
			}
			if (recover) b.recoveryTrigger = Trigger("RecoveryTrigger", false);
		});
	}

	[Fact]
	public void BrokenBridge_drops_its_stones_and_is_rebuilt()
	{
		BrokenBridge bb = Broken(true, true);
		BaseCar car = Car<BaseCar>();
		Enter(bb.gameObject, car);
		Host.Run(1.01f); // one stone each dropGap, after a first gap
		// After 1.01 s the first stone has moved to layer 9 while the second is still held.
		Assert.True(bb.stones[0].layer == 9 && bb.stones[1].rigidbody2D.isKinematic);
		Host.Run(3f); // all fallen, faded and hidden
		Assert.All(bb.stones, st => Assert.False(st.activeSelf));
		// Four stones fall, yet rock_crack is heard twice.
		Assert.Equal(2, Sounds.Count(n => n == "rock_crack"));

		bb.stones[2].transform.localPosition = new Vector3(5f, -9f, 0f);
		Enter(bb.recoveryTrigger, car);
		Assert.True(bb.collider2D.enabled);
		Assert.All(bb.stones, st => Assert.True(st.activeSelf && st.rigidbody2D.isKinematic && st.layer == 10));
		// Recovery restores stone 2 to its build position of x 2, at full alpha, even after it was
		// moved.
		Assert.Equal(new Vector3(2f, 0f, 0f), bb.stones[2].transform.localPosition);
		Assert.Equal(1f, bb.stones[2].GetComponent<SpriteRenderer>().color.a);

		Enter(bb.gameObject, car); // dropping again, rebuilt while stones still fall
		Host.Run(1.01f);
		Enter(bb.recoveryTrigger, car);
		Host.Run(3f);
		// Recovery during a fall holds: once the drop schedule would have ended, every stone is
		// still active, on layer 10 and opaque.
		Assert.All(bb.stones, st => Assert.True(st.activeSelf && st.layer == 10 && st.GetComponent<SpriteRenderer>().color.a == 1f));
	}

	TwinBridge Twin()
	{
		return Build<TwinBridge>(t =>
		{
			t.backTrigger = Trigger("BackTrigger");
			t.boardone = Make("BoardOne");
			t.boardtwo = Make("BoardTwo");
			t.tweenRone = Add<TweenRotation>("GearOne");
			t.tweenRtwo = Add<TweenRotation>("GearTwo");
			// Both gear tweens go to 180 and start off; the switch runs them forward and then
			// back.
			t.tweenRone.to = t.tweenRtwo.to = new Vector3(0f, 0f, 180f);
			t.tweenRone.enabled = t.tweenRtwo.enabled = false;
			t.mSwitch = Trigger("Switch");
			t.switchBar = Make("SwitchBar");
		});
	}

	[Fact]
	public void TwinBridge_swings_its_boards_on_its_switch()
	{
		TwinBridge tb = Twin();
		Click(tb.mSwitch);
		Assert.False(tb.mSwitch.collider2D.enabled);
		Host.Run(1.1f);
		// After the first click board one is at 62 and board two at 60; the switch is off while
		// they swing and on again by 1.1 s.
		Assert.Equal(62f, Z(tb.boardone), 1);
		Assert.Equal(60f, Z(tb.boardtwo), 1);
		Assert.Equal(180f, Z(tb.tweenRone.gameObject), 1);
		Assert.True(tb.mSwitch.collider2D.enabled);
		// Sounds must hold exactly these four, in this order.
		Assert.Equal(new[] { "touch_blinking", "slider_3", "small_gear_loop", "iron_wheel_rotate_2" }, Sounds);

		Click(tb.mSwitch);
		Host.Run(1.1f);
		// A second click swings back: board one to 90 and the gear to 0.
		Assert.Equal(90f, Z(tb.boardone), 1);
		Assert.Equal(0f, Z(tb.tweenRone.gameObject), 1);
	}

	Elevator Lift(Elevator.ElevatorKind kind)
	{
		return Build<Elevator>(e =>
		{
			// Elevator at world x 10; the board sits at local y 5 when up and -5 when down, the
			// rope is 10 up and 100 down, and each move takes 2 s.
			e.transform.position = new Vector3(10f, 0f, 0f);
			e._elevatorKind = kind;
			e.downTrigger = Trigger("DownTrigger");
			e.upTrigger = Trigger("UpTrigger", false);
			e.threeTrigger = Trigger("ThreeTrigger", false);
			e.middleTrigger = Trigger("MiddleTrigger", false);
			e.m_Board = Make("Board", e.transform, 0f, 5f);
			e.boardUpPos = new Vector2(0f, 5f);
			e.boardDownPos = new Vector2(0f, -5f);
			e.m_gear = new[] { Make("Gear") };
			e.m_Rope = new[] { Make("Rope") };
			e.ropeUpLength = 10;
			e.ropeDownLength = 100;
			e.time = 2;
		});
	}

	[Fact]
	public void Elevator_carries_the_car_and_hands_control_back()
	{
		Elevator el = Lift(Elevator.ElevatorKind.twoway);
		// The car starts at (10, 5.5), half a unit above the raised board.
		BaseCar car = Car<BaseCar>(10f, 5.5f);
		Enter(el.downTrigger, car);
		Assert.Equal(CS.LoseControl, car._ControlState);
		Host.Run(1f);
		Assert.InRange(car.transform.position.y, -4.5f, 5f); // rides the board on its way down
		Host.Run(1.01f);
		// After 2.01 s the car rests at -4.5, again half a unit above the lowered board at world y
		// -5.
		Assert.Equal(-4.5f, car.transform.position.y, 3);
		Assert.Null(car.transform.parent);
		Assert.Equal(CS.PlayerControl, car._ControlState);
		// The rope has been scaled to its down length of 100.
		Assert.Equal(100f, el.m_Rope[0].transform.localScale.y, 2);
		Assert.True(el.upTrigger.collider2D.enabled);
	}

	SwitchElevator SwitchLift(out ClampCar clamp)
	{
		ClampCar car = null;
		SwitchElevator se = Build<SwitchElevator>(e =>
		{
			e.m_Board = Make("Board", e.transform);
			// Target point 3 right of the board and 0.5 above it.
			e.targetPoint = Make("TargetPoint", e.m_Board.transform, 3f, 0.5f).transform;
			e.m_Gear = new[] { Make("Gear") };
			e.m_Rope = new[] { Make("Rope") };
			e.ropeLength = new Vector2(10f, 100f);
			e.upTrigger = Trigger("UpTrigger");
			e.downTrigger = Trigger("DownTrigger");
			e.leftSwitch = Trigger("LeftSwitch");
			e.rightSwitch = Trigger("RightSwitch");
			Make("Bar", e.leftSwitch.transform);
			Make("Bar", e.rightSwitch.transform);
			// ClampCar at (1, 0.5), level with the target point.
			car = Car<ClampCar>(1f, 0.5f);
		});
		clamp = car;
		return se;
	}

	[Fact]
	public void SwitchElevator_brings_the_car_to_its_point_and_moves_it_on_its_switches()
	{
		SwitchElevator se = SwitchLift(out ClampCar car);
		Click(se.leftSwitch);
		Assert.Equal(CS.LoseControl, car._ControlState);
		Host.Run(0.5f); // driven onto the point, then lowered
		// 0.5 s after the left switch the car is at x 3 under the target point, and the right
		// switch's bar has turned to 145.
		Assert.Equal(3f, car.transform.position.x, 0);
		Assert.Same(se.targetPoint, car.transform.parent);
		Assert.Equal(145f, Z(se.rightSwitch.transform.GetChild(0).gameObject), 1);
		Click(se.rightSwitch); // busy: ignored
		Host.Run(3f);
		// -13.2 is the point's 0.5 above a board at -13.7, the same height the down trigger snaps
		// to.
		Assert.Equal(-13.2f, car.transform.position.y, 2);
		Assert.Null(car.transform.parent);
		Assert.Equal(CS.PlayerControl, car._ControlState);
		Assert.Equal(100f, se.m_Rope[0].transform.localScale.y, 2);

		Click(se.rightSwitch); // and raised on the right one
		Host.Run(3.5f);
		// Raised back to 0.5, where the point started.
		Assert.Equal(0.5f, car.transform.position.y, 2);
		// Three clicks but two touch_blinking sounds: the ignored right click made none.
		Assert.Equal(2, Sounds.Count(n => n == "touch_blinking"));
		Enter(se.downTrigger, car); // its triggers snap it
		Assert.Equal(-13.7f, Y(se.m_Board));
		Enter(se.upTrigger, car);
		// The up trigger snaps the rope to its 10 length.
		Assert.Equal(10f, se.m_Rope[0].transform.localScale.y);
	}

	MagnetBridge Magnet(bool strong)
	{
		return Build<MagnetBridge>(m =>
		{
			m.magnetPoint = Make("MagnetPoint", m.transform);
			// The slider runs between x -10 and 10, moveTime 2 for each leg.
			m.leftPosition = new Vector2(-10f, 0f);
			m.rightPosition = new Vector2(10f, 0f);
			// The board hangs from the point: by a joint in a scene, as a child here (no physics).
			m.magnetBoard = Body("MagnetBoard", m.magnetPoint.transform, 0f, -1f);
			m.wheelTween = new[] { Make("Wheel") };
			m.rightMoveTrigger = Trigger("RightMoveTrigger");
			m.leftMoveTrigger = Trigger("LeftMoveTrigger");
			m.moveTime = 2;
			m.isStrong = strong;
			if (!strong) return;
			m.upTrigger = Trigger("UpTrigger");
			m.downTrigger = Trigger("DownTrigger", false);
			m.upMoveTrigger = Trigger("UpMoveTrigger", false);
			// Seven chains hung 1 apart, from -1 to -7 below the point.
			m.chains = Enumerable.Range(0, 7).Select(i => Body("Chain", m.magnetPoint.transform, 0f, -1f - i)).ToArray();
		});
	}

	[Fact]
	public void MagnetBridge_carries_a_clamped_car_across()
	{
		MagnetBridge mb = Magnet(false);
		ClampCar car = Car<ClampCar>(-1f);
		Host.Step();
		Enter(mb.rightMoveTrigger, car);
		Assert.Equal(CS.LoseControl, car._ControlState);
		Assert.False(mb.leftMoveTrigger.collider2D.enabled);
		Host.Run(0.5f); // clamped under the board
		Assert.Same(mb.magnetBoard.transform, car.transform.parent);
		Assert.True(car.rigidbody2D.isKinematic && car.arm_A.rigidbody2D.isKinematic);
		// Clamped under the board at y -4.14.
		Assert.Equal(-4.14f, Y(car.gameObject), 2);
		Host.Run(3.5f); // carried to the right end
		Assert.Equal(10f, mb.magnetPoint.transform.localPosition.x, 2);
		Assert.InRange(car.transform.position.x, 10.2f, 10.6f);
		Host.Run(0.8f); // let down, control back
		Assert.Null(car.transform.parent);
		Assert.False(car.rigidbody2D.isKinematic || car.arm_A.rigidbody2D.isKinematic);
		Assert.Equal(CS.PlayerControl, car._ControlState);
		// The left move trigger is on again once the ride ends.
		Assert.True(mb.leftMoveTrigger.collider2D.enabled);
	}

	[Fact]
	public void Bridges_fall_or_roll_once_as_the_player_comes()
	{
		BaseCar car = Car<BaseCar>();
		BrokenBridge bb = Broken(false, false); // no recovery: stones fall and stay
		// A stone does not start the bridge.
		Enter(bb.gameObject, Tagged("Stone"));
		Assert.True(bb.collider2D.enabled);
		Enter(bb.gameObject, car);
		Enter(bb.gameObject, car);
		Host.Run(3f);
		Assert.All(bb.stones, st => Assert.True(st.activeSelf && !st.rigidbody2D.isKinematic));
		// Four metal_creak sounds for four stones: the second player contact did not start another
		// round.
		Assert.Equal(4, Sounds.Count(n => n.StartsWith("metal_creak_")));

		IronRackBridge ir = Build<IronRackBridge>(b => b.ironRacks = Enumerable.Range(0, 3).Select(i =>
		{
			GameObject rack = Trigger("Rack");
			rack.AddComponent<SkeletonAnimation>();
			Body("Collider", rack.transform);
			return rack;
		}).ToArray());
		GameObject r1 = ir.ironRacks[1];
		// The rack is started by OnTriggerStay2D; its animation is 1-1 or 2-1, and the follow-up
		// keeps the same first character with -2.
		Enter(r1, car, "OnTriggerStay2D");
		string first = r1.GetComponent<SkeletonAnimation>().state.GetCurrent(0).Animation;
		Assert.Contains(first, new[] { "1-1", "2-1" });
		Assert.NotEqual(0f, Z(r1.transform.GetChild(0).gameObject)); // tilted, still standing
		Host.Run(1.8f);
		// The collider child is hidden by 1.8 s, and the rack is destroyed by 3.8 s.
		Assert.False(r1.transform.GetChild(0).gameObject.activeSelf);
		Assert.Equal(first[0] + "-2", r1.GetComponent<SkeletonAnimation>().state.GetCurrent(0).Animation);
		Host.Run(2f);
		Assert.True(r1 == null);

		RollBridge rb = Build<RollBridge>(b =>
		{
			b.gameObject.AddComponent<BoxCollider2D>();
			b.m_bridge = new[] { Body("Piece"), Body("Piece") };
			b.m_angle = new[] { 10, 20 };
		});
		foreach (GameObject piece in rb.m_bridge) piece.rigidbody2D.isKinematic = true;
		Enter(rb.gameObject, car);
		Host.Run(0.4f); // one piece after the other
		// By 0.4 s piece 0 has turned to 10 while piece 1 is still at 0; by 0.84 s piece 1 is at
		// 20 and piece 0 is no longer kinematic.
		Assert.Equal(10f, Z(rb.m_bridge[0]), 1);
		Assert.Equal(0f, Z(rb.m_bridge[1]), 1);
		Assert.True(rb.m_bridge[0].rigidbody2D.isKinematic);
		Host.Run(0.44f); // all turned: physics takes them
		Assert.Equal(20f, Z(rb.m_bridge[1]), 1);
		Assert.False(rb.m_bridge[0].rigidbody2D.isKinematic);
	}

	[Fact]
	public void TwinBridge_back_trigger_and_UnilateralBridge_answer_their_contacts()
	{
		TwinBridge tb = Twin();
		BaseCar car = Car<BaseCar>();
		Enter(tb.backTrigger, car); // from the left pose: swings right
		Host.Run(1.1f);
		Assert.Equal(62f, Z(tb.boardone), 1);
		int sounds = Sounds.Count;
		Enter(tb.backTrigger, car); // already right: nothing
		Assert.Equal(sounds, Sounds.Count);

		UnilateralBridge ub = Build<UnilateralBridge>(u =>
		{
			u.m_Trigger = Trigger("Trigger");
			u.board = Body("Board").rigidbody2D;
			u.downTrigger = Trigger("DownTrigger");
			u.rotTrigger = Trigger("RotTrigger");
		});
		Enter(ub.m_Trigger, car);
		Assert.Equal(10000f, ub.board.mass); // heavy while the player is on it
		Enter(ub.m_Trigger, car, "OnTriggerExit2D");
		// Leaving puts the mass back to 5.
		Assert.Equal(5f, ub.board.mass);
		Collider2D wheel = Tagged("Wheel");
		// A wheel is tagged Wheel and put on layer 8.
		wheel.gameObject.layer = 8;
		Enter(ub.downTrigger, wheel);
		Enter(ub.rotTrigger, wheel); // the first two contacts are silent
		Enter(ub.rotTrigger, wheel);
		Enter(ub.rotTrigger, wheel, "OnTriggerExit2D");
		Enter(ub.downTrigger, Body("CarWall").collider2D);
		// Skip keeps only the sounds played since the count taken in the twin bridge part.
		Assert.Equal(new[] { "rotate_down", "rotate_up", "collide_2" }, Sounds.Skip(sounds));
	}

	[Fact]
	public void Elevators_of_each_kind_snap_or_ride_as_their_triggers_say()
	{
		ShearsCar car = Car<ShearsCar>(10f);
		// The shears car gets arm objects as well.
		car.armA = car.armC = Make("Arm");
		Elevator one = Lift(Elevator.ElevatorKind.oneway);
		Enter(one.downTrigger, car); // oneway: the board drops to wait below
		Assert.Equal(-5f, Y(one.m_Board));
		Enter(one.upTrigger, car); // and carries a braking shears car up
		Assert.Equal(BaseCar.CarState.Brake, car._CarState);
		Host.Run(2.01f);
		// After 2.01 s the board is back up at 5 and control returns.
		Assert.Equal(5f, Y(one.m_Board), 3);
		Assert.Equal(CS.PlayerControl, car._ControlState);

		Elevator three = Lift(Elevator.ElevatorKind.threeway);
		Enter(three.downTrigger, car); // threeway: snaps down, arms the rest
		Assert.Equal(-5f, Y(three.m_Board));
		Enter(three.threeTrigger, car); // rides to the middle
		Assert.Equal(CS.LoseControl, car._ControlState);
		Host.Run(2.01f);
		// At the middle stop the rope is 70.
		Assert.Equal(70f, three.m_Rope[0].transform.localScale.y, 2);
		Assert.Equal(CS.PlayerControl, car._ControlState);
		Enter(three.middleTrigger, car); // and to the middle, disarming the ride
		// The middle trigger snaps the board to 0, halfway between -5 and 5.
		Assert.Equal(0f, Y(three.m_Board));
		Assert.False(three.threeTrigger.collider2D.enabled);
	}

	[Fact]
	public void Strong_MagnetBridge_fetches_its_slider_with_the_chains_and_lifts_the_car_along()
	{
		MagnetBridge mb = Magnet(true);
		ClampCar car = Car<ClampCar>(-1f);
		Host.Step();
		mb.magnetBoard.SendMessage("OnBecameVisible");
		Enter(mb.upTrigger, car); // chains in, the slider goes left
		Assert.True(m_Played["chain_2_loop"].isPlaying);
		mb.magnetBoard.SendMessage("OnBecameInvisible"); // and it leaves the screen on the way
		Host.Run(0.95f);
		Assert.False(m_Played["chain_2_loop"].isPlaying);
		// Chain 2, hung at -3, has been drawn up to -0.5 by 0.95 s, and the loop stopped while out
		// of sight.
		Assert.Equal(-0.5f, Y(mb.chains[2]), 3);
		Host.Run(2.5f);
		// By 3.45 s the slider is at the left end, -10.
		Assert.Equal(-10f, mb.magnetPoint.transform.localPosition.x, 2);

		Enter(mb.downTrigger, car); // back over: chains out, lift armed
		Assert.Equal(Vector3.zero, mb.magnetPoint.transform.localPosition);
		// Chains out: chain 1 is back at its hanging -2, and the point is reset to zero.
		Assert.Equal(-2f, Y(mb.chains[1]));
		Enter(mb.upMoveTrigger, car);
		Host.Run(3f);
		Assert.Same(mb.magnetBoard.transform, car.transform.parent);
		// After the up move the car rides under the board to the right end at x 10, and 1 s later
		// it is set down with control back.
		Assert.Equal(10f, mb.magnetPoint.transform.localPosition.x, 2);
		Host.Run(1f);
		Assert.Null(car.transform.parent);
		Assert.Equal(CS.PlayerControl, car._ControlState);
	}
}
