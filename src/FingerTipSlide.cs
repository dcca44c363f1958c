using UnityEngine;
using System.Collections;

/// <summary>
/// Finger hint that slides a few times to show the drag that turns the roulette, then fades out.
/// </summary>
public class FingerTipSlide : MonoBehaviour
{
	private Vector3 m_From;
	private bool m_Placed;

	/// <summary>
	/// Each show starts from where the finger was placed in the scene, not where the last slide
	/// left it.
	/// </summary>
	public IEnumerator SlideTipShow()
	{
		if (!m_Placed)
		{
			m_From = transform.localPosition;
			m_Placed = true;
		}
		transform.localPosition = m_From;
		gameObject.SetActive(true);
		MyTween.AlphaPlay(gameObject, 0.3f, 1f, UITweener.Method.Linear);
		// One slide is two units to the right; the loop starts it again from where it began.
		MyTween.PositionPlay(gameObject, 1f, m_From + new Vector3(2f, 0f, 0f), UITweener.Method.EaseInOut, UITweener.Style.Loop, 0.3f);
		yield return new WaitForSeconds(3.3f);
		MyTween.AlphaPlay(gameObject, 0.3f, 0f, UITweener.Method.Linear);
		yield return new WaitForSeconds(0.3f);
		gameObject.SetActive(false);
	}
}
