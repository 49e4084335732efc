// Stand-in for UnityEngine's renderers, Material, Shader, Texture, Texture2D and Sprite: plain holders, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Renderer : Component
	{
		public bool enabled = true, castShadows, receiveShadows;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		Material[] shared = new Material[0];
		[NonSerialized] Material[] owned;
		public Material sharedMaterial { get => shared.Length > 0 ? shared[0] : null; set => sharedMaterials = new[] { value }; }
		public Material[] sharedMaterials { get => (Material[])shared.Clone(); set { shared = value ?? new Material[0]; owned = null; } }
		// as in Unity, reading material gives this renderer its own copy of the shared one
		public Material material
		{
			get { if (shared.Length == 0) sharedMaterial = new Material((Shader)null); return materials[0]; }
			set => materials = new[] { value };
		}
		public Material[] materials
		{
			get
			{
				if (owned == null || owned.Length != shared.Length)
				{
					owned = new Material[shared.Length];
					for (int i = 0; i < shared.Length; i++) owned[i] = shared[i] == null ? null : new Material(shared[i]) { name = shared[i].name + " (Instance)" };
					shared = (Material[])owned.Clone();
				}
				return owned;
			}
			set { shared = value ?? new Material[0]; owned = (Material[])shared.Clone(); }
		}
		/// <summary>
		/// True whenever enabled and active, whereas Unity reports whether any camera actually
		/// renders it.
		/// </summary>
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		/// <summary>
		/// A box at the transform position sized by its lossy scale, not the world bounds of the
		/// drawn geometry as in Unity.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		public List<Vector3> positions = new List<Vector3>();
		public float startWidth = 1f, endWidth = 1f;
		public Color startColor = Color.white, endColor = Color.white;
		public bool useWorldSpace = true;
		public void SetVertexCount(int count)
		{
			while (positions.Count < count) positions.Add(Vector3.zero);
			if (positions.Count > count) positions.RemoveRange(count, positions.Count - count);
		}
		public void SetPosition(int index, Vector3 p) { if (index >= positions.Count) SetVertexCount(index + 1); positions[index] = p; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f, startWidth = 1f, endWidth = 1f;
		public bool autodestruct;
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always returns a new shader named as asked, one per call, where Unity returns null for a
		/// name it cannot find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	// keeps colours, floats and textures by property name
	public class Material : Object
	{
		public Shader shader;
		public int renderQueue;
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>(), scales = new Dictionary<string, Vector2>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			name = source.name; shader = source.shader; renderQueue = source.renderQueue;
			colors = new Dictionary<string, Color>(source.colors); floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets); scales = new Dictionary<string, Vector2>(source.scales);
		}
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
		public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
		/// <summary>
		/// Only true for names set on this material or copied from its source; Unity checks the
		/// properties the shader declares.
		/// </summary>
		public bool HasProperty(string n) => colors.ContainsKey(n) || floats.ContainsKey(n) || textures.ContainsKey(n);
		public void SetColor(string n, Color c) => colors[n] = c;
		public Color GetColor(string n) => colors.TryGetValue(n, out Color c) ? c : Color.white;
		public void SetFloat(string n, float f) => floats[n] = f;
		public float GetFloat(string n) => floats.TryGetValue(n, out float f) ? f : 0f;
		public void SetVector(string n, Vector4 v) => SetColor(n, v);
		public Vector4 GetVector(string n) => GetColor(n);
		public void SetTexture(string n, Texture t) => textures[n] = t;
		public Texture GetTexture(string n) => textures.TryGetValue(n, out Texture t) ? t : null;
		public void SetTextureOffset(string n, Vector2 v) => offsets[n] = v;
		public Vector2 GetTextureOffset(string n) => offsets.TryGetValue(n, out Vector2 v) ? v : Vector2.zero;
		public void SetTextureScale(string n, Vector2 v) => scales[n] = v;
		public Vector2 GetTextureScale(string n) => scales.TryGetValue(n, out Vector2 v) ? v : Vector2.one;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode;
		public int anisoLevel = 1;
	}

	// pixel data kept in memory
	public class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.format = format;
			Resize(width, height);
		}
		public override int width { get; set; }
		public override int height { get; set; }
		public bool Resize(int w, int h)
		{
			width = Math.Max(w, 0); height = Math.Max(h, 0);
			pixels = new Color[width * height];
			return true;
		}
		public bool Resize(int w, int h, TextureFormat f, bool mipmap) { format = f; return Resize(w, h); }
		int Index(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Repeat) { x = ((x % width) + width) % width; y = ((y % height) + height) % height; }
			else { x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1); }
			return y * width + x;
		}
		public Color GetPixel(int x, int y) => pixels.Length == 0 ? Color.clear : pixels[Index(x, y)];
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
		public Color[] GetPixels() => (Color[])pixels.Clone();
		public Color[] GetPixels(int x, int y, int w, int h)
		{
			var r = new Color[w * h];
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j * w + i] = GetPixel(x + i, y + j);
			return r;
		}
		public void SetPixels(Color[] c) { Array.Copy(c, pixels, Math.Min(c.Length, pixels.Length)); }
		public void SetPixels(int x, int y, int w, int h, Color[] c)
		{
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) SetPixel(x + i, y + j, c[j * w + i]);
		}
		public Color32[] GetPixels32() => Array.ConvertAll(pixels, c => (Color32)c);
		public void SetPixels32(Color32[] c) => SetPixels(Array.ConvertAll(c, p => (Color)p));
		/// <summary>
		/// Does nothing, since pixels live only in this array and reads already see each SetPixel;
		/// Unity uploads them to the GPU here.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public Vector2 pivot;
		public float pixelsPerUnit = 100f;
		/// <summary>
		/// Centered on the origin whatever the pivot; Unity offsets the center by the pivot, so
		/// only a centered pivot matches.
		/// </summary>
		public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
			=> new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
	}
}
