/*
 * Scissors that fade in and become clickable 0.5 s later. They can fade out early, or shake and
 * destroy themselves after being used.
 */
using UnityEngine;
using System.Collections;

public class Scissors : MonoBehaviour {
	public GameObject scissorUp,scissorDown;
	Animator ScissorsAnim;

	// Use this for initialization
	void Start () {
		ScissorsAnim = GetComponent<Animator> ();
	}
	
	public void ScissorsShow()
	{
		TweenAlpha.Begin(scissorUp,0.3f,1f);
		TweenAlpha.Begin(scissorDown,0.3f,1f);

		Invoke("ScissorsAnimPlay",0.5f);
	}

	public void ScissorsDisapear()
	{
		TweenAlpha.Begin(scissorUp,0.3f,0f);
		TweenAlpha.Begin(scissorDown,0.3f,0f);
		ScissorsAnim.SetBool("isPlay",false);
		// Cancels a pending enable so hidden scissors don't turn their collider back on.
		CancelInvoke("ScissorsAnimPlay");

		this.gameObject.collider2D.enabled=false;
	}

	public IEnumerator DestoryScissors()
	{
		ScissorsAnim.SetBool("isPlay",false);
		CancelInvoke("ScissorsAnimPlay");
		this.gameObject.collider2D.enabled=false;

		yield return new WaitForSeconds(0.1f);

		App.MgrTool.TweenShake(this.gameObject,0);

		yield return new WaitForSeconds(0.8f);
		TweenAlpha.Begin(scissorUp,0.3f,0f);
		TweenAlpha.Begin(scissorDown,0.3f,0f);
		// The 0.5 s destroy delay leaves time for the 0.3 s fade.
		Destroy (this.gameObject,0.5f);
	}

	void ScissorsAnimPlay()
	{
		this.gameObject.collider2D.enabled=true;
		ScissorsAnim.SetBool("isPlay",true);
	}
}
