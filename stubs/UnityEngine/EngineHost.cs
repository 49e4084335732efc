// The engine's frame loop (not a Unity type): the host builds the scene and calls Tick; it runs Awake/Start/Update,
// FixedUpdate with the physics step, coroutines, Invoke, LateUpdate and end-of-frame destroys as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		/// <summary>Raised at the end of the frame in which Application.LoadLevel was called, with the level's name.</summary>
		public static Action<string> LevelRequested;
		/// <summary>Raised by Application.Quit.</summary>
		public static Action QuitRequested;
		/// <summary>Exceptions thrown by game callbacks (also logged); Unity logs them and goes on.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();
		/// <summary>Unity's Script Execution Order (a project setting): behaviours of a type listed here run each event before (below 0) or after (above 0) the others.</summary>
		public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>(), toAwake = new List<MonoBehaviour>();
		static MonoBehaviour[] byOrder;   // the behaviours in ExecutionOrder, sorted again only after the list changes
		static readonly List<Object> toDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Timer> timers = new List<Timer>();
		static bool loading;
		static float fixedAccumulator;
		internal static string pendingLevel;

		internal class Timer { public MonoBehaviour owner; public string method; public float at, rate; public Action action; }

		// ---- scene ----
		/// <summary>The scene's objects without a parent (prefabs made with MakePrefab excluded).</summary>
		public static GameObject[] RootObjects() { return AllObjects().Where(g => g.transform.parent == null).ToArray(); }
		internal static IEnumerable<GameObject> AllObjects() { return objects.Where(g => !g.destroyed && !g.transform.root.gameObject.isAsset); }
		internal static void Register(GameObject go) { foreach (Transform t in go.transform.AllInTree()) objects.Add(t.gameObject); }

		/// <summary>Takes a GameObject (and its children) out of the scene, as a prefab asset for Instantiate: no Awake, Update or Find.</summary>
		public static void MakePrefab(GameObject go) { go.isAsset = true; }

		/// <summary>Starts a new level: destroys every object not kept by DontDestroyOnLoad, and holds back Awake until EndLevel.</summary>
		public static void BeginLevel(string name, int index)
		{
			foreach (GameObject g in RootObjects()) if (!g.dontDestroy) DestroyNow(g);
			Application.loadedLevelName = name;
			Application.loadedLevel = index;
			Time.timeSinceLevelLoad = 0f;
			loading = true;
		}
		/// <summary>Runs Awake/OnEnable of everything built since BeginLevel (Start comes at the next Tick).</summary>
		public static void EndLevel() { loading = false; FlushAwake(); }

		/// <summary>Drops every object without callbacks and resets Time, Input and pending requests.</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
			objects.Clear(); behaviours.Clear(); byOrder = null; toAwake.Clear(); toDestroy.Clear(); coroutines.Clear(); timers.Clear(); Errors.Clear();
			loading = false; fixedAccumulator = 0f; pendingLevel = null;
			Time.Reset(); Input.Reset();
		}

		// ---- frame ----
		public static void Tick(float dt)
		{
			if (dt < 0f) dt = 0f;
			Time.Advance(dt);
			FlushAwake();
			for (int pass = 0; pass < 10; pass++)
			{
				MonoBehaviour[] starting = behaviours.Where(b => !b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy).ToArray();
				if (starting.Length == 0) break;
				foreach (MonoBehaviour b in starting) { if (b.started || b.destroyed) continue; b.started = true; CallLife(b, "Start"); }
			}
			fixedAccumulator += Time.deltaTime;
			float frameDelta = Time.deltaTime;
			// At most 50 fixed steps run per Tick, and any time left over stays in the accumulator
			// for later Ticks; Unity instead limits a long frame through Time.maximumDeltaTime.
			for (int n = 0; fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f && n < 50; n++)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Each("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
			}
			Time.deltaTime = frameDelta;
			Each("Update");
			RunTimers();
			foreach (Coroutine c in coroutines.ToArray()) if (!c.done && c.Ready(false)) c.Step();
			Each("LateUpdate");
			foreach (Coroutine c in coroutines.ToArray()) if (!c.done && c.Ready(true)) c.Step();
			while (toDestroy.Count > 0) { Object o = toDestroy[0]; toDestroy.RemoveAt(0); DestroyNow(o); }
			Input.EndFrame();
			PlayerPrefs.Flush();
			if (pendingLevel != null)
			{
				string level = pendingLevel; pendingLevel = null;
				if (LevelRequested != null) LevelRequested(level); else Debug.Log("LoadLevel(" + level + "): no host handler");
			}
		}

		static void Each(string method)
		{
			foreach (MonoBehaviour b in byOrder ?? (byOrder = behaviours.OrderBy(x => ExecutionOrder.TryGetValue(x.GetType(), out int o) ? o : 0).ToArray()))
				if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) CallLife(b, method);
		}

		static void RunTimers()
		{
			foreach (Timer t in timers.ToArray())
			{
				for (int n = 0; n < 10 && t.at <= Time.time && timers.Contains(t); n++)
				{
					if (t.owner != null && t.owner.destroyed) { timers.Remove(t); break; }
					if (t.rate > 0f) t.at += t.rate; else timers.Remove(t);
					if (t.action != null) { t.action(); continue; }
					MethodInfo m = FindMethod(t.owner.GetType(), t.method, null);
					if (m == null) Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.method + " couldn't be called.");
					else Call(t.owner, m, m.GetParameters().Length == 0 ? null : new object[1]);
				}
			}
		}

		internal static void AddTimer(MonoBehaviour owner, string method, float delay, float rate, Action action)
		{
			timers.Add(new Timer { owner = owner, method = method, at = Time.time + Math.Max(0f, delay), rate = rate, action = action });
		}
		internal static void Delay(float t, Action a) { AddTimer(null, null, t, -1f, a); }

		// ---- life cycle ----
		internal static void Awaken(Component c)
		{
			if (!(c is MonoBehaviour b) || b.awoken) return;
			if (loading) { if (!toAwake.Contains(b)) toAwake.Add(b); return; }
			b.awoken = true;
			behaviours.Add(b); byOrder = null;
			CallLife(b, "Awake");
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) CallLife(b, "OnEnable");
		}
		static void FlushAwake()
		{
			while (toAwake.Count > 0 && !loading)
			{
				MonoBehaviour b = toAwake[0]; toAwake.RemoveAt(0);
				if (!b.destroyed && b.gameObject.activeInHierarchy) Awaken(b);
			}
		}
		internal static void AwakeTree(GameObject root)
		{
			foreach (Transform t in root.transform.AllInTree())
				if (t.gameObject.activeInHierarchy) foreach (Component c in t.gameObject.components.ToArray()) Awaken(c);
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (was == now || go.destroyed) return;
			Walk(go.transform, now);
		}
		static void Walk(Transform t, bool now)
		{
			foreach (Component c in t.gameObject.components.ToArray())
			{
				if (!(c is MonoBehaviour b) || b.destroyed) continue;
				if (now) { if (!b.awoken) Awaken(b); else if (b.enabled) CallLife(b, "OnEnable"); }
				else
				{
					if (b.awoken && b.enabled) CallLife(b, "OnDisable");
					foreach (Coroutine co in coroutines.Where(x => x.owner == b).ToArray()) co.Finish();
				}
			}
			foreach (Transform ch in t.children.ToArray()) if (ch.gameObject.activeSelf) Walk(ch, now);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b is MonoBehaviour m && m.awoken && !m.destroyed && m.gameObject.activeInHierarchy) CallLife(m, m.enabled ? "OnEnable" : "OnDisable");
		}

		// ---- destroy ----
		internal static void QueueDestroy(Object o) { if (!toDestroy.Contains(o)) toDestroy.Add(o); }
		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject go)
			{
				Transform[] tree = go.transform.AllInTree().ToArray();
				foreach (Transform t in tree) foreach (Component c in t.gameObject.components.ToArray()) Retire(c);
				foreach (Transform t in tree) { t.gameObject.destroyed = true; objects.Remove(t.gameObject); foreach (Component c in t.gameObject.components) c.destroyed = true; }
				if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
			}
			else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (o is Component c) { Retire(c); c.destroyed = true; c.gameObject.components.Remove(c); }
			else o.destroyed = true;
		}
		static void Retire(Component c)
		{
			if (!(c is MonoBehaviour b) || b.destroyed) return;
			if (b.awoken)
			{
				if (b.enabled && b.gameObject.activeInHierarchy) CallLife(b, "OnDisable");
				CallLife(b, "OnDestroy");
			}
			foreach (Coroutine co in coroutines.Where(x => x.owner == b).ToArray()) co.Finish();
			timers.RemoveAll(t => t.owner == b);
			behaviours.Remove(b); byOrder = null;
			toAwake.Remove(b);
		}

		// ---- reflection ----
		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
		static MethodInfo[] Methods(Type type, string name)
		{
			if (methodCache.TryGetValue((type, name), out MethodInfo[] found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
						&& !list.Any(k => k.GetParameters().Select(p => p.ParameterType).SequenceEqual(m.GetParameters().Select(p => p.ParameterType)))));
			return methodCache[(type, name)] = list.ToArray();
		}
		/// <summary>The method a message or Invoke of this name calls: one taking the value if it fits, else one without parameters.</summary>
		internal static MethodInfo FindMethod(Type type, string name, object value)
		{
			MethodInfo[] ms = Methods(type, name);
			return ms.FirstOrDefault(m => m.GetParameters().Length == 1 && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
				?? ms.FirstOrDefault(m => m.GetParameters().Length == 0)
				?? (value == null ? ms.FirstOrDefault() : null);
		}
		static void CallLife(MonoBehaviour b, string name)
		{
			MethodInfo m = Methods(b.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m != null) Call(b, m, null);
		}
		internal static void Call(MonoBehaviour b, MethodInfo m, object[] args)
		{
			if (args != null && args[0] == null && m.GetParameters()[0].ParameterType.IsValueType) args[0] = Activator.CreateInstance(m.GetParameters()[0].ParameterType);
			object r;
			try { r = m.Invoke(b, args); }
			catch (TargetInvocationException e) { Report(e.InnerException ?? e); return; }
			if (r is IEnumerator e2 && !b.destroyed) b.StartCoroutine(e2);
		}
		internal static void Report(Exception e) { Errors.Add(e); Debug.LogException(e); }

		internal static Type FindType(string name)
		{
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
				?? AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } }).FirstOrDefault(t => t.Name == name);
		}
	}
}
