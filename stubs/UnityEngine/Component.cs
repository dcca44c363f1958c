// Stand-in for Unity's Component, Behaviour and MonoBehaviour: the shortcuts of Unity 4, Invoke,
// coroutines and print, all run by the stand-in's loop (Host).
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

		/// <summary>
		/// Any string is compared here; Unity reports an error for a tag that is not defined in the
		/// project.
		/// </summary>
		public bool CompareTag(string t) { return m_GameObject.tag == t; }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			m_GameObject.SendMessage(methodName, value, options);
		}

		// Unity 4 shortcuts.
		public Rigidbody2D rigidbody2D { get { return m_GameObject.rigidbody2D; } }
		public Collider2D collider2D { get { return m_GameObject.collider2D; } }
		public Renderer renderer { get { return m_GameObject.renderer; } }
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (value == m_Enabled) return;
				m_Enabled = value;
				if (this is MonoBehaviour mb && gameObject.activeInHierarchy && mb.m_Awake)
					Host.Call(mb, value ? "OnEnable" : "OnDisable", null);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awake;
		internal bool m_Started;

		public static void print(object message) { Debug.Log(message); }

		public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Host.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Host.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Host.CancelInvoke(this, methodName); }
		public bool IsInvoking(string methodName) { return Host.IsInvoking(this, methodName); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			return Host.StartCoroutine(this, (IEnumerator)Host.Call(this, methodName, value), methodName);
		}
		public void StopCoroutine(string methodName) { Host.StopCoroutines(this, c => c.m_Name == methodName); }
		public void StopAllCoroutines() { Host.StopCoroutines(this, c => true); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal string m_Name;
		internal readonly System.Collections.Generic.Stack<IEnumerator> m_Stack = new System.Collections.Generic.Stack<IEnumerator>();
		internal double m_WakeTime;
		internal Coroutine m_WaitFor;
		internal bool m_Done;
	}
}
