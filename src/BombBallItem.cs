/*
 * When a collider named "Nail" enters, spawns the bomb prefab under the grandparent, counts itself
 * in the parent BombBalls, plays a pop sound and destroys itself.
 */
using UnityEngine;
public class BombBallItem : MonoBehaviour 
{
	public GameObject bomb;
	void Start()
	{
		Collider2DEvent.Get (gameObject).Event_TriggerEnter2D += (go,other) => {
			if(other.name == "Nail")
			{
				GameObject obj = (GameObject)Instantiate(bomb,transform.position,Quaternion.identity);
				obj.transform.SetParent(transform.parent.parent);
				transform.GetComponentInParent<BombBalls>().BallNumAdd();
				App.MgrAudio.MultPlay("ballon_break", 1f, 1f);
				Destroy(gameObject);
			}
		};
	}

}
