using UnityEngine;
using System.Collections;

/// <summary>
/// Finger hint that taps on the object to press; it fades out and is destroyed once the player
/// has pressed.
/// </summary>
public class FingerTipClick : MonoBehaviour
{
	/// <summary>
	/// Waits, shows the finger and keeps it tapping.
	/// </summary>
	public IEnumerator FingerTipShow(float delay)
	{
		yield return new WaitForSeconds(delay);
		// Already pressed and destroyed while waiting.
		if (!this)
			yield break;
		gameObject.SetActive(true);
		MyTween.AlphaPlay(gameObject, 0.3f, 1f, UITweener.Method.Linear);
		MyTween.ScalePlay(gameObject, 0.4f, transform.localScale * 0.8f, UITweener.Method.EaseInOut, UITweener.Style.PingPong, 0.3f);
	}

	/// <summary>
	/// Fades the finger out and destroys it.
	/// </summary>
	public void FingerTipDisapperar()
	{
		MyTween.AlphaPlay(gameObject, 0.3f, 0f, UITweener.Method.Linear);
		Destroy(gameObject, 0.3f);
	}
}
