/*
 * When a Player enters this trigger, drops each stone 0.5 s apart by making it non-kinematic and
 * cheers the dinosaur. After 5 s it turns the trigger back on and resets every stone, kinematic,
 * to its saved start position, so the effect can repeat.
 */
using UnityEngine;
using System.Collections;

public class TitleFallStone : MonoBehaviour 
{
	public GameObject[] stones;
	Vector3[] stonesPos;
	public TitleFollow _TitleFollow;

	void Start()
	{
		stonesPos = new Vector3[stones.Length];
		for(int i = 0;i < stonesPos.Length;i++)
		{
			stonesPos[i] = stones[i].transform.localPosition;
		}

		Collider2DEvent.Get(gameObject).Event_TriggerEnter2D += (go,other) =>
		{
			if(other.tag == "Player")
			{
				gameObject.collider2D.enabled = false;
				StartCoroutine(StonesFalling());
				_TitleFollow.TitleDinosaurHappy();
			}
		};
	}

	IEnumerator StonesFalling()
	{
		for(int i = 0;i < stones.Length;i++)
		{			
			stones[i].rigidbody2D.isKinematic = false;
			yield return new WaitForSeconds(0.5f);
		}

		yield return new WaitForSeconds(5f);
		gameObject.collider2D.enabled = true;
		
		for(int i = 0;i < stones.Length;i++)
		{
			stones[i].transform.localPosition = stonesPos[i];
			stones[i].rigidbody2D.isKinematic = true;
		}
	}
}
