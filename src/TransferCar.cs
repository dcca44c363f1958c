/*
 * Scripts a rail-truck ride through a chain of triggers. systemTrigger takes over the player car
 * and stores it in _hammerCar. loseTrigger parents the car to the middle board and starts the
 * truck. FixedUpdate pushes the boards up toward speed 14. finishTrigger, hit by the last board,
 * stops the truck and returns control after 0.2 s, and resetTrigger re-arms every trigger and puts
 * the boards back. Each trigger turns itself off when it fires, and the later handlers use
 * _hammerCar, so systemTrigger has to fire first.
 */
using UnityEngine;
using System.Collections;

public class TransferCar : MonoBehaviour
{
	public GameObject systemTrigger;						//接受第一个触发器
	public GameObject loseTrigger;							//接受第二个触发器
	public GameObject finishTrigger;						//接受第三个触发器
	public GameObject resetTrigger;							//接受复位触发器
	public GameObject getoffTrigger;						//接受离开触发器
	public GameObject leftborder;							//桥左边界
	public GameObject groundCollider;						//桥那一刻才出现的地面碰撞体
	public GameObject[] boards;								//运输车的三节车厢
	public GameObject[] wheels;								//运输车的四个车轮
	public Transform[] boardCom;							//改变这三节车厢重心
	private HammerCar _hammerCar;							//代表玩家
	private bool isMove;									//运输车是否开始运动
	private float moveSpeed;								//运输车的当前控制速度
	private Vector3[] boardPos;								//用于记录车厢的初始位置
	
	void Start ()
	{
		boardPos = new Vector3[boards.Length];				//初始化
		for(int i=0; i<boards.Length; i++)					//改变车厢重心时保留重心对应的形状坐标，用于下一次初始化
		{
			// boardCom is index-aligned with boards. Start positions are kept so resetTrigger can
			// restore them.
			boards[i].rigidbody2D.centerOfMass = boardCom[i].localPosition;
			boardPos[i] = boards[i].transform.localPosition;
		}
		
		Collider2DEvent.Get(systemTrigger).Event_TriggerEnter2D +=(GameObject go, Collider2D other)=>{
			if(other.tag == "Player") {
				systemTrigger.collider2D.enabled = false;	//关闭第一个触发器，防止重复检测
				_hammerCar = other.GetComponent<HammerCar>();			//获得玩家
				_hammerCar._ControlState = BaseCar.ControlState.SystemControl;
				StartCoroutine(_hammerCar.ChainsTakeIn(70));			//把玩家的移动车轮的链条放进去
			}
		};
		
		Collider2DEvent.Get(loseTrigger).Event_TriggerEnter2D +=(GameObject go, Collider2D other)=>{
			if(other.tag == "Player") {
				loseTrigger.collider2D.enabled = false;	//关闭第二个触发器，防止重复检测
				groundCollider.SetActive(false);//去除地面碰撞体
				_hammerCar.CarLoseControl();							//停止玩家的所有控制事件
				// Parenting while kinematic makes the car ride exactly with the middle board.
				_hammerCar.transform.parent = boards[1].transform;		//把玩家绑定到正中间的车厢吧面
				_hammerCar.rigidbody2D.isKinematic = true;				//去除玩家物理系统影响，使其与车厢上下震动一致
				_hammerCar.rotLimit = false;							//设置玩家与车厢解除角度位置限制
				DinosaurAnimation._instance.DinosaurSystemIdle();		//玩家的恐龙设置为系统暴走前的样子
				TransferCarMove();										//启动运输车运动
				StartCoroutine(CameraChange());
			}
		};
		
		Collider2DEvent.Get(finishTrigger).Event_TriggerEnter2D +=(GameObject go, Collider2D other)=>{
			if(other.gameObject == boards[2]) {
				finishTrigger.collider2D.enabled = false;	//关闭第三个触发器，防止重复检测
				resetTrigger.collider2D.enabled = true;		//打开复位触发器
				leftborder.collider2D.enabled = true;		//添加桥左边界
				groundCollider.SetActive(true);				//打开地面碰撞体
				
				for(int i=0; i<wheels.Length; i++)
				{
					// Freezing wheel rotation halts the truck's rolling. TransferCarMove unfreezes
					// the wheels.
					wheels[i].rigidbody2D.fixedAngle = true;//车轮不再旋转（不受物理影响旋转），保留移动轨迹
				}
				
				// moveSpeed is not cleared here, only by resetTrigger.
				isMove = false;													//使运输车车停止运动，用于下节关卡继续
				App.MgrAudio.Stop("rail_truck_loop");
				App.MgrAudio.Play("digger_brakes", false, 1, 1);
				App.MgrTool.YieldMethod(0.2f, delegate(){						//运输车停止之前某一时刻，恢复玩家的所有控制
					StartCoroutine(_hammerCar.ChainsTakeOut());					//运输车的链条抬起
					_hammerCar._ControlState = BaseCar.ControlState.PlayerControl;
					DinosaurAnimation._instance.DinosaurIdle();						//玩家的恐龙恢复正常形态
					_hammerCar.transform.parent = null;
					_hammerCar.rigidbody2D.isKinematic = false;
					_hammerCar.rotLimit = true;
				});
			}
		};
		
		Collider2DEvent.Get(getoffTrigger).Event_TriggerEnter2D +=(GameObject go, Collider2D other)=>{
			if(other.tag == "Player") {
				getoffTrigger.collider2D.enabled = false;
				leftborder.collider2D.enabled = false;
				groundCollider.SetActive(false);
				wheels[2].GetComponent<SpriteRenderer>().sortingOrder = 40;	//使车轮在最后一个台子下面，避免树的遮挡
				wheels[3].GetComponent<SpriteRenderer>().sortingOrder = 40;
			}
		};
		
		Collider2DEvent.Get(resetTrigger).Event_TriggerEnter2D +=(GameObject go, Collider2D other)=>{
			if(other.tag == "Player")
			{
				resetTrigger.collider2D.enabled = false;	//爆炸后用于重置运输车
				finishTrigger.collider2D.enabled = true;
				systemTrigger.collider2D.enabled = true;
				loseTrigger.collider2D.enabled = true;
				getoffTrigger.collider2D.enabled = true;
				groundCollider.SetActive(true);
				
				wheels[2].GetComponent<SpriteRenderer>().sortingOrder = 80;	//重启3，4号车轮层级
				wheels[3].GetComponent<SpriteRenderer>().sortingOrder = 80;
				
				// Only position and rotation are restored. Board velocities are left as they are.
				for(int i=0; i<boardPos.Length; i++)
				{
					boards[i].transform.localPosition = boardPos[i];
					boards[i].transform.localRotation = Quaternion.Euler(0,0,0);
				}
				
				moveSpeed = 0;
			}
		};
	}
	
	private void FixedUpdate()
	{
		for(int i=0; i<boards.Length; i++)
		{
			// Applied on every physics step, moving or not, in each board's own down direction.
			boards[i].rigidbody2D.AddRelativeForce(-Vector2.up * 3000);	//为三节车厢的重力添加一个系统定力，以在速度较快时避免过分震动
		}
		
		if(isMove)
		{
			// Adds 0.1 per physics step, so the speed reaches about 14 after roughly 140 steps.
			if(moveSpeed < 14) moveSpeed += 0.1f;						//控制运输车速度，直到14
			
			// Force is only added while the middle board is at or below the target speed, which
			// keeps the truck near moveSpeed. The board forces differ: 1000, 4000 and 7000.
			if(boards[1].rigidbody2D.velocity.x <= moveSpeed)//用于抵消摩擦影响
			{
				boards[0].rigidbody2D.AddRelativeForce(Vector2.right * 1000);
				boards[1].rigidbody2D.AddRelativeForce(Vector2.right * 4000);
				boards[2].rigidbody2D.AddRelativeForce(Vector2.right * 7000);
			}
		}
	}
	
	private void TransferCarMove()
	{
		isMove = true;												//控制其在FixedUpdate里移动
		App.MgrAudio.Play("rail_truck_loop", true, 1, 1);
		for(int i=0; i<wheels.Length; i++)
		{
			wheels[i].rigidbody2D.fixedAngle = false;				//使运输车的轮子都重启转动
		}
	}
	
	private IEnumerator CameraChange()
	{
		FollowTarget ft = Camera.main.GetComponent<FollowTarget>();
		// Holds the deeper camera offset for 7.6 s in total, changing the dinosaur's state partway
		// through.
		ft.deviation.z = -18;
		yield return new WaitForSeconds(4.1f);
		DinosaurAnimation._instance.DinosaurVeryNervous();
		yield return new WaitForSeconds(3.5f);
		ft.deviation.z = -10;
	}
	
	private IEnumerator CameraChange2()
	{
		FollowTarget ft = Camera.main.GetComponent<FollowTarget>();
		float n = -10;
		// Moves 0.1 every 0.02 s, which is about 80 steps (roughly 1.6 s) each way. It then sets
		// the exact end value.
		while(n > -18)
		{
			n -= 0.1f;
			ft.deviation.z = n;
			yield return new WaitForSeconds(0.02f);
		}
		n = -18;
		ft.deviation.z = n;
		yield return new WaitForSeconds(2.5f);
		DinosaurAnimation._instance.DinosaurVeryNervous();
		yield return new WaitForSeconds(3.5f);
		while(n < -10)
		{
			n += 0.1f;
			ft.deviation.z = n;
			yield return new WaitForSeconds(0.02f);
		}
		n = -10;
		ft.deviation.z = n;
	}
}
