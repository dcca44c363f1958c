/*
 * Loops a driving idle animation on the Spine skeleton, and every 3.99 s plays one of two random
 * variants before returning to the loop. DriveAnimationPlay cancels the variants and plays a happy
 * clip followed by a looping drive animation.
 */
using UnityEngine;

public class DinosaurBlue : MonoBehaviour {

	public SkeletonAnimation _SA ;
	// Use this for initialization
	void Start () 
	{
		DinosaurIdle();
	}
	
	void DinosaurIdle()
	{
		_SA.state.SetAnimation(0,"kaichedaiji",true);
		InvokeRepeating("DinosaurOtherIdle",3.99f,3.99f);
	}
	
	void DinosaurOtherIdle()
	{
		int ii = Random.Range(0,2);
		if(ii == 0)
		_SA.state.SetAnimation(0,"chengkechangshijiandengdai",false);
		else if(ii == 1)
		_SA.state.SetAnimation(0,"chengkekaixin",false);
		_SA.state.AddAnimation(0,"kaichedaiji",true,0);
	}
	
	public void DriveAnimationPlay()
	{
		CancelInvoke("DinosaurOtherIdle");
		_SA.state.SetAnimation(0,"kaichekaixin",false);
		_SA.state.AddAnimation(0,"kaiche3",true,0);
	}
}
