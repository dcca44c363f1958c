/*
 * Holds the car's shared state (control mode, speed state, direction and travel limit), plays
 * engine and brake sounds, and reacts to border and landing triggers. Each state property writes
 * its field only when the new value differs. Other scripts, such as Destination, set these
 * properties and call the audio methods. The brake and stop methods read audioEngine, which in
 * this class only EngineAudioPlay sets, so EngineAudioPlay has to run first. BorderEvent
 * subscribes trigger handlers that set the travel limit, reset speed and direction, push the body
 * and play dinosaur reactions.
 */
using UnityEngine;

public class BaseCar : MonoBehaviour {
	
	private ControlState m_ControlState = ControlState.PlayerControl;   //小车的控制状态（当前）
	private CarState     m_CarState     = CarState.Inertia;             //小车的速度状态（当前）
	private CarDirection m_CarDirection = CarDirection.None;            //小车的方向状态（当前）
	
	public ControlState _ControlState
	{
		get
		{
			return m_ControlState;
		}
		
		set
		{
			if (value != m_ControlState)
			{
				m_ControlState = value;
			}
		}
	}
	
	public CarState _CarState
	{
		get
		{
			return m_CarState;
		}
		
		set
		{
			if(value != m_CarState)
			{
				m_CarState = value;
			}
		}
	}
	
	public CarDirection _CarDirection
	{
		get
		{
			return m_CarDirection;
		}
		
		set
		{
			if(value != m_CarDirection)
			{
				m_CarDirection = value;
			}
		}
	}
	
	public enum ControlState
	{
		PlayerControl,      //玩家控制
		SystemControl,      //系统控制
		LoseControl,        //失控
	}
	
	public enum CarState
	{
		Inertia,            //惯性
		Moving,             //运动
		Brake               //刹车
	}
	
	public enum CarDirection
	{
		None,
		Right,
		Left
	}
	
	public Transform cOMofCar;                  // 小车重心
	public GameObject body;               // 小车引用
	public GameObject[] wheels;					// 小车的 WheelJoint 收集
	public float drivePower;                    // 小车引擎力量
	[HideInInspector]
	public bool isDestination = false;          //是否到达终点
	public ParticleSystem psLeft;
	public ParticleSystem psRight;
	public GameObject bumpTrigger;
	private TravelLimit m_TravelLimit = TravelLimit.None;
	public TravelLimit _TravelLimit      //车辆行进限制
	{
		get { return m_TravelLimit; }
		set
		{
			if(value != m_TravelLimit)
			{
				m_TravelLimit = value;
			}
		}
	}
	protected AudioSource audioEngine;
	/// <summary>
	/// Counts terrain contacts on bumpTrigger. It is never reset, so for BorerCar only the first
	/// contact ever is silent.
	/// </summary>
	private int num;
	protected void EngineAudioPlay()
	{
		App.MgrAudio.Play ("engine_start",false,1f,1f);
		// The looping source is kept so the brake methods can set its volume and EngineAudioStop
		// can stop it.
		audioEngine = App.MgrAudio.Play ("engine_loop",true,1f,1f);
		audioEngine.volume = 0.5f;
	}	
	public void BrakeAudioPlayOne()
	{
		string[] audios = {"brake_short_1","brake_short_2","brake_short_3"};
		App.MgrAudio.RandomPlay(audios,false);
		audioEngine.volume = 0.5f;
	}
	public void BrakeAudioPlayTwo()
	{
		string[] audios = {"cartoon_brake_1","cartoon_brake_2","cartoon_brake_3"};
		App.MgrAudio.RandomPlay(audios,false);
		audioEngine.volume = 0.5f;
	}
	public void EngineAudioStop()
	{
		audioEngine.Stop();
		App.MgrAudio.Play ("engine_stop",false,1f,1f);
	}
	public enum TravelLimit
	{
		None,            //无
		NoBackward,      //不能后退
		NoForward        //不能前进
	}
	
	/// <summary>
	/// Each call adds another set of handlers with +=, so calling it twice makes every trigger run
	/// twice.
	/// </summary>
	protected void BorderEvent()
	{
		Collider2DEvent.Get(this.gameObject).
			Event_TriggerEnter2D += (GameObject go, Collider2D other) =>
		{
			if(other.name == "LeftBorder")
			{
				// At the left border, backward travel is blocked. HammerCar gets 200 units of
				// force along negative x on chains[3] and 500 on the body. Every other car gets
				// 2500 on the body.
				_TravelLimit = TravelLimit.NoBackward;
				_CarState = CarState.Inertia;
				_CarDirection = CarDirection.None;
				DinosaurAnimation._instance.DinosaurIdle();
				if(this.name == "HammerCar")
				{
					GetComponent<HammerCar>().chains[3].rigidbody2D.AddForce(-Vector2.right * 200);
					body.rigidbody2D.AddForce(-Vector2.right * 500);
				}
				else
				{
					body.rigidbody2D.AddForce(-Vector2.right * 2500);
				}
				if(GetComponent<BulldozerCar>())
				{
					GetComponent<BulldozerCar>().WheelAnimStop();
				}
				App.MgrAudio.Play("player_hit",false,1f,1f);
				DinosaurAnimation._instance.DinosaurNervous();
			}
			if(other.name == "RightBorder")
			{
				// At the right border, forward travel is blocked. HammerCar returns here, after
				// the state reset and idle animation, so it gets no push, no hit sound and no
				// nervous reaction.
				_TravelLimit = TravelLimit.NoForward;
				_CarState = CarState.Inertia;
				_CarDirection = CarDirection.None;
				DinosaurAnimation._instance.DinosaurIdle();
				if(this.name == "HammerCar")
				{
					return;
				}
				body.rigidbody2D.AddForce(Vector2.right * 2500);
				App.MgrAudio.Play("player_hit",false,1f,1f);
				DinosaurAnimation._instance.DinosaurNervous();	
			}
			if(other.name == "NervousTrigger")
			{
				DinosaurAnimation._instance.DinosaurNervous();
			}
		};
		
		Collider2DEvent.Get(this.gameObject).
		Event_TriggerExit2D += (GameObject go, Collider2D other) =>
		{
			// Leaving either border clears the limit, whichever limit is currently set.
			if(other.name == "LeftBorder" || other.name == "RightBorder")
			{
				_TravelLimit = TravelLimit.None;
			}
		};
		Collider2DEvent.Get(bumpTrigger).
			Event_TriggerEnter2D += (GameObject go, Collider2D other) =>
		{
			// BorerCar plays the landing sound only once num exceeds 1, so its first contact is
			// silent. Other cars play it on every contact.
			if(other.tag == "Terrain" || other.tag == "StoneTerrain")
			{
				num++;
				if(gameObject.name == "BorerCar")
				{
					if(num > 1)
					{
						App.MgrAudio.Play("car_falldown_hit",false,1f,1f);
					}
				}
				else
				{
				App.MgrAudio.Play("car_falldown_hit",false,1f,1f);
				}
			}
		};
	}
}
