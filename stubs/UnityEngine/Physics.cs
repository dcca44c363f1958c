// Stand-in for Unity's 2D physics components. Nothing is simulated: bodies keep the values they
// are given and forces add to the velocity; colliders and joints keep their settings.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode2D { Force, Impulse }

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

		/// <summary>A force changes the velocity by force / mass over one fixed step; an impulse by impulse / mass.</summary>
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			velocity += force / mass * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f);
		}

		public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode = ForceMode2D.Force)
		{
			AddForce(transform.rotation * (Vector3)relativeForce, mode);
		}

		public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
		{
			angularVelocity += torque / mass * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f);
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		internal readonly List<Collider2D> m_Ignored = new List<Collider2D>();
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public Vector2 center;
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		public Vector2 center;
	}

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

		public static bool GetIgnoreCollision(Collider2D a, Collider2D b) { return a.m_Ignored.Contains(b); }
	}

	public struct JointMotor2D
	{
		public float motorSpeed;
		public float maxMotorTorque;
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

	public class AnchoredJoint2D : Joint2D
	{
		public Vector2 anchor;
		public Vector2 connectedAnchor;
	}

	public class HingeJoint2D : AnchoredJoint2D
	{
		public bool useMotor;
		public bool useLimits;
		public JointMotor2D motor;
		public JointAngleLimits2D limits;
	}
}
