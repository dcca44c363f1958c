/*
 * Tests the borer and bulldozer cars and the level pieces they work with: dig signs, caves, hole
 * eyes, push stones and stone crushers. Each builder makes a rig inside Host.Build, fills the
 * public fields a level would set, and returns the component. A test then calls Host.Step once and
 * sends trigger, collision, touch and click messages by name to the exact child object that would
 * receive them. It advances time with Host.Run and asserts on control and drive states,
 * transforms, animator and particle flags, audio sources and the Sounds record. Tests that call
 * Random.InitState fix the seed first.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The borer (dig signs, caves, hole eyes) and the bulldozer (push stones, stone crushers).</summary>
public class BorerBulldozerTests : Scene
{
	// ---- Borer ----

	/// <summary>The borer as a level holds it: body, bubbles, crown, triggers, cave prefabs and the following camera.</summary>
	static BorerCar Borer(float x = 0f)
	{
		// The rig is made inside Host.Build and handed out through this captured local, so the
		// caller gets the BorerCar once the build has run; most builders below follow the same
		// pattern.
		BorerCar car = null;
		Host.Build(() =>
		{
			GameObject go = Make("BorerCar", null, x, 0f);
			go.tag = "Player";
			go.AddComponent<Rigidbody2D>();
			go.AddComponent<BoxCollider2D>();
			car = go.AddComponent<BorerCar>();
			car.drivePower = 5f;
			car.cOMofCar = Make("COM", go.transform).transform;
			car.body = Make("Body", go.transform);
			car.body.AddComponent<Rigidbody2D>();
			car.wheels = new[] { Make("Wheel", go.transform, -1f, -1f) };
			car.psLeft = Add<ParticleSystem>("PsLeft", go.transform);
			car.psRight = Add<ParticleSystem>("PsRight", go.transform);
			car.bumpTrigger = Make("BumpTrigger", go.transform);
			car.bumpTrigger.AddComponent<BoxCollider2D>().isTrigger = true;
			car.carBody = Make("CarBody", go.transform).transform;
			car.skeletonBody = Make("SkeletonBody", go.transform).transform;
			// The skeleton animation is attached while its object is still active, and the object
			// is hidden just after; tests read car._SA.state to see which skeleton animation
			// plays.
			car._SA = car.skeletonBody.gameObject.AddComponent<SkeletonAnimation>();
			car.skeletonBody.gameObject.SetActive(false);
			car.carStateTrigger = Make("CarStateTrigger", go.transform);
			car.psTrigger = Make("PsTrigger", go.transform, 2f, 0f);
			car.wheelTrigger = Make("WheelTrigger", go.transform, 0f, -1f);
			car.outPointTrigger = Make("OutPointTrigger", go.transform, 2f, 0f);
			car.crownAnim = Add<Animator>("Crown", go.transform, 2f, 0f);
			car.mudPs = Add<ParticleSystem>("MudPs", car.crownAnim.transform);
			car.sparkPs = Add<ParticleSystem>("SparkPs", car.crownAnim.transform);
			car.caveSpawn = Make("CaveSpawn", go.transform, 1f, 0f).transform;
			// The cave ground and mouth stand far below at y = -50 with no parent; the tests look
			// for copies of them named CaveGround(Clone) and CaveMouth(Clone).
			car.clonCaveGround = Make("CaveGround", null, 0f, -50f);
			car.clonCaveMouth = Make("CaveMouth", null, 0f, -50f);
			car.caveBackground = Make("CaveBackground", go.transform);
			car.caveBackground.SetActive(false);
			MainCamera(x).gameObject.AddComponent<FollowTarget>().target = go.transform;
		});
		return car;
	}

	static Collider2D Other(string name, string tag = "Untagged")
	{
		// Gives a fresh trigger collider on each call; the borer tests tell these apart by name
		// (TerrainTrigger, CaveMaskTrigger, OutTerrainTrigger, Cliff) or by tag (Terrain,
		// StoneTerrain, Player, RollStone).
		Collider2D c = Add<BoxCollider2D>(name);
		c.isTrigger = true;
		c.tag = tag;
		return c;
	}

	static DigSign Sign(float x, DigSign.DigDirection dd)
	{
		DigSign sign = null;
		Host.Build(() =>
		{
			GameObject go = Make("DigSign", null, x, 0f);
			Make("Spine", go.transform);
			sign = go.AddComponent<DigSign>();
			sign.dd = dd;
		});
		return sign;
	}

	/// <summary>
	/// OnTerrain reports wheel contact with a Terrain-tagged collider. Terrain sends enter or exit
	/// to the state trigger with a collider named TerrainTrigger, which is untagged, so its name is
	/// what marks it.
	/// </summary>
	static void OnTerrain(BorerCar car) { car.wheelTrigger.SendMessage("OnTriggerStay2D", Other("Ground", "Terrain")); }
	static void Terrain(BorerCar car, string message) { car.carStateTrigger.SendMessage(message, Other("TerrainTrigger")); }

	/// <summary>Free play under ground: the state trigger enters terrain and the short system dig ends.</summary>
	static void GoUnder(BorerCar car)
	{
		Terrain(car, "OnTriggerEnter2D");
		Host.Run(1f);
	}

	static void Tap(GameObject go)
	{
		// UICamera.currentObject is set before OnClick is sent, so during the message it names the
		// tapped object.
		UICamera.currentObject = go;
		go.SendMessage("OnClick");
	}

	[Fact]
	public void Borer_dig_sign_drives_to_it_drills_down_and_leaving_terrain_brings_it_up()
	{
		Rider();
		BorerCar car = Borer(0f);
		DigSign sign = Sign(20f, DigSign.DigDirection.Down);
		Host.Step();
		OnTerrain(car);
		Tap(sign.gameObject);
		// From x = 0 the work point is 20 - 6 = 14, reached after 14 / 6 ≈ 2.33 s, so after 2.4 s
		// the car sits inside the checked range.
		Host.Run(2.4f);
		// Driven at 6 a second to its work point 6 short of the sign, then lifted to drill.
		Assert.InRange(car.transform.position.x, 13.9f, 14.25f);
		Assert.Equal(BaseCar.ControlState.LoseControl, car._ControlState);
		Host.Run(3.5f);
		Assert.Equal(BorerCar.DriveMode.Underground, car._DriveMode);
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);
		// After 3.5 s more, the car points at 283.1 degrees about z and is more than 5 below its
		// start.
		Assert.Equal(283.1f, car.transform.eulerAngles.z, 1);
		Assert.True(car.transform.position.y < -5f);
		// The copied cave mouth lands between 18.7 and 18.9, near the sign at 20, with a mirrored
		// x scale of -1.18; a cave ground copy exists as well.
		GameObject mouth = GameObject.Find("CaveMouth(Clone)");
		Assert.InRange(mouth.transform.position.x, 18.7f, 18.9f);
		Assert.Equal(new Vector3(-1.18f, 1.1f, 1f), mouth.transform.localScale);
		Assert.True(GameObject.Find("CaveGround(Clone)"));
		// Sounds.Skip(2) leaves the first two recorded names out of the comparison.
		Assert.Equal(new[] { "touch_blinking", "machine_up", "machine_start", "digger_begin", "digger_loop", "digger_over" }, Sounds.Skip(2));

		// Within 1 s of leaving terrain, the car drives normally, its own cave background is
		// inactive, and a copy named CaveBackground(Clone) carries a CaveGround.
		Terrain(car, "OnTriggerExit2D");
		Host.Run(1f);
		Assert.Equal(BorerCar.DriveMode.Normal, car._DriveMode);
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);
		Assert.False(car.caveBackground.activeSelf);
		Assert.True(GameObject.Find("CaveBackground(Clone)").GetComponent<CaveGround>());
	}

	[Fact]
	public void Dig_sign_taps_count_only_on_terrain_in_player_control_above_ground()
	{
		Rider();
		BorerCar car = Borer(0f);
		DigSign sign = null;
		Host.Build(() =>
		{
			sign = Sign(20f, DigSign.DigDirection.Down);
			sign._fingerClick = Add<FingerTipClick>("Finger", sign.transform);
		});
		Host.Step();
		// There is no terrain contact yet, so this tap leaves the car in player control.
		Tap(sign.gameObject);
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);
		// Under ground, a tap on terrain is ignored as well and no touch_blinking plays; the
		// finger hint still exists a second later.
		GoUnder(car);
		OnTerrain(car);
		Tap(sign.gameObject);
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);
		Assert.DoesNotContain("touch_blinking", Sounds);
		Host.Run(1f);
		Assert.True(sign._fingerClick);

		Terrain(car, "OnTriggerExit2D");
		Host.Run(1f);
		// Back on the surface and on terrain, a tap hands control to the system. A second tap adds
		// no second touch_blinking, and within 0.4 s the finger hint is destroyed.
		OnTerrain(car);
		Tap(sign.gameObject);
		Assert.Equal(BaseCar.ControlState.SystemControl, car._ControlState);
		Tap(sign.gameObject);
		Assert.Single(Sounds, n => n == "touch_blinking");
		Host.Run(0.4f);
		Assert.False(sign._fingerClick);
	}

	[Fact]
	public void Up_sign_from_the_right_turns_the_car_left_and_drills_in_nose_up()
	{
		Rider();
		BorerCar car = Borer(30f);
		DigSign sign = Sign(20f, DigSign.DigDirection.Up);
		Host.Step();
		OnTerrain(car);
		Tap(sign.gameObject);
		// Tapping a sign to the car's left mirrors the car at once, giving it an x scale of -1.
		Assert.Equal(-1f, car.transform.localScale.x);
		// From x = 30 the work point is 20 + 6 = 26, so 4 / 6 ≈ 0.67 s of driving puts it in the
		// checked range after 0.7 s.
		Host.Run(0.7f);
		Assert.InRange(car.transform.position.x, 25.8f, 26.2f);
		Host.Run(0.6f);
		// 315.3 is -44.7 degrees; with the car mirrored to face left, that turn raises its front
		// end.
		Assert.Equal(315.3f, car.transform.eulerAngles.z, 1);
		Assert.Equal("animation8", car._SA.state.GetCurrent(0).Animation);
		Host.Run(2.2f);
		Assert.Equal(BorerCar.DriveMode.Underground, car._DriveMode);
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);
		// After 2.2 s more the car is under ground, left of the sign and above 7, so it has
		// drilled up and to the left.
		Assert.True(car.transform.position.x < 18f && car.transform.position.y > 7f);
	}

	[Fact]
	public void Underground_the_car_steers_to_the_finger_flips_upside_down_and_surfaces_mirrored()
	{
		Rider();
		BorerCar car = Borer(0f);
		Host.Step();
		GoUnder(car);
		FingerGestures.Finger finger = FingerGestures.GetFinger(0);
		finger.Position = new Vector2(0f, 768f);
		Touch(car.gameObject, "OnFingerDown", finger.Position);
		// Holding the finger sets the crown's isWork flag and starts the mud particles at once.
		Assert.True(car.crownAnim.GetBool("isWork") && car.mudPs.isPlaying);
		Host.Run(1.5f);
		// After 1.5 s the car has turned to between 30 and 90 degrees and its body is still
		// upright.
		Assert.InRange(car.transform.eulerAngles.z, 30f, 90f);
		Assert.Equal(1f, car.carBody.localScale.y);
		Host.Run(1.5f);
		// Past 95 degrees the body turns over, once the 0.467 s flip has played.
		Assert.InRange(car.transform.eulerAngles.z, 95f, 180f);
		// animation2 is playing, but the body's y scale turns to -1 only after the further 0.5 s.
		Assert.Equal("animation2", car._SA.state.GetCurrent(0).Animation);
		Host.Run(0.5f);
		Assert.Equal(-1f, car.carBody.localScale.y);
		Touch(car.gameObject, "OnFingerUp", finger.Position);
		// Once the finger lifts, the position stays exactly the same over 0.5 s, the mud stops and
		// digger_over is the latest sound.
		Vector3 stopped = car.transform.position;
		Host.Run(0.5f);
		Assert.Equal(stopped, car.transform.position);
		Assert.False(car.mudPs.isPlaying);
		Assert.Equal("digger_over", Sounds.Last());

		// Leaving terrain upside down: within 0.9 s the car drives normally, mirrored (x scale -1)
		// with its body upright. Its angle ends at least 179 past the one saved here but below
		// 359; for example, a saved 100 allows 279 to 359.
		float z = car.transform.eulerAngles.z;
		Terrain(car, "OnTriggerExit2D");
		Host.Run(0.9f);
		Assert.Equal(BorerCar.DriveMode.Normal, car._DriveMode);
		Assert.Equal(-1f, car.transform.localScale.x);
		Assert.Equal(1f, car.carBody.localScale.y);
		Assert.InRange(car.transform.eulerAngles.z, z + 179f, 359f);
	}

	[Fact]
	public void Cave_mask_holds_the_drive_state_and_an_out_trigger_digs_the_car_out_to_the_surface()
	{
		Rider();
		BorerCar car = Borer(0f);
		Host.Step();
		// While a CaveMaskTrigger is inside, entering terrain keeps normal driving; once the mask
		// has left, GoUnder takes the car under.
		car.carStateTrigger.SendMessage("OnTriggerEnter2D", Other("CaveMaskTrigger"));
		Terrain(car, "OnTriggerEnter2D");
		Host.Run(1f);
		Assert.Equal(BorerCar.DriveMode.Normal, car._DriveMode);
		car.carStateTrigger.SendMessage("OnTriggerExit2D", Other("CaveMaskTrigger"));
		GoUnder(car);
		// With the mask back inside, leaving terrain keeps the car under ground.
		car.carStateTrigger.SendMessage("OnTriggerEnter2D", Other("CaveMaskTrigger"));
		Terrain(car, "OnTriggerExit2D");
		Host.Run(1f);
		Assert.Equal(BorerCar.DriveMode.Underground, car._DriveMode);

		// An OutTerrainTrigger sent to the car's own object takes control away at once.
		Collider2D exit = Other("OutTerrainTrigger");
		car.SendMessage("OnTriggerEnter2D", exit);
		Assert.Equal(BaseCar.ControlState.LoseControl, car._ControlState);
		// 45 / 50 = 0.9 s, the span run here, after which control has passed to the system.
		Host.Run(0.9f);
		// Turned to 45 degrees at 50 a second before it breaks out.
		Assert.Equal(45f, car.transform.eulerAngles.z, 1);
		Assert.Equal(BaseCar.ControlState.SystemControl, car._ControlState);
		Host.Run(0.5f);
		// The out trigger leaving the out-point trigger sets the cave mouth copy's TweenScale
		// target to a mirrored x of -1.593.
		car.outPointTrigger.SendMessage("OnTriggerExit2D", exit);
		Vector3 mouth = GameObject.Find("CaveMouth(Clone)").GetComponent<TweenScale>().to;
		Assert.Equal(-1.593f, mouth.x, 3);
		Host.Run(1f);
		Assert.Equal(BorerCar.DriveMode.Normal, car._DriveMode);
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);
		// A second later the car is back in player control, launched with x and y velocity both
		// above 100.
		Assert.True(car.rigidbody2D.velocity.x > 100f && car.rigidbody2D.velocity.y > 100f);
	}

	[Fact]
	public void Borer_crown_sparks_on_stone_only_while_pressed_and_a_cliff_drives_it_on()
	{
		Rider();
		BorerCar car = Borer(0f);
		Host.Step();
		GoUnder(car);
		Collider2D stone = Other("Rock", "StoneTerrain");
		// Stone contact alone does not spark, because no finger is down yet.
		car.psTrigger.SendMessage("OnTriggerStay2D", stone);
		Assert.False(car.sparkPs.isPlaying);
		Touch(car.gameObject, "OnFingerDown", new Vector2(1000f, 384f));
		// With the finger held, stone contact swaps mud for sparks and records digger_loop_rock;
		// leaving the stone swaps them back.
		car.psTrigger.SendMessage("OnTriggerStay2D", stone);
		Assert.True(car.sparkPs.isPlaying && !car.mudPs.isPlaying);
		Assert.Contains("digger_loop_rock", Sounds);
		car.psTrigger.SendMessage("OnTriggerExit2D", stone);
		Assert.True(!car.sparkPs.isPlaying && car.mudPs.isPlaying);
		Touch(car.gameObject, "OnFingerUp", new Vector2(1000f, 384f));

		Terrain(car, "OnTriggerExit2D");
		Host.Run(1f);
		// The rotation is reset so that the cliff's drive is measured along world x: 4 further in
		// 0.8 s, after which player control returns.
		car.transform.rotation = Quaternion.identity;
		float x = car.transform.position.x;
		car.SendMessage("OnTriggerEnter2D", Other("Cliff"));
		Assert.Equal(BaseCar.ControlState.SystemControl, car._ControlState);
		Host.Run(0.8f);
		Assert.Equal(x + 4f, car.transform.position.x, 1);
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);
	}

	[Fact]
	public void Hole_eyes_blink_while_the_player_is_in_and_close_when_it_leaves_and_caves_go_when_unseen()
	{
		// Seeds Random with 3 so that each run draws the same numbers.
		Random.InitState(3);
		HoleEyeManage eyes = null;
		Host.Build(() =>
		{
			eyes = Add<HoleEyeManage>("Eyes");
			eyes._holeeye = new HoleEye[2];
			for (int i = 0; i < 2; i++)
			{
				HoleEye eye = eyes._holeeye[i] = Add<HoleEye>("Eye", eyes.transform);
				eye.upEyelid = Make("Up", eye.transform);
				eye.downEyelid = Make("Down", eye.transform);
				// Both eyelids of each eye start with a y scale of 0.
				eye.upEyelid.transform.localScale = eye.downEyelid.transform.localScale = new Vector3(0.5f, 0f, 1f);
			}
		});
		Host.Step();
		Collider2D player = Other("BorerCar", "Player");
		// A RollStone-tagged collider does not wake the eyes, so 8.5 s pass with no sound; a
		// Player-tagged one brings eye_blink within the same span.
		eyes.SendMessage("OnTriggerEnter2D", Other("Stone", "RollStone"));
		Host.Run(8.5f);
		Assert.Empty(Sounds);
		eyes.SendMessage("OnTriggerEnter2D", player);
		Host.Run(8.5f);
		Assert.Contains("eye_blink", Sounds);
		// After the player leaves, 0.2 s passes before the record is cleared. Then 10 s pass
		// silent, and every eyelid ends at y scale 2 (upper) or -2 (lower).
		eyes.SendMessage("OnTriggerExit2D", player);
		Host.Run(0.2f);
		Sounds.Clear();
		Host.Run(10f);
		Assert.Empty(Sounds);
		Assert.All(eyes._holeeye, e => Assert.Equal(new Vector3(0.5f, 2f, 1f), e.upEyelid.transform.localScale));
		Assert.All(eyes._holeeye, e => Assert.Equal(new Vector3(0.5f, -2f, 1f), e.downEyelid.transform.localScale));

		GameObject cave = null;
		Host.Build(() => cave = Add<CaveGround>("Cave").gameObject);
		Host.Step();
		cave.SendMessage("OnBecameVisible");
		Host.Step();
		Assert.True(cave);
		// A destroyed object compares false only after the frame ends (see Object.Destroy in the
		// stubs), hence the Step before each check.
		cave.SendMessage("OnBecameInvisible");
		Host.Step();
		Assert.False(cave);
	}

	// ---- Bulldozer ----

	static BulldozerCar Bulldozer()
	{
		BulldozerCar car = null;
		Host.Build(() =>
		{
			GameObject go = Make("BulldozerCar");
			go.tag = "Player";
			go.AddComponent<Rigidbody2D>();
			go.AddComponent<BoxCollider2D>();
			car = go.AddComponent<BulldozerCar>();
			car.drivePower = 5f;
			car.cOMofCar = Make("COM", go.transform).transform;
			car.body = Make("Body", go.transform);
			car.body.AddComponent<Rigidbody2D>();
			car.psLeft = Add<ParticleSystem>("PsLeft", go.transform);
			car.psRight = Add<ParticleSystem>("PsRight", go.transform);
			car.wheelAnim = Add<Animator>("Wheels", go.transform);
			car.bumpTrigger = Make("BumpTrigger", go.transform);
			car.armA = Make("ArmA", go.transform, 1f, 1f);
			car.armB = Make("ArmB", go.transform, 2f, 1f);
			// ArmC hangs from ArmA and the pusher from ArmC. The pusher has a collider and starts
			// inactive, and the tests read its active flag to see whether the car is pushing.
			car.armC = Make("ArmC", car.armA.transform, 2f, 0f);
			car.pusher = Make("Pusher", car.armC.transform, 1f, 0f);
			car.pusher.AddComponent<BoxCollider2D>();
			car.pusher.SetActive(false);
			MainCamera();
		});
		return car;
	}

	static Collider2D Stone(string name = "RollStone")
	{
		// Every stone is tagged RollStone whatever its name and has a body whose velocity the
		// tests read; BigRollStone differs only by name.
		Collider2D c = Add<BoxCollider2D>(name);
		c.tag = "RollStone";
		c.gameObject.AddComponent<Rigidbody2D>();
		return c;
	}

	static void CountIn(GameObject trigger, int n)
	{
		// Each pass sends a new stone, so n calls count n distinct colliders.
		for (int i = 0; i < n; i++) trigger.SendMessage("OnTriggerEnter2D", Stone());
	}

	static PushStone PushStone(System.Action<PushStone> set)
	{
		PushStone ps = null;
		Host.Build(() =>
		{
			ps = Add<PushStone>("PushStone", null, 10f, 0f);
			ps.stoneTrigger = Make("StoneTrigger", ps.transform);
			ps.countTrigger = Make("CountTrigger", ps.transform, 5f, 0f);
			// The defaults of two stones and an inactive baffle come first, so the caller's set,
			// run last in the same build, can replace them.
			ps.stoneNum = 2;
			ps.baffle = Make("Baffle");
			ps.baffle.SetActive(false);
			set(ps);
		});
		return ps;
	}

	static MineCar Cart()
	{
		MineCar cart = Add<MineCar>("MineCar", null, 20f, 0f);
		cart.wheels = new[] { Make("CartWheel", cart.transform) };
		// The cart's wheel starts with fixedAngle on; a test checks that it is released once the
		// cart leaves.
		cart.wheels[0].AddComponent<Rigidbody2D>().fixedAngle = true;
		return cart;
	}

	static AudioSource Source(string clip)
	{
		// Picks the first AudioSource under the App object whose clip is named Audio/ plus the
		// given name; First throws if there is none.
		return GameObject.Find("App").GetComponentsInChildren<AudioSource>().First(s => s.clip.name == "Audio/" + clip);
	}

	/// <summary>
	/// Screen x 1000 drives forward and 0 backward, as the distances measured in the tests show; y
	/// stays at 384.
	/// </summary>
	static void Drive(BulldozerCar car, float screenX) { Touch(car.gameObject, "OnFingerDown", new Vector2(screenX, 384f)); }

	[Fact]
	public void Bulldozer_pusher_shoves_stones_and_enough_stones_raise_the_arm()
	{
		Rider();
		BulldozerCar car = Bulldozer();
		PushStone ps = PushStone(p => p.arm = Make("Arm", null, 15f, 0f));
		Host.Step();
		Drive(car, 1000f);
		// Driving forward, the car's collider entering the stone trigger brings out the pusher.
		ps.stoneTrigger.SendMessage("OnTriggerEnter2D", car.collider2D);
		Assert.True(car.pusher.activeInHierarchy);
		Collider2D stone = Stone();
		// A stone struck by the pusher gets an x velocity of 0.4.
		car.pusher.SendMessage("OnCollisionEnter2D", new Collision2D(stone));
		Assert.Equal(0.4f, stone.rigidbody2D.velocity.x, 3);
		// stoneNum is 2, so this stone and one more reach it. That withdraws the pusher and both
		// triggers and raises the baffle.
		ps.countTrigger.SendMessage("OnTriggerEnter2D", stone);
		CountIn(ps.countTrigger, 1);
		Assert.False(car.pusher.activeSelf || ps.stoneTrigger.activeSelf || ps.countTrigger.activeSelf);
		Assert.True(ps.baffle.activeSelf);
		// Within 5.1 s the arm turns to 315 degrees and the push stone is destroyed.
		Host.Run(5.1f);
		Assert.Equal(315f, ps.arm.transform.eulerAngles.z, 1);
		Assert.False(ps);
		// Looping names starting with drag_rocks_loop are filtered out, and the first two sounds
		// skipped, before the order is compared.
		Assert.Equal(new[] { "digger_1_down", "drag-rocks_4", "digger_1_up", "machines-gears_up" }, Sounds.Skip(2).Where(n => !n.StartsWith("drag_rocks_loop")));
	}

	[Fact]
	public void Pushing_slows_only_forward_driving_and_only_roll_stones_are_shoved_the_big_one_with_its_loop()
	{
		Rider();
		BulldozerCar car = Bulldozer();
		Host.Step();
		Drive(car, 1000f);
		Host.Step();
		// Forward driving moves 0.1 per step. After CarWorkStart it moves 0.04, while backing up
		// still moves 0.1 the other way, so only forward driving is slowed.
		float x = car.transform.position.x;
		Host.Step();
		Assert.Equal(0.1f, car.transform.position.x - x, 3);
		car.CarWorkStart();
		x = car.transform.position.x;
		Host.Step();
		Assert.Equal(0.04f, car.transform.position.x - x, 3);
		Drive(car, 0f);
		x = car.transform.position.x;
		Host.Step();
		Assert.Equal(-0.1f, car.transform.position.x - x, 3);

		// An untagged body is not shoved. A RollStone-tagged one named BigRollStone is shoved and
		// starts the looped rolling_stone_loop source.
		Collider2D dirt = Add<BoxCollider2D>("Dirt");
		dirt.gameObject.AddComponent<Rigidbody2D>();
		car.pusher.SendMessage("OnCollisionEnter2D", new Collision2D(dirt));
		Assert.Equal(Vector2.zero, dirt.rigidbody2D.velocity);
		Collider2D big = Stone("BigRollStone");
		car.pusher.SendMessage("OnCollisionEnter2D", new Collision2D(big));
		AudioSource loop = Source("rolling_stone_loop");
		Assert.True(loop.isPlaying && loop.loop && big.rigidbody2D.velocity.x > 0f);
		// Ending contact stops the loop, and starting it again lets CarWorkEnd be checked next.
		car.pusher.SendMessage("OnCollisionExit2D", new Collision2D(big));
		Assert.False(loop.isPlaying);
		car.pusher.SendMessage("OnCollisionEnter2D", new Collision2D(big));
		car.CarWorkEnd(); // the pusher goes while it still touches the big stone
		Assert.False(loop.isPlaying);
	}

	[Fact]
	public void Push_stone_skips_a_reversing_car_uncounts_stones_that_roll_out_and_plays_a_hit_with_no_machine()
	{
		Rider();
		BulldozerCar car = Bulldozer();
		PushStone ps = PushStone(p => p.stoneNum = 3);
		Host.Step();
		// A car backing up as it enters gets no pusher; it must leave and come in again driving
		// forward.
		Drive(car, 0f);
		ps.stoneTrigger.SendMessage("OnTriggerEnter2D", car.collider2D);
		Assert.False(car.pusher.activeSelf);
		Drive(car, 1000f);
		ps.stoneTrigger.SendMessage("OnTriggerExit2D", car.collider2D);
		ps.stoneTrigger.SendMessage("OnTriggerEnter2D", car.collider2D);
		Assert.True(car.pusher.activeSelf);
		// Leaving the trigger puts the pusher away again, and the car re-enters before counting.
		ps.stoneTrigger.SendMessage("OnTriggerExit2D", car.collider2D);
		Assert.False(car.pusher.activeSelf);
		ps.stoneTrigger.SendMessage("OnTriggerEnter2D", car.collider2D);

		// stoneNum is 3 here. A stone that enters and leaves counts 0, two more make 2 and leave
		// the pusher out, and the third reaches 3.
		Collider2D back = Stone();
		ps.countTrigger.SendMessage("OnTriggerEnter2D", back);
		ps.countTrigger.SendMessage("OnTriggerExit2D", back);
		CountIn(ps.countTrigger, 2);
		Assert.True(ps.countTrigger.activeSelf && car.pusher.activeSelf);
		CountIn(ps.countTrigger, 1);
		Assert.False(car.pusher.activeSelf);
		// With no arm, airplane or cart set, stone_hit is absent at once and is the last sound
		// after 0.4 s. drag-rocks_4 plays once, and the push stone still exists after 10 s.
		Assert.DoesNotContain("stone_hit", Sounds);
		Host.Run(0.4f);
		Assert.Equal("stone_hit", Sounds.Last());
		Assert.Single(Sounds, n => n == "drag-rocks_4");
		Host.Run(10f);
		Assert.True(ps);
	}

	[Fact]
	public void Push_stone_flies_the_airplane_off_or_sends_the_mine_cart_away()
	{
		Rider();
		BulldozerCar car = Bulldozer();
		DinosaurBlue blue = null;
		PushStone ps = PushStone(p =>
		{
			p.airplane = Make("Airplane", null, 5f, 5f);
			p._dinosaurBlue = blue = Add<DinosaurBlue>("Blue");
			blue._SA = blue.gameObject.AddComponent<SkeletonAnimation>();
			p.board = Make("Board");
		});
		Host.Step();
		// The board becoming visible starts the looped helicopters_loop source; becoming invisible
		// stops it.
		ps.board.SendMessage("OnBecameVisible");
		AudioSource heli = Source("helicopters_loop");
		Assert.True(heli.isPlaying && heli.loop);
		ps.board.SendMessage("OnBecameInvisible");
		Assert.False(heli.isPlaying);
		// Without any Drive call, the trigger entry and two stones play kaichekaixin on the blue
		// dinosaur and raise the baffle.
		ps.stoneTrigger.SendMessage("OnTriggerEnter2D", car.collider2D);
		CountIn(ps.countTrigger, 2);
		Assert.Equal("kaichekaixin", blue._SA.state.GetCurrent(0).Animation);
		Assert.True(ps.baffle.activeSelf);
		// After 7.1 s the airplane sits at local (18, 12, 0), 13 right of and 7 above its start at
		// (5, 5), and the push stone is gone.
		Host.Run(7.1f);
		Assert.Equal(new Vector3(18f, 12f, 0f), ps.airplane.transform.localPosition);
		Assert.False(ps);

		MineCar cart = null;
		PushStone ps2 = PushStone(p => p._mineCar = cart = Cart());
		// leaveDelay is set after the build but before the first Step. With 1, rail_truck_loop is
		// absent at 0.9 s and present by 1.1 s.
		cart.leaveDelay = 1;
		Host.Step();
		ps2.stoneTrigger.SendMessage("OnTriggerEnter2D", car.collider2D);
		CountIn(ps2.countTrigger, 2);
		Host.Run(0.9f);
		Assert.DoesNotContain("rail_truck_loop", Sounds);
		Host.Run(0.2f);
		Assert.Contains("rail_truck_loop", Sounds);
		Host.Step();
		// One step later the wheel's fixedAngle is off and it spins with negative angular
		// velocity.
		Assert.True(!cart.wheels[0].rigidbody2D.fixedAngle && cart.wheels[0].rigidbody2D.angularVelocity < 0f);
		Host.Run(5f);
		// Within 5 s more, the cart and the second push stone are gone, and no stone_hit plays
		// because a machine was present.
		Assert.False(cart);
		Assert.False(ps2);
		Assert.DoesNotContain("stone_hit", Sounds);
	}

	// ---- Stone crushers ----

	static PushStoneCrushing Crusher(PushStoneCrushing.StoneCrushingMode mode, float x = 10f)
	{
		PushStoneCrushing c = null;
		Host.Build(() =>
		{
			c = Add<PushStoneCrushing>("Crusher", null, x, 0f);
			c._stoneCrushingmode = mode;
			c.stoneNum = 2;
			c.workTrigger = Make("WorkTrigger", c.transform);
			c.countTrigger = Make("CountTrigger", c.transform, 4f, 0f);
			c.desStoneTrigger = Make("DesStoneTrigger", c.transform, 8f, 0f);
			c._mineCar = Cart();
			c.gemMouth = Make("Mouth", c.transform);
			GameObject gems = Make("Gems", c.transform, 2f, 2f);
			// Each gem has a body and a GemItem and is active from the start only in Third mode.
			c.gems = new GameObject[2];
			for (int i = 0; i < 2; i++)
			{
				c.gems[i] = Make("Gem", gems.transform);
				c.gems[i].AddComponent<Rigidbody2D>();
				c.gems[i].AddComponent<GemItem>();
				c.gems[i].SetActive(mode == PushStoneCrushing.StoneCrushingMode.Third);
			}
			c.stoneSpawn = new[] { Make("Spawn", c.transform).transform, Make("Spawn", c.transform).transform };
			c.crushedStones = new[] { Make("Crushed", null, 0f, -50f) };
			c.transporter = Make("Transporter", c.transform);
			c.transporterRot = Make("TransporterRot", c.transform);
			c.transporterBrace = Make("Brace", c.transform);
			Make("BraceArm", c.transporterBrace.transform);
			c.baffle = Make("Baffle", c.transform);
			// Only Fifth mode starts with its baffle active.
			c.baffle.SetActive(mode == PushStoneCrushing.StoneCrushingMode.Fifth);
			c.gearsTween = new TweenRotation[5];
			for (int i = 0; i < 5; i++)
			{
				c.gearsTween[i] = Add<TweenRotation>("Gear", c.transform);
				// Five gear tweens are set to loop but start disabled; the tests read enabled to
				// see which gears turn.
				c.gearsTween[i].style = UITweener.Style.Loop;
				c.gearsTween[i].enabled = false;
			}
			// The seven animators are made in this order and mapped by index into
			// PushStoneCrushingAnim; RedStone, Water and Flow start disabled, and Light's object
			// starts inactive.
			string[] names = { "Upflow", "Mixing", "RedStone", "Water", "Flow", "Detritus", "Light" };
			Animator[] a = names.Select(n => Add<Animator>(n, c.transform)).ToArray();
			c.anim = new PushStoneCrushing.PushStoneCrushingAnim { detritusUpflow = a[0], detritusMixing = a[1], mixingRedStone = a[2], detritusWater = a[3], detritusFlow = a[4], detritus = a[5], light = a[6] };
			a[2].enabled = a[3].enabled = a[4].enabled = false;
			a[6].gameObject.SetActive(false);
		});
		return c;
	}

	/// <summary>
	/// A gem counts as clickable once it carries a UIEventListener with an onClick handler; with no
	/// listener, the ?. gives null and so false.
	/// </summary>
	static bool Clickable(GameObject gem) { return gem.GetComponent<UIEventListener>()?.onClick != null; }

	[Fact]
	public void Crusher_first_mode_starts_with_the_car_pulls_stones_in_crushes_them_into_the_cart_and_pops_gems()
	{
		// Seeds Random with 1 so that each run draws the same numbers.
		Random.InitState(1);
		Rider();
		BulldozerCar car = Bulldozer();
		PushStoneCrushing c = Crusher(PushStoneCrushing.StoneCrushingMode.First);
		Host.Step();
		// The car entering the work trigger brings out the pusher and the light and plays the
		// first upflow animation. Leaving with no stone inside plays the third and turns the light
		// off.
		c.workTrigger.SendMessage("OnTriggerEnter2D", car.collider2D);
		Assert.True(car.pusher.activeSelf && c.anim.light.gameObject.activeSelf);
		Assert.Equal("DetritusUpflow_1Animation", c.anim.detritusUpflow.playing);
		c.workTrigger.SendMessage("OnTriggerExit2D", car.collider2D);
		Assert.Equal("DetritusUpflow_3Animation", c.anim.detritusUpflow.playing);
		Assert.False(c.anim.light.gameObject.activeSelf);
		Collider2D lost = Stone();
		// This stone in the destroy trigger is gone 0.6 s after the count completes.
		c.desStoneTrigger.SendMessage("OnTriggerEnter2D", lost);
		// With a rock still inside, backing out leaves the machine running.
		c.workTrigger.SendMessage("OnTriggerEnter2D", car.collider2D);
		Collider2D stone = Stone();
		c.countTrigger.SendMessage("OnTriggerEnter2D", stone);
		c.workTrigger.SendMessage("OnTriggerExit2D", car.collider2D);
		Assert.True(c.anim.light.gameObject.activeSelf);
		// This entry plus one more stone reaches stoneNum 2 and retires the pusher and both
		// triggers.
		c.workTrigger.SendMessage("OnTriggerEnter2D", car.collider2D);
		CountIn(c.countTrigger, 1);
		Assert.False(car.pusher.activeSelf || c.workTrigger.activeSelf || c.countTrigger.activeSelf);
		// After 0.6 s the counted stone is a kinematic trigger, the cart's rail_truck_loop has
		// sounded and the first gem is still hidden. 1.5 s later the stone sits at local zero and
		// gem 0 is out, moving left at 4.
		Host.Run(0.6f);
		Assert.False(lost);
		Assert.True(stone.isTrigger && stone.rigidbody2D.isKinematic);
		Assert.Contains("rail_truck_loop", Sounds);
		Assert.False(c.gems[0].activeSelf);
		Host.Run(1.5f);
		Assert.Equal(Vector3.zero, stone.transform.localPosition);
		Assert.True(c.gems[0].activeSelf);
		Assert.Equal(-4f, c.gems[0].rigidbody2D.velocity.x, 3);
		// After another 1.2 s both gems are clickable at unit scale, rocks_blender_1 has sounded
		// and a Crushed copy hangs under the cart.
		Host.Run(1.2f);
		Assert.True(Clickable(c.gems[0]) && Clickable(c.gems[1]));
		Assert.Equal(Vector2.one, (Vector2)c.gems[1].transform.localScale);
		Assert.Contains("rocks_blender_1", Sounds);
		Assert.True(c._mineCar.transform.Find("Crushed(Clone)"));
	}

	[Fact]
	public void Crusher_later_modes_run_their_machines_to_the_gems_and_the_cart()
	{
		Random.InitState(2);
		Rider();
		BulldozerCar car = Bulldozer();
		var modes = new[] { PushStoneCrushing.StoneCrushingMode.Second, PushStoneCrushing.StoneCrushingMode.Third, PushStoneCrushing.StoneCrushingMode.Fourth, PushStoneCrushing.StoneCrushingMode.Fifth };
		// Each crusher stands along x at ten times its mode's numeric value.
		PushStoneCrushing[] cs = modes.Select(m => Crusher(m, 10f * (int)m)).ToArray();
		Collider2D[] stones = cs.Select(c => Stone()).ToArray();
		Host.Step();
		for (int i = 0; i < cs.Length; i++)
		{
			// Each crusher gets the car, one stone and then one more, reaching its stoneNum of 2.
			cs[i].workTrigger.SendMessage("OnTriggerEnter2D", car.collider2D);
			cs[i].countTrigger.SendMessage("OnTriggerEnter2D", stones[i]);
			CountIn(cs[i].countTrigger, 1);
		}
		// After 20 s every crusher has clickable gems and plays MixingRedStone3Animation; only
		// Third mode's cart remains.
		Host.Run(20f);
		foreach (PushStoneCrushing c in cs)
		{
			bool isThird = c._stoneCrushingmode == PushStoneCrushing.StoneCrushingMode.Third;
			Assert.True(Clickable(c.gems[0]) && Clickable(c.gems[1]), c._stoneCrushingmode.ToString());
			Assert.Equal(isThird, (bool)c._mineCar);
			Assert.Equal("MixingRedStone3Animation", c.anim.mixingRedStone.playing);
		}
		PushStoneCrushing second = cs[0], third = cs[1], fourth = cs[2], fifth = cs[3];
		// Second mode leaves its transporter at (-5.9, -1.66) turned to 270 degrees, its baffle
		// up, red-stone mixing enabled and every gear stopped.
		Assert.Equal(new Vector3(-5.9f, -1.66f, 0f), second.transporter.transform.localPosition);
		Assert.Equal(270f, second.transporter.transform.localEulerAngles.z, 1);
		Assert.True(second.baffle.activeSelf && second.anim.mixingRedStone.enabled);
		Assert.All(second.gearsTween, g => Assert.False(g.enabled));

		// Third mode moves its gem holder to (5, -7), runs the water animation and the first gear,
		// and holds its stone kinematic at local zero.
		Assert.Equal(new Vector3(5f, -7f, 0f), third.gems[0].transform.parent.localPosition);
		Assert.Equal("DetritusWater3Animation", third.anim.detritusWater.playing);
		Assert.True(third.anim.detritusWater.enabled && third.gearsTween[0].enabled);
		Assert.Equal(Vector3.zero, stones[1].transform.localPosition);
		Assert.True(stones[1].rigidbody2D.isKinematic && third.anim.detritusMixing.enabled);

		// Fourth mode ends with the light's end animation and the third flow and upflow
		// animations, its stone kinematic.
		Assert.Equal("MixingMachineLightEndAnimation", fourth.anim.light.playing);
		Assert.Equal("DetritusFlow_3Animation", fourth.anim.detritusFlow.playing);
		Assert.Equal("DetritusUpflow_3Animation", fourth.anim.detritusUpflow.playing);
		Assert.True(stones[2].rigidbody2D.isKinematic);

		// Fifth mode leaves its transporter at (-4.47, -1.11) and its brace at 108 degrees with
		// the arm at unit scale, the baffle down and the first gear stopped.
		Assert.Equal(new Vector3(-4.47f, -1.11f, 0f), fifth.transporter.transform.localPosition);
		Assert.Equal(108f, fifth.transporterBrace.transform.localEulerAngles.z, 1);
		Assert.Equal(Vector3.one, fifth.transporterBrace.transform.GetChild(0).localScale);
		Assert.False(fifth.baffle.activeSelf || fifth.gearsTween[0].enabled);
	}
}
