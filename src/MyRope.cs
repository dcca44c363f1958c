/*
 * Draws a line through this object's child links each frame. Breaking the rope unhinges one link
 * and moves the links after it into a new object with its own MyRope.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyRope : MonoBehaviour {
	private LineRenderer lineRend;
	public List<Transform> chains;
	public float width=0.3f;
	public int order=40;
	private bool active;
	// Use this for initialization
	void Start () {
		RopeCreat();
	}

	void RopeCreat()
	{
		chains = new List<Transform> ();
		// Link order follows the child order in the hierarchy.
		foreach (Transform item in transform) {
			chains.Add(item);
		}   
		lineRend = GetComponent<LineRenderer>();
		lineRend.sortingOrder = order;
		lineRend.SetWidth (width, width);
		lineRend.SetVertexCount (chains.Count);
		active = true;
	}

	// Update is called once per frame
	void Update () {
		if (active) {
			for(int i=0;i<chains.Count;i++)
			{
				lineRend.SetPosition(i,chains[i].position);
			}
		}
	}

	public void BreakRope(int pointnum)
	{
		active = false;
		// pointnum needs a link on each side.
		chains[pointnum].GetComponent<HingeJoint2D>().enabled = false;
		chains[pointnum-1].rigidbody2D.AddForce(Vector2.up * 1000f);
		chains[pointnum+1].rigidbody2D.AddForce(-Vector2.up * 800f);

		Split (pointnum+1);
	}

	void Split(int num)
	{
		GameObject go = new GameObject ("NewPart");
		for (int i=num; i<chains.Count; i++) {
			chains[i].parent = go.transform;
		}      
		LineRenderer l = go.AddComponent<LineRenderer> ();
		l.material = lineRend.material;
		// Rebuilds this rope from the children left behind. For example, with 10 links broken at
		// 4, links 5–9 move away and this rope keeps 0–4. It also sets active back to true.
		RopeCreat();
		// The new rope runs its own Start, which picks up the LineRenderer added above.
		MyRope newRope = go.AddComponent<MyRope> ();
		newRope.order = order;
	}
}
