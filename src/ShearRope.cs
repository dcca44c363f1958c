/*
 * A rope-cutting spot. When the player enters the zone, the scissors appear and the player's
 * ShearsCar is cached; leaving the zone hides the scissors. Clicking the scissors closes the zone,
 * starts the scissors' destroy sequence, and sends the car to work at this position minus dis.
 * RopeBreak cuts the rope at breakpoint and frees whatever it held: the board, stones, mine car
 * and gems. It then picks a sound from which of those objects are set.
 */
using UnityEngine;
using System.Collections;

public class ShearRope : MonoBehaviour {
	public GameObject scissorsTrigger;
	Scissors _scissors;
	public MyRope _rope;
	public int breakpoint;
	ShearsCar _shearsCar;
	public float dis=0,delayTime=0.3f;
	public int armaRot,armpRot;
	public GameObject m_board;
	public GameObject obstacle;
	public MineCar _mineCar;
	public GameObject stonePar;
	public GameObject[] stoneBar;
	public Animator detritusFlowAnim,detritusAnim;
	public ParticleSystem _detritusFlowParticle,_detritusParticle;
	public GemItem[] gemStones;

	bool isHit;
	public bool isRight;
	// Use this for initialization
	void Start () {
		_scissors = scissorsTrigger.GetComponent<Scissors> ();
		Collider2DEvent.Get (this.gameObject).Event_TriggerEnter2D += (GameObject go, Collider2D other) =>{
			if (other.tag=="Player") {
				_scissors.ScissorsShow();
				if(_shearsCar == null)
				{
					// Only the first player to enter is cached.
					_shearsCar = other.GetComponent<ShearsCar>();
				}
				
			} 
		};

		Collider2DEvent.Get (this.gameObject).Event_TriggerExit2D += (GameObject go, Collider2D other) =>{
			if (other.tag=="Player" ) {
				_scissors.ScissorsDisapear();
			} 
		};

		UIEventListener.Get (scissorsTrigger).onClick += (GameObject go) => {
			this.gameObject.collider2D.enabled=false;
			App.MgrAudio.Play("touch_blinking");
			StartCoroutine(_scissors.DestoryScissors());
			// Only the x value is shifted, by dis. The arm rotations are passed through unchanged.
			_shearsCar.CarShearWork(this.gameObject,this.transform.position.x-dis,ShearsCar.WorkingSite.ShearRope,armaRot,armpRot);
		};

		if (m_board != null) {
			Collider2DEvent.Get(m_board).Event_ColliderEnter2D += (GameObject go, Collision2D other) =>{
				if(other.gameObject.name == "Arm_3"||other.gameObject.name == "Body")
				{
					App.MgrAudio.Play("player_hit");
				}
			};
		}

		if(obstacle != null)
		{
			Collider2DEvent.Get(obstacle).Event_ColliderEnter2D += (GameObject go, Collision2D other) =>{
				if(other.gameObject.tag == "Player")
				{
					StartCoroutine(HitAudio());
				}
			};
		}


	}



	IEnumerator HitAudio()
	{
		// isHit lets this play at most once per second, however many collisions arrive.
		if (!isHit) {
			isHit=true;
			App.MgrAudio.Play("player_hit");
			DinosaurAnimation._instance.DinosaurNervous();
			yield return new WaitForSeconds(1f);
			isHit=false;
		}
	}

	public void RopeBreak()
	{
		DinosaurAnimation._instance.DinosaurVeryHappy ();

		_rope.BreakRope (breakpoint);

		if (m_board != null) {
			m_board.rigidbody2D.isKinematic = false;
			// obstacle must be set whenever m_board is.
			obstacle.SetActive(false);
		}
		if(_mineCar != null)
		{
			_mineCar.MineCarLeave();
			// The stones ride with the departing cart.
			stonePar.transform.parent=_mineCar.transform;
		}

		for (int i = 0; i < stoneBar.Length; i++) {
			stoneBar[i].rigidbody2D.isKinematic = false;
		}

		if(detritusAnim != null)
		{
			StartCoroutine(DetritusPlay());
		}

		if (gemStones.Length > 0) {
			for (int i = 0; i < gemStones.Length; i++) {
				// Layer 12 and sort order 80 go with making the gems clickable.
				gemStones[i].gameObject.layer = 12;
				gemStones[i].ChangeGemOrde(80);
				gemStones[i].GemCanClick();
			}
		}

		// With no board, the sound is rocks_blender_1 when detritus is present, otherwise
		// rocky_impact_3. With a board but no cart, a wheel sound depends on isRight, then a hit
		// follows after delayTime. With both, the sound is rocky_impact_3.
		if (m_board == null) {
			if (detritusAnim == null) {
				App.MgrAudio.Play ("rocky_impact_3");
			} else {
				App.MgrAudio.Play ("rocks_blender_1");
			}
		} else if (_mineCar == null) {
			if (isRight) {
				App.MgrAudio.Play ("iron_wheel_rotate_1");
			} else {
				App.MgrAudio.Play ("iron_wheel_rotate_2");
			}
			App.MgrTool.YieldMethod (delayTime, delegate() {
				App.MgrAudio.Play("player_hit");
			});
			
		} else {
			App.MgrAudio.Play ("rocky_impact_3");
		}
		
		
	}

	/// <summary>
	/// Takes 4 s in all. The stones freeze and slide down 1.5 units after 1.5 s. The flow and fall
	/// particles and animators follow in turn. Finally, the flow animation restarts from frame 0
	/// and the stones are hidden. It needs stonePar, both particles and both animators set.
	/// </summary>
	IEnumerator DetritusPlay()
	{
		yield return new WaitForSeconds(1.5f);
		stonePar.rigidbody2D.isKinematic=true;
		TweenPosition.Begin(stonePar,2.2f,stonePar.transform.localPosition+new Vector3(0,-1.5f,0));
		_detritusFlowParticle.Play();
		yield return new WaitForSeconds(0.2f);
		detritusFlowAnim.enabled=true;
		yield return new WaitForSeconds(0.3f);
		_detritusParticle.Play();
		detritusAnim.enabled=true;
		yield return new WaitForSeconds(1.3f);
		_detritusFlowParticle.Stop();
		yield return new WaitForSeconds(0.5f);

		detritusFlowAnim.Play("DetritusFlow_3Animation",-1,0);
		stonePar.SetActive(false);
		yield return new WaitForSeconds(0.2f);

		_detritusParticle.Stop();

	}
}
