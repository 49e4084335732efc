// Stand-in for UnityEngine.Resources: text files under src/Assets/Resources load as TextAssets; art and prefabs that
// are not there load as blank placeholders of the asked type, named after the path (the same object for the same path).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] textExtensions = { ".xml", ".txt", ".bytes", ".json", ".csv", ".html", ".htm", ".yaml" };
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static string root;

		/// <summary>The Resources folder: found by walking up from the working directory, then from the program's folder,
		/// to the folder holding src/Assets/Resources. Settable.</summary>
		public static string Root
		{
			get
			{
				if (root != null) return root;
				foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
					for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					{
						string r = Path.Combine(d.FullName, "src", "Assets", "Resources");
						if (Directory.Exists(r)) return root = r;
					}
				return root = Path.Combine(Directory.GetCurrentDirectory(), "Resources");
			}
			set { root = value; cache.Clear(); }
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			if (cache.TryGetValue(key, out Object o) && o) return o;
			string file = textExtensions.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
			if (file != null && type.IsAssignableFrom(typeof(TextAsset))) o = Text(file);
			else if (type == typeof(Object) || type == typeof(TextAsset)) o = null;
			else o = Placeholder(Path.GetFileName(path), type);
			if (o != null) cache[key] = o;
			return o;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		public static Object[] LoadAll(string path, Type type)
		{
			string dir = Path.Combine(Root, path);
			// Any type a TextAsset cannot be assigned to gives an empty array here, where Unity
			// loads whatever assets of that type the folder holds.
			if (!type.IsAssignableFrom(typeof(TextAsset)) || !Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => textExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
				.OrderBy(f => f, StringComparer.Ordinal).Select(f => (Object)Text(f)).ToArray();
		}

		/// <summary>
		/// Does nothing, unlike Unity, which frees the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object asset) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		static TextAsset Text(string file) { return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllText(file)); }

		static Object Placeholder(string name, Type type)
		{
			Object o;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var go = new GameObject(name);
				EngineHost.MakePrefab(go);
				return type == typeof(GameObject) ? go : (Object)go.AddComponent(type);
			}
			if (typeof(Texture).IsAssignableFrom(type)) o = new Texture2D(32, 32);
			else if (type == typeof(Sprite)) o = Sprite.Create(new Texture2D(32, 32), new Rect(0f, 0f, 32f, 32f), new Vector2(0.5f, 0.5f));
			else if (type == typeof(Material)) o = new Material((Shader)null);
			else o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Reports done and full progress from the start, unlike Unity, where the operation
		/// completes over later frames.
		/// </summary>
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
	}
}
