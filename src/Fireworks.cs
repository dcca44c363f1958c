/*
 * Plays a particle burst and a random firework sound whenever a Player-tagged collider enters this
 * trigger.
 */
using UnityEngine;

public class Fireworks : MonoBehaviour {
    public ParticleSystem _ps;

	void Start () {
        Collider2DEvent.Get(gameObject).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if (other.tag == "Player")
            {
                _ps.Play();
                // Integer Random.Range excludes the upper bound, so the suffix is 1, 2 or 3.
                int number = Random.Range(1, 4);
                App.MgrAudio.MultPlay("fireworks_" + number, 1, 1);
            }
        };
	}
}
