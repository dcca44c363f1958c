/*
 * Tests treasure pick-ups, the turntable, camera following, ice ground, guides, ropes, fill
 * sprites, finger hints and scenery triggers. The helpers Solid, On, Click and Enter deliver input
 * only to an active object whose collider is enabled. They return false otherwise, so a test can
 * assert whether an object still accepts taps or contacts. Turntable builds a hammer truck beside
 * a three-room wheel, then Park loads the truck into room 0 and Drag turns the disc by finger.
 * Time moves with Host.Step and Host.Run, and the checks read positions, angles, colliders and the
 * Sounds record.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TreasureSceneryTests : Scene
{
	// NGUI and the physics report only objects whose collider is on.

	static GameObject Solid(string name, Transform parent = null, float x = 0f, float y = 0f, bool on = true)
	{
		GameObject go = Make(name, parent, x, y);
		// Passing on = false builds an object that is present but not yet reachable by taps or
		// contacts.
		go.AddComponent<BoxCollider2D>().enabled = on;
		return go;
	}

	/// <summary>
	/// A missing collider converts to false, so objects without one never count as on.
	/// </summary>
	static bool On(GameObject go) { return go.activeInHierarchy && go.collider2D && go.collider2D.enabled; }

	static bool Click(GameObject go)
	{
		// Sets the object under the touch before sending OnClick, since handlers may read
		// UICamera.currentObject.
		if (!On(go)) return false;
		UICamera.currentObject = go;
		go.SendMessage("OnClick");
		return true;
	}

	static bool Enter(GameObject trigger, GameObject other, string message = "OnTriggerEnter2D")
	{
		// The message can also be OnTriggerStay2D or OnTriggerExit2D, and it carries the other
		// object's collider.
		if (!On(trigger)) return false;
		trigger.SendMessage(message, other.collider2D);
		return true;
	}

	static GameObject Player(string name = "Car")
	{
		GameObject car = Solid(name);
		// The handlers here answer only objects tagged Player.
		car.tag = "Player";
		return car;
	}

	// ---- treasure ----

	[Fact]
	public void TreasureBox_opens_on_tap_and_its_gems_fly_into_the_bag()
	{
		Rider();
		// The bag is a child of the car at local (1, 1) and is found by its CarBag tag.
		GameObject car = Player(), bag = Make("Bag", car.transform, 1f, 1f), box = null, gem = null, glitter = null;
		bag.tag = "CarBag";
		GameObject[] lids = new GameObject[3], gems = new GameObject[2];
		Host.Build(() =>
		{
			box = Solid("Box", null, 10f, 0f);
			TreasureBox tb = box.AddComponent<TreasureBox>();
			// Only the first lid starts active, and opening must leave only the third one on.
			for (int i = 0; i < 3; i++) { lids[i] = Make("Lid" + i, box.transform); lids[i].SetActive(i == 0); }
			// The gem starts at zero scale with its collider off. Its disabled TweenScale grows it
			// from 0 to 1 over 0.4 s when the box starts it.
			gem = Solid("Gem", box.transform, 0f, 1f, false);
			gem.transform.localScale = Vector3.zero;
			TweenScale ts = gem.AddComponent<TweenScale>();
			ts.from = Vector3.zero; ts.to = Vector3.one; ts.duration = 0.4f; ts.enabled = false;
			glitter = Make("Glitter", gem.transform);
			glitter.SetActive(false);
			GameObject fx = Make("Fx");
			fx.SetActive(false);
			for (int i = 0; i < 2; i++)
			{
				// Two Collection children of the gem share one inactive effect object.
				Collection c = Add<Collection>("Gem" + i, gem.transform);
				c.spriteObject = Make("Sprite", c.transform);
				c.spriteObject.AddComponent<SpriteRenderer>();
				c.effect = fx;
				gems[i] = c.gameObject;
			}
			tb.lids = lids; tb.gem = gem; tb.gemGlitter = glitter;
		});
		Host.Step();
		// Before the box opens, the gem's collider is off, so a tap cannot reach it.
		Assert.False(Click(gem));
		Assert.True(Click(box));
		// Within 0.8 s the lids switch to the last one, the gem reaches full scale with glitter on
		// and collider on, and the box stops taking taps.
		Host.Run(0.8f);
		Assert.Equal(new[] { false, false, true }, lids.Select(l => l.activeSelf));
		Assert.Equal(Vector3.one, gem.transform.localScale);
		Assert.True(glitter.activeSelf && On(gem));
		Assert.False(Click(box));
		Assert.Contains("open_small_wood_box", Sounds);

		// A tap switches the gem's collider off at once, so the gems are released only once.
		Assert.True(Click(gem));
		Assert.False(Click(gem)); // a second tap finds it off
		// By 1.7 s each Collection is parented to the bag with its sprite hidden, one gem_incar
		// sound is recorded per gem, and the bag holds two more children besides the gems.
		Host.Run(1.7f);
		foreach (GameObject g in gems)
		{
			Assert.Same(bag.transform, g.transform.parent);
			Assert.False(g.GetComponent<Collection>().spriteObject.GetComponent<SpriteRenderer>().enabled);
		}
		Assert.Equal(2, Sounds.Count(s => s == "gem_incar"));
		Assert.Equal(4, bag.transform.childCount);
		// Three seconds later the gems are destroyed and the bag is empty.
		Host.Run(3f);
		Assert.All(gems, g => Assert.True(g == null));
		Assert.Equal(0, bag.transform.childCount);
	}

	/// <summary>
	/// Handles to one turntable. Z is the disc's rotation, and Bar is the angle of a switch's first
	/// child, which starts at 145 and reads 35 once that switch has acted.
	/// </summary>
	class Wheel
	{
		public RouletteProps props;
		public HammerCar car;
		public FollowTarget follow;
		public GameObject[] switches = new GameObject[3], near = new GameObject[3], stop = new GameObject[3], rooms = new GameObject[3];
		public GameObject exit, reset;
		public float Z { get { return props.roulette.localEulerAngles.z; } }
		public float Bar(int i) { return switches[i].transform.GetChild(0).localEulerAngles.z; }
	}

	/// <summary>A hammer truck at x 0 and a turntable at x -70 with its three rooms, switches and triggers.</summary>
	Wheel Turntable()
	{
		DinosaurAnimation rider = Rider();
		// The rider's sorting order of 30 is checked later to be restored after the ride.
		rider.gameObject.AddComponent<MeshRenderer>().sortingOrder = 30;
		Wheel w = new Wheel();
		Host.Build(() =>
		{
			GameObject car = Player("HammerCar");
			car.AddComponent<Rigidbody2D>();
			w.car = car.AddComponent<HammerCar>();
			w.car.cOMofCar = Make("COM", car.transform).transform;
			w.car.bumpTrigger = Solid("Bump", car.transform);
			w.car.chains = new GameObject[0];
			w.car.wheels = new GameObject[0];
			// The truck parts start at sorting order 40, which the exit check expects to find
			// again.
			foreach (string part in new[] { "Body", "Wheel", "Hammer" })
				Make(part, car.transform).AddComponent<SpriteRenderer>().sortingOrder = 40;
			w.follow = MainCamera().gameObject.AddComponent<FollowTarget>();
			w.follow.target = car.transform;

			w.props = Add<RouletteProps>("Roulette", null, -70f, 0f);
			Transform t = w.props.transform;
			w.props.roulette = Make("Disc", t).transform;
			w.props.room = new Transform[3];
			for (int i = 0; i < 3; i++)
			{
				// Rooms sit 120 degrees apart on radius 3 about the disc: i 0 gives (0, -3), i 1
				// about (2.6, 1.5), and i 2 about (-2.6, 1.5).
				float a = i * 120f * Mathf.Deg2Rad;
				w.rooms[i] = Solid("Elevator", w.props.roulette, 3f * Mathf.Sin(a), -3f * Mathf.Cos(a));
				w.props.room[i] = w.rooms[i].transform;
				// Switch i sits at (i, 5) relative to the turntable, with its bar child at 145
				// degrees.
				w.switches[i] = Solid("Switch" + i, t, i, 5f);
				Make("Bar", w.switches[i].transform).transform.localEulerAngles = new Vector3(0, 0, 145);
				w.near[i] = Solid("Near" + i, t);
				w.stop[i] = Solid("Stop" + i, t);
			}
			w.props.mySwitchs = w.switches;
			w.props.nearTrigger = w.near;
			w.props.stopTrigger = w.stop;
			w.props.roomTrigger = new[] { Solid("RoomT0", t), Solid("RoomT1", t), Solid("RoomT2", t) };
			// The exit button starts transparent with its collider off and is not a child of the
			// turntable.
			w.exit = w.props.exitButton = Solid("Exit", null, 0f, 0f, false);
			w.exit.AddComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			w.reset = w.props.resetTrigger = Solid("Reset", t);
		});
		Host.Step();
		return w;
	}

	static void Park(Wheel w, int stop = 0)
	{
		// Staying in the chosen stop trigger for 3.3 s lets the turntable take the car into room
		// 0.
		Assert.True(Enter(w.stop[stop], w.car.gameObject, "OnTriggerStay2D"));
		Host.Run(3.3f);
	}

	/// <summary>One finger drags a quarter turn clockwise round the centre.</summary>
	static void Drag(Wheel w, int frames = 40)
	{
		// The finger circles the disc's screen centre at 200 px, from straight above (angle 0) to
		// straight right (90 degrees), which is clockwise on screen. With 40 frames each step adds
		// 2.25 degrees, and every update is followed by one frame.
		Vector3 c = Camera.main.WorldToScreenPoint(w.props.roulette.position);
		FingerGestures.Finger f = FingerGestures.GetFinger(0);
		f.IsDown = true;
		w.props.SendMessage("OnDrag", new DragGesture { Phase = ContinuousGesturePhase.Started });
		for (int i = 0; i <= frames; i++)
		{
			float a = i * 90f / frames * Mathf.Deg2Rad;
			f.Position = new Vector2(c.x + 200f * Mathf.Sin(a), c.y + 200f * Mathf.Cos(a));
			w.props.SendMessage("OnDrag", new DragGesture { Phase = ContinuousGesturePhase.Updated, DeltaMove = Vector2.one });
			Host.Step();
		}
		f.IsDown = false;
		w.props.SendMessage("OnDrag", new DragGesture { Phase = ContinuousGesturePhase.Ended });
	}

	/// <summary>
	/// Compares angles modulo 360 within 0.01. For a 1 and b 359, d is (-358 % 360 + 360) % 360 = 2
	/// and min(2, 358) = 2, which fails.
	/// </summary>
	static void Near(float a, float b) { float d = ((a - b) % 360f + 360f) % 360f; Assert.InRange(Mathf.Min(d, 360f - d), 0f, 0.01f); }

	[Fact]
	public void RouletteProps_turns_by_drag_and_switch_and_the_exit_sends_the_car_back()
	{
		Wheel w = Turntable();
		// Switch 1 accepts no taps until a car is parked.
		Assert.False(On(w.switches[1]));
		Park(w);
		// Parking takes control away, parents the car to room 0, moves the camera to a fixed view,
		// and turns on the exit and switch 1 but not switch 0.
		Assert.Equal(BaseCar.ControlState.LoseControl, w.car._ControlState);
		Assert.Same(w.rooms[0].transform, w.car.transform.parent);
		Assert.Equal(new Vector3(-71.24f, 0.23f, -32f), Camera.main.transform.position);
		Assert.True(On(w.exit) && On(w.switches[1]) && !On(w.switches[0]));

		Drag(w);
		// A clockwise drag leaves the disc between 300 and 359 degrees and switches the exit off
		// while it turns.
		Assert.InRange(w.Z, 300f, 359f);
		Assert.False(On(w.exit));

		// The switch turns the disc for 12 s to 256 degrees and flips only bar 1 to 35, after
		// which the exit is on again.
		Assert.True(Click(w.switches[1]));
		Host.Run(12f);
		Near(w.Z, 256f);
		Near(w.Bar(1), 35f);
		Near(w.Bar(0), 145f);
		Assert.True(On(w.exit));

		// The exit plays press_train. Within 4 s it hands back player control, unparents the car,
		// makes its body dynamic, resumes camera follow, puts the body on layer 15 at sorting
		// order 40, and reopens stop trigger 0.
		Assert.True(Click(w.exit));
		Assert.Contains("press_train", Sounds);
		Host.Run(4f);
		Assert.Equal(BaseCar.ControlState.PlayerControl, w.car._ControlState);
		Assert.Null(w.car.transform.parent);
		Assert.False(w.car.rigidbody2D.isKinematic);
		Assert.True(w.follow.isFollow);
		Assert.Equal(15, w.car.transform.Find("Body").gameObject.layer);
		Assert.Equal(40, w.car.transform.Find("Body").GetComponent<SpriteRenderer>().sortingOrder);
		Assert.True(On(w.stop[0]));
	}

	// ---- scenery and guides ----

	[Fact]
	public void FollowTarget_keeps_the_camera_on_the_car()
	{
		GameObject car = Player();
		FollowTarget ft = null;
		Host.Build(() => { ft = MainCamera().gameObject.AddComponent<FollowTarget>(); ft.target = car.transform; ft.deviation = new Vector3(1, 2, -10); });
		car.transform.position = new Vector3(5, 3, 0);
		Host.Step();
		// The deviation is added to the target: (5, 3, 0) + (1, 2, -10) gives (6, 5, -10).
		Assert.Equal(new Vector3(6, 5, -10), ft.transform.position);

		ft.borderLimit = true; // the car is gone: the camera still keeps inside the border
		ft.maxBorder = new Vector2(4, 4);
		ft.target = null;
		Host.Step();
		Host.Step();
		// From (6, 5, -10) both x and y exceed the border of 4, so both are clamped while z stays
		// -10.
		Assert.Equal(new Vector3(4, 4, -10), ft.transform.position);
	}

	[Fact]
	public void IceGround_makes_the_car_slide_and_gives_control_back()
	{
		Rider();
		ClampCar car = null;
		IceGround ice = null;
		Host.Build(() =>
		{
			GameObject go = Player("ClampCar");
			go.AddComponent<Rigidbody2D>();
			car = go.AddComponent<ClampCar>();
			car.cOMofCar = go.transform;
			car.bumpTrigger = Solid("Bump", go.transform);
			// All three arm fields point at one object, which carries the hinge joint.
			car.arm_A = car.arm_B = car.arm_C = Make("Arm", go.transform);
			car.arm_A.AddComponent<HingeJoint2D>();
			car._wheelParticle = go.AddComponent<ParticleSystem>();
			car.wheelParticleTrigger = Make("WheelParticleTrigger", go.transform);
			ice = Add<IceGround>("Ice");
			ice.haveTrigger = Solid("Have");
			ice.nohaveTrigger = Solid("NoHave");
			ice.startTrigger = Solid("Start", null, 0, 0, false);
			ice.endTrigger = Solid("End", null, 0, 0, false);
			ice.ground = Make("Ground");
			ice.ground.AddComponent<PolygonCollider2D>().isTrigger = true;
		});
		Host.Step();
		// The start trigger is off until haveTrigger is entered, and that entry also makes the ice
		// ground solid by clearing isTrigger.
		Assert.False(Enter(ice.startTrigger, car.gameObject));
		Assert.True(Enter(ice.haveTrigger, car.gameObject));
		Assert.False(ice.ground.GetComponent<PolygonCollider2D>().isTrigger);
		// Entering the start trigger takes control away. Within 1.1 s the snow sound has played
		// and the rider is nervous.
		Assert.True(Enter(ice.startTrigger, car.gameObject));
		Assert.Equal(BaseCar.ControlState.LoseControl, car._ControlState);
		Host.Run(1.1f);
		Assert.Contains("magic-effect_snow", Sounds);
		Assert.Equal("jinzhang", DinosaurAnimation._instance._SA.state.GetCurrent(0).Animation);
		// The end trigger gives control back, restarts the wheel particles, makes the ground a
		// trigger again and switches itself off.
		Assert.True(Enter(ice.endTrigger, car.gameObject));
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);
		Assert.True(car._wheelParticle.isPlaying);
		Assert.True(ice.ground.GetComponent<PolygonCollider2D>().isTrigger);
		Assert.False(On(ice.endTrigger));
		Enter(ice.haveTrigger, car.gameObject);
		// Entering nohaveTrigger leaves both start and end triggers off and the ground as a
		// trigger.
		Assert.True(Enter(ice.nohaveTrigger, car.gameObject));
		Assert.False(On(ice.startTrigger) || On(ice.endTrigger));
		Assert.True(ice.ground.GetComponent<PolygonCollider2D>().isTrigger);
	}

	[Fact]
	public void LeftGuide_shows_and_hides_its_button()
	{
		MainCamera(10f, 0f);
		GameObject car = Player();
		LeftGuide guide = null;
		Host.Build(() =>
		{
			guide = Solid("Guide").AddComponent<LeftGuide>();
			guide.button = Solid("Button", guide.transform, 0, 0, false);
			guide.button.AddComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			guide.disappearTrigger = Solid("Away", null, 0, 0, false);
		});
		Host.Step();
		// With the camera at x 10 and z -10, depth 10 reaches the z 0 plane, so the button sits
		// 2.2 right and 2 up from the view's bottom-left corner.
		Vector3 corner = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 10));
		Assert.Equal(corner + new Vector3(2.2f, 2f, 0), guide.button.transform.position);
		// The disappear trigger stays off until the guide is entered.
		Assert.False(Enter(guide.disappearTrigger, car));
		// Entering the guide fades the button to full alpha within 0.6 s, makes it tappable and
		// switches off the guide's own trigger.
		Assert.True(Enter(guide.gameObject, car));
		Host.Run(0.6f);
		Assert.Equal(1f, guide.button.GetComponent<SpriteRenderer>().color.a);
		Assert.True(On(guide.button));
		Assert.False(Enter(guide.gameObject, car));
		// The disappear trigger fades the button to 0 within 0.6 s and deactivates it.
		Assert.True(Enter(guide.disappearTrigger, car));
		Host.Run(0.6f);
		Assert.Equal(0f, guide.button.GetComponent<SpriteRenderer>().color.a);
		Assert.False(guide.button.activeInHierarchy);
	}

	MyRope Rope(int points)
	{
		MyRope rope = null;
		Host.Build(() =>
		{
			rope = Add<MyRope>("Rope");
			rope.gameObject.AddComponent<LineRenderer>();
			for (int i = 0; i < points; i++)
			{
				// Point i sits at local (1, -i) under the rope and carries the body and joint that
				// the rope logic reads.
				GameObject p = Make("P" + i, rope.transform, 1f, -i);
				p.AddComponent<Rigidbody2D>();
				p.AddComponent<HingeJoint2D>();
			}
		});
		return rope;
	}

	[Fact]
	public void MyRope_sizes_its_line_to_its_points()
	{
		MyRope rope = Rope(4);
		rope.width = 0.5f;
		rope.transform.position = new Vector3(2, 0, 0);
		Host.Step();
		LineRenderer line = rope.GetComponent<LineRenderer>();
		// Moving the rope to x 2 puts each point at world x 3. The line follows the points in
		// order, uses the rope's width, and has sorting order 40 when none is set.
		Assert.Equal(new[] { new Vector3(3, 0, 0), new Vector3(3, -1, 0), new Vector3(3, -2, 0), new Vector3(3, -3, 0) }, line.positions);
		Assert.Equal(0.5f, line.startWidth);
		Assert.Equal(40, line.sortingOrder);
	}

	[Fact]
	public void FillSprite_builds_its_mesh_for_the_fixed_border()
	{
		FillSprite fill = null;
		Host.Build(() =>
		{
			fill = Add<FillSprite>("Fill", null, 5f, 5f);
			fill.gameObject.AddComponent<MeshFilter>();
			fill.gameObject.AddComponent<MeshRenderer>();
			// The full quad spans x from -1 to 1 and y from -0.5 to 0.5 about the object.
			fill._Tex = new Texture2D(200, 100);
			fill._FixedBorder = FixedBorder.Bottom;
			fill._Pos = Make("Handle", null, 5.5f, 5.25f).transform;
		});
		Host.Step();
		Mesh mesh = fill.GetComponent<MeshFilter>().sharedMesh;
		// The handle at (5.5, 5.25) is 0.25 above the centre at (5, 5). With the bottom fixed at
		// -0.5 the top moves to 0.25, and the top v becomes (0.25 + 0.5) / 1 = 0.75.
		Assert.Equal(new[] { new Vector3(-1, 0.25f, 0), new Vector3(-1, -0.5f, 0), new Vector3(1, 0.25f, 0), new Vector3(1, -0.5f, 0) }, mesh.vertices);
		Assert.Equal(new[] { new Vector2(0, 0.75f), new Vector2(0, 0), new Vector2(1, 0.75f), new Vector2(1, 0) }, mesh.uv);
		// Two triangles, (0, 1, 2) and (2, 1, 3), cover the quad.
		Assert.Equal(new[] { 0, 1, 2, 2, 1, 3 }, mesh.triangles);
		Assert.Same(fill._Tex, fill.renderer.sharedMaterial.mainTexture);
	}

	// ---- finger hints ----

	static FingerTipClick Finger(string name, Transform parent)
	{
		// A hint starts inactive and fully transparent, so showing it has to activate it and fade
		// it in.
		FingerTipClick f = Add<FingerTipClick>(name, parent);
		f.gameObject.AddComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
		f.gameObject.SetActive(false);
		return f;
	}

	[Fact]
	public void TwoFingerTip_shows_finger_1_then_finger_2_then_removes_itself()
	{
		TwoFingerTip tip = null;
		Host.Build(() =>
		{
			tip = Add<TwoFingerTip>("Tip");
			tip._FTC1 = Finger("F1", tip.transform);
			tip._FTC2 = Finger("F2", tip.transform);
		});
		FingerTipClick f1 = tip._FTC1, f2 = tip._FTC2;
		// By 0.4 s finger 1 is shown at full alpha and finger 2 is still hidden.
		Host.Run(0.4f);
		Assert.True(f1.gameObject.activeSelf && !f2.gameObject.activeSelf);
		Assert.Equal(1f, f1.GetComponent<SpriteRenderer>().color.a);
		// After these calls finger 2 stays hidden for at least 0.1 s. By 0.4 s finger 1 is
		// destroyed and finger 2 is shown.
		tip.Finger1Destroy();
		tip.ChangeToFinger2();
		Host.Run(0.1f);
		Assert.False(f2.gameObject.activeSelf);
		Host.Run(0.3f);
		Assert.True(f1 == null);
		Assert.True(f2.gameObject.activeSelf);
		// Finger 2 is gone within 0.35 s while the tip remains, and 0.1 s later the tip destroys
		// itself.
		tip.Finger2Destroy();
		Host.Run(0.35f);
		Assert.True(f2 == null && tip != null);
		Host.Run(0.1f);
		Assert.True(tip == null);
	}

	// ---- the rules these rest on ----

	[Fact]
	public void Chest_pays_out_once_to_the_player_into_a_flipped_cars_bag()
	{
		Rider();
		GameObject car = Player("BorerCar"), bag = Make("CarBag", car.transform, 0f, 1f), stone = Solid("Stone");
		// The car is flipped on x, so the bag's world scale is negative on that axis.
		car.transform.localScale = new Vector3(-1, 1, 1);
		TreasureManage chest = null;
		TreasureItem[] items = new TreasureItem[2];
		Host.Build(() =>
		{
			chest = Solid("Chest", null, 4f, 0f).AddComponent<TreasureManage>();
			chest.flash = Make("Flash", chest.transform);
			chest.flash.AddComponent<SpriteRenderer>();
			GameObject fx = Make("Fx");
			for (int i = 0; i < 2; i++)
			{
				items[i] = Add<TreasureItem>("Item" + i, chest.transform);
				Make("Son", items[i].transform).AddComponent<SpriteRenderer>();
				items[i].effect = fx;
			}
		});
		Host.Step();
		// A non-player contact is accepted but releases nothing.
		Assert.True(Enter(chest.gameObject, stone));
		Assert.DoesNotContain("gem_incar", Sounds);
		// The first player contact switches the chest's collider off, so a second contact finds it
		// off.
		Assert.True(Enter(chest.gameObject, car));
		Assert.False(Enter(chest.gameObject, car));
		Host.Run(0.5f);
		Assert.Same(bag.transform, items[0].transform.parent);
		// After parenting into the flipped bag, the item's world x scale is still 1, so the flip
		// is compensated.
		Assert.Equal(1f, items[0].transform.lossyScale.x);
		Host.Run(1f);
		// By 1.5 s both items are destroyed. One gem_incar sound is recorded, then one
		// item_collect per item, and the bag keeps two children for 1 more second.
		Assert.True(items[0] == null && items[1] == null);
		Assert.Equal(new[] { "gem_incar", "item_collect", "item_collect" }, Sounds.Where(x => x.StartsWith("gem") || x.StartsWith("item")));
		Assert.Equal(2, bag.transform.childCount);
		Host.Run(1f);
		Assert.Equal(0, bag.transform.childCount);
	}

	[Fact]
	public void Tapped_gem_flies_first_and_a_frozen_gem_takes_taps_once_thawed()
	{
		Rider();
		GameObject bag = Make("Bag", null, 0f, 9f), fx = Make("Fx"), water = Solid("Water");
		bag.tag = "CarBag"; water.tag = "Water";
		Gemstones heap = null;
		FrozenGem ice = null;
		Host.Build(() =>
		{
			heap = Add<Gemstones>("Heap");
			for (int i = 0; i < 3; i++)
			{
				GemItem g = Solid("G" + i, heap.transform).AddComponent<GemItem>();
				g.gameObject.AddComponent<Rigidbody2D>();
				g.spriteObject = Make("S", g.transform);
				g.spriteObject.AddComponent<SpriteRenderer>();
				g.effect = fx;
				// Each gem is made tappable as it is built.
				g.GemCanClick();
			}
			ice = Solid("Ice").AddComponent<FrozenGem>();
			ice.gameObject.AddComponent<SpriteRenderer>();
			ice.spriteObject = Solid("Gem", ice.transform, 0, 0, false);
			ice.spriteObject.AddComponent<SpriteRenderer>();
			ice.effect = fx;
		});
		Host.Step();
		GameObject[] g3 = heap.GetComponentsInChildren<GemItem>().Select(x => x.gameObject).ToArray();
		// Tapping any one gem switches every gem's collider off and makes every gem kinematic.
		Assert.True(Click(g3[2]));
		Assert.All(g3, x => Assert.True(!On(x) && x.rigidbody2D.isKinematic));
		Host.Run(0.3f);
		// The tapped gem reaches the bag first, by 0.3 s. At 0.6 s the first gem follows, and the
		// middle one is still on its way.
		Assert.Equal(new[] { false, false, true }, g3.Select(x => x.transform.parent == bag.transform));
		Host.Run(0.3f);
		Assert.Equal(new[] { true, false, true }, g3.Select(x => x.transform.parent == bag.transform));

		// A tap while still frozen does not send the gem, so its parent stays null.
		Click(ice.gameObject);
		Host.Step();
		Assert.Null(ice.transform.parent);
		// Water is entered twice, a second apart, but only one water_pop is recorded. After
		// thawing, the collider is a trigger, the gem sprite is on and the ice is transparent.
		Enter(ice.gameObject, water);
		Host.Run(1f);
		Enter(ice.gameObject, water);
		Host.Run(3f);
		Assert.Equal(1, Sounds.Count(x => x.StartsWith("water_pop")));
		Assert.True(ice.collider2D.isTrigger && On(ice.spriteObject));
		Assert.Equal(0f, ice.GetComponent<SpriteRenderer>().color.a);
		// After thawing, a tap sends the gem to the bag.
		Click(ice.gameObject);
		Host.Step();
		Assert.Same(bag.transform, ice.transform.parent);
	}

	[Fact]
	public void BigPOP_carries_the_car_pops_on_water_and_the_recovery_trigger_resets_it()
	{
		GameObject car = Player(), water = Solid("Water");
		car.AddComponent<Rigidbody2D>();
		water.tag = "Water";
		BigPOP pop = null;
		Host.Build(() =>
		{
			pop = Solid("BigPOP", null, 3f, 1f).AddComponent<BigPOP>();
			pop.gameObject.AddComponent<Animator>();
			pop.gameObject.AddComponent<Rigidbody2D>();
			pop.gameObject.AddComponent<TweenPosition>().style = UITweener.Style.PingPong;
			pop.recoveyTrigger = Solid("Recovery", null, 0, 0, false);
		});
		Host.Step();
		// The car entering the bubble is taken in within 0.6 s. The bubble is renamed "POP", the
		// car becomes its child at local (-0.9, -0.9) and goes kinematic, and the recovery trigger
		// turns on.
		Assert.True(Enter(pop.gameObject, car));
		Host.Run(0.6f);
		Assert.Equal("POP", pop.name);
		Assert.Same(pop.transform, car.transform.parent);
		Assert.Equal(new Vector3(-0.9f, -0.9f, 0), car.transform.localPosition);
		Assert.True(car.rigidbody2D.isKinematic && On(pop.recoveyTrigger));
		pop.transform.position = new Vector3(3f, 6f, 0);
		// Water releases the car as a dynamic body and starts the pop animation. The bubble is
		// inactive 0.6 s later.
		Assert.True(Enter(pop.gameObject, water));
		Assert.Null(car.transform.parent);
		Assert.False(car.rigidbody2D.isKinematic);
		Assert.Equal("BigPOPAnimation", pop.GetComponent<Animator>().playing);
		Host.Run(0.6f);
		Assert.False(pop.gameObject.activeSelf);
		// The recovery trigger brings the bubble back at its start (3, 1) with its name and tween
		// restored, then switches itself off.
		Assert.True(Enter(pop.recoveyTrigger, car));
		Assert.True(On(pop.gameObject) && !On(pop.recoveyTrigger));
		Assert.Equal(new Vector3(3f, 1f, 0), pop.transform.position);
		Assert.Equal("BigPOP", pop.name);
		Assert.True(pop.GetComponent<TweenPosition>().enabled);
	}

	[Fact]
	public void Roulette_snaps_by_near_trigger_once_coasted_and_exit_and_reset_put_it_back()
	{
		Wheel w = Turntable();
		Park(w);
		Drag(w);
		GameObject room = w.rooms[2];
		// While the disc is still coasting from the drag, the near trigger does not snap it, and
		// bar 2 stays at 145.
		Assert.True(Enter(w.near[2], room, "OnTriggerStay2D"));
		Host.Step();
		Near(w.Bar(2), 145f);
		Host.Run(3f);
		// Once the disc has settled, the same near trigger snaps it to 177 degrees within 12 s and
		// flips bar 2 to 35.
		Assert.True(Enter(w.near[2], room, "OnTriggerStay2D"));
		Host.Run(12f);
		Near(w.Z, 177f);
		Near(w.Bar(2), 35f);
		Assert.True(Click(w.exit));
		// After the exit is pressed, switch 0 does not take taps.
		Assert.False(Click(w.switches[0]));
		Host.Run(4f);
		// After the ride, stop trigger 0 sits at (-4.2, -5) and the rider's sorting order is back
		// to 30.
		Assert.Equal(new Vector3(-4.2f, -5f, 0), w.stop[0].transform.localPosition);
		Assert.Equal(30, DinosaurAnimation._instance.renderer.sortingOrder);
		// The reset trigger returns the disc to 0 within 0.3 s, moves stop 0 to (2.2, -5) and puts
		// bar 2 back at 145.
		Assert.True(Enter(w.reset, w.car.gameObject));
		Host.Run(0.3f);
		Assert.Equal(0f, w.Z);
		Assert.Equal(new Vector3(2.2f, -5f, 0), w.stop[0].transform.localPosition);
		Near(w.Bar(2), 145f);
	}

	[Fact]
	public void Camera_borders_clamp_unfollowed_and_smooth_follow_damps()
	{
		GameObject car = Player();
		FollowTarget ft = null;
		Host.Build(() => { ft = MainCamera().gameObject.AddComponent<FollowTarget>(); ft.target = car.transform; });
		ft.borderLimit = true; ft.minBorder = new Vector2(-5, -2); ft.maxBorder = new Vector2(5, 2);
		car.transform.position = new Vector3(9, -7, 0);
		// The target (9, -7) plus the z offset of -10 is clamped to the border corner (5, -2).
		Host.Step();
		Assert.Equal(new Vector3(5, -2, -10), ft.transform.position);
		ft.isFollow = false;
		ft.transform.position = new Vector3(-8, 3, -10);
		// With follow off, the camera is not moved toward the car, but its own position (-8, 3) is
		// still clamped to (-5, 2), and targetPosition keeps tracking the car.
		Host.Step();
		Assert.Equal(new Vector3(-5, 2, -10), ft.transform.position);
		Assert.Equal(new Vector3(9, -7, -10), ft.targetPosition);
		ft.isFollow = true; ft.borderLimit = false; ft.isSmooth = true;
		ft.transform.position = new Vector3(0, 0, -20);
		// Smooth follow moves only part of the way in one frame, so x ends strictly between 0 and
		// 9 and z strictly between -20 and -10.
		Host.Step();
		Assert.InRange(ft.transform.position.x, 0.01f, 8.99f);
		Assert.InRange(ft.transform.position.z, -19.99f, -10.01f);
	}

	[Fact]
	public void Visibility_switches_targets_and_the_volcano()
	{
		GameObject target = Make("Tree"), vr = Make("Range", target.transform);
		vr.AddComponent<SpriteRenderer>();
		Volcano v = null;
		Host.Build(() =>
		{
			vr.AddComponent<VisibleRange>();
			v = Add<Volcano>("Volcano");
			v.smokeParticle = Make("Smoke").AddComponent<ParticleSystem>();
			v.slagParticle = Make("Slag").AddComponent<ParticleSystem>();
		});
		Host.Step();
		// The range hides its parent target at start and shows it only while its renderer reports
		// visible.
		Assert.False(target.activeSelf);
		vr.renderer.isVisible = true;
		vr.SendMessage("OnBecameVisible");
		Assert.True(target.activeSelf);
		vr.renderer.isVisible = false;
		vr.SendMessage("OnBecameInvisible");
		Assert.False(target.activeSelf);

		// Smoke starts as soon as the volcano becomes visible, and slag follows within 0.5 s.
		v.SendMessage("OnBecameVisible");
		Assert.True(v.smokeParticle.isPlaying && !v.slagParticle.isPlaying);
		Host.Run(0.5f);
		Assert.True(v.slagParticle.isPlaying);
		// Becoming invisible stops both, and the pending slag does not restart over the next 6 s.
		v.SendMessage("OnBecameInvisible");
		Assert.False(v.smokeParticle.isPlaying || v.slagParticle.isPlaying);
		Host.Run(6f);
		Assert.False(v.slagParticle.isPlaying);
	}

	[Fact]
	public void Scenery_triggers_answer_the_player_and_the_one_shots_only_once()
	{
		Rider();
		GameObject car = Player(), rock = Solid("Rock"), water = Solid("Water");
		water.tag = "Water";
		MagmaStone magma = null; LightOpen lamp = null; FallStone fall = null; Fireworks fw = null;
		Host.Build(() =>
		{
			magma = Solid("Magma").AddComponent<MagmaStone>();
			magma.anim = magma.gameObject.AddComponent<Animator>();
			lamp = Solid("Lamp").AddComponent<LightOpen>();
			lamp.light = Make("Light"); lamp.light.AddComponent<SpriteRenderer>();
			lamp.lamp = Make("Bulb"); lamp.lamp.AddComponent<SpriteRenderer>().color = new Color(0, 0, 0, 1);
			fall = Solid("Fall").AddComponent<FallStone>();
			fall.stones = new GameObject[3];
			for (int i = 0; i < 3; i++) { fall.stones[i] = Solid("S" + i, fall.transform); fall.stones[i].AddComponent<Rigidbody2D>().isKinematic = true; fall.stones[i].AddComponent<SpriteRenderer>(); }
			fw = Solid("Fw").AddComponent<Fireworks>();
			fw._ps = fw.gameObject.AddComponent<ParticleSystem>();
		});
		Host.Step();
		// A non-player rock sets nothing off: no magma animation, no fireworks, and the stones
		// stay kinematic.
		foreach (GameObject t in new[] { magma.gameObject, lamp.gameObject, fall.gameObject, fw.gameObject }) Enter(t, rock);
		Assert.True(magma.anim.playing == null && !fw._ps.isPlaying && fall.stones[0].rigidbody2D.isKinematic);
		foreach (GameObject t in new[] { magma.gameObject, lamp.gameObject, fall.gameObject, fw.gameObject }) Enter(t, car);
		Assert.Equal("MagmaAnimation", magma.anim.playing);
		Assert.True(fw._ps.isPlaying);
		Assert.Contains(Sounds, x => x == "fireworks_1" || x == "fireworks_2" || x == "fireworks_3");
		// Magma, lamp and falling stones each switch their collider off on the first player
		// contact.
		Assert.False(Enter(magma.gameObject, car) || Enter(lamp.gameObject, car) || Enter(fall.gameObject, car));
		Host.Run(0.6f);
		// By 0.6 s the first two stones drop and the third stays held. The lamp's light is at half
		// alpha and the bulb is white.
		Assert.Equal(new[] { false, false, true }, fall.stones.Select(x => x.rigidbody2D.isKinematic));
		Assert.Equal(0.5f, lamp.light.GetComponent<SpriteRenderer>().color.a);
		Assert.Equal(Color.white, lamp.lamp.GetComponent<SpriteRenderer>().color);
		// A stone hitting water moves to sorting order 38.
		Enter(fall.stones[0], water);
		Assert.Equal(38, fall.stones[0].GetComponent<SpriteRenderer>().sortingOrder);
		Host.Run(2.5f);
		// Magma takes contacts again by 3.1 s, and rock_creak_2 has played twice. The
		// falling-stone object is destroyed by 7.1 s.
		Assert.True(On(magma.gameObject));
		Assert.Equal(2, Sounds.Count(x => x == "rock_creak_2"));
		Host.Run(4f);
		Assert.True(fall == null);
	}

	[Fact]
	public void A_broken_rope_splits_into_two_lines_pushed_apart()
	{
		MyRope rope = Rope(4);
		rope.order = 12;
		Host.Step();
		Transform[] p = rope.chains.ToArray();
		// Breaking at index 1 disables that point's joint, pushes point 0 up and point 2 down, and
		// leaves the original rope with points 0 and 1 only.
		rope.BreakRope(1);
		Host.Step();
		Assert.False(p[1].GetComponent<HingeJoint2D>().enabled);
		Assert.True(p[0].rigidbody2D.velocity.y > 0 && p[2].rigidbody2D.velocity.y < 0);
		Assert.Equal(new[] { p[0], p[1] }, rope.chains);
		Assert.Equal(2, rope.GetComponent<LineRenderer>().positions.Length);
		// Points 2 and 3 move under a new MyRope whose line follows them and copies the order 12.
		MyRope part = p[2].parent.GetComponent<MyRope>();
		Assert.Equal(new[] { p[2].position, p[3].position }, part.GetComponent<LineRenderer>().positions);
		Assert.Equal(12, part.GetComponent<LineRenderer>().sortingOrder);
	}

	[Fact]
	public void FillSprite_rebuilds_for_a_new_border_and_clamps_the_handle()
	{
		FillSprite fill = null;
		Host.Build(() =>
		{
			fill = Add<FillSprite>("Fill");
			fill.gameObject.AddComponent<MeshFilter>();
			fill.gameObject.AddComponent<MeshRenderer>();
			fill._Tex = new Texture2D(200, 100);
			fill._FixedBorder = FixedBorder.Top;
			fill._Pos = Make("Handle", null, 0.5f, -3f).transform;
		});
		Host.Step();
		// With the top fixed and the handle at y -3, below the bottom edge, the height is clamped
		// to the full -0.5 to 0.5.
		Assert.Equal(new[] { 0.5f, -0.5f, 0.5f, -0.5f }, fill.GetComponent<MeshFilter>().sharedMesh.vertices.Select(v => v.y));
		fill._FixedBorder = FixedBorder.Left;
		Host.Step();
		Mesh mesh = fill.GetComponent<MeshFilter>().sharedMesh;
		// With the left edge fixed, the handle's x 0.5 becomes the right edge, so u is (0.5 + 1) /
		// 2 = 0.75.
		Assert.Equal(new[] { new Vector3(-1, 0.5f, 0), new Vector3(-1, -0.5f, 0), new Vector3(0.5f, 0.5f, 0), new Vector3(0.5f, -0.5f, 0) }, mesh.vertices);
		Assert.Equal(new[] { 0f, 0f, 0.75f, 0.75f }, mesh.uv.Select(u => u.x));
	}

	[Fact]
	public void Tap_hint_gone_early_never_shows_and_slide_hint_fades_and_restarts_in_place()
	{
		FingerTipClick tap = null;
		FingerTipSlide slide = null;
		MonoBehaviour host = null;
		Host.Build(() =>
		{
			host = Add<TwoFingerTip>("Owner");
			host.enabled = false;
			tap = Finger("Tap", null);
			slide = Add<FingerTipSlide>("Slide", null, 1f, 0f);
			slide.gameObject.AddComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			slide.gameObject.SetActive(false);
		});
		// The coroutines run on a disabled TwoFingerTip, whose own routine therefore does not run.
		host.StartCoroutine(tap.FingerTipShow(0.5f));
		// A hint told to disappear before its 0.5 s delay is destroyed within 0.6 s.
		tap.FingerTipDisapperar();
		Host.Run(0.6f);
		Assert.True(tap == null);

		host.StartCoroutine(slide.SlideTipShow());
		// By 0.8 s the slide hint is shown at full alpha and is moving, with x between 1.1 and
		// 2.9.
		Host.Run(0.8f);
		Assert.True(slide.gameObject.activeSelf);
		Assert.Equal(1f, slide.GetComponent<SpriteRenderer>().color.a);
		Assert.InRange(slide.transform.localPosition.x, 1.1f, 2.9f);
		Host.Run(3f);
		Assert.False(slide.gameObject.activeSelf);
		// The hint hides after its pass, and a restart puts it back at its start (1, 0, 0) and
		// shows it again on the next frame.
		host.StartCoroutine(slide.SlideTipShow());
		Host.Step();
		Assert.Equal(new Vector3(1f, 0f, 0f), slide.transform.localPosition);
		Assert.True(slide.gameObject.activeSelf);
	}
}
