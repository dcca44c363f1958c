/*
 * The first Water contact fades the ice out over 2 s and plays a random pop. It then turns the
 * collider into a trigger, raises the sort order and enables spriteObject's collider. Finally it
 * registers a click handler that runs CollectionMove and makes the dinosaur happy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FrozenGem : Collection {

	private int count = 0;
	void Start () {

		Collider2DEvent.Get (gameObject).Event_TriggerEnter2D += (GameObject go, Collider2D other) => {
			if (other.tag == "Water") {
				// The count guard means only the first Water contact starts GemShow.
				if (count >= 1) {
					return;
				}
				StartCoroutine (GemShow ());
				count ++;
			}
		};
	}

	IEnumerator GemShow () {

		TweenAlpha.Begin (gameObject, 2, 0);
		yield return new WaitForSeconds (2);
		string[] str = new string[]{ "water_pop_1", "water_pop_2", "water_pop_3", "water_pop_4" };
		App.MgrAudio.MultPlay (str [Random.Range (0, 4)], 1f, 1f);
		gameObject.collider2D.isTrigger = true;
		GetComponent<SpriteRenderer> ().sortingOrder = 50;
		spriteObject.collider2D.enabled = true;
		CanClick ();
	}

	void CanClick () {

		// GemShow runs only once, so this handler is added only once.
		UIEventListener.Get (gameObject).onClick += (GameObject go) => {
			StartCoroutine (CollectionMove ());
			DinosaurAnimation._instance.DinosaurHappy ();
		};
	}
}
