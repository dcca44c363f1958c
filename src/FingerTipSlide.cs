using UnityEngine;
using System.Collections;

/// <summary>
/// Finger hint that slides over and over to show the drag that turns the roulette.
/// </summary>
public class FingerTipSlide : MonoBehaviour
{
	public IEnumerator SlideTipShow()
	{
		gameObject.SetActive(true);
		MyTween.AlphaPlay(gameObject, 0.3f, 1f, UITweener.Method.Linear);
		yield return new WaitForSeconds(0.3f);
		// One slide is two units to the right; the loop starts it again from where it began.
		MyTween.PositionPlay(gameObject, 1f, transform.localPosition + new Vector3(2f, 0f, 0f), UITweener.Method.EaseInOut, UITweener.Style.Loop, 0f);
	}
}
