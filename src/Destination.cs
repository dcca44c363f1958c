/*
 * Ends a run with two triggers. systemTrigger puts the car under system control with inertia and
 * stores it in _baseCar. stopTrigger uses that stored car, so it has to be reached after
 * systemTrigger. It sets LoseControl, stops the engine, plays a brake sound and starts EndUIShow.
 * EndUIShow shows the mask, dinosaur UI, lights and stars in timed steps, then loads the SelectCar
 * level.
 */
using UnityEngine;
using System.Collections;

public class Destination : MonoBehaviour {
	
	public GameObject systemTrigger;
	public GameObject stopTrigger;
	private BaseCar _baseCar;
	public GameObject mask;
	public GameObject lightPencil;
	public GameObject lightPoint;  //点光
	public GameObject dinosaurUI;
	public SkeletonAnimation _SA;
	public GameObject[] star;
	public GameObject[] flash;
	
	void Start () {
		Collider2DEvent.Get(systemTrigger).
			Event_TriggerEnter2D += (GameObject go, Collider2D other) =>
			{
				if(other.tag == "Player")
				{
				// Deactivating the trigger makes this handler run only once.
				systemTrigger.SetActive(false);
				_baseCar = other.GetComponent<BaseCar>();
				_baseCar.isDestination = true;
				_baseCar._ControlState = BaseCar.ControlState.SystemControl;
				_baseCar._CarState = BaseCar.CarState.Inertia;
				}
			};
		Collider2DEvent.Get(stopTrigger).
			Event_TriggerEnter2D += (GameObject go, Collider2D other) =>
			{
				if(other.tag == "Player")
				{
				DinosaurAnimation._instance.DinosaurVeryHappy();
				stopTrigger.SetActive(false);
				_baseCar.isDestination = false;
				_baseCar._ControlState = BaseCar.ControlState.LoseControl;
				
				_baseCar.EngineAudioStop();
				// ShearsCar also brakes itself and gets the cartoon brake sounds; other cars get
				// the short ones.
				if(other.name == "ShearsCar")
				{
					other.GetComponent<ShearsCar>().OnBrake();
					_baseCar.BrakeAudioPlayTwo();
				}
				else
				{
					_baseCar.BrakeAudioPlayOne();
				}
				StartCoroutine(EndUIShow());
				}
			};
	}
	
	/// <summary>
	/// The fixed waits add up to 3.5 s, plus 0.45 s per star, plus 1 s. With 3 stars, the level
	/// loads 5.85 s after the call.
	/// </summary>
	IEnumerator EndUIShow()
	{
		yield return new WaitForSeconds(0.2f);
        TweenAlpha.Begin(mask, 0.3f, 0.75f);

		yield return new WaitForSeconds(0.3f);
		App.MgrAudio.Play("end_cheers",false,1f,1f);
        TweenScale.Begin(dinosaurUI, 0.5f, Vector3.one);

		yield return new WaitForSeconds(0.2f);
		_SA.state.SetAnimation(0, "animation4", false); //收起笔
		_SA.state.AddAnimation(0, "animation3", true, 0);
		yield return new WaitForSeconds(0.3f);
		lightPencil.SetActive(true);
		lightPoint.SetActive(true);
		
		yield return new WaitForSeconds(1.8f);
		App.MgrAudio.Play("heheng_2",false,1f,1f);
		yield return new WaitForSeconds(0.7f);
		
		for(int ii = 0; ii < star.Length;ii++)
		{
            TweenScale.Begin(star[ii], 0.3f, Vector3.one);
			App.MgrAudio.MultPlay("coin_magic",1f,1f);
			yield return new WaitForSeconds(0.3f);
			// flash is indexed by the star index, so it needs at least as many entries as star.
			flash[ii].SetActive(true);
			yield return new WaitForSeconds(0.15f);
			flash[ii].SetActive(false);
		}
		
		yield return new WaitForSeconds(1f);
		App.MgrLevel.Load("SelectCar",0f,LoadType.LoadingCacheStreamFadeAsync);
	}

}
