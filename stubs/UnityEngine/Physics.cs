// Stand-in for Unity's 2D physics components. Nothing is simulated: bodies keep the values they
// are given and forces add to the velocity; colliders and joints keep their settings.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public float mass = 1f;
		public float gravityScale = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool isKinematic;
		public bool fixedAngle;
		public Vector2 centerOfMass;

		/// <summary>A force changes the velocity by force / mass over one fixed step.</summary>
		public void AddForce(Vector2 force)
		{
			velocity += force / mass * Time.fixedDeltaTime;
		}

		public void AddRelativeForce(Vector2 relativeForce)
		{
			AddForce(transform.rotation * (Vector3)relativeForce);
		}

		public void AddTorque(float torque)
		{
			angularVelocity += torque / mass * Time.fixedDeltaTime;
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		internal readonly List<Collider2D> m_Ignored = new List<Collider2D>();
	}

	public class BoxCollider2D : Collider2D { }

	public class PolygonCollider2D : Collider2D { }

	public class Collision2D
	{
		public Collider2D collider;
		public Collision2D(Collider2D collider) { this.collider = collider; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody2D rigidbody { get { return collider.rigidbody2D; } }
	}

	public static class Physics2D
	{
		public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true)
		{
			a.m_Ignored.Remove(b); b.m_Ignored.Remove(a);
			if (ignore) { a.m_Ignored.Add(b); b.m_Ignored.Add(a); }
		}
	}

	public struct JointAngleLimits2D
	{
		public float min;
		public float max;
	}

	public class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody;
	}

	public class HingeJoint2D : Joint2D
	{
		public JointAngleLimits2D limits;
	}
}
