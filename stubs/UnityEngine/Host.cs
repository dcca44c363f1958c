// The engine stand-in's own loop: the part of Unity that, as the host, keeps the scene's objects
// and steps them frame by frame (Awake, Start, FixedUpdate, Update, LateUpdate, Invoke,
// coroutines, delayed destroys), loads scenes through builders the host registers, and clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static class Host
	{
		class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
			public float rate;
		}

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Invocation> s_Invokes = new List<Invocation>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
		static List<MonoBehaviour> s_Pending;
		static double s_Time;

		/// <summary>Raised when a level is loaded, with its name, before its builder runs.</summary>
		public static event Action<string> LevelLoaded;

		/// <summary>Raised when an audio source starts playing.</summary>
		public static event Action<AudioSource> SoundPlayed;

		internal static void Played(AudioSource source) { SoundPlayed?.Invoke(source); }

		/// <summary>Empties the scene and sets the clock, the screen and the input back.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray()) go.m_Destroyed = true;
			foreach (MonoBehaviour mb in s_Behaviours) mb.m_Destroyed = true;
			s_Objects.Clear(); s_Behaviours.Clear(); s_Invokes.Clear(); s_Coroutines.Clear(); s_Destroys.Clear();
			s_Scenes.Clear(); s_Pending = null; LevelLoaded = null; SoundPlayed = null;
			s_Time = 0; Time.time = 0; Time.frameCount = 0; Time.timeScale = 1;
			Application.loadedLevelName = ""; Application.systemLanguage = SystemLanguage.English;
			Input.anyKeyDown = false; Screen.width = 1024; Screen.height = 768;
		}

		/// <summary>The builder makes the named scene's objects when the level is loaded.</summary>
		public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }

		/// <summary>
		/// Runs <paramref name="build"/> as a scene load does: the behaviours it adds wake once all
		/// of them are made and their fields set.
		/// </summary>
		public static void Build(Action build)
		{
			bool outer = s_Pending == null;
			if (outer) s_Pending = new List<MonoBehaviour>();
			try { build(); }
			finally
			{
				if (outer)
				{
					List<MonoBehaviour> woken = s_Pending;
					s_Pending = null;
					foreach (MonoBehaviour mb in woken) Wake(mb);
				}
			}
		}

		/// <summary>Steps frames until <paramref name="seconds"/> of game time have passed.</summary>
		public static void Run(float seconds)
		{
			double end = s_Time + seconds - 1e-6;
			while (s_Time < end) Step();
		}

		/// <summary>One frame of Time.deltaTime seconds.</summary>
		public static void Step()
		{
			s_Time += Time.deltaTime;
			Time.time = (float)s_Time;
			Time.frameCount++;

			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Started && Runs(mb))
				{
					mb.m_Started = true;
					if (Call(mb, "Start", null) is IEnumerator e) StartCoroutine(mb, e, "Start");
				}
			// FixedUpdate runs exactly once in each Step here, whatever fixedDeltaTime holds,
			// unlike Unity, which runs it zero or more times per frame at fixedDeltaTime
			// intervals.
			Phase("FixedUpdate");
			Phase("Update");
			foreach (Invocation inv in s_Invokes.ToArray())
			{
				if (inv.owner.m_Destroyed) { s_Invokes.Remove(inv); continue; }
				if (inv.due > s_Time + 1e-6 || !s_Invokes.Contains(inv)) continue;
				if (inv.rate < 0f) s_Invokes.Remove(inv); else inv.due += inv.rate;
				Call(inv.owner, inv.method, null);
			}
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (!c.m_Done && c.m_WakeTime <= s_Time + 1e-6 && (c.m_WaitFor == null || c.m_WaitFor.m_Done)) Advance(c);
			Phase("LateUpdate");
			Input.anyKeyDown = false;

			foreach (KeyValuePair<Object, double> d in s_Destroys.ToArray())
				if (d.Value <= s_Time + 1e-6)
				{
					s_Destroys.Remove(d);
					DestroyNow(d.Key);
				}
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.m_Destroyed && mb.m_Awake && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		static void Phase(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Started && Runs(mb)) Call(mb, message, null);
		}

		internal static IEnumerable<GameObject> Objects() { return s_Objects.ToArray(); }
		internal static void Register(GameObject go) { s_Objects.Add(go); }

		internal static void Added(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			s_Behaviours.Add(mb);
			if (s_Pending != null) s_Pending.Add(mb);
			else if (mb.gameObject.activeInHierarchy) Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || mb.m_Awake || !mb.gameObject.activeInHierarchy) return;
			mb.m_Awake = true;
			Call(mb, "Awake", null);
			if (mb.enabled && !mb.m_Destroyed) Call(mb, "OnEnable", null);
		}

		internal static void ActiveChanged(GameObject go, bool active)
		{
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
			{
				if (!active && mb.m_Awake && mb.enabled) { Call(mb, "OnDisable", null); StopCoroutines(mb, c => true); }
				if (active && s_Pending == null && mb.gameObject.activeInHierarchy)
				{
					if (!mb.m_Awake) Wake(mb);
					else if (mb.enabled) Call(mb, "OnEnable", null);
				}
			}
		}

		/// <summary>Calls a message method found by name on the class or its bases, public or not.</summary>
		internal static object Call(MonoBehaviour mb, string name, object value)
		{
			Type type = mb.GetType();
			string key = type.FullName + ":" + name;
			if (!s_Methods.TryGetValue(key, out MethodInfo m))
			{
				for (Type t = type; m == null && t != null; t = t.BaseType)
					foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (candidate.Name == name && candidate.GetParameters().Length <= 1 && (m == null || candidate.GetParameters().Length == (value == null ? 0 : 1)))
							m = candidate;
				s_Methods[key] = m;
			}
			if (m == null) return null;
			ParameterInfo[] ps = m.GetParameters();
			// An exception thrown by a message method is rethrown with its own stack and ends the
			// whole Step here, unlike Unity, which logs the exception and goes on calling the
			// other scripts.
			try
			{
				return m.Invoke(mb, ps.Length == 0 ? null : new[] { value ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) });
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
		{
			s_Invokes.Add(new Invocation { owner = mb, method = method, due = s_Time + time, rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			s_Invokes.RemoveAll(i => i.owner == mb && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour mb, string method)
		{
			return s_Invokes.Exists(i => i.owner == mb && i.method == method);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
		{
			Coroutine c = new Coroutine { m_Owner = mb, m_Name = name };
			c.m_Stack.Push(routine);
			s_Coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (c.m_Owner == mb && which(c)) { c.m_Done = true; s_Coroutines.Remove(c); }
		}

		static void Advance(Coroutine c)
		{
			c.m_WaitFor = null;
			while (c.m_Stack.Count > 0)
			{
				if (c.m_Owner.m_Destroyed || c.m_Done) break;
				IEnumerator top = c.m_Stack.Peek();
				if (!top.MoveNext()) { c.m_Stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
				if (y is Coroutine other) { c.m_WaitFor = other; c.m_WakeTime = 0; return; }
				// null resumes on the next frame.
				c.m_WakeTime = s_Time + (y is WaitForSeconds w ? w.m_Seconds : 1e-5);
				return;
			}
			c.m_Done = true;
			s_Coroutines.Remove(c);
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_Destroys.Add(new KeyValuePair<Object, double>(obj, s_Time + t));
		}

		static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform) DestroyNow(child.gameObject);
				foreach (Component c in go.m_Components.ToArray()) DestroyNow(c);
				go.transform.SetParent(null, false);
				go.m_Destroyed = true;
				s_Objects.Remove(go);
				return;
			}
			if (obj is MonoBehaviour mb)
			{
				if (mb.m_Awake && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable", null);
				if (mb.m_Awake) Call(mb, "OnDestroy", null);
				StopCoroutines(mb, c => true);
				CancelInvoke(mb, null);
				s_Behaviours.Remove(mb);
			}
			obj.m_Destroyed = true;
			if (obj is Component comp && !(obj is Transform)) comp.gameObject.m_Components.Remove(comp);
		}

		internal static void LoadLevel(string name)
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.transform.parent == null && !go.m_KeepOnLoad) DestroyNow(go);
			s_Destroys.RemoveAll(d => d.Key.m_Destroyed);
			Application.loadedLevelName = name;
			LevelLoaded?.Invoke(name);
			if (s_Scenes.TryGetValue(name, out Action build)) Build(build);
		}

		/// <summary>Clones the object with its children and components, as Instantiate does.</summary>
		internal static GameObject Clone(GameObject original, Vector3? position, Quaternion? rotation)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = null;
			Build(() =>
			{
				clone = CloneTree(original, null, map);
				clone.name = original.name + "(Clone)";
				clone.transform.position = position ?? original.transform.position;
				clone.transform.rotation = rotation ?? original.transform.rotation;
				foreach (KeyValuePair<object, object> pair in map)
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), map);
			});
			return clone;
		}

		static GameObject CloneTree(GameObject original, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(original.name) { tag = original.tag, layer = original.layer };
			go.m_Active = original.m_Active;
			go.transform.SetParent(parent, false);
			go.transform.localPosition = original.transform.localPosition;
			go.transform.localRotation = original.transform.localRotation;
			go.transform.localScale = original.transform.localScale;
			map[original] = go;
			map[original.transform] = go.transform;
			foreach (Component c in original.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = go;
				if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
				map[c] = copy;
			}
			// Components join the object only now, so that the clone's Awake sees copied fields.
			foreach (Component c in original.m_Components)
				if (map.TryGetValue(c, out object copy) && !(c is Transform)) { go.m_Components.Add((Component)copy); }
			foreach (Transform child in original.transform) CloneTree(child.gameObject, go.transform, map);
			foreach (Component c in go.m_Components) Added(c);
			return go;
		}

		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Every field of a class in this stub's own assembly is copied, serialized or
					// not, unlike Unity's Instantiate, which copies only public or
					// [SerializeField] fields. For other classes this check follows Unity's
					// serialization rule.
					bool serialized = t.Assembly == typeof(Host).Assembly
						|| (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized;
					if (serialized && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						f.SetValue(to, Remap(f.GetValue(from), map));
				}
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string || value.GetType().IsValueType) return value;
			if (map.TryGetValue(value, out object mapped)) return mapped;
			if (value is Object) return value;
			if (value is Array a)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			if (value.GetType().IsSerializable)
			{
				object copy = Activator.CreateInstance(value.GetType(), true);
				CopyFields(value, copy, value.GetType(), map);
				return copy;
			}
			return value;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		/// <summary>
		/// deltaTime is a plain settable value that the loop adds to the clock as it is, and
		/// timeScale scales nothing here. In Unity, deltaTime is read-only and is scaled by
		/// timeScale.
		/// </summary>
		public static float deltaTime { get; set; } = 0.02f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}

	public enum SystemLanguage { Chinese, English, ChineseSimplified, ChineseTraditional, Unknown }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		/// <summary>Set by the host.</summary>
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		public static void LoadLevel(string name) { Host.LoadLevel(name); }
	}

	public static class Input
	{
		/// <summary>Set by the host for one frame; the loop clears it after the frame's updates.</summary>
		public static bool anyKeyDown { get; set; }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
	}

	public static class Resources
	{
		/// <summary>Art and sound files are not shipped: a blank asset named by its path.</summary>
		public static T Load<T>(string path) where T : Object
		{
			// An asset is always returned here, even for a path that names nothing, unlike Unity,
			// which returns null when no asset is found.
			T asset = (T)Activator.CreateInstance(typeof(T), true);
			asset.name = path;
			return asset;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		/// <summary>
		/// Draws nothing here, unlike Unity, which draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color)) { }
	}

	/// <summary>Editor drawing: draws nothing here.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Host.Objects())
				{
					Camera c = go.GetComponent<Camera>();
					if (c && c.enabled && go.activeInHierarchy && go.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		float HalfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

		/// <summary>
		/// The camera is always treated as orthographic and its rotation is ignored here, unlike
		/// Unity, which projects through the camera's full transform and projection type.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / HalfWidth * Screen.width / 2f + Screen.width / 2f,
				(p.y - c.y) / orthographicSize * Screen.height / 2f + Screen.height / 2f, p.z - c.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) / (Screen.width / 2f) * HalfWidth,
				c.y + (p.y - Screen.height / 2f) / (Screen.height / 2f) * orthographicSize, c.z + p.z);
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
}
