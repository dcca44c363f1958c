/*
 * xUnit tests for the clamp car and the hammer truck. Level creates the rider, the camera and the
 * car, fills in the car-specific parts from Clamp or Hammer, adds each test's level objects, then
 * takes one Host.Step. Tests then drive the scene with simulated taps (Click) and two-sided
 * trigger contacts (Enter), move time forward with Host.Run and check parenting, colliders,
 * sorting orders, layers, animations and the Sounds record. Locals captured by the build lambdas
 * are read after the level is built.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The clamp car and the hammer truck.</summary>
public class ClampHammerTests : CarScene
{
	/// <summary>NGUI's click: only an active object whose collider (if any) is on can be hit.</summary>
	static bool Click(GameObject go)
	{
		// An object with no collider can still be clicked. Because a hidden object or a disabled
		// collider makes Click return false, tests assert on the result to see whether game code
		// has switched a target off.
		Collider2D c = go.GetComponent<Collider2D>();
		if (!go.activeInHierarchy || (c != null && !c.enabled)) return false;
		// currentObject is set before OnClick is sent, so handlers that read it see the tapped
		// object.
		UICamera.currentObject = go;
		go.SendMessage("OnClick");
		return true;
	}

	/// <summary>A contact as the host reports it: to both sides, only between active, enabled colliders.</summary>
	static bool Enter(GameObject trigger, GameObject other)
	{
		// Both objects need a Collider2D because the enabled flag of each is read. Each side
		// receives the other's collider. A false result shows that earlier game logic deactivated
		// one of the objects or turned its collider off.
		Collider2D a = trigger.GetComponent<Collider2D>(), b = other.GetComponent<Collider2D>();
		if (!trigger.activeInHierarchy || !other.activeInHierarchy || !a.enabled || !b.enabled) return false;
		trigger.SendMessage("OnTriggerEnter2D", b);
		other.SendMessage("OnTriggerEnter2D", a);
		return true;
	}

	/// <summary>
	/// Returns the object so that it can be chained inside expressions such as
	/// Hide(Body(...)).AddComponent.
	/// </summary>
	static GameObject Hide(GameObject go) { go.SetActive(false); return go; }

	static T Off<T>(string name) where T : Behaviour
	{
		T b = Add<T>(name);
		b.enabled = false;
		return b;
	}

	/// <summary>A body that is drawn.</summary>
	new static GameObject Body(string name, Transform parent = null, float x = 0f, float y = 0f, bool kinematic = false)
	{
		GameObject go = CarScene.Body(name, parent, x, y, kinematic);
		go.AddComponent<SpriteRenderer>();
		return go;
	}

	static GameObject Trigger(string name, Transform parent = null, float x = 0f, float y = 0f)
	{
		GameObject go = Make(name, parent, x, y);
		// Triggers get no Rigidbody2D.
		go.AddComponent<BoxCollider2D>().isTrigger = true;
		return go;
	}

	/// <summary>
	/// Gems are kinematic, drawn and inactive from the start.
	/// </summary>
	static GemItem Gem(string name, Transform parent) { return Hide(Body(name, parent, 0f, 0f, true)).AddComponent<GemItem>(); }

	static MineCar Cart(float x)
	{
		MineCar cart = Add<MineCar>("MineCar", null, x);
		cart.wheels = new[] { Body("CartWheel", cart.transform) };
		// The cart's single wheel starts with fixedAngle set.
		cart.wheels[0].rigidbody2D.fixedAngle = true;
		return cart;
	}

	/// <summary>The car with its parts, the rider and the camera, built with the test's objects, then started.</summary>
	static T Level<T>(Action<T> parts, Action build) where T : BaseCar
	{
		T car = null;
		// The rider and camera are made before Host.Build. Inside it, parts runs before build, so
		// level objects added by the test can refer to the car's filled-in fields. drivePower is
		// fixed at 5 for every level car.
		Rider();
		MainCamera();
		Host.Build(() =>
		{
			car = Car<T>(typeof(T).Name, 0f);
			car.drivePower = 5f;
			parts(car);
			build();
		});
		Host.Step();
		return car;
	}

	// ---- clamp car ----

	static ClampCar Clamp(Action build)
	{
		// Arms A, B and C sit at x = 1, 2 and 3 on y = 1, each with a hinge and no rigidbody.
		// armcPoint coincides with arm_C, and the paw objects are children of arm_C. Grabbed
		// objects are expected to end up under pawPoint.
		return Level<ClampCar>(car =>
		{
			Transform t = car.transform;
			car.arm_A = Make("Arm_A", t, 1f, 1f); car.arm_A.AddComponent<HingeJoint2D>();
			car.arm_B = Make("Arm_B", t, 2f, 1f); car.arm_B.AddComponent<HingeJoint2D>();
			car.arm_C = Make("Arm_C", t, 3f, 1f); car.arm_C.AddComponent<HingeJoint2D>();
			car.armcPoint = Make("ArmcPoint", t, 3f, 1f).transform;
			car.pawPoint = Make("PawPoint", car.arm_C.transform).transform;
			car.pawUp = Make("PawUp", car.arm_C.transform);
			car.pawDown = Make("PawDown", car.arm_C.transform);
			car.wheelParticleTrigger = Trigger("WheelParticleTrigger", t);
			car._wheelParticle = Add<ParticleSystem>("WheelParticle", t);
		}, build);
	}

	static ClampObject Grabbable(string name, ClampObjectLable label, float x, float y = 0f)
	{
		ClampObject obj = Body(name, null, x, y).AddComponent<ClampObject>();
		obj._clampObjectLable = label;
		// Only frozen gems get an Ice child with a sprite. Tests read it as GetChild(0) for its
		// sorting order and layer.
		if (label == ClampObjectLable.FrozenGem) Make("Ice", obj.transform).AddComponent<SpriteRenderer>();
		return obj;
	}

	static Boilers Boiler(float x)
	{
		Boilers b = Add<Boilers>("Boilers");
		b.boiler = Trigger("Boiler", null, x);
		// Each boiler has a single discard point two units above its trigger.
		b.discardPoint = new[] { Make("BoilerPoint", null, x, 2f).transform };
		return b;
	}

	static bool Free(BaseCar car) { return car._ControlState == BaseCar.ControlState.PlayerControl; }

	/// <summary>
	/// Accepts a position within 0.2 of x. For example, At(car, 4f) passes for any x from 3.8 to
	/// 4.2.
	/// </summary>
	static void At(BaseCar car, float x) { Assert.InRange(car.transform.position.x, x - 0.2f, x + 0.2f); }

	/// <summary>
	/// Needs a SpriteRenderer on that very object.
	/// </summary>
	static int Order(Component c) { return c.GetComponent<SpriteRenderer>().sortingOrder; }

	[Fact]
	public void Clamp_fetches_tapped_ore_stone_and_crusher_releases_gems_and_cart()
	{
		ClampObject stone = null; ClampPulverizerOne p = null; GameObject[] gems = null;
		ClampCar car = Clamp(() =>
		{
			stone = Grabbable("OreStone", ClampObjectLable.OreStone1, 10f);
			p = Add<ClampPulverizerOne>("PulverizerOne");
			p.machine = Trigger("Machine", null, 15f);
			p.transport = Make("Transport", null, 15f, -1f);
			p.gearTween = Off<TweenRotation>("Gear");
			p.fanTween = Off<TweenRotation>("Fan");
			p.discardPoint = Make("DiscardPoint", null, 15f, 2f).transform;
			p.destoryTrigger = Trigger("DestroyTrigger", null, 15f, -2f);
			p.stoneAnim = Off<Animator>("Stone");
			p.detritusMixingAnim = Off<Animator>("Mixing");
			p.detritusFlowAnim = Off<Animator>("Flow");
			p.detritusAnim = Off<Animator>("Detritus");
			p._mineCar = Cart(20f);
			Transform gp = Add<Gemstones>("GemsP", null, 18f).transform;
			p.gems = gems = new[] { Gem("GemA", gp).gameObject, Gem("GemB", gp).gameObject };
		});

		// The car stops short of each target: the stone at 10 puts the car at 4, and the machine
		// at 15 puts it at 12.
		Assert.True(Click(stone.gameObject));
		Host.Run(3f);
		At(car, 4f);
		Assert.Same(car.pawPoint, stone.transform.parent);
		Assert.False(stone.collider2D.enabled);
		Assert.True(Free(car));

		Assert.True(Click(p.machine));
		Host.Run(3f);
		At(car, 12f);
		Assert.Same(p.discardPoint, stone.transform.parent);
		// Once the stone is let go at the discard point it is expected on layer 31 with sorting
		// order 43, and it is simulated again.
		Assert.Equal(31, stone.gameObject.layer);
		Assert.Equal(43, Order(stone));
		Assert.False(stone.rigidbody2D.isKinematic);

		Assert.True(Enter(p.machine, stone.gameObject));
		// The contact turns the machine's collider off, so a second stone would not reach it.
		Assert.False(p.machine.collider2D.enabled);
		Host.Run(7f);
		// After seven seconds every gem has a click listener, the cart wheel turns backwards and
		// the stone animation is playing.
		Assert.All(gems, g => Assert.NotNull(g.GetComponent<UIEventListener>().onClick));
		Assert.True(p._mineCar.wheels[0].rigidbody2D.angularVelocity < 0f);
		Assert.Contains("rail_truck_loop", Sounds);
		Assert.Equal("OrangeStone_3Animation", p.stoneAnim.playing);
	}

	[Fact]
	public void Clamp_taps_count_only_when_free_and_a_new_grab_lets_the_held_one_go()
	{
		ClampObject a = null, b = null; Boilers boiler = null;
		ClampCar car = Clamp(() =>
		{
			a = Grabbable("GemA", ClampObjectLable.FrozenGem, 10f);
			b = Grabbable("GemB", ClampObjectLable.FrozenGem, 16f);
			boiler = Boiler(26f);
		});

		// Nothing held: the boiler ignores the tap.
		Click(boiler.boiler);
		Host.Run(1f);
		// Checked to two decimals: the car has not left x = 0.
		Assert.Equal(0f, car.transform.position.x, 2);
		Assert.DoesNotContain("click_touch_cartoon", Sounds);

		// While the clamp is busy other taps are ignored.
		Click(a.gameObject);
		Host.Run(0.5f);
		// Both taps come during the first grab, half a second in, so after 2.5 more seconds the
		// car holds a and stands at 4, as for a single tap.
		Click(b.gameObject);
		Click(boiler.boiler);
		Host.Run(2.5f);
		At(car, 4f);
		Assert.Same(car.pawPoint, a.transform.parent);
		// Once held, the ice child draws at order 56.
		Assert.Equal(56, Order(a.transform.GetChild(0)));

		// A new grab first lets go of the held gem.
		Click(b.gameObject);
		Host.Run(3f);
		Assert.Null(a.transform.parent);
		Assert.True(a.collider2D.enabled && !a.rigidbody2D.isKinematic);
		// The released gem is simulated again, can collide and draws at order 50. The car then
		// fetches b from 16 and stops at 10.
		Assert.Equal(50, Order(a));
		At(car, 10f);
		Assert.Same(car.pawPoint, b.transform.parent);

		// The boiler takes the frozen gem; a dropped gem can no longer be grabbed.
		Assert.True(Click(boiler.boiler));
		Host.Run(3.5f);
		Assert.Same(boiler.discardPoint[0], b.transform.parent);
		// The discarded gem draws at 37, its ice at 36 on layer 31.
		Assert.Equal(37, Order(b));
		Assert.Equal(36, Order(b.transform.GetChild(0)));
		Assert.Equal(31, b.transform.GetChild(0).gameObject.layer);
		float x = car.transform.position.x;
		// Click still reaches the dropped gem, since it is active with its collider on, but the
		// car stays put and stays under player control.
		Assert.True(Click(b.gameObject));
		Host.Run(1f);
		Assert.Equal(x, car.transform.position.x, 3);
		Assert.True(Free(car));
	}

	[Fact]
	public void Crane_takes_only_a_box_lifts_it_and_blocks_the_board_meanwhile()
	{
		ClampObject box = null; CraneArm crane = null; Boilers boiler = null;
		ClampCar car = Clamp(() =>
		{
			box = Grabbable("Box", ClampObjectLable.Box, 10f);
			crane = Add<CraneArm>("Crane");
			crane.bigArm = Make("BigArm", null, 30f);
			crane.board = Trigger("Board", crane.bigArm.transform, 2f);
			crane.discardPoint = new[] { Make("CranePoint", null, 32f, 2f).transform };
			crane.countTrigger = Trigger("CountTrigger", null, 32f, 1f);
			boiler = Boiler(20f);
		});
		Click(box.gameObject);
		Host.Run(3f);
		// The tap on the boiler comes while the box is held; the car stays at 4 and no tap sound
		// plays.
		Click(boiler.boiler);
		Host.Run(1f);
		At(car, 4f);
		Assert.DoesNotContain("click_touch_cartoon", Sounds);

		Assert.True(Click(crane.board));
		Host.Run(6f);
		Assert.Same(crane.discardPoint[0], box.transform.parent);
		Assert.Equal(50, Order(box));

		Assert.True(Enter(crane.countTrigger, box.gameObject));
		Host.Run(0.6f);
		// 0.6 seconds after the count contact, the box rides on the board and the board stops
		// taking taps.
		Assert.Same(crane.board.transform, box.transform.parent);
		Assert.False(crane.board.collider2D.enabled);
		Host.Run(3f);
		// Angles are compared to whole degrees. After three seconds the arm is at 310 and the box
		// has been destroyed; Assert.False(box) relies on a destroyed UnityEngine.Object
		// converting to false.
		Assert.Equal(310f, crane.bigArm.transform.localEulerAngles.z, 0);
		Assert.False(box);
		Host.Run(3f);
		// Three seconds later the arm reads 359, just short of a full turn, and the board takes
		// taps again.
		Assert.Equal(359f, crane.bigArm.transform.localEulerAngles.z, 0);
		Assert.True(crane.board.collider2D.enabled);
	}

	[Fact]
	public void Clamp_throws_a_grabbed_hammer_and_the_hammer_breaks_the_wall()
	{
		ClampObject hammer = null; ClampHammerToWall wall = null;
		ClampCar car = Clamp(() =>
		{
			hammer = Grabbable("Hammer", ClampObjectLable.Hammer, 10f);
			wall = Add<ClampHammerToWall>("HammerToWall");
			wall.stonesP = Trigger("Stones", null, 16f);
			wall.stones = new[] { Body("S0", wall.stonesP.transform, 0f, 0f, true), Body("S1", wall.stonesP.transform, 0f, 1f, true) };
			wall.border = Trigger("Border", null, 17f);
		});
		Click(hammer.gameObject);
		// This is checked before any time runs: of the two sounds, only stone_hit has been
		// recorded.
		Assert.Equal(new[] { "stone_hit" }, Sounds.FindAll(s => s == "stone_hit" || s == "touch_blinking"));
		Host.Run(3f);
		Assert.Null(hammer.transform.parent);
		Assert.False(hammer.rigidbody2D.isKinematic);
		Assert.True(hammer.rigidbody2D.velocity.x > 0f);
		// The thrown hammer loses its label, leaves the paw and flies right, and the car is free
		// again.
		Assert.Equal(ClampObjectLable.None, hammer._clampObjectLable);
		Assert.True(Free(car));

		Assert.True(Enter(wall.stonesP, hammer.gameObject));
		// The first hit switches the stones trigger off, so a second contact is not delivered.
		Assert.False(Enter(wall.stonesP, hammer.gameObject));
		Assert.False(wall.border.activeSelf);
		Assert.All(wall.stones, st => Assert.True(!st.rigidbody2D.isKinematic && st.rigidbody2D.velocity.x > 0f && st.rigidbody2D.velocity.y > 0f && st.rigidbody2D.angularVelocity < 0f));
		Host.Run(2.1f);
		// The flying stones are destroyed after 2.1 seconds.
		Assert.All(wall.stones, st => Assert.False(st));
	}

	[Fact]
	public void Clamp_wheel_dust_shows_only_while_its_trigger_stays_on_terrain()
	{
		ClampCar car = Clamp(() => { });
		GameObject ground = Make("Ground");
		ground.tag = "Terrain";
		Collider2D terrain = ground.AddComponent<BoxCollider2D>();
		Collider2D stone = Make("Stone").AddComponent<BoxCollider2D>();

		// Stay on terrain gives 30 and stay on a non-terrain collider gives 0. Leaving a
		// non-terrain collider keeps the rate, but leaving the terrain sets it to 0.
		car.wheelParticleTrigger.SendMessage("OnTriggerStay2D", terrain);
		Assert.Equal(30f, car._wheelParticle.emissionRate);
		car.wheelParticleTrigger.SendMessage("OnTriggerStay2D", stone);
		Assert.Equal(0f, car._wheelParticle.emissionRate);
		car.wheelParticleTrigger.SendMessage("OnTriggerStay2D", terrain);
		car.wheelParticleTrigger.SendMessage("OnTriggerExit2D", stone);
		Assert.Equal(30f, car._wheelParticle.emissionRate);
		car.wheelParticleTrigger.SendMessage("OnTriggerExit2D", terrain);
		Assert.Equal(0f, car._wheelParticle.emissionRate);
	}

	[Fact]
	public void Clamp_pops_a_grabbed_balloon()
	{
		ClampObject obj = null; ClampBalloon balloon = null; HingeJoint2D chain = null;
		ClampCar car = Clamp(() =>
		{
			// The balloon floats at y = 3. Its rope and chain sit at y = 1, and the chain hinge is
			// tied to the balloon's rigidbody.
			obj = Grabbable("Balloon", ClampObjectLable.Balloon, 10f, 3f);
			obj.gameObject.AddComponent<Animator>().enabled = false;
			balloon = obj.gameObject.AddComponent<ClampBalloon>();
			balloon.ropeLr = Add<LineRenderer>("Rope", null, 10f, 1f);
			balloon.chainHj = chain = Body("Chain", null, 10f, 1f).AddComponent<HingeJoint2D>();
			chain.connectedBody = obj.rigidbody2D;
			balloon.snowParticle = Add<ParticleSystem>("Snow", obj.transform);
		});
		Click(obj.gameObject);
		Host.Run(2.5f);
		Assert.Contains("ballon_break", Sounds);
		Assert.False(balloon.IsInvoking("BalloonSwing"));
		Assert.True(obj.GetComponent<Animator>().enabled && balloon.snowParticle.isPlaying);
		// After the pop the swing invoke stops, the balloon animation and snow run, and the chain
		// hinge is off.
		Assert.False(chain.enabled);
		Host.Run(1.2f);
		// 1.2 seconds later the rope is destroyed and the car holds nothing.
		Assert.False(balloon.ropeLr);
		Assert.Null(car.targetObj);
		Assert.True(Free(car));
	}

	[Fact]
	public void Clamp_puts_the_snow_head_on_and_the_snowman_answers_taps_with_a_pause()
	{
		ClampObject obj = null; ClampSnowHead head = null; Snowman man = null;
		ClampCar car = Clamp(() =>
		{
			obj = Grabbable("SnowHead", ClampObjectLable.SnowHead, 10f);
			head = obj.gameObject.AddComponent<ClampSnowHead>();
			// The head's extra sprite starts hidden. While the head is carried, this sprite shows
			// and the head's own renderer is off.
			head.spriteObject = Hide(Make("HeadSprite", obj.transform));
			head.snowHeadPoint = Make("HeadPoint", null, 13f, 3f).transform;
			head._snowman = man = Add<Snowman>("Snowman", null, 13f);
			man.snowBody = Make("SnowBody", man.transform);
			man.snowmanAnim = Hide(Make("SnowmanAnim", man.transform)).AddComponent<SkeletonAnimation>();
		});
		Click(obj.gameObject);
		Assert.Contains("touch-object", Sounds);
		Host.Run(3.5f);
		Assert.Same(head.snowHeadPoint, obj.transform.parent);
		Assert.False(obj.GetComponent<SpriteRenderer>().enabled);
		Assert.True(head.spriteObject.activeSelf);
		Host.Run(1f);
		// One second later the head sits on the point's origin, and both the extra sprite and the
		// snow body are hidden again.
		Assert.Equal(Vector3.zero, obj.transform.localPosition);
		Assert.False(head.spriteObject.activeSelf || man.snowBody.activeSelf);
		Assert.Equal("chuxian", man.snowmanAnim.state.GetCurrent(0).Animation);
		Assert.True(Free(car));

		Host.Run(2f);
		GameObject anim = man.snowmanAnim.gameObject;
		Click(anim);
		Click(anim);
		// Two quick taps give one idea_1 sound. A tap 1.1 seconds later is counted again.
		Assert.Single(Sounds, s => s == "idea_1");
		Assert.Equal("dianji", man.snowmanAnim.state.GetCurrent(0).Animation);
		Host.Run(1.1f);
		Click(anim);
		Assert.Equal(2, Sounds.FindAll(s => s == "idea_1").Count);
	}

	[Fact]
	public void Crusher_two_breaks_each_stone_into_gems_and_the_cart_leaves_after_the_third()
	{
		ClampPulverizerTwo p = null; ClampOreStone[] ores = new ClampOreStone[3]; MineCar cart = null;
		Clamp(() =>
		{
			p = Add<ClampPulverizerTwo>("PulverizerTwo");
			p.GearPar = Trigger("GearPar", null, 20f);
			p.pressboard = Make("Pressboard", p.transform, 0f, 2.3f);
			p.pressboardPoint = Make("PressPoint", null, 20f).transform;
			p.gemsParent = Add<Gemstones>("Gems", null, 22f).transform;
			p.transport = Make("Transport", p.transform, 3f);
			p.gearTween = Off<TweenRotation>("Gear");
			p.gears = new Transform[5];
			// Five gears are spaced one unit apart along the crusher.
			for (int i = 0; i < 5; i++) p.gears[i] = Make("G" + i, p.transform, i).transform;
			p.oreStoneParticle = Add<ParticleSystem>("Dust");
			p.stoneSpawn = new[] { Make("Spawn0", null, 24f, 1f).transform, Make("Spawn1", null, 25f, 1f).transform };
			// The single crushed-rock template waits out of the way at y = -20.
			p.crushedStones = new[] { Make("Rock", null, 0f, -20f) };
			p.crushedStones[0].AddComponent<SpriteRenderer>();
			p._mineCar = cart = Cart(24f);
			for (int i = 0; i < 3; i++)
			{
				// All three ores start at (20, 2), on the GearPar trigger at x = 20.
				ores[i] = Body("OreStone", null, 20f, 2f).AddComponent<ClampOreStone>();
				ores[i].rubbles = new[] { Hide(Body("Rubble", ores[i].transform, 0f, 0f, true)) };
				ores[i].gems = new[] { Gem("OreGem", ores[i].transform).gameObject };
			}
		});

		Assert.True(Enter(p.GearPar, ores[0].gameObject));
		// While the first ore is being crushed, a second contact is not delivered.
		Assert.False(Enter(p.GearPar, ores[1].gameObject));
		Host.Run(2.9f);
		Assert.True(p.oreStoneParticle.isPlaying);
		Assert.False(ores[0].GetComponent<SpriteRenderer>().enabled);
		Assert.NotNull(ores[0].gems[0].GetComponent<UIEventListener>().onClick);
		Host.Run(0.9f);
		// The crusher takes ores again after about 3.8 seconds. The first ore is gone by 5.9
		// seconds, and the cart holds three sprites without leaving.
		Assert.True(p.GearPar.collider2D.enabled);
		Host.Run(2.1f);
		Assert.False(ores[0]);
		SpriteRenderer[] load = cart.GetComponentsInChildren<SpriteRenderer>();
		Assert.Equal(3, load.Length);
		Assert.DoesNotContain("rail_truck_loop", Sounds);

		Assert.True(Enter(p.GearPar, ores[1].gameObject));
		Host.Run(6f);
		Assert.True(Enter(p.GearPar, ores[2].gameObject));
		Host.Run(4f);
		// After the third ore the crusher stays closed. Two seconds later the cart sets off and
		// gemsParent has three children.
		Assert.False(p.GearPar.collider2D.enabled);
		Host.Run(2f);
		Assert.Contains("rail_truck_loop", Sounds);
		Assert.Equal(3, p.gemsParent.childCount);
	}

	[Fact]
	public void Crusher_three_waits_for_three_dropped_stones_and_the_trigger_below_clears_them()
	{
		ClampPulverizerThree p = null; GameObject[] stones = new GameObject[4];
		Clamp(() =>
		{
			p = Add<ClampPulverizerThree>("PulverizerThree");
			p.transportCar = Trigger("TransportCar", null, 20f);
			p.transport = Make("Chain", null, 20f, 2f);
			p.tpBaffle = Make("Baffle", p.transportCar.transform);
			p.tpCarBar = Make("Bar", null, 20f, 1f);
			p.destoryTrigger = Trigger("DestroyTrigger", null, 15f, -2f);
			p.fanTween = Off<TweenRotation>("Fan");
			p.stoneAnim = Off<Animator>("Stone");
			p.detritusMixingAnim = Off<Animator>("Mixing");
			p.detritusFlowAnim = Off<Animator>("Flow");
			p.detritusAnim = Off<Animator>("Detritus");
			p._mineCar = Cart(10f);
			p.gemStones = new[] { Gem("GemS", Add<Gemstones>("GemsP").transform).gameObject };
			for (int i = 0; i < 4; i++) stones[i] = Body("Ore" + i, null, 20f, 2f);
			// Stones 0 to 2 are put on layer 31, and stone 3 stays on the default layer.
			for (int i = 0; i < 3; i++) stones[i].layer = 31;
		});

		// Stone 3's contact does not count toward the three. After two layer-31 stones the trigger
		// still takes contacts, and the third turns it off.
		Enter(p.transportCar, stones[3]);
		Enter(p.transportCar, stones[0]);
		Enter(p.transportCar, stones[1]);
		Host.Run(1.5f);
		Assert.True(p.transportCar.collider2D.enabled);
		Enter(p.transportCar, stones[2]);
		Assert.False(p.transportCar.collider2D.enabled);
		Host.Run(3.1f);
		// The transport car's local position is compared as a Vector2 with tpToPos.
		Assert.Equal(p.tpToPos, (Vector2)p.transportCar.transform.localPosition);
		Assert.False(p.tpBaffle.activeSelf);
		Host.Run(6f);
		Assert.True(p.gemStones[0].activeSelf);
		Assert.Contains("rail_truck_loop", Sounds);

		Enter(p.destoryTrigger, stones[3]);
		Enter(p.destoryTrigger, stones[0]);
		// The step lets the destroy take effect. Only the layer-31 stone is removed.
		Host.Step();
		Assert.True(stones[3]);
		Assert.False(stones[0]);
	}

	// ---- hammer truck ----

	static HammerCar Hammer(Action build)
	{
		return Level<HammerCar>(car =>
		{
			Transform t = car.transform;
			car.lightAnim = Add<Animator>("Light", t);
			// arm_B hangs 3.5 to the right of arm_A. Chains 0 to 3 hang at y = -1 to -4 under
			// chainPar, and only the first one is kinematic.
			car.arm_A = Make("Arm_A", t, 1f, 1f);
			car.arm_B = Make("Arm_B", car.arm_A.transform, 3.5f);
			car.screwsTween = Off<TweenRotation>("Screws");
			car.chainPar = Make("ChainPar", car.arm_B.transform);
			car.chains = new GameObject[4];
			for (int i = 0; i < 4; i++) car.chains[i] = Body("Chain" + i, car.chainPar.transform, 0f, -(i + 1), i == 0);
			// The hammer is the last chain's only child, and HammerOf finds it there.
			Body("Hammer", car.chains[3].transform, 0f, -0.5f);
		}, build);
	}

	static GameObject HammerOf(HammerCar car) { return car.chains[3].transform.GetChild(0).gameObject; }

	static T Hammered<T>(string name, float x) where T : HammerEvent
	{
		T ev = Add<T>(name, null, x);
		// Trigger positions are counted back from the event's x. For x = 12, Middle is at 4, Right
		// at 6 and Left at 8.
		ev.LeftTrigger = Trigger("LeftTrigger", null, x - 4f);
		ev.MiddleTrigger = Trigger("MiddleTrigger", null, x - 8f);
		ev.RightTrigger = Trigger("RightTrigger", null, x - 6f);
		return ev;
	}

	[Fact]
	public void Hammer_chains_go_in_and_out_and_the_rush_breaks_the_wall()
	{
		HammerStoneWall wall = null;
		HammerCar car = Hammer(() =>
		{
			wall = Hammered<HammerStoneWall>("StoneWall", 12f);
			wall.stonesP = Trigger("StonesP", null, 12f);
			wall.stones = new Rigidbody2D[3];
			for (int i = 0; i < 3; i++) wall.stones[i] = Body("WallStone" + i, wall.stonesP.transform, 0f, i, true).rigidbody2D;
		});

		// The left trigger is off at first, so the run must start at the middle one.
		Assert.False(Enter(wall.LeftTrigger, car.gameObject));
		Assert.True(Enter(wall.MiddleTrigger, car.gameObject));
		Host.Run(2.5f);
		// 2.5 seconds after the middle contact, every chain sits at the origin and is kinematic,
		// chainPar is at 150 degrees and the warning light has opened.
		Assert.All(car.chains, c => Assert.True(c.transform.localPosition == Vector3.zero && c.rigidbody2D.isKinematic));
		Assert.Equal(150f, car.chainPar.transform.localEulerAngles.z, 1);
		Assert.Equal("WarningLightOpenAnimation", car.lightAnim.playing);

		// The middle trigger has switched off and the left one is live. Touching it lets the
		// chains back down to -1 through -4 and closes the light.
		Assert.False(Enter(wall.MiddleTrigger, car.gameObject));
		Assert.True(Enter(wall.LeftTrigger, car.gameObject));
		Host.Run(2f);
		for (int i = 0; i < 4; i++) Assert.Equal(-(i + 1f), car.chains[i].transform.localPosition.y, 2);
		Assert.False(car.chains[3].rigidbody2D.isKinematic);
		Assert.Equal("WarningLightCloseAnimation", car.lightAnim.playing);

		Assert.True(Enter(wall.MiddleTrigger, car.gameObject));
		Host.Run(2.5f);
		Assert.True(Enter(wall.RightTrigger, car.gameObject));
		// The right contact after a second middle run switches off all three triggers. 1.5 seconds
		// later the last chain hangs at -4.
		Assert.False(wall.LeftTrigger.activeSelf || wall.MiddleTrigger.activeSelf || wall.RightTrigger.activeSelf);
		Host.Run(1.5f);
		Assert.Equal(-4f, car.chains[3].transform.localPosition.y, 2);

		Assert.True(Enter(wall.stonesP, HammerOf(car)));
		// The hammer's hit turns off the stones trigger and throws every stone right, spinning
		// backwards. They are destroyed within 2.1 seconds.
		Assert.False(wall.stonesP.collider2D.enabled);
		Assert.All(wall.stones, st => Assert.True(!st.isKinematic && st.velocity.x > 0f && st.angularVelocity < 0f));
		Assert.Contains("rock_hit_1", Sounds);
		Host.Run(2.1f);
		Assert.All(wall.stones, st => Assert.False(st));
	}

	[Fact]
	public void Ground_stone_tap_brings_the_truck_and_only_the_hammer_breaks_it()
	{
		HammerGroundStone gs = null; GemItem gem = null;
		HammerCar car = Hammer(() =>
		{
			gs = Add<HammerGroundStone>("GroundStone");
			gs.stonesP = Body("StonesP", null, 12f, -1f, true);
			gs.stones = new[] { Body("GS0", gs.stonesP.transform, 0f, 0f, true).rigidbody2D, Body("GS1", gs.stonesP.transform, 1f, 0f, true).rigidbody2D };
			// With hammerRot at 60, arm_A is expected to turn to 60 degrees once the truck
			// arrives.
			gs.hammerRot = 60;
			gs.trigger = Hide(Trigger("HitTrigger", null, 12f));
			gem = Gem("GroundGem", Add<Gemstones>("GemsP", null, 12f).transform);
			// Unlike Gem's default, this gem is active from the start.
			gem.gameObject.SetActive(true);
			gs.gemItem = new[] { gem };
			gs._ps = Add<ParticleSystem>("Dust", null, 12f);
		});

		Assert.True(Click(gs.stonesP));
		// The first tap shows the hit trigger, and the second tap is not delivered. The truck then
		// drives to 6, six short of the stone, without player control.
		Assert.False(Click(gs.stonesP));
		Assert.True(gs.trigger.activeSelf);
		Host.Run(1.5f);
		At(car, 6f);
		Assert.Equal(BaseCar.ControlState.LoseControl, car._ControlState);
		Host.Run(1.8f);
		Assert.Equal(60f, car.arm_A.transform.localEulerAngles.z, 0);
		Host.Run(1.8f);
		Assert.True(Free(car));

		// A chain contact is delivered but leaves the stone drawn. Only the hammer's contact
		// breaks it.
		Assert.True(Enter(gs.trigger, car.chains[2]));
		Assert.True(gs.stonesP.GetComponent<SpriteRenderer>().enabled);
		Assert.True(Enter(gs.trigger, HammerOf(car)));
		Assert.False(gs.stonesP.GetComponent<SpriteRenderer>().enabled);
		Assert.True(gs._ps.isPlaying);
		// The stones fall right and downward, the gem becomes simulated and clickable, and after
		// 1.6 seconds the stones are gone while the gem stays.
		Assert.All(gs.stones, st => Assert.True(!st.isKinematic && st.velocity.x > 0f && st.velocity.y < 0f));
		Assert.False(gem.rigidbody2D.isKinematic);
		Assert.NotNull(gem.GetComponent<UIEventListener>().onClick);
		Host.Run(1.6f);
		Assert.All(gs.stones, st => Assert.False(st));
		Assert.True(gem);
	}

	[Fact]
	public void Iron_wall_waits_for_the_poured_water_before_the_rush_breaks_it()
	{
		IronWall w = null;
		HammerCar car = Hammer(() =>
		{
			w = Hammered<IronWall>("IronWall", 20f);
			w.potTween = Off<TweenRotation>("Pot");
			// The pot tween is given a target of 300 degrees on z.
			w.potTween.to = new Vector3(0f, 0f, 300f);
			w.potbarTween = Off<TweenScale>("PotBar");
			w.ironSurface = Make("Surface", null, 20f);
			w.ironWater = Hide(Make("Water", null, 20f));
			w.ironDebrisP = Make("DebrisP", null, 20f);
			w.ironDebris = new[] { Body("D0", w.ironDebrisP.transform), Body("D1", w.ironDebrisP.transform) };
			Hide(w.ironDebrisP);
			w.ironShowTrigger = Trigger("ShowTrigger", null, 10f);
			w.hammerTrigger = Hide(Trigger("HammerTrigger", null, 20f));
		});
		// With x = 20, Middle sits at 12, Right at 14 and Left at 16, and the show trigger further
		// back at 10.
		Assert.False(Enter(w.RightTrigger, car.gameObject));
		Assert.True(Enter(w.MiddleTrigger, car.gameObject));
		Host.Run(2.5f);

		// Before the water is poured the right trigger does nothing.
		Assert.True(Enter(w.RightTrigger, car.gameObject));
		Assert.True(w.LeftTrigger.activeSelf && w.RightTrigger.activeSelf);
		Assert.False(w.hammerTrigger.activeSelf);

		Assert.True(Enter(w.ironShowTrigger, car.gameObject));
		// The show trigger is used once. The water appears 1.1 seconds later, and two seconds
		// after that the right trigger clears all three triggers.
		Assert.False(w.ironShowTrigger.activeSelf);
		Host.Run(1.1f);
		Assert.True(w.ironWater.activeSelf);
		Host.Run(2f);
		Assert.True(Enter(w.RightTrigger, car.gameObject));
		Assert.False(w.LeftTrigger.activeSelf || w.MiddleTrigger.activeSelf || w.RightTrigger.activeSelf);

		Assert.True(Enter(w.hammerTrigger, HammerOf(car)));
		// The hammer trigger, hidden at first, is now live. Hitting it hides the surface and shows
		// the debris, which flies up and right and is gone after 2.1 seconds.
		Assert.False(w.hammerTrigger.activeSelf || w.ironSurface.activeSelf);
		Assert.True(w.ironDebrisP.activeSelf);
		Assert.Contains("metal_impact_2", Sounds);
		Assert.All(w.ironDebris, d => Assert.True(d.rigidbody2D.velocity.x > 0f && d.rigidbody2D.velocity.y > 0f));
		Host.Run(2.1f);
		Assert.All(w.ironDebris, d => Assert.False(d));
	}

	static GalssBottle Props(string name, PropState state, float x)
	{
		GalssBottle g = Hammered<GalssBottle>(name, x);
		// The state decides how the same set of three bottles breaks. Each bottle has a surface
		// and a hidden substitute that holds a Neck and one Shard.
		g._propState = state;
		g.hammerTrigger = Hide(Trigger(name + "Hit", null, x));
		g.gemstones = Add<Gemstones>(name + "Gems", null, x).gameObject;
		g.gemItems = new[] { Body(name + "Gem", null, x) };
		g.gemItems[0].AddComponent<GemItem>();
		g._bottles = new Bottle[3];
		g.stonePS = new ParticleSystem[3];
		for (int i = 0; i < 3; i++)
		{
			Bottle b = g._bottles[i] = new Bottle();
			b.bottle = Body(name + i, null, x + i);
			b.bottleSurface = Make("Surface", b.bottle.transform);
			b.bottleSubstitute = Make("Substitute", b.bottle.transform);
			Make("Neck", b.bottleSubstitute.transform);
			b.bottleDebris = new[] { Body("Shard", b.bottleSubstitute.transform) };
			Hide(b.bottleSubstitute);
			g.stonePS[i] = Add<ParticleSystem>("PS" + i, null, x + i);
		}
		return g;
	}

	[Fact]
	public void Bottles_and_stone_props_break_by_their_state_and_free_their_gems()
	{
		GalssBottle glass = null, rocks = null;
		HammerCar car = Hammer(() =>
		{
			glass = Props("GlassBottle", PropState.Bottle, 20f);
			rocks = Props("RockPile", PropState.Stone, 40f);
		});
		foreach (GalssBottle g in new[] { glass, rocks })
		{
			// The hit trigger is still hidden before the truck has run middle then right.
			Assert.False(Enter(g.hammerTrigger, HammerOf(car)));
			Enter(g.MiddleTrigger, car.gameObject);
			Host.Run(2.5f);
			Enter(g.RightTrigger, car.gameObject);
			Assert.True(Enter(g.hammerTrigger, HammerOf(car)));
			Host.Run(0.3f);
			foreach (Bottle b in g._bottles)
			{
				Assert.False(b.bottleSurface.activeSelf);
				Assert.True(b.bottleSubstitute.activeSelf);
				// Within 0.3 seconds of the hit, each substitute is shown and moved onto the event
				// root, and each surface is hidden.
				Assert.Same(g.transform, b.bottleSubstitute.transform.parent);
			}
			Host.Run(2f);
			// Two seconds later the gem is under the gemstones object and clickable. After a
			// further second the substitutes are destroyed.
			Assert.Same(g.gemstones.transform, g.gemItems[0].transform.parent);
			Assert.NotNull(g.gemItems[0].GetComponent<UIEventListener>().onClick);
			Host.Run(1f);
			Assert.All(g._bottles, b => Assert.False(b.bottleSubstitute));
		}
		// Glass: spun bottles, breaking sounds, the neck stays with the bottle.
		Assert.All(glass._bottles, b => Assert.True(b.bottle.rigidbody2D.angularVelocity > 0f && b.bottle.transform.Find("Neck") != null));
		// Three glass bottles give only two breaking sounds.
		Assert.Equal(2, Sounds.FindAll(s => s.StartsWith("breaking_bottle_")).Count);
		// Stones: pushed, dust, rock sounds.
		Assert.All(rocks._bottles, b => Assert.True(b.bottle.rigidbody2D.velocity.x > 0f && b.bottle.transform.Find("Neck") == null));
		Assert.All(rocks.stonePS, ps => Assert.True(ps.isPlaying));
		Assert.Equal(2, Sounds.FindAll(s => s == "rock_hit_2").Count);
	}

	[Fact]
	public void Hammer_pushes_the_stone_cart_and_takes_the_chains_out()
	{
		PushHammerStoneCar push = null;
		HammerCar car = Hammer(() =>
		{
			push = Hammered<PushHammerStoneCar>("PushStone", 20f);
			push.pushTrigger = Trigger("PushTrigger", null, 20f);
			push.stoneCar = Body("StoneCar", null, 21f);
			push.wheels = new[] { Body("SW", push.stoneCar.transform) };
			push.wheels[0].rigidbody2D.fixedAngle = true;
		});
		Assert.True(Enter(push.MiddleTrigger, push.stoneCar));
		// The stone car's contact is delivered but leaves the middle trigger on. Only the truck's
		// contact starts the run.
		Assert.True(push.MiddleTrigger.collider2D.enabled);
		Assert.True(Enter(push.MiddleTrigger, car.gameObject));
		Host.Run(2.5f);
		Assert.True(Enter(push.pushTrigger, HammerOf(car)));
		// The hammer's push uses up the push trigger, frees the wheel's rotation and sends the
		// stone car right.
		Assert.False(push.pushTrigger.activeSelf || push.wheels[0].rigidbody2D.fixedAngle);
		Assert.True(push.stoneCar.rigidbody2D.velocity.x > 0f);
		Assert.Contains("rocky_impact_3", Sounds);
		// After 0.55 seconds the rail sound plays and the left and middle triggers are off. The
		// chains are back at -4 two seconds later, and the stone car is destroyed 2.5 seconds
		// after that.
		Host.Run(0.55f);
		Assert.Contains("rail_truck_loop", Sounds);
		Assert.False(push.LeftTrigger.activeSelf || push.MiddleTrigger.activeSelf);
		Host.Run(2f);
		Assert.Equal(-4f, car.chains[3].transform.localPosition.y, 2);
		Host.Run(2.5f);
		Assert.False(push.stoneCar);
	}
}
