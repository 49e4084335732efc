// The in-game UI of the scene: the pause menu (its side buttons, crew roster and cards, world map, info popups), the
// dev console, the shop window, the radial menu and the UI prefabs, with the children that the code looks up.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Example.Build;

namespace Example
{
	static class Ui
	{
		/// <summary>
		/// Builds a child of parent from a Tree spec, for example "ITEM_POINTER
		/// PName:UILabel,TweenScale" in MeleeEquip, and returns its T. If the spec already put a T
		/// on the child, that one is reused; otherwise one is added. A tweener is switched off
		/// here, so it only runs once the game's code enables it.
		/// </summary>
		static T C<T>(GameObject parent, string name, string spec = "") where T : Component
		{
			GameObject g = Tree(Obj(name, parent.transform), spec);
			T c = g.GetComponent<T>(); if (c == null) c = g.AddComponent<T>();
			if (c is UITweener t) t.enabled = false;
			return c;
		}

		/// <summary>
		/// Builds a named prefab from a spec, then runs Fill on that prefab alone, straight away,
		/// instead of leaving it for Scene.FillBlanks.
		/// </summary>
		static GameObject P(string name, string spec) { GameObject p = Tree(Prefab(name), spec); Fill(new[] { p }); return p; }

		/// <summary>
		/// Needs objects that Scene.Build makes first: PAUSEMENU, DEVCONSOLE, SHOP,
		/// engine.RadialOverlay and, through Menu.Build, the main menu anchors. If this ran
		/// earlier, FindObjectOfType or RadialOverlay would give null, and the first field set on
		/// it would throw.
		/// </summary>
		public static void Build(GameObject ui, GameObject engineObj, GameObject state)
		{
			Engine engine = engineObj.GetComponent<Engine>();
			STATE st = state.GetComponent<STATE>();
			PauseMenu pm = Object.FindObjectOfType<PauseMenu>();
			GameObject g = Obj("PAUSE", ui.transform);

			// the pause menu's side buttons: MenuSet(caller) opens the menu named like the button
			foreach (string menu in new[] { "PIRATE CREW", "PARROTS", "WORLD MAP", "SHIP SYSTEM", "SETTINGS" })
				Menu.Button(g.transform, menu, menu, (engineObj, "MenuSet"));
			Menu.Button(g.transform, "SAVE GAME", "SAVE GAME", (state, "SaveGame"));
			Menu.Button(g.transform, "MAIN MENU", "MAIN MENU", (state, "ReturnToMainMenu"));
			pm.FadeThing = C<TweenAlpha>(g, "FadeThing", ".:UISprite");
			pm.seperator1 = C<TweenPosition>(g, "seperator1"); pm.seperator2 = C<TweenPosition>(g, "seperator2");
			pm.PauseStats = Tree(Obj("PauseStats", g.transform), ".:TweenPosition DAY:UILabel TIME:UILabel");
			pm.hpinfi_position = C<TweenPosition>(g, "hpinfi");
			pm.info = C<UILabel>(g, "MENU.INFO");
			pm.panel = C<UIPanel>(g, "PANEL");
			pm.MAIN_PANEL = C<UIPanel>(g, "MAIN_PANEL", ".:BoxCollider");
			pm.POINT = Obj("POINT", g.transform); pm.POINT2 = Obj("POINT2", g.transform);
			pm.SHIPBUILD_INFOLABEL = C<UILabel>(Obj("SHIPBUILD_INFO", g.transform), "SHIPBUILD_INFOLABEL");
			pm.LegendaryPiratesKilledLabel = C<UILabel>(g, "LEGENDARIES");
			// Fills PauseMenu's public fields by reflection, so each first name must match a field
			// exactly, or GetField returns null and SetValue throws. For ("bombardiers",
			// "gunner"), an object "bombardiers_group" holds a "selected" part and a button
			// "gunner". That button's UILabel goes into pm.bombardiers.
			foreach (var (n, c) in new[] { ("boarders", "boarder"), ("bombardiers", "gunner"), ("shipcrew", "crew"), ("training", "training"), ("custom1", "custom1"), ("custom2", "custom2") })
				typeof(PauseMenu).GetField(n).SetValue(pm, Menu.Button(Obj(n + "_group", g.transform, Part("selected")).transform, c, "", (pm.gameObject, "UISelectGroup")).GetComponent<UILabel>());   // the group's button, named as UISelectGroup reads it; SelectGroup scales the "selected" beside it
			// One spec is shared by the four info popups below, so each popup gets the same
			// children under the same names.
			string info = "_name:UILabel GameObject/info:UILabel atk_text:UILabel equip_boost:UILabel equip_name:UILabel item:MeshRenderer knokback_text:UILabel range_text:UILabel rank_text:UILabel spd_text:UILabel";
			pm.ShowEquipInfo = Tree(Obj("ShowEquipInfo", g.transform), info);
			pm.ShowPassiveItemInfo = Tree(Obj("ShowPassiveItemInfo", g.transform), info);
			pm.ShowStatsInfo = Tree(Obj("ShowStatsInfo", g.transform), info);
			pm.ShowTacticalInfo = Tree(Obj("ShowTacticalInfo", g.transform), info);
			pm.instanceDestination = Tree(Obj("instanceDestination", g.transform), ".:MeshRenderer,AnimateTiledTexture");

			// crew roster and cards
			string stats = string.Join(" ", new[] { "XP", "HP", "LV", "TP", "STR", "VIT", "INT", "AGI", "DEX", "LUCK", "MORALE", "HUNG" }.Select(s => "stat_" + s + "/txt_value:UILabel stat_" + s + "/value:UISprite"));
			// a boost button is named after its stat (TpIncrease reads the name), an AI toggle after its behaviour (ai_grapple)
			var fns = new Dictionary<string, string> { { "boost_agi/agi", "TpIncrease" }, { "boost_dex/dex", "TpIncrease" }, { "boost_int/int", "TpIncrease" }, { "boost_luck/luck", "TpIncrease" },
				{ "boost_str/str", "TpIncrease" }, { "boost_vit/vit", "TpIncrease" }, { "browse_left", "ShowPreviousPirateCard" }, { "browse_right", "ShowNextPirateCard" }, { "exit", "ShowCrew" },
				{ "pay", "PaySalary" }, { "pay_all", "PaySalaryAll" }, { "ai.cannon/CANNON", "ai_grapple" }, { "ai.grapple/GRAPPLE", "ai_grapple" }, { "ai.group/GROUP", "ai_grapple" },
				{ "ai.retreat/retreat", "ai_grapple" }, { "eq1", "EnableEquipMelee" }, { "eq2", "EnableEquipRanged" }, { "eq3", "EnableEquipPassive" } };
			// Each key of fns becomes a button path in the card's spec. For example,
			// "boost_agi/agi" gives "boost_agi/agi:UIButtonMessage,BoxCollider": a child "agi"
			// under "boost_agi" with both components.
			string buttons = string.Join(" ", fns.Keys.Select(b => b + ":UIButtonMessage,BoxCollider"));
			pm.PirateCardPrefab = P("PirateCard", stats + " " + buttons + " ABILITY.POINT BIO/past:UILabel Information:UILabel Information2:UILabel name:UILabel,UIInput " +
				"ai.cannon/INFO:UILabel ai.grapple/INFO:UILabel ai.group/INFO:UILabel ai.retreat/INFO:UILabel eq1/NAME:UILabel eq2/NAME:UILabel eq3/NAME:UILabel " +
				"eq1/weapon:MeshRenderer eq2/weapon:MeshRenderer eq3/weapon:MeshRenderer pay/AMOUNT:UILabel pay/morale:MeshRenderer,AnimateTiledTexture pay_all/AMOUNT:UILabel");
			// Runs after P so that each button path exists. transform.Find follows "a/b" paths,
			// and a key missing from the spec would make Find return null and throw.
			// ai.cannon/CANNON and ai.cannon/INFO share the parent ai.cannon.
			foreach (var f in fns) pm.PirateCardPrefab.transform.Find(f.Key).GetComponent<UIButtonMessage>().functionName = f.Value;
			pm.AnimalCardPrefab = P("AnimalCard", stats + " ABILITY.POINT exit:UIButtonMessage,BoxCollider name:UILabel,UIInput");
			// The animal card's exit goes back to the parrots page, where the pirate card's exit
			// calls ShowCrew.
			pm.AnimalCardPrefab.transform.Find("exit").GetComponent<UIButtonMessage>().functionName = "ShowParrots";
			pm.SettingsMenuWindowPrefab = SettingsWindow(engineObj);
			pm.MAP_BACK = P("MAP_BACK", ".:MeshRenderer back:MeshRenderer");
			pm.MAP_BACK2 = P("MAP_BACK2", ".:MeshRenderer back:MeshRenderer");
			pm.WorldMapTiles = new List<GameObject> { P("WorldMapTile", ".:BoxCollider,TweenRotation tile:MeshRenderer,AnimateTiledTexture marker:MeshRenderer,AnimateTiledTexture bounty:MeshRenderer") };
			// Of the tile's children, only "tile" stays active; "marker" and "bounty" start
			// hidden.
			foreach (Transform c in pm.WorldMapTiles[0].transform) if (c.name != "tile") c.gameObject.SetActive(false);
			pm.WorldMapTiles[0].tag = "world_map";
			// Layer 16 is the one that Scene.Build puts in engine.saillayermask (1 << 16).
			pm.WorldMapTiles[0].layer = 16;
			pm.TravelPoint = P("TravelPoint", ".:TrailRenderer").GetComponent<TrailRenderer>();
			pm.TravelDot = P("TravelDot", ".:MeshRenderer");
			pm.ActionTrail = P("ActionTrail", ".:TrailRenderer");
			GameObject trailEnd = P("ActionTrailEnd", ".:TrailEnd,DestroyAfterSome Trail1:TrailRenderer Trail2:TrailRenderer");
			// TrailEnd gets its two trails from the children that the spec named Trail1 and
			// Trail2.
			trailEnd.GetComponent<TrailEnd>().Trail1 = trailEnd.transform.FindChild("Trail1").GetComponent<TrailRenderer>();
			trailEnd.GetComponent<TrailEnd>().Trail2 = trailEnd.transform.FindChild("Trail2").GetComponent<TrailRenderer>();
			trailEnd.GetComponent<DestroyAfterSome>()._time = 2f;
			pm.ActionTrailEnd = trailEnd;

			// named objects of the world map and the shop window
			UIButtonMessage sail = Tree(Obj("MAP.SAIL", g.transform), ".:TweenPosition DISTANCE:UILabel SideMenu/SAIL:UIButtonMessage,BoxCollider").GetComponentInChildren<UIButtonMessage>();
			sail.target = engine.RadialOverlay.gameObject; sail.functionName = "OPEN";   // the world map's sail button opens the radial's SAIL command
			Tree(Obj("WORLDMAP_STATS", g.transform), ".:TweenPosition RENOWN:UILabel");
			Tree(Obj("RADIUS", g.transform), ".:MeshRenderer,TweenScale glow:MeshRenderer ring:MeshRenderer");
			Tree(Obj("TopLeftAnchorShop", g.transform), "POINT:UIPanel,UIDraggablePanel dragPanelContents:BoxCollider scroll:UIScrollBar");
			// Built directly on the UI camera object, not under PAUSE, because FindChild below
			// looks only among ui's direct children for "SHOP.BUY" and "SHOP.SELL".
			Tree(ui, "SHOP.INFO:UILabel SHOP.BUY:UIButtonMessage,BoxCollider SHOP.BUY/Label:UILabel SHOP.SELL:UIButtonMessage,BoxCollider SHOP.SELL/Label:UILabel ACCUIRE:UILabel,TweenAlpha");
			foreach (string b in new[] { "BUY", "SELL" })   // the shop window's tabs: its list to buy (or hire) and to sell (or kick)
			{
				UIButtonMessage m = ui.transform.FindChild("SHOP." + b).GetComponent<UIButtonMessage>(); m.target = engineObj; m.functionName = b == "BUY" ? "ShopBuy" : "ShopSell";
			}
			// GameObject.Find only sees active objects. While the SHOP.POINT made by Scene.Build
			// is active, the POINT and MENU/merchant parts go under it; otherwise a new SHOP.POINT
			// is made.
			Tree(GameObject.Find("SHOP.POINT") ?? Obj("SHOP.POINT", ui.transform), "POINT MENU/merchant:UILabel");

			// in-game anchors (the 5th holds the pause panel's tween), separators, ship builder and item lists
			st.InGameAnchors = Enumerable.Range(0, 6).Select(i => Tree(Obj("InGameAnchor" + i, ui.transform), "panel:TweenPosition")).ToList();
			// Looked up by name at this moment, so Menu.Build must already have made these five
			// objects, active. Any missing one becomes a null entry, in this fixed order.
			st.MenuAnchors = new List<GameObject> { GameObject.Find("main_menu"), GameObject.Find("customgame_slots"), GameObject.Find("loadgame_slots"), GameObject.Find("customgame"), GameObject.Find("settings") };
			st.Seperator1 = C<TweenPosition>(g, "Seperator1"); st.Seperator2 = C<TweenPosition>(g, "Seperator2"); st.Seperator3 = C<TweenPosition>(g, "Seperator3");
			st.ShipSystem = C<TweenPosition>(g, "ShipSystemPanel");
			// Each page button is named in lower case ("hull") and shows its label in upper case
			// ("HULL").
			foreach (string c in new[] { "hull", "decor", "food", "special" }) Menu.Button(st.ShipSystem.transform, c, c.ToUpper(), (engineObj, "ShipCategorySet"));   // the builder's pages: ShipCategorySet reads the button's name
			Menu.Button(st.ShipSystem.transform, "EDIT FLAG", "EDIT FLAG", (engineObj, "ShipEditFlag")); Menu.Button(st.ShipSystem.transform, "CLEAR ALL", "CLEAR ALL", (engineObj, "ShipClearAllTiles"));
			st.MeleeEquip = C<TweenPosition>(g, "MeleeEquip", "ITEM_POINTER PName:UILabel,TweenScale");
			st.SHIPITEMPOINTER = Obj("SHIPITEMPOINTER", g.transform);
			// a tile of the ship builder's inventory, named by DisplayCategory after the tile index: its button picks the tile (SetPaintTile reads the button's parent)
			st.SHIPITEM_PREFAB = P("ShipItem", ".:MeshRenderer,AnimateTiledTexture button:BoxCollider,UIButtonMessage,UIButtonSound icon:UISprite Label:UILabel");
			// The only UIButtonMessage in the ShipItem spec is on its "button" child, so that is
			// the one this finds.
			st.SHIPITEM_PREFAB.GetComponentInChildren<UIButtonMessage>().functionName = "SetPaintTile";
			st.COMMANDS = C<TweenScale>(g, "COMMANDS");

			// the dev console: its input sends OnCommandEntered to the console
			DevConsole dc = Object.FindObjectOfType<DevConsole>();
			// Console wiring: Log and Input are children of ConsoleWindow, and InputLabel is a
			// child of Input that also serves as the input's label.
			dc.ConsoleWindow = Obj("ConsoleWindow", ui.transform);
			dc.Log = C<UILabel>(dc.ConsoleWindow, "Log");
			dc.input = C<UIInput>(dc.ConsoleWindow, "Input", ".:BoxCollider");
			dc.InputLabel = C<UILabel>(dc.input.gameObject, "InputLabel");
			dc.input.label = dc.InputLabel;
			// The input reports to the DevConsole's own object, by the function name set on the
			// next line.
			dc.input.eventReceiver = dc.gameObject;
			dc.input.functionName = "OnCommandEntered";

			// the radial menu: its main category and the command categories
			RadialController radial = engine.RadialOverlay.GetComponent<RadialController>();
			radial.MainCategory = Tree(Obj("MainCategory", radial.transform), "button:TweenColor");
			// The four command categories are listed in this order, so index 3 is SAIL.
			radial.CommandsCategories = new[] { "GENERAL", "COMBAT", "INTERACT", "SAIL" }.Select(n => Tree(Obj(n, radial.transform), "button:TweenColor")).ToList();

			Tree(Obj("ShopNotification", ui.transform), ".:ShopNotification,UILabel,TweenColor,TweenScale");

			// the shop lists
			ShopSystem shop = Object.FindObjectOfType<ShopSystem>();
			string item = ".:ShopItem,TweenPosition INFO:UILabel PRICE:UILabel DESC1:UILabel DESC2:UILabel BUY:UIButtonMessage,BoxCollider";
			// All four shop prefabs share one spec; Items then copies their parts into each
			// prefab's ShopItem.
			shop.ShopItemPrefab = Items(P("ShopItem", item)); shop.ShopOwnItemPrefab = Items(P("ShopOwnItem", item));
			shop.PiratePrefab = Items(P("ShopPirate", item)); shop.OwnPiratePrefab = Items(P("ShopOwnPirate", item));
		}

		/// <summary>
		/// Uses reflection to set ShopItem's fields INFO, PRICE, DESC1 and DESC2 to the UILabel of
		/// the child with the same name. BUY gets the child object itself, not a label. This needs
		/// the children that the item spec gives.
		/// </summary>
		static GameObject Items(GameObject p)
		{
			ShopItem s = p.GetComponent<ShopItem>();
			foreach (string n in new[] { "INFO", "PRICE", "DESC1", "DESC2" }) typeof(ShopItem).GetField(n).SetValue(s, p.transform.FindChild(n).GetComponent<UILabel>());
			s.BUY = p.transform.FindChild("BUY").gameObject;
			return p;
		}

		/// <summary>The settings window of the pause menu (InGameSettingsWindow): its sliders and checkboxes report to it.</summary>
		static GameObject SettingsWindow(GameObject engineObj)
		{
			GameObject w = P("SettingsWindow", ".:InGameSettingsWindow Language:UILabel,UIButtonMessage,BoxCollider Autosave:UIFilledSprite,UIButtonMessage Depth:UIFilledSprite,UIButtonMessage VSync:UIFilledSprite,UIButtonMessage " +
				"Bloom:UISlider Music:UISlider SFX:UISlider Voice:UISlider Vignette:UICheckbox MotionBlur:UICheckbox SkipLogo:UICheckbox Title:UILabel,TranslateLabel");
			InGameSettingsWindow s = w.GetComponent<InGameSettingsWindow>();
			Transform t = w.transform;
			s.LanguageButtonMessage = t.FindChild("Language").GetComponent<UIButtonMessage>();
			// Only the function name is set here; unlike the controls below, the Language button's
			// target is not set.
			s.LanguageButtonMessage.functionName = "SetLanguage";
			s.AutosaveSlider = t.FindChild("Autosave").GetComponent<UIFilledSprite>();
			s.DepthSlider = t.FindChild("Depth").GetComponent<UIFilledSprite>();
			s.VSyncSlider = t.FindChild("VSync").GetComponent<UIFilledSprite>();
			t.FindChild("Title").GetComponent<UILabel>().text = "Settings";   // translated as the language changes
			// These three filled sprites each report through a UIButtonMessage aimed at the
			// window. The sliders and checkboxes below report through their own eventReceiver and
			// functionName.
			foreach (var (name, fn) in new[] { ("Autosave", "OnAutosaveChanged"), ("Depth", "OnDepthChanged"), ("VSync", "OnVSyncChanged") })
			{
				UIButtonMessage m = t.FindChild(name).GetComponent<UIButtonMessage>(); m.target = w; m.functionName = fn;
			}
			foreach (var (name, fn) in new[] { ("Bloom", "OnBloomChanged"), ("Music", "OnMusicVolumeChanged"), ("SFX", "OnSFXVolumeChanged"), ("Voice", "OnVoiceVolumeChanged") })
			{
				UISlider sl = t.FindChild(name).GetComponent<UISlider>(); sl.eventReceiver = w; sl.functionName = fn;
			}
			foreach (var (name, fn) in new[] { ("Vignette", "OnVignetteCheckboxChanged"), ("MotionBlur", "OnMotionBlurChanged"), ("SkipLogo", "OnSkipLogoCheckboxChanged") })
			{
				UICheckbox cb = t.FindChild(name).GetComponent<UICheckbox>(); cb.eventReceiver = w; cb.functionName = fn;
			}
			// These window fields point at the same controls that were wired above.
			s.BloomSlider = t.FindChild("Bloom").GetComponent<UISlider>(); s.MusicVolumeSlider = t.FindChild("Music").GetComponent<UISlider>();
			s.SFXVolumeSlider = t.FindChild("SFX").GetComponent<UISlider>(); s.VoiceVolumeSlider = t.FindChild("Voice").GetComponent<UISlider>();
			s.VignetteCheckbox = t.FindChild("Vignette").GetComponent<UICheckbox>(); s.MotionBlurCheckbox = t.FindChild("MotionBlur").GetComponent<UICheckbox>();
			s.SkipLogoCheckBox = t.FindChild("SkipLogo").GetComponent<UICheckbox>();
			return w;
		}

		/// <summary>Engine.RandomPrefabs, by the indices the code uses: bones, crap, item buttons, crew slots, ability
		/// buttons, shop buttons, the fishing line.</summary>
		public static List<GameObject> RandomPrefabs()
		{
			string slot = ".:BoxCollider,UIButtonMessage,MeshRenderer HP:UILabel LEVEL:UILabel NAME:UILabel LV:UILabel SPRITE:MeshRenderer STAR:MeshRenderer,AnimateTiledTexture " +
				"morale:MeshRenderer,AnimateTiledTexture hunger:MeshRenderer,AnimateTiledTexture";
			string ability = ".:BoxCollider,UIButtonMessage NAME:UILabel RANK:UILabel UnlearnButton:MyButtonMessage,BoxCollider back:MeshRenderer skin:MeshRenderer ultimate:MeshRenderer xp:MeshRenderer";
			string shop = ". BUY:UIButtonMessage,UIButtonScale,BoxCollider BUY/buy:UIButtonMessage,BoxCollider BUY/text:UILabel,TweenColor,TweenRotation desc:UILabel info:UILabel soldOutText:UILabel value:UILabel SELL_ALL/sellAll:UIButtonMessage,BoxCollider SELL_ALL/all_value_label:UILabel SELL_ALL/text:UILabel";
			string item = ".:BoxCollider,UIButtonMessage,UILabel icon:MeshRenderer,AnimateTiledTexture";
			var list = new List<GameObject>();
			// Exactly 20 prefabs, added in order, so each list index equals i, and the code reads
			// RandomPrefabs by index.
			for (int i = 0; i < 20; i++)
			{
				// Picks a spec by index. Indices 2 and 15 are items; 4, 5, 6, 13 and 14 are crew
				// slots; 9 and 16 are ability buttons; 10, 11, 12 and 17 are shop buttons. The
				// rest (0, 1, 3, 7, 8, 18 and 19) are a bare MeshRenderer, so i = 3 gets
				// ".:MeshRenderer".
				string spec = i == 2 || i == 15 ? item : i == 4 || i == 5 || i == 6 || i == 13 || i == 14 ? slot : i == 9 || i == 16 ? ability : (i >= 10 && i <= 12) || i == 17 ? shop : ".:MeshRenderer";
				GameObject p = P("Random" + i, spec);
				// Of the slots, only index 4 gets a CrewSlot and calls OpenPirateCard, and only 14
				// calls OpenAnimalCard. Slots 5, 6 and 13 keep whatever function name they already
				// have.
				if (i == 4) { p.AddComponent<CrewSlot>(); p.GetComponent<UIButtonMessage>().functionName = "OpenPirateCard"; }
				if (i == 14) p.GetComponent<UIButtonMessage>().functionName = "OpenAnimalCard";
				if (i == 2) Tree(p, "back:UIButtonMessage,BoxCollider").transform.FindChild("back").GetComponent<UIButtonMessage>().functionName = "FinalEquip";   // an item to equip: FinalEquip reads the item's index from its name
				// Both ability prefabs share one spec, and only the function differs: 9 shows
				// info, 16 learns the ability.
				if (i == 9 || i == 16) p.GetComponent<UIButtonMessage>().functionName = i == 9 ? "ShowInfo" : "LearnAbility";
				if (i == 0 || i == 1) p.AddComponent<DestroyAfterSome>()._time = 30f;   // 18, the fishing line: FishingTask removes it itself
				// shop buttons: buy/sell (ShopTransaction), next and previous page of the sell list
				foreach (UIButtonMessage m in p.GetComponentsInChildren<UIButtonMessage>(true))
					if (m.name == "buy" || m.name == "sellAll") m.functionName = i == 11 ? "SellPage" : i == 12 ? "PrewPage" : "ShopTransaction";
				list.Add(p);
			}
			return list;
		}
	}
}
