// The host: builds the scene (Scene), runs the engine stand-in's frame loop, rebuilds the scene when the game loads a
// level, and turns typed lines into the input that the engine and NGUI would deliver (see README, "The start").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example
{
	public class Game
	{
		/// <summary>Game time of one frame.</summary>
		public const float FrameTime = 0.05f;
		public static Game Current { get; private set; }

		/// <summary>Every line printed (Debug.Log, label texts, host messages), in order.</summary>
		public readonly List<string> Lines = new List<string>();
		/// <summary>Where printed lines go besides Lines (standard output by default; null = nowhere).</summary>
		public TextWriter Echo;
		public bool Quit { get; private set; }

		readonly Dictionary<UILabel, string> changed = new Dictionary<UILabel, string>(), shown = new Dictionary<UILabel, string>();
		readonly List<UILabel> changedOrder = new List<UILabel>();
		static TextWriter stdout;

		/// <summary>Builds the scene and runs the first frames: the main menu is up when this returns.
		/// Saves and settings go to 'userData' (default: ./UserData).</summary>
		public static Game Start(string userData = null, TextWriter echo = null)
		{
			if (stdout == null) stdout = Console.Out;
			var game = new Game { Echo = echo ?? stdout };
			Current = game;
			userData = Path.GetFullPath(userData ?? "UserData");
			Application.dataPath = Path.Combine(userData, "Game_Data");
			Application.persistentDataPath = null;
			PlayerPrefs.FilePath = Path.Combine(userData, "Persistent", "PlayerPrefs.txt");
			// the XML saves live in ApplicationData/PixelPiracy: keep them under UserData too
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(userData, "Config"));
			Console.SetOut(new LineWriter(game));
			UILabel.TextChanged -= OnLabel;
			UILabel.TextChanged += OnLabel;
			EngineHost.LevelRequested = name => game.Load(name);
			EngineHost.QuitRequested = () => game.Quit = true;
			EngineHost.Reset();
			game.Load("backupnewmuutto");
			game.Wait(1f);
			game.Flush();
			return game;
		}

		static void OnLabel(UILabel label, string text)
		{
			Game g = Current;
			if (g == null) return;
			if (!g.changed.ContainsKey(label)) g.changedOrder.Add(label);
			g.changed[label] = text;
		}

		/// <summary>Builds the level's scene (the game has one scene; every LoadLevel rebuilds it).</summary>
		void Load(string name)
		{
			Print("[host] loading level " + name);
			EngineHost.BeginLevel(name, 0);
			Scene.Build();
			EngineHost.EndLevel();
			Scene.FillBlanks();
		}

		/// <summary>Runs frames for this many seconds of game time.</summary>
		public void Wait(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 0.001f));
			for (int i = 0; i < frames && !Quit; i++) Frame();
		}

		public void Frame() { EngineHost.Tick(FrameTime); }

		/// <summary>Runs one typed line (see README); then one frame, so that the game sees it.</summary>
		public void Run(string line)
		{
			string[] w = (line ?? "").Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) return;
			string rest = line.Trim().Substring(w[0].Length).Trim();
			try
			{
				switch (w[0].ToLowerInvariant())
				{
					case "wait": Wait(w.Length > 1 ? F(w[1]) : 1f); break;
					case "click": Click(Scene.Find(rest) != null ? new[] { rest } : w.Skip(1).ToArray()); Frame(); break;
					case "key": Input.HostKeyPress(Key(w[1])); Frame(); break;
					case "keydown": Input.HostKeyDown(Key(w[1])); Frame(); break;
					case "keyup": Input.HostKeyUp(Key(w[1])); Frame(); break;
					case "mouse": Mouse(w.Skip(1).ToArray()); break;
					case "type": Type(rest); Frame(); break;
					case "show": Show(rest); break;
					case "quit": Quit = true; break;
					default: Print("[host] unknown input: " + line); break;
				}
			}
			catch (Exception e) { Print("[host] " + w[0] + ": " + e.Message); }
			Flush();
		}

		static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
		static KeyCode Key(string s) { return (KeyCode)Enum.Parse(typeof(KeyCode), s, true); }

		/// <summary>click NAME: a click on the button (or object) of that name or path ("A/B");
		/// click TARGET FUNCTION [CALLER]: what a button targeting TARGET with FUNCTION sends, the caller being the
		/// object named CALLER (made for the click when the scene has none).</summary>
		void Click(string[] a)
		{
			if (a.Length == 0) throw new ArgumentException("click what?");
			if (a.Length == 1)
			{
				GameObject b = Scene.Find(a[0]) ?? throw new ArgumentException("no object " + a[0]);
				UICamera.selectedObject = b;
				b.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				return;
			}
			GameObject target = Scene.Find(a[0]) ?? throw new ArgumentException("no object " + a[0]);
			GameObject caller = a.Length > 2 ? Scene.Find(a[2]) : null, temp = null;
			if (caller == null) caller = temp = new GameObject(a.Length > 2 ? a[2] : a[1]);
			target.SendMessage(a[1], caller.transform, SendMessageOptions.RequireReceiver);
			if (temp != null) Object.Destroy(temp);
		}

		/// <summary>mouse X Y [BUTTON]: pointer at screen pixel X,Y (and a click of BUTTON 0/1/2);
		/// mouse world X Y [BUTTON]: pointer over world point X,Y as the main camera sees it.</summary>
		void Mouse(string[] a)
		{
			bool world = a.Length > 0 && a[0] == "world";
			if (world) a = a.Skip(1).ToArray();
			var p = new Vector3(F(a[0]), F(a[1]), 0f);
			if (world) { Camera cam = Camera.main; p = cam != null ? cam.WorldToScreenPoint(p) : p; p.z = 0f; }
			Input.HostMouse(p);
			if (a.Length > 2) Input.HostMouseClick(int.Parse(a[2]));
			Frame();
			if (a.Length > 2) Frame();
		}

		/// <summary>type TEXT: the text into the focused input field, then Enter (the dev console's when none has the focus).</summary>
		void Type(string text)
		{
			if (UIInput.focused == null)
			{
				UIInput console = Object.FindObjectsOfType<UIInput>().FirstOrDefault(i => i.eventReceiver != null && i.eventReceiver.GetComponent<DevConsole>() != null)
					?? Object.FindObjectsOfType<UIInput>().FirstOrDefault();
				if (console == null) throw new InvalidOperationException("no input field");
				console.selected = true;
			}
			UIInput.focused.text = "";
			UIInput.HostType(text + "\n");
		}

		/// <summary>show NAME: the texts of the labels on and under that object.</summary>
		void Show(string name)
		{
			GameObject go = Scene.Find(name) ?? throw new ArgumentException("no object " + name);
			foreach (UILabel l in go.GetComponentsInChildren<UILabel>(true)) Print(Scene.PathOf(l.gameObject) + ": " + l.text);
		}

		/// <summary>Prints the labels whose text changed since the last call (the last text of each).</summary>
		public void Flush()
		{
			foreach (UILabel l in changedOrder)
				if (l != null && l.gameObject.activeInHierarchy && changed[l].Trim().Length > 0 && (!shown.TryGetValue(l, out string was) || was != changed[l]))
					Print("[" + (l.transform.parent != null ? l.transform.parent.name + "/" : "") + l.name + "] " + changed[l]);
			foreach (UILabel l in changedOrder) shown[l] = changed[l];
			changed.Clear(); changedOrder.Clear();
		}

		public void Print(string s)
		{
			Lines.Add(s);
			if (Echo != null) Echo.WriteLine(s);
		}

		/// <summary>Console output of the game (Debug.Log) goes to Print, line by line.</summary>
		sealed class LineWriter : TextWriter
		{
			readonly Game game; readonly StringBuilder line = new StringBuilder();
			public LineWriter(Game g) { game = g; }
			public override Encoding Encoding { get { return Encoding.UTF8; } }
			public override void Write(char c)
			{
				if (c == '\n') { game.Print(line.ToString().TrimEnd('\r')); line.Clear(); }
				else line.Append(c);
			}
		}
	}
}
