/*
 * Runs the title screen. Start plays looping music, picks the Chinese or English title by system
 * language, and starts a coroutine that bounces the digger in and the dinosaur 0.9 s later.
 * Clicking the button turns off its collider, shakes it, loads SelectCar and plays a sound.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Holds the pair of title objects for one language; it is serializable so both can be set in the
/// inspector.
/// </summary>
[System.Serializable]
public class TitleKind
{
	public GameObject m_Dinosaur;
	public GameObject m_Digger;
}

public class Title : MonoBehaviour 
{
	public TitleKind englishTitle;
	public TitleKind chineseTitle;
	public GameObject button;

	void Start()
	{
		App.MgrAudio.Play("loop1_2_8_happy-kids",true);

		if(Application.systemLanguage == SystemLanguage.Chinese)
			StartCoroutine(ChineseTitleShow());
		else
			StartCoroutine(EnglishTitleShow());

		UIEventListener.Get(button).onClick += go =>
		{
			button.collider2D.enabled = false;
			App.MgrTool.TweenShake(button,0f);
			App.MgrLevel.Load("SelectCar",1.2f,LoadType.LoadingCacheStreamFadeAsync);
			App.MgrAudio.Play("index_truck_press");
		};
	}

	IEnumerator ChineseTitleShow()
	{
		MyTween.PositionPlay(chineseTitle.m_Digger,1f,new Vector2(-0.32f,-0.18f),UITweener.Method.BounceIn);
	
		yield return new WaitForSeconds(0.9f);
		
		MyTween.PositionPlay(chineseTitle.m_Dinosaur,1f,new Vector2(-0.095f,1.924f),UITweener.Method.BounceIn);
	}

	IEnumerator EnglishTitleShow()
	{
		MyTween.PositionPlay(englishTitle.m_Digger,1f,new Vector2(-0.456f,-0.65f),UITweener.Method.BounceIn);
	
		yield return new WaitForSeconds(0.9f);

		MyTween.PositionPlay(englishTitle.m_Dinosaur,1f,new Vector2(-0.229f,0.61f),UITweener.Method.BounceIn);
	}
}
