/*
 * This is the same grab, crush and produce flow as pulverizer one, but it reacts to OreStone3 and
 * passes carDis to SetTargetParentPosition. The machine starts only after the third layer 31 entry
 * into its trigger. TransportCarMove drives the whole transport car to tpToPos, then tilts the
 * chain and stretches the bar while hiding the baffle. After that it starts MachineWorking and
 * finally returns the chain and bar. MachineWorking starts GemsShow after the fan slowdown begins,
 * then sends the mine car away.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClampPulverizerThree : MonoBehaviour {

	//运输箱（同时也是机器）
	public GameObject transportCar;
	//连接链条
	public GameObject transport;
	//挡板
	public GameObject tpBaffle;
	public GameObject tpCarBar;
	//滴到箱子里的箭头
	public Transform discardPoint;
	//销毁陨石碎片碰撞体
	public GameObject destoryTrigger;
	private int count = 0;
	private ClampCar _clampCar;
	//风扇
	public TweenRotation fanTween;
	//滚石
	public Animator stoneAnim;
	//矿渣混合器
	public Animator detritusMixingAnim;
	//矿渣搅拌机
	public Animator detritusFlowAnim;
	//矿渣
	public Animator detritusAnim;
	//小矿车
	public MineCar _mineCar;
	//碎石
	public GameObject[] gemStones;
	public TwoFingerTip _TFT;
	//挡板落下后，车的控制状态判定
	public int carDis = 6;
	//到的位置
	public Vector2 tpToPos = new Vector2 (-4.69f, -1.15f);

	void Start () {

		_clampCar = GameObject.FindGameObjectWithTag("Player").GetComponent<ClampCar>();

		//抓手点击事件
		UIEventListener.Get (transportCar).onClick += (GameObject go) => {
			if (_clampCar._ControlState != ClampCar.ControlState.PlayerControl) {
				return;
			}
			if (_clampCar._targetClampObj == null) {
				return;
			}
			if (_clampCar._targetClampObj._clampObjectLable == ClampObjectLable.OreStone3) {

				App.MgrTool.TweenShake (transportCar, 0);
				_clampCar.SetTargetParentPosition (discardPoint, 43, carDis);
				App.MgrAudio.Play ("click_touch_cartoon", false, 1f, 1f);
			}
			if (_TFT) {
				_TFT.Finger2Destroy();
			}
		};

		//陨石碎石机碰撞检测
		Collider2DEvent.Get (transportCar).Event_TriggerEnter2D += (GameObject go, Collider2D other) => {
			if (other.gameObject.layer == 31) {
				// Every layer 31 entry is counted and count is never reset. The first and second
				// entries return here, and the third disables the collider and starts the
				// sequence.
				count++;
				if (count < 3) {
					return;
				}
				transportCar.collider2D.enabled = false;
				StartCoroutine (TransportCarMove ());
			}
		};

		//销毁陨石碎片
		Collider2DEvent.Get (destoryTrigger).Event_TriggerEnter2D += (GameObject go, Collider2D other) => {
			if (other.gameObject.layer == 31) {
				Destroy (other.gameObject);
			}
		};
	}

	//运输箱出运动画
	IEnumerator TransportCarMove () {

		yield return new WaitForSeconds (1f);
		MyTween.PositionPlay (transportCar, 2, tpToPos, UITweener.Method.EaseInOut);
		App.MgrAudio.Play ("conveyor_loop", true, 1f, 1f);
		yield return new WaitForSeconds (2f);
		App.MgrAudio.Stop ("conveyor_loop");
		// At 3 s after the trigger, the chain turns to -45°, the bar turns to -130° and stretches
		// to a Y scale of 7, and the baffle is hidden.
		TweenRotation.Begin (transport, 1.5f, Quaternion.Euler (0, 0, -45));
		TweenRotation.Begin (tpCarBar, 1.5f, Quaternion.Euler (0, 0, -130));
		TweenScale.Begin (tpCarBar, 1.5f, new Vector2 (1f, 7f));
		tpBaffle.SetActive (false);
		// MachineWorking waits a further 0.8 s before the fan starts.
		StartCoroutine (MachineWorking ());
		yield return new WaitForSeconds (1.5f);
		App.MgrAudio.Play ("drag-rocks_4", false, 1f, 1f);
		yield return new WaitForSeconds (2.5f);
		// At 7 s (1 + 2 + 1.5 + 2.5), the chain and bar tween back over 1.5 s and the bar shrinks
		// to a Y scale of 2.
		TweenRotation.Begin (transport, 1.5f, Quaternion.Euler (0, 0, -0.1f));
		TweenRotation.Begin (tpCarBar, 1.5f, Quaternion.Euler (0, 0, -116));
		TweenScale.Begin (tpCarBar, 1.5f, new Vector2 (1f, 2f));
	}

	//机器开始工作动画
	IEnumerator MachineWorking () {

		yield return new WaitForSeconds (0.8f);
		fanTween.enabled = true;
		App.MgrAudio.Play ("rocks_blender_1", false, 1f, 1f);
		yield return new WaitForSeconds (1f);
		App.MgrAudio.Play ("rocks_blender_2", false, 1f, 1f);
		stoneAnim.enabled = true;
		yield return new WaitForSeconds (0.5f);
		detritusMixingAnim.enabled = true;
		yield return new WaitForSeconds (1f);
		detritusFlowAnim.enabled = true;
		detritusAnim.enabled = true;
		yield return new WaitForSeconds (1.5f);
		stoneAnim.Play ("OrangeStone_3Animation");
		yield return new WaitForSeconds (1f);
		StartCoroutine (FanTweenEnd ());

		detritusMixingAnim.Play ("DetritusMixing_3Animation");
		// The gems begin appearing 5.8 s into MachineWorking (0.8 + 1 + 0.5 + 1 + 1.5 + 1), in the
		// same frame the fan begins slowing.
		StartCoroutine (GemsShow ());
		detritusFlowAnim.Play ("DetritusFlow_3Animation");
		_mineCar.MineCarLeave ();
	}

	//减慢风扇
	IEnumerator FanTweenEnd () {

		float t = 0.4f;	
		while (t < 2) {

			// Steps of 0.2 are used instead of pulverizer one's 0.3, so the fan takes more 0.1 s
			// waits to reach a duration of 2 and winds down more gradually.
			t += 0.2f;
			fanTween.duration = t;
			yield return new WaitForSeconds (0.1f);
		}
		fanTween.enabled = false;
	}

	//产出碎石
	IEnumerator GemsShow () {

		string[] str = new string[]{ "whip-swoosh_1", "whip-swoosh_2", "whip-swoosh_3" };
		for (int i = 0; i < gemStones.Length; i++) {

			gemStones [i].SetActive (true);
			TweenScale.Begin (gemStones [i], 0.5f, Vector2.one);
			App.MgrAudio.MultPlay (str [Random.Range (0, 3)], 1f, 1f);
			yield return new WaitForSeconds (0.5f);
			gemStones [i].GetComponent<GemItem> ().GemCanClick ();
		}
	}
}
