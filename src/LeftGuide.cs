/*
 * Places a guide button near the bottom-left of the screen and shows it when the player enters
 * this trigger. A second trigger then fades the button out and hides the guide.
 */
using UnityEngine;

public class LeftGuide : MonoBehaviour {
	public GameObject button;
	bool onPress;
	public GameObject disappearTrigger;
	// Use this for initialization
	void Start () {
		// Gives the bottom-left screen corner in world space on the z = 0 plane.
		Vector3 m = Camera.main.ScreenToWorldPoint (new Vector3 (0, 0, -Camera.main.transform.position.z));
		button.transform.position = m + new Vector3 (2.2f, 2f, 0f);
		Collider2DEvent.Get (this.gameObject).Event_TriggerEnter2D += (GameObject go, Collider2D other) =>{
			if (other.tag=="Player" ) {
				// Each trigger turns itself off on first use, so the show-then-hide sequence runs
				// once.
				this.gameObject.collider2D.enabled=false;
				LeftGuideButtonShow();
				disappearTrigger.collider2D.enabled=true;

			} 
		};


		Collider2DEvent.Get (disappearTrigger).Event_TriggerEnter2D += (GameObject go, Collider2D other) =>{
			if (other.tag=="Player" ) {
				disappearTrigger.collider2D.enabled=false;
				LeftButtonDisappear();

			} 
		};

	}

	void LeftGuideButtonShow()
	{
		TweenAlpha.Begin (button, 0.5f, 1f);
		button.collider2D.enabled=true;
		onPress=true;
	}

	void LeftButtonDisappear()
	{
		TweenAlpha.Begin(button, 0.5f, 0f);
		// Waits out the 0.5 s fade before deactivating.
		App.MgrTool.YieldMethod(0.5f,delegate() {
			this.gameObject.SetActive(false);
		});
	}
}
