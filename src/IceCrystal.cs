/*
 * Plays iceParticle every time a Player-tagged collider enters this object's trigger.
 */
using UnityEngine;

public class IceCrystal : MonoBehaviour {

	public ParticleSystem iceParticle;
	void Start () {

		Collider2DEvent.Get (gameObject).Event_TriggerEnter2D += (GameObject go, Collider2D other) => {
			if (other.tag == "Player") {
				iceParticle.Play ();
			}
		};
	}
}
