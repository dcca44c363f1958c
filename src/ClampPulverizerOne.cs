/*
 * Clicking the machine while the player car holds an OreStone1 sends that object to discardPoint.
 * When a layer 31 collider then enters the machine's trigger, the trigger is switched off and
 * TransportCarMove runs. That coroutine starts MachineWorking partway through. MachineWorking in
 * turn starts GemsShow and FanTweenEnd, then sends the mine car away. Layer 31 fragments that
 * reach destoryTrigger are destroyed. Nothing in this file turns the machine's collider back on,
 * so the crushing sequence plays once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClampPulverizerOne : MonoBehaviour {

	//滚石机
	public GameObject machine;
	//运输箱
	public GameObject transport;
	public TweenRotation gearTween;
	//投放点
	public Transform discardPoint;
	//销毁陨石碎片碰撞体
	public GameObject destoryTrigger;
	private int count = 0;
	private ClampCar _clampCar;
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
	public GameObject[] gems;
    public TwoFingerTip _TFT;
	
	void Start () {

        _clampCar = GameObject.FindGameObjectWithTag("Player").GetComponent<ClampCar>();
		
		//抓手点击事件
		UIEventListener.Get (machine).onClick += (GameObject go) => {
            // A click does nothing unless the car is under player control and is holding a target.
            if (_clampCar._ControlState != ClampCar.ControlState.PlayerControl) 
            {
                return;
            }
            if (_clampCar._targetClampObj == null) 
            {
                return;
            }
			if (_clampCar._targetClampObj._clampObjectLable == ClampObjectLable.OreStone1) {

				App.MgrTool.TweenShake (machine, 0);
				_clampCar.SetTargetParentPosition (discardPoint, 43, 3);
				App.MgrAudio.Play ("click_touch_cartoon", false, 1f, 1f);
			}
            // The two-finger hint is removed on any click that gets this far, even when the held
            // object is not OreStone1.
            if (_TFT)
            {
                _TFT.Finger2Destroy();
            }
		};

		//陨石碎石机碰撞检测
		Collider2DEvent.Get (machine).Event_TriggerEnter2D += (GameObject go, Collider2D other) => {
			if (other.gameObject.layer == 31) {
				// The collider is disabled before the coroutine starts, so a second layer 31
				// contact cannot start another TransportCarMove.
				machine.collider2D.enabled = false;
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
		gearTween.enabled = true;
		MyTween.PositionPlay (transport, 3, new Vector2 (1.5f, -1.17f), UITweener.Method.EaseInOut);
		App.MgrAudio.Play ("conveyor_loop", true, 1f, 1f);
		yield return new WaitForSeconds (0.7f);
		// The machine starts working 1.7 s after the trigger (1 s + 0.7 s), while the transport
		// box is still moving.
		StartCoroutine (MachineWorking ());
		yield return new WaitForSeconds (1.3f);
		// At 3 s the gear tween's duration is raised to 4, so the gear turns more slowly for its
		// last 0.5 s before it stops and the box is hidden.
		gearTween.duration = 4;
		yield return new WaitForSeconds (0.5f);
		App.MgrAudio.Stop ("conveyor_loop");
		gearTween.enabled = false;
		transport.SetActive (false);
	}

	//机器开始工作动画
	IEnumerator MachineWorking () {
		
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
		StartCoroutine (GemsShow ());
		yield return new WaitForSeconds (1f);
		StartCoroutine (FanTweenEnd ());
		detritusMixingAnim.Play ("DetritusMixing_3Animation");
		detritusFlowAnim.Play ("DetritusFlow_3Animation");
		_mineCar.MineCarLeave ();
	}

	//减慢风扇
	IEnumerator FanTweenEnd () {

		// Each pass raises the rotation duration by 0.3 from 0.4, giving 0.7, 1.0, 1.3, 1.6, 1.9,
		// 2.2, so the fan slows over six 0.1 s steps before it is disabled.
		float t = 0.4f;	
		while (t < 2) {

			t += 0.3f;
			fanTween.duration = t;
			yield return new WaitForSeconds (0.1f);
		}
		fanTween.enabled = false;
	}

	//产出碎石
	IEnumerator GemsShow () {

		string[] str = new string[]{ "whip-swoosh_1", "whip-swoosh_2", "whip-swoosh_3" };
		for (int i = 0; i < gems.Length; i++) {

			gems [i].SetActive (true);
			TweenScale.Begin (gems [i], 0.5f, Vector2.one);
			// The integer Random.Range excludes its upper bound, so it picks index 0, 1 or 2.
			App.MgrAudio.MultPlay (str [Random.Range (0, 3)], 1f, 1f);
			yield return new WaitForSeconds (0.5f);
			// Each gem becomes clickable only after its 0.5 s scale-in has finished.
			gems [i].GetComponent<GemItem> ().GemCanClick ();
		}
	}
}
