/*
 * Drives the dinosaur's Spine animations, reached by other scripts through the static _instance.
 * The idle methods record a mode in idleState. Wait and Drive loop a base animation and schedule
 * random variants with InvokeRepeating; System loops with no variants. Reaction methods play a
 * one-off clip and set isHappy as a lock, which blocks further reactions and makes idle calls only
 * record their mode. DelayToDinosaurIdle clears the lock after each reaction's delay and re-enters
 * the recorded mode.
 */
using UnityEngine;

public class DinosaurAnimation : MonoBehaviour {

	public SkeletonAnimation _SA;
	/// <summary>
	/// Null until Start runs. If several instances exist, the last one to start wins.
	/// </summary>
	public static DinosaurAnimation _instance;
    enum IdleState
    {
        None,
        Wait,
        Drive,
        System
    }
    IdleState idleState = IdleState.Wait;
    bool isHappy = false;
	string[] happyAudios = new string[]{"m_aha_1","m_aha_2","m_aha_3","m_aha_4"};
	string[] nervousAudios = new string[]{"a01","a02","a03"};
	string[] sneezeAudios = new string[]{"aqie_3","aqie_5","aqie_6","aqie_7","aqie_8"};
	

	void Start ()
	{
		_instance = this;
		DinosaurIdle();
	}
	
	public void DinosaurIdle()
	{
		idleState = IdleState.Wait;
		// Both repeaters are cancelled first so switching modes never stacks two InvokeRepeating
		// schedules.
		CancelInvoke("DinosaurOtherIdle");
		CancelInvoke("DinosaurDriveOtherIdle");
		// While a reaction plays, only the mode is recorded. DelayToDinosaurIdle applies it later.
		if(isHappy)
			return;
		_SA.state.SetAnimation(0,"chengkedaiji",true);
		// The first variant plays after 3.99 s, then one every 2.66 s.
		InvokeRepeating("DinosaurOtherIdle",3.99f,2.66f);
	}
	void DinosaurOtherIdle()
	{
		// The int Range gives 0, 1 or 2, one per branch. The queued base loop resumes after the
		// variant.
		int ii = Random.Range(0,3);
		if(ii == 0)
		_SA.state.SetAnimation(0,"chengkedaiji2",false);
		else if(ii == 1)
		_SA.state.SetAnimation(0,"chengkechangshijiandengdai",false);
		else if(ii == 2)
		_SA.state.SetAnimation(0,"chengkechangshijiandengdai2",false);
		_SA.state.AddAnimation(0,"chengkedaiji",true,0);
	}
	public void DinosaurDriveIdle()
	{
		idleState = IdleState.Drive;
		CancelInvoke("DinosaurOtherIdle");
		CancelInvoke("DinosaurDriveOtherIdle");
		if(isHappy)
			return;
		_SA.state.SetAnimation(0,"kaichedaiji",true);
		InvokeRepeating("DinosaurDriveOtherIdle",1.33f,2.66f);
	}
	void DinosaurDriveOtherIdle()
	{
		int ii = Random.Range(0,2);
		if(ii == 0)
			_SA.state.SetAnimation(0,"kaiche",false);
		else if(ii == 1)
			_SA.state.SetAnimation(0,"kaiche2",false);
		_SA.state.AddAnimation(0,"kaichedaiji",true,0);
	}

    public void DinosaurSystemIdle()
    {
        idleState = IdleState.System;
        CancelInvoke("DinosaurOtherIdle");
        CancelInvoke("DinosaurDriveOtherIdle");
        if(isHappy)
            return;
        _SA.state.SetAnimation(0,"kaichedaiji",true);
    }
	
	public void DinosaurHappy()
	{
        if(isHappy)
            return;
		CancelInvoke("DinosaurOtherIdle");
		CancelInvoke("DinosaurDriveOtherIdle");
        isHappy = true;
		int ii = Random.Range(0,3);
		// Two of the three outcomes pick chengkekaixin.
		if(ii == 0 || ii == 1)
			_SA.state.SetAnimation(0,"chengkekaixin",false);
		else if(ii == 2)
			_SA.state.SetAnimation(0,"kaichekaixin",false);
        // The Invoke delay sets how long the lock lasts. The sound is delayed separately, here by
        // 0.2 s.
        Invoke("DelayToDinosaurIdle",1.33f);
		App.MgrTool.YieldMethod(0.2f,()=>
		{
			App.MgrAudio.RandomPlay(happyAudios,false);
		});
	}
	
	public void DinosaurVeryHappy()
	{
		if(isHappy)
			return;
		CancelInvoke("DinosaurOtherIdle");
		CancelInvoke("DinosaurDriveOtherIdle");
		isHappy = true;
		_SA.state.SetAnimation(0,"chaojikaixin",false);
        Invoke("DelayToDinosaurIdle",1.5f);
		App.MgrTool.YieldMethod(0.2f,()=>
		{
			App.MgrAudio.RandomPlay(happyAudios,false);
		});
	}
    public void DinosaurNervous()
    {
      if(isHappy)
            return;
        CancelInvoke("DinosaurOtherIdle");
        CancelInvoke("DinosaurDriveOtherIdle");
        isHappy = true;
        _SA.state.SetAnimation(0,"jinzhang",false);
		Invoke("DelayToDinosaurIdle",2f);
		App.MgrTool.YieldMethod(0.3f,()=>
		{
			App.MgrAudio.RandomPlay(nervousAudios,false);
		});
    }

	public void DinosaurVeryNervous()
	{
		if(isHappy)
			return;
		CancelInvoke("DinosaurOtherIdle");
		CancelInvoke("DinosaurDriveOtherIdle");
		isHappy = true;
		// This clip loops, so it keeps playing until the 4.5 s delay ends the lock.
		_SA.state.SetAnimation(0,"jingzhangxunhuan",true);
		Invoke("DelayToDinosaurIdle",4.5f);
		App.MgrTool.YieldMethod(0.2f,()=>
		{
			App.MgrAudio.RandomPlay(nervousAudios,false);
		});
	}
	
	public void DinosaurSneeze()
	{
		if(isHappy)
			return;
		CancelInvoke("DinosaurOtherIdle");
		CancelInvoke("DinosaurDriveOtherIdle");
		isHappy = true;
		_SA.state.SetAnimation(0,"dapengti",false);
		Invoke("DelayToDinosaurIdle",1.26f);
		App.MgrTool.YieldMethod(0.48f,()=>
		{
			App.MgrAudio.RandomPlay(sneezeAudios,false);
		});
	}
	
    void DelayToDinosaurIdle()
    {
        isHappy = false;
        switch(idleState)
        {
            case IdleState.Wait:
                DinosaurIdle();
                break;
            case IdleState.Drive:
                DinosaurDriveIdle();
                break;
            case IdleState.System:
                // Same as DinosaurSystemIdle, with no repeating variants.
                _SA.state.SetAnimation(0,"kaichedaiji",true);
                break;
        }
    }
}
