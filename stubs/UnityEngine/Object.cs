// Stand-in for Unity's UnityEngine.Object and GameObject: named objects that compare equal to
// null once destroyed, components on game objects, active flags, tags and messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_Destroyed;
		string m_Name = "";

		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		// A component made with new rather than by AddComponent has no game object: null, as in Unity.
		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed || o is Component c && c.m_GameObject == null; }

		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) && IsNull(b)) return ReferenceEquals(a, b) || ReferenceEquals(a, null) || ReferenceEquals(b, null);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		/// <summary>Destroys at the end of the frame, or once <paramref name="t"/> seconds have passed.</summary>
		public static void Destroy(Object obj, float t = 0f)
		{
			if (!IsNull(obj)) Host.ScheduleDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go) go.transform.root.gameObject.m_KeepOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			GameObject go = original as GameObject ?? ((Component)original).gameObject;
			return Host.Clone(go, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject go = original as GameObject ?? ((Component)original).gameObject;
			return Host.Clone(go, position, rotation);
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_Active = true;
		internal bool m_KeepOnLoad;
		readonly Transform m_Transform;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Host.Register(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_Active; } }
		public bool activeInHierarchy
		{
			get { return m_Active && !m_Destroyed && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Compares the string only, so an undefined tag just gives false, while Unity reports an
		/// error for a tag that is not defined.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		public void SetActive(bool value)
		{
			if (value == m_Active) return;
			bool was = activeInHierarchy;
			m_Active = value;
			if (was != activeInHierarchy) Host.ActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			Host.Added(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			foreach (T c in GetComponentsInChildren<T>()) return c;
			return default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			Collect(this, list, includeInactive, true);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> list, bool includeInactive, bool top)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components)
				if (!c.m_Destroyed && c is T t) list.Add(t);
			for (int i = 0; i < go.transform.childCount; i++)
				Collect(go.transform.GetChild(i).gameObject, list, includeInactive, false);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null && !(c is Object o && !o)) return c;
			}
			return default(T);
		}

		/// <summary>Calls the named method on every behaviour of this object, with the one argument or with none.</summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// The options argument is ignored, so a message that no behaviour handles passes
			// silently, where Unity logs an error under RequireReceiver.
			if (!activeInHierarchy) return;
			foreach (Component c in m_Components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_Destroyed) Host.Call(mb, methodName, value);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject go in Host.Objects())
					if (go.activeInHierarchy && go.transform.parent == null && go.name == parts[0])
					{
						Transform t = go.transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			foreach (GameObject go in Host.Objects())
				if (go.activeInHierarchy && go.name == name) return go;
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Host.Objects())
				if (go.activeInHierarchy && go.tag == tag) return go;
			return null;
		}

		// Unity 4 shortcuts.
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
	}
}
