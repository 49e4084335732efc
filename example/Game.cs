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
			// the XML saves live in ApplicationData/PixelPiracy: keep them under UserData too (.NET takes XDG_CONFIG_HOME when it exists)
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(userData, "Config")).FullName);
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
			Scene.Find("main_menu/Language").GetComponent<UILabel>().text = Language.CurrentLanguage;   // Engine.Awake has set the saved language
			Scene.FillBlanks();
			changed.Clear(); changedOrder.Clear(); shown.Clear();   // the captions the scene was built with
			Print("[host] main menu: " + string.Join(" | ", Buttons("main_menu")));
		}

		/// <summary>Runs frames for this many seconds of game time.</summary>
		public void Wait(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 0.001f));
			for (int i = 0; i < frames && !Quit; i++) Frame();
		}

		public void Frame() { EngineHost.Tick(FrameTime); }

		/// <summary>Runs frames until the condition holds (true) or maxSeconds of game time pass (false).</summary>
		public bool WaitFor(Func<bool> condition, float maxSeconds)
		{
			for (float t = 0f; t < maxSeconds && !Quit; t += FrameTime)
			{
				if (condition()) return true;
				Frame();
			}
			Flush();
			return condition();
		}

		/// <summary>The typed session of README "The start": from the main menu, a new game in the slot, the story's
		/// answers given by number (default: 1 1 1, male, confirm the look, begin), until the captain stands on the ship.</summary>
		public bool NewGame(int slot = 1, params int[] answers)
		{
			Run("click New Game"); Run("click customgame_slots/" + slot); Run("click Start Game");
			foreach (int n in answers.Length > 0 ? answers : new[] { 1, 1, 1, 1, 1, 2 })
			{
				StoryWriter s = STATE.instance.story;
				UILabel answer = n == 1 ? s.answer1 : n == 2 ? s.answer2 : s.answer3;
				// the answers are typed letter by letter: click once they stand still
				string last = null; int still = 0;
				if (!WaitFor(() => { string now = s.answer1.text + s.answer2.text + s.answer3.text; still = now == last ? still + 1 : 0; last = now; return answer.text.Length > 0 && still > 10; }, 30f)) return false;
				Run("click STORY/" + n);
			}
			bool ok = WaitFor(() => !Simulation.instance.menu && Engine.instance.OurShipDATA.Captain != null && STATE.instance.FaderTweener.alpha == 0f, 120f);
			Flush();
			return ok;
		}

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
					case "key": Press(Key(w[1]), Input.HostKeyPress, Input.HostButtonPress); Frame(); break;
					case "keydown": Press(Key(w[1]), Input.HostKeyDown, Input.HostButtonDown); Frame(); break;
					case "keyup": Press(Key(w[1]), Input.HostKeyUp, Input.HostButtonUp); Frame(); break;
					case "mouse": Mouse(w.Skip(1).ToArray()); break;
					case "type": Type(rest); Frame(); break;
					case "slide": Slider(rest.Substring(0, rest.LastIndexOf(' ')).Trim()).sliderValue = F(w[w.Length - 1]); Frame(); break;
					case "show": Show(rest); break;
					case "buttons": Print("[host] buttons: " + string.Join(" | ", Buttons(rest))); break;
					case "quit": Quit = true; break;
					default: Print("[host] unknown input: " + line); break;
				}
			}
			catch (Exception e) { Print("[host] " + w[0] + ": " + e.Message); }
			Flush();
		}

		/// <summary>The project's input settings: the named buttons that keys also press.</summary>
		public static readonly Dictionary<KeyCode, string> KeyButtons = new Dictionary<KeyCode, string>
		{
			{ KeyCode.Space, "MenuButton" }, { KeyCode.E, "Interact" }, { KeyCode.A, "PanCameraLeft" }, { KeyCode.LeftArrow, "PanCameraLeft" },
			{ KeyCode.D, "PanCameraRight" }, { KeyCode.RightArrow, "PanCameraRight" }, { KeyCode.W, "PanCameraUp" }, { KeyCode.UpArrow, "PanCameraUp" },
			{ KeyCode.S, "PanCameraDown" }, { KeyCode.DownArrow, "PanCameraDown" }, { KeyCode.Equals, "ZoomIn" }, { KeyCode.KeypadPlus, "ZoomIn" },
			{ KeyCode.Minus, "ZoomOut" }, { KeyCode.KeypadMinus, "ZoomOut" },
		};

		static void Press(KeyCode k, Action<KeyCode> key, Action<string> button)
		{
			key(k);
			if (KeyButtons.TryGetValue(k, out string b)) button(b);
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
				GameObject b = Hittable(a[0]);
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

		/// <summary>The named object, unless its colliders are all off (NGUI's raycast skips it then).</summary>
		static GameObject Hittable(string name)
		{
			GameObject b = Scene.Find(name) ?? throw new ArgumentException("no object " + name);
			Collider[] cs = b.GetComponents<Collider>();
			if (cs.Length > 0 && cs.All(c => !c.enabled)) throw new ArgumentException(name + " can't be hit: its collider is off");
			return b;
		}

		/// <summary>slide NAME VALUE: the slider dragged to VALUE (0..1); it sends its function as it moves.</summary>
		static UISlider Slider(string name) { return Hittable(name).GetComponent<UISlider>() ?? throw new ArgumentException("no slider " + name); }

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

		/// <summary>The names of the active buttons (objects with a UIButtonMessage) on and under the named object, or in the scene.</summary>
		public static List<string> Buttons(string under)
		{
			IEnumerable<UIButtonMessage> all = string.IsNullOrEmpty(under) ? Object.FindObjectsOfType<UIButtonMessage>()
				: (Scene.Find(under)?.GetComponentsInChildren<UIButtonMessage>() ?? new UIButtonMessage[0]);
			return all.Where(b => b.gameObject.activeInHierarchy).Select(b => b.name).Distinct().ToList();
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
			if (shown.Count > 2000) foreach (UILabel l in shown.Keys.Where(k => k == null).ToList()) shown.Remove(l);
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
