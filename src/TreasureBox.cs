/*
 * Opens a box either on click or when a Player touches it; both paths disable the box collider so
 * BoxOpen starts once. BoxOpen steps the lid through three frames and scales the gem up, and only
 * then makes the gem clickable. Clicking the gem starts GemsMove, which launches each child
 * Collection's move 0.25 s after the previous one.
 */
using UnityEngine;
using System.Collections;

public class TreasureBox : MonoBehaviour
{
	/// <summary>
	/// Needs at least three frames, shown in order: index 0, then 1, then 2.
	/// </summary>
	public GameObject[] lids;
	public GameObject gem;
	public GameObject gemGlitter;	

	Collection[] _collection;

	// Use this for initialization
	void Start ()
	{
		UIEventListener.Get(gameObject).onClick += (GameObject go) => {
			StartCoroutine(BoxOpen());
			gameObject.collider2D.enabled = false;
			App.MgrAudio.Play("touch_blinking", false, 1f, 1f);
		};

		Collider2DEvent.Get (gameObject).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
			if (other.tag == "Player") {
				StartCoroutine(BoxOpen());
				gameObject.collider2D.enabled = false;
			}			
		};

		UIEventListener.Get (gem).onClick += (GameObject go) => {
			App.MgrAudio.Play ("item_click_3", false, 1f, 1f);
			gem.collider2D.enabled = false;
			App.MgrTool.TweenPress (gem, 0.2f, 1.2f);
			StartCoroutine (GemsMove ());
			gemGlitter.SetActive (false);
			DinosaurAnimation._instance.DinosaurHappy ();
		};
	}

	IEnumerator BoxOpen ()
	{
		yield return new WaitForSeconds (0.08f);
		App.MgrAudio.Play ("open_small_wood_box", false, 1f, 1f);
		lids [0].SetActive (false);
		lids [1].SetActive (true);

		yield return new WaitForSeconds (0.08f);
		lids [1].SetActive (false);
		lids [2].SetActive (true);

		yield return new WaitForSeconds (0.1f);
		gem.GetComponent<TweenScale> ().PlayForward ();

		yield return new WaitForSeconds (0.5f);
		// The gem becomes clickable 0.08 + 0.08 + 0.1 + 0.5 = 0.76 s after opening begins, once
		// its scale tween is under way.
		gem.collider2D.enabled = true;
		gemGlitter.SetActive (true);
	}

	IEnumerator GemsMove ()
	{		
		// Collections are gathered at click time from the gem and its children.
		_collection = gem.GetComponentsInChildren<Collection> ();

		yield return new WaitForSeconds (0.3f);
		for (int i = 0; i < _collection.Length; i++) {
			StartCoroutine (_collection [i].CollectionMove ());
			yield return new WaitForSeconds (0.25f);
		}
	}
}
