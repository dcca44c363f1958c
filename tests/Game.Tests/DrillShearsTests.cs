/*
 * Builds the drill car's and the shears car's work sites in code, drives them with trigger, click
 * and touch messages, and checks control state, positions, arm angles, active pieces and played
 * sounds as simulated time passes. The scene-part builders create each site inside Host.Build and
 * return the component under test. Click, Enter and Exit send the engine's input and physics
 * messages by hand. Every test first calls Rider, builds a rig and its site, and calls Host.Step
 * before the first message. From then on, time only advances through Host.Run, so the seconds
 * asserted in a test add up from its first click or entry.
 */
using UnityEngine;
using Xunit;

/// <summary>The drill car and the shears car: the work sites, built as their scenes set them.</summary>
public class DrillShearsTests : CarScene
{
	// ---- scene parts ----

	static T Site<T>(string name, float x, float y = 0f) where T : Component
	{
		// The root gets a trigger collider because the tests read site.collider2D.enabled as the
		// site's on/off state. For example, it goes off as soon as the scissors are clicked.
		GameObject go = Make(name, null, x, y);
		go.AddComponent<BoxCollider2D>().isTrigger = true;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Gems sit 0.5 apart along x under one "Gems" holder, so the third gem is at local x 1.0. Each
	/// gem gets its own unparented GemFx object. Callers reach the holder through any gem's
	/// transform.parent.
	/// </summary>
	static GemItem[] Gems(Transform parent, int count, bool active = true)
	{
		Transform gems = Make("Gems", parent).transform;
		gems.gameObject.AddComponent<Gemstones>();
		GemItem[] items = new GemItem[count];
		for (int i = 0; i < count; i++)
		{
			GameObject g = Body("Gem" + i, gems, i * 0.5f, 0f, true);
			items[i] = g.AddComponent<GemItem>();
			items[i].spriteObject = Sprite("Sprite", g.transform);
			items[i].glitter = Sprite("Glitter", g.transform);
			items[i].effect = Make("GemFx");
			g.SetActive(active);
		}
		return items;
	}

	/// <summary>
	/// Fragments or bars sit 0.3 apart. Pass active false for pieces that only appear when the site
	/// breaks.
	/// </summary>
	static GameObject[] Pieces(Transform parent, string name, int count, bool active = true)
	{
		GameObject[] pieces = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			pieces[i] = Body(name + i, parent, i * 0.3f, 0f, true);
			pieces[i].AddComponent<SpriteRenderer>();
			pieces[i].SetActive(active);
		}
		return pieces;
	}

	/// <summary>A tunnel stone; the car works dis = 2 left of it.</summary>
	static DrillStone DrillSite(DrillStone.StoneSite site, float x)
	{
		// s is filled inside the lambda, so the returned component is only set if Host.Build has
		// run the lambda by the time it returns.
		DrillStone s = null;
		Host.Build(() =>
		{
			s = Site<DrillStone>("DrillStone", x);
			GameObject go = s.gameObject;
			s._stoneSite = site;
			// With the site at x 10, the working point is 8, which the Above test checks with the
			// range 7.9 to 8.1.
			s.dis = 2f;
			s.m_Stone = Sprite("Stone", go.transform);
			// The stone's click collider starts off; the Middle test shows it only turns on while
			// the car itself is in range.
			s.m_Stone.AddComponent<BoxCollider2D>().enabled = false;
			s.flaw = Sprite("Flaw", go.transform, 0f);
			s.flaw.AddComponent<Animator>().enabled = false;
			s.damagedStoneP = Make("Damaged", go.transform).transform;
			// The Above test expects every Rigidbody2D under these three fragments to be
			// non-kinematic once the stone breaks.
			Pieces(s.damagedStoneP, "D", 3);
			s.otherStoneP = Sprite("Other", go.transform).transform;
			Pieces(s.otherStoneP, "O", 2);
			s.lightCircle = Sprite("Light", go.transform, 0f);
			s.stoneParticleTrigger = Body("ParticleTrigger", go.transform, 0f, 0f, true);
			s._stoneParticle = Part<ParticleSystem>("StoneFx", go.transform);
			s.damagedParticle = Part<ParticleSystem>("DamagedFx", go.transform);
			// Only the Middle site has a Barrier; its test finds it by name and expects it
			// inactive 0.4 s after the click.
			if (site == DrillStone.StoneSite.Middle) Make("Barrier", go.transform);
			if (site != DrillStone.StoneSite.Below)
			{
				// For Above and Middle the gem parent is the Gems holder, so the Above test
				// collects that holder's first child.
				s.gemstoneP = Gems(go.transform, 2)[0].transform.parent;
				return;
			}
			// Below the car: one gem cluster, hidden until the stone cracks, collected whole.
			GameObject cluster = Body("GemCluster", go.transform, 0f, 0f, true);
			// The cluster starts inactive with its collider off; the Below test expects it shown
			// by 2.5 s and clickable, with upward velocity, by 5.5 s.
			cluster.collider2D.enabled = false;
			Collection c = cluster.AddComponent<Collection>();
			c.spriteObject = Sprite("Sprite", cluster.transform);
			c.glitter = Make("Glitter", cluster.transform);
			c.glitter.SetActive(false);
			c.effect = Make("GemFx");
			cluster.SetActive(false);
			s.gemstoneP = cluster.transform;
		});
		return s;
	}

	/// <summary>The stone station: the drill lifts the stone onto the conveyor and the mill crushes it.</summary>
	static Pulverizer Mill(float x)
	{
		Pulverizer p = null;
		Host.Build(() =>
		{
			// The mill root has no trigger of its own; range is the separate distanceTrigger 2
			// left of it, matching dis.
			Transform t = Make("Pulverizer", null, x, 0f).transform;
			p = t.gameObject.AddComponent<Pulverizer>();
			p.dis = 2f;
			p.distanceTrigger = Body("Range", t, -2f, 0f, true);
			p.lightCircle = Sprite("Light", t, 0f);
			p.m_Stone = Sprite("Stone", t);
			p.m_Stone.AddComponent<BoxCollider2D>().enabled = false;
			p.stoneParticleTrigger = Body("ParticleTrigger", t, 0f, 0f, true);
			p._stoneParticle = Part<ParticleSystem>("StoneFx", t);
			p.part = Part<TweenRotation>("Conveyor", t, false);
			p.fanTween = Part<TweenRotation>("Fan", t, false);
			p.mixingStoneAnim = Part<Animator>("Mixing", t, false);
			p.detritusMixingAnim = Part<Animator>("DetritusMixing", t, false);
			p.detritusFlowAnim = Part<Animator>("DetritusFlow", t, false);
			p.detritusAnim = Part<Animator>("Detritus", t, false);
			// The mine car stands 8 to the right of the mill and is given an empty wheel array
			// rather than none.
			p._mineCar = Make("MineCar", null, x + 8f, 0f).AddComponent<MineCar>();
			p._mineCar.wheels = new GameObject[0];
			// The three gems start inactive; the test expects all of them shown after crushing,
			// and the mill holds them as GameObjects.
			GemItem[] gems = Gems(t, 3, false);
			p.gems = System.Array.ConvertAll(gems, g => g.gameObject);
		});
		return p;
	}

	/// <summary>The scissors hint: two blades that fade in, an animator, a click collider.</summary>
	static GameObject ScissorsHint(Transform parent)
	{
		// The hint floats 1 above its site with its click collider off; the shears tests expect it
		// enabled, with the Animator bool isPlay set, 0.6 s after the car enters.
		GameObject go = Body("Scissors", parent, 0f, 1f, true);
		go.collider2D.enabled = false;
		go.AddComponent<Animator>();
		Scissors sc = go.AddComponent<Scissors>();
		sc.scissorUp = Sprite("Up", go.transform, 0f);
		sc.scissorDown = Sprite("Down", go.transform, 0f);
		return go;
	}

	static ShearStone ShearSite(ShearStone.StoneSite site, float x)
	{
		ShearStone s = null;
		Host.Build(() =>
		{
			s = Site<ShearStone>("ShearStone", x);
			Transform t = s.transform;
			s._stoneSite = site;
			s.dis = 2f;
			s.armaRot = 60;
			s.armpRot = 20;
			s.scissorsTrigger = ScissorsHint(t);
			// clickStone is a second tap target beside the scissors; its collider starts off and
			// is switched on and off together with the hint's.
			s.clickStone = Make("Click", t);
			s.clickStone.AddComponent<BoxCollider2D>().enabled = false;
			s.m_Stone = Sprite("Stone", t);
			s.stoneFlaw = Part<Animator>("Flaw", t, false).gameObject;
			// Bomb sites get six fragments so the blast can throw the first and the last apart,
			// while others get three. BelowStone fragments start inactive, and all other sites
			// start with them active.
			s.damagedStones = Pieces(t, "D", site == ShearStone.StoneSite.Bomb ? 6 : 3, site != ShearStone.StoneSite.BelowStone);
			s.damagedParticle = Part<ParticleSystem>("DamagedFx", t);
			// At walled sites the gems start hidden; the big gem and bomb tests expect all three
			// shown after the cut.
			bool walled = site == ShearStone.StoneSite.BigGemStone || site == ShearStone.StoneSite.Bomb;
			s.gemstones = System.Array.ConvertAll(Gems(t, 3, !walled), g => g.gameObject);
			// The obstacle sits 0.5 left; cuts deactivate it, and its OnCollisionEnter2D handler
			// plays player_hit.
			s.obstacle = Body("Obstacle", t, -0.5f, 0f, true);
			if (site != ShearStone.StoneSite.Bomb) return;
			s.bomb = Make("Bomb", t);
			Part<Animator>("BombSprite", s.bomb.transform);
			s.explosion = Part<Animator>("Explosion", t, false).gameObject;
		});
		return s;
	}

	static ShearRope RopeSite(float x, bool board, bool detritus)
	{
		ShearRope r = null;
		Host.Build(() =>
		{
			r = Site<ShearRope>("ShearRope", x);
			Transform t = r.transform;
			r.dis = 2f;
			// With five links and breakpoint 2, the rope tests expect 3 links to stay under the
			// rope, 2 to move under NewPart, and chains[2]'s hinge to be switched off.
			r.breakpoint = 2;
			r.scissorsTrigger = ScissorsHint(t);
			GameObject rope = Make("Rope", t, 2f, 3f);
			rope.AddComponent<LineRenderer>();
			// Links hang down from the anchor at (2, 3) in steps of 0.5, so the last one is at
			// local y -2.
			for (int i = 0; i < 5; i++) Arm("Link" + i, rope.transform).transform.localPosition = new Vector3(0f, -i * 0.5f, 0f);
			r._rope = rope.AddComponent<MyRope>();
			r.stoneBar = Pieces(t, "Bar", 2);
			r.gemStones = Gems(t, 2);
			// With a board, the test expects the board to turn dynamic and the obstacle to go
			// inactive once the rope is cut.
			if (board)
			{
				r.m_board = Body("Board", t, 2f, 0f, true);
				r.obstacle = Body("Obstacle", t, 1f, 0f, true);
			}
			if (!detritus) return;
			r.stonePar = Body("Stones", t, 2f, 1f, true);
			r.detritusFlowAnim = Part<Animator>("Flow", t, false);
			r.detritusAnim = Part<Animator>("Detritus", t, false);
			r._detritusFlowParticle = Part<ParticleSystem>("FlowFx", t);
			r._detritusParticle = Part<ParticleSystem>("DetritusFx", t);
		});
		return r;
	}

	static BombBalls Balloons(float x, int count)
	{
		BombBalls b = null;
		Host.Build(() =>
		{
			// The balloon cluster floats 2 up. Every ball shares the one "Pop" object, and the
			// test finds a "Pop(Clone)" after popping.
			b = Site<BombBalls>("BombBalls", x, 2f);
			GameObject pop = Make("Pop");
			for (int i = 0; i < count; i++) Body("Ball" + i, b.transform, i * 0.4f, 0f, true).AddComponent<BombBallItem>().bomb = pop;
		});
		return b;
	}

	static BalloonBoard Board(float x)
	{
		BalloonBoard b = null;
		Host.Build(() =>
		{
			Transform t = Make("BalloonBoard", null, x, 0f).transform;
			b = t.gameObject.AddComponent<BalloonBoard>();
			b.m_Board = Body("Board", t, 0f, 0f, true);
			// The board rocks on a PingPong rotation tween until the StopTween trigger, 1 to the
			// left, is entered.
			b.m_Board.AddComponent<TweenRotation>().style = UITweener.Style.PingPong;
			b.brakeTrigger = Body("Brake", t, 0f, 0f, true);
			b.stopTweenTrigger = Body("StopTween", t, -1f, 0f, true);
			b.obstacle = Body("Obstacle", t, 0f, 3f, true);
			b._balloonsJoint = new HingeJoint2D[3];
			for (int i = 0; i < 3; i++)
			{
				b._balloonsJoint[i] = Arm("Balloon" + i, b.m_Board.transform).GetComponent<HingeJoint2D>();
				// The tilts work out to -10, 0 and 10 degrees for balloons 0, 1 and 2; the board
				// test later reads them near 359.9 and 0.1.
				b._balloonsJoint[i].transform.localRotation = Quaternion.Euler(0f, 0f, (i - 1) * 10f);
			}
		});
		return b;
	}

	static void Click(GameObject go)
	{
		// currentObject is set first so that OnClick handlers reading UICamera.currentObject see
		// the clicked object.
		UICamera.currentObject = go;
		go.SendMessage("OnClick");
	}

	/// <summary>
	/// The other side's Collider2D is taken from the passed component's own object. Passing a wheel
	/// or the nail instead of the car lets tests check which colliders a site reacts to.
	/// </summary>
	static void Enter(GameObject trigger, Component other) { trigger.SendMessage("OnTriggerEnter2D", other.GetComponent<Collider2D>()); }
	static void Exit(GameObject trigger, Component other) { trigger.SendMessage("OnTriggerExit2D", other.GetComponent<Collider2D>()); }

	/// <summary>
	/// localEulerAngles gives 0 to 360, so a tilt of -0.1 reads 359.9 and -20 reads 340.
	/// </summary>
	static float Z(GameObject go) { return go.transform.localEulerAngles.z; }

	static bool Playing(string clip)
	{
		// This only finds sources under the "App" object, and a clip counts only if it is named
		// "Audio/" plus the given name and is playing right now.
		foreach (AudioSource a in GameObject.Find("App").GetComponentsInChildren<AudioSource>())
			if (a.clip.name == "Audio/" + clip && a.isPlaying) return true;
		return false;
	}

	static void TapScissors(GameObject site, Component car, GameObject tapped)
	{
		Enter(site, car);
		// 0.6 s is the delay the tests show before the scissors hint and the click stone take
		// taps.
		Host.Run(0.6f);
		Click(tapped);
	}

	/// <summary>A collectable is in the car's bag once it was clicked.</summary>
	static void CollectedOnClick(GameObject gem)
	{
		// Half a second of collection time is not needed: 0.3 s after the click, the item must
		// already hang under "Bag".
		Click(gem);
		Host.Run(0.3f);
		Assert.Equal("Bag", gem.transform.parent.name);
	}

	// ---- drill car ----

	[Fact]
	public void Drill_car_drills_the_stone_above_and_it_breaks_into_clickable_gems()
	{
		// The car starts at 4 and the stone at 10, so the car has to be driven to the working
		// point at 8.
		Rider();
		DrillCar car = DrillRig(4f);
		DrillStone site = DrillSite(DrillStone.StoneSite.Above, 10f);
		Host.Step();

		// An Above stone takes a click as soon as the car enters.
		Enter(site.gameObject, car);
		Assert.True(site.m_Stone.collider2D.enabled);
		Click(site.m_Stone);
		Host.Run(1.5f);
		Assert.Equal(BaseCar.ControlState.SystemControl, car._ControlState);
		Assert.InRange(car.transform.position.x, 7.9f, 8.1f);

		// By 5.8 s after the click the nail animates, the drilling loop plays, the stone is gone
		// and its fragments fall freely.
		Host.Run(4.3f);
		Assert.True(car.nail.GetComponent<Animator>().enabled);
		Assert.True(Playing("digger_2_loop"));
		Assert.False(site.m_Stone.activeSelf);
		Assert.All(site.damagedStoneP.GetComponentsInChildren<Rigidbody2D>(), r => Assert.False(r.isKinematic));

		// By 8.3 s control is back, the loop has stopped, and arm A is at rest at 45 degrees with
		// its hinge on again.
		Host.Run(2.5f);
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);
		Assert.False(Playing("digger_2_loop"));
		Assert.Equal(45f, Z(car.armA), 2);
		Assert.True(car.armA.GetComponent<HingeJoint2D>().enabled && !car.body.rigidbody2D.isKinematic);
		CollectedOnClick(site.gemstoneP.GetChild(0).gameObject);
		Host.Run(5f);
		// Unity's bool conversion is false for a destroyed object, so the site is gone 5 s after
		// its gem is taken.
		Assert.False(site);
	}

	[Fact]
	public void Bomb_balls_start_and_end_the_poke_pose()
	{
		// The car starts 1 left of the balloons, inside the range, and the pose leaves it under
		// player control.
		Rider();
		DrillCar car = DrillRig(9f);
		BombBalls balls = Balloons(10f, 3);
		Host.Step();

		Enter(balls.gameObject, car);
		Host.Run(1.2f);
		Assert.Equal(138f, Z(car.armC), 1);
		Assert.True(car.nail.GetComponent<Animator>().enabled);
		Assert.True(Playing("digger_2_loop"));
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);

		Exit(balls.gameObject, car);
		// Leaving switches the cluster's trigger off at once; it comes back only after the pose
		// has fully ended 2.3 s later.
		Assert.False(balls.collider2D.enabled);
		Host.Run(1f);
		Assert.False(car.nail.GetComponent<Animator>().enabled);
		Assert.False(Playing("digger_2_loop"));
		Host.Run(1.3f);
		Assert.Equal(45f, Z(car.armA), 1);
		Assert.False(car.armC.rigidbody2D.isKinematic);
		Assert.Equal(DrillCar.WorkingSite.PokeBall, car._workingSite);
		// Balloons are left, so the cluster waits for the car again.
		Assert.True(balls.collider2D.enabled);
	}

	// ---- shears car ----

	[Fact]
	public void Shears_cut_the_stone_below_and_it_breaks_into_a_clickable_gem()
	{
		// The car starts 1.7 left of the stone.
		Rider();
		ShearsCar car = ShearsRig(8.3f);
		ShearStone site = ShearSite(ShearStone.StoneSite.BelowStone, 10f);
		Host.Step();

		Enter(site.gameObject, car);
		Host.Run(0.6f);
		Assert.True(site.scissorsTrigger.GetComponent<Animator>().GetBool("isPlay"));
		Assert.True(site.scissorsTrigger.collider2D.enabled && site.clickStone.collider2D.enabled);

		Click(site.scissorsTrigger);
		// A single click on the scissors turns off all three colliders, so a second tap cannot
		// start the cut again.
		Assert.False(site.collider2D.enabled || site.clickStone.collider2D.enabled || site.scissorsTrigger.collider2D.enabled);
		Host.Run(0.5f);
		Assert.Equal(BaseCar.ControlState.SystemControl, car._ControlState);
		// While the system cuts, every wheel has a fixed angle.
		Assert.All(car.wheels, w => Assert.True(w.rigidbody2D.fixedAngle));
		Host.Run(1.3f);
		Assert.False(site.m_Stone.activeSelf);
		Assert.All(site.damagedStones, d => Assert.True(d.activeSelf && !d.rigidbody2D.isKinematic));
		// The scissors hint is destroyed by 1.8 s after the click.
		Assert.False(site.scissorsTrigger);

		Host.Run(1.2f);
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);
		Assert.True(car.armC.GetComponent<HingeJoint2D>().enabled);
		Assert.Equal(90f, Z(car.armC), 1);
		// The first gem is thrown upward before it is clicked.
		Assert.True(site.gemstones[0].rigidbody2D.velocity.y > 0f);
		CollectedOnClick(site.gemstones[0]);
	}

	[Fact]
	public void Shears_cut_the_rope_and_it_breaks()
	{
		Rider();
		ShearsCar car = ShearsRig(8.3f);
		ShearRope site = RopeSite(10f, false, false);
		Host.Step();

		// This clicks the scissors 0.6 s after entry.
		TapScissors(site.gameObject, car, site.scissorsTrigger);
		Assert.False(site.collider2D.enabled);
		Host.Run(1f);
		// Step one opens the jaws and drives 2.5 on: the wheels turn forward; the host moves the car.
		Assert.True(car.wheels[0].rigidbody2D.angularVelocity < 0f);
		Assert.Equal(5, site._rope.transform.childCount);
		// Adding 2.5 here matches the drive that step one starts.
		car.transform.position += new Vector3(2.5f, 0f, 0f);
		Host.Run(0.6f);

		Assert.Equal(3, site._rope.transform.childCount);
		// The cut-off links are regrouped under an object named NewPart.
		Assert.Equal(2, GameObject.Find("NewPart").transform.childCount);
		Assert.False(site._rope.chains[2].GetComponent<HingeJoint2D>().enabled);
		Assert.All(site.stoneBar, b => Assert.False(b.rigidbody2D.isKinematic));
		// Sounds holds the names of the sounds played so far.
		Assert.Contains("rocky_impact_3", Sounds);
		Host.Run(0.8f);
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);
		CollectedOnClick(site.gemStones[1].gameObject);
	}

	// ---- the rules these rest on ----

	[Fact]
	public void Drill_middle_stone_is_clicked_in_range_and_drilled_while_the_car_creeps_on()
	{
		Rider();
		DrillCar car = DrillRig(4f);
		DrillStone site = DrillSite(DrillStone.StoneSite.Middle, 10f);
		Host.Step();
		// The stone takes a click only while the car is in range.
		Enter(site.gameObject, car.wheels[0].transform);
		// A wheel entering does not count as the car being in range.
		Assert.False(site.m_Stone.collider2D.enabled);
		Enter(site.gameObject, car);
		Host.Run(1f);
		Assert.True(site.m_Stone.collider2D.enabled && site.lightCircle.GetComponent<SpriteRenderer>().color.a > 0.99f);
		Exit(site.gameObject, car);
		Host.Run(1f);
		Assert.False(site.m_Stone.collider2D.enabled || site.lightCircle.GetComponent<SpriteRenderer>().color.a > 0.01f);
		Enter(site.gameObject, car);
		Click(site.m_Stone);
		// 0.4 s after the click the barrier is gone and the particle trigger is live.
		Host.Run(0.4f);
		Assert.False(site.transform.Find("Barrier").gameObject.activeSelf);
		Assert.True(site.stoneParticleTrigger.collider2D.enabled);

		Host.Run(3.5f);
		// Touches do not steer while the system drives.
		Touch(car.gameObject, "OnFingerDown", new Vector2(1000f, 384f));
		Assert.Equal(BaseCar.CarState.Inertia, car._CarState);
		// The car creeps from 8.1 to 9.5 while the stone still stands, and reaches 9.85 to 10 by
		// 5.6 s, when the stone breaks.
		Assert.InRange(car.transform.position.x, 8.1f, 9.5f);
		Assert.True(site.m_Stone.activeSelf);
		Host.Run(1.7f);
		Assert.InRange(car.transform.position.x, 9.85f, 10f);
		Assert.False(site.m_Stone.activeSelf);
		Host.Run(2.8f);
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);
		// The site is destroyed once control returns.
		Assert.False(site);
	}

	[Fact]
	public void Drill_below_stone_cracks_and_the_gem_cluster_jumps_out_to_be_clicked()
	{
		Rider();
		DrillCar car = DrillRig(4f);
		DrillStone site = DrillSite(DrillStone.StoneSite.Below, 10f);
		Host.Step();
		Enter(site.gameObject, car);
		Click(site.m_Stone);

		// 2.5 s after the click the cluster is shown and the stone is drawn at sorting order 30.
		Host.Run(2.5f);
		Assert.True(site.gemstoneP.gameObject.activeSelf);
		Assert.Equal(30, site.m_Stone.GetComponent<SpriteRenderer>().sortingOrder);
		Host.Run(3f);
		Assert.False(site.m_Stone.activeSelf || site.flaw.activeSelf);
		Assert.True(site.damagedParticle.isPlaying);
		Assert.True(site.gemstoneP.collider2D.enabled && site.gemstoneP.rigidbody2D.velocity.y > 0f);
		Assert.True(site.gemstoneP.GetComponent<Collection>().glitter.activeSelf);
		Host.Run(1f);
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);
		// Arm C ends at 340, which is -20 as read by Z.
		Assert.Equal(340f, Z(car.armC), 1);
		CollectedOnClick(site.gemstoneP.gameObject);
	}

	[Fact]
	public void Pulverizer_stone_is_lifted_carried_on_and_crushed_into_gems()
	{
		Rider();
		DrillCar car = DrillRig(4f);
		Pulverizer mill = Mill(10f);
		Host.Step();
		Enter(mill.distanceTrigger, car);
		Click(mill.m_Stone);
		// Clicking the stone switches the range trigger off.
		Assert.False(mill.distanceTrigger.collider2D.enabled);

		Host.Run(2.1f);
		Assert.True(car.nail.GetComponent<Animator>().enabled);
		// The nail is sent into the particle trigger by hand; the stone hangs from the nail 0.8 s
		// later and stays there while the car reaches the mill at x 10.
		Enter(mill.stoneParticleTrigger, car.nail.transform);
		Host.Run(0.8f);
		Assert.Equal(car.nail.transform, mill.m_Stone.transform.parent);
		Host.Run(1.5f);
		Assert.InRange(car.transform.position.x, 9.9f, 10.1f);
		Assert.Equal(car.nail.transform, mill.m_Stone.transform.parent);

		// By 7.2 s the stone is destroyed, and the conveyor loop has played and stopped.
		Host.Run(2.8f);
		Assert.False(mill.m_Stone);
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);
		Assert.Contains("conveyor_loop", Sounds);
		Assert.False(Playing("conveyor_loop") || mill.part.enabled);
		Assert.True(mill.mixingStoneAnim.enabled);
		// By 12.6 s every gem is shown, the third-stage animations play and the fan has stopped.
		Host.Run(5.4f);
		Assert.All(mill.gems, g => Assert.True(g.activeSelf));
		Assert.Equal("MixingStone3Animation", mill.mixingStoneAnim.playing);
		Assert.Equal("DetritusFlow_3Animation", mill.detritusFlowAnim.playing);
		Assert.False(mill.fanTween.enabled);
		Assert.True(Playing("rail_truck_loop"));
		CollectedOnClick(mill.gems[1]);
	}

	[Fact]
	public void Bomb_balls_pop_on_the_nail_only_and_go_once_none_are_left_or_six_popped()
	{
		Rider();
		MainCamera(9f);
		DrillCar car = DrillRig(9f);
		BombBalls pair = Balloons(10f, 2), six = Balloons(14f, 6);
		Host.Step();
		// Entering the pair's range starts the poke pose used by the touch below.
		Enter(pair.gameObject, car);
		// The poke pose halves the drive speed.
		Touch(car.gameObject, "OnFingerDown", new Vector2(900f, 384f));
		Host.Run(1f);
		// In 1 s the car covers 2.5, from 9 to 11.5.
		Assert.Equal(11.5f, car.transform.position.x, 1);
		Touch(car.gameObject, "OnFingerUp", new Vector2(900f, 384f));

		// A wheel touching a ball does not pop it; both balls remain.
		Enter(pair.transform.GetChild(0).gameObject, car.wheels[0].transform);
		Host.Step();
		Assert.Equal(2, pair.transform.childCount);
		foreach (BombBalls balls in new[] { pair, six })
		{
			if (balls == six) { Host.Run(2.5f); Enter(six.gameObject, car); }
			// Each pop removes the ball from the children, so the loop always pokes child 0 and
			// runs once per starting ball.
			for (int i = balls.transform.childCount; i > 0; i--)
			{
				Enter(balls.transform.GetChild(0).gameObject, car.nail.transform);
				Host.Step();
			}
			Assert.Equal(0, balls.transform.childCount);
			// The pair ends on the car leaving, while the six-ball cluster ends with its last ball
			// popped.
			if (balls == pair) Exit(pair.gameObject, car);
			Assert.False(balls.collider2D.enabled);
			Host.Run(1.1f);
			Assert.False(car.nail.GetComponent<Animator>().enabled);
			Host.Run(1.2f);
			Assert.False(balls);
		}
		// 2 + 6 pops give 8 break sounds.
		Assert.Equal(8, Sounds.FindAll(n => n == "ballon_break").Count);
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);
		Assert.NotNull(GameObject.Find("Pop(Clone)"));
	}

	[Fact]
	public void Balloon_board_brakes_the_car_and_gives_control_back_once_the_balloons_fly()
	{
		Rider();
		// The car starts 2 left of the board.
		ShearsCar car = ShearsRig(8f);
		BalloonBoard board = Board(10f);
		Host.Step();
		// The StopTween trigger halts the rocking, makes the board dynamic and hides itself.
		Enter(board.stopTweenTrigger, car);
		Assert.False(board.m_Board.GetComponent<TweenRotation>().enabled || board.m_Board.rigidbody2D.isKinematic);
		Assert.False(board.stopTweenTrigger.activeSelf);

		// The brake takes control away, starts both side particle systems, pushes the board at
		// (400, 0) and hides the obstacle and the brake trigger.
		Enter(board.brakeTrigger, car);
		Assert.Equal(BaseCar.ControlState.LoseControl, car._ControlState);
		Assert.True(car.psLeft.isPlaying && car.psRight.isPlaying);
		Assert.Equal(new Vector2(400f, 0f), board.m_Board.rigidbody2D.velocity);
		Assert.False(board.obstacle.activeSelf || board.brakeTrigger.activeSelf);
		// At 2.9 s the wheels are locked and balloon 2 is still attached; by 3.7 s every joint is
		// off but control is still lost; it returns at 3.9 s.
		Host.Run(2.9f);
		Assert.True(car.wheels[0].rigidbody2D.fixedAngle && board._balloonsJoint[2].enabled);
		Host.Run(0.8f);
		Assert.Equal(BaseCar.ControlState.LoseControl, car._ControlState);
		Assert.All(board._balloonsJoint, j => Assert.False(j.enabled));
		Host.Run(0.2f);
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);
		Assert.Contains("wood-impact-metal-short", Sounds);
		Host.Run(1.5f);
		// The freed balloons straighten from their -10 and 10 degree tilts to about -0.1 and 0.1.
		Assert.Equal(359.9f, Z(board._balloonsJoint[0].gameObject), 1);
		Assert.Equal(0.1f, Z(board._balloonsJoint[2].gameObject), 1);
		Host.Run(1f);
		// The balloons are destroyed 2.5 s after release.
		Assert.All(board._balloonsJoint, j => Assert.False(j));
	}

	[Fact]
	public void Shear_stone_ignores_taps_while_the_car_is_carried_hides_on_exit_and_hits_once_a_second()
	{
		Rider();
		ShearsCar car = ShearsRig(8.3f);
		ShearStone site = ShearSite(ShearStone.StoneSite.AboveStone, 10f);
		Host.Step();
		Enter(site.gameObject, car);
		Host.Run(0.6f);
		// Putting the car under another object stands for being carried; taps are then ignored and
		// no blink sound plays.
		car.transform.SetParent(Make("Lift").transform);
		Click(site.clickStone);
		Click(site.scissorsTrigger);
		Assert.True(site.collider2D.enabled && site.clickStone.collider2D.enabled);
		Assert.DoesNotContain("touch_blinking", Sounds);

		Exit(site.gameObject, car);
		Host.Run(0.4f);
		Assert.False(site.scissorsTrigger.GetComponent<Animator>().GetBool("isPlay"));
		Assert.False(site.scissorsTrigger.collider2D.enabled || site.clickStone.collider2D.enabled);

		// Hits 0.9 s apart give one player_hit, while a hit 1.1 s after the first gives a second.
		Collision2D hit = new Collision2D(car.collider2D);
		site.obstacle.SendMessage("OnCollisionEnter2D", hit);
		Host.Run(0.9f);
		site.obstacle.SendMessage("OnCollisionEnter2D", hit);
		Assert.Single(Sounds.FindAll(n => n == "player_hit"));
		Host.Run(0.2f);
		site.obstacle.SendMessage("OnCollisionEnter2D", hit);
		Assert.Equal(2, Sounds.FindAll(n => n == "player_hit").Count);

		Enter(site.gameObject, car); // in and out again within half a second
		Host.Run(0.2f);
		Exit(site.gameObject, car);
		Host.Run(0.6f);
		Assert.False(site.scissorsTrigger.collider2D.enabled || site.scissorsTrigger.GetComponent<Animator>().GetBool("isPlay"));
	}

	[Fact]
	public void Shears_cut_the_big_gem_stone_in_two_steps()
	{
		Rider();
		ShearsCar car = ShearsRig(8.3f);
		ShearStone site = ShearSite(ShearStone.StoneSite.BigGemStone, 10f);
		Host.Step();
		// The big gem site is started from the click stone, not from the scissors.
		TapScissors(site.gameObject, car, site.clickStone);
		Host.Run(0.3f);
		Assert.False(site.obstacle.activeSelf);
		Host.Run(0.8f);
		// Wheel 1 turning with negative angular velocity means the car drives forward in step one.
		Assert.True(car.wheels[1].rigidbody2D.angularVelocity < 0f);
		Assert.True(site.m_Stone.activeSelf);
		car.transform.position += new Vector3(2.5f, 0f, 0f);

		Host.Run(1.3f);
		Assert.False(site.m_Stone.activeSelf);
		Assert.All(site.gemstones, g => Assert.True(g.activeSelf));
		// Gem 0 is thrown up and back at (-3, 5).
		Assert.Equal(new Vector2(-3f, 5f), site.gemstones[0].rigidbody2D.velocity);
		Host.Run(1.2f);
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);
		CollectedOnClick(site.gemstones[2]);
	}

	[Fact]
	public void Shears_cut_the_bomb_and_the_blast_throws_the_car_back()
	{
		// The rider is kept to check its animation after the blast.
		DinosaurAnimation rider = Rider();
		ShearsCar car = ShearsRig(8.3f);
		ShearStone site = ShearSite(ShearStone.StoneSite.Bomb, 10f);
		Host.Step();
		TapScissors(site.gameObject, car, site.scissorsTrigger);
		Host.Run(1.7f);
		Assert.False(site.obstacle.activeSelf);
		Assert.Equal(90f, Z(car.armC), 1);
		car.transform.position += new Vector3(2.5f, 0f, 0f);

		Host.Run(1f);
		Assert.Equal("BombAnimation", site.bomb.GetComponentInChildren<Animator>().playing);
		Host.Run(1.1f);
		Assert.True(site.explosion.GetComponent<Animator>().enabled);
		Assert.False(site.bomb.activeSelf || site.m_Stone.activeSelf);
		// The blast throws the first fragment left and the last fragment right.
		Assert.True(site.damagedStones[0].rigidbody2D.velocity.x < 0f && site.damagedStones[5].rigidbody2D.velocity.x > 0f);
		Assert.All(site.gemstones, g => Assert.True(g.activeSelf));
		// The blast sets the car body's x velocity to -500 and leaves control with the player.
		Assert.Equal(-500f, car.body.rigidbody2D.velocity.x, 1);
		Assert.Equal("jinzhang", rider._SA.state.GetCurrent(0).Animation);
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);
		Host.Run(1.2f);
		CollectedOnClick(site.gemstones[1]);
	}

	[Fact]
	public void Shears_cut_a_second_rope_from_step_one_and_each_rope_drops_what_it_holds()
	{
		Rider();
		ShearsCar car = ShearsRig(8.3f);
		ShearRope board = RopeSite(10f, true, false);
		ShearRope stones = RopeSite(20f, false, true);
		Host.Step();
		foreach (ShearRope site in new[] { board, stones })
		{
			// Each rope is approached from 1.7 to its left, the same offset as the starting rig.
			car.transform.position = new Vector3(site.transform.position.x - 1.7f, 0f, 0f);
			TapScissors(site.gameObject, car, site.scissorsTrigger);
			Host.Run(1f);
			car.transform.position += new Vector3(2.5f, 0f, 0f);
			Host.Run(0.6f);
			Assert.Equal(3, site._rope.transform.childCount);
			Host.Run(0.8f);
			Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);
		}
		Assert.False(board.m_board.rigidbody2D.isKinematic || board.obstacle.activeSelf);
		// Across both ropes, exactly one iron_wheel_rotate_2 and then one player_hit are played,
		// in that order.
		Assert.Equal(new[] { "iron_wheel_rotate_2", "player_hit" }, Sounds.FindAll(n => n.StartsWith("iron") || n == "player_hit"));
		Assert.Contains("rocks_blender_1", Sounds);

		Host.Run(0.6f);
		// 0.6 s later the stones hang kinematic while the flow particles play.
		Assert.True(stones.stonePar.rigidbody2D.isKinematic && stones._detritusFlowParticle.isPlaying);
		// 3.2 s after the cut the detritus animators run, the stones are hidden, the detritus
		// particles have stopped and the flow is at its third stage.
		Host.Run(2.6f);
		Assert.True(stones.detritusAnim.enabled && stones.detritusFlowAnim.enabled);
		Assert.False(stones.stonePar.activeSelf || stones._detritusParticle.isPlaying);
		Assert.Equal("DetritusFlow_3Animation", stones.detritusFlowAnim.playing);
	}
}
