/*
 * Drives the title scene. Each physics step moves the car right at 5 units per second, spins its
 * wheels, and keeps this object at the car's x plus deviation, with fixed y and z. Two background
 * triggers each move their background 204 units right when the Player reaches them, so the scenery
 * leapfrogs. The hammer gets a push every 4 s, and the dinosaur loops idle animations until
 * TitleDinosaurHappy interrupts them.
 */
using UnityEngine;

public class TitleFollow : MonoBehaviour 
{
	public SkeletonAnimation _SA;

	public Transform car;
	public Rigidbody2D hammer;
	public Transform[] wheels;
	public Transform background_1;
	public Transform background_2;
	public GameObject bgTrigger_1;
	public GameObject bgTrigger_2;
	public Vector3 deviation = new Vector3(0f,0f,-10f);

	void Start()
	{
		Collider2DEvent.Get(bgTrigger_1).Event_TriggerEnter2D += (go,other) =>
		{
			if(other.tag == "Player")
			{
				background_1.localPosition += new Vector3(204f,0f,0f);
			}
		};

		Collider2DEvent.Get(bgTrigger_2).Event_TriggerEnter2D += (go,other) =>
		{
			if(other.tag == "Player")
			{
				background_2.localPosition += new Vector3(204f,0f,0f);
			}
		};

		TitleDinosaurIdle();
		InvokeRepeating("HammerRock",0f,4f);
	}

	/// <summary>
	/// Pushes the hammer the way it is already moving; zero or negative x velocity pushes left.
	/// </summary>
	void HammerRock()
	{
		if(hammer.velocity.x > 0f)
			hammer.AddForce(Vector2.right*40f);
		else
			hammer.AddForce(Vector2.right*-40f);
	}

	void FixedUpdate()
	{
		transform.position = new Vector3(car.position.x+deviation.x,deviation.y,deviation.z);

		CarDynamic();
	}

	void CarDynamic()
	{
		car.Translate(Vector2.right*5f*Time.fixedDeltaTime,Space.Self);
		
		for(int i = 0;i < wheels.Length;i++)
		{
			// Adds 5° per fixed step, however long the step is.
			wheels[i].localEulerAngles += new Vector3(0f,0f,-5f);
		}
	}

	void TitleDinosaurIdle()
	{
		_SA.state.SetAnimation(0,"kaichedaiji",true);
		InvokeRepeating("TitleDinosaurOtherIdle",2.66f,2.66f);      
	}
	
	void TitleDinosaurOtherIdle()
	{
		// Range(0,4) returns 0 to 3, so "kaiche" is picked half the time.
		int ranNum = Random.Range(0,4);
		
		if(ranNum == 0 || ranNum == 1)
			_SA.state.SetAnimation(0,"kaiche",false);
		else if(ranNum == 2)
			_SA.state.SetAnimation(0,"kaiche2",false);
		else if(ranNum == 3)
			_SA.state.SetAnimation(0,"kaichekaixin",false);
		
		// Queued with no delay after the current clip, so the dinosaur returns to the idle loop.
		_SA.state.AddAnimation(0,"kaichedaiji",true,0f);
	}

	public void TitleDinosaurHappy()
	{
		// Stops the repeating idle picks; 2.66 s later TitleDinosaurIdle starts them again.
		CancelInvoke("TitleDinosaurOtherIdle");
		_SA.state.SetAnimation(0,"chengkekaixin",true);
		App.MgrTool.YieldMethod(2.66f,()=>{TitleDinosaurIdle();});
	}

}
