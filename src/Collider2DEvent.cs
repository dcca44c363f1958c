/*
 * Relays Unity's 2D trigger and collision callbacks for its object to C# events, and passes the
 * object along so that one handler can serve several objects. Scripts reach it through Get, which
 * adds the component on first use and returns the existing one after that, so every subscriber on
 * an object shares one relay. When no handler is attached, a callback does nothing.
 */
using UnityEngine;

/// <summary>
/// Hands the engine's trigger and collision messages of its object on to the handlers that
/// scripts add, with the object itself as go.
/// </summary>
public class Collider2DEvent : MonoBehaviour
{
	/// <summary>
	/// go is always the object that carries this relay. The other party to the contact arrives as
	/// the second argument.
	/// </summary>
	public delegate void TriggerDelegate(GameObject go, Collider2D other);
	public delegate void CollisionDelegate(GameObject go, Collision2D other);

	public event TriggerDelegate Event_TriggerEnter2D;
	public event TriggerDelegate Event_TriggerExit2D;
	public event TriggerDelegate Event_TriggerStay2D;
	public event CollisionDelegate Event_ColliderEnter2D;
	public event CollisionDelegate Event_ColliderExit2D;

	public static Collider2DEvent Get(GameObject go)
	{
		Collider2DEvent e = go.GetComponent<Collider2DEvent>();
		return e ? e : go.AddComponent<Collider2DEvent>();
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (Event_TriggerEnter2D != null)
			Event_TriggerEnter2D(gameObject, other);
	}

	void OnTriggerExit2D(Collider2D other)
	{
		if (Event_TriggerExit2D != null)
			Event_TriggerExit2D(gameObject, other);
	}

	void OnTriggerStay2D(Collider2D other)
	{
		if (Event_TriggerStay2D != null)
			Event_TriggerStay2D(gameObject, other);
	}

	void OnCollisionEnter2D(Collision2D other)
	{
		if (Event_ColliderEnter2D != null)
			Event_ColliderEnter2D(gameObject, other);
	}

	void OnCollisionExit2D(Collision2D other)
	{
		if (Event_ColliderExit2D != null)
			Event_ColliderExit2D(gameObject, other);
	}
}
