/*
 * Shows or hides a target object as this object's renderer enters or leaves any camera's view, and
 * prefixes its name with a visibility marker. In Start it moves under a shared "Visible Root" so
 * that hiding the target, by default its former parent, leaves this object active.
 */
using UnityEngine;

public class VisibleRange : MonoBehaviour
{
	public GameObject _Target;

	public static Transform VisibleRoot;
	string m_StartName;

	// Use this for initialization
	void Start ()
	{
		m_StartName = name;

		// The first instance to start creates the shared root; later ones reuse it.
		if (!VisibleRoot) 
		{
			VisibleRoot = new GameObject("Visible Root").transform;
		}
		if(!_Target && transform.parent)
		{
			// 自动设置物体的父物体 
			 _Target = transform.parent.gameObject;
		}
		// Reparenting must come after the parent is captured as the default target.
		transform.parent = VisibleRoot;

		// Hides the target at once if it starts out of view, since OnBecameInvisible would not
		// fire for it.
		if(!renderer.isVisible && _Target)
		{
			_Target.SetActive(false);
		}

		if (renderer.isVisible) 
		{
			name = "( 0 0 )   " + m_StartName;
		}
		else
		{
			name = "( -  - )   " + m_StartName;
		}
	}

	void OnBecameVisible()
	{
		if(_Target)
		{
			_Target.SetActive(true);
		}
		if (renderer.isVisible) 
		{
			name = "( 0 0 )   " + m_StartName;
		}
		else
		{
			name = "( -  - )   " + m_StartName;
		}
	}

	void OnBecameInvisible()
	{
		if(_Target)
		{
			_Target.SetActive(false);
		}

		if (renderer.isVisible) 
		{
			name = "( 0 0 )   " + m_StartName;
		}
		else
		{
			name = "( -  - )   " + m_StartName;
		}
	}

	void OnDrawGizmosSelected() 
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(renderer.bounds.center, renderer.bounds.size);
	}
}
