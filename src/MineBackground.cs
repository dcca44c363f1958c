/*
 * Drives every mine cart horizontally at speed in direction dic. A cart named MineCar entering the
 * start trigger sets dic to 1, and the end trigger sets it to -1. The rail loop sound follows the
 * visibility of mineCar[1], so the array needs at least two entries.
 */
using UnityEngine;

public class MineBackground : MonoBehaviour {

	public GameObject startTrigger;
	public GameObject endTrigger;
	public GameObject[] mineCar;

	public int speed;
	int dic=1;
	// Use this for initialization
	void Start () {

		VisibleEvent.Get (mineCar [1]).Event_BecameVisible += () =>{
			App.MgrAudio.Play("rail_truck_loop",true,0.5f,1);
		};
		VisibleEvent.Get (mineCar [1]).Event_BecameInvisible += () =>{
			App.MgrAudio.Stop("rail_truck_loop");
		}; 

		Collider2DEvent.Get (startTrigger).Event_TriggerEnter2D += (GameObject go, Collider2D other) =>{
			if (other.name=="MineCar") {
				dic= 1;
			} 
		};

		Collider2DEvent.Get (endTrigger).Event_TriggerEnter2D += (GameObject go, Collider2D other) =>{
			if (other.name =="MineCar") {
				dic= -1;
			} 
		};

	}

	void FixedUpdate()
	{
		for(int i=0;i<mineCar.Length;i++)
		{
			// Keeps the current vertical velocity so gravity still acts. For example, speed 3 with
			// dic -1 gives x velocity -3.
			mineCar[i].rigidbody2D.velocity=new Vector2(speed*dic,mineCar[i].rigidbody2D.velocity.y);
		}
	}

}
