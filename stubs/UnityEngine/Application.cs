// Stand-in for UnityEngine.Application: level requests go to the host (EngineHost.LevelRequested); paths live under the
// working directory unless the host sets them (dataPath = <cwd>/UserData/Game_Data, created on use, so the game's
// "executable folder" (saves, Mods) is <cwd>/UserData; persistentDataPath = <cwd>/UserData/Persistent).
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string data, persistent;

		/// <summary>The game's data folder; its parent is taken by the game as the executable's folder (saves, Mods).</summary>
		public static string dataPath
		{
			get { string d = data ?? Path.Combine(Directory.GetCurrentDirectory(), "UserData", "Game_Data"); Directory.CreateDirectory(d); return d; }
			set { data = value; }
		}
		public static string persistentDataPath
		{
			get { string d = persistent ?? Path.Combine(Path.GetDirectoryName(dataPath), "Persistent"); Directory.CreateDirectory(d); return d; }
			set { persistent = value; }
		}
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string version = "1.0";
		public static int targetFrameRate = -1;
		public static bool runInBackground;
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; } = "";

		/// <summary>The host gets the level's name through EngineHost.LevelRequested at the end of the frame.</summary>
		public static void LoadLevel(string name) { EngineHost.pendingLevel = name; }
		public static void LoadLevel(int index) { LoadLevel(index == loadedLevel ? loadedLevelName : index.ToString()); }
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void CaptureScreenshot(string filename) { Debug.Log("CaptureScreenshot: " + filename + " (nothing is drawn)"); }
		public static void CaptureScreenshot(string filename, int superSize) { CaptureScreenshot(filename); }
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			PlayerPrefs.Save();
			if (EngineHost.QuitRequested != null) EngineHost.QuitRequested();
		}
	}
}
