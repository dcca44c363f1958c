/*
 * Lets the Player car poke a cluster of child balls: entering the trigger starts the car's poke
 * sequence, and leaving ends it and disables the trigger. The cluster is destroyed once no
 * children remain or BallNumAdd has counted six balls.
 */
using UnityEngine;
public class BombBalls : MonoBehaviour 
{
	private DrillCar _drillCar;
	private int ballNum;


	void Start()
	{
		Collider2DEvent.Get (gameObject).Event_TriggerEnter2D += (go,other) => {
			if(other.tag == "Player")
			{
				// _drillCar is set only here, so the exit handler and BallNumAdd depend on a
				// Player entry having come first.
				_drillCar = other.GetComponent<DrillCar>();
				StartCoroutine(_drillCar.CarPokeBallGoing());

				DinosaurAnimation._instance.DinosaurHappy();
			}
		};
		Collider2DEvent.Get (gameObject).Event_TriggerExit2D += (go,other) => {
			if(other.tag == "Player")
			{
				StartCoroutine(_drillCar.CarPokeBallFinsh());
				collider2D.enabled = false;
				App.MgrTool.YieldMethod(2.2f,()=>{
					if(transform.childCount > 0)
					{
						collider2D.enabled = true;
					}else{
						Destroy(gameObject);
					}
				});
			}
		};
	}

	public void BallNumAdd()
	{
		ballNum ++;
		if(ballNum >= 6)
		{
			StartCoroutine(_drillCar.CarPokeBallFinsh());
			collider2D.enabled = false;
			App.MgrTool.YieldMethod(2.2f,()=>{
				Destroy(gameObject);
			});
		}
	}
}
