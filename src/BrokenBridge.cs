/*
 * Makes a bridge of stones fall when the player enters its trigger. The trigger switches itself
 * off and starts one of two coroutines that release the stones one at a time; one of them also
 * fades the stones and hides them. If recoveryTrigger is set, the stones' start positions are
 * recorded. Entering recoveryTrigger stops any running drop, turns the bridge trigger back on and
 * restores every stone. The two triggers alternate: each one disables itself and enables the
 * other.
 */
using UnityEngine;
using System.Collections;

public class BrokenBridge : MonoBehaviour {
	
	public int torque;
	public GameObject[] stones;
	/// <summary>
	/// Filled only when recoveryTrigger is set, with one entry per stone in the same order as
	/// stones.
	/// </summary>
	private Vector2[] stonesPos;	// 每块石头一开始的位置
	public GameObject recoveryTrigger;
	public bool isDisappear = true;
    public float dropGap = 0.5f;
    public float scale = 0.95f;
	public float fadeTime = 1f;

	void Start () {
		Collider2DEvent.Get(gameObject).
			Event_TriggerEnter2D += (GameObject go, Collider2D other) =>
		{
			if(other.tag == "Player")
			{
				gameObject.collider2D.enabled = false;
                if (isDisappear)
                {
                    StartCoroutine(StonesDropDisappear());
                }
                else
                {
                    StartCoroutine(StonesDrop());
                }
				if (recoveryTrigger != null)
				{
					recoveryTrigger.collider2D.enabled = true;
				}
			}
		};
		
		// Without a recoveryTrigger the bridge falls only once and stonesPos stays null.
		if (recoveryTrigger == null) return;
		
		stonesPos = new Vector2[stones.Length];
		for (int ii = 0; ii < stonesPos.Length; ii++)
		{
			stonesPos[ii] = stones[ii].transform.localPosition;
		}
		
		Collider2DEvent.Get(recoveryTrigger).
			Event_TriggerEnter2D += (GameObject go, Collider2D other) =>
		{
			if(other.tag == "Player")
			{
				recoveryTrigger.collider2D.enabled = false;
				// A drop that still runs stops here, or it would drop or hide the rebuilt stones.
				StopAllCoroutines();
				gameObject.collider2D.enabled = true;
				
				for (int ii = 0; ii < stones.Length; ii++)
				{
					// Puts back layer 10 in place of the 9 set by the drop, and makes the stone
					// kinematic again so it holds its place.
					stones[ii].layer = 10;
					stones[ii].transform.localPosition = stonesPos[ii];
                    stones[ii].transform.localRotation = Quaternion.EulerAngles(0, 0, 0);
                    stones[ii].transform.localScale = Vector3.one;
					stones[ii].rigidbody2D.isKinematic = true;
					TweenAlpha fade = stones[ii].GetComponent<TweenAlpha>();
					if (fade != null) fade.enabled = false;
					stones[ii].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
					stones[ii].SetActive(true);
				}
			}
		};
	}

    /// <summary>
    /// Each stone first shrinks to scale, then waits dropGap before it falls. With 6 stones and a
    /// dropGap of 0.5, the last stone falls 0.5 + 6 × 0.5 = 3.5 s after entry. All stones are
    /// hidden fadeTime after the last one starts fading.
    /// </summary>
    IEnumerator StonesDropDisappear()
    {
        yield return new WaitForSeconds(dropGap);
        for (int ii = 0; ii < stones.Length; ii++)
        {
            stones[ii].transform.localScale = Vector3.one * scale;
            yield return new WaitForSeconds(dropGap);
            stones[ii].rigidbody2D.isKinematic = false;
            // The int overload gives -10 to 9, scaled by torque.
            stones[ii].rigidbody2D.AddTorque(Random.Range(-10, 10) * torque);
            TweenAlpha.Begin(stones[ii], fadeTime, 0);
			stones[ii].layer = 9;
			// The crack sound plays on stones 0, 3, 6 and so on.
			if(ii%3 == 0)
			{
				App.MgrAudio.MultPlay("rock_crack",1f,1f);
			}
        }
		yield return new WaitForSeconds(fadeTime);
		for (int ii = 0; ii < stones.Length; ii++)
		{
			stones[ii].SetActive(false);
		}
    }
    /// <summary>
    /// Same timing as above, but the stones are not faded or hidden, and a random creak plays for
    /// each stone.
    /// </summary>
    IEnumerator StonesDrop()
    {
        yield return new WaitForSeconds(dropGap);
        for (int ii = 0; ii < stones.Length; ii++)
        {
            stones[ii].transform.localScale = Vector3.one * scale;
            yield return new WaitForSeconds(dropGap);
            stones[ii].rigidbody2D.isKinematic = false;
            stones[ii].rigidbody2D.AddTorque(Random.Range(-10, 10) * torque);
			stones[ii].layer = 9;
			string[] metallicAudio = {"metal_creak_1","metal_creak_2","metal_creak_3","metal_creak_4"};
			App.MgrAudio.RandomPlay(metallicAudio,false);
        }
    }
}
