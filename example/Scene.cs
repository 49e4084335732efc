// The scene "backupnewmuutto" as the game expects it: one object per manager (in the order their Start needs), the
// cameras, the player ship, the main menu, the story window and the named UI objects that the code looks up.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Example.Build;
using Object = UnityEngine.Object;

namespace Example
{
	public static class Scene
	{
		/// <summary>An active scene object by name or path ("A/B"), else an inactive one, else null.</summary>
		public static GameObject Find(string name)
		{
			GameObject go = GameObject.Find(name);
			if (go != null) return go;
			string[] parts = name.Split('/');
			return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => PathOf(g).EndsWith(name) && g.name == parts[parts.Length - 1])
				?? AllInactive().FirstOrDefault(g => g.name == parts[parts.Length - 1] && PathOf(g).EndsWith(name));
		}

		static IEnumerable<GameObject> AllInactive()
		{
			foreach (GameObject r in EngineHost.RootObjects())
				foreach (Transform t in r.GetComponentsInChildren<Transform>(true)) yield return t.gameObject;
		}

		public static string PathOf(GameObject go)
		{
			string p = go.name;
			for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.name + "/" + p;
			return p;
		}

		/// <summary>Builds the scene's objects (their Awake comes after, at EngineHost.EndLevel).</summary>
		public static void Build()
		{
			GameObject R(GameObject g) { return g; }

			// cameras: the NGUI camera holds the UI; the main camera sits in its holder (Engine.CAMERA_HOLDER)
			GameObject uiRoot = R(Obj("UI Root", null));
			GameObject uiCam = Obj("Camera", uiRoot.transform, typeof(Camera), typeof(UICamera));
			Camera ngui = uiCam.GetComponent<Camera>();   // NGUI's camera: orthographic over the UI on both sides of it (the world map lies at z -2)
			ngui.orthographic = true; ngui.orthographicSize = 1f; ngui.nearClipPlane = -10f; ngui.farClipPlane = 10f;
			Obj("CenterAnochor", uiCam.transform, Part("GameObject"));
			// the holder moves in units of 1/1700 world unit (x 800452.4 = world 0: STATE.PanCamera, Engine's camera panning)
			GameObject camRoot = R(Obj("CAMERA_ROOT", null));
			camRoot.transform.localScale = Vector3.one / 1700f;
			camRoot.transform.position = new Vector3(-800452.4f / 1700f, 0f, 0f);
			GameObject holder = Obj("CAMERA_HOLDER", camRoot.transform, typeof(TweenPosition));
			holder.GetComponent<TweenPosition>().enabled = false;
			holder.transform.localPosition = new Vector3(800452.4f, 0f, 477.494f);
			holder.transform.localScale = Vector3.one * 1700f;
			GameObject mainCam = Obj("Main Camera", holder.transform, "tag:MainCamera", typeof(Camera), typeof(AudioListener), typeof(Bloom), typeof(DepthOfField34),
				typeof(Vignetting), typeof(MotionBlur), typeof(CC_PhotoFilter), typeof(CC_Grayscale), typeof(PlayerCamera));
			mainCam.GetComponent<Camera>().orthographic = true;
			mainCam.GetComponent<Camera>().farClipPlane = 2000f;
			mainCam.transform.localPosition = new Vector3(0f, 0f, -100f);
			// what the mouse hits where there is nothing else: the sea and sky far behind everything
			GameObject bg = R(Obj("BACKGROUND", null, typeof(BoxCollider)));
			bg.GetComponent<BoxCollider>().size = new Vector3(100000f, 100000f, 1f);
			bg.transform.position = new Vector3(0f, 0f, 500f);
			GameObject sailCam = R(Obj("MainCameraSail", null, typeof(Camera)));
			GameObject pauseCam = R(Obj("PauseCamera", null, typeof(Camera)));

			// sound first: STATE.Start plays the main theme
			GameObject music = R(Obj("MUSIC", null, typeof(MusicPlayer)));
			GameObject sfx = R(Obj("SFX", null, typeof(SFX)));
			Sounds(music.GetComponent<MusicPlayer>(), sfx.GetComponent<SFX>());

			// the engine object: the NGUI buttons of Simulation/UICommands target it; Engine reads its weather and cheats
			GameObject engineObj = R(Obj("ENGINE", null, typeof(TextLibrary), typeof(ResourceManager), typeof(Engine), typeof(UICommands), typeof(Simulation),
				typeof(WeatherController), typeof(CheatsHandler), typeof(Seeker)));
			Engine engine = engineObj.GetComponent<Engine>();
			engine.LIBRARY = engineObj.GetComponent<TextLibrary>();
			engine.resourceManager = engineObj.GetComponent<ResourceManager>();
			engine.CAMERA_HOLDER = holder.GetComponent<TweenPosition>();
			engine.MainCamera = mainCam.GetComponent<Camera>();
			engine.MAINCAMERA_PHOTOFILTER = mainCam.GetComponent<CC_PhotoFilter>();
			engine.NGUICamera = uiCam.GetComponent<Camera>();
			engine.UICAMERA = uiCam.GetComponent<UICamera>();
			engine.MainCameraSail = sailCam.GetComponent<Camera>();
			engine.PauseCamera = pauseCam.GetComponent<Camera>();
			engine.seeker = engineObj.GetComponent<Seeker>();
			engine.UseXmlSaves = true;
			engine.Equips = new Equips();
			engineObj.GetComponent<Simulation>().menu = true;
			engineObj.GetComponent<WeatherController>().SunColor = new Color(1f, 0.9f, 0.7f);   // the clear sky's sun light (EnviromentSystem lights the day with it)
			// the ship's fight counts: Brains count them in LateUpdate, Simulation.Update resets them; those who read them in Update run before it
			foreach (Type t in new[] { typeof(Brain), typeof(ShopActivator), typeof(ShopNotification) }) EngineHost.ExecutionOrder[t] = -1;

			// the player ship: PLAYER SHIP > ship parent (rocking tweens, ShipData.parent) > the ship (ShipData, Engine.OurShip)
			GameObject shipSystem = R(Obj("PLAYER SHIP", null));
			GameObject shipParent = Obj("SHIP", shipSystem.transform, typeof(TweenRotation), typeof(TweenPosition));
			shipParent.GetComponent<TweenRotation>().enabled = shipParent.GetComponent<TweenPosition>().enabled = false;
			GameObject ship = Obj("OurShip", shipParent.transform, typeof(ShipData));
			ship.GetComponent<ShipData>().parent = shipParent;
			engine.OurShip = ship;

			GameObject lib = R(Obj("SHIPLIBRARY", null, typeof(ShipLibrary)));
			Prefabs.Ships(lib.GetComponent<ShipLibrary>());
			GameObject state = R(Obj("STATE", null, typeof(STATE), typeof(StoryWriter)));
			state.GetComponent<STATE>().story = state.GetComponent<StoryWriter>();
			R(Obj("XMLSAVE", null, typeof(XmlSaveManager)));
			R(Obj("DEVCONSOLE", null, typeof(DevConsole)));
			R(Obj("SHOP", null, typeof(ShopSystem)));
			R(Obj("PAUSEMENU", null, typeof(PauseMenu), typeof(Seeker)));
			GameObject marker = R(Obj("TUTORIALMARKER", null, typeof(TutorialMarker)));
			marker.GetComponent<TutorialMarker>().TutorialText = Menu.Button(marker.transform, "TutorialText", "", (marker, "SetTutorial")).GetComponent<UILabel>();   // "Tutorial Enabled": a click switches it
			R(Obj("GRIDGRAPH", null, typeof(AstarPath), typeof(GridGraphManager)));
			R(Obj("NOTIFICATIONS", uiCam.transform, typeof(NotificationSystem)));
			Tree(Obj("SHOPNOTIFICATION", uiCam.transform), ".:ShopNotification,TweenColor,TweenScale");   // the merchant prompt (pause opens his shop)
			R(Obj("FLAGEDITOR", uiCam.transform, typeof(FlagEditor)));
			R(Obj("ENDCREDITS", uiCam.transform, typeof(EndCredits)));
			R(Obj("TRANSITION", uiCam.transform, typeof(TransitionManager)));
			R(Obj("ENVIROMENT", null, typeof(EnviromentSystem)));
			R(Obj("WILD", null, typeof(Wild)));
			R(Obj("ACHIEVEMENTS", null, typeof(AchievementTracker)));


			// the named UI objects that the code finds by name
			Obj("SHOP.POINT", uiCam.transform, Part("POINT"));
			Obj("INTRO", uiCam.transform);

			GameObject island = R(Obj("ISLAND", null, typeof(IslandGenerator)));
			IslandGenerator gen = island.GetComponent<IslandGenerator>();
			gen.showcaseStatus = true;
			gen.menu = true;
			gen.IslandTile = Prefabs.IslandTiles();

			// prefabs and layers
			Prefabs.Pirate();
			engine.Emblem = Prefabs.Emblem();
			Prefabs.Texts(engine);
			Prefabs.Effects(engine);
			engine.TilePrefab = Prefabs.Tile();
			engine.AllowArea = Prefab("AllowArea", "tag:mask", typeof(BoxCollider), typeof(MeshRenderer));
			// a build spot of the ship builder (z 11): its box reaches in front of the tiles and crew there, as the builder's mouse ray must hit it first
			engine.AllowArea.GetComponent<BoxCollider>().size = new Vector3(1f, 1f, 50f);
			engine.blocklayermask = 1 << 11;
			engine.villagelayermask = 1 << 15;
			engine.blockandvillagemask = (1 << 11) | (1 << 15);
			engine.destroymask = 1 << 21;
			engine.piratelayermask = 1 << 8;
			engine.saillayermask = 1 << 16;
			Data(engine);
			Prefabs.Engine(engine, uiCam);
			engine.RandomPrefabs = Ui.RandomPrefabs();
			engine.CheatsEnabled = true;   // a development scene: BackQuote opens the dev console

			// the in-game UI that the managers read
			Menu.Build(uiCam, state, engineObj);
			STATE st = state.GetComponent<STATE>();
			st.ui_golddisplay = W<UILabel>(uiCam, "GOLD", typeof(TweenScale), typeof(TweenColor));
			engine.CharSheet = W<UIPanel>(uiCam, "CHARSHEET", typeof(CharSheet), typeof(TweenPosition));
			engine.RadialOverlay = W<UIPanel>(uiCam, "RADIAL", typeof(RadialController));
			engine.Tutorial = W<TutorialWindow>(uiCam, "TUTORIAL").gameObject;
			Ui.Build(uiCam, engineObj, state);
			engine.BarrelOverlay = Overlay(uiCam, "BarrelOverlay"); engine.CannonGunOverlay = Overlay(uiCam, "CannonGunOverlay");
			engine.CharOverlay = Overlay(uiCam, "CharOverlay"); engine.CharOverlay2 = Overlay(uiCam, "CharOverlay2");
			foreach (UIPanel ov in new[] { engine.CharOverlay, engine.CharOverlay2 }) ov.GetComponent<Overlay>().Morale = Obj("Morale", ov.transform, typeof(UILabel));   // the pointed pirate's overlay shows its life there
			engine.HullOverlay = Overlay(uiCam, "HullOverlay"); engine.FoodOverlay = Overlay(uiCam, "FoodOverlay");
			engine.CannonOverlay = Overlay(uiCam, "CannonOverlay"); engine.MapOverlay = Overlay(uiCam, "MapOverlay");
			engine.ShopOverlay = Overlay(uiCam, "ShopOverlay");
			engine.ShipBuildTooltipOverlay = W<UIPanel>(uiCam, "ShipBuildTooltipOverlay", Part("Label", typeof(UILabel)));
			GameObject commands = Obj("COMMANDS", uiCam.transform);
			engineObj.GetComponent<UICommands>().Commands = Enumerable.Range(1, 4)
				.Select(i => Obj("command" + i, commands.transform, typeof(BoxCollider), Part("Label", typeof(UILabel))).GetComponentInChildren<UILabel>()).ToList();
			uiRoot.transform.position = new Vector3(0f, 0f, -10000f);   // behind the main camera: its rays (ship builder, clicks) don't hit the UI, unscaled here
		}

		/// <summary>After Awake (where the game's own UI classes build their parts): blank stand-ins for what is still empty.</summary>
		public static void FillBlanks() { Fill(EngineHost.RootObjects()); }

		// Inspector lists of the engine: class names by group number, the classes a tavern offers, abilities and skills.
		static void Data(Engine e)
		{
			e.ClassNames = new List<string> { "ALLY", "ENEMY", "FIGHTER", "COOK", "CARPENTER", "HUNTER", "JANITOR", "GUNNER", "SAILOR", "HIREABLE", "WE" };
			while (e.ClassNames.Count < 32) e.ClassNames.Add(e.ClassNames.Count == 13 ? "ANIMAL" : e.ClassNames.Count == 27 ? "PET" : "PIRATE");
			e.TavernClass = new List<int> { 2, 3, 4, 5, 6, 7, 8 };
			e.Abilities = new List<string> { "Assassin", "Fast", "Greedy", "Loyal", "Old", "Seasick", "Slow", "Strong", "Thief", "Weak", "Weapon" };
			var skills = new List<string>();
			TextAsset templates = Resources.Load<TextAsset>("Mods/PirateTemplates");
			if (templates != null)
				foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(templates.text, "<String>([^<]+)</String>"))
					if (!skills.Contains(m.Groups[1].Value)) skills.Add(m.Groups[1].Value);
			e.Equips.WeaponSkins = Enumerable.Range(0, 200).Select(i => new Texture2D(32, 32) { name = "weapon" + i }).ToList();
			e.Equips.PassiveItemSkins = Enumerable.Range(0, 200).Select(i => new Texture2D(32, 32) { name = "passive" + i }).ToList();
			e.SKILLS = skills.Select(n => new TemplateSkills { Name = n, Info = n, tech = n }).ToList();
		}

		/// <summary>An info overlay of the engine (a panel with an Overlay: name, life, hunger, morale) that also tweens.</summary>
		static UIPanel Overlay(GameObject parent, string name)
		{
			UIPanel p = W<UIPanel>(parent, name, typeof(Overlay), typeof(TweenScale), typeof(TweenRotation));
			OverlayParts(p.gameObject);
			foreach (UITweener t in p.GetComponents<UITweener>()) t.enabled = false;
			return p;
		}

		/// <summary>A UI object under parent with component T and the other parts.</summary>
		static T W<T>(GameObject parent, string name, params object[] parts) where T : Component
		{
			GameObject go = Obj(name, parent.transform, parts);
			return Add<T>(go);
		}

		// Every clip the code plays by name; music lists with a couple of songs each.
		static void Sounds(MusicPlayer music, SFX sfx)
		{
			string[] effects = { "TUTORIAL", "adventure", "block", "boar", "burn", "camp", "cannon_shoot", "cards", "category", "chest", "chicken", "click",
				"club", "coin", "cow", "crab", "crate_hit", "critical", "dead1", "dive", "dog_attack", "door_open", "drink", "drinkrum", "eating", "explosion",
				"fantasy", "fart", "fishing", "grapple_impact", "grapple_shoot", "gulls", "hammer", "hungry", "impact", "knife_range", "levelup", "lock",
				"open_shop", "parrot", "parry", "pause", "ping", "pistol_new", "potion", "rain", "repair", "rock", "ship", "slash", "slash3", "spider_attack",
				"splash", "steal", "storm", "story", "tomahawk", "tomahawk_hit", "training", "ultimate", "urn", "wind" };
			sfx.CLIP = effects.Concat(Enumerable.Range(1, 53).Select(i => "voice" + i)).Concat(Enumerable.Range(1, 5).Select(i => "f_voice" + i))
				.Select(n => Sound(n, 1f)).ToList();
			music.MainTheme = Sound("PP MT-mix3F_m", 180f);
			music.DeathMusic = Sound("PP_Game_Combat_Death", 60f);
			music.IslandMusic = new List<SoundFile> { Sound("jungle", 150f), Sound("happy_island", 150f), Sound("pp_mus_isle_neutral_full_01", 150f) };
			music.TavernMusic = new List<SoundFile> { Sound("pp_mus_myfavoritethings_full_01", 120f), Sound("pp_mus_piratejig_solo_real_01", 120f) };
			music.Shanties = new List<SoundFile> { Sound("shanty_1", 90f), Sound("shanty_2", 90f) };
			music.BattleMusic = new List<SoundFile> { Sound("battle_1", 120f), Sound("battle_2", 120f) };
			music.NightAmbience = new List<SoundFile> { Sound("night_1", 120f) };
			music.ShipSailMusic = new List<SoundFile> { Sound("sail_1", 150f), Sound("sail_2", 150f) };
			music.Ambients = new List<SoundFile> { Sound("rain", 120f), Sound("wind", 120f), Sound("storm", 120f), Sound("thunder", 5f) };   // WeatherController: rain, wind, storm, thunder
			music.OceanSounds = new List<SoundFile> { Sound("ocean_1", 60f) };
			music.SoundSourceFileTemplate = Prefab("SoundSource");
			sfx.SoundSourceFileTemplate = Prefab("SoundSource");
		}
	}
}
