/*
 * Counts rolling stones pushed into a goal trigger and, once stoneNum of them are inside, ends the
 * stage. The stone trigger lowers the bulldozer's blade when a Player enters it not facing left,
 * and raises the blade on exit. The count trigger adds on entry and subtracts on exit, so the
 * count tracks stones currently inside. At the goal both triggers switch off and whichever of arm,
 * airplane or mine car is assigned plays its ending; with none assigned, only a delayed hit sound
 * plays.
 */
using UnityEngine;

public class PushStone : MonoBehaviour
{
	public GameObject stoneTrigger;
	public GameObject countTrigger;
	public int stoneNum;
	private int count = 0;
	public GameObject arm;
	public GameObject airplane;
	public GameObject baffle;
	public MineCar _mineCar;
	/// <summary>
	/// Stored on stoneTrigger entry; the exit and goal handlers use it.
	/// </summary>
	private BulldozerCar _bulldozerCar;
	public GameObject board;

	public DinosaurBlue _dinosaurBlue;

	// Use this for initialization
	void Start ()
	{
		if (board != null) {
			VisibleEvent.Get (board).Event_BecameVisible += () => {
				App.MgrAudio.Play ("helicopters_loop", true, 0.7f, 0.7f); 
			};
			
			VisibleEvent.Get (board).Event_BecameInvisible += () => {
				App.MgrAudio.Stop ("helicopters_loop"); 
			};		
		}


		Collider2DEvent.Get (stoneTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {			
			if (other.tag == "Player") {
				_bulldozerCar = other.GetComponent<BulldozerCar> ();
				// A bulldozer entering while reversing keeps its blade up.
				if (_bulldozerCar._CarDirection == BaseCar.CarDirection.Left) {
					return;
				}
				_bulldozerCar.CarWorkStart ();
			}			
		};

		Collider2DEvent.Get (stoneTrigger).Event_TriggerExit2D += delegate(GameObject go, Collider2D other) {			
			if (other.tag == "Player") {
				_bulldozerCar.CarWorkEnd ();
			}			
		};
		
		Collider2DEvent.Get (countTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
			if (other.tag == "RollStone") {
				count += 1;
				//大石头滚动时会有回声
				if (count%2==0) {
					App.MgrAudio.MultPlay ("drag-rocks_4", 1, 1);
				}

				if (count >= stoneNum) {
					stoneTrigger.SetActive (false);
					countTrigger.SetActive (false); 
					// The blade is raised here directly because the trigger is switched off while
					// the car may still be inside it.
					_bulldozerCar.CarWorkEnd ();

					if (arm != null) {
						ArmUp ();
					}
					if (airplane != null) {
						AirplaneUp ();
					}
					if (_mineCar != null) {
						_mineCar.MineCarLeave ();
						// Each ending removes this object after its animation: 5 s for the arm, 7
						// s for the airplane, 6 s here.
						Destroy (gameObject, 6f);
					}

					if (arm == null && airplane == null && _mineCar == null) {
						App.MgrTool.YieldMethod (0.3f, () => {
							App.MgrAudio.Play ("stone_hit", false, 1, 1);
						});
					}

					App.MgrAudio.Stop ("rolling_stone_loop");
					
				}
			}
		};
		
		Collider2DEvent.Get (countTrigger).Event_TriggerExit2D += delegate(GameObject go, Collider2D other) {
			if (other.tag == "RollStone") {
				count -= 1;
			}
		};			
		
	}

	void ArmUp ()
	{
		baffle.SetActive (true);
		MyTween.RotationPlay (arm, 4f, Quaternion.Euler (new Vector3 (0, 0, -45)), UITweener.Method.EaseIn, UITweener.Style.Once, 0.5f);
		Destroy (gameObject, 5f);
		App.MgrTool.YieldMethod (1f, () => {
			App.MgrAudio.Play ("machines-gears_up", false, 1, 0.8f);
		});
	}

	void AirplaneUp ()
	{
		_dinosaurBlue.DriveAnimationPlay ();
		baffle.SetActive (true);
		// The airplane flies to (18, 12) over 7 s; this object is destroyed at the same moment.
		MyTween.PositionPlay (airplane, 7, new Vector2 (18, 12), UITweener.Method.EaseInOut);
		Destroy (gameObject, 7f);
	}
}
