/*
 * A two-position switch that tilts two bridge boards. Clicking it toggles between Left and Right.
 * A player entering backTrigger forces Right unless the switch is already there.
 */
using UnityEngine;
using System.Collections;

public class TwinBridge : MonoBehaviour {
	public GameObject backTrigger;
	public TweenRotation tweenRone, tweenRtwo;
	public GameObject boardone, boardtwo;

	public GameObject mSwitch;
	public GameObject switchBar;
	public enum SwitchBarPos
	{
		Left,
		Right
	}
	/// <summary>
	/// Starts at Left, the first enum value, so the first click goes Right.
	/// </summary>
	private SwitchBarPos _switchBarPos;

	
	void Start () {
		UIEventListener.Get (mSwitch).onClick += (GameObject go) => {

			App.MgrAudio.Play ("touch_blinking", false, 1f, 1);
			if(_switchBarPos == SwitchBarPos.Left)
			{
				BarToRight();
			}
			else
			{
				BarToLeft();	
			}
			App.MgrTool.TweenPress(mSwitch, 0.2f, 1.2f);
			// The collider stays off for 1 s, the length of the board rotation, so a click can't
			// interrupt it.
			mSwitch.collider2D.enabled=false;
			App.MgrTool.YieldMethod(1f, delegate() {
				mSwitch.collider2D.enabled=true;
			});
		};

		Collider2DEvent.Get (backTrigger).Event_TriggerEnter2D += (GameObject go,Collider2D other) => {
						if (other.tag == "Player") {
								if (_switchBarPos == SwitchBarPos.Right) {
										return;
								}
								BarToRight ();

						}
				}; 
		
	}

	private void BarToRight()
	{
		App.MgrAudio.MultPlay("slider_3");
		
		_switchBarPos = SwitchBarPos.Right;
		MyTween.RotationPlay(switchBar, 0.3f, Quaternion.Euler(0f, 0f, 45f), UITweener.Method.EaseInOut);

		
		tweenRone.PlayForward ();
		tweenRtwo.PlayForward ();

		// Right tilts the boards to 62° and 60°, and Left returns both to 90°.
		TweenRotation.Begin (boardone, 1f, Quaternion.Euler (0f, 0f, 62f));
		TweenRotation.Begin (boardtwo, 1f, Quaternion.Euler (0f, 0f, 60f));
		
		StartCoroutine(RotAudio());
	}
	
	private void BarToLeft()
	{
		App.MgrAudio.MultPlay("slider_3");
		_switchBarPos = SwitchBarPos.Left;
		MyTween.RotationPlay(switchBar, 0.3f, Quaternion.Euler(0f, 0f, 145f), UITweener.Method.EaseInOut);

		
		tweenRone.PlayReverse ();
		tweenRtwo.PlayReverse ();

		TweenRotation.Begin (boardone, 1f, Quaternion.Euler (0f, 0f, 90f));
		TweenRotation.Begin (boardtwo, 1f, Quaternion.Euler (0f, 0f, 90f));
		
		StartCoroutine(RotAudio());
	}
	
	IEnumerator RotAudio()
	{
		App.MgrAudio.Play("small_gear_loop");
		// The gear loop lasts as long as the 1 s board tween, then a clank plays.
		yield return new WaitForSeconds(1);
		App.MgrAudio.Stop("small_gear_loop");
		App.MgrAudio.Play("iron_wheel_rotate_2");
	}
}
