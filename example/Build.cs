// Helpers that make scene objects and prefabs, and the generic pass that fills the inspector fields that the scene
// leaves empty with blank stand-ins (art, sounds, widgets, panels, tweens), as the scene file would hold them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example
{
	static class Build
	{
		/// <summary>A GameObject under parent (a root when null) with these components, then these children.
		/// Parts: a Type (component), a GameObject (child), a string "tag:X" (tag) or "off" (inactive).</summary>
		public static GameObject Obj(string name, Transform parent, params object[] parts)
		{
			var go = new GameObject(name);
			if (parent != null) go.transform.parent = parent;
			foreach (object p in parts)
			{
				if (p is Type t) AddC(go, t);
				else if (p is GameObject c) c.transform.parent = go.transform;
				else if (p is string s && s.StartsWith("tag:")) go.tag = s.Substring(4);
				else if (p is string s2 && s2 == "off") go.SetActive(false);
				else if (p is Action<GameObject> a) a(go);
			}
			return go;
		}

		/// <summary>A prefab (an asset: no Awake/Update/Find until instantiated) built like Obj.</summary>
		public static GameObject Prefab(string name, params object[] parts)
		{
			GameObject go = Obj(name, null, parts);
			EngineHost.MakePrefab(go);
			return go;
		}

		/// <summary>A child object for use as a part of Obj/Prefab.</summary>
		public static GameObject Part(string name, params object[] parts) { return Obj(name, null, parts); }

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static Type TypeNamed(string name)
		{
			if (!types.TryGetValue(name, out Type t))
				types[name] = t = new[] { typeof(GameObject), typeof(UILabel), typeof(Engine) }.Select(a => a.Assembly)
					.SelectMany(a => a.GetTypes()).First(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
			return t;
		}

		/// <summary>Adds a component; a renderer gets a blank material of its own, as one made in the editor has.</summary>
		public static Component AddC(GameObject go, Type t)
		{
			Component c = go.AddComponent(t);
			if (c is Renderer r && r.sharedMaterial == null) r.sharedMaterial = new Material((Shader)null) { name = go.name };
			return c;
		}

		public static T Add<T>(GameObject go) where T : Component { T c = go.GetComponent<T>(); return c != null ? c : go.AddComponent<T>(); }

		/// <summary>Adds children by path with components, e.g. "stat_XP/txt_value:UILabel item:MeshRenderer,TweenScale" ("." is
		/// the root itself); tweens made here start disabled. Returns the root.</summary>
		public static GameObject Tree(GameObject root, string spec)
		{
			foreach (string item in spec.Split(new[] { ' ', '\n', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] pc = item.Split(':');
				Transform t = root.transform;
				if (pc[0] != ".")
					foreach (string n in pc[0].Split('/')) { Transform c = t.FindChild(n); t = c != null ? c : Obj(n, t).transform; }
				if (pc.Length > 1)
					foreach (string tn in pc[1].Split(','))
						if (t.gameObject.GetComponent(tn) == null) { Component c = AddC(t.gameObject, TypeNamed(tn)); if (c is UITweener tw) tw.enabled = false; }
			}
			return root;
		}

		/// <summary>Gives an Overlay (a pirate's or item's info box) its parts: name labels, life bar, hunger and morale.</summary>
		public static GameObject OverlayParts(GameObject go)
		{
			Overlay o = go.GetComponent<Overlay>() ?? go.AddComponent<Overlay>();
			Tree(go, "Hunger:UILabel,UISprite Morale:UILabel,UISprite Life:UISprite Nimi:UILabel Nimi2:UILabel");
			o.Hunger = go.transform.FindChild("Hunger").gameObject; o.Morale = go.transform.FindChild("Morale").gameObject;
			o.Life = go.transform.FindChild("Life").gameObject;
			o.Nimi = go.transform.FindChild("Nimi").GetComponent<UILabel>(); o.Nimi2 = go.transform.FindChild("Nimi2").GetComponent<UILabel>();
			o.Icons = new List<UISprite>();
			return go;
		}

		/// <summary>A blank art prefab that goes away by itself after a while (effects, particles).</summary>
		public static GameObject Effect(string name, float life = 2f)
		{
			GameObject go = Prefab(name, typeof(MeshRenderer));
			go.AddComponent<DestroyAfterSome>()._time = life;
			return go;
		}

		public static AudioClip Clip(string name, float length) { return new AudioClip(name, length); }
		public static SoundFile Sound(string name, float length) { return new SoundFile { CLIP = Clip(name, length) }; }

		// ---- the generic pass ----
		static bool Serialized(FieldInfo f) { return (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)); }

		/// <summary>Fills the empty inspector fields of the game's components on these objects (and their children):
		/// widgets, panels, tweens, cameras and other engine/plugin components become children named after the field;
		/// GameObjects become blank children; materials, textures and clips blank assets; empty lists of art get a few
		/// blank entries. Fields of the game's own component types are left to the scene.</summary>
		public static void Fill(IEnumerable<GameObject> roots)
		{
			foreach (GameObject root in roots.ToArray())
				foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
					if (mb.GetType().Assembly.GetName().Name == "Assembly-CSharp") FillFields(mb, mb.gameObject);
		}

		static void FillFields(object owner, GameObject go)
		{
			for (Type t = owner.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f)) continue;
					object v = f.GetValue(owner);
					Type ft = f.FieldType;
					if (typeof(Object).IsAssignableFrom(ft))
					{
						if (v as Object == null) { object blank = Blank(ft, f.Name, go); if (blank != null) f.SetValue(owner, blank); }
					}
					else if (ft.IsArray) { if (v == null) f.SetValue(owner, Array.CreateInstance(ft.GetElementType(), 0)); }
					else if (ft == typeof(string)) { if (v == null) f.SetValue(owner, ""); }
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
					{
						Type et = ft.GetGenericArguments()[0];
						if (v == null) { v = Activator.CreateInstance(ft); f.SetValue(owner, v); }
						var list = (IList)v;
						if (list.Count == 0 && (et == typeof(Texture2D) || et == typeof(Material) || et == typeof(AudioClip)))
							for (int i = 0; i < 8; i++) list.Add(Blank(et, f.Name + i, go));
					}
					else if (v == null && ft.IsClass && ft.GetCustomAttribute<SerializableAttribute>() != null && ft.Assembly.GetName().Name == "Assembly-CSharp"
						&& ft.GetConstructor(Type.EmptyTypes) != null)
					{
						v = Activator.CreateInstance(ft);
						f.SetValue(owner, v);
					}
					if (v != null && !(v is Object) && ft.IsClass && ft.Assembly.GetName().Name == "Assembly-CSharp" && ft.GetCustomAttribute<SerializableAttribute>() != null)
						FillFields(v, go);
				}
		}

		/// <summary>A blank stand-in of the field's type, or null when the scene must provide it.</summary>
		public static object Blank(Type type, string name, GameObject owner)
		{
			if (type == typeof(GameObject)) return Obj(name, owner.transform, typeof(MeshRenderer));
			if (type == typeof(Transform)) return Obj(name, owner.transform).transform;
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.Assembly.GetName().Name == "Assembly-CSharp" || type.IsAbstract) return type == typeof(UITweener) ? Obj(name, owner.transform, typeof(TweenAlpha)).GetComponent<TweenAlpha>() : null;
				GameObject child = Obj(name, owner.transform);
				if (typeof(MonoBehaviour).IsAssignableFrom(type) && !typeof(UIWidget).IsAssignableFrom(type) && type != typeof(UIPanel)) AddC(child, typeof(MeshRenderer));
				return AddC(child, type);
			}
			if (type == typeof(Material)) return new Material((Shader)null) { name = name };
			if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(32, 32) { name = name };
			if (type == typeof(AudioClip)) return Clip(name, 1f);
			return null;
		}
	}
}
