/*
 * Runs a stone-crushing station as a timed sequence. When a Player enters the distance trigger,
 * the stone lights up and becomes clickable, and the player's DrillCar is stored; clicking the
 * stone hands the job to that car through CarDrillWork. StoneFollowNail and StoneLeaveNail are
 * public coroutines that this class never starts itself. StoneFollowNail re-arms a trigger that
 * captures the Nail on contact, then parents the stone to it. StoneLeaveNail carries the stone
 * along the conveyor into the mixer, plays the crushing animations, reveals the gems and sends the
 * mine car away.
 */
using UnityEngine;
using System.Collections;

public class Pulverizer : MonoBehaviour
{
	public GameObject distanceTrigger;
	public GameObject lightCircle;
	public GameObject m_Stone;
	/// <summary>
	/// Horizontal offset subtracted from this object's x to give the work position passed to
	/// CarDrillWork.
	/// </summary>
	public float dis;
	public GameObject stoneParticleTrigger;
	public ParticleSystem _stoneParticle;

	private DrillCar drillCar;
	private Transform nail;

	public TweenRotation part;
	public Animator mixingStoneAnim;
	public Animator detritusMixingAnim;
	public Animator detritusFlowAnim;
	public TweenRotation fanTween;
	public Animator detritusAnim;

	public MineCar _mineCar;
	public GameObject[] gems;

	// Use this for initialization
	void Start ()
	{
		Collider2DEvent.Get (distanceTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {			
			if (other.tag == "Player") {
				TweenAlpha.Begin (lightCircle, 1, 1);							
				m_Stone.collider2D.enabled = true;
				// The click handler uses this reference; the stone's collider is only enabled in
				// this same branch.
				drillCar = other.GetComponent<DrillCar> ();			
			}
		};
		
		Collider2DEvent.Get (distanceTrigger).Event_TriggerExit2D += delegate(GameObject go, Collider2D other) {			
			if (other.tag == "Player") {
				TweenAlpha.Begin (lightCircle, 1, 0);
				m_Stone.collider2D.enabled = false;
			}
		};

		Collider2DEvent.Get (stoneParticleTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
			if (other.name == "Nail") {				
				// The trigger disables itself, so it captures the nail once per StoneFollowNail
				// call. The nail must arrive within the 0.7 s wait, because the stone is parented
				// to whatever nail is stored by then.
				stoneParticleTrigger.collider2D.enabled = false;
				_stoneParticle.Play ();
				nail = other.transform;
			}			
		};

		UIEventListener.Get (m_Stone).onClick += (GameObject go) => {
			DinosaurAnimation._instance.DinosaurHappy ();
			m_Stone.collider2D.enabled = false;
			App.MgrTool.TweenPress (m_Stone, 0.2f, 1.2f);
			distanceTrigger.collider2D.enabled = false;
			TweenAlpha.Begin (lightCircle, 1, 0);
			drillCar.CarDrillWork (gameObject, transform.position.x - dis, DrillCar.WorkingSite.PickStone);
		};
	}

	public IEnumerator StoneFollowNail ()
	{
		// Raises the stone's draw order while it is on the nail; StoneLeaveNail lowers it to 40
		// partway along the conveyor.
		m_Stone.GetComponent<SpriteRenderer> ().sortingOrder = 80;
		stoneParticleTrigger.collider2D.enabled = true;

		yield return new WaitForSeconds (0.7f);
		_stoneParticle.Stop ();
		m_Stone.transform.parent = nail;
	}

	public IEnumerator StoneLeaveNail ()
	{
		m_Stone.transform.parent = null;
		yield return new WaitForSeconds(0.2f);
		part.enabled = true;
		App.MgrAudio.Play ("conveyor_loop", true, 1, 1);
		// The stone travels 4 units right over 1.5 s. The conveyor stops after 0.5 + 0.9 = 1.4 s,
		// and the stone then drops 1.7 right and 1 down over 0.5 s before it is destroyed.
		TweenPosition.Begin (m_Stone, 1.5f, m_Stone.transform.position + new Vector3 (4, 0, 0));
		yield return new WaitForSeconds(0.5f);
		m_Stone.GetComponent<SpriteRenderer> ().sortingOrder = 40;
		yield return new WaitForSeconds(0.9f);
		App.MgrAudio.Stop ("conveyor_loop");
		part.enabled = false;
		MyTween.PositionPlay (m_Stone, 0.5f, m_Stone.transform.position + new Vector3 (1.7f, -1, 0), UITweener.Method.EaseIn);
		MyTween.RotationPlay (m_Stone, 0.5f, Quaternion.Euler (new Vector3 (0, 0, 4)), UITweener.Method.EaseIn);
		yield return new WaitForSeconds(0.5f);
		Destroy (m_Stone);
		App.MgrAudio.Play ("rocks_blender_1", false, 1, 1);
		fanTween.enabled = true;
		mixingStoneAnim.enabled = true;
		yield return new WaitForSeconds(0.2f);
		detritusMixingAnim.enabled = true;
		yield return new WaitForSeconds(0.5f);
		detritusFlowAnim.enabled = true;
		detritusAnim.enabled = true;

		yield return new WaitForSeconds(2.0f);
		// Layer -1 with normalized time 0 restarts each clip from its beginning.
		mixingStoneAnim.Play ("MixingStone3Animation", -1, 0);
		yield return new WaitForSeconds(1.5f);
		detritusMixingAnim.Play ("DetritusMixing_3Animation", -1, 0);
		StartCoroutine (GemShow());
		StartCoroutine (FanTweenEnd());
		yield return new WaitForSeconds(0.5f);
		detritusFlowAnim.Play ("DetritusFlow_3Animation", -1, 0);
		_mineCar.MineCarLeave ();

		// Gems become clickable right away, while GemShow may still be activating them one every
		// 0.3 s.
		for (int i = 0; i < gems.Length; i++) {
			gems[i].GetComponent<GemItem>().GemCanClick();
		}
	}

	IEnumerator FanTweenEnd ()
	{
		// Lengthening the tween's duration by 0.3 every 0.1 s slows the fan, from 0.4 to about 4,
		// over roughly 1.2 s.
		float f = 0.4f;
		while(f < 4){
			f += 0.3f;
			fanTween.duration = f;					
			yield return new WaitForSeconds (0.1f);
		}		
		fanTween.enabled = false;
	}

	IEnumerator GemShow ()
	{
		string[] str = {"whip-swoosh_1", "whip-swoosh_2", "whip-swoosh_3"};
		for (int i = 0; i < gems.Length; i++) {
			gems[i].SetActive(true);
			yield return new WaitForSeconds (0.3f);
			App.MgrAudio.MultPlay (str[UnityEngine.Random.Range(0, 3)], 1, 1);
			// Draw orders 82 and 83 put each gem's glitter above its sprite.
			gems[i].GetComponent<GemItem>().spriteObject.GetComponent<SpriteRenderer>().sortingOrder = 82;
			gems[i].GetComponent<GemItem>().glitter.GetComponent<SpriteRenderer>().sortingOrder = 83;
		}
	}
}
