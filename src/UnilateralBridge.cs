/*
 * Sets the board's physics and plays sound cues from four trigger hooks. While a Player is inside
 * m_Trigger, the board's mass is 10000 instead of 5, which makes it hard to move. Layer-8 entries
 * into downTrigger or rotTrigger share the counter num, which is never reset, and their sounds
 * play only once it passes 2, so the first two entries are silent.
 */
using UnityEngine;

public class UnilateralBridge : MonoBehaviour 
{
	public GameObject m_Trigger;
	public Rigidbody2D board;

	public GameObject downTrigger;
	public GameObject rotTrigger;
	int num;

	void Start()
	{
		Collider2DEvent.Get(m_Trigger).Event_TriggerEnter2D += (go,other) =>
		{
			if(other.tag == "Player")
			{
				board.mass = 10000f;
			}
		};

		Collider2DEvent.Get(m_Trigger).Event_TriggerExit2D += (go,other) =>
		{
			if(other.tag == "Player")
			{
				board.mass = 5f;
			}
		};

		Collider2DEvent.Get(downTrigger).Event_TriggerEnter2D += (go,other) =>
		{
			if(other.name == "CarWall")
			{
				App.MgrAudio.Play("collide_2");
			}

			if(other.gameObject.layer == 8)
			{
				num++;
				if(num > 2)
					App.MgrAudio.Play("collide_1");
			}

		};

		Collider2DEvent.Get(rotTrigger).Event_TriggerEnter2D += (go,other) =>
		{
			if(other.gameObject.layer == 8)
			{
				num++;
				if(num > 2)
					App.MgrAudio.Play("rotate_down");
			}
		};

		Collider2DEvent.Get(rotTrigger).Event_TriggerExit2D += (go,other) =>
		{
			if(other.gameObject.layer == 8)
			{
				App.MgrAudio.Play("rotate_up");
			}
		};
	}
}
