// The main menu and the story window of the scene. Panels slide with TweenPosition: a menu button sends "Toggle"
// to the panels it swaps (NGUI's play-tween buttons, here UIButtonMessages), and its game function to its target.
using System.Collections.Generic;
using UnityEngine;
using static Example.Build;

namespace Example
{
	static class Menu
	{
		/// <summary>A button: a click sends each (target, function) pair; its caption is a UILabel on it.</summary>
		public static GameObject Button(Transform parent, string name, string caption, params (GameObject target, string function)[] sends)
		{
			GameObject b = Obj(name, parent, typeof(BoxCollider), typeof(UILabel));
			b.GetComponent<UILabel>().text = caption ?? "";
			foreach (var s in sends)
			{
				UIButtonMessage m = b.AddComponent<UIButtonMessage>();
				m.target = s.target; m.functionName = s.function;
			}
			return b;
		}

		/// <summary>A panel that slides between its place (from) and off screen (to) with TweenPosition.</summary>
		public static GameObject Panel(Transform parent, string name, bool shown)
		{
			GameObject p = Obj(name, parent, typeof(TweenPosition));
			TweenPosition t = p.GetComponent<TweenPosition>();
			t.from = Vector3.zero; t.to = new Vector3(0f, 2000f, 0f); t.duration = 0.5f; t.enabled = false;
			if (!shown) { t.Sample(1f, true); t.tweenFactor = 1f; }
			return p;
		}

		static UILabel Label(Transform parent, string name, string text = "")
		{
			UILabel l = Obj(name, parent, typeof(UILabel)).GetComponent<UILabel>();
			l.text = text;
			return l;
		}

		public static void Build(GameObject ui, GameObject state, GameObject engine)
		{
			Transform t = ui.transform;
			STATE st = state.GetComponent<STATE>();
			GameObject main = Panel(t, "main_menu", true);
			GameObject newSlots = Panel(t, "customgame_slots", false), loadSlots = Panel(t, "loadgame_slots", false);
			GameObject custom = Panel(t, "customgame", false), settings = Panel(t, "settings", false);

			// main menu: new game, continue, settings, quit, language; the links that ClearMainMenuUI removes
			Button(main.transform, "New Game", "New Game", (main, "Toggle"), (newSlots, "Toggle"));
			Button(main.transform, "Continue", "Continue", (main, "Toggle"), (loadSlots, "Toggle"));
			Button(main.transform, "Settings", "Settings", (main, "Toggle"), (settings, "Toggle"));
			Button(main.transform, "Quit", "Quit", (state, "Close"));
			Button(main.transform, "Language", Language.CurrentLanguage.ToString(), (state, "SetLanguage"));   // captioned again after Engine.Awake (Game.Load)
			foreach (string b in new[] { "New Game", "Continue", "Settings", "Quit" }) main.transform.FindChild(b).gameObject.AddComponent<TranslateLabel>();   // the captions follow the language
			foreach (string link in new[] { "Twitter Button", "ReportBugButton", "LiveChatButton", "Greenlight Button" }) Button(main.transform, link, link);
			Obj("Divider", main.transform);
			Label(main.transform, "PirateMessage", "");
			engine.GetComponent<ResourceManager>().ModsActiveLabel = Label(main.transform, "ModsActiveLabel");
			// the menu's background: a wall of buttons (MenuMetro) and cannon balls falling now and then (MenuCannonSpawner)
			MenuMetro metro = Obj("MenuMetro", main.transform, typeof(MenuMetro)).GetComponent<MenuMetro>();
			metro.button_prefab = Prefab("MetroButton", typeof(MeshRenderer));
			metro.pointer = Obj("pointer", metro.transform);
			GameObject ball = Prefab("MenuCannonBall", typeof(MeshRenderer), typeof(Rigidbody), typeof(DestroyAfterSome));
			ball.GetComponent<DestroyAfterSome>()._time = 19f;
			Obj("MenuCannons", main.transform, typeof(MenuCannonSpawner)).GetComponent<MenuCannonSpawner>().body = new List<GameObject> { ball };
			GameObject notes = Obj("PatchNotes", main.transform, typeof(PatchNotesWindow));
			notes.GetComponent<PatchNotesWindow>().PatchNotesTextLabel = Label(notes.transform, "PatchNotesText");

			// save slots: a new game picks its slot, then names; a loaded game picks its slot and goes on
			for (int i = 1; i <= 3; i++)
			{
				Slot(newSlots, i, (state, "SelectSlot"), (newSlots, "Toggle"), (custom, "Toggle"));
				Slot(loadSlots, i, (state, "SelectSlot"), (loadSlots, "Toggle"), (state, "ContinueGame"));
			}
			Button(newSlots.transform, "Back", "Back", (newSlots, "Toggle"), (main, "Toggle"));
			Button(loadSlots.transform, "Back", "Back", (loadSlots, "Toggle"), (main, "Toggle"));

			// the new game: captain and world names (input fields), difficulty, start
			st.ui_captainname = Field(custom.transform, "CaptainName", "Captain Blackbeard");
			st.ui_worldname = Field(custom.transform, "WorldName", "Tortuga");
			GameObject diff = Button(custom.transform, "Difficulty", "", (engine, "SetOnline"));
			Label(diff.transform, "Label", "Sailor Mode").color = new Color(0.5f, 1f, 0.5f);
			Button(custom.transform, "Start Game", "Start Game", (custom, "Toggle"), (state, "StartNewGame"));
			Button(custom.transform, "Back", "Back", (custom, "Toggle"), (newSlots, "Toggle"));

			// settings (SliderController keeps each value in PlayerPrefs "options_" + tag)
			foreach (string tag in new[] { "music", "sfx", "vsync", "bloom", "depth", "autosave" })
				Obj(tag, settings.transform, typeof(UISlider), typeof(SliderController)).GetComponent<SliderController>().tag = tag;
			Button(settings.transform, "Back", "Back", (settings, "Toggle"), (main, "Toggle"));

			// the intro's tutorial pages, fades and game over texts
			Obj("TUTORIAL.SCENE", t, typeof(MeshRenderer));
			Label(t, "TutorialLabel");
			st.TutorialNames = new List<string> { "Build your ship", "Sail the seas", "Fight for gold" };
			GameObject fader3 = Obj("FADER3", t, typeof(UISprite), typeof(TweenAlpha));
			fader3.GetComponent<TweenAlpha>().enabled = false; fader3.GetComponent<UISprite>().alpha = 0f;
			foreach (string n in new[] { "GAMEOVER", "GAMEOVER.INFO" })
			{
				GameObject g = Obj(n, t, typeof(UILabel), typeof(TweenAlpha));
				TweenAlpha a = g.GetComponent<TweenAlpha>(); a.from = 0f; a.to = 1f; a.enabled = false; g.GetComponent<UILabel>().alpha = 0f;
			}
			st.FaderTweener = Fader(t, "FADER", 0f, 0.8f, 0f);
			st.FaderTweener2 = Fader(t, "FADER2", 1f, 0f, 1f);
			st.FaderTweener2.enabled = true;
			Story(t, state);
		}

		static TweenAlpha Fader(Transform parent, string name, float from, float to, float alpha)
		{
			GameObject f = Obj(name, parent, typeof(UISprite), typeof(TweenAlpha));
			f.GetComponent<UISprite>().alpha = alpha;
			TweenAlpha a = f.GetComponent<TweenAlpha>(); a.from = from; a.to = to; a.enabled = false;
			return a;
		}

		static void Slot(GameObject panel, int n, params (GameObject, string)[] sends)
		{
			GameObject s = Button(panel.transform, n.ToString(), null, sends);
			Object.DestroyImmediate(s.GetComponent<UILabel>());
			SlotDataDisplay d = s.AddComponent<SlotDataDisplay>();
			d.LABEL = Label(s.transform, "LABEL");
			d.LABEL2 = Label(s.transform, "LABEL2");
		}

		static UILabel Field(Transform parent, string name, string text)
		{
			GameObject f = Obj(name, parent, typeof(BoxCollider), typeof(UIInput));
			UILabel l = Label(f.transform, name + "Label", text);
			f.GetComponent<UIInput>().label = l;
			f.GetComponent<UIInput>().maxChars = 24;
			return l;
		}

		/// <summary>The story window (StoryWriter on the STATE object): the text, three answer buttons named "1".."3",
		/// the captain's card (ASK.NAME, ASK.PERK1/2) and the look editor (its first child holds the cycle/color buttons).</summary>
		static void Story(Transform ui, GameObject state)
		{
			StoryWriter story = state.GetComponent<StoryWriter>();
			GameObject win = Obj("STORY", ui, typeof(TweenScale));
			TweenScale ts = win.GetComponent<TweenScale>(); ts.from = new Vector3(0.001f, 0.001f, 1f); ts.to = Vector3.one; ts.duration = 0.3f; ts.enabled = false;
			ts.Sample(0f, false);
			story.tweener = ts;
			story.label = Label(win.transform, "STORY.TEXT");
			story.label.gameObject.AddComponent<TweenScale>().enabled = false;
			UILabel[] answers = new UILabel[3];
			for (int i = 0; i < 3; i++)
			{
				GameObject b = Button(win.transform, (i + 1).ToString(), "", (state, "Answer"));
				b.AddComponent<TweenScale>().enabled = false;
				answers[i] = b.GetComponent<UILabel>();
			}
			story.answer1 = answers[0]; story.answer2 = answers[1]; story.answer3 = answers[2];
			GameObject ask = Obj("ASK", ui, typeof(MeshRenderer), typeof(TweenScale));
			ask.GetComponent<TweenScale>().enabled = false;
			Label(ask.transform, "ASK.NAME"); Label(ask.transform, "ASK.PERK1"); Label(ask.transform, "ASK.PERK2");
			GameObject editor = Obj("lookEditor", ui);
			GameObject buttons = Obj("buttons", editor.transform);
			foreach (string n in new[] { "CycleHeadsButton", "CycleHairsButton", "CycleShirtsButton", "CycleJacketsButton", "CycleAccessoriesButton",
				"FaceColor", "HairColor", "ShirtColor", "JacketColor", "AccessoryColor", "Voice" })
				Button(buttons.transform, n, n, (state, "Answer"));
			buttons.SetActive(false);
		}
	}
}
