using UnityEngine;

/// <summary>
/// Hands the engine's visibility messages of its object on to the handlers that scripts add.
/// </summary>
public class VisibleEvent : MonoBehaviour
{
	public delegate void VisibleDelegate();

	public event VisibleDelegate Event_BecameVisible;
	public event VisibleDelegate Event_BecameInvisible;

	public static VisibleEvent Get(GameObject go)
	{
		VisibleEvent e = go.GetComponent<VisibleEvent>();
		return e ? e : go.AddComponent<VisibleEvent>();
	}

	void OnBecameVisible()
	{
		if (Event_BecameVisible != null)
			Event_BecameVisible();
	}

	void OnBecameInvisible()
	{
		if (Event_BecameInvisible != null)
			Event_BecameInvisible();
	}
}
