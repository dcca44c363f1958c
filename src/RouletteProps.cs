/*
 * Runs a turntable scene where a car that comes to rest in one of three stop triggers is attached
 * to a room on the wheel, the camera flies over, and the player turns the wheel until the exit
 * button sends the car back. Update drives a state machine held in _rouletterState. A finger drag
 * sets a direction of +1 or -1 that is eased into a per-frame spin. A switch tap or a near-trigger
 * hit takes a target from roomAngle and turns the wheel onto it. roomAngle is null until a stop
 * trigger fills it, and flagSwitchNum and flagRoomNum link the switch bars, the triggers and the
 * car.
 */
using UnityEngine;
using System.Collections;

public class RouletteProps : MonoBehaviour
{
	/// <summary>
	/// Values 0 to 2 mark the selected switch. 10 is above 3, so the stop triggers treat it as no
	/// selection, and CanOrCannotWork skips no index.
	/// </summary>
	private int flagSwitchNum = 10;						//标记开关位置，初始值为10便于控制
	private RouletterState _rouletterState;				//当前转盘状态
	private float[] roomAngle;							//每节车厢朝上时的Z轴角度
	private float targetAngle;							//转盘转动时的目标角度
	
	public Transform roulette;							//转盘
	private Vector2 rouletteScreenPos; 					//转盘的屏幕坐标
	public GameObject[] mySwitchs;						//挂载车厢的开关，共三个
	private GameObject[] switchBar;						//开关上的横杆，共三个
	public Transform[] room;							//用来装车厢的三个空物体
	public GameObject[] nearTrigger;					//靠近检测器
	public GameObject[] stopTrigger;					//停止检测器
	public GameObject[] roomTrigger;					//车厢单元检测器
	private bool canFinger;								//手指是否可以控制转盘
	private Vector2 startFingerPos; 					//手指的起始位置
	private Vector2 endFingerPos; 						//手指的当前位置
	private float setRotCount;							//设置角度转动值
	/// <summary>
	/// Eased degrees the wheel turns per frame. The near triggers only act once its magnitude is at
	/// most 0.1, meaning the wheel has almost stopped.
	/// </summary>
	private float getRotCount; 							//实际每帧角度转动值
	private float rotSmooth;							//手指转动时的平滑系数
	private float rotRatio;								//转盘自身旋转时的当前插值比率
	/// <summary>
	/// Turn time in seconds, set to 2 or 4 times the angle still to go. rotRatio grows by
	/// deltaTime/rotTime each frame.
	/// </summary>
	private float rotTime;								//控制转盘自身旋转的速度	1度/0.5秒				
	private float rouletteAngleZ;						//转盘的当前Z轴值
	/// <summary>
	/// Coasting step in degrees per frame, set to plus or minus 0.4 by BufferPlan and then decayed
	/// toward zero.
	/// </summary>
	private float rotCount;								//缓冲每帧旋转的度数
	private GameObject m_Car;							//车厢
	private GameObject m_Camera;						//相机
	private FollowTarget _cameraFollow;					//相机跟随组件
	public GameObject exitButton;						//退出按钮
	public GameObject resetTrigger;						//车厢放置处
	private int flagRoomNum;							//标记当前车厢编号
	public FingerTipSlide fingerTipSlide;				//手指提示
	
	void Start ()
	{
		m_Camera = Camera.main.gameObject;				//获得相机
		_cameraFollow = m_Camera.GetComponent<FollowTarget>();//获得相机的跟随脚本
		
		switchBar = new GameObject[mySwitchs.Length];
		for(int i=0; i<mySwitchs.Length; i++){
			// Each switch's bar must be its first child, and switchBar is index-aligned with
			// mySwitchs.
			switchBar[i] = mySwitchs[i].transform.GetChild(0).gameObject;//获取开关横杆
		}
		
		// flagSwitchNum is still 10 here, so all three switch colliders and finger control start
		// disabled.
		CanOrCannotWork(false);
		StopTriggerEvent();
		SwitchEvent();
		NearTriggerEvent();
		
		UIEventListener.Get(exitButton).onClick +=(GameObject go)=>{
			CancelInvoke("ExitButtonTween");			//停止按钮闪动
			// Turning the collider off stops repeated taps while the return coroutine runs.
			exitButton.collider2D.enabled = false;		//关闭exit的碰撞体
			App.MgrTool.TweenShake(exitButton, 0f);		//晃动exit按钮，防误触
			App.MgrAudio.Play("press_train",false,1,1);	//播放按键音效press_train
			StartCoroutine(RouletterToCar());			//把转盘上放的车送回
			
			for(int i=0; i<stopTrigger.Length; i++)
			{
				// The stop triggers are enabled again here and once more at the end of
				// RouletterToCar, and the switches stay off until another car is placed.
				stopTrigger[i].collider2D.enabled = true;	//每次切出转盘抑制事件时，重置stopTrigger的事件接受
				roomTrigger[i].collider2D.enabled = true;
				mySwitchs[i].collider2D.enabled = false;
			}
		};
		
		Collider2DEvent.Get(resetTrigger).Event_TriggerEnter2D +=(GameObject go, Collider2D other)=>{
			if(other.tag == "Player"){
				roulette.localRotation = Quaternion.Euler(0,0,0);	//初始化转盘
				
				stopTrigger[0].transform.localPosition = 
					new Vector2(2.2f, -5.0f);	//初始化stopTrigger
				stopTrigger[1].transform.localPosition = 
					new Vector2(-4.2f, -5.0f);
				stopTrigger[2].transform.localPosition = 
					new Vector2(-4.2f, -5.0f);
				
				// Only a real selection (0 to 2) has a lowered bar to raise. The bar goes back to
				// 145, the angle unselected bars use, and the flag returns to "none".
				if(flagSwitchNum < 3) 
				{
					TweenRotation.Begin(switchBar[flagSwitchNum], 0.2f, Quaternion.Euler(0,0,145));
					flagSwitchNum = 10;	//同车厢放置于转盘上时一样处理
				}
			}
		};
	}
	
	private void ExitButtonPosition()
	{
		// Converts the top-right screen corner at depth 32 into world space, then moves 3.5 units
		// left and down from it.
		Vector3 m_ScreenTopRight = Camera.main.ScreenToWorldPoint(
			new Vector3(Screen.width, Screen.height, 32));
		exitButton.transform.position = m_ScreenTopRight + new Vector3(-3.5f, -3.5f, 0);
	}
	
	private void ExitButtonShow()
	{
		MyTween.AlphaPlay(exitButton, 0.4f, 1.0f, UITweener.Method.EaseInOut);
		MyTween.ScalePlay(exitButton, 0.4f, Vector2.one, UITweener.Method.EaseInOut);
		exitButton.collider2D.enabled = true;
		// Plays a press tween every 1.2 seconds until ExitButtonHide cancels it.
		InvokeRepeating("ExitButtonTween", 1.2f, 1.2f);
	}
	
	private void ExitButtonHide()
	{
		exitButton.collider2D.enabled = false;
		MyTween.ScalePlay(exitButton, 0.4f, Vector2.one * 0.4f, UITweener.Method.EaseInOut);
		MyTween.AlphaPlay(exitButton, 0.4f, 0.0f, UITweener.Method.EaseInOut);
		CancelInvoke("ExitButtonTween");
	}
	
	private void ExitButtonTween()
	{
		App.MgrTool.TweenPress(exitButton, 0.2f, 1.2f);
	}

	private void CanOrCannotWork(bool iswork)
	{
		canFinger = iswork;
		for(int i=0; i<mySwitchs.Length; i++)
		{
			// The selected switch keeps its collider off, so its own room cannot be chosen again.
			if(i != flagSwitchNum)
				mySwitchs[i].collider2D.enabled = iswork;
		}
	}
	
	private void FixRoomRotation()
	{
		foreach(Transform tgRoom in room)
		{
			// Each frame moves every room 30% toward zero world rotation, so the cars stay upright
			// while their parent wheel turns.
			tgRoom.rotation = Quaternion.Slerp(tgRoom.rotation, Quaternion.Euler(0,0,0), 0.3f);
		}
	}
	
	//设置stopTrigger的事件接受与字典
	private void StopTriggerEvent()
	{
		// The three handlers differ only in their index and angle table. The entry for their own
		// index is 0, so that room's switch needs no turn from the reset wheel. The 3.2 s bar
		// delay covers the 3 s transfer before the switches reopen.
		Collider2DEvent.Get(stopTrigger[0]).Event_TriggerStay2D +=(GameObject go, Collider2D other)=>{
			if(other.tag == "Player")
			{
				flagRoomNum = 0;
				// If no switch was chosen, the switch matching this room is selected.
				if(flagSwitchNum > 3) flagSwitchNum = 0;//当未经开关让转盘转动，直接放置车厢到转盘上时初始化选择开关
				
				roomAngle = new float[3]{0, 256, 177};//0开关为正解
				StartCoroutine(SwitchBarChange(mySwitchs[flagSwitchNum], 3.2f));
				
				// A car to the right of the trigger slides 0.3 units further along +x, otherwise
				// 0.3 units along -x.
				if(other.gameObject.transform.position.x > stopTrigger[0].transform.position.x)
					StartCoroutine(CarToRouletter(other.gameObject, 0.3f));
				else
					StartCoroutine(CarToRouletter(other.gameObject, -0.3f));
			}
		};
		
		Collider2DEvent.Get(stopTrigger[1]).Event_TriggerStay2D +=(GameObject go, Collider2D other)=>{
			if(other.tag == "Player")
			{
				flagRoomNum = 1;
				if(flagSwitchNum > 3) flagSwitchNum = 1;
				
				roomAngle = new float[3]{104, 0, 281};//1开关为正解
				StartCoroutine(SwitchBarChange(mySwitchs[flagSwitchNum], 3.2f));
				
				if(other.gameObject.transform.position.x > stopTrigger[1].transform.position.x)
					StartCoroutine(CarToRouletter(other.gameObject, 0.3f));
				else
					StartCoroutine(CarToRouletter(other.gameObject, -0.3f));
			}
		};
		
		Collider2DEvent.Get(stopTrigger[2]).Event_TriggerStay2D +=(GameObject go, Collider2D other)=>{
			if(other.tag == "Player")
			{
				flagRoomNum = 2;
				if(flagSwitchNum > 3) flagSwitchNum = 2;
				
				roomAngle = new float[3]{183, 79, 0};//2开关为正解
				StartCoroutine(SwitchBarChange(mySwitchs[flagSwitchNum], 3.2f));
				
				if(other.gameObject.transform.position.x > stopTrigger[2].transform.position.x)
					StartCoroutine(CarToRouletter(other.gameObject, 0.3f));
				else
					StartCoroutine(CarToRouletter(other.gameObject, -0.3f));
			}
		};
	}
	
	//把车运送到转盘上
	private IEnumerator CarToRouletter(GameObject car, float offset)
	{	
		for(int i=0; i<stopTrigger.Length; i++)
		{
			// Every room trigger except the one for this car's room is also disabled.
			stopTrigger[i].collider2D.enabled = false;	//关闭stopTrigger的碰撞体，使得不能二次置入车厢
			if(i != flagRoomNum)
				roomTrigger[i].collider2D.enabled = false;
		}
		
		m_Car = car;
		m_Car.GetComponent<HammerCar>().CarLoseControl();	//车开始解体
		m_Car.rigidbody2D.isKinematic = true;
		// Once kinematic and parented, the car turns with the wheel through its room.
		m_Car.transform.SetParent(room[flagRoomNum]);		//把车绑定到所属车厢
		
		// RouletterToCar restores these layers to 15 and 23, not back to a shared value.
		m_Car.transform.Find("Body").gameObject.layer = 16;	//把车自身在顺序上放最前
		m_Car.transform.Find("Wheel").gameObject.layer = 16;
		GameObject.Find("Hammer").layer = 16;

		SpriteRenderer[] sr = m_Car.GetComponentsInChildren<SpriteRenderer>(); //把车各部件层级提前
		foreach(SpriteRenderer item in sr)
		{
			// Lowering by 20 must stay paired with the +20 in RouletterToCar, or the sorting
			// drifts each round trip.
			item.sortingOrder -= 20;
		}
		DinosaurAnimation._instance._SA.renderer.sortingOrder -= 20;//同上
		
		yield return new WaitForSeconds(0.2f);
		// Follow is turned off first so it does not fight the camera tween.
		_cameraFollow.isFollow = false;
		MyTween.PositionPlay(m_Camera, 3.0f, new Vector3(-71.24f, 0.23f, -32), UITweener.Method.EaseInOut);//相机飞向转盘位置
		TweenPosition.Begin(m_Car, 3.0f, m_Car.transform.localPosition + new Vector3(offset, 0, 0));//车运送到转盘
		yield return new WaitForSeconds(3f);
		if(fingerTipSlide) StartCoroutine(fingerTipSlide.SlideTipShow());	//手指提示
		// Computed only after the 3 s camera flight, because the wheel's screen position depends
		// on where the camera ends up. Finger angles are measured around this point.
		rouletteScreenPos = Camera.main.WorldToScreenPoint(roulette.transform.position);
		ExitButtonPosition();
		ExitButtonShow();
	}
	
	//把转盘上的车运送回
	private IEnumerator RouletterToCar() 
	{
		CanOrCannotWork(false);
		yield return new WaitForSeconds(0.8f);
		
		ExitButtonHide();
		// The camera returns to the follow target before follow is turned on again, so there is no
		// jump.
		MyTween.PositionPlay(m_Camera, 3.0f, _cameraFollow.targetPosition, UITweener.Method.EaseInOut);//相机飞向主角
		yield return new WaitForSeconds(3f);
		_cameraFollow.isFollow = true;
		
		m_Car.GetComponent<BaseCar>()._ControlState = BaseCar.ControlState.PlayerControl;//把车的控制权归还给玩家
		m_Car.rigidbody2D.isKinematic = false;
		m_Car.transform.SetParent(null);					//撤销挂载
		
		m_Car.transform.Find("Body").gameObject.layer = 15;	//还原层级
		m_Car.transform.Find("Wheel").gameObject.layer = 15;
		GameObject.Find("Hammer").layer = 23;
		
		SpriteRenderer[] sr = m_Car.GetComponentsInChildren<SpriteRenderer>();
		foreach(SpriteRenderer item in sr)
		{
			item.sortingOrder += 20;
		}
		DinosaurAnimation._instance._SA.renderer.sortingOrder += 20;
		
		// Moves this room's stop trigger to the side opposite the room's current position relative
		// to the wheel centre.
		if(room[flagRoomNum].position.x > roulette.position.x){
			stopTrigger[flagRoomNum].transform.localPosition = new Vector2(-4.2f, -5.0f);
		}else{
			stopTrigger[flagRoomNum].transform.localPosition = new Vector2(2.2f, -5.0f);
		}
		
		for(int i=0; i<stopTrigger.Length; i++)
		{
			stopTrigger[i].collider2D.enabled = true;	//重新打开stopTrigger的碰撞体，使得可以再次置入车厢
			roomTrigger[i].collider2D.enabled = true;
		}
	}
	
	//设置开关的事件接受与字典
	private void SwitchEvent()
	{
		// Each tap lowers that switch's bar, aims the wheel at its roomAngle entry and plans a
		// switch rotation. roomAngle must already be set.
		UIEventListener.Get(mySwitchs[0]).onClick +=(GameObject go)=>{
			StartCoroutine(SwitchBarChange(mySwitchs[0], 0.2f));	//横杆改变状态
			targetAngle = roomAngle[0];								//获得当前开关对应车厢的方向角度
			SwitchBufferPlan();										//转盘转动计划
		};
		
		UIEventListener.Get(mySwitchs[1]).onClick +=(GameObject go)=>{
			StartCoroutine(SwitchBarChange(mySwitchs[1], 0.2f));
			targetAngle = roomAngle[1];
			SwitchBufferPlan();
		};
		
		UIEventListener.Get(mySwitchs[2]).onClick +=(GameObject go)=>{
			StartCoroutine(SwitchBarChange(mySwitchs[2], 0.2f));
			targetAngle = roomAngle[2];
			SwitchBufferPlan();
		};
	}
	
	private void NearTriggerEvent()
	{
		Collider2DEvent.Get(nearTrigger[0]).Event_TriggerStay2D +=(GameObject go, Collider2D other)=>{
			// Acts on every stay frame only while the wheel coasts after a drag (LoseRot) and has
			// nearly stopped. It then snaps the matching room into place at the slower system
			// speed. SystemBufferPlan leaves LoseRot, so it fires once.
			if(other.name == "Elevator" && _rouletterState == RouletterState.LoseRot && Mathf.Abs(getRotCount) <= 0.1f)
			{
				targetAngle = roomAngle[0];
				StartCoroutine(SwitchBarChange(mySwitchs[0], 0.2f));
				SystemBufferPlan();
			}
		};
		
		Collider2DEvent.Get(nearTrigger[1]).Event_TriggerStay2D +=(GameObject go, Collider2D other)=>{
			if(other.name == "Elevator" && _rouletterState == RouletterState.LoseRot && Mathf.Abs(getRotCount) <= 0.1f)
			{
				targetAngle = roomAngle[1];
				StartCoroutine(SwitchBarChange(mySwitchs[1], 0.2f));
				SystemBufferPlan();
			}
		};
		
		Collider2DEvent.Get(nearTrigger[2]).Event_TriggerStay2D +=(GameObject go, Collider2D other)=>{
			if(other.name == "Elevator" && _rouletterState == RouletterState.LoseRot && Mathf.Abs(getRotCount) <= 0.1f)
			{
				targetAngle = roomAngle[2];
				StartCoroutine(SwitchBarChange(mySwitchs[2], 0.2f));
				SystemBufferPlan();
			}
		};
	}
	
	//切换状态栏为tgSwitch的状态
	private IEnumerator SwitchBarChange(GameObject tgSwitch, float delay = 0.2f)
	{
		canFinger = false;
		App.MgrAudio.MultPlay("slider_3",1,1);
		
		for(int i=0; i<mySwitchs.Length; i++) {
			mySwitchs[i].collider2D.enabled = false;
			nearTrigger[i].collider2D.enabled = false;
			if(mySwitchs[i] == tgSwitch) 
			{
				// The selected bar goes to 35 and the others to 145. The loop also records the
				// selected index.
				TweenRotation.Begin(switchBar[i], 0.2f, Quaternion.Euler(0,0,35));
				flagSwitchNum = i;
			}
			else{
				TweenRotation.Begin(switchBar[i], 0.2f, Quaternion.Euler(0,0,145));
			}
		}
		
		// All switches, near triggers and the finger stay blocked for the delay. Then every switch
		// except the selected one reopens.
		yield return new WaitForSeconds(delay);
		
		for(int i=0; i<mySwitchs.Length; i++) 
		{
			if(mySwitchs[i] != tgSwitch) {
				mySwitchs[i].collider2D.enabled = true;
				nearTrigger[i].collider2D.enabled = true;
			}
		}
		canFinger = true;
	}
	
	private void Update ()
	{
		FixRoomRotation();	//不断消除room里面车厢的转动
		// Rooms are levelled before the wheel moves, once per frame.
		RouletterStateManage();
	}
	
	//转盘状态字典
	private void RouletterStateManage()
	{
		switch (_rouletterState)
		{
		case RouletterState.SwitchRot:
			SwitchBufferRotate();
			break;
		case RouletterState.FingerRot:
			FingerBufferRotate();
			break;
		case RouletterState.OtherBufferRot:
			EachOtherBufferRotate();
			break;
		case RouletterState.SystemRot:
			SystemBufferRotate();
			break;
		case RouletterState.LoseRot:
			// In LoseRot, setRotCount is 0, so the finger easing now decays the spin, and the
			// wheel coasts to a stop.
			FingerBufferRotate();
			break;
		default:
			break;
		}
	}
	
	//有手指时，执行的方法	
	private void OnDrag(DragGesture gesture)	
	{
		if(!canFinger) return;
		switch(gesture.Phase)
		{
		case ContinuousGesturePhase.Started:
			// A drag cancels any switch or system rotation by taking over the state. Its slow 0.02
			// smoothing gives the wheel inertia.
			_rouletterState = RouletterState.FingerRot;
			ExitButtonHide();
			rotSmooth = 0.02f;
			for(int i=0; i<mySwitchs.Length; i++){	//手指控制转盘时，写入一次横杆的角度，且关闭开关碰撞体
				mySwitchs[i].collider2D.enabled = false;
				nearTrigger[i].collider2D.enabled = false;
				TweenRotation.Begin(switchBar[i], 0.2f, Quaternion.Euler(0,0,145));
			}
			break;
		case ContinuousGesturePhase.Updated:
			if(Mathf.Abs(gesture.DeltaMove.x) > 0 || Mathf.Abs(gesture.DeltaMove.y) > 0)//当检测到手指在移动时
			{
				RouletteFingerRot();											//手指旋转转盘
			}
			else
			{
				// A held, still finger sets the target spin to zero, so the wheel eases down.
				setRotCount = 0;
			}
			break;
		case ContinuousGesturePhase.Ended:
			setRotCount = 0;
			_rouletterState = RouletterState.LoseRot;
			for(int i=0; i<mySwitchs.Length; i++){	//当手指离开时，打开开关碰撞体
				mySwitchs[i].collider2D.enabled = true;
				nearTrigger[i].collider2D.enabled = true;
			}
			break;
		}
	}
	
	private void RouletteFingerRot()
	{
		if(FingerGestures.Touches.Count <= 0) return;
		// The previous sample becomes the start, so each call compares two consecutive finger
		// positions.
		startFingerPos = endFingerPos;
		endFingerPos = FingerGestures.GetFinger(0).Position;		//使用FingerGestures封装的GetFinger方法获得手指坐标
		Vector2 vector2SF = endFingerPos - rouletteScreenPos;
		Vector2 vector2Last = startFingerPos - rouletteScreenPos;
		float angel = VectorAngle(vector2SF, endFingerPos)
			- VectorAngle(vector2Last, startFingerPos);				//获得当前转动的角度
		// Folds the angle change across the 0/360 seam. For example, going 10 to 20 gives 10 and
		// -1, and going 350 to 10 gives -340, which is also -1, so both read as the same
		// direction.
		if(angel >= 0){
			if(angel <= 180) setRotCount = -1;
			else setRotCount = 1;
		}else if (angel >= -180){
			setRotCount = 1;
		}else{
			setRotCount = -1;
		}
	}
	
	private float VectorAngle(Vector2 from, Vector2 fingerpos)
	{
		// Vector2.Angle is unsigned (0 to 180), so a finger left of the centre is mapped to 360
		// minus it. Pointing left, for example, gives 270, which makes a full clockwise angle from
		// up.
		float angle = Vector2.Angle(from,Vector2.up);
		return fingerpos.x - rouletteScreenPos.x > 0 ? angle : (360-angle);
	}
	
	private void FingerBufferRotate()
	{
		// Each frame closes rotSmooth of the gap to 2 degrees times the direction. With 0.02,
		// starting from 0 the first frame turns 0.04 degrees.
		getRotCount = Mathf.Lerp(getRotCount, setRotCount * 2, rotSmooth);
		roulette.Rotate(0, 0, getRotCount);
	}
	
	private void SwitchBufferPlan()
	{
		ExitButtonHide();
		// A tap during a switch rotation does not jump at once. It coasts in the shorter direction
		// for 0.2 s before the new target takes over.
		if(_rouletterState == RouletterState.SwitchRot){		//当处于SwitchBufferPlan时
			BufferPlan();										//另外起动EachOtherBufferPlan
			_rouletterState = RouletterState.OtherBufferRot;
		}
		rotSmooth = 0.08f;										//把平滑系数还原
		// After 0.2 s the state becomes SwitchRot, and the leftover finger spin is cleared.
		App.MgrTool.YieldMethod(0.2f, delegate()				//0.2秒后重置手指旋转值
		{
			_rouletterState = RouletterState.SwitchRot;
			getRotCount = 0;
			setRotCount = 0;
		});
		
		float rotAngle = Quaternion.Angle(
			roulette.transform.localRotation, Quaternion.Euler(0,0, targetAngle));	//得到当前角度与目标角度的角度差
		// The time is taken from the angle at the moment of the tap. A 90-degree gap, for example,
		// gives 180.
		rotTime = 2 * rotAngle;																//得到目标角度所需时间
		rotRatio = 0;
	}
	
	private void SwitchBufferRotate()
	{
		float rotAngle = Quaternion.Angle(
			roulette.transform.localRotation, Quaternion.Euler(0,0,targetAngle));		//得到当前角度与目标角度的角度差
		if(rotAngle > 0.1f)
		{
			rotRatio += Time.deltaTime/rotTime;		//rotRatio最终值为1
			// The slerp starts from the current rotation each frame while the ratio grows, so the
			// wheel moves fast at first and slows near the target.
			roulette.transform.localRotation = Quaternion.Slerp(roulette.transform.localRotation,
			                                                    Quaternion.Euler(0,0,targetAngle), rotRatio); //插值使得i转到目标角度
		}
		else
		{
			rotRatio = 0;
			// Below 0.1 degrees the wheel is snapped exactly, the state goes idle and exit is
			// offered again.
			roulette.transform.localRotation = Quaternion.Euler(0,0,targetAngle);//最后设置一次，使其完全转到目标角度
			_rouletterState = RouletterState.None;
			ExitButtonShow();
		}
	}
	
	private void BufferPlan()
	{
		rouletteAngleZ = roulette.localEulerAngles.z;//rouletteAngleZ的取值范围0--360
		// The target angle is compared with the half-circle from the current angle, so the wheel
		// turns the shorter way. For example, current 300 gives 120; a target of 200 lies in (120,
		// 300] and gives -0.4.
		float targetAngle2 = (rouletteAngleZ + 180) % 360;	//得到当前角度的另外180角度值，为了寻找走另外180度为最近路径时寻找角度范围
		
		if(rouletteAngleZ >= 180){
			if(this.targetAngle <= rouletteAngleZ && this.targetAngle > targetAngle2)
			{
				rotCount = -0.4f;		//转盘每0.4秒转动的最终值设为负值
			}
			else
			{
				rotCount = 0.4f;
			}
		}else{
			// For example, a current angle of 100 gives 280. A target of 200 lies in (100, 280],
			// so the step is +0.4.
			if(this.targetAngle > rouletteAngleZ && this.targetAngle <= targetAngle2)
			{
				rotCount = 0.4f;	//转盘每0.4秒转动的最终值设为正值
			}
			else
			{
				rotCount = -0.4f;
			}
		}
	}
	
	private void EachOtherBufferRotate()	//不同开关之间的过度插值
	{
		// Each frame keeps 94% of the step, for example 0.4, then 0.376, then about 0.353.
		rotCount = Mathf.Lerp(rotCount, 0, 0.06f);
		roulette.Rotate(0, 0, rotCount);
	}
	
	private void SystemBufferPlan()
	{
		_rouletterState = RouletterState.SystemRot;
		getRotCount = 0;
		setRotCount = 0;
		float rotAngle = Quaternion.Angle(
			roulette.transform.localRotation, Quaternion.Euler(0,0,targetAngle));	//得到当前角度与目标角度的角度差
		// A 90-degree gap gives a rotTime of 360 here, against 180 for a switch tap.
		rotTime = 4 * rotAngle;		//由于需求不同， 系统旋转的定型速度为手指旋转的2倍
		rotRatio = 0;
	}
	
	private void SystemBufferRotate()
	{
		float rotAngle = Quaternion.Angle(
			roulette.transform.localRotation, Quaternion.Euler(0,0,targetAngle));//得到角度差
		if(rotAngle > 0.1f)
		{
			rotRatio += Time.deltaTime/rotTime;
			// Unlike the switch path, this uses Lerp. It still snaps and goes idle below 0.1
			// degrees.
			roulette.transform.localRotation = Quaternion.Lerp(roulette.transform.localRotation,
			                                                   Quaternion.Euler(0,0,targetAngle), rotRatio);
		}
		else
		{
			rotRatio = 0;
			roulette.transform.localRotation = Quaternion.Euler(0,0,targetAngle);
			_rouletterState = RouletterState.None;
			ExitButtonShow();
		}
	}
}
