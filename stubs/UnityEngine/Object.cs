// Stand-in for UnityEngine.Object: identity, name, null-equality of destroyed objects, Instantiate/Destroy/Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string objName = "";
		internal bool destroyed;
		public HideFlags hideFlags;

		public virtual string name { get { return objName; } set { objName = value ?? ""; } }
		public int GetInstanceID() { return id; }
		public override int GetHashCode() { return id; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		// ---- Instantiate ----
		public static Object Instantiate(Object original) { return Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }

		static Object Clone(Object original, Vector3? pos, Quaternion? rot)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject root = original is GameObject g ? g : original is Component c ? c.gameObject : null;
			if (root == null)
			{
				Type t = original.GetType();
				// For an object outside any GameObject, MemberwiseClone makes a shallow copy, so
				// reference-type fields such as lists stay shared with the original, where Unity
				// copies the serialized data into the new object.
				Object copy = t.GetConstructor(new[] { t }) != null ? (Object)Activator.CreateInstance(t, new object[] { original }) : (Object)original.MemberwiseClone();
				copy.id = ++nextId;
				copy.destroyed = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(root, map);
			clone.transform.position = pos ?? root.transform.position;
			clone.transform.rotation = rot ?? root.transform.rotation;
			clone.name = root.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component src) CopyFields(src, (Component)pair.Value, map);
			EngineHost.Register(clone);
			EngineHost.AwakeTree(clone);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, false);
			go.tag = src.tag; go.layer = src.layer; go.activeSelfValue = src.activeSelfValue;
			go.transform.CopyLocal(src.transform);
			map[src] = go;
			foreach (Component c in src.components)
			{
				Component copy = c is Transform ? go.transform : (Component)Activator.CreateInstance(c.GetType(), true);
				if (!(c is Transform)) { copy.gameObjectValue = go; go.components.Add(copy); }
				map[c] = copy;
			}
			foreach (Transform child in src.transform.children.ToArray())
			{
				GameObject cc = CloneTree(child.gameObject, map);
				cc.transform.parentValue = go.transform;
				go.transform.children.Add(cc.transform);
			}
			return go;
		}

		// Unity copies the serialized state: public / [SerializeField] fields (every field of the engine's and plugins' own components).
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			bool all = src.GetType().Assembly.GetName().Name != "Assembly-CSharp";
			for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (NotSerialized(f) || f.DeclaringType == typeof(Transform)) continue;
					if (!all && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (!CopyValue(f.GetValue(src), f.FieldType, map, 0, out object v)) continue;
					f.SetValue(dst, v);
				}
		}

		static bool NotSerialized(FieldInfo f) { return f.IsDefined(typeof(NonSerializedAttribute), false); }

		static bool CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = v;
			if (v == null || v is string || type.IsPrimitive || type.IsEnum) return true;
			if (v is Object o) { if (map.TryGetValue(o, out Object m)) result = m; return true; }
			if (v is Delegate || depth > 7) return false;
			if (v is Array arr)
			{
				Type et = type.GetElementType();
				Array na = Array.CreateInstance(et, arr.Length);
				for (int i = 0; i < arr.Length; i++) if (CopyValue(arr.GetValue(i), et, map, depth + 1, out object e)) na.SetValue(e, i);
				result = na; return true;
			}
			Type vt = v.GetType();
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = vt.GetGenericArguments()[0];
				IList nl = (IList)Activator.CreateInstance(vt);
				foreach (object item in (IList)v) nl.Add(CopyValue(item, et, map, depth + 1, out object e) ? e : null);
				result = nl; return true;
			}
			if (vt.IsValueType) return true;
			if (vt.GetCustomAttribute<SerializableAttribute>() == null || (vt.Namespace ?? "").StartsWith("System")) return false;
			object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt);
			for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!NotSerialized(f) && CopyValue(f.GetValue(v), f.FieldType, map, depth + 1, out object e)) f.SetValue(copy, e);
			result = copy; return true;
		}

		// ---- Destroy ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (t <= 0f) EngineHost.QueueDestroy(obj);
			else EngineHost.Delay(t, () => EngineHost.QueueDestroy(obj));
		}
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) EngineHost.DestroyNow(obj); }
		/// <summary>
		/// The flag is ignored and the object is always destroyed, unlike Unity, which refuses to
		/// destroy an asset unless allowDestroyingAssets is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.dontDestroy = true;
		}

		// ---- Find ----
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in EngineHost.AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.components) if (type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	}
}
