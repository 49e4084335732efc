/*
 * Holds the campaign state of one running game and drives the main-menu actions, new-world
 * generation and the save and load paths. Saving builds an XML document from this state and from
 * the Engine, Simulation, IslandGenerator and PauseMenu singletons; the older text path writes a
 * slot file split by "[chunk]", '@', '=' and '/', plus slot-prefixed PlayerPrefs keys, and Loading
 * reads it back in the same field order. The full loaders (GameDataFromXmlDocument, XmlLoading,
 * Loading) clear the world and fill it from the data. They then switch MenuAnchors off and
 * InGameAnchors on, rescan pathfinding, reset the camera and call Engine.OnGameLoaded. New worlds
 * come from GenerateWorldEnhanced or GenerateIslandSkeletons, after which FinnishStartingGame adds
 * the starting crew, sets gold and saves. The loading and generatingIslandSkeletons flags feed
 * IsLoading, and _continue blocks a second ContinueGame until a load reaches the in-game switch.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

/// <summary>
/// Methods here reach the Engine, Simulation, IslandGenerator, Wild, PauseMenu and SFX singletons
/// through their static instance fields, mostly without null checks, so those objects are expected
/// to be alive in the scene.
/// </summary>
public class STATE : MonoBehaviour {
	/// <summary>
	/// Written as the second "[chunk]" of a legacy save and read back from it. It is appended to
	/// WorldDescription for a new game, and PanCamera compares it with "arena" to shrink the ship
	/// system, parrots and world map UI.
	/// </summary>
	internal string HOST_ADRESS = "easy";
    /// <summary>
    /// Each entry has the form "X/Y/event/day", built by EventSet and tested by EventCan. The list
    /// is saved as OccuredEvents elements in XML, or as the ninth '@' category of a legacy save.
    /// </summary>
    internal List<string> eventsOccured = new List<string>();
	/// <summary>
	/// Faction standings and Renown travel together. In XML they are PlayerData attributes; in a
	/// legacy save they are the tenth '@' category, in the order Empire, Dynasty, Republic, Order,
	/// Renown.
	/// </summary>
	internal int Relation_Empire;
	internal int Relation_Dynasty;
	internal int Relation_Republic;
	internal int Relation_Order;
	internal int Renown;
    /// <summary>
    /// The bounty fields are kept only in slot-prefixed PlayerPrefs keys, not in the XML document.
    /// SaveFinal writes those keys, Loading and GameDataFromXmlDocument read them, and
    /// FinnishStartingGame resets the fields for a new game.
    /// </summary>
    internal string bounty_name=string.Empty;
    internal string bounty_island= string.Empty;
    internal int bounty_killed;
    internal float bounty_delay;
	internal int tutorial_stage;
	internal bool tutorial;
	internal string captain_name;
	internal string world_name;
	/// <summary>
	/// Seconds played in earlier sessions. The saved total adds the time since
	/// this_session_played_time: with played_time 3600 and a session stamp of 100, saving at
	/// Time.time 400 stores 3900.
	/// </summary>
	internal float played_time;
    /// <summary>
    /// The Time.time value when the current session started. The load and new-game paths reset it,
    /// so the elapsed part of the total starts from zero again.
    /// </summary>
    internal float this_session_played_time;
	public UILabel ui_captainname;
	public UILabel ui_worldname;
	public UILabel ui_golddisplay;
	public TweenScale COMMANDS;
	internal float commandsshowdelay;
	public StoryWriter story;
	public UITweener LogoTween;
	public TweenAlpha FaderTweener;
	public TweenAlpha FaderTweener2;
	public TweenPosition Seperator1;
	public TweenPosition Seperator2;
	public TweenPosition Seperator3;
	public TweenPosition ShipSystem;
	public TweenPosition MeleeEquip;
	internal string SHIPITEMS_category;
	internal List<GameObject> ShipItemsList = new List<GameObject>();
	public GameObject SHIPITEMPOINTER;
	public GameObject SHIPITEM_PREFAB;
	/// <summary>
	/// Once a load or world generation finishes, MenuAnchors are deactivated and InGameAnchors
	/// activated. FinnishStartingGame pushes StoryAnchors to local x 1000.
	/// </summary>
	public List<GameObject> MenuAnchors = new List<GameObject>();
	public List<GameObject> InGameAnchors = new List<GameObject>();
	public List<GameObject> StoryAnchors = new List<GameObject>();


	public List<TreasureLocation> TreasureLocations = new List<TreasureLocation>();
	public List<Quest> Quests = new List<Quest>();

	/// <summary>
	/// Tag strings describing the world. GameDificulty looks for "easy", "normal" or "hard", and
	/// other code tests for "war", "lazy", "brave" and "coward". Loads add saved tags to whatever
	/// the list already holds.
	/// </summary>
	public List<string> WorldDescription = new List<string>();

	public int MapShipRefreshInterval = 3;

	public ParticleSystem MenuRain;
    /// <summary>
    /// The save slot number, taken from a menu object's name in SelectSlot. It prefixes the
    /// PlayerPrefs keys and names the legacy file "&lt;SLOT&gt;.save", so slot 2 uses "2.save" and
    /// keys such as "2_bounty_target".
    /// </summary>
    internal int SLOT;

	///intro tutorial
	public List<string> TutorialNames = new List<string>();
	
	public List<Texture2D> TutorialPictures = new List<Texture2D>();
	
	/// <summary>
	/// Ranges from -1 to TutorialPictures.Count - 1. TutorialNext leaves it at -1 after wrapping,
	/// so the next forward step shows page 0.
	/// </summary>
	internal int TutorialStage;
	/// <summary>
	/// Set in Start. GameDificulty and several methods read fields through it, so they need Start
	/// to have run first.
	/// </summary>
	public static STATE instance;

	/// <summary>
	/// Map positions of the nodes created during world generation, each a multiple of 16. They are
	/// saved with Vector2.ToString in XML and as "x_y" records in a legacy save.
	/// </summary>
	internal BetterList<Vector2> SeaPoints = new BetterList<Vector2>();
	/// <summary>
	/// Encounter ships on the world map. World generation gives boss ships a difficulty of 1000 or
	/// more; ordinary ships get 1 plus their pixel distance to the spawn divided by 35.
	/// </summary>
	internal BetterList<MapShip> SHIPS= new BetterList<MapShip>();

    public int TimesSailed;

	/// <summary>
	/// Blocks ContinueGame from starting a second load. The full loaders set it back to false when
	/// they switch to the in-game UI.
	/// </summary>
	private bool _continue;
	private bool generated;
	/// <summary>
	/// True while a world-generation coroutine is building the map; IsLoading reports it alongside
	/// loading.
	/// </summary>
	private bool generatingIslandSkeletons;

	void Start()
	{
        MusicPlayer.instance.PlayMusic("PP MT-mix3F_m", true, Vector3.zero);
		// instance is assigned after the music call, so code that reads STATE.instance before this
		// Start runs sees null.
		instance = this;
		StartCoroutine(logodelay(0f));
	}

	/// <summary>
	/// Retrieves game difficulty
	/// </summary>
	/// <returns>
	/// 1 equals easy, 2 equals normal 3 equals hard
	/// </returns>
	public static int GameDificulty()
	{
		// Scans the tags in list order and returns on the first difficulty tag, so
		// ["war","hard","easy"] gives 3. A list with none of the three tags gives 1.
		foreach(string s in instance.WorldDescription)
		{
			if(s=="easy") return 1;
			if(s=="normal") return 2;
			if(s=="hard") return 3;			
		}
		return 1;
	}

	/// <summary>
	/// Cycles the interface language through the TranslationsSystem list. It finds the index of the
	/// current language by case-insensitive match (index 0 if none matches). It then steps back on
	/// a right-button release and forward otherwise, wrapping at both ends: with three
	/// translations, going back from index 0 gives 2. The choice is stored in PlayerPrefs
	/// "language" and shown on the caller's label.
	/// </summary>
	public void SetLanguage(Transform caller)
	{
		int choice = Engine.instance.LIBRARY.TranslationsSystem.Count;
		int current = 0;
		int id=0; foreach(Translation t in Engine.instance.LIBRARY.TranslationsSystem) {
			if(t.trans.ToUpper()==Engine.instance.LIBRARY.LANGUAGE.ToUpper()) current = id;
			id++;
		}

		// Input.GetMouseButtonUp is true only in the frame the right button is released, so this
		// relies on being called from that click's handler in the same frame.
		if(Input.GetMouseButtonUp(1))
		{
			current--;
			if(current<0) current=choice-1;
		}else{
			current++;
			if(current>=choice) current=0;
		}

		Engine.instance.LIBRARY.LANGUAGE = Engine.instance.LIBRARY.TranslationsSystem[current].trans;
		PlayerPrefs.SetString("language", Engine.instance.LIBRARY.LANGUAGE);

		caller.GetComponent<UILabel>().text = Engine.instance.LIBRARY.LANGUAGE;
	}

	/// <summary>
	/// Steps the tutorial back one page. Stepping back from page 0 clamps to 0, shows that page and
	/// toggles the slot and main-menu tweens, which is how the player leaves the tutorial from its
	/// start.
	/// </summary>
	public void TutorialBack(Transform caller)
	{
		TutorialStage--;
		if(TutorialStage<0)
		{
		TutorialStage=0;
		GameObject.Find("TUTORIAL.SCENE").renderer.material.SetTexture("_MainTex", TutorialPictures[TutorialStage]);
		GameObject.Find("TutorialLabel").GetComponent<UILabel>().text = TutorialNames[TutorialStage];
		GameObject.Find("customgame_slots").GetComponent<TweenPosition>().Toggle();
		GameObject.Find("main_menu").GetComponent<TweenPosition>().Toggle();
		}else{
		GameObject.Find("TUTORIAL.SCENE").renderer.material.SetTexture("_MainTex", TutorialPictures[TutorialStage]);
		GameObject.Find("TutorialLabel").GetComponent<UILabel>().text = TutorialNames[TutorialStage];
		Debug.Log("Tutorial Back");
		}
	}

	/// <summary>
	/// Steps forward one page. Moving past the last page (for example to 3 with three pictures)
	/// shows page 0, toggles the slot and main-menu tweens to leave the tutorial, and sets the
	/// stage to -1.
	/// </summary>
	public void TutorialNext(Transform caller)
	{
		TutorialStage++;
		if(TutorialPictures.Count <= TutorialStage)
		{
		TutorialStage=0;
		GameObject.Find("TUTORIAL.SCENE").renderer.material.SetTexture("_MainTex", TutorialPictures[TutorialStage]);
		GameObject.Find("TutorialLabel").GetComponent<UILabel>().text = TutorialNames[TutorialStage];
		GameObject.Find("customgame_slots").GetComponent<TweenPosition>().Toggle();
		GameObject.Find("main_menu").GetComponent<TweenPosition>().Toggle();
		TutorialStage = -1;
		}else{
		GameObject.Find("TUTORIAL.SCENE").renderer.material.SetTexture("_MainTex", TutorialPictures[TutorialStage]);
		GameObject.Find("TutorialLabel").GetComponent<UILabel>().text = TutorialNames[TutorialStage];
		Debug.Log("Tutorial Next");
		}
	}

	/// <summary>
	/// Shows the main camera, hides it and shows it again at 0.25-second steps. Three seconds later
	/// it destroys the FaderTweener2 object, so FaderTweener2 cannot be used after that.
	/// </summary>
	IEnumerator logodelay(float waitTime) {
		yield return new WaitForSeconds(0.25f);
		Engine.instance.MainCamera.enabled = true;
		Engine.instance.MainCamera.gameObject.SetActive(true);
		Debug.Log("Initialize Logo");
		yield return new WaitForSeconds(0.25f);
		Engine.instance.MainCamera.enabled = false;
		Engine.instance.MainCamera.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.25f);
		Engine.instance.MainCamera.enabled = true;
		Engine.instance.MainCamera.gameObject.SetActive(true);
		yield return new WaitForSeconds(3f);
        Destroy(FaderTweener2.gameObject);
	}

	/// <summary>
	/// Reverses each separator and the ship-system tween only when it is currently set to play
	/// forward, so a closed panel is not toggled open. Afterwards it clears the PauseMenu's
	/// open-menu name.
	/// </summary>
	public void CloseSeperators()
	{
		/// Close all menus/////////////////////
		if(Seperator1.direction == AnimationOrTween.Direction.Forward) Seperator1.Play(false);
		if(Seperator2.direction == AnimationOrTween.Direction.Forward) Seperator2.Play(false);
		if(Seperator3.direction == AnimationOrTween.Direction.Forward) Seperator3.Play(false);
		if(instance.ShipSystem.direction == AnimationOrTween.Direction.Forward) instance.ShipSystem.Play(false);
		
		PauseMenu.instance.menu = string.Empty;
	}


	/// <summary>
	/// Builds a save document. A Meta element holds Engine.Version, and a PlayerData element
	/// carries scalar state as attributes plus SelectedGroups, WorldDescriptions, TreasureLocations
	/// and Quests children. Root-level Items, Equips, Pirates, Islands, PlayerShip, SeaPoints,
	/// SeaTravelPoints, MapShips, OccuredEvents and PirateFlag follow. The loaders find sections by
	/// these exact names, so a rename has to be made on both sides; bounty state is not written
	/// here.
	/// </summary>
	public XmlDocument XmlDocumentFromGameData()
	{
		XmlDocument doc = new XmlDocument();
		
		XmlElement docElement = doc.CreateElement("PixelPiracySaveFile");
		doc.AppendChild(docElement);
		
		XmlNode root = doc.DocumentElement;
		{
			XmlElement metaElement = doc.CreateElement("Meta");
			// GameDataFromXmlDocument throws when this value differs from the running
			// Engine.Version.
			metaElement.SetAttribute("Version", Engine.Version);
			root.AppendChild(metaElement);
		}

		{
			XmlElement player = doc.CreateElement("PlayerData");
			root.AppendChild(player);
			
			player.SetAttribute("Relation_Empire", Relation_Empire.ToString());
			player.SetAttribute("Relation_Dynasty", Relation_Dynasty.ToString());
			player.SetAttribute("Relation_Republic", Relation_Republic.ToString());
			player.SetAttribute("Relation_Order", Relation_Order.ToString());
			player.SetAttribute("Renown", Renown.ToString());

			// Newlines are stripped from the label text so the names read back as single-line
			// strings.
			player.SetAttribute("CaptainName", ui_captainname.text.Replace("\n", string.Empty));
			player.SetAttribute("WorldName", ui_worldname.text.Replace("\n", string.Empty));

			// Stored as minute_hour_day_month_year, for example 30_7_1_1_1 for 07:30 on day 1 of
			// month 1, year 1. The loaders split it on '_' and need all five parts.
			string worldTime = Simulation.instance.minute+"_"+Simulation.instance.hour+"_"+Simulation.instance.day+"_"+Simulation.instance.month+"_"+Simulation.instance.year;
			player.SetAttribute("WorldTime", worldTime);

			// Stored as whole seconds: 3600 earlier seconds plus 300.7 seconds this session
			// becomes "3900".
			string playedTime = string.Empty + (int) (played_time + (Time.time - this_session_played_time));
			player.SetAttribute("PlayedTime", playedTime);


		player.SetAttribute("SAIL_x", Simulation.instance.SAIL_x.ToString());
		player.SetAttribute("SAIL_y", Simulation.instance.SAIL_y.ToString());
		player.SetAttribute("SAILING", Simulation.instance.SAILING.ToString());
		player.SetAttribute("MINUTES_SAIL_CURRENT", Simulation.instance.MINUTES_SAIL.ToString());
		player.SetAttribute("GOLD", Engine.instance.OurShipDATA.GOLD.ToString());
		
		// The player's map coordinates. The loaders compare them with each island's X and Y to
		// decide which island to build in the scene.
		player.SetAttribute("X", Simulation.instance.X.ToString());
		player.SetAttribute("Y", Simulation.instance.Y.ToString()); 

			XmlElement selectedGroups = doc.CreateElement("SelectedGroups");
			player.AppendChild(selectedGroups);

			foreach (int groupNumber in PauseMenu.instance.SelectedGroups)
			{
				XmlElement groupNode = doc.CreateElement("SelectedGroup");
				groupNode.InnerText = groupNumber.ToString();
				selectedGroups.AppendChild(groupNode);
			}
			
			XmlElement worldDescriptions = doc.CreateElement("WorldDescriptions");
			player.AppendChild(worldDescriptions);
			
			for(int i=0;i<instance.WorldDescription.Count;i++)
			{
				XmlElement worldDesc = doc.CreateElement("WorldDescription");
				worldDesc.InnerText = instance.WorldDescription[i];
				worldDescriptions.AppendChild(worldDesc);
			}

			XmlElement treasure = doc.CreateElement("TreasureLocations");
			player.AppendChild(treasure);

			// TreasureLocations and Quests are serialised by QDUtilities.ToXmlElement; of the
			// loaders, only XmlLoading reads them back.
			foreach(TreasureLocation loc in TreasureLocations)
			{
				XmlElement locEl = QDUtilities.ToXmlElement(loc, doc);
				treasure.AppendChild(locEl);
			}

			XmlElement quests = doc.CreateElement("Quests");
			player.AppendChild(quests);
			
			foreach(Quest q in Quests)
			{
				XmlElement quest = QDUtilities.ToXmlElement(q, doc);
				quests.AppendChild(quest);
			}

			XmlElement ITEM = doc.CreateElement("Items");			for (int i=0;i<Engine.instance.OurShipDATA.ITEMS.size;i++) { Item s = Engine.instance.OurShipDATA.ITEMS[i]; ITEM.AppendChild(QDUtilities.ToXmlElement(s, doc)); }
			root.AppendChild(ITEM);
			XmlElement EQ = doc.CreateElement("Equips");			for (int i=0;i<Engine.instance.Equips.ITEMS.Count;i++) { PirateEquip s = Engine.instance.Equips.ITEMS[i]; EQ.AppendChild(QDUtilities.ToXmlElement(s, doc)); }
			root.AppendChild(EQ);
			
			XmlElement CREW = doc.CreateElement("Pirates");
			// Only these crew members are written: team 0, shackled (non-zero shacklepos), or with
			// a prefab parented to the player's ship. Other entries in the list are left out of
			// the save.
			for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
			{
				Pirate s = Engine.instance.OurShipDATA.Crew[i];
				if (s.STATS.TEAM == 0 || s.STATS.shacklepos != Vector3.zero || s.prefab.transform.parent == Engine.instance.OurShipDATA.transform)
				{
					Debug.Log("save -> " + s.name + " " + s.STATS.shacklepos + " " + s.prefab.transform.parent);
					CREW.AppendChild(s.ToXmlElement(doc));
				}
			}
			root.AppendChild(CREW);


			// Every island in IslandGenerator.Islands is written, whether or not it is currently
			// built in the scene.
			XmlElement ISLAND = doc.CreateElement("Islands");			foreach (IslandData island in IslandGenerator.instance.Islands) { ISLAND.AppendChild(QDUtilities.ToXmlElement(island, doc)); }
			root.AppendChild(ISLAND);


			XmlElement playerShip = doc.CreateElement("PlayerShip");
			// Null slots in ShipItems are skipped. Each tile element also gets its world position
			// and Euler rotation as Vector3 strings, which XmlLoading parses back with
			// QDUtilities.Vector3FromString and rounds to the tile grid.
			foreach (ShipItemData item in Engine.instance.OurShipDATA.ShipItems)
			{
				if (item != null) {
					XmlElement itemNode = QDUtilities.ToXmlElement(item, doc);
					itemNode.SetAttribute("BlockPosition", item.transform.position.ToString());
					itemNode.SetAttribute("BlockRotationEuler", item.transform.rotation.eulerAngles.ToString());
					playerShip.AppendChild(itemNode);
				}
			}
			root.AppendChild(playerShip);

			XmlElement seaPoints = doc.CreateElement("SeaPoints");
			// Points are written with Vector2.ToString and read with
			// QDUtilities.Vector2FromString, so the two formats have to stay compatible.
			foreach(Vector2 v in SeaPoints)
			{
				XmlElement seaPoint = doc.CreateElement("SeaPoint");
				seaPoint.InnerText = v.ToString();
				seaPoints.AppendChild(seaPoint);
			}
			root.AppendChild(seaPoints);

			XmlElement seaTravelPoints = doc.CreateElement("SeaTravelPoints");
			for(int i=0;i<Simulation.instance.SAIL_PATH.Count;i++)
			{
				XmlElement seaTravelPoint = doc.CreateElement("SeaTravelPoint");
				seaTravelPoint.InnerText = Simulation.instance.SAIL_PATH[i];
				seaTravelPoints.AppendChild(seaTravelPoint);
			}
			root.AppendChild(seaTravelPoints);

			XmlElement mapShips = doc.CreateElement("MapShips");
			for(int i=0;i<SHIPS.size;i++)
				mapShips.AppendChild(QDUtilities.ToXmlElement(SHIPS[i], doc));
			root.AppendChild(mapShips);

			XmlElement eventsOccured = doc.CreateElement("OccuredEvents");
			for(int i=0;i<this.eventsOccured.Count;i++)
			{
				XmlElement even = doc.CreateElement("Event");
				even.InnerText = this.eventsOccured[i];
				eventsOccured.AppendChild(even);
			}
			root.AppendChild(eventsOccured);

			XmlElement pixels = doc.CreateElement("PirateFlag");
			// One Color element per pixel, in GetPixels order. XmlLoading passes them back to
			// SetPixels in the same order, so the count has to match the texture's width times
			// height.
			Color[] aa = Engine.instance.PirateFlagSymbolTexture.GetPixels();
			foreach(Color aaa in aa)
			{
				XmlElement col = doc.CreateElement("Color");
				col.InnerText = aaa.ToString();
				pixels.AppendChild(col);
			}

			root.AppendChild(pixels);
		}

		return doc;
	}


	/// <summary>
	/// Loads a game synchronously from an XML document. It clears the scene and game state first
	/// and reads bounty values from PlayerPrefs. It then fills player data, items, equips, crew,
	/// islands, sea points, sailing path, map ships and events before switching to the in-game UI.
	/// Unlike XmlLoading, it reads no SelectedGroups, TreasureLocations, Quests, PlayerShip or
	/// PirateFlag sections, and it builds the island at the player's coordinates even while
	/// sailing.
	/// </summary>
	public void GameDataFromXmlDocument(XmlDocument doc)
	{
		Debug.Log("STATE.cs -> GameDataFromXmlDocument()");
		// ReturnToMainMenuCourotineNoSave sets the RESTART key to the slot number; the load paths
		// remove it as soon as a load begins.
		PlayerPrefs.DeleteKey("RESTART");

		Stopwatch counter = new Stopwatch();
		counter.Start();
		
		Simulation.instance.gameover =0f;
		GameObject destroyObject = GameObject.Find("INTRO");
		if(destroyObject != null) GameObject.Destroy(destroyObject);

		// Marks the load as running for IsLoading until the end of this method. The fader step
		// below runs only when the fader sprite is fully transparent: if its target is still 0.8,
		// as the return-to-menu code leaves it, it fades from 0.8 to 1; otherwise it fades to 1.
		loading =true;

		// Live pirates and dropped items are removed before CleanGameStateForNewGame resets the
		// remaining world state.
		IslandGenerator.instance.ClearPiratesAndDroppedItems();

		//START LOADING GAME
		if(FaderTweener.GetComponent<UISprite>().alpha==0){if(FaderTweener.to==0.8f) {FaderTweener.from =0.8f; FaderTweener.to =1f;}else{FaderTweener.to =1f;}FaderTweener.Reset();FaderTweener.Play(true);}
		
		// Events are cleared here because the loop further down only appends to the list.
		eventsOccured.Clear();
		

		IslandGenerator.instance.CleanGameStateForNewGame();

		UnityEngine.Debug.Log("Load Game 0%");

		// Bounty data lives outside the XML document, under PlayerPrefs keys prefixed with the
		// slot number.
		if(PlayerPrefs.HasKey(SLOT + "_bounty_target"))
		{
			this.bounty_name = PlayerPrefs.GetString(SLOT + "_bounty_target");
			this.bounty_island = PlayerPrefs.GetString(SLOT + "_bounty_island");
			this.bounty_killed = PlayerPrefs.GetInt(SLOT + "_bounty_killed");
		}

		XmlElement root = doc.DocumentElement;
		if (root == null)
			return;

		XmlElement metaElement = root["Meta"];
		if (metaElement != null && metaElement.HasAttribute("Version"))
		{
			string saveVersionString = metaElement.GetAttribute("Version");
			// The check runs after the scene has already been cleared, so a save with a different
			// version leaves the game emptied when the exception escapes.
			if (!saveVersionString.Equals(Engine.Version))
				throw new Exception("Trying to read incompatible save version");	
		}
		
		XmlElement playerDataElement = root["PlayerData"];
		if (playerDataElement != null)
		{
			// Each attribute is optional: an absent one leaves the current value in place. A
			// present one has to parse as an integer, or int.Parse throws.
			if (playerDataElement.HasAttribute("Relation_Empire"))
				Relation_Empire = int.Parse(playerDataElement.GetAttribute("Relation_Empire"));
			if (playerDataElement.HasAttribute("Relation_Dynasty"))
				Relation_Dynasty = int.Parse(playerDataElement.GetAttribute("Relation_Dynasty"));
			if (playerDataElement.HasAttribute("Relation_Republic"))
				Relation_Republic = int.Parse(playerDataElement.GetAttribute("Relation_Republic"));
			if (playerDataElement.HasAttribute("Relation_Order"))
				Relation_Order = int.Parse(playerDataElement.GetAttribute("Relation_Order"));
			if (playerDataElement.HasAttribute("Renown"))
				Renown = int.Parse(playerDataElement.GetAttribute("Renown"));

			if (playerDataElement.HasAttribute("CaptainName"))
			{
				captain_name = playerDataElement.GetAttribute("CaptainName");
				ui_captainname.text = captain_name;
			}

			if (playerDataElement.HasAttribute("WorldName"))
			{
				world_name = playerDataElement.GetAttribute("WorldName");
				ui_worldname.text = world_name;
			}

			if (playerDataElement.HasAttribute("WorldTime"))
			{
				// RemoveEmptyEntries drops empty pieces, so "30__7_1_1_1" still yields five
				// numbers; fewer than five pieces throws at the index.
				string[] date = playerDataElement.GetAttribute("WorldTime").Split(new char[] {'_'}, StringSplitOptions.RemoveEmptyEntries);
				Simulation.instance.minute = int.Parse(date[0]);
				Simulation.instance.hour = int.Parse(date[1]);
				Simulation.instance.day = int.Parse(date[2]);
				Simulation.instance.month = int.Parse(date[3]);
				Simulation.instance.year = int.Parse(date[4]);
			}

			if (playerDataElement.HasAttribute("PlayedTime"))
				played_time = int.Parse(playerDataElement.GetAttribute("PlayedTime"));


			
			if (playerDataElement.HasAttribute("SAIL_x"))
				Simulation.instance.SAIL_x = int.Parse(playerDataElement.GetAttribute("SAIL_x"));
		if (playerDataElement.HasAttribute("SAIL_y"))
			Simulation.instance.SAIL_y = int.Parse(playerDataElement.GetAttribute("SAIL_y"));
		if (playerDataElement.HasAttribute("SAILING"))
			Simulation.instance.SAILING = int.Parse(playerDataElement.GetAttribute("SAILING"));
		if (playerDataElement.HasAttribute("MINUTES_SAIL_CURRENT"))
			Simulation.instance.MINUTES_SAIL = int.Parse(playerDataElement.GetAttribute("MINUTES_SAIL_CURRENT"));

		if (playerDataElement.HasAttribute("GOLD"))
			Engine.instance.OurShipDATA.GOLD = int.Parse(playerDataElement.GetAttribute("GOLD"));

		if (playerDataElement.HasAttribute("X"))
			Simulation.instance.X = int.Parse(playerDataElement.GetAttribute("X"));
		if (playerDataElement.HasAttribute("Y"))
			Simulation.instance.Y = int.Parse(playerDataElement.GetAttribute("Y"));

			if (playerDataElement["WorldDescriptions"] != null)
			{
				foreach (XmlElement childElement in playerDataElement["WorldDescriptions"].ChildNodes)
				{
					if (!string.IsNullOrEmpty(childElement.InnerText))
					{
						instance.WorldDescription.Add(childElement.InnerText.Trim());
					}
				}
			}
		}

		//MAP GEN
		if (!SystemInfo.graphicsDeviceVersion.Contains("OpenGL"))
		{
			// Only the map renderer for the current graphics API is enabled (MAP for non-OpenGL
			// devices, MAP_LINUX for OpenGL), but in both branches the noise offset is set on
			// MAP's material. The offset is the absolute value of the world name's hash after
			// integer division by 100000, so a hash of -123456789 gives 1234.
			Engine.instance.MAP.renderer.enabled = true;
			Engine.instance.MAP.renderer.material.SetVector("_NoiseOffset", new Vector4(0,0,Mathf.Abs(world_name.GetHashCode()/100000),0));
		}else{
			Engine.instance.MAP_LINUX.renderer.enabled = true;
			Engine.instance.MAP.renderer.material.SetVector("_NoiseOffset", new Vector4(0,0,Mathf.Abs(world_name.GetHashCode()/100000),0));
		}
		
		XmlElement itemsElement = root["Items"];
		if (itemsElement != null)
		{
			// Each child becomes a new object filled by QDUtilities.FromXmlElement and appended to
			// the engine's existing list.
			foreach (XmlElement childElement in itemsElement.ChildNodes)
			{
				Item item = new Item();
				QDUtilities.FromXmlElement(item, childElement);
				Engine.instance.OurShipDATA.ITEMS.Add(item);
			}
		}

		XmlElement equipsElement = root["Equips"];
		if (equipsElement != null)
		{
			foreach (XmlElement childElement in equipsElement.ChildNodes)
			{
				PirateEquip equip = new PirateEquip(); 
				QDUtilities.FromXmlElement(equip, childElement);
				Engine.instance.Equips.ITEMS.Add(equip);
			}
		}

		XmlElement piratesElement = root["Pirates"];
		if (piratesElement != null)
		{
			foreach (XmlElement childElement in piratesElement.ChildNodes)
			{
				Pirate pirate = new Pirate(); 
				pirate.FromXmlElement(childElement);
				Engine.instance.OurShipDATA.Crew.Add(pirate);
			}
		}

		XmlElement islandsElement = root["Islands"];
		if (islandsElement != null)
		{
			foreach (XmlElement childElement in islandsElement.ChildNodes)
			{
				IslandData island = new IslandData();
				QDUtilities.FromXmlElement(island, childElement);
                IslandGenerator.instance.Islands.Add(island);
                // The island at the player's coordinates is built in the scene at once; every
                // other island stays as data in IslandGenerator.Islands.
                if (Simulation.instance.X == island.X && Simulation.instance.Y == island.Y)
                {
                    Debug.Log("Instantiating island where player is");
                    island.Instantiate();
                }
			}
		}
		
		XmlElement seaPointsElement = root["SeaPoints"];
		if (seaPointsElement != null)
		{
			foreach (XmlElement childElement in seaPointsElement.ChildNodes)
			{
				Vector2 seaPoint = QDUtilities.Vector2FromString(childElement.InnerText);
				SeaPoints.Add(seaPoint);
			}
		}
		
		// The sailing path is cleared before reading because the loop below only appends.
		Simulation.instance.SAIL_PATH.Clear();
		XmlElement seaTravelPointsElement = root["SeaTravelPoints"];
		if (seaTravelPointsElement != null)
		{
			foreach (XmlElement childElement in seaTravelPointsElement.ChildNodes)
			{
				Simulation.instance.SAIL_PATH.Add(childElement.InnerText);
			}
		}
		
		SHIPS.Clear();
		XmlElement mapShipsElement = root["MapShips"];
		if (mapShipsElement != null)
		{
			foreach (XmlElement childElement in mapShipsElement.ChildNodes)
			{
				MapShip ms = new MapShip();
				QDUtilities.FromXmlElement(ms, childElement);
				SHIPS.Add(ms);
			}
		}
		
		XmlElement eventsElement = root["OccuredEvents"];
		if (eventsElement != null)
		{
			foreach (XmlElement childElement in eventsElement.ChildNodes)
			{
				eventsOccured.Add(childElement.InnerText);
			}
		}
		
		// Lets ContinueGame start another load later.
		_continue =false;
		for(int i=0;i<MenuAnchors.Count;i++) MenuAnchors[i].SetActive(false);
		for(int i=0;i<InGameAnchors.Count;i++) InGameAnchors[i].SetActive(true);
		//MENU TWEEN
		Engine.instance.OurShipDATA.parent.GetComponent<TweenRotation>().Toggle();
		Engine.instance.OurShipDATA.parent.GetComponent<TweenPosition>().Toggle();
		
		UnityEngine.Debug.LogWarning("AstarPath.active.Scan();");
		// Rebuilds the pathfinding graphs now that the loaded island and crew are in the scene.
		AstarPath.active.Scan();
		
		UnityEngine.Camera.mainCamera.GetComponent<CC_Grayscale>().enabled = false;
		
		// Returns the camera to height 0 and orthographic size 12.
		Engine.instance.MainCamera.transform.localPosition =new Vector3(Engine.instance.MainCamera.transform.localPosition.x,0,Engine.instance.MainCamera.transform.localPosition.z);
		Engine.instance.MainCamera.orthographicSize = 12f;
		// Starts the session clock that the played-time total uses on the next save.
		this_session_played_time = Time.time;
		//START OTHER STATUS UPDATES
		Simulation.instance.menu = false;
		
		IslandGenerator.instance.menu = false;
		IslandGenerator.instance.showcaseStatus = false;

        //STOP RAIN
        MenuRain.Stop();
		// The environment system may be absent from the scene, hence the null check before
		// SetRandomTime.
		if(EnviromentSystem.instance!=null)EnviromentSystem.instance.SetRandomTime();	
		
		loading = false;
		counter.Stop();

		UnityEngine.Debug.Log("Load Game 100% -> Elapsed time: " + counter.ElapsedMilliseconds + "ms");
			// A distant wild encounter is spawned with false while sailing (SAILING above 0) and
			// with true when docked.
			if(Simulation.instance.SAILING > 0) Wild.instance.SpawnNewDistant(false);
			else Wild.instance.SpawnNewDistant(true);
			// PanCamera selects the first crew member in group 10 and moves the camera holder to
			// it.
			PanCamera(true);
			FaderTweener.from=0;FaderTweener.Play(false);
			loading=false;

            // The engine is notified only after the fader has been told to fade out and loading is
            // false.
            Engine.instance.OnGameLoaded();
	}

	/// <summary>
	/// Prepares the scene for a fresh XML game without reading any save data. It removes the intro,
	/// clears menu objects and world state, switches to the in-game UI, resets the camera and
	/// spawns a distant encounter. SaveNewGameXml waits for this coroutine before generating the
	/// world.
	/// </summary>
	public IEnumerator LoadGameBitsAndPieces()
	{
		PlayerPrefs.DeleteKey("RESTART");
        Stopwatch counter = new Stopwatch();
        counter.Start();
        Simulation.instance.gameover =0f;
        GameObject destroyObject = GameObject.Find("INTRO");
		if (destroyObject != null)
			Destroy(destroyObject);
			
		ClearMainMenuUI();
		
			IslandGenerator.instance.CleanGameStateForNewGame();
		IslandGenerator.instance.ClearPiratesAndDroppedItems();
		
        // Waiting one frame lets the Destroy calls above take effect before the UI anchors are
        // switched.
        yield return null;

		_continue =false;
		for (int i = 0; i < MenuAnchors.Count; i++)
			MenuAnchors[i].SetActive(false);

		for (int i = 0; i < InGameAnchors.Count; i++)
			InGameAnchors[i].SetActive(true);
		
		//MENU TWEEN
		Engine.instance.OurShipDATA.parent.GetComponent<TweenRotation>().Toggle();
		Engine.instance.OurShipDATA.parent.GetComponent<TweenPosition>().Toggle();
		
		UnityEngine.Camera.mainCamera.GetComponent<CC_Grayscale>().enabled = false;
		
		Engine.instance.MainCamera.transform.localPosition =new Vector3(Engine.instance.MainCamera.transform.localPosition.x,0,Engine.instance.MainCamera.transform.localPosition.z);
		Engine.instance.MainCamera.orthographicSize = 12f;
		this_session_played_time = Time.time;
		//START OTHER STATUS UPDATES
		Simulation.instance.menu = false;
		
		IslandGenerator.instance.menu = false;
		IslandGenerator.instance.showcaseStatus = false;
		//STOP RAIN
        MenuRain.Stop();

		SFX.instance.StopClip("adventure");
		loading = false;
		counter.Stop();
		UnityEngine.Debug.Log("Load Game 100% -> Elapsed time: " + counter.ElapsedMilliseconds + "ms");
		if (Simulation.instance.SAILING > 0)
			Wild.instance.SpawnNewDistant(false);
		else
			Wild.instance.SpawnNewDistant(true);
		
		PanCamera(true);
		loading =false;
        Engine.instance.OnGameLoaded();
		Engine.instance.water2d.renderer.material.SetFloat("_start", 1.2f);
    }


	/// <summary>
	/// Coroutine form of the XML load, which spreads the work across frames behind the fader.
	/// Player data is read first, so X, Y and SAILING are known when islands are read. Ship tiles
	/// are built before the crew is added, and pathfinding is scanned only after everything is in
	/// the scene.
	/// </summary>
	public IEnumerator XmlLoading(XmlDocument doc)
	{
        if (Engine.instance.UseTestingDebugLogs)
        {
			Debug.Log("STATE.cs -> Loading()");
        }

	
		PlayerPrefs.DeleteKey("RESTART");
		
		Stopwatch counter = new Stopwatch();
		counter.Start();
		
		Simulation.instance.gameover =0f;
		GameObject intro = GameObject.Find("INTRO");
		if (intro != null)
			Destroy(intro);
		
		// As in the synchronous loader, the flag marks the load for IsLoading. The fader step
		// below fades to 1 only if the fader is currently transparent, starting from 0.8 when that
		// is its target.
		loading =true;

		IslandGenerator.instance.ClearPiratesAndDroppedItems();
		
		//START LOADING GAME
		if (FaderTweener.GetComponent<UISprite>().alpha==0) { if (FaderTweener.to==0.8f) { FaderTweener.from = 0.8f; FaderTweener.to = 1f; } else{ FaderTweener.to =1f; } FaderTweener.Reset();FaderTweener.Play(true); }

        // The one-second wait runs while the fade plays, before the world state is cleared.
        yield return new WaitForSeconds(1f);
        IslandGenerator.instance.CleanGameStateForNewGame();

		UnityEngine.Debug.Log("Load Game 0%");
		
		XmlElement root = doc.DocumentElement;
		// A document without a root element ends the coroutine here.
		if (root == null)
			yield break;
		
		XmlElement metaElement = root["Meta"];
		// The version is read here but, unlike in GameDataFromXmlDocument, a different value does
		// not stop this load.
		if (metaElement != null && metaElement.HasAttribute("Version"))
		{
			string saveVersionString = metaElement.GetAttribute("Version");
			saveVersionString.Equals(Engine.Version);
		}
		
		XmlElement playerDataElement = root["PlayerData"];
		if (playerDataElement != null)
		{
			if (playerDataElement.HasAttribute("Relation_Empire"))
				Relation_Empire = int.Parse(playerDataElement.GetAttribute("Relation_Empire"));
			if (playerDataElement.HasAttribute("Relation_Dynasty"))
				Relation_Dynasty = int.Parse(playerDataElement.GetAttribute("Relation_Dynasty"));
			if (playerDataElement.HasAttribute("Relation_Republic"))
				Relation_Republic = int.Parse(playerDataElement.GetAttribute("Relation_Republic"));
			if (playerDataElement.HasAttribute("Relation_Order"))
				Relation_Order = int.Parse(playerDataElement.GetAttribute("Relation_Order"));
			if (playerDataElement.HasAttribute("Renown"))
				Renown = int.Parse(playerDataElement.GetAttribute("Renown"));
			
			if (playerDataElement.HasAttribute("CaptainName"))
			{
				captain_name = playerDataElement.GetAttribute("CaptainName");
				ui_captainname.text = captain_name;
			}
			if (playerDataElement.HasAttribute("WorldName"))
			{
				world_name = playerDataElement.GetAttribute("WorldName");
				ui_worldname.text = world_name;
			}
			if (playerDataElement.HasAttribute("WorldTime"))
			{
				string[] date = playerDataElement.GetAttribute("WorldTime").Split(new char[] {'_'}, StringSplitOptions.RemoveEmptyEntries);
				Simulation.instance.minute = int.Parse(date[0]);
				Simulation.instance.hour = int.Parse(date[1]);
				Simulation.instance.day = int.Parse(date[2]);
				Simulation.instance.month = int.Parse(date[3]);
				Simulation.instance.year = int.Parse(date[4]);
			}
			
			if (playerDataElement.HasAttribute("PlayedTime"))
				played_time = int.Parse(playerDataElement.GetAttribute("PlayedTime"));
			
			if (playerDataElement.HasAttribute("SAIL_x"))
				Simulation.instance.SAIL_x = int.Parse(playerDataElement.GetAttribute("SAIL_x"));
			if (playerDataElement.HasAttribute("SAIL_y"))
				Simulation.instance.SAIL_y = int.Parse(playerDataElement.GetAttribute("SAIL_y"));
			if (playerDataElement.HasAttribute("SAILING"))
				Simulation.instance.SAILING = int.Parse(playerDataElement.GetAttribute("SAILING"));
			if (playerDataElement.HasAttribute("MINUTES_SAIL_CURRENT"))
				Simulation.instance.MINUTES_SAIL = int.Parse(playerDataElement.GetAttribute("MINUTES_SAIL_CURRENT"));

		if (playerDataElement.HasAttribute("GOLD"))
			Engine.instance.OurShipDATA.GOLD = int.Parse(playerDataElement.GetAttribute("GOLD"));

			if (playerDataElement.HasAttribute("X"))
				Simulation.instance.X = int.Parse(playerDataElement.GetAttribute("X"));
			if (playerDataElement.HasAttribute("Y"))
				Simulation.instance.Y = int.Parse(playerDataElement.GetAttribute("Y"));
			
			if (playerDataElement["SelectedGroups"] != null)
			{
				foreach (XmlElement childElement in playerDataElement["SelectedGroups"].ChildNodes)
				{
					// Each group number is parsed on its own, so one bad entry is logged and
					// skipped while the rest still load.
					try
					{
						PauseMenu.instance.SelectedGroups.Add(int.Parse(childElement.InnerText));
					}
					catch { Debug.LogError("Error reading selected groups from xml"); }
				}
			}

			// Refreshed after the list is filled so the pause menu shows the loaded groups.
			PauseMenu.instance.UpdateSelectedGroupsUI();
			
			if (playerDataElement["WorldDescriptions"] != null)
			{
				foreach (XmlElement childElement in playerDataElement["WorldDescriptions"].ChildNodes)
				{
					if (!string.IsNullOrEmpty(childElement.InnerText))
					{
						instance.WorldDescription.Add(childElement.InnerText.Trim());
					}
				}
			}

			if (playerDataElement["TreasureLocations"] != null)
			{
				foreach (XmlElement childElement in playerDataElement["TreasureLocations"].ChildNodes)
				{
					TreasureLocation location = new TreasureLocation(0, 0, Vector3.zero);
					QDUtilities.FromXmlElement(location, childElement);
					TreasureLocations.Add(location);
				}
			}

			if (playerDataElement["Quests"] != null)
			{
				foreach (XmlElement childElement in playerDataElement["Quests"].ChildNodes)
				{
					Quest quest = new Quest();
					QDUtilities.FromXmlElement(quest, childElement);
					Quests.Add(quest);
				}
			}
		}
		
		XmlElement itemsElement = root["Items"];
		if (itemsElement != null)
		{
			foreach (XmlElement childElement in itemsElement.ChildNodes)
			{
				Item item = new Item();
                QDUtilities.FromXmlElement(item, childElement);
				Engine.instance.OurShipDATA.ITEMS.Add(item);
			}
		}
		
		XmlElement equipsElement = root["Equips"];
		if (equipsElement != null)
		{
			foreach (XmlElement childElement in equipsElement.ChildNodes)
			{
				PirateEquip equip = new PirateEquip(); 
				QDUtilities.FromXmlElement(equip, childElement);
				Engine.instance.Equips.ITEMS.Add(equip);
			}
		}

		// Yields for a second between the inventory reads and island building.
		yield return new WaitForSeconds(1f);
		XmlElement islandsElement = root["Islands"];
		if (islandsElement != null)
		{
			foreach (XmlElement childElement in islandsElement.ChildNodes)
			{
				IslandData island = new IslandData();
                QDUtilities.FromXmlElement(island, childElement);
                IslandGenerator.instance.Islands.Add(island);
                // The player's island is built only when docked (SAILING 0); while sailing, no
                // island is instantiated during the load.
                if (Simulation.instance.X == island.X && Simulation.instance.Y == island.Y && Simulation.instance.SAILING == 0)
                {
                    Debug.Log("Instantiating island where player is");
					// Hour and minute are copied before Instantiate and written back after it, so
					// the loaded time survives any change made while the island is built.
					// CurrentIsland is set last.
					yield return new WaitForSeconds(0.1f);
					int hour = Simulation.instance.hour, minute = Simulation.instance.minute;	//the saved time of day stays
                    island.Instantiate();
					Simulation.instance.hour = hour; Simulation.instance.minute = minute;
					IslandGenerator.instance.CurrentIsland = island;
                }
			}
		}

		XmlElement playerShipElement = root["PlayerShip"];
		if (playerShipElement != null)
		{
			foreach (XmlElement childElement in playerShipElement.ChildNodes)
			{
                // A tile element is rebuilt only if it carries both placement attributes and a
                // non-empty TILE_INDEX; any other child is skipped.
                if (childElement.HasAttribute("BlockPosition") && childElement.HasAttribute("BlockRotationEuler") && childElement.GetAttribute("TILE_INDEX") != string.Empty)
				{
					Vector3 point = QDUtilities.Vector3FromString(childElement.GetAttribute("BlockPosition"));
					Vector3 newPosition = new Vector3(point.x, point.y, 0f);
					// Dividing and multiplying by 1 around Mathf.Round snaps to whole units, so a
					// saved x of 3.6 becomes 4 and -2.4 becomes -2.
					newPosition.x = Mathf.Round(newPosition.x / 1f) * 1f;
					newPosition.y = Mathf.Round(newPosition.y / 1f) * 1f;

					int tileIndex = int.Parse(childElement.GetAttribute("TILE_INDEX"));
					// newPosition.z starts at 0, so the tile's z ends up equal to its tile type's
					// LAYER; the saved z is not used.
					newPosition.z = Mathf.Round(newPosition.z / 1f) * 1f + Engine.instance.Tiles[tileIndex].LAYER;

					GameObject ob = Engine.instance.ConstructTile(newPosition, tileIndex, false, false);
                    Vector3 euler = QDUtilities.Vector3FromString(childElement.GetAttribute("BlockRotationEuler"));
					// The rotation is reset and the saved Euler angles applied, then only y and z
					// are kept: a saved (180, 0, 90) ends as (0, 0, 90).
					ob.transform.rotation = Quaternion.identity;
					ob.transform.localRotation = Quaternion.identity;
					ob.transform.localEulerAngles = euler;
					ob.transform.eulerAngles = new Vector3(0, euler.y, euler.z);
					ShipItemData item = ob.GetComponent<ShipItemData>();
                    // ORIGINAL_POS is assigned after FromXmlElement, so the rounded position
                    // replaces any ORIGINAL_POS read from the element.
                    QDUtilities.FromXmlElement(item, childElement);
					item.ORIGINAL_POS = newPosition;
				}
			}
		}

		XmlElement piratesElement = root["Pirates"];
		if (piratesElement != null)
		{
			foreach (XmlElement childElement in piratesElement.ChildNodes)
			{
				Pirate pirate = new Pirate(); 
				pirate.FromXmlElement(childElement);
				Engine.instance.OurShipDATA.Crew.Add(pirate);
			}
		}

		XmlElement seaPointsElement = root["SeaPoints"];
		if (seaPointsElement != null)
		{
			foreach (XmlElement childElement in seaPointsElement.ChildNodes)
			{
				Vector2 seaPoint = QDUtilities.Vector2FromString(childElement.InnerText);
				SeaPoints.Add(seaPoint);
			}
		}
		
		Simulation.instance.SAIL_PATH.Clear();
		XmlElement seaTravelPointsElement = root["SeaTravelPoints"];
		if (seaTravelPointsElement != null)
		{
			foreach (XmlElement childElement in seaTravelPointsElement.ChildNodes)
			{
				Simulation.instance.SAIL_PATH.Add(childElement.InnerText);
			}
		}
		
		SHIPS.Clear();
		XmlElement mapShipsElement = root["MapShips"];
		if (mapShipsElement != null)
		{
			foreach (XmlElement childElement in mapShipsElement.ChildNodes)
			{
				MapShip ms = new MapShip();
                QDUtilities.FromXmlElement(ms, childElement);
				SHIPS.Add(ms);
			}
		}
		
		XmlElement eventsElement = root["OccuredEvents"];
		if (eventsElement != null)
		{
			foreach (XmlElement childElement in eventsElement.ChildNodes)
			{
				eventsOccured.Add(childElement.InnerText);
			}
		}

		XmlElement pirateFlagElement = root["PirateFlag"];
		if (pirateFlagElement != null)
		{
			List<Color> pixels = new List<Color>();
			// Enumerating the element yields its child nodes, each expected to hold one Color
			// string.
			foreach (XmlElement childElement in pirateFlagElement)
			{
				pixels.Add(QDUtilities.ColorFromString(childElement.InnerText));
			}
			
			// Apply uploads the changed pixels so the flag texture shows them.
			Engine.instance.PirateFlagSymbolTexture.SetPixels(pixels.ToArray());
			Engine.instance.PirateFlagSymbolTexture.Apply();
		}

		// Another one-second pause before the UI switches to the game view.
		yield return new WaitForSeconds(1f);
		_continue =false;
		for (int i = 0; i < MenuAnchors.Count; i++)
			MenuAnchors[i].SetActive(false);
		
		for (int i = 0; i < InGameAnchors.Count; i++)
			InGameAnchors[i].SetActive(true);
		
		//MENU TWEEN
		Engine.instance.OurShipDATA.parent.GetComponent<TweenRotation>().Toggle();
		Engine.instance.OurShipDATA.parent.GetComponent<TweenPosition>().Toggle();
		
		UnityEngine.Debug.LogWarning("AstarPath.active.Scan();");
		AstarPath.active.Scan();
		// The island grid graph is recalculated after the full scan, so it reflects the island
		// built above.
		GridGraphManager.instance.RecalculateIslandGridGraph();

		UnityEngine.Camera.mainCamera.GetComponent<CC_Grayscale>().enabled = false;
		
		Engine.instance.MainCamera.transform.localPosition = new Vector3(Engine.instance.MainCamera.transform.localPosition.x,0,Engine.instance.MainCamera.transform.localPosition.z);
		Engine.instance.MainCamera.orthographicSize = 12f;

		// Depth of field is switched on or off to follow Engine.DEPTH.
		if (!Engine.instance.DEPTH)
		{
			Camera.mainCamera.GetComponent<DepthOfField34>().enabled =false;
		}
		else
		{
			Camera.mainCamera.GetComponent<DepthOfField34>().enabled =true;	
		}

		this_session_played_time = Time.time;

		//START OTHER STATUS UPDATES
		Simulation.instance.menu = false;
		
		IslandGenerator.instance.menu = false;
		IslandGenerator.instance.showcaseStatus = false;
		//STOP RAIN
        MenuRain.Stop();
		SFX.instance.StopClip("adventure");
		loading = false;
		counter.Stop();
		UnityEngine.Debug.Log("Load Game 100% -> Elapsed time: " + counter.ElapsedMilliseconds + "ms");
		if (Simulation.instance.SAILING > 0)
			Wild.instance.SpawnNewDistant(false);
		else
			Wild.instance.SpawnNewDistant(true);
		PanCamera(true);
		FaderTweener.from=0;
		FaderTweener.Play(false);
		loading=false;

		Engine.instance.OnGameLoaded();
		Engine.instance.water2d.renderer.material.SetFloat("_start", 1.2f);
	}

	

	/// <summary>
	/// Builds a world directly on the grid, without ships or sea points. As in
	/// GenerateWorldClassic, the first cell within 60 pixels of the centre becomes the starting
	/// town and the player's position. Every other cell rolls 0 to 100: 0 to 10 gives a town, 11 to
	/// 60 a jungle island, and a higher roll leaves the cell empty.
	/// </summary>
	public void GenerateIslandsNew()
	{
		bool spawned = false;
		
		int mult = 16;
		Texture2D map = Instantiate(Engine.instance.MAP_LINUX_TEX) as Texture2D;

		int x_spawn = -1;
		int y_spawn = -1;

		long whole = map.width/mult*map.height/mult;
		long counter = 0;
		
		for (int z = 0; z < 1; z++)
		{
			for (int x = 0; x < map.width/mult; x++)
			{
				for (int y = 0; y < map.height/mult; y++)
				{
					int xx = x*mult;
					int yy = y*mult;
					
					int RES = UnityEngine.Random.Range(0, 101);
					
					if (Mathf.Abs(map.height/2-xx) < 60 && Mathf.Abs(map.width/2-yy) < 60 && !spawned)
					{
						x_spawn = xx;
						y_spawn = yy;
						spawned = true;

						Simulation.instance.X = x_spawn;
						Simulation.instance.Y = y_spawn;

						Debug.Log(string.Format("Spawning starting island at: {0}, {1}", x_spawn, y_spawn));

						IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.StartingTown, x_spawn, y_spawn, true, 1);
                    }
					else if (RES <= 10)
					{
						IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.Town, xx, yy, false, 1);
					}
					else if (RES <= 60)
					{
						IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.Jungle, xx, yy, false, 1);
					}
					
					counter++;
				}				
			}
		}
        Engine.instance.OurShipDATA.UsePositionCaching = true;
	}

	/// <summary>
	/// Only the XML path saves from here; with UseXmlSaves off, this method writes nothing.
	/// </summary>
	public void SaveGame()
	{
		if (Engine.instance.UseXmlSaves)
		{
			XmlSaveManager.instance.SaveGame(instance.SLOT);
		}
	}

	/// <summary>
	/// Loads the selected slot through XmlSaveManager in XML mode, or runs the legacy Loading
	/// coroutine otherwise. SaveNewGame calls it to load an empty slot.
	/// </summary>
	public void LoadGame()
	{
		// Menu objects are removed before either load path starts, so they are gone during the
		// load.
		ClearMainMenuUI();

		Engine.instance.water2d.renderer.material.SetFloat("_start", 1.2f);

		if (Engine.instance.UseXmlSaves)
		{
            XmlSaveManager.instance.LoadGame(instance.SLOT);
        }
        else
        {
            StartCoroutine(Loading());
        }
	}

	/// <summary>
	/// Destroys main-menu objects found by name; ContinueGame, LoadGame and LoadGameBitsAndPieces
	/// call it.
	/// </summary>
	public void ClearMainMenuUI()
	{
        Destroy(GameObject.Find("Twitter Button"));
        Destroy(GameObject.Find("ReportBugButton"));
        Destroy(GameObject.Find("LiveChatButton"));
        Destroy(GameObject.Find("Divider"));
        Destroy(GameObject.Find("PirateMessage"));
		Destroy(GameObject.Find("ModsActiveLabel"));
	}

	public void Credits()
	{
	}

	/// <summary>
	/// Continues the game
	/// </summary>
	public void ContinueGame()
	{
		// Repeated clicks are ignored while a continue is in progress.
		if (_continue) 
			return;

		_continue = true;
		//Analytical Stats System
		float continues = PlayerPrefs.GetFloat(SLOT + "S/continues") + 1;
		// The continue count is kept as a float under "<SLOT>S/continues": slot 2 with a stored 4
		// writes 5 to "2S/continues".
		PlayerPrefs.SetFloat(SLOT + "S/continues", continues);
		//END stats
		Destroy (GameObject.Find ("Greenlight Button"));

        ClearMainMenuUI();

		if (Engine.instance.UseXmlSaves)
		{
			StartCoroutine(XmlContinueGame());
		}
		else
		{
			StartCoroutine(Loading());
		}
	}

	/// <summary>
	/// Loads a slot for Continue. When HasLegacySave reports "&lt;SLOT&gt;.save" and HasNewSave
	/// does not report "&lt;SLOT&gt;.xml", it runs the legacy Loading coroutine with XML saving off
	/// and waits for it to finish. It then clears enemies from any loaded island, turns XML saving
	/// back on so later saves write XML, waits a frame and rebuilds the island at the player's
	/// position. Otherwise it hands the slot to XmlSaveManager.
	/// </summary>
	private IEnumerator XmlContinueGame()
	{
		// Look for a legacy save file & no xml save, and load it for the player, converting to Xml format
		if (XmlSaveManager.HasLegacySave(string.Format("{0}.save", SLOT))
		&& !XmlSaveManager.instance.HasNewSave(string.Format("{0}.xml", SLOT)))
		{
			Debug.Log("Converting legacy save");
			Engine.instance.UseXmlSaves = false;
			

			// Legacy data load
			yield return StartCoroutine(Loading());


			// Enemies are cleared only when an island is loaded.
			if (IslandGenerator.instance.HasIsland)
			{
				IslandGenerator.instance.ClearSceneFromEnemies();
			}

			// Save legacy load data to Xml
			Engine.instance.UseXmlSaves = true;

			yield return null;

			// X and Y are cast to int for the lookup; if no island is found there, the scene is
			// left without a current island.
			IslandData island = IslandGenerator.instance.GetIsland((int)Simulation.instance.X, (int)Simulation.instance.Y);
			if (island != null) 
			{
				IslandGenerator.instance.CurrentIsland=island;
				island.Instantiate();
				GridGraphManager.instance.RecalculateIslandGridGraph();
			}
		}
		else
		{
			Debug.Log("No legacy save found, loading xml save");
			XmlSaveManager.instance.LoadGame(SLOT);
		}
	}

	/// <summary>
	/// Reports true while a load runs or a world is being generated.
	/// </summary>
	public bool IsLoading
	{
		get
		{
			if (loading)
				return true;
			if (generatingIslandSkeletons)
				return true;
			return false;
		}

	}
	/// <summary>
	/// Set to true at the start of the full load paths and back to false when they finish;
	/// SaveNewGame polls it to wait for its LoadGame call.
	/// </summary>
	bool loading;
	/// <summary>
	/// Reads the legacy text save "&lt;SLOT&gt;.save", split on "[chunk]" into three parts. The
	/// header has eleven lines: captain, world, date, played time, SAIL_x, SAIL_y, SAILING,
	/// MINUTES_SAIL, gold, X, Y. The second part is the HOST_ADRESS string and the third the data
	/// block, split on '@' into categories 0 to 9: items, equips, pirates, islands, ship parts, sea
	/// points, sail path, map ships, events, relations. Each category is split on '=' into records
	/// whose fields are split on '/'.
	/// </summary>
	IEnumerator Loading()
	{
        if (Engine.instance.UseTestingDebugLogs)
        {
			Debug.Log("STATE.cs -> Loading()");
        }

	
		PlayerPrefs.DeleteKey("RESTART");
		
		Stopwatch counter = new Stopwatch();
		counter.Start();
		
		Simulation.instance.gameover =0f;
		GameObject intro = GameObject.Find("INTRO");
		if (intro != null)
			Destroy(intro);
		
		// Marks the load as running for IsLoading. The fader step below runs only if the fader is
		// fully transparent: when its target is 0.8, as the return-to-menu code leaves it, it
		// fades from 0.8 to 1; otherwise it fades to 1.
		loading =true;
		
		//START LOADING GAME
		if (FaderTweener.GetComponent<UISprite>().alpha==0) { if (FaderTweener.to==0.8f) { FaderTweener.from = 0.8f; FaderTweener.to = 1f; } else{ FaderTweener.to =1f; } FaderTweener.Reset();FaderTweener.Play(true); }

        yield return new WaitForSeconds(1f);
        IslandGenerator.instance.CleanGameStateForNewGame();

        UnityEngine.Debug.Log("Load Game 0%");
	
		// Bounty data is read from PlayerPrefs because SaveFinal writes it there rather than into
		// the file.
		if (PlayerPrefs.HasKey(SLOT + "_bounty_target"))
		{
			this.bounty_name = PlayerPrefs.GetString(SLOT + "_bounty_target");
			this.bounty_island = PlayerPrefs.GetString(SLOT + "_bounty_island");
			this.bounty_killed = PlayerPrefs.GetInt(SLOT + "_bounty_killed");
		}
		
		if (PlayerPrefs.HasKey(SLOT + "_worldDescriptions"))
		{
			string metaString = PlayerPrefs.GetString(SLOT + "_worldDescriptions");
			// SaveFinal writes each tag followed by '_', so "easy_war_" splits into "easy", "war"
			// and an empty string, and all three are added.
			string[] meta = metaString.Split('_');
			for (int i = 0; i < meta.Length; i++)
			{
				Debug.Log(string.Format("Loaded meta info from file: '{0}'", meta[i]));
				instance.WorldDescription.Add(meta[i]);
			}
		}


		// File.ReadAllText throws when the slot file does not exist. An empty file, as
		// RestartRandomGame and SaveNewGame write, splits into no chunks; the whole block below is
		// then skipped, and only the final flag reset and OnGameLoaded run.
		string[] RAW_SPLITTED = (System.IO.File.ReadAllText(string.Empty + SLOT + ".save")).Split(new string[]{"[chunk]"}, StringSplitOptions.RemoveEmptyEntries);
		if (RAW_SPLITTED.Length > 0)
		{
			// Header lines are read by position, so SaveFinal and this code have to keep the same
			// eleven-line order.
			string[] initial_values = RAW_SPLITTED[0].Split('\n');
			
			captain_name = initial_values[0];
			world_name = initial_values[1];
			
			ui_captainname.text = captain_name;
			ui_worldname.text = world_name;
			
			// The date is split on '_' with empty entries removed, giving minute, hour, day, month
			// and year.
			string[] date = initial_values[2].Split(new char[]{'_'}, StringSplitOptions.RemoveEmptyEntries);
			Simulation.instance.minute = int.Parse(date[0]);
			Simulation.instance.hour = int.Parse(date[1]);
			Simulation.instance.day = int.Parse(date[2]);
			Simulation.instance.month = int.Parse(date[3]);
			Simulation.instance.year = int.Parse(date[4]);
			
			played_time = int.Parse(initial_values[3]);
			Simulation.instance.SAIL_x = int.Parse(initial_values[4]);
			Simulation.instance.SAIL_y = int.Parse(initial_values[5]);
			Simulation.instance.SAILING = int.Parse(initial_values[6]);
			Simulation.instance.MINUTES_SAIL = int.Parse(initial_values[7]);
			
			Engine.instance.OurShipDATA.GOLD = int.Parse(initial_values[8]);
			
			Simulation.instance.X = int.Parse(initial_values[9]);
			Simulation.instance.Y = int.Parse(initial_values[10]);
			
			// A file with a header also needs the other two chunks, or indexing RAW_SPLITTED
			// throws.
			HOST_ADRESS = RAW_SPLITTED[1];
			string data = RAW_SPLITTED[2];
			
			// SaveFinal writes a newline after the second "[chunk]", so the first category begins
			// with "\n"; that is why records are trimmed before use.
			string[] categorized = data.Split(new char[]{'@'});

			//MAP GEN
			if (!SystemInfo.graphicsDeviceVersion.Contains("OpenGL"))
			{
				Engine.instance.MAP.renderer.enabled = true;
				Engine.instance.MAP.renderer.material.SetVector("_NoiseOffset", new Vector4(0,0,Mathf.Abs(world_name.GetHashCode()/100000),0));
			}else{
				Engine.instance.MAP_LINUX.renderer.enabled = true;
				Engine.instance.MAP.renderer.material.SetVector("_NoiseOffset", new Vector4(0,0,Mathf.Abs(world_name.GetHashCode()/100000),0));
			}

			
			UnityEngine.Debug.Log("DATA LENGHT:" + data.Length);
			
			string[] gamedata;
			
			// Each category is guarded by a length check, so a save with fewer categories loads
			// what it has and skips the rest.
			if (categorized.Length > 0)
			{
				// Item records are "index/category/amount", for example "23/tiles/3".
				gamedata = categorized[0].Split(new char[]{'='}, StringSplitOptions.RemoveEmptyEntries);

				for (int i = 0; i < gamedata.Length; i++)
				{
					gamedata[i] = gamedata[i].ToString().Trim();
					if (gamedata[i].Length > 0)
					{
						string[] parsed = gamedata[i].Split(new char[]{'/'}, StringSplitOptions.RemoveEmptyEntries);
						Item pi = new Item();
						pi.index = int.Parse(parsed[0]);
						pi.category = parsed[1];
						pi.amount = int.Parse(parsed[2]);
						Engine.instance.OurShipDATA.ITEMS.Add(pi);
					}
				}
			}
			
			if (categorized.Length > 1)
			{
				gamedata = categorized[1].Split(new char[]{'='}, StringSplitOptions.RemoveEmptyEntries);
				
				for (int i = 0; i < gamedata.Length; i++)
				{
					gamedata[i] = gamedata[i].ToString().Trim();
					// Equip records need more than one character after trimming. Each has twelve
					// fixed fields and an optional thirteenth that holds weapon boosts.
					if (gamedata[i].Length > 1)
					{
						string[] parsed = gamedata[i].Split(new char[]{'/'}, StringSplitOptions.RemoveEmptyEntries);
						
						PirateEquip pi = new PirateEquip();
						pi.DAMAGE = float.Parse(parsed[0]);
						pi.DELAY = float.Parse(parsed[1]);
						pi.DELAY_DAMAGE = float.Parse(parsed[2]);
						pi.KNOK = float.Parse(parsed[3]);
						pi.SKIN = int.Parse(parsed[4]);
						pi.WEAPON_NAME = parsed[5];
						pi.RANGE = float.Parse(parsed[6]);
						pi.PRICE = float.Parse(parsed[7]);
						pi.passive = int.Parse(parsed[8]);
						pi.upgradelevel = int.Parse(parsed[9]);
						pi.ammo_max =int.Parse(parsed[10]);
						pi.ammo =int.Parse(parsed[11]);
						
						if (parsed.Length > 12)
						{
							string[] upgrades =parsed[12].ToString().Split(new char[]{'_'});
							// Boost values are '_'-separated in groups of five: index, chance,
							// chance_upgrade, data, data_upgrade. Leftover values that do not fill
							// a group are ignored, so eleven values give two boosts.
							for (int pp = 0; pp < upgrades.Length/5; pp++)
							{
								WeaponBoost boost = new WeaponBoost();
								
								boost.index = upgrades[pp*5];
								boost.chance = int.Parse(upgrades[pp*5+1]);
								boost.chance_upgrade = int.Parse(upgrades[pp*5+2]);
								boost.data = int.Parse(upgrades[pp*5+3]);
								boost.data_upgrade = int.Parse(upgrades[pp*5+4]);
								
								pi.Boost.Add(boost);
							}
						}
						
						
						Engine.instance.Equips.ITEMS.Add(pi);
						
						pi = null;
					}
				}
			}
			
			// Yields for a second before the crew and islands are rebuilt.
			yield return new WaitForSeconds(1f);
			
			if (categorized.Length > 2)
			{
				gamedata = categorized[2].Split(new char[]{'='}, StringSplitOptions.RemoveEmptyEntries);
				UnityEngine.Debug.Log("PIRATES: " + gamedata.Length);
                for (int i = 0; i < gamedata.Length; i++)
                {
                    gamedata[i] = gamedata[i].ToString().Trim();
                    // A record of one character or less after trimming is logged and skipped
                    // instead of being loaded.
                    if (gamedata[i].Length > 1)
                    {
                        // LoadPirate reads the '/'-separated fields in the order
                        // GeneratePirateBlueprint writes them.
                        LoadPirate(gamedata[i], "/"); //PIRATE ENTITIES
                    }
                    else
                    {
                        UnityEngine.Debug.Log("PIRATE DELETED");
                    }
                }
			}
			
			if (categorized.Length > 3)
			{
                if (Engine.instance.UseTestingDebugLogs)
                {
                    Debug.Log("STATE.cs -> Loading() -> Load Islands");
                }

                gamedata = categorized[3].Split(new char[]{'='}, StringSplitOptions.RemoveEmptyEntries);
                // OptimizedIslandData is emptied and resized to one entry per record, so the loop
                // below can assign by index. RawIslandData is appended to, with one list of
                // '/'-split fields per island.
                IslandGenerator.instance.OptimizedIslandData.Clear();
				for (int i = 0; i < gamedata.Length; i++)
				{
					IslandGenerator.instance.OptimizedIslandData.Add(string.Empty);
				}
				
				for (int i = 0; i < gamedata.Length; i++)
				{
					IslandGenerator.instance.OptimizedIslandData[i] = gamedata[i];
					
					IslandGenerator.instance.RawIslandData.Add(new BetterList<string>());
					string[] parsed = gamedata[i].Split(new char[]{'/'}, StringSplitOptions.RemoveEmptyEntries);
					int count = IslandGenerator.instance.RawIslandData.size-1;
					for (int x = 0; x < parsed.Length; x++)
					{
						IslandGenerator.instance.RawIslandData[count].Add(parsed[x]);
					}
					try {
						// Field 5 is the island type, field 1 the "x_y" coordinates and field 7
						// the difficulty. Type 0 becomes RandomWild, 1 Town and 999 StartingTown;
						// any other type generates nothing. A malformed record is logged and the
						// loop moves on.
						int islandType = int.Parse(IslandGenerator.instance.RawIslandData[count][5]);

						string[] splitCoords = IslandGenerator.instance.RawIslandData[count][1].Split('_');
						int xx = int.Parse(splitCoords[0]);
						int yy = int.Parse(splitCoords[1]);
						bool fullGenerate = false;
						// Only the island at the player's coordinates is generated with the full
						// flag; the rest get false.
						if (xx == (int)Simulation.instance.X && yy == (int)Simulation.instance.Y)
						{
							fullGenerate = true;
						}

						int difficulty = int.Parse(IslandGenerator.instance.RawIslandData[count][7]);
						Debug.Log(string.Format("Generating new format island at coords {0}, {1} with difficulty {2}", xx, yy, difficulty));
						if (islandType == 0)
						{
							IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.RandomWild, xx, yy, fullGenerate, difficulty);
						}
						if (islandType == 1)
						{
							IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.Town, xx, yy, fullGenerate, difficulty);
						}
						if (islandType == 999)
						{
							IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.StartingTown, xx, yy, fullGenerate, difficulty);
						}
					}
					catch (Exception e)
					{
						Debug.LogError("Something went wrong trying to generate new island from old data: " + Environment.NewLine + e.Message);
					}
				}
				// Runs once, after every island record is processed, with the player's
				// coordinates.
				IslandGenerator.instance.GenerateIslandMemory((int)Simulation.instance.X, (int)Simulation.instance.Y);
			}
			
			if (categorized.Length > 4)
			{
                if (Engine.instance.UseTestingDebugLogs)
                {
                    Debug.Log("STATE.cs -> Loading() -> Load Ships");
                }

                gamedata = categorized[4].Split(new char[]{'='}, StringSplitOptions.RemoveEmptyEntries);
				
				for (int i = 0; i < gamedata.Length; i++)
				{			
					// Each ship-part record goes through LoadPirateShipPart, which builds the tile
					// and restores its stats.
					LoadPirateShipPart(gamedata[i], "/");
				}
			}
			
			if (categorized.Length > 5)
			{
				gamedata = categorized[5].Split(new char[]{'='}, StringSplitOptions.RemoveEmptyEntries);

				// Sea points are replaced rather than merged; each is an "x_y" string.
				SeaPoints.Clear();
					for (int i = 0; i < gamedata.Length; i++)
					{
						SeaPoints.Add(ConvertStringToV2(gamedata[i]));
					}
			}
			
			if (categorized.Length > 6)
			{
				gamedata = categorized[6].Split(new char[]{'='}, StringSplitOptions.RemoveEmptyEntries);
				
				Simulation.instance.SAIL_PATH.Clear();
				for (int i = 0; i < gamedata.Length; i++)
				{
					Simulation.instance.SAIL_PATH.Add(gamedata[i]);
				}
			}
			
			if (categorized.Length > 7)
			{
				SHIPS.Clear();
				gamedata = categorized[7].Split(new char[]{'='}, StringSplitOptions.RemoveEmptyEntries);
				
				for (int i = 0; i < gamedata.Length; i++)
				{
					// Map ship records are "x_y/difficulty/crew name", for example
					// "32_48/3/Pirate".
					string[] parsed = gamedata[i].Split(new char[]{'/'}, StringSplitOptions.RemoveEmptyEntries);
					MapShip ship = new MapShip();
					ship.location = ConvertStringToV2(parsed[0]);
					ship.dificulty =int.Parse(parsed[1]);
					ship.crew_name = parsed[2];
					SHIPS.Add(ship);
				}
			}
			
			if (categorized.Length > 8)
			{	
				gamedata = categorized[8].Split(new char[]{'='}, StringSplitOptions.RemoveEmptyEntries);
				
				for (int i = 0; i < gamedata.Length; i++)
				{
					eventsOccured.Add(gamedata[i]);
				}
			}
			
			if (categorized.Length > 9)
			{
				gamedata = categorized[9].Split(new char[]{'='}, StringSplitOptions.RemoveEmptyEntries);
				
				// Relations are read by position, in the order Empire, Dynasty, Republic, Order,
				// Renown.
				Relation_Empire =int.Parse(gamedata[0]);
				Relation_Dynasty =int.Parse(gamedata[1]);
				Relation_Republic =int.Parse(gamedata[2]);
				Relation_Order =int.Parse(gamedata[3]);
				Renown = int.Parse(gamedata[4]);
			}
			
			yield return new WaitForSeconds(1f);
			
			// From here the load ends as the XML paths do: in-game UI, pathfinding scan, camera
			// reset, depth of field, session clock and a distant encounter.
			_continue =false;
            for (int i = 0; i < MenuAnchors.Count; i++)
				MenuAnchors[i].SetActive(false);

            for (int i = 0; i < InGameAnchors.Count; i++)
				InGameAnchors[i].SetActive(true);
			
			//MENU TWEEN
			Engine.instance.OurShipDATA.parent.GetComponent<TweenRotation>().Toggle();
			Engine.instance.OurShipDATA.parent.GetComponent<TweenPosition>().Toggle();
			
			UnityEngine.Debug.LogWarning("AstarPath.active.Scan();");
			AstarPath.active.Scan();
			
			UnityEngine.Camera.mainCamera.GetComponent<CC_Grayscale>().enabled = false;
			
			Engine.instance.MainCamera.transform.localPosition =new Vector3(Engine.instance.MainCamera.transform.localPosition.x,0,Engine.instance.MainCamera.transform.localPosition.z);
			Engine.instance.MainCamera.orthographicSize = 12f;
			if (!Engine.instance.DEPTH) {
				Camera.mainCamera.GetComponent<DepthOfField34>().enabled =false;
			}
			else
			{
				Camera.mainCamera.GetComponent<DepthOfField34>().enabled =true;	
			}
			this_session_played_time = Time.time;
			//START OTHER STATUS UPDATES
			Simulation.instance.menu = false;
			
			IslandGenerator.instance.menu = false;
			IslandGenerator.instance.showcaseStatus = false;
			//STOP RAIN
            MenuRain.Stop();
			SFX.instance.StopClip("adventure");
			loading = false;
			counter.Stop();
			UnityEngine.Debug.Log("Load Game 100% -> Elapsed time: " + counter.ElapsedMilliseconds + "ms");
			if (Simulation.instance.SAILING > 0)
				Wild.instance.SpawnNewDistant(false);
			else
				Wild.instance.SpawnNewDistant(true);

            PanCamera(true);
			
			FaderTweener.from=0;
			FaderTweener.Play(false);
		}
		// Cleared again outside the block, so an empty save file also ends the load.
		loading = false;

        Engine.instance.OnGameLoaded();
		Engine.instance.water2d.renderer.material.SetFloat("_start", 1.2f);
		Debug.Log("loading ended");
	}



	/// <summary>
	/// Serialises one crew member as a single record, with fields joined by parser in exactly the
	/// order LoadPirate reads them by index. The layout is: 0 name, 1 prefab index, 2 position, 3
	/// team, 4 to 17 vital and attribute stats, 18 and 19 fixed zeros, 20 to 30 equipment,
	/// abilities, looks and group, 31 to 36 colours, then the remaining stats up to AI_RETREAT at
	/// 76. A change to this order has to be matched in LoadPirate.
	/// </summary>
	internal string GeneratePirateBlueprint(Pirate pi, string parser)
	{
		string blueprint = string.Empty;
		
		//START OF FILE
		blueprint = blueprint + pi.name + parser + pi.prefab_index + parser + pi.prefab.transform.position.x + "_" + pi.prefab.transform.position.y + "_" + pi.prefab.transform.position.z;
		blueprint = blueprint + parser + pi.STATS.TEAM;
		blueprint = blueprint + parser + (int)pi.STATS.LIFE;
		blueprint = blueprint + parser + (int)pi.STATS.LIFE_MAX;
		blueprint = blueprint + parser + (int)pi.STATS.HUNGER;
		blueprint = blueprint + parser + (int)pi.STATS.HUNGER_MAX;
		blueprint = blueprint + parser + (int)pi.STATS.MORALE;
		blueprint = blueprint + parser + (int)pi.STATS.MORALE_MAX;


		blueprint = blueprint + parser + (int)pi.STATS.AGE;
		blueprint = blueprint + parser + (int)pi.STATS.SALARY;
		blueprint = blueprint + parser + (int)pi.STATS.STR;
		blueprint = blueprint + parser + (int)pi.STATS.VIT;
		blueprint = blueprint + parser + (int)pi.STATS.INT;
		blueprint = blueprint + parser + (int)pi.STATS.AGI;
		blueprint = blueprint + parser + (int)pi.STATS.DEX;
		blueprint = blueprint + parser + (int)pi.STATS.LUCK;
		
		// Fields 18 and 19 are written as 0, and LoadPirate skips them.
		blueprint = blueprint + parser + 0; 

		blueprint = blueprint + parser + 0;
			
		blueprint = blueprint + parser + (int)pi.STATS.EQUIP1;
		blueprint = blueprint + parser + (int)pi.STATS.EQUIP2;
		blueprint = blueprint + parser + (string)pi.STATS.ABILITY1;
		blueprint = blueprint + parser + (string)pi.STATS.ABILITY2;
		
		blueprint = blueprint + parser + (int)pi.STATS.FACE;
		blueprint = blueprint + parser + (int)pi.STATS.HAIR;
		blueprint = blueprint + parser + (int)pi.STATS.JACKET;
		blueprint = blueprint + parser + (int)pi.STATS.SHIRT;
		blueprint = blueprint + parser + (int)pi.STATS.ACC1;
		blueprint = blueprint + parser + (int)pi.STATS.ACC2;

		blueprint = blueprint + parser + (int)pi.STATS.GROUP;
		
		// Colours are stored as "r_g_b" without alpha; ConvertStringToColor restores alpha as 1.
		blueprint = blueprint + parser + pi.STATS.COLOR_FACE.r + "_" + pi.STATS.COLOR_FACE.g + "_" + pi.STATS.COLOR_FACE.b;
		blueprint = blueprint + parser + pi.STATS.COLOR_HAIR.r + "_" + pi.STATS.COLOR_HAIR.g + "_" + pi.STATS.COLOR_HAIR.b;
		blueprint = blueprint + parser + pi.STATS.COLOR_JACKET.r + "_" + pi.STATS.COLOR_JACKET.g + "_" + pi.STATS.COLOR_JACKET.b;
		blueprint = blueprint + parser + pi.STATS.COLOR_SHIRT.r + "_" + pi.STATS.COLOR_SHIRT.g + "_" + pi.STATS.COLOR_SHIRT.b;
		blueprint = blueprint + parser + pi.STATS.COLOR_ACC1.r + "_" + pi.STATS.COLOR_ACC1.g + "_" + pi.STATS.COLOR_ACC1.b;
		blueprint = blueprint + parser + pi.STATS.COLOR_ACC2.r + "_" + pi.STATS.COLOR_ACC2.g + "_" + pi.STATS.COLOR_ACC2.b;
		
		blueprint = blueprint + parser + pi.STATS.SIZE;
		blueprint = blueprint + parser + pi.STATS.BOUNDTO.x + "_" + pi.STATS.BOUNDTO.y + "_" + pi.STATS.BOUNDTO.z;
		blueprint = blueprint + parser + pi.STATS.BOUNDTO_RANGE;
		blueprint = blueprint + parser + pi.STATS.ANIMAL;
		blueprint = blueprint + parser + (int)pi.STATS.BASE_STR;
		blueprint = blueprint + parser + (int)pi.STATS.BASE_VIT;
		blueprint = blueprint + parser + (int)pi.STATS.BASE_INT;
		blueprint = blueprint + parser + (int)pi.STATS.BASE_AGI;
		blueprint = blueprint + parser + (int)pi.STATS.BASE_DEX;
		blueprint = blueprint + parser + (int)pi.STATS.BASE_LUCK;
		blueprint = blueprint + parser + (int)pi.STATS.BASE_HP;
		blueprint = blueprint + parser + (int)pi.STATS.BASE_XP;
		blueprint = blueprint + parser + pi.STATS.KILLS;
		blueprint = blueprint + parser + (int)pi.STATS.XP;
		blueprint = blueprint + parser + pi.STATS.voice;
		blueprint = blueprint + parser + pi.STATS.voice_pitch;
		blueprint = blueprint + parser + pi.STATS.BASE_GROUP;
		blueprint = blueprint + parser + pi.STATS.crap;
		blueprint = blueprint + parser + pi.STATS.base_crap;
		blueprint = blueprint + parser + pi.STATS.shacklepos.x.ToString() + "_" + pi.STATS.shacklepos.y + "_" + pi.STATS.shacklepos.z;
		blueprint = blueprint + parser + pi.STATS.AI;
		blueprint = blueprint + parser + pi.STATS.EQUIP3;
	    blueprint = blueprint + parser + pi.STATS.AI_GRAPPLE;
		// List fields are joined with '_' and the trailing '_' removed. An empty list is written
		// as "_" so the field is never empty: LoadPirate splits with RemoveEmptyEntries, which
		// would drop an empty field and shift every later index. ConvertStringToIntList and
		// ConvertStringToStringList turn "_" back into an empty list.
		string CONDITIONS = string.Empty;string CONDITIONS_DATA=string.Empty;
    for(int i=0;i<pi.STATS.CONDITION.Count;i++)
    {CONDITIONS=CONDITIONS+pi.STATS.CONDITION[i]+"_";}
    for(int i=0;i<pi.STATS.CONDITION_DATA.Count;i++)
    {CONDITIONS_DATA=CONDITIONS_DATA+pi.STATS.CONDITION_DATA[i]+"_";}    
		blueprint = blueprint + parser + (CONDITIONS.Length > 0 ? CONDITIONS.Remove(CONDITIONS.Length - 1) : "_");
		blueprint = blueprint + parser + (CONDITIONS_DATA.Length > 0 ? CONDITIONS_DATA.Remove(CONDITIONS_DATA.Length - 1) : "_"); 	
    blueprint = blueprint + parser + pi.STATS.DRINK;
	blueprint = blueprint + parser + pi.STATS.DRINK_MAX;
	   string friendship = string.Empty;string friendship_DATA=string.Empty;
    for(int i=0;i<pi.STATS.FRIENDSHIP.Count;i++)
    {friendship=friendship+pi.STATS.FRIENDSHIP[i]+"_";}
    for(int i=0;i<pi.STATS.FRIENDSHIP_DATA.Count;i++)
    {friendship_DATA=friendship_DATA+pi.STATS.FRIENDSHIP_DATA[i]+"_";}
		blueprint = blueprint + parser + (friendship.Length > 0 ? friendship.Remove(friendship.Length - 1) : "_");
		blueprint = blueprint + parser + (friendship_DATA.Length > 0 ? friendship_DATA.Remove(friendship_DATA.Length - 1) : "_"); 	
		blueprint = blueprint + parser + pi.STATS.TP;
		blueprint = blueprint + parser + pi.STATS.BIO_BUILD;
		blueprint = blueprint + parser + pi.STATS.BIO_PAST;
		blueprint = blueprint + parser + pi.STATS.BIO_ATTITUDE;
		string ABILITIES = string.Empty; string ABILITIES_LV=string.Empty; string ABILITIES_XP=string.Empty;
    for(int i=0;i<pi.STATS.ABILITIES.Count;i++)
    {ABILITIES=ABILITIES+pi.STATS.ABILITIES[i]+"_";}
    for(int i=0;i<pi.STATS.ABILITIES_LV.Count;i++)
    {ABILITIES_LV=ABILITIES_LV+pi.STATS.ABILITIES_LV[i]+"_";}
    for(int i=0;i<pi.STATS.ABILITIES_XP.Count;i++)
    {ABILITIES_XP=ABILITIES_XP+pi.STATS.ABILITIES_XP[i]+"_";}
		blueprint = blueprint + parser + (ABILITIES.Length > 0 ? ABILITIES.Remove(ABILITIES.Length - 1) : "_");
		blueprint = blueprint + parser + (ABILITIES_LV.Length > 0 ? ABILITIES_LV.Remove(ABILITIES_LV.Length - 1) : "_"); 
		blueprint = blueprint + parser + (ABILITIES_XP.Length > 0 ? ABILITIES_XP.Remove(ABILITIES_XP.Length - 1) : "_"); 
		blueprint = blueprint + parser + pi.STATS.TOTAL_MONEY;
		blueprint = blueprint + parser + pi.STATS.AI_CANNON;
		blueprint = blueprint + parser + pi.STATS.AI_GROUP;
		blueprint = blueprint + parser + pi.STATS.AI_RETREAT;
		
		return blueprint;
	}
	
	/// <summary>
	/// Serialises one ship tile as fifteen parser-separated fields: 0 TILE_INDEX, 1 ORIGINAL_POS, 2
	/// Euler angles, 3 world position, then 4 to 14 SLEEP_RECOVER, HP, MAXHP, FOOD, FOODMAX,
	/// FOODSTOCK, MAINTANANCED, CANNONS, CANNONS_MAX, team and SHACKLED. A null tile yields an
	/// empty string.
	/// </summary>
	internal string GeneratePirateShipBlueprintPart(ShipItemData ship_item, string parser)
	{
		string blueprint = string.Empty;
		
		
		
		if (ship_item != null)
		{
			blueprint += ship_item.TILE_INDEX;
			blueprint = blueprint + parser + ship_item.ORIGINAL_POS.x.ToString() + "_" + ship_item.ORIGINAL_POS.y.ToString() + "_" + ship_item.ORIGINAL_POS.z.ToString();
			blueprint = blueprint + parser + ship_item.transform.eulerAngles.x + "_" + ship_item.transform.eulerAngles.y + "_" + ship_item.transform.eulerAngles.z;
			blueprint = blueprint + parser + ship_item.transform.position.x + "_" + ship_item.transform.position.y + "_" + ship_item.transform.position.z;
			blueprint = blueprint + parser + ship_item.SLEEP_RECOVER;
			blueprint = blueprint + parser + ship_item.HP;
			blueprint = blueprint + parser + ship_item.MAXHP;
			blueprint = blueprint + parser + ship_item.FOOD;
			blueprint = blueprint + parser + ship_item.FOODMAX;
			blueprint = blueprint + parser + ship_item.FOODSTOCK;
			blueprint = blueprint + parser + ship_item.MAINTANANCED;
			blueprint = blueprint + parser + ship_item.CANNONS;
			blueprint = blueprint + parser + ship_item.CANNONS_MAX;
			blueprint = blueprint + parser + ship_item.team;
			blueprint = blueprint + parser + ship_item.SHACKLED;
		}
		
		return blueprint;
	}

	/// <summary>
	/// Rebuilds one ship tile from a record written by GeneratePirateShipBlueprintPart. A record
	/// with fewer than two fields is logged and skipped.
	/// </summary>
	internal void LoadPirateShipPart(string data, string parser)
	{
		string[] prefix = data.Split(new char[]{parser[0]}, StringSplitOptions.RemoveEmptyEntries);
		string PiNas = prefix[0];
		
		if (prefix.Length < 2)
		{
			UnityEngine.Debug.Log("LoadPirateShip Error: Name:" + PiNas);
			return;
		}

		// The tile is placed from field 3, the saved world position, rounded to whole units. Field
		// 1 is not read; ORIGINAL_POS is set to the rounded position instead.
		Vector3 point = ConvertStringToV3(prefix[3]);
		Vector3 newPosition = new Vector3(point.x, point.y, 0f);
		newPosition.x = Mathf.Round(newPosition.x / 1f) * 1f;
		newPosition.y = Mathf.Round(newPosition.y / 1f) * 1f;
		// The z value comes only from the tile type's LAYER, because newPosition.z starts at 0.
		newPosition.z = Mathf.Round(newPosition.z / 1f) * 1f + Engine.instance.Tiles[int.Parse(prefix[0])].LAYER;
		
		GameObject ob = 	Engine.instance.ConstructTile(newPosition, int.Parse(prefix[0]), false, false);
		Vector3 euler = ConvertStringToV3(prefix[2]);
		ob.transform.rotation = Quaternion.identity;
		ob.transform.localRotation = Quaternion.identity;
		// Only the y and z angles are restored; x is set to 0.
		ob.transform.eulerAngles = new Vector3(0, euler.y, euler.z);
		ShipItemData ship_item = ob.GetComponent<ShipItemData>();
		
        ship_item.ORIGINAL_POS = newPosition;
        ship_item.SLEEP_RECOVER = float.Parse(prefix[4]);
        ship_item.HP = float.Parse(prefix[5]);
        ship_item.MAXHP = float.Parse(prefix[6]);

        ship_item.FOOD = float.Parse(prefix[7]);
        ship_item.FOODMAX = float.Parse(prefix[8]);
        ship_item.FOODSTOCK = float.Parse(prefix[9]);
        ship_item.MAINTANANCED = int.Parse(prefix[10]);
        ship_item.CANNONS = int.Parse(prefix[11]);
        ship_item.CANNONS_MAX = int.Parse(prefix[12]);
        ship_item.team = int.Parse(prefix[13]);
        ship_item.SHACKLED = int.Parse(prefix[14]);
    }
	

	/// <summary>
	/// Rebuilds one crew member from a record written by GeneratePirateBlueprint, reading fields by
	/// fixed index and skipping 18 and 19. AddCrew first creates the pirate from the name, prefab
	/// index, team and position, and the stats are then copied onto it.
	/// </summary>
	internal void LoadPirate(string data, string parser)
	{
		string[] prefix = data.Split(new char[]{parser[0]}, StringSplitOptions.RemoveEmptyEntries);
		string PiNas = prefix[0];
		
		if (prefix.Length < 2)
		{
			UnityEngine.Debug.Log("LoadPirate Error: Name:" + PiNas);
			return;
		}

        int pi_index = int.Parse(prefix[1]);
        // The position is raised by 0.7 on y, so "2_-3_0" places the pirate at (2, -2.3, 0).
        Vector3 pos = ConvertStringToV3(prefix[2]) + new Vector3(0, 0.7f, 0);

        Pirate PIRATE = Engine.instance.OurShipDATA.AddCrew(PiNas, pi_index, int.Parse(prefix[3]), pos, false);

        PIRATE.prefab_index = pi_index;

        PIRATE.STATS.TEAM = int.Parse(prefix[3]);

        PIRATE.STATS.LIFE = int.Parse(prefix[4]);
        PIRATE.STATS.LIFE_MAX = int.Parse(prefix[5]);
        PIRATE.STATS.HUNGER = int.Parse(prefix[6]);

        PIRATE.STATS.HUNGER_MAX = int.Parse(prefix[7]);
        PIRATE.STATS.MORALE = int.Parse(prefix[8]);
        PIRATE.STATS.MORALE_MAX = int.Parse(prefix[9]);

        PIRATE.STATS.AGE = int.Parse(prefix[10]);
        PIRATE.STATS.SALARY = int.Parse(prefix[11]);
        PIRATE.STATS.STR = int.Parse(prefix[12]);
        PIRATE.STATS.VIT = int.Parse(prefix[13]);
        PIRATE.STATS.INT = int.Parse(prefix[14]);
        PIRATE.STATS.AGI = int.Parse(prefix[15]);
        PIRATE.STATS.DEX = int.Parse(prefix[16]);
        PIRATE.STATS.LUCK = int.Parse(prefix[17]);


        PIRATE.STATS.EQUIP1 = int.Parse(prefix[20]);
        PIRATE.STATS.EQUIP2 = int.Parse(prefix[21]);
        PIRATE.STATS.ABILITY1 = prefix[22];
        PIRATE.STATS.ABILITY2 = prefix[23];

        PIRATE.STATS.FACE = int.Parse(prefix[24]);
        PIRATE.STATS.HAIR = int.Parse(prefix[25]);
        PIRATE.STATS.JACKET = int.Parse(prefix[26]);
        PIRATE.STATS.SHIRT = int.Parse(prefix[27]);
        PIRATE.STATS.ACC1 = int.Parse(prefix[28]);
        PIRATE.STATS.ACC2 = int.Parse(prefix[29]);

        PIRATE.STATS.GROUP = int.Parse(prefix[30]);

        PIRATE.STATS.COLOR_FACE = ConvertStringToColor(prefix[31]);
        PIRATE.STATS.COLOR_HAIR = ConvertStringToColor(prefix[32]);
        PIRATE.STATS.COLOR_JACKET = ConvertStringToColor(prefix[33]);
        PIRATE.STATS.COLOR_SHIRT = ConvertStringToColor(prefix[34]);
        PIRATE.STATS.COLOR_ACC1 = ConvertStringToColor(prefix[35]);
        PIRATE.STATS.COLOR_ACC2 = ConvertStringToColor(prefix[36]);

        PIRATE.STATS.SIZE = float.Parse(prefix[37]);
        PIRATE.STATS.BOUNDTO = ConvertStringToV3(prefix[38]);
        PIRATE.STATS.BOUNDTO_RANGE = float.Parse(prefix[39]);
        PIRATE.STATS.ANIMAL = int.Parse(prefix[40]);
        PIRATE.STATS.BASE_STR = int.Parse(prefix[41]);
        PIRATE.STATS.BASE_VIT = int.Parse(prefix[42]);
        PIRATE.STATS.BASE_INT = int.Parse(prefix[43]);
        PIRATE.STATS.BASE_AGI = int.Parse(prefix[44]);
        PIRATE.STATS.BASE_DEX = int.Parse(prefix[45]);
        PIRATE.STATS.BASE_LUCK = int.Parse(prefix[46]);
        PIRATE.STATS.BASE_HP = int.Parse(prefix[47]);
        PIRATE.STATS.BASE_XP = int.Parse(prefix[48]);
        PIRATE.STATS.KILLS = int.Parse(prefix[49]);
        PIRATE.STATS.XP = int.Parse(prefix[50]);
        PIRATE.STATS.voice = prefix[51];
        PIRATE.STATS.voice_pitch = float.Parse(prefix[52]);

        // Init runs after the fields up to 52 are set, and fields 53 onward are assigned after it;
        // moving an assignment across this call changes what Init sees.
        PIRATE.Init();
		
		PIRATE.STATS.BASE_GROUP = int.Parse(prefix[53]);	
		
		PIRATE.STATS.crap = int.Parse(prefix[54]);	
		PIRATE.STATS.base_crap = int.Parse(prefix[55]);
		PIRATE.STATS.shacklepos = ConvertStringToV3(prefix[56]);
		PIRATE.STATS.AI = int.Parse(prefix[57]);
		PIRATE.STATS.EQUIP3 = int.Parse(prefix[58]);
		PIRATE.STATS.AI_GRAPPLE = int.Parse(prefix[59]);
		PIRATE.STATS.CONDITION = ConvertStringToStringList(prefix[60]);
		PIRATE.STATS.CONDITION_DATA = ConvertStringToIntList(prefix[61]);
		PIRATE.STATS.DRINK = float.Parse(prefix[62]);				
		PIRATE.STATS.DRINK_MAX = float.Parse(prefix[63]);
		PIRATE.STATS.FRIENDSHIP = ConvertStringToStringList(prefix[64]);
		PIRATE.STATS.FRIENDSHIP_DATA = ConvertStringToIntList(prefix[65]);
		PIRATE.STATS.TP = int.Parse(prefix[66]);
		PIRATE.STATS.BIO_BUILD = int.Parse(prefix[67]);
		PIRATE.STATS.BIO_PAST = int.Parse(prefix[68]);
		PIRATE.STATS.BIO_ATTITUDE = int.Parse(prefix[69]);
		PIRATE.STATS.ABILITIES = ConvertStringToStringList(prefix[70]);
		PIRATE.STATS.ABILITIES_LV = ConvertStringToIntList(prefix[71]);
		PIRATE.STATS.ABILITIES_XP = ConvertStringToIntList(prefix[72]);
		PIRATE.STATS.TOTAL_MONEY = int.Parse(prefix[73]);
		PIRATE.STATS.AI_CANNON = int.Parse(prefix[74]);
		
        // Records with fewer than 77 fields throw at index 75 or 76. The error is logged, and
        // AI_GROUP and AI_RETREAT keep the values they had after Init.
        try
        {
            //legacy save support
            PIRATE.STATS.AI_GROUP = int.Parse(prefix[75]);
            PIRATE.STATS.AI_RETREAT = int.Parse(prefix[76]);
        }
        catch { Debug.LogError("Old Legacy save, could not get some data!"); }
		
		// Looks, melee mode and the group from field 30 are applied only after every stat is in
		// place.
		Engine.instance.OurShipDATA.RandomizeLook(PIRATE, PIRATE.prefab_index, false);
		Engine.instance.OurShipDATA.SwitchToMelee(PIRATE);
		
		PIRATE.SetGroup(int.Parse(prefix[30]));
	}
	
	/// <summary>
	/// Parses "x_y_z", for example "1.5_2_0" into (1.5, 2, 0). An empty string gives Vector3.zero;
	/// any other string needs three parts.
	/// </summary>
	internal Vector3 ConvertStringToV3(string dat)
	{
		if(dat.Length==0) return Vector3.zero;
		string[] prefix = dat.Split(new char[]{'_'});
		return new Vector3(float.Parse(prefix[0]), float.Parse(prefix[1]), float.Parse(prefix[2]));
	}

	/// <summary>
	/// Parses "x_y" into a Vector2. Unlike ConvertStringToV3, there is no empty-string case.
	/// </summary>
	internal Vector2 ConvertStringToV2(string dat)
	{
		string[] prefix = dat.Split(new char[]{'_'});
		return new Vector2(float.Parse(prefix[0]), float.Parse(prefix[1]));
	}

	/// <summary>
	/// Parses "r_g_b", with alpha fixed at 1.
	/// </summary>
	internal Color ConvertStringToColor(string dat)
	{
		string[] prefix = dat.Split(new char[]{'_'});
		return new Color(float.Parse(prefix[0]), float.Parse(prefix[1]), float.Parse(prefix[2]),1);
	}
	
	/// <summary>
	/// Empty pieces are skipped, so "3__5_" gives [3, 5] and "_" gives an empty list.
	/// </summary>
	internal List<int> ConvertStringToIntList(string dat)
	{
		string[] prefix = dat.Split(new char[]{'_'});
		List<int> ints = new List<int>();
		for(int i=0;i<prefix.Length;i++)
		{
			if(prefix[i]!=string.Empty)
			ints.Add(int.Parse(prefix[i]));
		}
		return ints;
	}
	
	/// <summary>
	/// Splits the same way as ConvertStringToIntList but without parsing: "a_b_" gives ["a", "b"].
	/// </summary>
	internal List<string> ConvertStringToStringList(string dat)
	{
		string[] prefix = dat.Split(new char[]{'_'}); 
		List<string> ints = new List<string>();
		for(int i=0;i<prefix.Length;i++)
		{
			if(prefix[i]!=string.Empty)
				ints.Add(prefix[i]);
		}
		return ints;
	}
	
	/// <summary>
	/// In legacy mode, the slot's stored world tags are deleted so an earlier world's tags do not
	/// return through Loading. The names are taken from the UI labels without newlines, and the
	/// story screen opens and its coroutine starts.
	/// </summary>
	public void StartNewGame()
	{
		if (!Engine.instance.UseXmlSaves)
        {
            string key = SLOT + "_worldDescriptions";
            if (PlayerPrefs.HasKey(key))
            {
                Debug.Log(string.Format("Deleting key '{0}' from PlayerPrefs", key));
                PlayerPrefs.DeleteKey(key);
            }
        }

		world_name = ui_worldname.text.Replace("\n", string.Empty);
		captain_name = ui_captainname.text.Replace("\n", string.Empty);

		story.Toggle();
		StartCoroutine(story.StartStory());
	}
	
	public void ReturnToMainMenu()
	{
        // Runs only when the game is paused or over (gameover not 0).
        if (!Simulation.instance.pause && Simulation.instance.gameover == 0f) return;

		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
		{
			// && binds tighter than ||, so a team-0 pirate is moved when it is on a hook, or when
			// it is off the ship while no island is loaded.
			if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0 && Engine.instance.OurShipDATA.Crew[i].STATS.OnHook != null || Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0 && Engine.instance.OurShipDATA.Crew[i].prefab.transform.parent != Engine.instance.OurShipDATA.transform && !IslandGenerator.instance.HasIsland)
			{
				Engine.instance.OurShipDATA.Crew[i].ResetHook();
				Vector3 center = Engine.instance.OurShipDATA.ShipCenter(0.5f);
				// When ShipCenter returns Vector3.zero, the pirate stays where it is; otherwise
				// only its x and y change.
				if (center != Vector3.zero)
					Engine.instance.OurShipDATA.Crew[i].prefab.transform.position = new Vector3(center.x, center.y, Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.z);
			}
		}
		
		//SAVE IF ALIVE
		ReturnToMainMenuCourotine();
	}

	/// <summary>
	/// Reloads the menu scene without saving, through ReturnToMainMenuCourotineNoSave.
	/// </summary>
	public void ReLoadGame()
	{
		StartCoroutine(ReturnToMainMenuCourotineNoSave());
	}

	/// <summary>
	/// Wipes the current game for a new random one. It empties the legacy slot file, hides the
	/// game-over panels and zeroes gold. It also clears enemies, sea points, raw island data, ship
	/// tiles, crew objects, wild spawns, equips and items, then starts SaveNewGame. The flags after
	/// StartCoroutine are set while SaveNewGame waits on its first pause.
	/// </summary>
	public void RestartRandomGame()
	{
		Simulation.instance.menu = true;
		// When UseXmlSaves is off, the LoadGame inside SaveNewGame reads this empty file and finds
		// no chunks, so Loading only resets its flags.
		System.IO.File.WriteAllText(string.Empty + SLOT + ".save", string.Empty);
		GameObject.Find("GAMEOVER").GetComponent<TweenAlpha>().Play(false);
		GameObject.Find("GAMEOVER.INFO").GetComponent<TweenAlpha>().Play(false);
		Engine.instance.OurShipDATA.GOLD = 0;
		IslandGenerator.instance.ClearSceneFromEnemies();
		SeaPoints.Clear();
		IslandGenerator.instance.RawIslandData.Clear();
		for (int i = 0; i < Engine.instance.OurShipDATA.ShipItems.Length; i++)
			Destroy(Engine.instance.OurShipDATA.ShipItems[i].gameObject);
		Engine.instance.OurShipDATA.ShipItems = null;
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
		{
			Destroy(Engine.instance.OurShipDATA.Crew[i].prefab);
			Destroy(Engine.instance.OurShipDATA.Crew[i].emblem);
		}
		Engine.instance.OurShipDATA.Crew.Clear();
		Engine.instance.OurShipDATA.enemies = 0;
		Engine.instance.OurShipDATA.allies = 0;
		Engine.instance.OurShipDATA.ShipItems = null;
		
		for (int i = 0; i < Wild.instance.SpawnedWilds.Count; i++)
		{
			if (Wild.instance.SpawnedWilds[i] != null)
				Destroy(Wild.instance.SpawnedWilds[i].gameObject);
		}
		
		Wild.instance.SpawnedWilds.Clear();
		
		Engine.instance.Equips.ITEMS.Clear();
		Engine.instance.OurShipDATA.ITEMS.Clear();

		StartCoroutine(SaveNewGame());
		Simulation.instance.gameover =0f;
		Simulation.instance.onceesc = false;
		Simulation.instance.menu = false;
	}
	
	/// <summary>
	/// Application.Quit does not end this method, so the fader lines after it still run.
	/// </summary>
	public void Close()
	{
		Destroy(Simulation.instance);
		Destroy(Engine.instance);
		Application.Quit();
		FaderTweener.from=0;
		FaderTweener.to=1f;
		FaderTweener.Play(true);
	}
	
	/// <summary>
	/// Despite its name, this is a plain method. With no captain, it goes straight back to the menu
	/// scene without saving. When the game is not over, the ship is docked and no ship encounter is
	/// active (SHIP_ENCOUNTER_ID -1), the crew is teleported to the ship and the game saved first.
	/// In any other case, a yes/no dialog warns that nothing will be saved, and the same reset runs
	/// only on Yes.
	/// </summary>
	public void ReturnToMainMenuCourotine()
	{
		if (Engine.instance.OurShipDATA.Captain == null)
		{
			Simulation.instance.menu = true;
			Simulation.instance.pause =false;
			Time.timeScale =1f;
			
			FaderTweener.from =0;
			FaderTweener.to =1f;
			FaderTweener.Play(true);
			// Tweeners under the ship's grandparent transform are disabled and the ship holder's
			// transform is zeroed before the scene reload.
			UITweener[] shiptweeners = Engine.instance.OurShipDATA.transform.parent.parent.GetComponentsInChildren<UITweener>();
			for (int i = 0; i < shiptweeners.Length; i++)
				shiptweeners[i].enabled = false;
			
			Engine.instance.OurShipDATA.parent.transform.position = Vector3.zero;
			Engine.instance.OurShipDATA.parent.transform.localPosition = Vector3.zero;
			Engine.instance.OurShipDATA.parent.transform.eulerAngles = Vector3.zero;
			
			Application.LoadLevel("backupnewmuutto");
			
			// The fader's target is left at 0.8; the load paths check for that value and then fade
			// from 0.8 instead of from 0.
			instance.FaderTweener.from = 0;
			instance.FaderTweener.to = 0.8f;
			
		}
		else
		if (Simulation.instance.gameover ==0f && Simulation.instance.SAILING == 0 && ShipLibrary.instance.SHIP_ENCOUNTER_ID == -1)
		{
            if (Engine.instance.UseAutosave)
            {
                Engine.instance.TeleportCrewToShip(false);
                SaveGame();
            }
            else
            {
                Engine.instance.TeleportCrewToShip(false);
                SaveGame();
            }

            Simulation.instance.menu = true;
            Simulation.instance.pause = false;
            Time.timeScale = 1f;

            FaderTweener.from = 0;
            FaderTweener.to = 1f;
            FaderTweener.Play(true);
            UITweener[] shiptweeners = Engine.instance.OurShipDATA.transform.parent.parent.GetComponentsInChildren<UITweener>();
            for (int i = 0; i < shiptweeners.Length; i++)
                shiptweeners[i].enabled = false;

            Engine.instance.OurShipDATA.parent.transform.position = Vector3.zero;
            Engine.instance.OurShipDATA.parent.transform.localPosition = Vector3.zero;
            Engine.instance.OurShipDATA.parent.transform.eulerAngles = Vector3.zero;

            Application.LoadLevel("backupnewmuutto");

            instance.FaderTweener.from = 0;
            instance.FaderTweener.to = 0.8f;
		}
		else
		{
			YesNoMessage.YesButtonDelegate returnToMainMenuDelegate = delegate ()
			{
				Simulation.instance.menu = true;
				Simulation.instance.pause =false;
				Time.timeScale =1f;
				
				// In the dialog branch, the fader is set straight to opaque rather than tweened.
				FaderTweener.alpha =1;
				UITweener[] shiptweeners = Engine.instance.OurShipDATA.transform.parent.parent.GetComponentsInChildren<UITweener>();
				for (int i = 0; i < shiptweeners.Length; i++)
					shiptweeners[i].enabled = false;
				
				Engine.instance.OurShipDATA.parent.transform.position = Vector3.zero;
				Engine.instance.OurShipDATA.parent.transform.localPosition = Vector3.zero;
				Engine.instance.OurShipDATA.parent.transform.eulerAngles = Vector3.zero;

                Application.LoadLevel("backupnewmuutto");

                instance.FaderTweener.from = 0;
                instance.FaderTweener.to = 0.8f;
            };
			string headerText = Language.GetTranslation("Confirm Action");
			string bodyText = Language.GetTranslation("If you exit your game now the game will not be saved, are you sure you want to exit?");
			NotificationSystem.instance.ShowYesNoMessage(headerText, bodyText, returnToMainMenuDelegate);
		}
	}

	/// <summary>
	/// Records the slot in the RESTART key and fades out over a second. It then resets the ship
	/// holder and reloads the menu scene a second later, without saving.
	/// </summary>
	public IEnumerator ReturnToMainMenuCourotineNoSave()
	{
		PlayerPrefs.SetInt("RESTART",SLOT);
		
		Simulation.instance.menu = true;
		Simulation.instance.pause =false;
		Time.timeScale =1f;
		
		FaderTweener.from =0;
		FaderTweener.to =1f;
		FaderTweener.Play(true);
		yield return new WaitForSeconds(1f);
		Simulation.instance.afterdeathdelay=0f;
		
		Engine.instance.selected_pirate = -1;
		
		UITweener[] shiptweeners = Engine.instance.OurShipDATA.transform.parent.parent.GetComponentsInChildren<UITweener>();
		for (int i = 0; i < shiptweeners.Length; i++)
			shiptweeners[i].enabled = false;
		
		Engine.instance.OurShipDATA.parent.transform.position = Vector3.zero;
		Engine.instance.OurShipDATA.parent.transform.localPosition = Vector3.zero;
		Engine.instance.OurShipDATA.parent.transform.eulerAngles = Vector3.zero;
		
		yield return new WaitForSeconds(1f);
		
		Application.LoadLevel("backupnewmuutto");
		
		instance.FaderTweener.from = 0;
		instance.FaderTweener.to = 0.8f;
		
	}
	
	/// <summary>
	/// Returns false when an entry for this map position and event records today's day. The id is
	/// "X/Y/ev" and the day is field 3 of the entry, so ev must not contain '/'. With X 32, Y 48,
	/// day 5 and an entry "32/48/tavern/5", EventCan("tavern") returns false until the day changes
	/// to 6.
	/// </summary>
	public bool EventCan(string ev)
	{
		string id = Simulation.instance.X + "/" + Simulation.instance.Y + "/" + ev;
		
		for (int i = 0; i < eventsOccured.Count; i++)
		{
			if (eventsOccured[i].Contains(id))
			{
				string[] prefix = eventsOccured[i].Split(new char[]{'/'});
				if (Simulation.instance.day == int.Parse(prefix[3]))
					return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Records that the event happened today. The first entry containing "X/Y/ev" has its day
	/// replaced; if there is none, a new "X/Y/ev/day" entry is appended.
	/// </summary>
	public void EventSet(string ev)
	{
		string id = Simulation.instance.X + "/" + Simulation.instance.Y + "/" + ev;
		
		for (int i = 0; i < eventsOccured.Count; i++)
		{
			if (eventsOccured[i].Contains(id))
			{
				eventsOccured[i] = id + "/" + Simulation.instance.day;
				return;
			}
		}
		eventsOccured.Add(id + "/" + Simulation.instance.day);
	}

	public void StartingItems()
	{
		float barelNumber = 1f;
	}

	/// <summary>
	/// Fills the inventory for testing: 999 of every tile and of each passive item whose tp is
	/// below 1, 100 TP for every crew member plus 50 for the selected one, a generated weapon in
	/// the selected pirate's second slot, and 80000 gold. selected_pirate has to be a valid crew
	/// index, not -1.
	/// </summary>
	public void DevItems()
	{
		for (int i = 0; i < Engine.instance.Tiles.Count; i++)
		{
			Item item = new Item();
			item.index = i;
			item.category = "tiles";
			item.amount = 999;
			Engine.instance.OurShipDATA.ITEMS.Add(item);
		}
		for (int i = 0; i < Engine.instance.Equips.PassiveItems.Count; i++)
		{
			if (Engine.instance.Equips.PassiveItems[i].tp < 1)
			{
				Item item = new Item();
				item.index = i;
				item.category = "passive";
				item.amount = 999;
				Engine.instance.OurShipDATA.ITEMS.Add(item);
			}
		}
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
			Engine.instance.OurShipDATA.Crew[i].STATS.TP += 100;
		Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.TP += 50;
		Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.EQUIP2 = Engine.instance.Equips.GenerateWeapon(false, 1, 0, 4);
		
		Engine.instance.OurShipDATA.GOLD += 80000;
	}
	
	/// <summary>
	/// Writes the legacy save: eleven header lines in the order Loading reads them, then "[chunk]",
	/// HOST_ADRESS, "[chunk]", a newline and _core. Loading expects _core to hold the '@'-separated
	/// categories. Bounty values and world tags go to slot-prefixed PlayerPrefs keys instead of the
	/// file.
	/// </summary>
	public void SaveFinal(string _core)
	{
		string blueprint = string.Empty + ui_captainname.text.Replace("\n", string.Empty) + "\n";
		blueprint = blueprint + string.Empty + ui_worldname.text.Replace("\n", string.Empty) + "\n";
		blueprint = blueprint + string.Empty + Simulation.instance.minute + "_" + Simulation.instance.hour + "_" + Simulation.instance.day + "_" + Simulation.instance.month + "_" + Simulation.instance.year + "\n";
		// Played time is stored as whole seconds, adding this session's time to played_time.
		blueprint = blueprint + string.Empty + (int)(played_time + (Time.time - this_session_played_time)) + "\n";
		
		blueprint = blueprint + string.Empty + Simulation.instance.SAIL_x + "\n";
		blueprint = blueprint + string.Empty + Simulation.instance.SAIL_y + "\n";
		blueprint = blueprint + string.Empty + Simulation.instance.SAILING + "\n";
		blueprint = blueprint + string.Empty + Simulation.instance.MINUTES_SAIL + "\n";
		
		blueprint = blueprint + string.Empty + Engine.instance.OurShipDATA.GOLD + "\n";
		
		blueprint = blueprint + string.Empty + Simulation.instance.X + "\n";
		blueprint = blueprint + string.Empty + Simulation.instance.Y + "\n";
		// Each tag is followed by '_', so ["easy","war"] becomes "easy_war_", which Loading splits
		// back on '_'.
		string meta = string.Empty;
		for (int i = 0; i < instance.WorldDescription.Count; i++)
		{
			Debug.Log(string.Format("contents of meta string when saving: '{0}'", meta));
			meta = meta + instance.WorldDescription[i] + "_";
		}
		blueprint = blueprint + "[chunk]" + HOST_ADRESS + "[chunk]\n" + _core;
		
		
		System.IO.File.WriteAllText(string.Empty + SLOT + ".save", blueprint);
		PlayerPrefs.SetString(SLOT + "_bounty_target", bounty_name);
		PlayerPrefs.SetString(SLOT + "_bounty_island", bounty_island);
		PlayerPrefs.SetInt(SLOT + "_bounty_killed", bounty_killed);

		PlayerPrefs.SetString(SLOT + "_worldDescriptions", meta);
	}
	
	/// <summary>
	/// Legacy new-game flow. It empties the slot file, fades, resets the calendar to 07:00 on day
	/// 1, month 1, year 1, and calls LoadGame, which in legacy mode reads the empty file and
	/// finishes without data. It then waits until loading is false, zeroes sailing state and gold,
	/// clears raw island data and starts GenerateIslandSkeletons.
	/// </summary>
	public IEnumerator SaveNewGame()
	{
		if (!Engine.instance.UseXmlSaves)
		{
			System.IO.File.WriteAllText(string.Empty + SLOT + ".save", string.Empty);
		}
		
		// Same fader rule as the loaders, without the transparency check: a 0.8 target fades from
		// 0.8 to 1, and any other target fades to 1.
		if (FaderTweener.to==0.8f) { FaderTweener.from = 0.8f; FaderTweener.to = 1f; } else{ FaderTweener.to =1f; }
		FaderTweener.Reset();
		FaderTweener.Play(true);
		yield return new WaitForSeconds(1f);
		
		Simulation.instance.hour = 7;
		Simulation.instance.day = 1;
		Simulation.instance.month = 1;
		Simulation.instance.year = 1;
		Simulation.instance.minute =0;
		Simulation.instance.SAIL_x =0f;
		Simulation.instance.SAIL_y =0f;
		string cap =ui_worldname.text;
		string worl =ui_worldname.text;
		
		LoadGame();

        Engine.instance.MAP.renderer.material.SetVector("_NoiseOffset", new Vector4(0,0,Mathf.Abs(ui_worldname.text.Replace("\n", string.Empty).GetHashCode()/100000),0));

		// Polls every tenth of a second until the LoadGame above has cleared the loading flag.
		while (loading)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		ui_worldname.text =cap;
		ui_worldname.text =worl;
		
		StartingItems();
		
		Simulation.instance.SAILING =0;
		Engine.instance.OurShipDATA.GOLD =0;
		// Raw island data is cleared so that GenerateIslandSkeletons fills it from scratch.
		IslandGenerator.instance.RawIslandData.Clear();
		
		StartCoroutine(GenerateIslandSkeletons());
	}


    /// <summary>
    /// XML new-game flow. It fades out, resets the calendar, prepares the scene with
    /// LoadGameBitsAndPieces and sets the map noise from the world name. It then generates the
    /// world with GenerateWorldEnhanced, builds the starting island at the player's coordinates,
    /// asks the ship to refresh cached positions and, a frame later, ends with FinnishStartingGame.
    /// Each yield return StartCoroutine waits for that coroutine to end.
    /// </summary>
    public IEnumerator SaveNewGameXml()
    {
        yield return StartCoroutine(TransitionManager.instance.FadeOutAndWait());

            Simulation.instance.hour = 7;
        Simulation.instance.day = 1;
        Simulation.instance.month = 1;
        Simulation.instance.year = 1;
        Simulation.instance.minute =0;
        Simulation.instance.SAIL_x =0f;
        Simulation.instance.SAIL_y =0f;
        string cap =ui_worldname.text;
        string worl =ui_worldname.text;

        yield return StartCoroutine(LoadGameBitsAndPieces());

        // Same noise rule as the loaders: the absolute value of the name's hash divided by 100000
        // as an integer.
        Engine.instance.MAP.renderer.material.SetVector("_NoiseOffset", new Vector4(0,0,Mathf.Abs(ui_worldname.text.Replace("\n", string.Empty).GetHashCode()/100000),0));
		ui_worldname.text =cap;
		ui_worldname.text =worl;
		
		StartingItems();
		
		Simulation.instance.SAILING =0;

        yield return StartCoroutine(GenerateWorldEnhanced());

		// GenerateWorldEnhanced set X and Y to the starting town's cell before this lookup.
		IslandData startingIsland = IslandGenerator.instance.GetIsland((int)Simulation.instance.X, (int)Simulation.instance.Y);
		if (startingIsland != null)
		{
			IslandGenerator.instance.CurrentIsland = startingIsland;
			startingIsland.Instantiate();
		}

        Engine.instance.OurShipDATA.RefreshCachedPositionsNow = true;

        yield return null;

        // FinnishStartingGame places the starting crew using IslandCenter, so it runs after the
        // island is built.
        FinnishStartingGame();
    }

    /// <summary>
    /// Builds the starting ship from fixed tiles. There is a floor row at y -7 from x -23 to -17
    /// with a cannon at -16, floor ends at (-23, -6) and (-16, -6), and walls at z 2 from x -22 to
    /// -17 on row -6.
    /// </summary>
    public void GeneratePlayerStartingShip()
    {
        Debug.Log("GeneratePlayerStartingShip");

        GameObject ob = Engine.instance.ConstructTile(new Vector3(-17, -7, 0), 1, false, true);///FLOOR
        ob = Engine.instance.ConstructTile(new Vector3(-18, -7, 0), 1, false, true);///FLOOR
        ob = Engine.instance.ConstructTile(new Vector3(-19, -7, 0), 1, false, true);///FLOOR
        ob = Engine.instance.ConstructTile(new Vector3(-20, -7, 0), 1, false, true);///FLOOR
        ob = Engine.instance.ConstructTile(new Vector3(-21, -7, 0), 1, false, true);///FLOOR
        ob = Engine.instance.ConstructTile(new Vector3(-22, -7, 0), 1, false, true);///FLOOR
        ob = Engine.instance.ConstructTile(new Vector3(-23, -7, 0), 1, false, true);///FLOOR
        ob = Engine.instance.ConstructTile(new Vector3(-16, -7, 0), 5, false, true);///Cannon

        ob = Engine.instance.ConstructTile(new Vector3(-23, -6, 0), 1, false, true);///FLOOR
        ob = Engine.instance.ConstructTile(new Vector3(-16, -6, 0), 1, false, true);///FLOOR

        ob = Engine.instance.ConstructTile(new Vector3(-17, -6, 2f), 2, false, true);//Wall
        ob = Engine.instance.ConstructTile(new Vector3(-18, -6, 2f), 2, false, true);///Wall
        ob = Engine.instance.ConstructTile(new Vector3(-19, -6, 2f), 2, false, true);//Wall
        ob = Engine.instance.ConstructTile(new Vector3(-20, -6, 2f), 2, false, true);///Wall
        ob = Engine.instance.ConstructTile(new Vector3(-21, -6, 2f), 2, false, true);//Wall
        ob = Engine.instance.ConstructTile(new Vector3(-22, -6, 2f), 2, false, true);///Wall


        // IsFirstTime decides whether the two helm tiles are built, or handed over as three tile
        // items plus one passive item to place.
        if (!TutorialMarker.instance.IsFirstTime())
        {
            ob = Engine.instance.ConstructTile(new Vector3(-18, -6, 0), 23, false, true);///Helm
            ob = Engine.instance.ConstructTile(new Vector3(-17, -6, 0), 23, false, true);///Helm
        }
        else
        {
            Item item = new Item();
            item.index = 23;
            item.category = "tiles";
            item.amount = 3;
            Engine.instance.OurShipDATA.ITEMS.Add(item); //Give tiles
            item = new Item();
            item.index = 44; //portaler
            item.category = "passive";
            item.amount = 1; //Give portaler
            Engine.instance.OurShipDATA.ITEMS.Add(item);
        }
    }

	/// <summary>
	/// Older world generator. It walks a grid of cells 16 pixels apart over a copy of the map
	/// texture. The first cell within 60 pixels of the centre becomes the starting town and the
	/// player's position, and every other cell rolls 0 to 100 for a town, a wild island or an
	/// encounter ship. Afterwards difficulties are recalculated from the final spawn, four random
	/// ships become bosses and five random picks get parrots.
	/// </summary>
	public IEnumerator GenerateWorldClassic()
	{
        GeneratePlayerStartingShip();
		Engine.instance.OurShipDATA.UsePositionCaching = false;
		generatingIslandSkeletons = true;
		
		yield return null;
		
		//MENU TWEEN
		Engine.instance.OurShipDATA.parent.GetComponent<TweenRotation>().Toggle();
		Engine.instance.OurShipDATA.parent.GetComponent<TweenPosition>().Toggle();
		
		List<Vector2> locations = new List<Vector2>();
		List<Vector2> locations_islands = new List<Vector2>();
		
		bool spawned = false;
		
		int mult = 16;

		Texture2D map = Instantiate(Engine.instance.MAP_LINUX_TEX) as Texture2D;
		float shiprange = 18.0f;
		
		if (instance.WorldDescription.Contains("war")) shiprange = 14.0f;
		
		float Range = 0f;
		
		int x_spawn = -1;
		int y_spawn = -1;

		long whole = map.width/mult*map.height/mult;
		long counter = 0;

		List<string> empires = new List<string>();

		List<string> current = new List<string>();
		while(current.Count != empires.Count)
		{
			string nam = empires[UnityEngine.Random.Range(0, empires.Count)];
			if(!current.Contains(nam)) current.Add(nam);
		}

        int mapHeight = map.height;
        int mapWidth = map.width;
        Debug.Log(string.Format("Map dimensions: {0}, {1}", mapWidth, mapHeight));
        for (int z = 0; z < 1; z++)
        {
			for (int x = 0; x < map.width/mult; x++)
			{
				for (int y = 0; y < map.height/mult; y++)
                {
                    // Cells in row 0 and column 0 are skipped.
                    if (x == 0 || y == 0 || x == map.width - 1 || y == map.height - 1)
                    {
                        continue;
                    }
					int xx = x*mult;
					int yy = y*mult;
					
					int failed = 0;
					bool can = true;
					
					Vector2 lo = new Vector2(xx, yy);
					
					// Random.Range with int arguments excludes the upper bound, so RES is 0 to
					// 100: 0 to 10 gives a town, 11 to 60 a wild island, 61 to 100 a ship.
					int RES = UnityEngine.Random.Range(0, 101);
						
                    // With a 512-pixel texture the centre is 256, so the first cell whose
                    // coordinates are both within 60 of it is x = y = 13, pixel (208, 208), since
                    // the outer loop runs over x.
                    if (Mathf.Abs(map.height/2-xx) < 60 && Mathf.Abs(map.width/2-yy) < 60 && !spawned)
                    {
						    x_spawn = xx;
						    y_spawn = yy;
						    spawned = true;

						    Simulation.instance.X = x_spawn;
						    Simulation.instance.Y = y_spawn;

					    IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.StartingTown, x_spawn, y_spawn, true, 1);
                    }
                        else if (RES <= 10)
                        {
                        IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.Town, xx, yy, false, 1);
                    }
                        else if (RES <= 60)
                        {
                        IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.RandomWild, xx, yy, false, 1);
                    }
                    else
                    {
						
						// Ships generated before the spawn cell is found measure from (-1, -1);
						// the pass after the loop recomputes every difficulty once the spawn is
						// known.
						float rr = Mathf.Abs(Vector2.Distance(new Vector2(xx, yy), new Vector2(x_spawn, y_spawn)));

						MapShip _ship = new MapShip();
						_ship.location = new Vector2(xx, yy);
						// Difficulty grows by 1 every 35 pixels: a ship 100 pixels from spawn gets
						// 1 + 2 = 3.
						_ship.dificulty = 1 + (int)(rr / 35);

						if (map.width/3 > xx && map.height/3 > yy && current.Count > 0)
						{
							_ship.crew_name = current[0];
						}
						else if (map.width/1.5f < xx && map.height/3 > yy && current.Count > 1)
						{
							_ship.crew_name = current[1];
						}
						else if (map.width/1.5f < xx && map.height/1.5f < yy && current.Count > 2)
						{
							_ship.crew_name = current[2];
						}
						else if (map.width/3 > xx && map.height/1.5f < yy && current.Count > 3)
						{
							_ship.crew_name = current[3];
						}
						else
						{
							_ship.crew_name = "Pirate";
							if(UnityEngine.Random.Range(1, 10) != 1)
								UnityEngine.Random.Range(1, 8);
						}

						SHIPS.Add(_ship);
					}
					
					SeaPoints.Add(lo);
					
					counter++;
				}

				string text1 = Language.GetTranslation("Generating World Map");
				string text2 = Language.GetTranslation("Locations");
				string text3 = Language.GetTranslation("Encounters");
				// Progress is updated once per column. With a 512 texture, whole is 32 × 32 =
				// 1024, so 512 processed cells show 50%.
				story.label.text = string.Format("{0} [77FF77]{1}[-]%", text1, ((long)((float)counter / (float)whole * 100f)).ToString()); 
				story.answer1.text = string.Format("{0} - [FFFF77]{1}[-]", text2, locations.Count);
				story.answer2.text = string.Format("{0} - [FFFF77]{1}[-]", text3, SHIPS.size);
				yield return null;
			}
		}
		
		// Recomputes ship and island difficulties against the final spawn point.
		for (int i = 0; i < SHIPS.size; i++)
		{
			float rr = Mathf.Abs(Vector2.Distance(new Vector2(SHIPS[i].location.x, SHIPS[i].location.y), new Vector2(x_spawn, y_spawn)));
			SHIPS[i].dificulty = 1 + (int)(rr / 35);
		}

		foreach (IslandData island in IslandGenerator.instance.Islands)
		{
			float rr = Mathf.Abs(Vector2.Distance(new Vector2(island.X, island.Y), new Vector2(x_spawn, y_spawn)));
			island.Difficulty = 1 + (int)(rr / 35);
		}
		story.label.text = "Generating World Map [77FF77]100[-]%";
		
		
		yield return null;
		
		
		// Four distinct boss indices are drawn, so Engine.Equips.Boss has to hold at least four
		// entries for this loop to end.
		List<int> Bosses = new List<int>();
		while(Bosses.Count < 4)
		{
			int boss = UnityEngine.Random.Range(0, Engine.instance.Equips.Boss.Count);
			
			if(!Bosses.Contains(boss)) Bosses.Add(boss);
		}
		
		if (SHIPS.size > 0)
		{
			for (int i = 0; i < Bosses.Count; i++)
			{
				// Each of four random ships gets difficulty 1000 plus its boss number and a random
				// crew name.
				int iin = UnityEngine.Random.Range(0, SHIPS.size);
				SHIPS[iin].dificulty = 1000+i;
                SHIPS[iin].crew_name = Engine.instance.LIBRARY.GenerateRandomCrewName();
			}
		}
		// Five random picks get parrots; the same island can be picked more than once.
		for (int i = 0; i < 5; i++)
			IslandGenerator.instance.Islands[UnityEngine.Random.Range(0, IslandGenerator.instance.Islands.Count)].HasParrots = true;
		
		for (int i = 0; i < MenuAnchors.Count; i++)
			MenuAnchors[i].SetActive(false);
		
		for (int i = 0; i < InGameAnchors.Count; i++)
			InGameAnchors[i].SetActive(true);
		
		// Cleared before UsePositionCaching is turned back on below; from here IsLoading no longer
		// reports generation.
		generatingIslandSkeletons = false;
		
		story.label.text = string.Empty;
		story.ClearQuestions();
		Engine.instance.OurShipDATA.UsePositionCaching = true;
	}

	
	/// <summary>
	/// Current world generator, used by SaveNewGameXml. The spawn is fixed at cell (16, 16), pixel
	/// (256, 256). The four corner cells one step in from the edge hold boss ships with difficulty
	/// 1000 to 1003, and every other cell draws Town, Island or Ship with weights 10, 50 and 40.
	/// Region rules then choose island types and crew names: cells near the two poles first, then
	/// within 15 cells of each corner, then the default.
	/// </summary>
	public IEnumerator GenerateWorldEnhanced()
	{
        GeneratePlayerStartingShip();
        Engine.instance.OurShipDATA.UsePositionCaching = false;
		generatingIslandSkeletons = true;
		
		yield return null;

        //MENU TWEEN
        Engine.instance.OurShipDATA.parent.GetComponent<TweenRotation>().Toggle();
        Engine.instance.OurShipDATA.parent.GetComponent<TweenPosition>().Toggle();

        List<Vector2> locations = new List<Vector2>();
        List<Vector2> locations_islands = new List<Vector2>();

        bool spawned = false;

        int mult = 16;

        Texture2D map = Instantiate(Engine.instance.MAP_LINUX_TEX) as Texture2D;
        float shiprange = 18.0f;

        if (instance.WorldDescription.Contains("war")) shiprange = 14.0f;

        float Range = 0f;

        int x_spawn = -1;
        int y_spawn = -1;

        long whole = map.width / mult * map.height / mult;
        long counter = 0;

        List<string> empires = new List<string>();

        List<string> current = new List<string>();
        while (current.Count != empires.Count)
        {
            string nam = empires[UnityEngine.Random.Range(0, empires.Count)];
            if (!current.Contains(nam)) current.Add(nam);
        }

        // Width and height here are in cells, so a 512-pixel texture gives 32 by 32.
        int mapHeight = map.height / mult;
        int mapWidth = map.width / mult;
        Debug.Log(string.Format("Map dimensions: {0}, {1}", mapWidth, mapHeight));

        x_spawn = 16 * mult;
        y_spawn = 16 * mult;
        spawned = true;

        Simulation.instance.X = x_spawn;
        Simulation.instance.Y = y_spawn;


        // The starting town is generated in full at the spawn cell and its point added before the
        // loop, which skips that cell.
        IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.StartingTown, x_spawn, y_spawn, true, 1);

        SeaPoints.Add(new Vector2(x_spawn, y_spawn));


        WeightedList<string> MapNodeTypes = new WeightedList<string>();

        MapNodeTypes.Add("Town", 10);
        MapNodeTypes.Add("Island", 50);
        MapNodeTypes.Add("Ship", 40);

        for (int x = 0; x < mapWidth; x++)
        {
            for (int y = 0; y < mapHeight; y++)
            {
                // Row 0, column 0 and the spawn cell (16, 16) are skipped.
                if (x == 0 || y == 0 || x == mapWidth || y == mapHeight || (x == 16 && y == 16))
                {
                    continue;
                }
                int xx = x * mult;
                int yy = y * mult;


                Vector2 lo = new Vector2(xx, yy);

                //Special Factions in NPoles
                if (x == 1 && y == 1)
                {
                    // Corner cells (1, 1), (w-1, 1), (1, h-1) and (w-1, h-1) each get a boss ship,
                    // with difficulty 1000, 1001, 1002 and 1003 in that order.
                    MapShip _ship = new MapShip();
                    _ship.location = new Vector2(xx, yy);
                    _ship.dificulty = 1000;
                    _ship.crew_name = Engine.instance.LIBRARY.GenerateRandomCrewName();

                    SHIPS.Add(_ship);
                    SeaPoints.Add(lo);
                }
                else if (x == mapWidth - 1 && y == 1)
                {
                    MapShip _ship = new MapShip();
                    _ship.location = new Vector2(xx, yy);
                    _ship.dificulty = 1001;
                    _ship.crew_name = Engine.instance.LIBRARY.GenerateRandomCrewName();

                    SHIPS.Add(_ship);
                    SeaPoints.Add(lo);
                }
                else if (x == 1 && y == mapHeight - 1)
                {
                    MapShip _ship = new MapShip();
                    _ship.location = new Vector2(xx, yy);
                    _ship.dificulty = 1002;
                    _ship.crew_name = Engine.instance.LIBRARY.GenerateRandomCrewName();

                    SHIPS.Add(_ship);
                    SeaPoints.Add(lo);
                }
                else if (x == mapWidth - 1 && y == mapHeight - 1)
                {
                    MapShip _ship = new MapShip();
                    _ship.location = new Vector2(xx, yy);
                    _ship.dificulty = 1003;
                    _ship.crew_name = Engine.instance.LIBRARY.GenerateRandomCrewName();

                    SHIPS.Add(_ship);
                    SeaPoints.Add(lo);
                }
                else
                {
                    // The node type is drawn for every ordinary cell before the region checks,
                    // which only decide the island type or crew name it gets.
                    string mapNodeType = MapNodeTypes.GetRandomWeighted();

                    // The spawn distance is in pixels, while the region distances below are in
                    // cells.
                    float distanceToSpawn = Mathf.Abs(Vector2.Distance(new Vector2(xx, yy), new Vector2(x_spawn, y_spawn)));

                    float distanceToTopLeft = Mathf.Abs(Vector2.Distance(new Vector2(x, y), new Vector2(1, 1)));
                    float distanceToTopRight = Mathf.Abs(Vector2.Distance(new Vector2(x, y), new Vector2(mapWidth - 1, 1)));
                    float distanceToBottomLeft = Mathf.Abs(Vector2.Distance(new Vector2(x, y), new Vector2(1, mapHeight - 1)));
                    float distanceToBottomRight = Mathf.Abs(Vector2.Distance(new Vector2(x, y), new Vector2(mapWidth - 1, mapHeight - 1)));
                    
                    // The poles are cells (16, 1) and (16, h-1). A cell closer than 5 cells to
                    // either, such as (20, 3) at about 4.47, is polar; this is checked before the
                    // corner regions, so it wins where they overlap.
                    float distanceToNorthPole = Mathf.Abs(Vector2.Distance(new Vector2(x, y), new Vector2(16, 1)));
                    float distanceToSouthPole = Mathf.Abs(Vector2.Distance(new Vector2(x, y), new Vector2(16, mapHeight - 1)));

                    // One level per 35 pixels from spawn: cell (26, 16) is 160 pixels away and
                    // gets 1 + 4 = 5.
                    int difficulty = 1 + (int)(distanceToSpawn / 35);
                    int factionAreaSize = 15;

                    //North and South Pole are snowy icebergs
                    if (distanceToNorthPole < 5 || distanceToSouthPole < 5)
                    {
                        switch (mapNodeType)
                        {
                            case "Town":
                                    IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.Town, xx, yy, false, difficulty);
                                break;
                            case "Island":
                                    IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.SnowIsland, xx, yy, false, difficulty);
                                break;
                            case "Ship":
                                    MapShip _ship = new MapShip();
                                    _ship.location = new Vector2(xx, yy);
                                    _ship.dificulty = difficulty;
                                    _ship.crew_name = "Vikings";

                                    SHIPS.Add(_ship);
                                break;
                        }

                        SeaPoints.Add(lo);

                        counter++;
                        continue;
                    }
                    // Corner regions are tested in a fixed order (top-left, top-right,
                    // bottom-left, bottom-right) and the first match wins. Towns are plain Town
                    // islands in every region.
                    if (distanceToTopLeft < factionAreaSize)
                    {
                        switch (mapNodeType)
                        {
                            case "Town":
                                {
                                    IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.Town, xx, yy, false, difficulty);
                                }
                                break;

                            case "Island":
                                {
                                    IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.OrientalIsland, xx, yy, false, difficulty);
                                }
                                break;
                            case "Ship":
                                    MapShip _ship = new MapShip();
                                    _ship.location = new Vector2(xx, yy);
                                    _ship.dificulty = difficulty;
                                    _ship.crew_name = "Sunland";

                                    SHIPS.Add(_ship);
                                break;
                        }

                        SeaPoints.Add(lo);

                        counter++;
                        continue;
                    }
                    if (distanceToTopRight < factionAreaSize)
                    {
                        switch (mapNodeType)
                        {
                            case "Town":
                                {
                                    IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.Town, xx, yy, false, difficulty);
                                }
                                break;

                            case "Island":
                                {
                                    IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.VikingIsland, xx, yy, false, difficulty);
                                }
                                break;
                            case "Ship":
                                    MapShip _ship = new MapShip();
                                    _ship.location = new Vector2(xx, yy);
                                    _ship.dificulty = difficulty;
                                    _ship.crew_name = "Viking";


                                    SHIPS.Add(_ship);
                                break;
                        }

                        SeaPoints.Add(lo);

                        counter++;
                        continue;
                    }

                    if (distanceToBottomLeft < factionAreaSize)
                    {
                        switch (mapNodeType)
                        {
                            case "Town":
                                {
                                    IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.Town, xx, yy, false, difficulty);
                                }
                                break;

                            case "Island":
                                {
                                    IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.ThickJungleIsland, xx, yy, false, difficulty);
                                }
                                break;
                            case "Ship":
                                    MapShip _ship = new MapShip();
                                    _ship.location = new Vector2(xx, yy);
                                    _ship.dificulty = difficulty;
                                    _ship.crew_name = "Imperial";

                                    SHIPS.Add(_ship);
                                break;
                        }

                        SeaPoints.Add(lo);

                        counter++;
                        continue;
                    }

                    if (distanceToBottomRight < factionAreaSize)
                    {
                        switch (mapNodeType)
                        {
                            case "Town":
                                {
                                    IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.Town, xx, yy, false, difficulty);
                                }
                                break;

                            case "Island":
                                {
                                    IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.VolcanoIsland, xx, yy, false, difficulty);
                                }
                                break;
                            case "Ship":
                                    MapShip _ship = new MapShip();
                                    _ship.location = new Vector2(xx, yy);
                                    _ship.dificulty = difficulty;
                                    _ship.crew_name = "Colonial";

                                    SHIPS.Add(_ship);
                                break;
                        }

                        SeaPoints.Add(lo);

                        counter++;
                        continue;
                    }

                    // Cells outside every region get a Town, a RandomWild island or a "Pirate"
                    // ship.
                    switch (mapNodeType)
                    {
                        case "Town":
                            {
                                IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.Town, xx, yy, false, difficulty);
                            }
                            break;

                        case "Island":                            
                            {
                                IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.RandomWild, xx, yy, false, difficulty);
                            }
                            break;
                        case "Ship":
                                MapShip _ship = new MapShip();
                                _ship.location = new Vector2(xx, yy);
                                _ship.dificulty = difficulty;
                                _ship.crew_name = "Pirate";

                                SHIPS.Add(_ship);
                            break;
                    }

					SeaPoints.Add(lo);
					counter++;
                }
            }
            string text1 = Language.GetTranslation("Generating World Map");
            string text2 = Language.GetTranslation("Locations");
            string text3 = Language.GetTranslation("Encounters");
            // Progress is refreshed once per column, as counter over the total cell count.
            story.label.text = string.Format("{0} [77FF77]{1}[-]%", text1, ((long)((float)counter / (float)whole * 100f)).ToString());
            story.answer1.text = string.Format("{0} - [FFFF77]{1}[-]", text2, locations.Count);
            story.answer2.text = string.Format("{0} - [FFFF77]{1}[-]", text3, SHIPS.size);
            yield return null;
        }
        
        story.label.text = "Generating World Map [77FF77]100[-]%";

        yield return null;

        // Five random picks get parrots; the same island can be drawn twice.
        for (int i = 0; i < 5; i++)
            IslandGenerator.instance.Islands[UnityEngine.Random.Range(0, IslandGenerator.instance.Islands.Count)].HasParrots = true;

        for (int i = 0; i < MenuAnchors.Count; i++)
            MenuAnchors[i].SetActive(false);

        for (int i = 0; i < InGameAnchors.Count; i++)
            InGameAnchors[i].SetActive(true);

        generatingIslandSkeletons = false;

        story.label.text = string.Empty;
        story.ClearQuestions();
        Engine.instance.OurShipDATA.UsePositionCaching = true;
    }

    /// <summary>
    /// Lists every map cell that holds neither an island nor a ship, each with weight 1, on a fixed
    /// 32 by 32 grid of 16-pixel cells (512 pixels a side). Row 0, column 0 and the spawn cell (16,
    /// 16) are never listed.
    /// </summary>
    WeightedList<Vector2> GetEmptyMapLocations()
    {
        int mult = 16;

        
        int mapHeight = 512 / mult;
        int mapWidth = 512 / mult;

        int xx = 0;
        int yy = 0;

        int x = 0;
        int y = 0;

        WeightedList<Vector2> emptyLocations = new WeightedList<Vector2>();

        for (x = 0; x < mapWidth; x++)
        {
            for (y = 0; y < mapHeight; y++)
            {
                if (x == 0 || y == 0 || x == mapWidth || y == mapHeight || (x == 16 && y == 16))
                {
                    continue;
                }
                xx = x * mult;
                yy = y * mult;
                Vector2 lo = new Vector2(xx, yy);

                //Empty
                IslandData isle = IslandGenerator.instance.GetIsland(xx, yy);
                if (isle != null)
                {
                    continue;
                }

                bool shipAlreadyHere = false;
                foreach (MapShip shop in SHIPS)
                {
                    if (shop.location.x == xx && shop.location.y == yy)
                    {
                        shipAlreadyHere = true;
                    }
                }
                if (shipAlreadyHere)
                {
                    continue;
                }
                emptyLocations.Add(new Vector2(xx, yy), 1);
            }
        }
        return emptyLocations;
    }

    /// <summary>
    /// Adds one ship on a random empty cell, or nothing if there is none. The crew name follows the
    /// same region rules as GenerateWorldEnhanced, and the difficulty is 1 plus the pixel distance
    /// to (256, 256) divided by 35.
    /// </summary>
    public void RefreshRandomMapShip()
    {
        int mult = 16;
        
        int mapHeight = 512 / mult;
        int mapWidth = 512 / mult;

        int xx = 0;
        int yy = 0;

        int x = 0;
        int y = 0;

        WeightedList<Vector2> emptyLocations = GetEmptyMapLocations();
        if (emptyLocations.Count == 0)
        {
            return;
        }
        Vector2 nLoc = emptyLocations.GetRandomWeighted();

        xx = (int)nLoc.x;
        yy = (int)nLoc.y;

        // The pixel position is turned back into cell coordinates for the region checks: pixel
        // (320, 48) is cell (20, 3), which lies within 5 cells of the north pole and gets
        // "Vikings".
        x = xx / mult;
        y = yy / mult;

        float distanceToSpawn = Mathf.Abs(Vector2.Distance(new Vector2(xx, yy), new Vector2(16 * mult, 16 * mult)));

        float distanceToTopLeft = Mathf.Abs(Vector2.Distance(new Vector2(x, y), new Vector2(1, 1)));
        float distanceToTopRight = Mathf.Abs(Vector2.Distance(new Vector2(x, y), new Vector2(mapWidth - 1, 1)));
        float distanceToBottomLeft = Mathf.Abs(Vector2.Distance(new Vector2(x, y), new Vector2(1, mapHeight - 1)));
        float distanceToBottomRight = Mathf.Abs(Vector2.Distance(new Vector2(x, y), new Vector2(mapWidth - 1, mapHeight - 1)));

        float distanceToNorthPole = Mathf.Abs(Vector2.Distance(new Vector2(x, y), new Vector2(16, 1)));
        float distanceToSouthPole = Mathf.Abs(Vector2.Distance(new Vector2(x, y), new Vector2(16, mapHeight - 1)));

        int baseDificulty = 1 + (int)(distanceToSpawn / 35);

        int factionAreaSize = 15;

        //North and South Pole are snowy icebergs
        if (distanceToNorthPole < 5 || distanceToSouthPole < 5)
        {
            MapShip _ship = new MapShip();
            _ship.location = new Vector2(xx, yy);
            _ship.dificulty = baseDificulty;
            _ship.crew_name = "Vikings";

            SHIPS.Add(_ship);
            Debug.Log("Refreshed mapship at pos" + x + " " + y);

            return;
        }
        if (distanceToTopLeft < factionAreaSize)
        {
            MapShip _ship = new MapShip();
            _ship.location = new Vector2(xx, yy);
            _ship.dificulty = baseDificulty;
            _ship.crew_name = "Sunland";

            SHIPS.Add(_ship);
            Debug.Log("Refreshed mapship at pos" + x + " " + y);

            return;
        }
        if (distanceToTopRight < factionAreaSize)
        {
            MapShip _ship = new MapShip();
            _ship.location = new Vector2(xx, yy);
            _ship.dificulty = baseDificulty;
            _ship.crew_name = "Viking";


            SHIPS.Add(_ship);
            Debug.Log("Refreshed mapship at pos" + x + " " + y);

            return;
        }

        if (distanceToBottomLeft < factionAreaSize)
        {
            MapShip _ship = new MapShip();
            _ship.location = new Vector2(xx, yy);
            _ship.dificulty = baseDificulty;
            _ship.crew_name = "Imperial";

            SHIPS.Add(_ship);
            Debug.Log("Refreshed mapship at pos" + x + " " + y);

            return;
        }

        if (distanceToBottomRight < factionAreaSize)
        {
            MapShip _ship = new MapShip();
            _ship.location = new Vector2(xx, yy);
            _ship.dificulty = baseDificulty;
            _ship.crew_name = "Colonial";

            SHIPS.Add(_ship);
            Debug.Log("Refreshed mapship at pos" + x + " " + y);

            return;
        }

        MapShip ship = new MapShip();
        ship.location = new Vector2(xx, yy);
        ship.dificulty = baseDificulty;
        ship.crew_name = "Pirate";

        SHIPS.Add(ship);
        Debug.Log("Refreshed mapship at pos" + x + " " + y);
    }

    /// <summary>
    /// Fills every empty cell of the 32 by 32 grid with a new ship in one pass, using the same
    /// region and difficulty rules as RefreshRandomMapShip.
    /// </summary>
    public void RefreshMapShips()
    {
        int mult = 16;

        int mapHeight = 512 / mult;
        int mapWidth = 512 / mult;

        for (int x = 0; x < mapWidth; x++)
        {
            for (int y = 0; y < mapHeight; y++)
            {
                if (x == 0 || y == 0 || x == mapWidth || y == mapHeight || (x == 16 && y == 16))
                {
                    continue;
                }
                int xx = x * mult;
                int yy = y * mult;
                Vector2 lo = new Vector2(xx, yy);

                //Empty
                IslandData isle = IslandGenerator.instance.GetIsland(xx, yy);
                if (isle != null)
                {
                    continue;
                }

                bool shipAlreadyHere = false;
                foreach (MapShip shop in SHIPS)
                {
                    if (shop.location.x == xx && shop.location.y == yy)
                    {
                        shipAlreadyHere = true;
                    }
                }
                if (shipAlreadyHere)
                {
                    continue;
                }
                float distanceToSpawn = Mathf.Abs(Vector2.Distance(new Vector2(xx, yy), new Vector2(16 * mult, 16 * mult)));

                float distanceToTopLeft = Mathf.Abs(Vector2.Distance(new Vector2(x, y), new Vector2(1, 1)));
                float distanceToTopRight = Mathf.Abs(Vector2.Distance(new Vector2(x, y), new Vector2(mapWidth - 1, 1)));
                float distanceToBottomLeft = Mathf.Abs(Vector2.Distance(new Vector2(x, y), new Vector2(1, mapHeight - 1)));
                float distanceToBottomRight = Mathf.Abs(Vector2.Distance(new Vector2(x, y), new Vector2(mapWidth - 1, mapHeight - 1)));

                float distanceToNorthPole = Mathf.Abs(Vector2.Distance(new Vector2(x, y), new Vector2(16, 1)));
                float distanceToSouthPole = Mathf.Abs(Vector2.Distance(new Vector2(x, y), new Vector2(16, mapHeight - 1)));

                int difficulty = 1 + (int)(distanceToSpawn / 35);
                int factionAreaSize = 15;

                //North and South Pole are snowy icebergs
                if (distanceToNorthPole < 5 || distanceToSouthPole < 5)
                {
                    MapShip _ship = new MapShip();
                    _ship.location = new Vector2(xx, yy);
                    _ship.dificulty = difficulty;
                    _ship.crew_name = "Vikings";

                    SHIPS.Add(_ship);
                    Debug.Log("Refreshed mapship at pos" + x + " " + y);

                    continue;
                }
                if (distanceToTopLeft < factionAreaSize)
                {
                    MapShip _ship = new MapShip();
                    _ship.location = new Vector2(xx, yy);
                    _ship.dificulty = difficulty;
                    _ship.crew_name = "Sunland";

                    SHIPS.Add(_ship);
                    Debug.Log("Refreshed mapship at pos" + x + " " + y);

                    continue;
                }
                if (distanceToTopRight < factionAreaSize)
                {
                    MapShip _ship = new MapShip();
                    _ship.location = new Vector2(xx, yy);
                    _ship.dificulty = difficulty;
                    _ship.crew_name = "Viking";


                    SHIPS.Add(_ship);
                    Debug.Log("Refreshed mapship at pos" + x + " " + y);

                    continue;
                }

                if (distanceToBottomLeft < factionAreaSize)
                {
                    MapShip _ship = new MapShip();
                    _ship.location = new Vector2(xx, yy);
                    _ship.dificulty = difficulty;
                    _ship.crew_name = "Imperial";

                    SHIPS.Add(_ship);
                    Debug.Log("Refreshed mapship at pos" + x + " " + y);

                    continue;
                }

                if (distanceToBottomRight < factionAreaSize)
                {
                    MapShip _ship = new MapShip();
                    _ship.location = new Vector2(xx, yy);
                    _ship.dificulty = difficulty;
                    _ship.crew_name = "Colonial";

                    SHIPS.Add(_ship);
                    Debug.Log("Refreshed mapship at pos" + x + " " + y);

                    continue;
                }


                MapShip ship = new MapShip();
                ship.location = new Vector2(xx, yy);
                ship.dificulty = difficulty;
                ship.crew_name = "Pirate";

                SHIPS.Add(ship);
                Debug.Log("Refreshed mapship at pos" + x + " " + y);
            }
        }
    }
	
	/// <summary>
	/// With pan true, the selection is cleared, and the ship system, parrots and world map are
	/// scaled to 0.001 in arena mode or back to 1 otherwise. The first crew member in group 10 is
	/// then selected. With pan true, the character sheet tween is played forward if it currently
	/// points in reverse, and the camera holder tweens to that pirate.
	/// </summary>
	public void PanCamera(bool pan)
	{
		if(pan)
		{
		Engine.instance.selected_pirate = -1;
		if(instance.HOST_ADRESS=="arena"){
		GameObject.Find("SHIP SYSTEM").transform.localScale=new Vector3(0.001f,0.001f,0.001f);
		GameObject.Find("PARROTS").transform.localScale=new Vector3(0.001f,0.001f,0.001f);
		GameObject.Find("WORLD MAP").transform.localScale=new Vector3(0.001f,0.001f,0.001f);	
		}else{
		GameObject.Find("SHIP SYSTEM").transform.localScale=new Vector3(1f,1f,1f);
		GameObject.Find("PARROTS").transform.localScale=new Vector3(1f,1f,1f);
		GameObject.Find("WORLD MAP").transform.localScale=new Vector3(1f,1f,1f);
		}
		}
		
		//FIND SELECTED PIRATE
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
			{
				// With pan false the selection is not cleared first, so an earlier selected_pirate
				// stays when nobody is in group 10.
				if (Engine.instance.OurShipDATA.Crew[i].STATS.GROUP == 10)
				{
					Engine.instance.selected_pirate = i;
					if (pan && Engine.instance.CharSheet.GetComponent<TweenPosition>().direction== AnimationOrTween.Direction.Reverse)
					{
						Debug.Log("CharSheet tween activated");
						Engine.instance.CharSheet.GetComponent<TweenPosition>().Reset();
						Engine.instance.CharSheet.GetComponent<TweenPosition>().enabled = true;
						Engine.instance.CharSheet.GetComponent<TweenPosition>().Play(true);
					}
					
					break;
				}
			}
		
		if (Engine.instance.selected_pirate != -1 && pan)
		{
			Debug.Log("Pan camera");
			Pirate PLAYER = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];
			//CAMERA
			Engine.instance.CAMERA_HOLDER.from = Engine.instance.CAMERA_HOLDER.transform.localPosition;
			// The camera holder's target x is the pirate's local x times 1700 plus 800452.4, so a
			// local x of 0.5 gives 801302.4, with y 0 and z 477.494.
			Engine.instance.CAMERA_HOLDER.to = new Vector3(PLAYER.prefab.transform.localPosition.x * 1700f + 800452.4f, 0f, 477.494f);
			Engine.instance.CAMERA_HOLDER.Reset();
			Engine.instance.CAMERA_HOLDER.enabled = true;
			Engine.instance.CAMERA_HOLDER.Play(true);

		}
	}

	/// <summary>
	/// Completes a new game once the world exists. It rebuilds pathfinding and adds the starting
	/// crew: an extra pirate in a "lazy" world, a tutorial pirate on a first play, and the main
	/// character. It then sets starting gold by difficulty, saves, hides the story screen, pans to
	/// the main character and plays the fader back out.
	/// </summary>
	public void FinnishStartingGame()
	{
        GridGraphManager.instance.RecalculateIslandGridGraph();
        if (Engine.instance.UseTestingDebugLogs)
        {
			Debug.Log("STATE.cs -> FinnishStartingGame()");
        }
		UnityEngine.Debug.LogWarning("STATE.cs -> FinnishStartingGame() -> AstarPath.active.Scan()");
        AstarPath.active.Scan();

        Pirate p;
        int q = 0;
        if(UnityEngine.PlayerPrefs.HasKey("quarter")) q = UnityEngine.PlayerPrefs.GetInt("quarter");
        // A "lazy" world adds a group-6 crew member with the Lazy and Alcoholic traits, placed on
        // the ship instead of the island on a first play.
        if(STATE.instance.WorldDescription.Contains("lazy")) {

		p = Engine.instance.OurShipDATA.AddCrew("Horke", 0, 0, Vector3.zero, true);// in town starting pirate
		p.prefab.transform.position = Engine.instance.OurShipDATA.IslandCenter(); 
		p.STATS.GROUP = 6;
        p.STATS.ABILITY1 = "Lazy";
        p.STATS.ABILITY2 = "Alcoholic";
		p.STATS.SALARY=25;
		p.SetGroup(p.STATS.GROUP);
		p.STATS.TP=1;

		if(TutorialMarker.instance.IsFirstTime())
		{
		p.prefab.transform.position = Engine.instance.OurShipDATA.shipCenter;
		}//PLACE ON FIRST
		}

		// On a first play, a second group-6 pirate with the TutorialTraitor trait is added and
		// placed on the ship.
		if(TutorialMarker.instance.IsFirstTime())
		{
		p = Engine.instance.OurShipDATA.AddCrew("Martin Oakhurst", 0, 0, Vector3.zero, true);// in town starting pirate
		p.prefab.transform.position = Engine.instance.OurShipDATA.IslandCenter(); 
		p.STATS.GROUP = 6;
        p.STATS.ABILITY1 = "JustAGuy";
        p.STATS.ABILITY2 = "TutorialTraitor";
		p.STATS.SALARY=25;
		p.SetGroup(p.STATS.GROUP);
		p.STATS.TP=1;

		if(TutorialMarker.instance.IsFirstTime())
		{
		p.prefab.transform.position = Engine.instance.OurShipDATA.shipCenter;
		}//PLACE ON FIRST

		}
		// The loop runs once and creates the main character in group 10, the group PanCamera looks
		// for.
		for (int i = 0; i < 1; i++)
		{
			//MAIN STARTING CHARACTER
			p =Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(), 0, 0, Vector3.zero, true,1);
			p.prefab.transform.position =  Engine.instance.OurShipDATA.IslandCenter();
			p.STATS.GROUP = 10;
			p.STATS.SALARY=25;
			p.friendsimulatedelay=Time.time+10;

			// Two level-ups come before life is topped up to LIFE_MAX.
			for(int y=0;y<2;y++)
			Engine.instance.OurShipDATA.LevelUp(p,0,false);

			p.STATS.LIFE = p.STATS.LIFE_MAX;
			p.SetGroup(p.STATS.GROUP);
			// The host string is added to the world tags, so it is saved along with them.
			WorldDescription.Add(instance.HOST_ADRESS);
			//IF CHARACTER FROM STORY GENERATOR
			if(story.voice != string.Empty)
			{

			// When the story screen produced a character (non-empty voice), its looks, class,
			// voice, abilities and name replace the random ones.
			p.STATS.HAIR =story.hair;
			p.STATS.COLOR_HAIR =story.hair2;
			p.STATS.FACE =story.face;
			p.STATS.COLOR_FACE =story.face2;
			p.STATS.SHIRT =story.shirt;
			p.STATS.COLOR_SHIRT =story.shirt2;
			p.prefab_index = story.classindex;
			p.STATS.JACKET =story.jacket;
			p.STATS.COLOR_JACKET =story.jacket2;
			p.STATS.ACC1 =story.acc;
			p.STATS.COLOR_ACC1 =story.acc2;
			p.STATS.voice =story.voice;		
			p.STATS.voice_pitch =story.pitch;
			p.STATS.ABILITY1 =story.ability1;
			p.STATS.ABILITY2 =story.ability2;
			p.name = story.pi_name;
				
			
			Engine.instance.OurShipDATA.RandomizeLook(p, p.prefab_index, false);
			 if(TutorialMarker.instance.IsFirstTime())
			{
			p.prefab.transform.position = Engine.instance.OurShipDATA.shipCenter;
			}//PLACE ON FIRST

			}
			//END CHARACTER

			
			p.STATS.ABILITY1 ="Hero";
			// These trait assignments come after the story copy, so they replace story.ability1
			// and ability2.
			p.STATS.ABILITY2 ="Fast";
			
			//START ITEM RELATED STUFF
			if (instance.WorldDescription.Contains("brave"))
			{
				// In a "brave" world, the character starts with a generated weapon in the first
				// slot, its skin texture applied at once and Ranged set to false.
				p.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, 0, 0, 22);
				Material material = p.Weapon.GetComponent<Renderer>().material;
				int skin = Engine.instance.Equips.ITEMS[p.STATS.EQUIP1].SKIN;
				material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[skin]);
				p.STATS.Ranged = false;
			}
			//END ITEM RELATED STUFF
			
			instance.bounty_killed = 0;
			
			instance.bounty_island = string.Empty;
			instance.bounty_name = string.Empty;
			
			p.STATS.EQUIP2 =-1;
		}
		
		// Gold by difficulty is 200 on easy, 20 on normal and 0 on hard; a "coward" world adds 25,
		// so hard plus coward starts with 25.
		if (GameDificulty() <= 1)
			Engine.instance.OurShipDATA.GOLD = 200;
		else
		if (GameDificulty() <= 2)
			Engine.instance.OurShipDATA.GOLD = 20;
		else
		if (GameDificulty() <= 3) 
			Engine.instance.OurShipDATA.GOLD = 0;
		
		if(instance.WorldDescription.Contains("coward"))
			Engine.instance.OurShipDATA.GOLD += (int)(25);
		
		this_session_played_time = Time.time;
		// Saved immediately after the crew and gold are set.
		SaveGame();
		
		for (int i = 0; i < instance.StoryAnchors.Count; i++)
		{
			// Story anchors are moved off to local x 1000, keeping their y and z.
			instance.StoryAnchors[i].transform.localPosition = new Vector3(1000, instance.StoryAnchors[i].transform.localPosition.y, instance.StoryAnchors[i].transform.localPosition.z);
		}
		Engine.instance.MainCamera.orthographicSize = 12f;
		Engine.instance.MainCamera.transform.position =new Vector3(Engine.instance.MainCamera.transform.position.x,0,Engine.instance.MainCamera.transform.position.z);
		instance.story.Toggle();
		
		PanCamera(true);
		
		FaderTweener.from=0;
		FaderTweener.Play(false);
        Engine.instance.OnGameLoaded();
        Engine.instance.OnNewGameStarted();
    }
	
	/// <summary>
	/// Legacy new-world generator, started by SaveNewGame. It builds the starting ship with its
	/// helms, switches to the game view, then walks the same 16-pixel grid as GenerateWorldClassic.
	/// The starting island is created with GenerateIsland and the other islands as raw trunk
	/// records. Finally it fixes difficulties, marks bosses and parrot records, and calls
	/// FinnishStartingGame.
	/// </summary>
	public IEnumerator GenerateIslandSkeletons()
	{    
        //PREPERATIONS
        GameObject ob = Engine.instance.ConstructTile(new Vector3(-17, -7, 0), 1, false, true);///FLOOR
        ob = Engine.instance.ConstructTile(new Vector3(-18, -7, 0), 1, false, true);///FLOOR
        ob = Engine.instance.ConstructTile(new Vector3(-19, -7, 0), 1, false, true);///FLOOR
        ob = Engine.instance.ConstructTile(new Vector3(-20, -7, 0), 1, false, true);///FLOOR
        ob = Engine.instance.ConstructTile(new Vector3(-21, -7, 0), 1, false, true);///FLOOR
        ob = Engine.instance.ConstructTile(new Vector3(-22, -7, 0), 1, false, true);///FLOOR
        ob = Engine.instance.ConstructTile(new Vector3(-23, -7, 0), 1, false, true);///FLOOR
        ob = Engine.instance.ConstructTile(new Vector3(-16, -7, 0), 5, false, true);///Cannon

        ob = Engine.instance.ConstructTile(new Vector3(-23, -6, 0), 1, false, true);///FLOOR
        ob = Engine.instance.ConstructTile(new Vector3(-16, -6, 0), 1, false, true);///FLOOR

        ob = Engine.instance.ConstructTile(new Vector3(-17, -6, 2f), 2, false, true);//Wall
        ob = Engine.instance.ConstructTile(new Vector3(-18, -6, 2f), 2, false, true);///Wall
        ob = Engine.instance.ConstructTile(new Vector3(-19, -6, 2f), 2, false, true);//Wall
        ob = Engine.instance.ConstructTile(new Vector3(-20, -6, 2f), 2, false, true);///Wall
        ob = Engine.instance.ConstructTile(new Vector3(-21, -6, 2f), 2, false, true);//Wall
        ob = Engine.instance.ConstructTile(new Vector3(-22, -6, 2f), 2, false, true);///Wall
        ob = Engine.instance.ConstructTile(new Vector3(-18, -6, 0), 23, false, true);///Helm
        ob = Engine.instance.ConstructTile(new Vector3(-17, -6, 0), 23, false, true);///Helm


        Engine.instance.OurShipDATA.UsePositionCaching = false;

        if (Engine.instance.UseTestingDebugLogs)
        {
			Debug.Log("STATE.cs -> GenerateIslandSkeletons()");
        }


        generatingIslandSkeletons = true;
		
		yield return new WaitForSeconds(1f);

		//MENU TWEEN
		Engine.instance.OurShipDATA.parent.GetComponent<TweenRotation>().Toggle();
		Engine.instance.OurShipDATA.parent.GetComponent<TweenPosition>().Toggle();
		
		UnityEngine.Debug.LogWarning("AstarPath.active.Scan();");
		AstarPath.active.Scan();
		
		UnityEngine.Camera.mainCamera.GetComponent<CC_Grayscale>().enabled = false;
		
		this_session_played_time = Time.time;
		//START OTHER STATUS UPDATES
		Simulation.instance.menu = false;
		
		IslandGenerator.instance.menu = false;
		IslandGenerator.instance.showcaseStatus = false;
		//STOP RAIN
        MenuRain.Stop();
		SFX.instance.StopClip("adventure");
		loading=false;
		// SaveNewGame set SAILING to 0 before starting this coroutine, so the distant encounter is
		// spawned in the docked mode.
		if (Simulation.instance.SAILING>0) Wild.instance.SpawnNewDistant(false);else Wild.instance.SpawnNewDistant(true);
		
		List<Vector2> locations = new List<Vector2>();
		List<Vector2> locations_islands = new List<Vector2>();
		
		bool spawned = false;
		
		int mult = 16;

		Texture2D map = Instantiate(Engine.instance.MAP_LINUX_TEX) as Texture2D;
		float shiprange = 18.0f;
		
		if (instance.WorldDescription.Contains("war")) shiprange = 14.0f;
		
		float Range = 0f;
		
		int x_spawn = -1;
		int y_spawn = -1;

		long whole = map.width/mult*map.height/mult;
		long counter = 0;
		
		//START LANDGENERATION
		List<string> empires = new List<string>();
		
		List<string> current = new List<string>();
		while(current.Count != empires.Count)
		{
			string nam = empires[UnityEngine.Random.Range(0, empires.Count)];
			if(!current.Contains(nam)) current.Add(nam);
		}

        int mapHeight = map.height;
        int mapWidth = map.width;
        Debug.Log(string.Format("Map dimensions: {0}, {1}", mapWidth, mapHeight));
        for (int z = 0; z < 1; z++)
        {
			for (int x = 0; x < map.width/mult; x++)
			{
				for (int y = 0; y < map.height/mult; y++)
                {
                    if (x == 0 || y == 0 || x == map.width - 1 || y == map.height - 1)
                    {
                        continue;
                    }

					int xx = x*mult;
					int yy = y*mult;
					
					int failed = 0;
					bool can = true;
					
					Vector2 lo = new Vector2(xx, yy);
					
					int RES = UnityEngine.Random.Range(0, 101);
						
                    if (Mathf.Abs(map.height/2-xx) < 60 && Mathf.Abs(map.width/2-yy) < 60 && !spawned)
                    {
						    x_spawn = xx;
						    y_spawn = yy;
						    spawned = true;

						    Simulation.instance.X = x_spawn;
						    Simulation.instance.Y = y_spawn;

						    // The starting island uses type 999 with a second argument from 80 to
						    // 109, because the int Random.Range excludes its upper bound. Towns
						    // (trunk type 1) draw 47 to 99 and wild islands (type 0) draw 17 to
						    // 99.
						    IslandGenerator.instance.GenerateIsland(999, UnityEngine.Random.Range(80, 110), x_spawn, y_spawn, -1);
						
						    locations.Add(new Vector2(xx, yy));
					    }
                        else if (RES <= 10)
                        {
                        //Town
                        IslandGenerator.instance.GenerateIslandTrunk(1, UnityEngine.Random.Range(47, 100), xx, yy);
                        
                        locations.Add(new Vector2(xx, yy));
					    }
                        else if (RES <= 60)
                        {
                        IslandGenerator.instance.GenerateIslandTrunk(0, UnityEngine.Random.Range(17, 100), xx, yy);
						    
						    locations.Add(new Vector2(xx, yy));
					    }
                    else
                    {
						
						float rr = Mathf.Abs(Vector2.Distance(new Vector2(xx, yy), new Vector2(x_spawn, y_spawn)));

						MapShip _ship = new MapShip();
						_ship.location = new Vector2(xx, yy);
						_ship.dificulty = 1 + (int)(rr / 35);

						if (map.width/3 > xx && map.height/3 > yy && current.Count > 0)
							_ship.crew_name = current[0];
						else
						if (map.width/1.5f < xx && map.height/3 > yy && current.Count > 1)
							_ship.crew_name = current[1];
						else
						if (map.width/1.5f < xx && map.height/1.5f < yy && current.Count > 2)
							_ship.crew_name = current[2];
						else
						if (map.width/3 > xx && map.height/1.5f < yy && current.Count > 3)
							_ship.crew_name = current[3];
						else
						{
							_ship.crew_name = "Pirate";
							if (UnityEngine.Random.Range(1, 10) != 1)
								UnityEngine.Random.Range(1, 8);
						}
						SHIPS.Add(_ship);
					}
					
					SeaPoints.Add(lo);
					
					counter++;
				}
			
			story.label.text = "Generating World Map [77FF77]" + ((long)((float)counter / (float)whole * 100f)).ToString() + "[-]%";
			story.answer1.text = "Locations - [FFFF77]" + locations.Count + "[-]";
			story.answer2.text = "Encounters - [FFFF77]" + SHIPS.size + "[-]";
			yield return new WaitForSeconds(0.01f);
			}
		}
		
		for (int i = 0; i < SHIPS.size; i++)
		{
			float rr = Mathf.Abs(Vector2.Distance(new Vector2(SHIPS[i].location.x, SHIPS[i].location.y), new Vector2(x_spawn, y_spawn)));
			SHIPS[i].dificulty = 1 + (int)(rr / 35);
		}
		
		// Field 1 of each raw record holds "x_y" and field 7 the difficulty, the layout Loading
		// reads. A trunk at (96, 208) with spawn (208, 208) is 112 pixels away and gets 1 + 3 = 4.
		for (int i = 0; i < IslandGenerator.instance.RawIslandData.size; i++)
		{
			string[] parsed = IslandGenerator.instance.RawIslandData[i][1].Split(new char[]{'_'});
			float rr =Mathf.Abs(Vector2.Distance(new Vector2(int.Parse(parsed[0]), int.Parse(parsed[1])), new Vector2(x_spawn, y_spawn)));
			IslandGenerator.instance.RawIslandData[i][7] = (1 + (int)(rr / 35)).ToString();
		}
		
		story.label.text = "Generating World Map [77FF77]100[-]%";
		yield return new WaitForSeconds(0.1f);
		
		
		List<int> Bosses = new List<int>();
		while(Bosses.Count < 4)
		{
			int boss = UnityEngine.Random.Range(0, Engine.instance.Equips.Boss.Count);
			
			if(!Bosses.Contains(boss)) Bosses.Add(boss);
		}
		
		if (SHIPS.size > 0)
		{
			for (int i = 0; i < Bosses.Count; i++)
			{
				int iin = UnityEngine.Random.Range(0, SHIPS.size);
				SHIPS[iin].dificulty = 1000+i;
				
				SHIPS[iin].crew_name = Engine.instance.LIBRARY.GenerateRandomCrewName();
			}
		}
		
		// Field 0 of five random raw records is set to "Parrot Island"; the same record can be
		// picked twice.
		for (int i = 0; i < 5; i++)
			IslandGenerator.instance.RawIslandData[UnityEngine.Random.Range(0, IslandGenerator.instance.RawIslandData.size)][0] = "Parrot Island";
		
		for (int i = 0; i < MenuAnchors.Count; i++)
			MenuAnchors[i].SetActive(false);
		
		for (int i = 0; i < InGameAnchors.Count; i++)
			InGameAnchors[i].SetActive(true);
		
		generatingIslandSkeletons = false;
		
		// FinnishStartingGame runs before the story label is cleared and position caching is
		// turned back on.
		FinnishStartingGame();

		story.label.text = string.Empty;
		story.ClearQuestions();
		Engine.instance.OurShipDATA.UsePositionCaching = true;
	}
	
	/// <summary>
	/// The caller's name has to be an integer string: "2" selects slot 2, and anything else makes
	/// int.Parse throw.
	/// </summary>
	public void SelectSlot(Transform caller)
	{
		SLOT = int.Parse(caller.name);
		Debug.Log("Game Slot " + SLOT + " Selected");
	}

    /// <summary>
    /// These wrappers start the story coroutines on this component, so they run for as long as
    /// STATE's object stays active.
    /// </summary>
    internal void StartSailBegin()
    {
        StartCoroutine(story.StartSailBegin());
    }
    internal void StartSailEnd()
    {
        StartCoroutine(story.StartSailEnd());
    }
    internal void Encounter(int enc)
    {
        StartCoroutine(story.StartEncounter(enc));
    }
    internal void PirateStory(int enc)
    {
        StartCoroutine(story.PirateStory(enc));
    }
    internal void CaptureShip()
    {
        StartCoroutine(story.CaptureShip());
    }
}
