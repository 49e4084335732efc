// Stand-in for UnityEngine.Input: keys, mouse, named buttons and axes, all fed by the host through the Host… methods.
// "Down"/"Up" states last the one frame (Tick) after they are fed; axes named "Mouse …" (scroll, deltas) also last one frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), release = new HashSet<KeyCode>();
		static readonly HashSet<string> heldB = new HashSet<string>(), downB = new HashSet<string>(), upB = new HashSet<string>(), releaseB = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; private set; }
		public static string inputString { get; private set; } = "";
		public static bool anyKey { get { return held.Count > 0 || heldB.Count > 0; } }
		public static bool anyKeyDown { get { return down.Count > 0 || downB.Count > 0; } }

		// ---- host side ----
		public static void HostKeyDown(KeyCode k) { if (held.Add(k)) down.Add(k); }
		public static void HostKeyUp(KeyCode k) { if (held.Remove(k)) up.Add(k); }
		/// <summary>Down in the next frame, released (Up) in the frame after.</summary>
		public static void HostKeyPress(KeyCode k) { HostKeyDown(k); release.Add(k); }
		public static void HostMouse(Vector3 position) { mousePosition = position; }
		public static void HostMouseButtonDown(int button) { HostKeyDown(KeyCode.Mouse0 + button); }
		public static void HostMouseButtonUp(int button) { HostKeyUp(KeyCode.Mouse0 + button); }
		public static void HostMouseClick(int button) { HostKeyPress(KeyCode.Mouse0 + button); }
		public static void HostButtonDown(string name) { if (heldB.Add(name)) downB.Add(name); }
		public static void HostButtonUp(string name) { if (heldB.Remove(name)) upB.Add(name); }
		public static void HostButtonPress(string name) { HostButtonDown(name); releaseB.Add(name); }
		public static void HostAxis(string name, float value) { axes[name] = value; }
		public static void HostText(string text) { inputString += text; }

		internal static void EndFrame()
		{
			down.Clear(); up.Clear(); downB.Clear(); upB.Clear(); inputString = "";
			foreach (string a in axes.Keys.Where(a => a.StartsWith("Mouse")).ToArray()) axes[a] = 0f;
			foreach (KeyCode k in release) HostKeyUp(k);
			foreach (string b in releaseB) HostButtonUp(b);
			release.Clear(); releaseB.Clear();
		}
		internal static void Reset()
		{
			held.Clear(); release.Clear(); heldB.Clear(); releaseB.Clear(); axes.Clear(); mousePosition = new Vector3(0f, 0f, 0f);
			EndFrame(); up.Clear(); upB.Clear();
		}

		// ---- game side ----
		public static bool GetKey(KeyCode k) { return held.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
		public static bool GetKey(string name) { return GetKey(Key(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(Key(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(Key(name)); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		/// <summary>
		/// A button name that was never fed gives false here, unlike Unity, which throws an
		/// ArgumentException for a button that is not set up in the Input Manager.
		/// </summary>
		public static bool GetButton(string name) { return heldB.Contains(name); }
		public static bool GetButtonDown(string name) { return downB.Contains(name); }
		public static bool GetButtonUp(string name) { return upB.Contains(name); }
		/// <summary>
		/// Returns the fed value as is, with no smoothing or sensitivity, and 0 for an axis that
		/// was never fed, where Unity throws an ArgumentException for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
		/// <summary>
		/// Keeps only the sign of the fed value, so a mouse delta of 3.5 comes back as 1, unlike
		/// Unity, whose raw mouse axes are not limited to the range -1 to 1.
		/// </summary>
		public static float GetAxisRaw(string name) { float v = GetAxis(name); return v > 0f ? 1f : v < 0f ? -1f : 0f; }

		// Unity's key names: "a", "1", "space", "left shift", "up", "[1]", "f1" …
		static KeyCode Key(string name)
		{
			string n = name.Trim().ToLowerInvariant();
			if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
			if (n.Length == 3 && n[0] == '[' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
			if (n == "up" || n == "down" || n == "left" || n == "right") n += "arrow";
			if (n == "enter") return KeyCode.KeypadEnter;
			n = n.Replace("ctrl", "control").Replace(" ", "");
			if (Enum.TryParse(n, true, out KeyCode k)) return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}
}
