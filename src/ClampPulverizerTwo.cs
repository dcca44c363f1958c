/*
 * Clicking GearPar while holding OreStone2 drops the stone at discardPoint. A collider named
 * "OreStone" entering GearPar's trigger records the stone, turns the trigger off and runs the
 * conveyor and pressboard coroutines side by side. PressboardDown crushes the recorded stone
 * through StonesBroken, counts it and reopens the trigger for later stones, then spawns crushed
 * pieces. Those pieces go into the mine car, which leaves once three stones have been processed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClampPulverizerTwo : MonoBehaviour {

	//碎石机
	public GameObject pressboard;
	//碎石机挤压点
	public Transform pressboardPoint;
	//碎石存放点
	public Transform gemsParent;
	//碎石机传送带
	public GameObject GearPar;
	//传送带
	public GameObject transport;
	//投放区
	public Transform discardPoint;
	
	//鼠标所对物体
	private ClampCar _clampCar;
	//传送带动画
	public TweenRotation gearTween;
	//传送带的齿轮
	public Transform[] gears;
	//抓取的陨石
	private GameObject oreStone;
	//陨石破碎特效
	public ParticleSystem oreStoneParticle;
	
	//碎石出生点
	public Transform[] stoneSpawn;
	//碎石预制件
	public GameObject[] crushedStones;
	//迷你车
	public MineCar _mineCar;
	//放入的陨石块数,如果只放两个，只出两份
	private int stoneNum = 0;

    public TwoFingerTip _TFT;
	//放在量石机的陨石层级
	public int stoneOrde = 35;
	
	void Start () {

		_clampCar = GameObject.FindGameObjectWithTag("Player").GetComponent<ClampCar>();

		//抓手点击事件
		UIEventListener.Get (GearPar).onClick += (GameObject go) => {
			if (_clampCar._ControlState != ClampCar.ControlState.PlayerControl) {
				return;
			}
			if (_clampCar._targetClampObj == null) {
				return;
			}
			if (_clampCar._targetClampObj._clampObjectLable == ClampObjectLable.OreStone2) {

				//底座抖动
				App.MgrTool.TweenShake (GearPar, 0);
				//陨石放入落点
				_clampCar.SetTargetParentPosition (discardPoint, 36, 6);
				//音效
				App.MgrAudio.Play ("click_touch_cartoon", false, 1f, 1f);
			}
            if (_TFT)
            {
                _TFT.Finger2Destroy();
            }
		};

		//陨石碎石机碰撞检测
		Collider2DEvent.Get (GearPar).Event_TriggerEnter2D += (GameObject go, Collider2D other) => {
			// This matches on the object's name, not on layer 31 as the other machines do.
			if (other.name == "OreStone") {
				GearPar.collider2D.enabled = false;
				// oreStone must stay set until StonesBroken runs 2.85 s later (2 + 0.6 + 0.1 +
				// 0.15); it is cleared at 3.75 s.
				oreStone = other.gameObject;
				StartCoroutine (GearStartRotation ());
				StartCoroutine (PressboardDown ());
			}
		};
	}

	//传送带启动
	IEnumerator GearStartRotation () {

		yield return new WaitForSeconds (0.5f);
		App.MgrAudio.Play ("conveyor_loop", true, 1f, 1f);
		TweenPosition.Begin (transport, 1.6f, new Vector2(7.25f, 0.1f));
		gearTween.enabled = true;
		int count = 0;
		// There are 50 steps with a 0.02 s wait each, so the belt gears animate for at least about
		// 1 s.
		while (count < 50) {

			count++;
			// Gears 0–3 run right along the top at y 0.8 and jump back to x 0 once past 5.5. For
			// example, x 5.49 becomes 5.58, then resets to 0. The rest run left along the bottom
			// and jump to x 5.5 once below 0.
			for (int i = 0; i < 4; i++) {

				if (gears [i].localPosition.x > 5.5f) {

					gears [i].localPosition = new Vector2 (0, 0.8f);
				} else {

					gears [i].localPosition += new Vector3 (0.09f, 0, 0);
				}
			}

			for (int i = 4; i < gears.Length; i++) {

				if (gears [i].localPosition.x < 0) {

					gears [i].localPosition = new Vector2 (5.5f, -0.8f);
				} else {

					gears [i].localPosition -= new Vector3 (0.09f, 0, 0);
				}
			}

			yield return new WaitForSeconds (0.02f);
		}
		gearTween.enabled = false;
		App.MgrAudio.Stop ("conveyor_loop");
	}

	//挤压碎石机子下降
	IEnumerator PressboardDown () {

		yield return new WaitForSeconds (2f);
		TweenPosition.Begin (pressboard, 0.6f, new Vector2 (0, 3.5f));
		yield return new WaitForSeconds (0.6f);
		MyTween.PositionPlay (pressboard, 0.3f, new Vector2(0, -1.37f), UITweener.Method.EaseIn);
		yield return new WaitForSeconds (0.1f);
		App.MgrAudio.Play("touch_rocks", false, 1f, 1f);
		yield return new WaitForSeconds (0.15f);
		StonesBroken ();
		yield return new WaitForSeconds (0.15f);
		App.MgrAudio.MultPlay ("slider_2", 1f, 1f);
		TweenPosition.Begin (pressboard, 0.7f, new Vector2 (0, 2.3f));
		yield return new WaitForSeconds (0.75f);
		// The count goes up once per crushed stone. After the third stone stoneNum is 3, so the
		// collider stays off.
		stoneNum ++;
		oreStone = null;
		if (stoneNum < 3) {
			GearPar.collider2D.enabled = true;
		}
		// The belt tweened to x 7.25 is snapped back to x 3, ready for the next stone.
		transport.transform.localPosition = new Vector2 (3, 0);
		yield return new WaitForSeconds (1.7f);
		StartCoroutine (CrushedStonesShow ());
	}

	//陨石破碎
	void StonesBroken () {

		oreStoneParticle.Play ();
		// This needs oreStone to be set and to carry a ClampOreStone; the fragments are handed
		// pressboardPoint and gemsParent.
		StartCoroutine (oreStone.GetComponent<ClampOreStone>().StoneBroken (pressboardPoint, gemsParent));
	}

	//碎石生成
	IEnumerator CrushedStonesShow () {

		for (int i = 0; i < stoneSpawn.Length; i++) {

			// Each spawn point gets a random prefab and a random whole-degree Z rotation from 0 to
			// 359.
			GameObject stone = (GameObject)Instantiate (crushedStones [Random.Range (0, crushedStones.Length)],
				                   stoneSpawn [i].position, Quaternion.Euler (0, 0, Random.Range (0, 360)));
			stone.transform.parent = _mineCar.transform;
			stone.GetComponent<SpriteRenderer> ().sortingOrder = stoneOrde;
			yield return new WaitForSeconds (0.2f);
			// The impact sound plays after the pieces at indices 0, 4, 8 and so on, not after
			// every piece.
			if (i % 4 == 0) {
				App.MgrAudio.MultPlay ("rocky_impact_3", 1f, 1f);
			}
		}

		// stoneNum is read after all pieces have spawned, so the car leaves only at the end of the
		// third batch.
		if (stoneNum >= 3) {

			_mineCar.MineCarLeave ();
		}
	}
}
