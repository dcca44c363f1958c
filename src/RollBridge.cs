/*
 * When a Player-tagged collider enters this object's trigger, turns the trigger off so it fires
 * once, plays a sound, makes the dinosaur happy, and rotates each bridge piece in turn to its
 * angle, 0.4 s apart, before handing every piece to physics.
 */
using UnityEngine;
using System.Collections;

public class RollBridge : MonoBehaviour 
{
	public GameObject[] m_bridge;
	/// <summary>
	/// Z angles in degrees matched by index with m_bridge, so the array must be at least as long.
	/// </summary>
	public int[] m_angle;
	
	void Start()
	{
		Collider2DEvent.Get(gameObject).Event_TriggerEnter2D += (go,other) =>
		{
			if(other.tag == "Player")
			{
				gameObject.collider2D.enabled = false;

				StartCoroutine(OpenBridge());
				App.MgrAudio.Play("bridge_hit");
				DinosaurAnimation._instance.DinosaurHappy();
			}
		};
	}

	IEnumerator OpenBridge()
	{
		for(int i = 0;i < m_bridge.Length;i++)
		{
			TweenRotation.Begin(m_bridge[i],0.4f,Quaternion.Euler(0f,0f,m_angle[i]));
			App.MgrAudio.MultPlay("switch_plastic");
			yield return new WaitForSeconds(0.4f);
		}

		yield return new WaitForSeconds(0f);
		for(int i = 0;i < m_bridge.Length;i++)
			m_bridge[i].rigidbody2D.isKinematic = false;
	}

	void ShowBridge()
	{
		for(int i = 0;i < m_bridge.Length;i++)
		{
			m_bridge[i].transform.localRotation = Quaternion.Euler(0f,0f,m_angle[i]);
		}
	}
}
