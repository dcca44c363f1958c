/*
 * Two trigger reactions. When the dinosaur passes the smoke trigger it sneezes, and the trigger
 * switches itself off for 1.5 s so that one pass causes one sneeze. If the object has its own
 * collider, a looping gas sound also plays while a Player is inside it.
 */
using UnityEngine;

public class DirtyGas : MonoBehaviour
{
	public GameObject m_Trigger;

	// Use this for initialization
	void Start ()
	{
		// 烟雾
		Collider2DEvent.Get (m_Trigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
			if (other.name == "Dinosaur") {
				DinosaurAnimation._instance.DinosaurSneeze ();
				m_Trigger.collider2D.enabled = false;
				App.MgrTool.YieldMethod (1.5f, () =>
				{
					m_Trigger.collider2D.enabled = true;
				});
			}
		};

		// 气泡怪
		if(gameObject.collider2D == null)
		{
			return;
		}
		Collider2DEvent.Get (gameObject).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
			if (other.tag == "Player") {
				App.MgrAudio.Play ("gas_release_loop", true, 0.5f, 0.8f);
			}			
		};

		Collider2DEvent.Get (gameObject).Event_TriggerExit2D += delegate(GameObject go, Collider2D other) {
			if (other.tag == "Player") {
				App.MgrAudio.Stop ("gas_release_loop");
			}			
		};
	}
}
