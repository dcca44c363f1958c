/*
 * SnowHeadMove reparents the grabbed snowball to snowHeadPoint and hides its own sprite. It
 * bounces spriteObject up 2 units and back down over 0.6 s while the snowball slides to the
 * point's origin, then hides the bounce sprite and starts the snowman's SnowmanShow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClampSnowHead : MonoBehaviour {

	//雪球头素材
	public GameObject spriteObject;
	//放置雪球的点
	public Transform snowHeadPoint;
	//雪人
	public Snowman _snowman;
	void Start () {
		
	}

	//雪球头被抓到动画
	public IEnumerator SnowHeadMove () {

		transform.SetParent (snowHeadPoint);
		gameObject.transform.localRotation = Quaternion.Euler (0, 0, 0);
		gameObject.GetComponent<SpriteRenderer> ().enabled = false;
		spriteObject.SetActive (true);
		App.MgrAudio.Play ("photo_slide", false, 1f, 1f);
		iTween.MoveBy (spriteObject, iTween.Hash ("y", 2f, "time", 0.3f, "easeType", iTween.EaseType.easeOutQuad));
		// The 0.6 s slide matches the combined 0.3 s rise and 0.3 s fall of the bounce.
		TweenPosition.Begin (gameObject, 0.6f, Vector2.zero);
		yield return new WaitForSeconds(0.3f);
		iTween.MoveBy (spriteObject, iTween.Hash ("y", -2f, "time", 0.3f, "easeType", iTween.EaseType.easeInCubic));
		yield return new WaitForSeconds(0.3f);
		spriteObject.SetActive (false);
		StartCoroutine (_snowman.SnowmanShow ());
	}
}
