/*
 * Plays a looping six-stage machine animation built from child objects. Each stage is a coroutine
 * that rotates arm objects with TweenRotation.Begin, waits with WaitForSeconds, and then starts
 * the next stage; the sixth stage starts the first again, so the cycle runs until the object is
 * deactivated or destroyed. The two Animators run only while their stage enables them. Start saves
 * each chain link's local y before the cycle begins, and the fourth stage uses those saved values
 * to return the links.
 */
using UnityEngine;
using System.Collections;

public class CarTween : MonoBehaviour 
{
	#region opening

	public GameObject arm_1_1;
	public GameObject arm_1_2;
	public Animator drillPipeAnim;

	public GameObject arm_2_1;
	public GameObject arm_2_2;
	public GameObject arm_2_3;

	public GameObject arm_3_1;
	public GameObject arm_3_2;
	public Animator drillBitAnim;
	
	#endregion

	#region mining

	public GameObject[] chains;
	public GameObject screwsPoint;
	public TweenRotation screwsTween;
	public Animator lightAnim;
	/// <summary>
	/// Local y of each chain link, filled once by GetChainsY and indexed in step with chains.
	/// </summary>
	float[] chainsInitialY;

	#endregion

	#region transport

	public GameObject arm_5_1;
	public GameObject arm_5_2;

	public GameObject arm_6_1;
	public GameObject arm_6_2;
	public GameObject forcepsUp;
	public GameObject forcepsDown;

	#endregion

	void Start () 
	{
		// Has to run before the first stage because ForthCarTweenPlay reads chainsInitialY.
		GetChainsY();

		StartCoroutine(FirstCarTweenPlay());
	}

	//第一段动画:钻头往地面生长（开始游戏）
	IEnumerator FirstCarTweenPlay()
	{
		yield return new WaitForSeconds(0.2f);

		TweenRotation.Begin(arm_1_2,0.4f,Quaternion.Euler(0f,0f,18f));
		
		yield return new WaitForSeconds(0.4f);
		
		TweenRotation.Begin(arm_1_2,1f,Quaternion.Euler(0f,0f,33f));
		TweenRotation.Begin(arm_1_1,1f,Quaternion.Euler(0f,0f,-25f));
		
		// The drill pipe Animator plays only while enabled; it is switched off again 0.2 s after
		// the arms start retracting.
		drillPipeAnim.enabled = true;
		
		yield return new WaitForSeconds(1.5f);
		
		TweenRotation.Begin(arm_1_1,0.4f,Quaternion.Euler(0f,0f,-10f));
		TweenRotation.Begin(arm_1_2,0.4f,Quaternion.Euler(0f,0f,1f));

		yield return new WaitForSeconds(0.2f);
		drillPipeAnim.enabled = false;

		// Chaining each stage from the end of the previous one keeps them in order; the next stage
		// starts while the 0.4 s retract tweens still have 0.2 s to run.
		StartCoroutine(SecondCarTweenPlay());
	}
	
	//第二段动画:掉落第一批矿石
	IEnumerator SecondCarTweenPlay()
	{
		TweenRotation.Begin(arm_2_1,0.4f,Quaternion.Euler(0f,0f,5f));
		TweenRotation.Begin(arm_2_2,0.4f,Quaternion.Euler(0f,0f,10f));
		
		yield return new WaitForSeconds(0.4f);
		
		// arm_2_3 is tapped twice: 10° for 0.2 s, back to 0° with a 0.3 s pause, then again.
		TweenRotation.Begin(arm_2_3,0.2f,Quaternion.Euler(0f,0f,10f));
		
		yield return new WaitForSeconds(0.2f);
		
		TweenRotation.Begin(arm_2_3,0.2f,Quaternion.Euler(0f,0f,0f));
		
		yield return new WaitForSeconds(0.3f);
		
		TweenRotation.Begin(arm_2_3,0.2f,Quaternion.Euler(0f,0f,10f));
		
		yield return new WaitForSeconds(0.2f);
		
		TweenRotation.Begin(arm_2_3,0.2f,Quaternion.Euler(0f,0f,0f));
		
		yield return new WaitForSeconds(0.3f);
		
		TweenRotation.Begin(arm_2_1,0.4f,Quaternion.Euler(0f,0f,0f));
		TweenRotation.Begin(arm_2_2,0.4f,Quaternion.Euler(0f,0f,0f));

		StartCoroutine(ThirdCarTweenPlay());
	}
	
	//第三段动画:碎石头（钻头破坏岩层）
	IEnumerator ThirdCarTweenPlay()
	{
		TweenRotation.Begin(arm_3_1,0.4f,Quaternion.Euler(0f,0f,-20f));

		yield return new WaitForSeconds(0.2f);

		TweenRotation.Begin(arm_3_2,0.4f,Quaternion.Euler(0f,0f,50f));

		yield return new WaitForSeconds(0.4f);

		drillBitAnim.enabled = true;

		yield return new WaitForSeconds(1f);

		TweenRotation.Begin(arm_3_1,0.4f,Quaternion.Euler(0f,0f,-1f));
		TweenRotation.Begin(arm_3_2,0.4f,Quaternion.Euler(0f,0f,1f));

		yield return new WaitForSeconds(0.2f);
		drillBitAnim.enabled = false;

		StartCoroutine(ForthCarTweenPlay());
	}
	
	void GetChainsY()
	{
		// chains must be non-empty, since the force below indexes chains.Length-1 and an empty
		// array would throw.
		chainsInitialY = new float[chains.Length];

		for(int i = 0;i < chainsInitialY.Length;i++)
		{
			chainsInitialY[i] = chains[i].transform.localPosition.y;
		}

		// Only the last link gets a sideways force of 30 along x, which sets the chain swinging
		// under physics.
		chains[chains.Length-1].rigidbody2D.AddForce(Vector2.right*30f);
	}
	
	//第四段动画:电梯向下
	IEnumerator ForthCarTweenPlay()
	{
		lightAnim.SetBool("isLight",true);
		screwsTween.duration = 1f;
		screwsTween.PlayForward();
		
		// Each link is made kinematic, straightened, set to x 0 and tweened to the local origin;
		// the 0.2 s wait per link moves them one after another, so n links take 0.2·n s.
		for(int i = 0;i < chains.Length;i++)
		{
			chains[i].rigidbody2D.isKinematic = true;
			chains[i].transform.localRotation = Quaternion.Euler(0f,0f,0f);
			chains[i].transform.localPosition = new Vector2(0f,chains[i].transform.localPosition.y);
			TweenPosition.Begin(chains[i],0.2f,Vector2.zero);
			yield return new WaitForSeconds(0.2f);
		}
		
		TweenRotation.Begin(screwsPoint,0.2f,Quaternion.Euler(0f,0f,60f));
		
		yield return new WaitForSeconds(0.5f);
		
		screwsTween.duration = 0.3f;
		screwsTween.PlayReverse();
		
		for(int i = 0;i < chains.Length;i++)
		{
			// Return time scales with distance: a link saved at y = -3.5 takes |-3.5/7| = 0.5 s,
			// and a link saved at y 0 gets a zero duration.
			TweenPosition.Begin(chains[i],Mathf.Abs(chainsInitialY[i]/7f),new Vector2(0f,chainsInitialY[i]));

			// Link 0 stays kinematic; every other link is handed back to physics as soon as its
			// tween starts.
			if(i != 0) chains[i].rigidbody2D.isKinematic = false;
		}

		yield return new WaitForSeconds(0.3f);
		
		TweenRotation.Begin(screwsPoint,0.2f,Quaternion.Euler(0f,0f,1f));
		lightAnim.SetBool("isLight",false);

		StartCoroutine(FifthCarTweenPlay());
	}

	//第五段动画:火箭架
	IEnumerator FifthCarTweenPlay()
	{
		TweenRotation.Begin(arm_5_1,0.4f,Quaternion.Euler(0f,0f,15f));

		yield return new WaitForSeconds(0.4f);

		TweenRotation.Begin(arm_5_2,0.5f,Quaternion.Euler(0f,0f,-1f));
		
		yield return new WaitForSeconds(0.6f);

		TweenRotation.Begin(arm_5_2,0.1f,Quaternion.Euler(0f,0f,-42f));

		yield return new WaitForSeconds(0.2f);

		TweenRotation.Begin(arm_5_2,0.2f,Quaternion.Euler(0f,0f,-30f));

		yield return new WaitForSeconds(0.3f);
		
		TweenRotation.Begin(arm_5_1,0.4f,Quaternion.Euler(0f,0f,1f));

		StartCoroutine(SixthCarTweenPlay());
	}
	
	//第六段动画:镊子
	IEnumerator SixthCarTweenPlay()
	{
		TweenRotation.Begin(arm_6_1,0.4f,Quaternion.Euler(0f,0f,-10f));

		yield return new WaitForSeconds(0.2f);

		TweenRotation.Begin(arm_6_2,0.4f,Quaternion.Euler(0f,0f,20f));

		yield return new WaitForSeconds(0.4f);
		
		TweenRotation.Begin(forcepsUp,0.2f,Quaternion.Euler(0f,0f,-21f));
		TweenRotation.Begin(forcepsDown,0.2f,Quaternion.Euler(0f,0f,21f));
		
		yield return new WaitForSeconds(0.2f);
		
		TweenRotation.Begin(forcepsUp,0.2f,Quaternion.Euler(0f,0f,-1f));
		TweenRotation.Begin(forcepsDown,0.2f,Quaternion.Euler(0f,0f,1f));

		yield return new WaitForSeconds(0.3f);
		
		TweenRotation.Begin(forcepsUp,0.2f,Quaternion.Euler(0f,0f,-21f));
		TweenRotation.Begin(forcepsDown,0.2f,Quaternion.Euler(0f,0f,21f));
		
		yield return new WaitForSeconds(0.2f);
		
		TweenRotation.Begin(forcepsUp,0.2f,Quaternion.Euler(0f,0f,-1f));
		TweenRotation.Begin(forcepsDown,0.2f,Quaternion.Euler(0f,0f,1f));

		yield return new WaitForSeconds(0.3f);

		TweenRotation.Begin(arm_6_1,0.4f,Quaternion.Euler(0f,0f,-1f));
		TweenRotation.Begin(arm_6_2,0.4f,Quaternion.Euler(0f,0f,1f));
		
		// Starting stage one again makes the six stages loop.
		StartCoroutine(FirstCarTweenPlay());
	}
}
