/*
 * While visible, plays smoke and bursts slag every 5 s, starting 0.5 s in. When invisible, it
 * stops all of it.
 */
using UnityEngine;

public class Volcano : MonoBehaviour {
	public ParticleSystem smokeParticle;
	public ParticleSystem  slagParticle;

	void Start () {
		VisibleEvent.Get (this.gameObject).Event_BecameVisible += () =>{
			smokeParticle.Play();
			InvokeRepeating("SlagShow",0.5f,5f);
		};
		VisibleEvent.Get (this.gameObject).Event_BecameInvisible += () =>{
			smokeParticle.Stop();
			// Cancelling on every hide keeps repeated visibility changes from stacking repeats.
			CancelInvoke("SlagShow");
			slagParticle.Stop();
		}; 
	}

	private void SlagShow()
	{
		slagParticle.Play ();
	}
}
