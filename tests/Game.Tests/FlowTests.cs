/*
 * Drives the front-end screens and the level flow: each scene is built with Host.Build, time is
 * moved on with Host.Run or Host.Step, and results are read from the recorded Sounds and Loads
 * lists and from transforms, colliders and animation state. The tests cover the logo timing and
 * key skip, the title art chosen by system language and its button, the title road with
 * leapfrogging backgrounds and falling stones, the car-select press, the looping CarTween stages,
 * the full-version lock and the store's paid flag, and the reward sequence at the end of a level.
 * Timings are checked on both sides of each deadline, a little before and a little after.
 */
using UnityEngine;
using Xunit;

/// <summary>Logo, title, title road, select screen, full-version lock, level end.</summary>
public class FlowTests : CarScene
{
	[Fact]
	public void Logo_plays_its_sounds_and_loads_the_title_after_5_76_seconds()
	{
		// The Logo's _sA field is cleared before it runs; the sounds and the load are still
		// expected on schedule.
		Host.Build(() => Add<Logo>("Logo")._sA = null);
		Host.Run(5.74f);
		Assert.Empty(Loads);
		Assert.Equal(new[] { "tiles-appear", "engine_loop_low", "rocky_impact_2", "rocks_break", "engine_loop_low" }, Sounds);

		// 5.74 s plus 0.04 s steps past the 5.76 s deadline, which is when the title load appears.
		Host.Run(0.04f);
		Assert.Equal(new[] { "Title" }, Loads);
	}

	[Fact]
	public void Logo_key_press_loads_the_title_at_once_and_only_once()
	{
		Logo logo = null;
		Host.Build(() => logo = Add<Logo>("Logo"));
		// Kept alive over the load, so that only the cancelled Invoke could load a second time.
		Object.DontDestroyOnLoad(logo);
		Host.Run(1f);
		// A single step with Input.anyKeyDown true is enough to trigger the skip.
		Input.anyKeyDown = true;
		Host.Step();
		Assert.Equal(new[] { "Title" }, Loads);

		// Running well past 5.76 s shows the scheduled load was cancelled, because Loads still
		// holds only one entry.
		Host.Run(6f);
		Assert.Single(Loads);
	}

	/// <summary>
	/// Each TitleKind gets art objects named after its language, so the two sets can be told apart.
	/// </summary>
	static TitleKind Kind(string language)
	{
		return new TitleKind { m_Dinosaur = Make(language + "Dinosaur"), m_Digger = Make(language + "Digger") };
	}

	static Title TitleScreen(SystemLanguage language)
	{
		// Set before the screen is built, so the chosen language is in place from its first frame.
		Application.systemLanguage = language;
		Title title = null;
		Host.Build(() =>
		{
			title = Add<Title>("Title");
			title.englishTitle = Kind("English");
			title.chineseTitle = Kind("Chinese");
			title.button = Make("Button");
			// The button gets a collider so the test can see it being switched off by the click.
			title.button.AddComponent<BoxCollider2D>();
		});
		return title;
	}

	[Fact]
	public void Title_tweens_in_the_language_art_and_the_button_loads_select_after_1_2_seconds()
	{
		Title title = TitleScreen(SystemLanguage.Chinese);
		Host.Run(2f);
		// After 2 s the Chinese pieces sit at their end positions while the English set is still
		// at zero.
		Assert.Equal(new Vector3(-0.32f, -0.18f, 0f), title.chineseTitle.m_Digger.transform.localPosition);
		Assert.Equal(new Vector3(-0.095f, 1.924f, 0f), title.chineseTitle.m_Dinosaur.transform.localPosition);
		Assert.Equal(Vector3.zero, title.englishTitle.m_Digger.transform.localPosition);
		Assert.Contains("loop1_2_8_happy-kids", Sounds);

		// The click switches the button's collider off at once; the select load comes 1.2 s later.
		title.button.SendMessage("OnClick");
		Assert.False(title.button.collider2D.enabled);
		Assert.Contains("index_truck_press", Sounds);
		Host.Run(1.18f);
		Assert.Empty(Loads);
		Host.Run(0.04f);
		Assert.Equal(new[] { "SelectCar" }, Loads);
	}

	[Fact]
	public void Title_uses_the_english_art_for_any_other_language()
	{
		// Unknown falls back to the English art, as any language other than Chinese is expected
		// to.
		Title title = TitleScreen(SystemLanguage.Unknown);
		Host.Run(2f);
		Assert.Equal(new Vector3(-0.456f, -0.65f, 0f), title.englishTitle.m_Digger.transform.localPosition);
		Assert.Equal(new Vector3(-0.229f, 0.61f, 0f), title.englishTitle.m_Dinosaur.transform.localPosition);
		Assert.Equal(Vector3.zero, title.chineseTitle.m_Dinosaur.transform.localPosition);
	}

	[Fact]
	public void Title_road_car_and_camera_move_on_backgrounds_leapfrog_and_stones_fall_and_return()
	{
		TitleFollow follow = null;
		TitleFallStone fall = null;
		GameObject car = null;
		Host.Build(() =>
		{
			follow = Add<TitleFollow>("Camera");
			follow._SA = follow.gameObject.AddComponent<SkeletonAnimation>();
			car = Make("Car");
			car.tag = "Player";
			car.AddComponent<BoxCollider2D>();
			follow.car = car.transform;
			follow.hammer = Add<Rigidbody2D>("Hammer", car.transform);
			follow.wheels = new[] { Make("Wheel", car.transform).transform };
			follow.background_1 = Make("Bg1").transform;
			// The second background starts 102 units right of the first; the leapfrog then moves
			// the first one to 204, a further 102 past it.
			follow.background_2 = Make("Bg2", null, 102f).transform;
			follow.bgTrigger_1 = Make("BgTrigger1");
			follow.bgTrigger_2 = Make("BgTrigger2");
			fall = Add<TitleFallStone>("FallTrigger");
			fall.gameObject.AddComponent<BoxCollider2D>();
			fall._TitleFollow = follow;
			// Two stones at x 10 and 11, y 5; they stay kinematic until the fall trigger lets them
			// go.
			fall.stones = new[] { Make("Stone0", null, 10f, 5f), Make("Stone1", null, 11f, 5f) };
			foreach (GameObject stone in fall.stones) stone.AddComponent<Rigidbody2D>().isKinematic = true;
		});
		Host.Run(1f);
		// After 1 s the car has covered about 5 units, checked to one decimal place.
		Assert.Equal(5f, car.transform.position.x, 1);
		// The camera takes the car's x before the car's step of 0.1.
		Assert.Equal(new Vector3(car.transform.position.x - 0.1f, 0f, -10f), follow.transform.position);
		Assert.Equal("kaichedaiji", follow._SA.state.GetCurrent(0).Animation);

		// The car entering the first background trigger moves background 1 ahead, while a collider
		// that is not the player leaves background 2 at 102.
		follow.bgTrigger_1.SendMessage("OnTriggerEnter2D", car.collider2D);
		follow.bgTrigger_2.SendMessage("OnTriggerEnter2D", fall.collider2D);
		Assert.Equal(204f, follow.background_1.localPosition.x);
		Assert.Equal(102f, follow.background_2.localPosition.x);

		// The fall trigger switches itself off, drops the first stone at once and the second
		// within 0.5 s.
		fall.SendMessage("OnTriggerEnter2D", car.collider2D);
		Assert.False(fall.collider2D.enabled);
		Assert.False(fall.stones[0].rigidbody2D.isKinematic);
		Assert.True(fall.stones[1].rigidbody2D.isKinematic);
		Assert.Equal("chengkekaixin", follow._SA.state.GetCurrent(0).Animation);
		Host.Run(0.5f);
		Assert.False(fall.stones[1].rigidbody2D.isKinematic);

		// Stone 0 is moved away so the reset can be seen putting it back at its start.
		fall.stones[0].transform.localPosition = new Vector3(10f, -3f, 0f);
		// 2.7 s after the fall the animation is back but the trigger is still off; by 6.1 s it is
		// on again and the stones are kinematic at their start.
		Host.Run(2.2f);
		Assert.Equal("kaichedaiji", follow._SA.state.GetCurrent(0).Animation);
		Assert.False(fall.collider2D.enabled);
		Host.Run(3.4f);
		Assert.True(fall.collider2D.enabled);
		Assert.Equal(new Vector3(10f, 5f, 0f), fall.stones[0].transform.localPosition);
		Assert.True(fall.stones[0].rigidbody2D.isKinematic);
	}

	/// <summary>
	/// Six cars, each with a collider, its own renderer and a child Wheel renderer, plus four lock
	/// renderers; MS_SelectCar is handed the manager.
	/// </summary>
	SelectCarManage SelectScreen()
	{
		SelectCarManage manage = null;
		Host.Build(() =>
		{
			manage = Add<SelectCarManage>("SelectCarManage");
			manage.m_Cars = new GameObject[6];
			for (int i = 0; i < 6; i++)
			{
				manage.m_Cars[i] = Make("Car" + i);
				manage.m_Cars[i].AddComponent<BoxCollider2D>();
				manage.m_Cars[i].AddComponent<SpriteRenderer>();
				Add<SpriteRenderer>("Wheel", manage.m_Cars[i].transform);
			}
			manage.m_Locks = new SpriteRenderer[4];
			for (int i = 0; i < 4; i++)
				manage.m_Locks[i] = Add<SpriteRenderer>("Lock" + i);
			Add<MS_SelectCar>("Scene").selectCarManage = manage;
		});
		return manage;
	}

	[Fact]
	public void Select_press_on_car_3_loads_E_04_after_1_2_seconds_and_turns_every_collider_off()
	{
		SelectCarManage manage = SelectScreen();
		Host.Step();
		Assert.Contains("loop6_happy-kids", Sounds);

		// Pressing car 3 switches off the collider on every car, not only the pressed one, and
		// E_04 is the level loaded for it.
		manage.m_Cars[3].SendMessage("OnPress", true);
		Assert.All(manage.m_Cars, car => Assert.False(car.collider2D.enabled));
		Assert.Contains("press_train_2", Sounds);
		Host.Run(1.18f);
		Assert.Empty(Loads);
		Host.Run(0.04f);
		Assert.Equal(new[] { "E_04" }, Loads);
	}

	[Fact]
	public void Select_release_loads_nothing()
	{
		SelectCarManage manage = SelectScreen();
		Host.Step();
		// OnPress with false is a release: nothing loads and the collider stays on.
		manage.m_Cars[0].SendMessage("OnPress", false);
		Host.Run(2f);
		Assert.Empty(Loads);
		Assert.True(manage.m_Cars[0].collider2D.enabled);
	}

	/// <summary>
	/// Maps euler z from 0..360 into -180..180, so 335 reads as -25 and small backward turns
	/// compare as negative angles.
	/// </summary>
	static float Z(GameObject go)
	{
		float z = go.transform.localEulerAngles.z;
		return z > 180f ? z - 360f : z;
	}

	[Fact]
	public void Car_tween_stages_follow_one_another_and_the_last_starts_the_first_again()
	{
		CarTween tween = null;
		Host.Build(() =>
		{
			tween = Add<CarTween>("CarTween");
			Transform t = tween.transform;
			tween.arm_1_1 = Make("arm_1_1", t); tween.arm_1_2 = Make("arm_1_2", t);
			tween.arm_2_1 = Make("arm_2_1", t); tween.arm_2_2 = Make("arm_2_2", t); tween.arm_2_3 = Make("arm_2_3", t);
			tween.arm_3_1 = Make("arm_3_1", t); tween.arm_3_2 = Make("arm_3_2", t);
			tween.arm_5_1 = Make("arm_5_1", t); tween.arm_5_2 = Make("arm_5_2", t);
			tween.arm_6_1 = Make("arm_6_1", t); tween.arm_6_2 = Make("arm_6_2", t);
			tween.forcepsUp = Make("forcepsUp", t); tween.forcepsDown = Make("forcepsDown", t);
			tween.drillPipeAnim = Add<Animator>("drillPipe", t);
			tween.drillBitAnim = Add<Animator>("drillBit", t);
			tween.lightAnim = Add<Animator>("light", t);
			tween.drillPipeAnim.enabled = tween.drillBitAnim.enabled = false;
			// The chains hang at local y -3.5 and -7; chain 0 is checked back at its start after
			// stage 4 lets them go.
			tween.chains = new[] { Make("chain0", t, 0f, -3.5f), Make("chain1", t, 0.2f, -7f) };
			foreach (GameObject chain in tween.chains) chain.AddComponent<Rigidbody2D>();
			tween.screwsPoint = Make("screwsPoint", t);
			tween.screwsTween = tween.screwsPoint.AddComponent<TweenRotation>();
			tween.screwsTween.to = new Vector3(0f, 0f, 90f);
			tween.screwsTween.enabled = false;
		});
		// One step is enough for the second chain to be given a rightward velocity.
		Host.Step();
		Assert.True(tween.chains[1].rigidbody2D.velocity.x > 0f);

		// Stage 1: the drill pipe grows while the arm is out (0.6 to 2.3 s).
		Host.Run(1.8f);
		Assert.True(tween.drillPipeAnim.enabled);
		Assert.Equal(-25f, Z(tween.arm_1_1), 3);
		// Stage 2 (from 2.3 s) shakes the ore loose, stage 3 (from 3.7 s) drills.
		Host.Run(1.0f);
		Assert.False(tween.drillPipeAnim.enabled);
		Assert.Equal(10f, Z(tween.arm_2_2), 3);
		Host.Run(2.0f);
		Assert.True(tween.drillBitAnim.enabled);
		Assert.Equal(50f, Z(tween.arm_3_2), 3);
		// Stage 4 (from 5.5 s): the light is on and the chains are pulled in, then let go.
		Host.Run(1.0f);
		Assert.False(tween.drillBitAnim.enabled);
		Assert.True(tween.lightAnim.GetBool("isLight"));
		Assert.True(tween.chains[1].rigidbody2D.isKinematic);
		// At about 7 s, just after stage 5 begins, chain 0 is back at its start and held while
		// chain 1 hangs free and the light is off.
		Host.Run(1.2f);
		Assert.Equal(new Vector3(0f, -3.5f, 0f), tween.chains[0].transform.localPosition);
		Assert.True(tween.chains[0].rigidbody2D.isKinematic);
		Assert.False(tween.chains[1].rigidbody2D.isKinematic);
		Assert.False(tween.lightAnim.GetBool("isLight"));
		// Stage 5 (from 6.7 s) and stage 6 (from 8.2 s), then stage 1 again from 9.8 s.
		Host.Run(0.65f);
		Assert.Equal(-1f, Z(tween.arm_5_2), 3);
		Host.Run(1.35f);
		Assert.Equal(20f, Z(tween.arm_6_2), 3);
		// About 11.5 s, which is 1.7 s into the second cycle, near the point of stage 1 that the
		// 1.8 s check looked at.
		Host.Run(2.5f);
		Assert.True(tween.drillPipeAnim.enabled);
		Assert.Equal(-25f, Z(tween.arm_1_1), 3);
	}

	/// <summary>
	/// Colour expected on every renderer of a locked car.
	/// </summary>
	static Color Grey = new Color(0.5f, 0.5f, 0.5f, 1f);

	[Fact]
	public void Lock_greys_the_lockable_cars_while_the_full_version_is_not_bought()
	{
		SelectCarManage manage = SelectScreen();
		// Cars 1, 2, 4 and 5 can be locked; 0 and 3 stay white, and all four lock renderers show
		// with alpha 1.
		foreach (int i in new[] { 1, 2, 4, 5 })
			Assert.All(manage.m_Cars[i].GetComponentsInChildren<SpriteRenderer>(), r => Assert.Equal(Grey, r.color));
		foreach (int i in new[] { 0, 3 })
			Assert.All(manage.m_Cars[i].GetComponentsInChildren<SpriteRenderer>(), r => Assert.Equal(Color.white, r.color));
		Assert.All(manage.m_Locks, r => Assert.Equal(1f, r.color.a));
	}

	/// <summary>
	/// isFree is set inside the build, before the level's first frame, since it decides whether the
	/// lock applies.
	/// </summary>
	static MS_EXP Level(bool isFree)
	{
		MS_EXP scene = null;
		Host.Build(() => { scene = Add<MS_EXP>("Scene"); scene.isFree = isFree; });
		return scene;
	}

	[Fact]
	public void Lock_takes_control_3_seconds_into_a_level_that_is_not_free_and_a_paid_store_unlocks()
	{
		ShearsCar car = ShearsRig(0f);
		Level(false);
		SelectCarManage manage = null;
		Host.RegisterScene("SelectCar", () => manage = SelectScreen());
		// 2.9 s is still before the 3 s mark; the next 0.12 s crosses it.
		Host.Run(2.9f);
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);

		Host.Run(0.12f);
		Assert.Equal(BaseCar.ControlState.LoseControl, car._ControlState);
		Assert.Equal(BaseCar.CarState.Brake, car._CarState);
		// When braking, every wheel is given an angular drag of 100.
		Assert.All(car.wheels, w => Assert.Equal(100f, w.rigidbody2D.angularDrag));
		// The store answers the purchase request unpaid.
		Host.Run(2f);
		Assert.Equal(BaseCar.ControlState.LoseControl, car._ControlState);

		// A test's own call makes the store paid: the next check is bought at once.
		AppStore.SetPaid(true);
		// Once the store is paid, CheckUnlock answers true at once; loading SelectCar rebuilds the
		// screen through the registered scene, which must then show car 1 white and every lock
		// hidden.
		Assert.True(App.MgrUnlock.CheckUnlock(null));
		Application.LoadLevel("SelectCar");
		Assert.All(manage.m_Cars[1].GetComponentsInChildren<SpriteRenderer>(), r => Assert.Equal(Color.white, r.color));
		Assert.All(manage.m_Locks, r => Assert.Equal(0f, r.color.a));
	}

	[Fact]
	public void Lock_purchase_paid_while_asked_hands_control_back()
	{
		ShearsCar car = ShearsRig(0f);
		Level(false);
		Host.Run(3.02f);
		Assert.Equal(BaseCar.ControlState.LoseControl, car._ControlState);
		// Becoming paid while the request is still open hands control back within one step.
		AppStore.SetPaid(true);
		Host.Step();
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);
	}

	[Fact]
	public void Lock_leaves_control_in_a_free_level()
	{
		ShearsCar car = ShearsRig(0f);
		// With isFree true, control is still the player's at 4 s, past the 3 s mark.
		Level(true);
		Host.Run(4f);
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);
	}

	/// <summary>
	/// Level end with both triggers, a clear mask, hidden lights, a zero-scaled dinosaur UI and one
	/// hidden star and flash per reward star, so each reveal can be seen.
	/// </summary>
	Destination End(int stars)
	{
		Destination end = null;
		Host.Build(() =>
		{
			end = Add<Destination>("Destination");
			end.systemTrigger = Make("SystemTrigger");
			end.stopTrigger = Make("StopTrigger");
			end.mask = Add<SpriteRenderer>("Mask").gameObject;
			end.mask.GetComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, 0f);
			end.lightPencil = Make("LightPencil");
			end.lightPoint = Make("LightPoint");
			end.lightPencil.SetActive(false);
			end.lightPoint.SetActive(false);
			end.dinosaurUI = Make("DinosaurUI");
			end.dinosaurUI.transform.localScale = Vector3.zero;
			end._SA = end.gameObject.AddComponent<SkeletonAnimation>();
			end.star = new GameObject[stars];
			end.flash = new GameObject[stars];
			for (int i = 0; i < stars; i++)
			{
				end.star[i] = Make("Star" + i);
				end.star[i].transform.localScale = Vector3.zero;
				end.flash[i] = Make("Flash" + i);
				end.flash[i].SetActive(false);
			}
		});
		return end;
	}

	[Fact]
	public void Destination_takes_the_car_stops_it_plays_the_reward_and_loads_select()
	{
		DinosaurAnimation rider = Rider();
		DrillCar car = DrillRig(0f);
		Destination end = End(3);
		Host.Step();

		// The system trigger switches itself off and drives the car, which covers more than 2.5
		// units in 1 s.
		end.systemTrigger.SendMessage("OnTriggerEnter2D", car.collider2D);
		Assert.False(end.systemTrigger.activeSelf);
		Assert.True(car.isDestination);
		Assert.Equal(BaseCar.ControlState.SystemControl, car._ControlState);
		Host.Run(1f);
		Assert.True(car.transform.position.x > 2.5f);

		end.stopTrigger.SendMessage("OnTriggerEnter2D", car.collider2D);
		// x is kept to show the car stays still through the 6 s of reward that follow.
		float x = car.transform.position.x;
		Assert.False(car.isDestination);
		Assert.Equal(BaseCar.ControlState.LoseControl, car._ControlState);
		Assert.Equal("chaojikaixin", rider._SA.state.GetCurrent(0).Animation);
		Assert.Contains("engine_stop", Sounds);
		Assert.Contains(Sounds, s => s.StartsWith("brake_short_"));

		// After the stop: mask at 0.75 and UI shown by 1.1 s, first star and flash by 3.85 s,
		// flashes off with one coin_magic per star by 4.9 s, and SelectCar loaded by 6 s.
		Host.Run(1.1f);
		Assert.Equal(0.75f, end.mask.GetComponent<SpriteRenderer>().color.a, 3);
		Assert.Equal(Vector3.one, end.dinosaurUI.transform.localScale);
		Assert.Equal("animation4", end._SA.state.GetCurrent(0).Animation);
		Assert.Equal("animation3", end._SA.state.GetQueue(0)[0].Animation);
		Assert.True(end.lightPencil.activeSelf && end.lightPoint.activeSelf);
		Host.Run(2.75f);
		Assert.Equal(Vector3.one, end.star[0].transform.localScale);
		Assert.True(end.flash[0].activeSelf);
		Host.Run(1.05f);
		Assert.All(end.flash, f => Assert.False(f.activeSelf));
		Assert.Equal(3, Sounds.FindAll(s => s == "coin_magic").Count);
		Assert.Empty(Loads);
		Host.Run(1.1f);
		Assert.Equal(new[] { "SelectCar" }, Loads);
		Assert.Equal(x, car.transform.position.x);
	}

	[Fact]
	public void Destination_brakes_the_shears_car_and_ignores_what_is_not_the_player()
	{
		Rider();
		ShearsCar car = ShearsRig(0f);
		Destination end = End(1);
		Host.Step();
		GameObject stone = Make("Stone");
		stone.AddComponent<BoxCollider2D>();

		// The stone has no Player tag, so it is ignored: the trigger stays active and the car
		// keeps control.
		end.systemTrigger.SendMessage("OnTriggerEnter2D", stone.collider2D);
		Assert.True(end.systemTrigger.activeSelf);
		Assert.Equal(BaseCar.ControlState.PlayerControl, car._ControlState);

		end.systemTrigger.SendMessage("OnTriggerEnter2D", car.collider2D);
		end.stopTrigger.SendMessage("OnTriggerEnter2D", car.collider2D);
		// For the shears car the stop trigger sets Brake and starts the psLeft particles.
		Assert.Equal(BaseCar.CarState.Brake, car._CarState);
		Assert.True(car.psLeft.isPlaying);
		Assert.Contains(Sounds, s => s.StartsWith("cartoon_brake_"));
	}
}
