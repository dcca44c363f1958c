/*
 * Plays the hit sound when a Player-tagged collider enters this trigger.
 */
using UnityEngine;

public class Cobblestone : MonoBehaviour {


	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.tag=="Player") {
			App.MgrAudio.MultPlay("player_hit");
		}
	}
}
