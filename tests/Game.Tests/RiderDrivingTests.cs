/*
 * Tests the rider's reaction and idle animations, the blue dinosaur, the egg and dirty-gas
 * obstacles, and touch driving with its borders and landings. The expected animation is read from
 * Spine track 0 through Current, and time is advanced frame by frame with Host.Step and Host.Run.
 * The cars and obstacles reach the rider through its static instance, so most tests build a Rider
 * first. The driving tests turn screen offsets from the car into finger events, and Touch sets the
 * object under the finger before the finger message is sent.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The rider dinosaur, touch driving and the borders.</summary>
public class RiderDrivingTests : CarScene
{
	/// <summary>
	/// Every animation check in this file compares against the name on track 0 only, so queued
	/// entries are read separately through GetQueue.
	/// </summary>
	static string Current(SkeletonAnimation sa) { return sa.state.GetCurrent(0).Animation; }

	[Fact]
	public void Rider_reaction_plays_blocks_the_next_and_returns_to_the_last_idle_mode()
	{
		DinosaurAnimation rider = Rider();
		// One frame lets the rider's start logic choose its first idle.
		Host.Step();
		Assert.Equal("chengkedaiji", Current(rider._SA));

		// Happy can play either of two animations, so both are accepted.
		rider.DinosaurHappy();
		Assert.Contains(Current(rider._SA), new[] { "chengkekaixin", "kaichekaixin" });
		// While a reaction plays, new reactions and idle changes do not replace it. The later
		// check that no "a0" sound was recorded shows the Nervous call was dropped, not queued.
		rider.DinosaurNervous();
		// This request does not play now, but the rider returns to the drive idle once the
		// reaction ends, so the idle mode it asks for is still stored.
		rider.DinosaurDriveIdle();
		Assert.Contains(Current(rider._SA), new[] { "chengkekaixin", "kaichekaixin" });
		// The sound starts after a short delay, and exactly one "m_aha_" sound is recorded within
		// 0.22 s.
		Host.Run(0.22f);
		Assert.Single(Sounds, s => s.StartsWith("m_aha_"));

		Host.Run(1.2f);
		Assert.Equal("kaichedaiji", Current(rider._SA));
		Assert.DoesNotContain(Sounds, s => s.StartsWith("a0"));
	}

	[Fact]
	public void Rider_each_reaction_has_its_animation_sound_and_length()
	{
		DinosaurAnimation rider = Rider();
		Host.Step();
		// Each row gives the call, the animation it must start, the prefix of its one sound, and
		// its length in seconds.
		var reactions = new (Action play, string animation, string sound, float length)[]
		{
			(rider.DinosaurVeryHappy, "chaojikaixin", "m_aha_", 1.5f),
			(rider.DinosaurNervous, "jinzhang", "a0", 2f),
			(rider.DinosaurVeryNervous, "jingzhangxunhuan", "a0", 4.5f),
			(rider.DinosaurSneeze, "dapengti", "aqie_", 1.26f),
		};
		foreach (var r in reactions)
		{
			Sounds.Clear();
			r.play();
			Assert.Equal(r.animation, Current(rider._SA));
			// Runs to 0.06 s before the end, when Happy must still be refused. Another 0.1 s
			// passes the end. For the sneeze, 1.26 becomes 1.2 s and then 1.3 s, after which the
			// passenger idle is back because no drive idle was asked for.
			Host.Run(r.length - 0.06f);
			rider.DinosaurHappy();
			Assert.Equal(r.animation, Current(rider._SA));
			Assert.Single(Sounds, s => s.StartsWith(r.sound));
			Host.Run(0.1f);
			Assert.Equal("chengkedaiji", Current(rider._SA));
		}
	}

	[Fact]
	public void Rider_idles_add_random_extras_but_the_system_idle_does_not()
	{
		DinosaurAnimation rider = Rider();
		// After 4.1 s of passenger idle, one of the three extras is playing and the base idle is
		// queued behind it.
		Host.Run(4.1f);
		Assert.Contains(Current(rider._SA), new[] { "chengkedaiji2", "chengkechangshijiandengdai", "chengkechangshijiandengdai2" });
		Assert.Equal("chengkedaiji", rider._SA.state.GetQueue(0)[0].Animation);

		rider.DinosaurDriveIdle();
		// In drive idle mode the extras are "kaiche" or "kaiche2", and one is current after 1.36
		// s.
		Host.Run(1.36f);
		Assert.Contains(Current(rider._SA), new[] { "kaiche", "kaiche2" });

		// System idle plays no extras: over 6 s and again after a sneeze, track 0 stays on
		// "kaichedaiji".
		rider.DinosaurSystemIdle();
		Host.Run(6f);
		Assert.Equal("kaichedaiji", Current(rider._SA));
		rider.DinosaurSneeze();
		Host.Run(1.3f);
		Assert.Equal("kaichedaiji", Current(rider._SA));
		Host.Run(6f);
		Assert.Equal("kaichedaiji", Current(rider._SA));
	}

	[Fact]
	public void Blue_dinosaur_idles_until_it_drives_off()
	{
		DinosaurBlue blue = null;
		// The skeleton is attached inside Build so it is set before the component's start code
		// runs.
		Host.Build(() => { blue = Add<DinosaurBlue>("Blue"); blue._SA = blue.gameObject.AddComponent<SkeletonAnimation>(); });
		Host.Run(4.1f);
		Assert.Contains(Current(blue._SA), new[] { "chengkechangshijiandengdai", "chengkekaixin" });
		Assert.Equal("kaichedaiji", blue._SA.state.GetQueue(0)[0].Animation);

		// After the drive-off call, 8 s later "kaichekaixin" is current with "kaiche3" queued
		// next.
		blue.DriveAnimationPlay();
		Host.Run(8f);
		Assert.Equal("kaichekaixin", Current(blue._SA));
		Assert.Equal("kaiche3", blue._SA.state.GetQueue(0)[0].Animation);
	}

	[Fact]
	public void Egg_startles_the_rider_hatches_and_hands_its_treasure_to_the_borer_bag()
	{
		DinosaurAnimation rider = Rider();
		DinosaurEgg egg = null;
		GameObject bag = null;
		Host.Build(() =>
		{
			// The car is named BorerCar, tagged Player and placed at x 10, with a CarBag child for
			// the treasure to fly into.
			GameObject car = Make("BorerCar", null, 10f);
			car.tag = "Player";
			car.AddComponent<BoxCollider2D>();
			bag = Make("CarBag", car.transform);
			egg = Add<DinosaurEgg>("Egg");
			egg.gameObject.AddComponent<BoxCollider2D>();
			egg.skeAnim = egg.gameObject.AddComponent<SkeletonAnimation>();
			egg._Ttem = Add<TreasureItem>("Treasure", null, 2f);
			Add<SpriteRenderer>("Gem", egg._Ttem.transform);
			egg._Ttem.effect = Make("Effect");
		});
		Host.Step();
		// The egg picks one of three skins at start.
		Assert.Contains(egg.skeAnim.skeleton.Skin, new[] { "1", "2", "3" });
		Assert.Equal("dandandaiji", Current(egg.skeAnim));

		// The first car contact turns the rider nervous and switches off the egg's collider, so
		// later contacts are not reported.
		egg.SendMessage("OnTriggerEnter2D", GameObject.Find("BorerCar").collider2D);
		Assert.Equal("jinzhang", Current(rider._SA));
		Assert.False(egg.collider2D.enabled);
		Assert.Contains(Current(egg.skeAnim), new[] { "poke1", "poke2" });
		Assert.Contains("opening_mouth", Sounds);
		// Timeline from the contact: "konglongdaiji3" at 1.22 s, "suohui" at 3.92 s, treasure
		// parented to the bag at 4.42 s, and treasure destroyed at 5.52 s.
		Host.Run(1.22f);
		Assert.Equal("konglongdaiji3", Current(egg.skeAnim));
		Host.Run(2.7f);
		Assert.Equal("suohui", Current(egg.skeAnim));
		Host.Run(0.5f);
		Assert.Equal(bag.transform, egg._Ttem.transform.parent);
		Host.Run(1.1f);
		// A destroyed Unity object compares as false.
		Assert.False(egg._Ttem);
		Assert.Contains("item_collect", Sounds);
		// The collect effect is instantiated as the bag's first child.
		Assert.Equal("Effect(Clone)", bag.transform.GetChild(0).name);
	}

	[Fact]
	public void Dirty_gas_makes_the_rider_sneeze_once_a_pass_and_the_bubble_hisses_while_the_car_is_in()
	{
		DinosaurAnimation rider = Rider();
		DirtyGas gas = null;
		Host.Build(() =>
		{
			gas = Add<DirtyGas>("Bubble");
			gas.gameObject.AddComponent<BoxCollider2D>();
			gas.m_Trigger = Make("Smoke");
			gas.m_Trigger.AddComponent<BoxCollider2D>();
		});
		Host.Step();
		// The dinosaur's collider is added after start, so only these trigger calls feed it.
		Collider2D dinosaur = rider.gameObject.AddComponent<BoxCollider2D>();
		GameObject car = Make("Car");
		car.tag = "Player";
		Collider2D carCollider = car.AddComponent<BoxCollider2D>();

		// The car entering the smoke does not start a sneeze, but the dinosaur's own collider
		// does.
		gas.m_Trigger.SendMessage("OnTriggerEnter2D", carCollider);
		Assert.Equal("chengkedaiji", Current(rider._SA));
		gas.m_Trigger.SendMessage("OnTriggerEnter2D", dinosaur);
		Assert.Equal("dapengti", Current(rider._SA));
		// The smoke trigger stays off during the sneeze and is on again after 1.52 s, so one pass
		// gives one sneeze.
		Assert.False(gas.m_Trigger.collider2D.enabled);
		Host.Run(1.52f);
		Assert.True(gas.m_Trigger.collider2D.enabled);

		// The bubble itself starts a looping hiss at volume 0.5 when the car enters, found here by
		// clip name, and the car leaving stops it.
		gas.SendMessage("OnTriggerEnter2D", carCollider);
		AudioSource hiss = Array.Find(App.MgrAudio.GetComponentsInChildren<AudioSource>(), a => a.clip.name == "Audio/gas_release_loop");
		Assert.True(hiss.isPlaying && hiss.loop);
		Assert.Equal(0.5f, hiss.volume);
		gas.SendMessage("OnTriggerExit2D", carCollider);
		Assert.False(hiss.isPlaying);
	}

	Vector2 Screen(DrillCar car, float dx)
	{
		// Offsets the car's screen point by dx pixels on x. Positive dx is a touch ahead of the
		// car and negative is behind.
		return (Vector2)Camera.main.WorldToScreenPoint(car.transform.position) + new Vector2(dx, 0f);
	}

	[Fact]
	public void Driving_a_touch_right_drives_forward_left_drives_back_and_release_coasts()
	{
		MainCamera();
		DinosaurAnimation rider = Rider();
		DrillCar car = DrillRig(0f);
		Host.Step();

		// A touch 100 px to the right puts the rider in drive idle, starts the left particle, and
		// moves the car about 5 units in 1 s.
		Touch(car.gameObject, "OnFingerDown", Screen(car, 100f));
		Assert.Equal("kaichedaiji", Current(rider._SA));
		Assert.True(car.psLeft.isPlaying);
		Host.Run(1f);
		Assert.Equal(5f, car.transform.position.x, 1);

		// After release the car stays Moving up to 0.28 s and is in Inertia by 0.32 s with a short
		// brake sound. It then does not move over the next 0.5 s.
		Touch(car.gameObject, "OnFingerUp", Screen(car, 100f));
		Host.Run(0.28f);
		Assert.Equal(BaseCar.CarState.Moving, car._CarState);
		Host.Run(0.04f);
		Assert.Equal(BaseCar.CarState.Inertia, car._CarState);
		Assert.Contains(Sounds, s => s.StartsWith("brake_short_"));
		float x = car.transform.position.x;
		Host.Run(0.5f);
		Assert.Equal(x, car.transform.position.x);

		// A touch behind the car reverses it by more than 1 unit in 0.5 s and sets the direction
		// to Left.
		Touch(car.gameObject, "OnFingerDown", Screen(car, -100f));
		Host.Run(0.5f);
		Assert.True(car.transform.position.x < x - 1f);
		Assert.Equal(BaseCar.CarDirection.Left, car._CarDirection);
	}

	[Fact]
	public void Driving_ignores_touches_on_ui_and_press_objects_and_outside_player_control()
	{
		MainCamera();
		Rider();
		DrillCar car = DrillRig(0f);
		Host.Step();
		// A finger landing on an object tagged UI or PressObj is ignored, and the car stays in
		// Inertia.
		foreach (string tag in new[] { "UI", "PressObj" })
		{
			GameObject button = Make(tag);
			button.tag = tag;
			Touch(car.gameObject, "OnFingerDown", Screen(car, 100f), button);
			Assert.Equal(BaseCar.CarState.Inertia, car._CarState);
		}

		// Under system control a finger down does not move the car at all.
		car._ControlState = BaseCar.ControlState.SystemControl;
		Touch(car.gameObject, "OnFingerDown", Screen(car, 100f));
		Host.Run(0.5f);
		Assert.Equal(0f, car.transform.position.x);
	}

	[Fact]
	public void Driving_the_left_border_blocks_going_back_and_pushes_the_car_away_until_it_leaves()
	{
		MainCamera();
		DinosaurAnimation rider = Rider();
		DrillCar car = DrillRig(0f);
		Host.Step();
		// Borders are recognised by these object names.
		Collider2D left = Make("LeftBorder").AddComponent<BoxCollider2D>();
		Collider2D right = Make("RightBorder").AddComponent<BoxCollider2D>();

		// Reversing into the left border sets NoBackward, drops to Inertia, leaves x velocity
		// below -10, plays the hit sound and makes the rider nervous.
		Touch(car.gameObject, "OnFingerDown", Screen(car, -100f));
		car.SendMessage("OnTriggerEnter2D", left);
		Assert.Equal(BaseCar.TravelLimit.NoBackward, car._TravelLimit);
		Assert.Equal(BaseCar.CarState.Inertia, car._CarState);
		Assert.True(car.body.rigidbody2D.velocity.x < -10f);
		Assert.Contains("player_hit", Sounds);
		Assert.Equal("jinzhang", Current(rider._SA));

		float x = car.transform.position.x;
		// With NoBackward set, a backward touch leaves the car still, while a forward touch still
		// starts it moving.
		Touch(car.gameObject, "OnFingerDown", Screen(car, -100f));
		Host.Run(0.5f);
		Assert.Equal(x, car.transform.position.x);
		Touch(car.gameObject, "OnFingerDown", Screen(car, 100f));
		Assert.Equal(BaseCar.CarState.Moving, car._CarState);

		// Leaving the border clears the limit. Entering the right border sets NoForward and raises
		// x velocity by more than 10 from its value before.
		car.SendMessage("OnTriggerExit2D", left);
		Assert.Equal(BaseCar.TravelLimit.None, car._TravelLimit);
		float v = car.body.rigidbody2D.velocity.x;
		car.SendMessage("OnTriggerEnter2D", right);
		Assert.Equal(BaseCar.TravelLimit.NoForward, car._TravelLimit);
		Assert.True(car.body.rigidbody2D.velocity.x > v + 10f);
	}

	[Fact]
	public void Driving_landing_on_terrain_thumps_every_time_but_the_borer_skips_its_first()
	{
		DrillCar car = DrillRig(0f);
		Host.Step();
		GameObject ground = Make("Ground");
		ground.tag = "Terrain";
		Collider2D terrain = ground.AddComponent<BoxCollider2D>();

		// Only a collider tagged Terrain plays the thump, and the car's own collider entering its
		// bump trigger does not.
		car.bumpTrigger.SendMessage("OnTriggerEnter2D", terrain);
		car.bumpTrigger.SendMessage("OnTriggerEnter2D", car.collider2D);
		Assert.Single(Sounds, s => s == "car_falldown_hit");

		// Renamed to BorerCar after a landing has already happened, the next terrain entry still
		// plays exactly one thump.
		car.name = "BorerCar";
		Sounds.Clear();
		car.bumpTrigger.SendMessage("OnTriggerEnter2D", terrain);
		Assert.Single(Sounds, s => s == "car_falldown_hit");
	}
}
