/*
 * Turns a breakable stone, gem wall or bomb into an interaction with the shears car. When the
 * Player enters this trigger, a scissors prompt appears and the stone becomes clickable. A click
 * passes the car a work position and a job type through CarShearWork. The car drives there and
 * later starts one of the four Broken coroutines on this component. Each coroutine runs a timed
 * sequence that hides the intact stone, throws its debris with physics, fades and destroys the
 * debris, and frees gems for the player to click.
 */
using UnityEngine;
using System.Collections;

public class ShearStone : MonoBehaviour
{
	/// <summary>
	/// Chooses the car job and the Broken sequence for this stone; CarStartWork maps each value to
	/// the WorkingSite of the same name.
	/// </summary>
	public StoneSite _stoneSite;
	
	public GameObject clickStone;
	public GameObject scissorsTrigger;
	private Scissors _scissors;
	
	public GameObject m_Stone;
	public GameObject stoneFlaw;
	public GameObject[] damagedStones;
	public ParticleSystem damagedParticle;
	/// <summary>
	/// Distance to the left of this object's x where the car should stop working; a stone at x 20
	/// with dis 3 gives a work position of 17.
	/// </summary>
	public float dis;
	/// <summary>
	/// Target z angles passed to the car, which tweens its arm A and arm parent to them during the
	/// job.
	/// </summary>
	public int armaRot;
	public int armpRot;
	private ShearsCar _shearsCar;
	
	public GameObject[] gemstones;
	
	public GameObject bomb;
	public GameObject explosion;
	
	public GameObject obstacle;
	/// <summary>
	/// Set while HitAudio waits, so repeated collisions within a second play the hit feedback once.
	/// </summary>
	private bool isHit;
	
	public enum StoneSite
	{
		BelowStone = 0,
		AboveStone = 1,
		BigGemStone = 2,
		Bomb = 3
	}
	
	void Start()
	{
		_scissors = scissorsTrigger.GetComponent<Scissors>();
		// Player entry shows the scissors and enables the stone click. The car component is cached
		// from the first Player collider and used by both click handlers and ShearBombBroken.
		Collider2DEvent.Get(gameObject).Event_TriggerEnter2D += (delegate(GameObject go, Collider2D other) {
			if (other.tag == "Player") {
				_scissors.ScissorsShow();
				clickStone.collider2D.enabled = true;
				if (_shearsCar == null) {
					_shearsCar = other.GetComponent<ShearsCar>();
				}
			}
		});
		
		// Leaving hides the prompt and disables the stone click again, so the stone can't be
		// clicked from outside the trigger.
		Collider2DEvent.Get(gameObject).Event_TriggerExit2D += (delegate(GameObject go, Collider2D other) {
			if (other.tag == "Player") {
				_scissors.ScissorsDisapear();
				clickStone.collider2D.enabled = false;
			}	
		});

		UIEventListener.Get(scissorsTrigger).onClick += delegate {
			// A car with a parent transform ignores the click, and no job is started.
			if (_shearsCar.transform.parent != null) {
				return;
			}
			StartCoroutine(CarStartWork());
			App.MgrAudio.Play("touch_blinking");
		};
		
		UIEventListener.Get(clickStone).onClick += delegate {
			if (_shearsCar.transform.parent != null) {
				return;
			}
			StartCoroutine(CarStartWork());
			App.MgrAudio.Play("touch_blinking");
			// With a bomb assigned, the bomb shakes as feedback; otherwise the stone gets a press
			// tween.
			if (bomb != null) {
				App.MgrTool.TweenShake(bomb, 0f);
			} else {
				App.MgrTool.TweenPress(m_Stone, 0.2f, 1.2f);
			}	
		};
		
		// The obstacle is optional for below and above stones, but CarStartWork deactivates it for
		// BigGemStone and Bomb, so those sites need one assigned.
		if (obstacle == null) {
			return;
		}
		Collider2DEvent.Get(obstacle).Event_ColliderEnter2D += (delegate(GameObject go, Collision2D other) {
			if (other.gameObject.tag == "Player") {
				StartCoroutine(HitAudio());
			}
		});
	}
	
	/// <summary>
	/// Plays the hit sound and nervous animation at most once per second; isHit stays true through
	/// the one-second wait, so overlapping calls skip the body.
	/// </summary>
	private IEnumerator HitAudio()
    {
        if (!isHit)
        {
            isHit = true;
            App.MgrAudio.Play("player_hit");
            DinosaurAnimation._instance.DinosaurNervous();
            yield return new WaitForSeconds(1f);
            isHit = false;
        }
    }
	
	private IEnumerator CarStartWork()
	{
		// Both colliders are switched off first so the job can't be started twice, and the
		// scissors are removed before the car gets its orders 0.2 s later.
		gameObject.collider2D.enabled = false;
		clickStone.collider2D.enabled = false;
		StartCoroutine(_scissors.DestoryScissors());
		yield return new WaitForSeconds(0.2f);
		DinosaurAnimation._instance.DinosaurHappy();
		
		// Each case passes this object as the target so the car can later call back the matching
		// Broken coroutine; the big gem and bomb cases also deactivate the obstacle.
		switch (_stoneSite)
		{
			case StoneSite.BelowStone:
				_shearsCar.CarShearWork(gameObject, transform.position.x - dis, ShearsCar.WorkingSite.ShearBelowStone, armaRot, armpRot);
				break;
			case StoneSite.AboveStone:
				_shearsCar.CarShearWork(gameObject, transform.position.x - dis, ShearsCar.WorkingSite.ShearAboveStone, armaRot, armpRot);
				break;
			case StoneSite.BigGemStone:
				_shearsCar.CarShearWork(gameObject, transform.position.x - dis, ShearsCar.WorkingSite.ShearBigGemStone, armaRot, armpRot);
				obstacle.SetActive(false);
				break;
			case StoneSite.Bomb:
				_shearsCar.CarShearWork(gameObject, transform.position.x - dis, ShearsCar.WorkingSite.ShearBomb, armaRot, armpRot);
				obstacle.SetActive(false);
				break;
		}
	}
	
	/// <summary>
	/// Timeline from the car's call: crack animation at 0.1 s, crack sound at 0.3 s, stone swapped
	/// for debris at 0.6 s, debris fading and gem launched at 1.6 s, gem clickable at 1.8 s. It
	/// uses damagedStones 0 to 2 and gemstones 0, so those must exist.
	/// </summary>
	public IEnumerator ShearBelowStoneBroken()
	{
        yield return new WaitForSeconds(0.1f);
		stoneFlaw.GetComponent<Animator>().enabled = true;
		yield return new WaitForSeconds(0.2f);
		
		App.MgrAudio.Play("rock_crack");
		yield return new WaitForSeconds(0.3f);

		stoneFlaw.SetActive(false);
		m_Stone.SetActive(false);
		damagedParticle.Play();

		for (int i = 0; i < damagedStones.Length; i++)
		{
			damagedStones[i].SetActive(true);
			damagedStones[i].rigidbody2D.isKinematic = false;
		}
		damagedStones[0].rigidbody2D.AddTorque(Random.Range(5, 1) * 10);
		damagedStones[1].rigidbody2D.AddTorque(Random.Range(-5, -1) * 10);
		
		// Integer Random.Range excludes its maximum, so the two side pieces get 80 to 149
		// sideways, mirrored left and right, and 300 to 390 upward.
		damagedStones[0].rigidbody2D.AddForce(new Vector2(-Random.Range(80, 150), Random.Range(30, 40) * 10));
		damagedStones[1].rigidbody2D.AddForce(new Vector2(Random.Range(80, 150), Random.Range(30, 40) * 10));
		damagedStones[2].rigidbody2D.AddForce(new Vector2(Random.Range(50, 80), Random.Range(40, 50) * 10));
		
		yield return new WaitForSeconds(1f);
		for (int i = 0; i < damagedStones.Length; i++)
		{
			// The alpha fade and the delayed Destroy both last one second, so each piece is
			// removed as its fade ends.
			TweenAlpha.Begin(damagedStones[i].gameObject, 1f, 0f);
			GameObject.Destroy(damagedStones[i], 1f);	
		}
		gemstones[0].rigidbody2D.isKinematic = false;
		gemstones[0].rigidbody2D.AddForce(Vector2.up * 300);
		App.MgrAudio.Play("item_jump");
		
		// The gem jumps first; its sorting order and click are set 0.2 s later.
		yield return new WaitForSeconds(0.2f);
		GemItem gI = gemstones[0].GetComponent<GemItem>();
		gI.ChangeGemOrde(79);
		gI.GemCanClick();
	}
	
	/// <summary>
	/// Unlike the below-stone sequence, no forces are applied here: the pieces just drop under
	/// physics once they are no longer kinematic. Every gem becomes clickable 1.8 s after the call.
	/// </summary>
	public IEnumerator ShearAboveStoneBroken()
	{
		yield return new WaitForSeconds(0.1f);
		stoneFlaw.GetComponent<Animator>().enabled = true;
		yield return new WaitForSeconds(0.1f);
		
		App.MgrAudio.Play("rock_creak_2");
		yield return new WaitForSeconds(0.4f);
		
		string[] audioname = new string[2] {"rocks_down_1", "rocks_down_2"};
		App.MgrAudio.RandomPlay(audioname);
		
		stoneFlaw.SetActive(false);
		m_Stone.SetActive(false);
		damagedParticle.Play();

		for (int i = 0; i < damagedStones.Length; i++)
		{
			damagedStones[i].rigidbody2D.isKinematic = false;
		}
		yield return new WaitForSeconds(1f);
		for (int i = 0; i < damagedStones.Length; i++)
		{
			TweenAlpha.Begin(damagedStones[i].gameObject, 1f, 0f);
			GameObject.Destroy(damagedStones[i], 1f);	
		}
		yield return new WaitForSeconds(0.2f);
		for (int i = 0; i < gemstones.Length; i++)
		{
			gemstones[i].GetComponent<GemItem>().GemCanClick();
		}
	}
	
	/// <summary>
	/// Timeline: the stone breaks and the gems launch together at 0.6 s, the debris fades at 1.6 s,
	/// and the gems become clickable at 1.8 s. It needs three damaged stones and three gemstones.
	/// </summary>
	public IEnumerator ShearBigGemStoneBroken()
	{
        yield return new WaitForSeconds(0.1f);
		stoneFlaw.GetComponent<Animator>().enabled = true;
		yield return new WaitForSeconds(0.2f);
		
		App.MgrAudio.Play("rock_creak_2");
		yield return new WaitForSeconds(0.3f);

		stoneFlaw.SetActive(false);
		m_Stone.SetActive(false);
		damagedParticle.Play();

		for (int i = 0; i < damagedStones.Length; i++)
		{
			damagedStones[i].rigidbody2D.isKinematic = false;
		}
		
		damagedStones[0].rigidbody2D.AddForce(Vector2.up * 280);
		damagedStones[0].rigidbody2D.AddTorque(Random.Range(-1, -5) * 10);
		// Raises this upward-thrown piece's sorting order to 80 while it flies.
		damagedStones[0].GetComponent<SpriteRenderer>().sortingOrder = 80;
		damagedStones[1].rigidbody2D.AddForce(Vector2.right * -200);
		damagedStones[1].rigidbody2D.AddTorque(Random.Range(5, 10) * 10);
		damagedStones[2].rigidbody2D.AddTorque(Random.Range(-5, -10) * 10);
		
		for (int i = 0; i < gemstones.Length; i++)
		{
			gemstones[i].SetActive(true);
		}
		
		// Spreads the gems: the first goes up-left, the second up-right, and the third up-left
		// with less sideways force.
		gemstones[0].rigidbody2D.AddForce(new Vector2(-150, 250));
		gemstones[1].rigidbody2D.AddForce(new Vector2(150, 200));
		gemstones[2].rigidbody2D.AddForce(new Vector2(-100, 200));
		
		yield return new WaitForSeconds(1f);
		
		for (int i = 0; i < damagedStones.Length; i++)
		{
			TweenAlpha.Begin(damagedStones[i].gameObject, 1f, 0f);
			GameObject.Destroy(damagedStones[i], 1f);	
		}
		yield return new WaitForSeconds(0.2f);
		for (int i = 0; i < gemstones.Length; i++)
		{
			gemstones[i].GetComponent<GemItem>().GemCanClick();
		}
	}

	/// <summary>
	/// Timeline: bomb animation at 0.5 s, explosion and sound at 1.4 s, debris and gems released at
	/// 1.6 s, fade at 2.6 s, gems clickable at 2.8 s.
	/// </summary>
	public IEnumerator ShearBombBroken()
	{
		yield return new WaitForSeconds(0.5f);
		bomb.GetComponentInChildren<Animator>().Play("BombAnimation");
		
		yield return new WaitForSeconds(0.9f);
		
		App.MgrAudio.Play("bomb_cartoon");
		explosion.GetComponent<Animator>().enabled = true;
		yield return new WaitForSeconds(0.2f);
		
		string[] audioname = new string[2] {"rocks_down_1", "rocks_down_2"};
		App.MgrAudio.RandomPlay(audioname);
		
		bomb.SetActive(false);
		damagedParticle.Play();
		m_Stone.SetActive(false);
		
		// The first five pieces fly left and the rest fly right, so damagedStones needs at least
		// five entries. The sideways force ranges from 100 to 290 and the upward force from 200 to
		// 290.
		for (int i = 0; i < 5; i++)
		{	
			damagedStones[i].rigidbody2D.isKinematic = false;	
			damagedStones[i].rigidbody2D.AddForce(new Vector2(-Random.Range(10, 30) * 10, Random.Range(20, 30) * 10));
			damagedStones[i].rigidbody2D.AddTorque(Random.Range(5, 10) * 10);
		}	
		
		for (int i = 5; i < damagedStones.Length; i++)
		{	
			damagedStones[i].rigidbody2D.isKinematic = false;	
			damagedStones[i].rigidbody2D.AddForce(new Vector2(Random.Range(10, 30) * 10, Random.Range(20, 30) * 10));
			damagedStones[i].rigidbody2D.AddTorque(Random.Range(-5, -10) * 10);
		}	
		
		for (int i = 0; i < gemstones.Length; i++)
		{
			gemstones[i].SetActive(true);
		}
		
		gemstones[0].rigidbody2D.AddForce(new Vector2(-150, 250));
		gemstones[1].rigidbody2D.AddForce(new Vector2(150, 200));
		gemstones[2].rigidbody2D.AddForce(new Vector2(-100, 200));
		
		// A large leftward force on the car body, together with the nervous animation, acts as the
		// blast recoil.
		_shearsCar.body.rigidbody2D.AddForce(-Vector2.right * 25000);
		DinosaurAnimation._instance.DinosaurNervous();
		
		yield return new WaitForSeconds(1f);
		for (int i = 0; i < damagedStones.Length; i++)
		{
			TweenAlpha.Begin(damagedStones[i].gameObject, 1f, 0f);
			GameObject.Destroy(damagedStones[i], 1f);	
		}
		yield return new WaitForSeconds(0.2f);
		for (int i = 0; i < gemstones.Length; i++)
		{
			gemstones[i].GetComponent<GemItem>().GemCanClick();
		}
	}
}
