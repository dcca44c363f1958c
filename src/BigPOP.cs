/*
 * A bubble that carries the player's car. Touching a free car parents it to the bubble and starts
 * a squash-and-drop tween. Touching water or terrain pops the bubble and lets the car go, and
 * touching another bubble pops that one. While carrying, the bubble is renamed and its recovery
 * trigger is armed. That trigger's first hit restores the start pose, name and collider.
 */
using UnityEngine;
using System.Collections;

public class BigPOP : MonoBehaviour {
	private GameObject m_BaseCar;
	private Animator popAnim;
	public GameObject recoveyTrigger;
	private Vector3 popPos,popScale;

	void Start () {
		popAnim = this.GetComponent<Animator> ();
		popPos = this.transform.position;
		popScale = this.transform.localScale;
		TweenPosition tp = this.gameObject.GetComponent<TweenPosition> ();
		Collider2DEvent.Get (this.gameObject).Event_TriggerEnter2D += (GameObject go, Collider2D other) =>{
			
			if (other.tag == "Player") {
				// A car that already has a parent, such as one held by another bubble, is ignored.
				if(other.transform.parent!= null) return;
				tp.enabled = false;
				StartCoroutine(POPTween());

				// Other bubbles only pop objects named BigPOP, so this rename spares a bubble that
				// is carrying a car until recovery renames it.
				this.gameObject.name = "POP";
				m_BaseCar = other.gameObject;
				m_BaseCar.transform.parent = this.transform;
				m_BaseCar.rigidbody2D.isKinematic=true;
				TweenPosition.Begin(m_BaseCar,0.4f,new Vector2(-0.9f,-0.9f));
				TweenScale.Begin(m_BaseCar,0.5f,new Vector2(0.9f,0.9f));

				recoveyTrigger.collider2D.enabled = true;

			}
			if (other.tag == "Water" || other.tag == "Terrain") {
				this.gameObject.collider2D.enabled=false;
				popAnim.Play ("BigPOPAnimation");
				App.MgrAudio.Play("big_bubble_pop");
				App.MgrTool.YieldMethod(0.5f, delegate() {
					this.gameObject.SetActive(false);
				});

				// A bubble that never picked a car up has none to let go.
				if (m_BaseCar == null) return;
				TweenScale.Begin(m_BaseCar,0.5f, Vector2.one);
				
				m_BaseCar.transform.parent = null;

				m_BaseCar.rigidbody2D.isKinematic=false;
				m_BaseCar = null;
			}
			if (other.name == "BigPOP") {
				other.collider2D.enabled=false;
				other.GetComponent<Animator>().Play ("BigPOPAnimation");
				App.MgrAudio.Play("big_bubble_pop");
				App.MgrTool.YieldMethod(0.5f, delegate() {
					other.gameObject.SetActive(false);
				});
			}
		};

		Collider2DEvent.Get (recoveyTrigger).Event_TriggerEnter2D += (GameObject go, Collider2D other) =>{
			// This reacts to any collider and then switches itself off, so it resets the bubble
			// once per pickup.
			recoveyTrigger.collider2D.enabled = false;
			this.transform.position = popPos;
			this.transform.localScale = popScale;
			this.gameObject.name = "BigPOP";
			tp.enabled = true;
			popAnim.Play ("BigPOPIdleAnimation");
			this.gameObject.collider2D.enabled=true;
			this.gameObject.SetActive(true);
			
		}; 
	}

	IEnumerator POPTween()
	{
		// Timeline from pickup: squash at 0.3 s, downward push at 0.48 s, then two wobbles, ending
		// at unit scale after about 0.78 s.
		yield return new WaitForSeconds(0.3f);
		App.MgrAudio.Play("bubble_click2");
		TweenScale.Begin(this.gameObject,0.15f,new Vector2(1.1f,0.7f));
		yield return new WaitForSeconds(0.18f);
		rigidbody2D.AddForce(Vector2.up * -5000f);
		rigidbody2D.gravityScale = 0.2f;
		TweenScale.Begin(this.gameObject,0.15f,new Vector2(0.95f,1.15f));
		yield return new WaitForSeconds(0.15f);
		TweenScale.Begin(this.gameObject,0.15f,new Vector2(1.05f,0.95f));
		yield return new WaitForSeconds(0.15f);
		TweenScale.Begin(this.gameObject,0.15f,new Vector2(1f,1f));
	}



}
