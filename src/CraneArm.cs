/*
 * Clicking the board while holding a Box sends it to a random discard point. When a layer 31
 * collider reaches countTrigger, BigArmUp attaches the box to the board and raises the arm to -50°
 * over 3 s. It then destroys the box as the arm lowers, and reopens the board for clicks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CraneArm : MonoBehaviour {

	//起重机大臂
	public GameObject bigArm;
	//起重机道具面板，抓取点
	public GameObject board;
	//投放点（箱子转起来）
	public Transform[] discardPoint;
	//统计箱子碰撞体
	public GameObject countTrigger;
	private ClampCar _clampCar;
	//克隆道具生成点
	public Transform clonePoint;

	private ClampObject _clampObj;

	void Start () {

		_clampCar = GameObject.FindGameObjectWithTag("Player").GetComponent<ClampCar>();

		//起重机控制面板
		UIEventListener.Get (board).onClick += (GameObject go) => {
			if (_clampCar._ControlState != ClampCar.ControlState.PlayerControl) {
				return;
			}
			if (_clampCar._targetClampObj == null) {
				return;
			}
			if (_clampCar._targetClampObj._clampObjectLable == ClampObjectLable.Box) {
				App.MgrTool.TweenShake (board, 0);
				// The integer Random.Range excludes its upper bound, so every discard point can be
				// chosen.
				_clampCar.SetTargetParentPosition (discardPoint[Random.Range(0, discardPoint.Length)], 50, 6);
				App.MgrAudio.Play ("click_touch_cartoon", false, 1f, 1f);
			}
		};

		//抓起箱子到达计数点
		Collider2DEvent.Get (countTrigger).Event_TriggerEnter2D += (GameObject go, Collider2D other) => {
			if (other.gameObject.layer == 31) {
				StartCoroutine(BigArmUp(other.gameObject));
			}
		};
	}

	//大臂举起
	IEnumerator BigArmUp (GameObject box) {

		yield return new WaitForSeconds (0.5f);
		App.MgrAudio.Play ("machines-gears_up", false, 1f, 0.9f);
		// The board stops taking clicks for the whole 6 s lift and lower, and is reopened at the
		// end.
		board.collider2D.enabled = false;
		// Parenting the box to the board makes it ride the arm's rotation.
		box.transform.SetParent (board.transform);
		MyTween.RotationPlay (bigArm, 3, Quaternion.Euler (0, 0, -50f), UITweener.Method.EaseIn);
		yield return new WaitForSeconds (3f);
		MyTween.RotationPlay (bigArm, 3, Quaternion.Euler (0, 0, -1f), UITweener.Method.EaseIn);
		// The box is removed as the arm starts back down, 3.5 s after it reached the trigger.
		Destroy (box);
		yield return new WaitForSeconds (3f);
		board.collider2D.enabled = true;
	}
}
