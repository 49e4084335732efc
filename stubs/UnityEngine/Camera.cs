// Stand-in for UnityEngine's Camera, Light, ParticleSystem, Screen, SystemInfo and QualitySettings:
// values are kept, nothing is drawn; the camera's screen/viewport/world conversions are real.
using System;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum LightType { Spot, Directional, Point, Area }

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f, fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
		public int cullingMask = -1;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Rect rect = new Rect(0, 0, 1, 1);

		// every camera made: allCameras walks these instead of all the scene's objects
		static readonly System.Collections.Generic.List<Camera> made = new System.Collections.Generic.List<Camera>();
		public Camera() { made.Add(this); }
		public static Camera[] allCameras
		{
			get { made.RemoveAll(c => c.destroyed); return made.Where(c => c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy).OrderBy(c => c.depth).ToArray(); }
		}
		public static Camera main => allCameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera");
		public static Camera mainCamera => main;
		public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
		public float pixelWidth => pixelRect.width;
		public float pixelHeight => pixelRect.height;
		public float aspect => pixelHeight > 0 ? pixelWidth / pixelHeight : 1f;

		// half extents of the view at distance z in front of the camera
		Vector2 HalfView(float z)
		{
			float h = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector2 half = HalfView(v.z);
			return transform.position + transform.rotation * new Vector3((v.x * 2 - 1) * half.x, (v.y * 2 - 1) * half.y, v.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector2 half = HalfView(l.z);
			return new Vector3(half.x == 0 ? 0.5f : l.x / half.x * 0.5f + 0.5f, half.y == 0 ? 0.5f : l.y / half.y * 0.5f + 0.5f, l.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 s) { Rect r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
		public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
		public Ray ViewportPointToRay(Vector3 v)
		{
			if (orthographic) return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), transform.forward);
			// Perspective rays here start at the camera's position, while Unity starts them on the
			// near clip plane.
			return new Ray(transform.position, ViewportToWorldPoint(new Vector3(v.x, v.y, 1f)) - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
	}

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f, range = 10f, spotAngle = 30f;
	}

	public class ParticleSystem : Component
	{
		bool playing, paused;
		public bool loop = true, playOnAwake = true, enableEmission = true;
		public float emissionRate = 10f, startSize = 1f, startSpeed = 5f, startLifetime = 5f, duration = 5f, time;
		public Color startColor = Color.white;
		/// <summary>
		/// Always 0 here, and Clear and Emit do nothing, because no particles are simulated; Unity
		/// reports and changes the live particle count.
		/// </summary>
		public int particleCount => 0;
		public bool isPlaying => playing && !paused;
		public bool isPaused => paused;
		public bool isStopped => !playing;
		public void Play() { playing = true; paused = false; }
		public void Play(bool withChildren) => Play();
		public void Stop() { playing = paused = false; }
		public void Stop(bool withChildren) => Stop();
		public void Pause() { if (playing) paused = true; }
		public void Clear() { }
		public void Emit(int count) { }
	}

	public struct Resolution { public int width, height, refreshRate; }

	public static class Screen
	{
		public static int width = 1280, height = 720;
		public static bool fullScreen, showCursor = true, lockCursor;
		/// <summary>
		/// The refresh rate is fixed at 60, and resolutions lists only this current size; Unity
		/// reports the display's real rate and lists every mode it supports.
		/// </summary>
		public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
		public static Resolution[] resolutions => new[] { currentResolution };
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public static class SystemInfo
	{
		public static string graphicsDeviceVersion = "OpenGL 2.1 (headless stand-in)";
		public static string operatingSystem = Environment.OSVersion.ToString();
	}

	public static class QualitySettings
	{
		public static int vSyncCount, antiAliasing;
	}
}
