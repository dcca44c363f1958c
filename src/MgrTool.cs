using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Small helpers shared by the scenes: delayed calls and the press feedback tweens.
/// </summary>
public class MgrTool : MonoBehaviour
{
	/// <summary>
	/// Runs the action after the delay.
	/// </summary>
	public void YieldMethod(float seconds, Action action)
	{
		StartCoroutine(YieldAction(seconds, action));
	}

	private IEnumerator YieldAction(float seconds, Action action)
	{
		yield return new WaitForSeconds(seconds);
		action();
	}

	/// <summary>
	/// Shakes a pressed object: a short wobble about its rotation, ending where it started.
	/// </summary>
	public void TweenShake(GameObject go, float delay = 0f)
	{
		StartCoroutine(Shake(go, delay));
	}

	private IEnumerator Shake(GameObject go, float delay)
	{
		yield return new WaitForSeconds(delay);
		Vector3 angles = go.transform.localEulerAngles;
		float[] wobble = { 8f, -8f, 4f, 0f };
		foreach (float z in wobble)
		{
			if (!go)
				yield break;
			MyTween.RotationPlay(go, 0.06f, Quaternion.Euler(angles.x, angles.y, angles.z + z), UITweener.Method.EaseInOut);
			yield return new WaitForSeconds(0.06f);
		}
	}

	/// <summary>
	/// Scales the object up to scale times its size and back over the duration.
	/// </summary>
	public void TweenPress(GameObject go, float duration, float scale)
	{
		StartCoroutine(Press(go, duration, scale));
	}

	private IEnumerator Press(GameObject go, float duration, float scale)
	{
		Vector3 size = go.transform.localScale;
		MyTween.ScalePlay(go, duration * 0.5f, size * scale, UITweener.Method.EaseOut);
		yield return new WaitForSeconds(duration * 0.5f);
		if (go)
			MyTween.ScalePlay(go, duration * 0.5f, size, UITweener.Method.EaseIn);
	}
}
