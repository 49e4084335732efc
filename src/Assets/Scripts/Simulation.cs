/*
 * Runs the per-frame loop for the player's ship: Update handles the black fade, camera reset,
 * pause input and time scaling, and while unpaused calls UpdateSimulation. UpdateSimulation checks
 * hull health on both ships, advances sailing along SAIL_PATH, prunes removed crew and promotes a
 * replacement when the captain is gone. PauseManual either opens the bounty board dialog, or greys
 * the scene and opens the nearest merchant's shop; with no shop it shows tactical HP overlays for
 * the crew. ShopBuy, ShopSell and ShopBuyOld build grid cards whose button names encode action,
 * kind, index and price, and ShopTransaction parses those names to move gold, items, stock and
 * crew. State is shared through the static instance, set only in Start, and through the Engine,
 * STATE, ShipLibrary and PauseMenu singletons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Simulation : MonoBehaviour {
	/// <summary>
	/// Hull bar whose x scale OurShipHp sets to 2000 times the displayed health fraction, with y
	/// fixed at 90.
	/// </summary>
	public UnityEngine.GameObject ship_hpbar;
	/// <summary>
	/// Percentage label beside the hull bar, written by OurShipHp on every simulation tick.
	/// </summary>
	public UILabel ship_hp;

	//Helpers
	internal float gameover;
	/// <summary>
	/// Static handle assigned in Start, so other scripts reading it before this component's Start
	/// runs get null.
	/// </summary>
	public static Simulation instance;
	public bool menu;
	public UILabel TIME_LABEL;
	public UILabel DATE_LABEL;
	/// <summary>
	/// Sailing route as "x_y" strings; Sail treats SAILING as a 1-based index into this list and
	/// reads entry SAILING-1 when a leg completes.
	/// </summary>
	internal List<string> SAIL_PATH = new List<string>();
	internal float SAIL_x = -1f;
	internal float SAIL_y = -1f;
	/// <summary>
	/// Progress through the current sailing leg, counted up by one per sail tick; 100 ends the leg,
	/// and Sail resets it to 0 whenever SAILING is 0.
	/// </summary>
	internal int MINUTES_SAIL = 600;
	public GameObject OURCREW_HP;
	public GameObject ENEMYCREW_HP;
	/// <summary>
	/// Mirrors window focus from OnApplicationFocus; while unfocused, Sail stops advancing once the
	/// route is 95% done, so arrival waits for the player to return.
	/// </summary>
	private bool Windowstatus = true;

	//Timeloop
	internal float sail_speed;
	internal float X;
	internal float Y;

	/// <summary>
	/// 1-based index of the current route leg; 0 means not sailing, and Sail sets it back to 0
	/// after any encounter or the end of the route.
	/// </summary>
	internal int SAILING;
	internal int MINUTES_SAIL_CURRENT;
	internal bool night;
	/// <summary>
	/// When true, Update skips UpdateSimulation and ramps Time.timeScale down to 0; PauseManual
	/// toggles it.
	/// </summary>
	internal bool pause;
	/// <summary>
	/// Absolute time after which, with no candidate in group 0, the game-over check runs; 0 means
	/// no countdown has started.
	/// </summary>
	internal float afterdeathdelay;
	public GameObject Comet;
	public Light2D Sun;
	public TweenPosition SunTween;
	public TweenPosition MoonorTween;
	public Light2D Moon;
	public Light2D SunLight;
	public ParticleSystem Clouds;
	public ParticleSystem Stars;
	public GameObject Night;
	Color alphacloud;
	Color alphaStars;
	Color alphanight;
	Color alphamoon;
	internal Color defaultdaycolor;
	internal float defaultcolorradius;
	public int GenerateBountyDifficulty;
	public string GenerateBountyName = string.Empty;
	public IslandData GenerateBountyIsland;

	public ParticleSystem Wind;
	public ParticleSystem Fog;
	public ParticleSystem Rain;
	public ParticleSystem Storm;
	public Color rainDayColor;
	/// <summary>
	/// Next time UpdateSimulation may call ViableShipDesign; pushed 5 seconds ahead on each call.
	/// </summary>
	private float canexitdelay;

	#region Time and Weather
	//Time helpers
	internal int minute = 10;
	/// <summary>
	/// Together with minute, these only feed UpdateTime here, which pads them with D2/D4 formats
	/// for the clock and date labels.
	/// </summary>
	internal int hour = 24;
	internal int day = 1;
	internal int month = 1;
	internal int year = 1;

	/// <summary>
	/// Time when the missing-captain state was first seen; 0 means the captain is present, and
	/// UpdateSimulation clears it back to 0 in that case.
	/// </summary>
	internal float gameovertimer;
	private float peacetime;
	/// <summary>
	/// Absolute time of the next sail tick. Sail stores a duration here first and then adds
	/// Time.time, so between those steps it briefly holds a duration.
	/// </summary>
	private float saildelay;

	//Chest controlling
	internal float closeby = 0.5f;
	internal float closeby2 = 0.95f;
	//UI Messages
	private float accuire_delay;
	/// <summary>
	/// Grayscale effect on the main camera, fetched lazily in Update; PauseManual enables it at
	/// amount 0.65 while paused and disables it on resume.
	/// </summary>
	[HideInInspector]
	public CC_Grayscale gray;
	#endregion //Time and weather

	#region Shop&Tutorial helpers
	//Web hour
	private int webhour;
	/// <summary>
	/// Absolute time at which Tutorial may show its next message; each shown message pushes it 8
	/// seconds ahead.
	/// </summary>
	internal float tutdelay;

	//Shop
	internal string shop_data;
	/// <summary>
	/// Building whose shop is open; ShopBuy and ShopSell return at once when it is null, and stock
	/// updates in ShopTransaction only run when it is set.
	/// </summary>
	internal BuildingData shopBuilding;
	internal string merchant_name = string.Empty;
	/// <summary>
	/// Shop key taken from the closest merchant's ABILITY2; an empty value makes OpenShop hide the
	/// shop panel.
	/// </summary>
	internal string selected_shop = string.Empty;

	/// <summary>
	/// Index into the ITEMS list, or the Crew list for a tavern, where ShopSell starts listing;
	/// SellPage and PrewPage move it in steps of 23, and ShopBuy resets it to 0.
	/// </summary>
	private int beginsell;
	internal int showedshop;
	#endregion //Shop&Tutorial helpers

	/// <summary>
	/// Time until which kill-cam slow motion lasts; Update lowers the time scale while it is in the
	/// future, and pause input needs it to be at least 0.5 seconds in the past.
	/// </summary>
	internal float killcam;
	private float del;
	internal bool onceesc;
	/// <summary>
	/// Absolute time at which Update clears a fully black fader; 0 means no countdown has started.
	/// </summary>
	internal float timedelayblackoff;

	private float simulationrunning;
	public bool CloseToBountyBoard;

	/// <summary>
	/// Overlay objects made by CreateTacticalHP, each destroyed by CloseTacticalHP when the pause
	/// menu closes.
	/// </summary>
	internal List<GameObject> TacticalHps = new List<GameObject>();

	/// <summary>
	/// Unity calls this on focus gain and loss; Sail reads the stored flag to hold sailing progress
	/// below 95% while the window is in the background.
	/// </summary>
	void OnApplicationFocus(bool focusStatus){
		Windowstatus = focusStatus;
	}

	// Use this for initialization
	void Start () {
		selected_shop = string.Empty;
		// The singleton is assigned here rather than in Awake, so it only becomes readable once
		// Unity has run Start on this component.
		instance = this;
	}

	/// <summary>
	/// Sums maximum and current HP over all Block-type tiles of our ship, taking maximums from the
	/// Engine tile template at each item's TILE_INDEX. The display counts each missing HP point 1.4
	/// times: with 100 max and 80 current, (80 - 20*0.4)/100 = 0.72, so the label reads "72%" and
	/// the bar scale is 1440.
	/// </summary>
	private void OurShipHp(){
		int alltileshp = 0;
		int currenttileshp = 0;
		foreach (ShipItemData si in Engine.instance.OurShipDATA.ShipItems){
			if(si.TYPE == Tile.TileTypes.Block){
				alltileshp += Engine.instance.Tiles[si.TILE_INDEX].DATA1;
				currenttileshp += si.DATA1;
			}
		}
		// A ship with no block tiles shows 0% and an almost zero-width bar instead of dividing by
		// zero.
		if(alltileshp == 0){
			ship_hp.text = "0%";
			ship_hpbar.transform.localScale = new Vector3(0.0001f,90,1);
		}
		else{
			// The integer cast truncates toward zero, and the value can go negative: with 100 max
			// and 20 current, (20 - 80*0.4)/100 = -0.12, which reads "-12%".
			ship_hp.text = ((int)(((currenttileshp - (alltileshp-currenttileshp)*0.4f)/(float)alltileshp)*100)).ToString()+"%";
			ship_hpbar.transform.localScale = new Vector3(2000*((currenttileshp - (alltileshp-currenttileshp)*0.4f)/(float)alltileshp),90,1);
			// Sinking uses the raw ratio, not the displayed one: with 35 of 100 HP left, 35% is
			// below 40, so the ship sinks even though the label reads 9%. The ship_sink flag makes
			// OnPlayerShipSunk fire only once per sinking.
			if((int)(((float)currenttileshp/(float)alltileshp)*100) < 40 && !Engine.instance.OurShipDATA.ship_sink){
				Engine.instance.OurShipDATA.ship_sink = true;
				Engine.instance.OnPlayerShipSunk();
			}
		}
	}
	
	/// <summary>
	/// Same block-tile sum as OurShipHp but over the enemy ship's items in ShipLibrary; it shows
	/// nothing and only triggers the sinking once.
	/// </summary>
	private void EnemyShipHp(){
		int alltileshp = 0;
		int currenttileshp = 0;
		// Maximum HP still comes from the Engine tile templates, so enemy items share tile indices
		// with our ship's items.
		foreach (ShipItemData si in ShipLibrary.instance.ITEMS_ARRAY){
			if(si.TYPE == Tile.TileTypes.Block){
				alltileshp += Engine.instance.Tiles[si.TILE_INDEX].DATA1;
				currenttileshp += si.DATA1;
			}
		}
		if(alltileshp == 0){
			return;
		}else{
			// An enemy ship without block tiles returns early above; otherwise it sinks below 40%
			// raw HP, guarded by ShipLibrary.ship_sink so OnEnemyShipSunk fires once.
			if((int)(((float)currenttileshp/(float)alltileshp)*100) < 40 && !ShipLibrary.instance.ship_sink){
				Debug.Log("Sink Enemy ship!");
				ShipLibrary.instance.ship_sink = true;
				Engine.instance.OnEnemyShipSunk();
			}
		}
	}

	/// <summary>
	/// The unpaused per-frame body called from Update. Its order matters: hull checks, sailing and
	/// crew pruning run before the shared OurShipDATA counters are reset, and the missing-captain
	/// check runs last.
	/// </summary>
	void UpdateSimulation () {
		// Group counts 0 to 5 fill the pause menu labels in the order boarders, bombardiers, ship
		// crew, training, custom1 and custom2.
		if(PauseMenu.instance != null){
			PauseMenu.instance.boarders.text =Engine.instance.OurShipDATA.SIM_LOGIC.GetGroupNumbers(0).ToString();
			PauseMenu.instance.bombardiers.text = Engine.instance.OurShipDATA.SIM_LOGIC.GetGroupNumbers(1).ToString();
			PauseMenu.instance.shipcrew.text = Engine.instance.OurShipDATA.SIM_LOGIC.GetGroupNumbers(2).ToString();
			PauseMenu.instance.training.text = Engine.instance.OurShipDATA.SIM_LOGIC.GetGroupNumbers(3).ToString();
			PauseMenu.instance.custom1.text = Engine.instance.OurShipDATA.SIM_LOGIC.GetGroupNumbers(4).ToString();
			PauseMenu.instance.custom2.text = Engine.instance.OurShipDATA.SIM_LOGIC.GetGroupNumbers(5).ToString();
		}

		// ViableShipDesign runs at most once every 5 seconds, and only with a captain aboard, the
		// fader fully clear and at least one ship item.
		if(canexitdelay < Time.time && Engine.instance.OurShipDATA.Captain != null && STATE.instance.FaderTweener.alpha == 0 && Engine.instance.OurShipDATA.ShipItems.Length > 0){
			canexitdelay = Time.time + 5;
			Engine.instance.ViableShipDesign();
		}
		
		// HP checks run first in the frame, so a sinking triggered here happens before sailing
		// advances.
		OurShipHp();
		EnemyShipHp();
		Sail();
		ClearPirates();

		// Skipped while the end credits are showing or the game is paused.
		if(!pause && EndCredits.instance != null && EndCredits.instance.State != EndCredits.States.Show){
			TweenPosition tp = Engine.instance.CharSheet.GetComponent<TweenPosition>();
			// A character sheet tweened away in reverse is played forward again, unless the game
			// is over.
			if(tp.direction == AnimationOrTween.Direction.Reverse && instance.gameover == 0){
				tp.Reset();
				tp.enabled = true;
				tp.Play(true);
			}
			else if(Engine.instance.selected_pirate != -1){
				// With a pirate selected, the sheet moves 10% of the way to its tween target each
				// frame, easing in without restarting the tween.
				Engine.instance.CharSheet.transform.localPosition = Vector3.Lerp(Engine.instance.CharSheet.transform.localPosition,tp.to,0.1f);
			}
		}

		// These per-ship counters are reset after this frame's sailing and HP checks have run;
		// anything reading them later in the frame sees the reset values.
		Engine.instance.OurShipDATA.ourhp = 1111;
		Engine.instance.OurShipDATA.enhp = 0;
		Engine.instance.OurShipDATA.enemies = 0;
		Engine.instance.OurShipDATA.allies = 0;
		Engine.instance.OurShipDATA.allies_land = 0;
		Engine.instance.OurShipDATA.allies_ship = 0;

		// Captain-loss handling only starts once the fader is nearly clear (alpha below 0.1) and
		// the menu is not active.
		if(Engine.instance.OurShipDATA.Captain == null && !menu && STATE.instance.FaderTweener.alpha < 0.1f){
			// The first frame without a captain records the time; each later frame continues
			// below.
			if(gameovertimer == 0) gameovertimer = Time.time;
			else if(gameovertimer > Time.time){
				return;
			}
			Engine.instance.selected_pirate = -1;

			bool died = false;
			// Candidates for the replacement are crew indexes in group 0, collected with the false
			// flag.
			List<int> transfer = Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewIndexes(0,false);

			if(EndCredits.instance != null && EndCredits.instance.State != EndCredits.States.Show){
				// Arms a 3-second countdown on the first pass; only its expiry with no candidates
				// left ends the game.
				if(afterdeathdelay == 0) afterdeathdelay = Time.time+3;
				// GameOverCheck runs once the countdown has passed and no group-0 crew remain,
				// then the countdown is cleared.
				if(afterdeathdelay < Time.time && afterdeathdelay != 0 && transfer.Count <= 0){
					Engine.instance.OurShipDATA.GameOverCheck(null, true);
					Debug.Log("GAME OVER");
					afterdeathdelay = 0;
				}
				else if(transfer.Count > 0 && !STATE.instance.IsLoading){
					// The first candidate is moved to group 10, the group ShopSell excludes from
					// the tavern kick list, and is selected. The game-over and countdown flags are
					// cleared so the run continues. This skips while a load is in progress.
					Engine.instance.OurShipDATA.Crew[transfer[0]].STATS.GROUP = 10;
					Engine.instance.OurShipDATA.Crew[transfer[0]].SetGroup(10);
					Engine.instance.selected_pirate = transfer[0];
					instance.gameover = 0;
					instance.afterdeathdelay = 0;
					Debug.Log("New captain selected via first mate!");
					AddAccuire(Language.GetTranslation("You have a new captain!"));
				}
			}
		}
		else{
			// With the captain present, both countdowns are cleared so a later loss starts fresh.
			gameovertimer = 0;
			afterdeathdelay = 0;
		}

		
	}

	/// <summary>
	/// Drops crew entries that are null, have lost their prefab, or are flagged _remove, destroying
	/// the matching prefab and emblem objects.
	/// </summary>
	private void ClearPirates () {
		// The selected Pirate object is captured first because removals shift indexes; it is
		// resolved again by reference at the end.
		Pirate selected = Engine.instance.selected_pirate >= 0 && Engine.instance.selected_pirate < Engine.instance.OurShipDATA.Crew.size ? Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate] : null;
		for(int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++){
			Pirate pi = Engine.instance.OurShipDATA.Crew[i];
			if(pi == null){
				Engine.instance.OurShipDATA.Crew.RemoveAt(i);
			}
			else if(pi.prefab == null){
				if(pi.emblem != null) Destroy(pi.emblem);
				Engine.instance.OurShipDATA.Crew.RemoveAt(i);
			}
			else if(pi._remove){
				Destroy(pi.prefab);
				Destroy(pi.emblem);
				Engine.instance.OurShipDATA.Crew.RemoveAt(i);
			}
		}
		// IndexOf returns -1 if the selected pirate itself was removed, which also clears the
		// selection.
		if(selected != null) Engine.instance.selected_pirate = Engine.instance.OurShipDATA.Crew.IndexOf(selected);
	}

	/// <summary>
	/// Rewards and removes the ship the player is currently engaged with; it returns at once when
	/// SHIP_ENCOUNTER_ID is -1.
	/// </summary>
	public void ClearSailingEncounter () {
		if(ShipLibrary.instance.SHIP_ENCOUNTER_ID == -1){
			return;
		}

		// Random.Range with ints excludes its upper bound, so the roll is 4 or 5 and renown rises
		// by 40 or 50.
		STATE.instance.Renown += UnityEngine.Random.Range(4,6)*10;
		Debug.Log("clean encounter: "+ShipLibrary.instance.SHIP_ENCOUNTER_ID);
		// Removing by index shifts later entries in STATE.SHIPS down by one, so any stored index
		// past this one no longer points at the same ship.
		STATE.instance.SHIPS.RemoveAt(ShipLibrary.instance.SHIP_ENCOUNTER_ID);
		ShipLibrary.instance.SHIP_ENCOUNTER_ID = -1;
	}

	/// <summary>
	/// Runs every unpaused frame. It plays the wake particles, ticks MINUTES_SAIL at a rate set by
	/// difficulty, weather, sails and rudders, and at 100 advances to the next route leg, where it
	/// checks for a ship or event.
	/// </summary>
	private void Sail () {
		// Wake particles play only while sailing with no island loaded; they start just behind
		// ShipEnd's x plus 0.75 the first time they are not yet playing.
		if(EndCredits.instance != null && EndCredits.instance.State != EndCredits.States.Show){
			if(SAILING > 0 && !IslandGenerator.instance.HasIsland){
				if(!Engine.instance.SailParticle.isPlaying){
					Engine.instance.SailParticle.transform.position = new Vector3(Engine.instance.OurShipDATA.ShipEnd().x+0.75f,Engine.instance.SailParticle.transform.position.y,Engine.instance.SailParticle.transform.position.z);
					Engine.instance.SailParticle.Play();
				}
			}
			else{
				Engine.instance.SailParticle.Stop();
			}
		}

		// A leg is in progress while MINUTES_SAIL is below 100. The enemy ship library is emptied
		// and its sunk flag cleared every such frame.
		if(SAILING > 0 && MINUTES_SAIL < 100){
            ShipLibrary.instance.ship_sink = false;
            ShipLibrary.instance.Empty();

			// Ticks wait for the saildelay timestamp and pause entirely while any enemy is present
			// near the captain.
			if(saildelay < Time.time){
				if(!Engine.instance.OurShipDATA.SIM_LOGIC.AnyEnemy(Engine.instance.OurShipDATA.Captain)){
				
					// Overall route percentage: legs done plus the fraction of this leg, over
					// Count-1 legs. With SAILING 2, MINUTES_SAIL 50 and 5 path entries, (1 +
					// 0.5)/4 = 0.375, shown as 37%.
					int step = (int)(((instance.SAILING-1+((float)MINUTES_SAIL/(float)100))/((float)instance.SAIL_PATH.Count-1))*(float)100);
					if(this.Windowstatus || (!this.Windowstatus && step < 95)){
						// Base tick length by difficulty: 0.05 s at level 1 or lower, 0.1 s at 2,
						// 0.2 s at 3. Windy weather divides it by 1.5; no wind or storm adds 0.15
						// s.
						if(STATE.GameDificulty() <= 1){saildelay = 0.05f;}
						else if(STATE.GameDificulty() <= 2){saildelay = 0.1f;}
						else if(STATE.GameDificulty() <= 3){saildelay = 0.2f;}
						if(WeatherController.instance.CurrentWeather.WeatherType == Weather.WeatherTypes.Windy){
							saildelay /= 1.5f;
						}
						if(WeatherController.instance.CurrentWeather.WeatherType == Weather.WeatherTypes.NoWind || WeatherController.instance.CurrentWeather.WeatherType == Weather.WeatherTypes.Storm){
							saildelay += 0.15f;
						}

						// Both counts come from AnyTileTypesOnShip on our ship's simulation logic.
						int sails = Engine.instance.OurShipDATA.SIM_LOGIC.AnyTileTypesOnShip(Tile.TileTypes.Sail);
						int rudders = Engine.instance.OurShipDATA.SIM_LOGIC.AnyTileTypesOnShip(Tile.TileTypes.Rudder);

						// Each sail cuts 10% and each rudder a further 5%, applied one after the
						// other. Difficulty 2 and windy gives 0.0667 s; 3 sails cut it to 0.0467 s
						// and 2 rudders to 0.042 s.
						saildelay -= saildelay / 100 * (sails * 10);
						saildelay -= saildelay / 100 * (rudders * 5);
						// The duration becomes an absolute timestamp here, which the saildelay
						// check at the top of this block compares against.
						saildelay = Time.time+saildelay;

						PauseMenu.instance.SAILPERCENT.text = step.ToString()+"%";
						// One tick adds one to MINUTES_SAIL, so a leg takes 100 ticks.
						++MINUTES_SAIL;
					}
				}
			}
		}
		else{
			// Clears the route labels whenever no leg is in progress.
			PauseMenu.instance.SAILPERCENT.text = string.Empty;
			PauseMenu.instance.SAILSPEED.text = string.Empty;
		}

		// Leg complete. Only then does the position move to the next waypoint and the encounter
		// check run; an island being loaded blocks this step.
		if(SAILING > 0 && !IslandGenerator.instance.HasIsland && MINUTES_SAIL >= 100){
			MINUTES_SAIL = 0;
			instance.SAILING += 1;
			// Clamping keeps SAILING-1 a valid index into SAIL_PATH below.
			if(instance.SAILING >= instance.SAIL_PATH.Count){
				instance.SAILING = instance.SAIL_PATH.Count;
			}
			// Waypoints are "x_y" pairs; a "0_0" entry leaves X and Y unchanged.
			string[] find = instance.SAIL_PATH[instance.SAILING-1].Split('_');
			if(int.Parse(find[0]) == 0 && int.Parse(find[1]) == 0){
			}
			else{
				instance.X = int.Parse(find[0]);
				instance.Y = int.Parse(find[1]);
			}
			
			// Takes the first ship in STATE.SHIPS within 0.4 map units of the new position on both
			// axes.
			int id = -1;
			for(int i = 0; i < STATE.instance.SHIPS.size; i++){
				if(Mathf.Abs(STATE.instance.SHIPS[i].location.x - instance.X) < 0.4f && Mathf.Abs(STATE.instance.SHIPS[i].location.y- instance.Y) < 0.4f){
					id = i;
					break;
				}
			}
			Debug.Log("Sail Encouter - > "+id);
			if(id != -1){
				ShipLibrary.instance.temp_ship_encounter_id = id;
				// Ships whose crew_name is "Event" are resolved at once as a story event: the ship
				// is removed, the encounter is cleared and sailing stops.
				if(STATE.instance.SHIPS[id].crew_name == "Event"){
					if(Engine.instance.OurShipDATA.allies > 1){
						int allluck = Engine.instance.OurShipDATA.SIM_LOGIC.GetAllLuck();
						// The story range widens with total crew luck: allluck 80 gives 4001 + 2 =
						// 4003, the cap, and the exclusive upper bound of Random.Range then allows
						// 4000 to 4002. With luck below 40 the roll is always 4000.
						int maxim = 4001+(allluck / 40);
						if(maxim > 4003) maxim = 4003;
						STATE.instance.PirateStory(UnityEngine.Random.Range(4000,maxim));
						STATE.instance.SHIPS.RemoveAt(id);
						id = -1;
						ShipLibrary.instance.SHIP_ENCOUNTER_ID = -1;
						instance.SAILING = 0;
						STATE.instance.Encounter(-1);
					}
					else{
						// With one ally or fewer the event is always story 4001.
						STATE.instance.PirateStory(4001);
						
						STATE.instance.SHIPS.RemoveAt(id);
						id = -1;
						ShipLibrary.instance.SHIP_ENCOUNTER_ID = -1;
						instance.SAILING = 0;
						STATE.instance.Encounter(-1);
					}
				}
				else{
					Debug.Log("Sailing ship encounter");
					// Any other ship leaves temp_ship_encounter_id set, and its story is started
					// here.
					STATE.instance.PirateStory(1000);
				}
				// Every encounter stops sailing, so the route resumes from this leg once the
				// player sails again.
				instance.SAILING = 0;
			}
			else if(instance.SAILING >= instance.SAIL_PATH.Count){
				// Reaching the last waypoint with no ship nearby ends the voyage through
				// StartSailEnd.
				Debug.Log("End sailing");
				STATE.instance.StartSailEnd();
				ShipLibrary.instance.SHIP_ENCOUNTER_ID = -1;
				instance.SAILING = 0;
			}
		}
		else if(SAILING == 0){
			// While not sailing, the first tick is held 1 second out and progress starts again
			// from 0.
			saildelay = Time.time+1f;
			MINUTES_SAIL = 0;
		}

	}
	
	/// <summary>
	/// True only for the four exact, case-sensitive tile names in the list; any other name,
	/// including lower-case spellings, returns false.
	/// </summary>
	public bool HasVitamins(Tile shipFood){
		if(shipFood.NAME == "WATERMELON" || 
		   shipFood.NAME == "FRUITS" || 
		   shipFood.NAME == "CITRUS" || 
		   shipFood.NAME == "SOUR KROUT")
		{
			return true;
		}

		return false;
	}

	bool Simulation_Eat(Pirate pi, ShipItemData shipitem, int x, int i){
		return false;
	}



	void Simulation_FireCannon(Pirate pi, ShipItemData shipitem, int x, int i){
	}

	internal int CanDoActionMorale(Pirate pi){
		int morlvl = 2;

		return morlvl;
	}

	/// <summary>
	/// Returns the index of the first walkable ship item within 0.4 units of pos on both x and y,
	/// or -1 when none qualifies; item order decides which wins when several overlap.
	/// </summary>
	int ShipItemUnderUs(Vector3 pos){
		for(int i = 0; i < Engine.instance.OurShipDATA.ShipItems.Length; i++){
			if(Mathf.Abs(Engine.instance.OurShipDATA.ShipItems[i].transform.position.x-pos.x) < 0.4f){
				if(Mathf.Abs(Engine.instance.OurShipDATA.ShipItems[i].transform.position.y-pos.y) < 0.4f){
					if(Engine.instance.Tiles[Engine.instance.OurShipDATA.ShipItems[i].TILE_INDEX].WALKABLE){
						return i;
					}
				}
			}
		}
		return -1;
	}

	bool AnyFreeUnarmedCannons(int x, ShipItemData[] items){
		return false;
	}

	/// <summary>
	/// Picks up dropped items near a pirate. The item kind and numeric value come from its
	/// GameObject name split on '_', so names must look like "Coin_25" or "passive_3" with the
	/// number second.
	/// </summary>
	void CollectDroppedItem(Pirate pi, int inde){
		for(int i = 0; i < Engine.instance.DroppedItems.Count; i++){
			GameObject it = Engine.instance.DroppedItems[i];
			// DroppedItems and DroppedItemsCD are parallel lists, so both must be removed at the
			// same index to stay aligned; --i revisits the slot that shifted down.
			if(it == null){
				Engine.instance.DroppedItems.RemoveAt(i);
				Engine.instance.DroppedItemsCD.RemoveAt(i);
				--i;
				continue;
			}
			// Items still on their pickup cooldown are skipped.
			if(Engine.instance.DroppedItemsCD[i] >= Time.time) continue;

			// Pickup reach is tighter horizontally than vertically: under 1 unit in x and under
			// 2.5 units in y from the pirate.
			if(Mathf.Abs(it.transform.position.x - pi.prefab.transform.position.x) < 1)
			if(Mathf.Abs(it.transform.position.y - pi.prefab.transform.position.y) < 2.5f)
			{
				if(it.name.Contains("Coin")){
					string[] tz = it.name.Split('_');
					// A name without a second '_' part makes tz[1] throw, so every dropped item
					// name needs that field.
					int amn = int.Parse(tz[1]);
					// Outside the "casual" host address the coin value is divided by a random 1.3
					// to 1.8 and truncated: a 100-coin drop pays between 55 and 76 gold.
					if(STATE.instance.HOST_ADRESS != "casual")
					{
						amn = (int)((float)amn / UnityEngine.Random.Range(1.3f, 1.8f));
					}
					Engine.instance.OurShipDATA.GOLD += amn;
					AchievementTracker.instance.OnGoldLooted(amn);
					AddAccuire(string.Format(Language.GetTranslation("+[FFFF77]{0}[-] GOLD"),tz[1]));
					SFX.instance.PlaySound2("coin"+UnityEngine.Random.Range(1,3), false, Vector3.zero,UnityEngine.Random.Range(1.6f,2f));
				}
				else if(it.name.Contains("passive")){
					// A passive item stacks onto an existing passive entry with the same index;
					// otherwise a new entry is added.
					bool exists = false;
					string[] tz = it.name.Split('_');
					for(int ii = 0; ii < Engine.instance.OurShipDATA.ITEMS.size; ii++){
						if(Engine.instance.OurShipDATA.ITEMS[ii].category == "passive"){
							if(Engine.instance.OurShipDATA.ITEMS[ii].index == int.Parse(tz[1])){
								Engine.instance.OurShipDATA.ITEMS[ii].amount += 1;
								exists = true;
								break;
							}
						}
					}
					if(!exists){
					Item i2 = new Item();
					i2.index = int.Parse(tz[1]);
					i2.category = "passive";
					i2.amount = 1;
					Engine.instance.OurShipDATA.ITEMS.Add(i2);
					
						// A passive marked consume_on_pickup is equipped on this pirate at once
						// through UICommands, using the index passed in as inde.
						if(Engine.instance.Equips.PassiveItems[i2.index].consume_on_pickup){
							AddAccuire(Language.GetTranslation(string.Format("{0} consumed [77FF77]{1}[-]",pi.name,Language.GetTranslation(Engine.instance.Equips.PassiveItems[int.Parse(tz[1])].TAG).ToUpper())));
							UICommands.instance.equip_pi_index = inde;
							UICommands.instance.equip_wep = "passive";
							UICommands.instance.FinalEquip(i2.index);
						}
						else{
							AddAccuire("+[77FF77]" + 1 + "[-] "+Language.GetTranslation(Engine.instance.Equips.PassiveItems[int.Parse(tz[1])].TAG).ToUpper()+"" );
							SFX.instance.PlaySound2("coin"+UnityEngine.Random.Range(1,3), false, Vector3.zero,UnityEngine.Random.Range(1.6f,2f));
						}
					}
					else{
						AddAccuire("+[77FF77]" + 1 + "[-] "+Language.GetTranslation(Engine.instance.Equips.PassiveItems[int.Parse(tz[1])].TAG).ToUpper()+"" );
						SFX.instance.PlaySound2("coin"+UnityEngine.Random.Range(1,3), false, Vector3.zero,UnityEngine.Random.Range(1.6f,2f));
					}
				}
				else if(it.name.Contains("rweapon")){
					// The "rweapon" check runs before "weapon" because "rweapon" also contains
					// "weapon"; with the order swapped, ranged drops would be filed under the
					// melee "wep" category.
					string[] tz = it.name.Split('_');
					Item i2 = new Item();
					i2.index = int.Parse(tz[1]);
					i2.category = "r wep";
					i2.amount = 1;
					Engine.instance.OurShipDATA.ITEMS.Add(i2);
					AddAccuire("+[FF7777]" + 1 + "[-] "+Language.GetTranslation(Engine.instance.Equips.ITEMS[i2.index].WEAPON_NAME).ToUpper()+"" );
					SFX.instance.PlaySound2("coin"+UnityEngine.Random.Range(1,3), false, Vector3.zero,UnityEngine.Random.Range(1.6f,2f));
				}
				else if(it.name.Contains("weapon")){
					string[] tz = it.name.Split('_');
					Item i2 = new Item();
					i2.index = int.Parse(tz[1]);
					i2.category = "wep";
					i2.amount = 1;
					Engine.instance.OurShipDATA.ITEMS.Add(i2);
					AddAccuire("+[FF7777]" + 1 + "[-] "+Language.GetTranslation(Engine.instance.Equips.ITEMS[i2.index].WEAPON_NAME).ToUpper()+"" );
					SFX.instance.PlaySound2("coin"+UnityEngine.Random.Range(1,3), false, Vector3.zero,UnityEngine.Random.Range(1.6f,2f));
				}
				// Collected items leave both tracking lists before the shrink tween starts, so a
				// later pass cannot pick them up twice.
				Engine.instance.DroppedItems.RemoveAt(i);
				Engine.instance.DroppedItemsCD.RemoveAt(i);
				--i;
				// The object is not destroyed here; DestroyAfterSomeTime removes it while a
				// 0.5-second ease scales it down to zero.
				it.AddComponent<DestroyAfterSomeTime>();
				
				Vector3 beginitemscale = it.transform.localScale;
				TweenScale ts = it.AddComponent<TweenScale>();
				ts.to = Vector3.zero;
				ts.from = beginitemscale;
				ts.method = UITweener.Method.EaseInOut;
				ts.duration = 0.5f;
				ts.Reset();
				ts.Play(true);
			}

		}
	}

	/// <summary>
	/// Shows pickup messages on the object named "ACCUIRE", doing nothing if it is absent. A
	/// message within 3 seconds of the last one is added as a new line; later ones replace the
	/// text, and every message restarts the fade and the 3-second window.
	/// </summary>
	internal void AddAccuire(string msg){
		GameObject accuire_game = GameObject.Find("ACCUIRE");
		if(accuire_game == null){
			return;
		}

		UILabel accu = accuire_game.GetComponent<UILabel>();
		TweenAlpha ta = accu.GetComponent<TweenAlpha>();
		ta.Reset();
		ta.Play(true);
		// Two messages one second apart read "A\nB"; a third four seconds later replaces them all
		// with "C".
		if(accuire_delay < Time.time){
			accu.text = msg;
			accuire_delay = Time.time+3;
		}
		else{
			accu.text = accu.text+"\n"+msg;
			accuire_delay = Time.time+3;
		}
	}

	/// <summary>
	/// Launches a resting pirate toward a random point over the island; any pirate still moving
	/// faster than 0.1 is left alone.
	/// </summary>
	void RandomFlyJump(Pirate pi){
		if(Vector3.Distance(pi.prefab.rigidbody.velocity, Vector3.zero) > 0.1f){
			return;
		}
		Vector3 fc1 = Engine.instance.OurShipDATA.IslandCenter(0.2f);
		Vector3 fc2 = Engine.instance.OurShipDATA.IslandCenter(0.8f);

		// The target x is a random point between the island's 20% and 80% centre points, pulled
		// 25% toward the pirate. With 0 and 10 and a roll of 0.5 the point is 5, and a pirate at 9
		// lands near 6. The target y is fixed at 1.
		Vector3 randompos = new Vector3(Mathf.Lerp(Mathf.Lerp(fc1.x,fc2.x,UnityEngine.Random.Range(0.0f,1f)),pi.prefab.transform.position.x, 0.25f),1,pi.prefab.transform.position.z);
		pi.prefab.rigidbody.AddForce(Engine.instance.OurShipDATA.GetTrajectoryVelocity(pi.prefab.transform.position,randompos,0.01117f,Physics.gravity,1.5f));
		// Gravity is switched off here and the force comes from the trajectory velocity;
		// re-enabling gravity is left to other code.
		pi.prefab.rigidbody.useGravity = false;

		// The tilt tween faces the direction of travel, flipping 180 degrees on y for leftward
		// jumps.
		if(randompos.x > pi.prefab.transform.position.x){
			pi.tween_rotate.from = new Vector3(0,0,350);
			pi.tween_rotate.to = new Vector3(0,0,10);
		}
		else{
			pi.tween_rotate.from = new Vector3(0,180,350);
			pi.tween_rotate.to = new Vector3(0,180,10);
		}
	}

	/// <summary>
	/// Writes the clock and date labels; with the defaults it shows "24:10" and "01.01.0001".
	/// DATE_LABEL is only checked indirectly through TIME_LABEL being set.
	/// </summary>
	internal void UpdateTime(){
		if(TIME_LABEL != null){
			TIME_LABEL.text = string.Format("{0:D2}:{1:D2}",hour,minute);
			DATE_LABEL.text = string.Format("{0:D2}.{1:D2}.{2:D4}",day,month,year);
		}

	}

	/// <summary>
	/// Adds a "Sea Spider" crew member in group 13 with gravity off and ANIMAL set to 2, parented
	/// under our ship.
	/// </summary>
	void SpawnSpider(Vector3 pos){

		// Each spawn gets a slightly different depth from the crew count: with 30 crew the z is -2
		// + 0.03 = -1.97, keeping sprites from sharing a depth.
		float ad7 = -2+(float)Engine.instance.OurShipDATA.Crew.size/1000;
		Pirate pi = Engine.instance.OurShipDATA.AddCrew("Sea Spider",6,2,new Vector3(pos.x, pos.y,ad7),true);
		pi.STATS.GROUP = 13;
		pi.SetGroup(13);
		pi.prefab.rigidbody.useGravity = false;
		pi.STATS.ANIMAL = 2;
		pi.prefab.transform.parent = Engine.instance.OurShipDATA.transform;
	}

	/// <summary>
	/// Moves team-0 crew sprites and emblems to the given layer. PauseManual uses 18 when pausing
	/// and 9 when resuming, and only layer 18 replays each sprite's scale tween.
	/// </summary>
	void SetOurLayerTo(int id){
		for(int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++){
			if(Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0){
				Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.gameObject.layer = id;
				Engine.instance.OurShipDATA.Crew[i].emblemtile.gameObject.layer = id;

				if(id == 18) {
					Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.gameObject.GetComponent<TweenScale>().Reset();
					Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.gameObject.GetComponent<TweenScale>().Play(true);
				}
			}
		}
	}

	/// <summary>
	/// Shows a large upper-case message at the centre of the screen, converted to world space
	/// through the UI camera.
	/// </summary>
	internal void MessageMid(string message){
		Vector3 wpos = Engine.instance.UICAMERA.camera.ScreenToWorldPoint(new Vector3(Screen.width/2,Screen.height/2,0));
		int anim = 2;
		float scale = 7;
		float waittime = 4;
		GameObject go = Engine.instance.DisplayText(Color.white,message.ToUpper(),scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
		// DisplayText is called at scale 7 and then shrunk by 9, the same adjustment the tutorial
		// messages use.
		go.transform.localScale /= 9;
	}

	/// <summary>
	/// Steps through tutorial messages while tutorial mode is on and the menu is closed. Each stage
	/// waits for tutdelay, shows its text, schedules the next 8 seconds later and advances
	/// tutorial_stage; from stage 22 on nothing more is shown.
	/// </summary>
	void Tutorial () {
		if(menu == false && STATE.instance.tutorial == true){
			Vector3 wpos = Engine.instance.UICAMERA.camera.ScreenToWorldPoint(new Vector3(Screen.width/2,Screen.height/2,0));
			int anim = 2;
			float scale = 7;
			float waittime = 8;
			// Each branch below repeats the same pattern with different text, so a new message
			// needs a new stage number plus the same tutdelay gate and increment.
			if(STATE.instance.tutorial_stage == 0){
				if(tutdelay < Time.time){
					GameObject go = Engine.instance.DisplayText(Color.white,"The Pirate that has the [FFFF55]C[-] over their head is your captain!",scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
					go.transform.localScale /= 9;
					tutdelay = Time.time+waittime;
					STATE.instance.tutorial_stage += 1;
				}
			}
			else if(STATE.instance.tutorial_stage == 1){
				if(tutdelay < Time.time){
					GameObject go = Engine.instance.DisplayText(Color.white,"If your captain dies the game will be over!",scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
					go.transform.localScale /= 9;
					tutdelay = Time.time+waittime;
					STATE.instance.tutorial_stage += 1;
				}
			}
			else if(STATE.instance.tutorial_stage == 2){
				if(tutdelay < Time.time){
					GameObject go = Engine.instance.DisplayText(Color.white,"You can move your captain by clicking the [FF6666]LEFT[-] mouse button!",scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
					go.transform.localScale /= 9;
					tutdelay = Time.time+waittime;
					STATE.instance.tutorial_stage += 1;
				}
			}
			else if(STATE.instance.tutorial_stage == 3){
				if(tutdelay < Time.time){
					GameObject go = Engine.instance.DisplayText(Color.white,"You can also move your camera with [FF6666]A/D/Left Arrow/Right Arrow[-] keyboard buttons!",scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
					go.transform.localScale /= 9;
					tutdelay = Time.time+waittime;
					STATE.instance.tutorial_stage += 1;
				}
			}
			else if(STATE.instance.tutorial_stage == 4){
				if(tutdelay < Time.time){
					GameObject go = Engine.instance.DisplayText(Color.white,"You can access the game menu by pressing the [FF6666]SPACE[-] keyboard button!",scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
					go.transform.localScale /= 9;
					tutdelay = Time.time+waittime;
					STATE.instance.tutorial_stage += 1;
				}
			}
			else if(STATE.instance.tutorial_stage == 5){
				if(tutdelay < Time.time){
					GameObject go = Engine.instance.DisplayText(Color.white,"From the in game menu you can build your pirate ship or do other things!",scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
					go.transform.localScale /= 9;
					tutdelay = Time.time+waittime;
					STATE.instance.tutorial_stage += 1;
				}
			}
			else if(STATE.instance.tutorial_stage == 6){
				if(tutdelay < Time.time){
					GameObject go = Engine.instance.DisplayText(Color.white,"You can also stock up on supplies, hire new pirates, and even buy new ship parts or weapons in a town!",scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
					go.transform.localScale /= 9;
					tutdelay = Time.time+waittime;
					STATE.instance.tutorial_stage += 1;
				}
			}
			else if(STATE.instance.tutorial_stage == 7){
				if(tutdelay < Time.time){
					GameObject go = Engine.instance.DisplayText(Color.white,"Try hiring a cook for example!",scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
					go.transform.localScale /= 9;
					tutdelay = Time.time+waittime;
					STATE.instance.tutorial_stage += 1;
				}
			}
			else if(STATE.instance.tutorial_stage == 8){
				if(tutdelay < Time.time){
					GameObject go = Engine.instance.DisplayText(Color.white,"Without a cook and food your crew will starve to death!",scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
					go.transform.localScale /= 9;
					tutdelay = Time.time+waittime;
					STATE.instance.tutorial_stage += 1;
				}
			}
			else if(STATE.instance.tutorial_stage == 9){
				if(tutdelay < Time.time){
					GameObject go = Engine.instance.DisplayText(Color.white,"You can control your other pirates by pressing the [FF6666]RIGHT[-] mouse button!",scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
					go.transform.localScale /= 9;
					tutdelay = Time.time+waittime;
					STATE.instance.tutorial_stage += 1;
				}
			}
			else if(STATE.instance.tutorial_stage == 10){
				if(tutdelay < Time.time){
					GameObject go = Engine.instance.DisplayText(Color.white,"It wil bring up a menu that has different commands that you can give to your crew!",scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
					go.transform.localScale /= 9;
					tutdelay = Time.time+waittime;
					STATE.instance.tutorial_stage += 1;
				}
			}
			else if(STATE.instance.tutorial_stage == 11){
				if(tutdelay < Time.time){
					GameObject go = Engine.instance.DisplayText(Color.white,"Try grappling your pirates back to your ship once you have one constructed",scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
					go.transform.localScale /= 9;
					tutdelay = Time.time+waittime;
					STATE.instance.tutorial_stage += 1;
				}
			}
			else if(STATE.instance.tutorial_stage == 12){
				if(tutdelay < Time.time){
					GameObject go = Engine.instance.DisplayText(Color.white,"Then press [FF6666]GENERAL ACTIONS[-] and the [FF6666]GRAPPLE[-] key",scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
					go.transform.localScale /= 9;
					tutdelay = Time.time+waittime;
					STATE.instance.tutorial_stage += 1;
				}
			}
			else if(STATE.instance.tutorial_stage == 13){
				if(tutdelay < Time.time){
					GameObject go = Engine.instance.DisplayText(Color.white,"Then press [FF6666]GENERAL ACTIONS[-] and the [FF6666]GRAPPLE[-] key",scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
					go.transform.localScale /= 9;
					tutdelay = Time.time+waittime;
					STATE.instance.tutorial_stage += 1;
				}
			}
			else if(STATE.instance.tutorial_stage == 14){
				if(tutdelay < Time.time){
					GameObject go = Engine.instance.DisplayText(Color.white,"Pirates with [FF6666]HIGH MORALE[-] will do as you say",scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
					go.transform.localScale /= 9;
					tutdelay = Time.time+waittime;
					STATE.instance.tutorial_stage += 1;
				}
			}
			else if(STATE.instance.tutorial_stage == 15){
				if(tutdelay < Time.time){
					GameObject go = Engine.instance.DisplayText(Color.white,"Pirates with [FF6666]LOW MORALE[-] will not obey and might even rebel against you!",scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
					go.transform.localScale /= 9;
					tutdelay = Time.time+waittime;
					STATE.instance.tutorial_stage += 1;
				}
			}
			else if(STATE.instance.tutorial_stage == 16){
				if(tutdelay < Time.time){
					GameObject go = Engine.instance.DisplayText(Color.white,"When building a ship try to create realistic looking ships with walls and a hull",scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
					go.transform.localScale /= 9;
					tutdelay = Time.time+waittime;
					STATE.instance.tutorial_stage += 1;
				}
			}
			else if(STATE.instance.tutorial_stage == 17){
				if(tutdelay < Time.time){
					GameObject go = Engine.instance.DisplayText(Color.white,"When you are a more experienced player you will have much more freedom.",scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
					go.transform.localScale /= 9;
					tutdelay = Time.time+waittime;
					STATE.instance.tutorial_stage += 1;
				}
			}
			else if(STATE.instance.tutorial_stage == 18){
				if(tutdelay < Time.time){
					GameObject go = Engine.instance.DisplayText(Color.white,"I think this is enough for now...",scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
					go.transform.localScale /= 9;
					tutdelay = Time.time+waittime;
					STATE.instance.tutorial_stage += 1;
				}
			}
			else if(STATE.instance.tutorial_stage == 19){
				if(tutdelay < Time.time){
					GameObject go = Engine.instance.DisplayText(Color.white,"I bet you wont survive a single day out on the open sea",scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
					go.transform.localScale /= 9;
					tutdelay = Time.time+waittime;
					STATE.instance.tutorial_stage += 1;
				}
			}
			else if(STATE.instance.tutorial_stage == 20){
				if(tutdelay < Time.time){
					GameObject go = Engine.instance.DisplayText(Color.white,"But hey... its not my problem anymore!",scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
					go.transform.localScale /= 9;
					tutdelay = Time.time+waittime;
					STATE.instance.tutorial_stage += 1;
				}
			}
			else if(STATE.instance.tutorial_stage == 21){
				if(tutdelay < Time.time){
					GameObject go = Engine.instance.DisplayText(Color.white,"Good luck!",scale,new Vector3(wpos.x,wpos.y,0),new Vector3(0,anim,0));
					go.transform.localScale /= 9;
					tutdelay = Time.time+waittime;
					STATE.instance.tutorial_stage += 1;
				}
			}
		}
	}

	/// <summary>
	/// Opens the shop panel for selected_shop. It looks up the matching building in the current
	/// island's data and fills shop_data and shopBuilding before calling ShopBuy; the non-XML path
	/// matches ShopActivator data strings instead.
	/// </summary>
	private void OpenShop(){
		// Without a shop the panel is hidden by shrinking it to 0.001 scale, not by deactivating
		// it.
		if(selected_shop == string.Empty || selected_shop == null){
			GameObject.Find("SHOP.POINT").transform.localScale = new Vector3(0.001f,0.001f,0.001f);
			return;
		}

        GameObject shop_game = GameObject.Find("SHOP.POINT");
		// Restoring scale 1 is what makes the panel visible again; PauseManual shrinks it once
		// more on resume.
		shop_game.transform.localScale = new Vector3(1,1,1);
		shop_game.transform.FindChild("MENU").FindChild("merchant").GetComponent<UILabel>().text = merchant_name.ToUpper();
		GameObject pointas1 = GameObject.Find("TopLeftAnchorShop").transform.Find("dragPanelContents").gameObject;
		if(pointas1 != null){
			pointas1.collider.enabled = true;
		}


		ShopActivator[] shops_array = IslandGenerator.instance.GetComponentsInChildren<ShopActivator>();
		Debug.Log(selected_shop);
		// XML saves compare the building type's enum name with selected_shop exactly, so the
		// merchant's ABILITY2 text must match the enum spelling.
		if(Engine.instance.UseXmlSaves)
		{
			foreach (BuildingData building in IslandGenerator.instance.CurrentIsland.IslandBuildings)
			{
				Debug.Log(building.BuildingType.ToString());
				if (building.BuildingType.ToString().Equals(selected_shop))
				{
					shop_data = building.LegacyShopData;
					shopBuilding = building;
					Debug.Log(shop_data);
					this.ShopBuy();
					break;
				}
			}
		}
		else
		{
			// The legacy path takes the first ShopActivator whose data contains the lower-cased
			// shop key.
			for(int i = 0; i < shops_array.Length; i++){
				if(shops_array[i].data.Contains(selected_shop.ToLower())){
					shop_data = shops_array[i].data;
					this.ShopBuy();
					break;
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the buy grid for shopBuilding: tavern crew for hire, or the building's stock items.
	/// Each card's button is named "buy_&lt;kind&gt;_&lt;index&gt;_&lt;price&gt;" and messages
	/// Engine, and ShopTransaction later parses that name.
	/// </summary>
	internal void ShopBuy () {
        // Opening the buy view resets the sell paging, so a later ShopSell starts from the first
        // item.
        beginsell = 0;

		if (shopBuilding == null)
		{
			return;
		}

		// The tab labels switch to HIRE and KICK for a tavern and to BUY and SELL for anything
		// else.
		if (shopBuilding.BuildingType == BuildingData.BuildingTypes.Tavern)
		{
			GameObject.Find("SHOP.BUY").GetComponentInChildren<UILabel>().text = "HIRE";
			GameObject.Find("SHOP.SELL").GetComponentInChildren<UILabel>().text = "KICK";
		}
		else
		{
			GameObject.Find("SHOP.BUY").GetComponentInChildren<UILabel>().text = "BUY";
			GameObject.Find("SHOP.SELL").GetComponentInChildren<UILabel>().text = "SELL";
		}

        // Both shop containers are emptied, so the grid never mixes cards from a previous view.
        GameObject shop_point = GameObject.Find("TopLeftAnchorShop").transform.Find("POINT").gameObject;
        foreach (Transform child in shop_point.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
		var point = GameObject.Find("SHOP.POINT").transform.FindChild("POINT").gameObject;
		foreach (Transform c in point.transform)
		{
			GameObject.Destroy(c.gameObject);
		}

		// Cards fill a 3-column grid: nextposX counts 0 to 2 and then wraps to a new row.
		int nextposX = 0;
		int nextposY = 0;

		// Tavern shop
		if (shopBuilding.BuildingType == BuildingData.BuildingTypes.Tavern)
		{
			// Only crew with TEAM 3 are listed for hire; ShopTransaction sets TEAM 3 when a pirate
			// is kicked and TEAM 0 when one is hired.
			for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
			{
				if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM != 3)
				{
					continue;
				}

				shop_point.GetComponent<UIDraggablePanel>().ResetPosition();

				// Setting starting pos and scales
				float scaleFactore = 0.02f;
				float onescreen = 160f;
				// scalesize is 160 / 0.02 = 8000, so each card steps 0.6*8000/4 = 1200 units per
				// column and 0.17*8000/4 = 340 per row, and is scaled to 160.
				float scalesize = (onescreen / scaleFactore);

				// Creating ui element
				GameObject ui_element = (GameObject)Instantiate((GameObject)Engine.instance.RandomPrefabs[10]);

				ui_element.transform.parent = shop_point.transform;
				// The fifth card, at column 1 of row 1, lands at (1200, -340).
				ui_element.transform.localPosition = new Vector3(((0.6f * nextposX) * scalesize) / 4, (nextposY * -0.17f) * scalesize / 4, 0);
				ui_element.transform.localScale = new Vector3(scaleFactore * scalesize, scaleFactore * scalesize, scaleFactore * scalesize);

				shop_point.GetComponent<UIDraggablePanel>().ResetPosition();
				Vector4 clipRange = shop_point.GetComponent<UIPanel>().clipRange;
				clipRange.x = 1250;
				shop_point.GetComponent<UIPanel>().clipRange = clipRange;

				ui_element.transform.FindChild("BUY").FindChild("text").GetComponent<UILabel>().text = Language.GetTranslation("BUY");

				// The hire price is the pirate's SALARY truncated to an int, and the same value
				// goes into the button name.
				int cost = (int)Engine.instance.OurShipDATA.Crew[i].STATS.SALARY;
				ui_element.transform.FindChild("value").GetComponent<UILabel>().text = cost.ToString();
				ui_element.transform.FindChild("info").GetComponent<UILabel>().text = Engine.instance.OurShipDATA.Crew[i].name.ToUpper();

				string tog = Language.GetTranslation(Engine.instance.LIBRARY.bio_past[Engine.instance.OurShipDATA.Crew[i].STATS.BIO_PAST]);
				string totalvalue = Language.GetTranslation("STAT VALUE");
				ui_element.transform.FindChild("desc").GetComponent<UILabel>().text = tog.Split(',')[0].ToUpper() + string.Format("\n[ffffff]{0}: [FFFF66]", totalvalue) + (int)Engine.instance.OurShipDATA.Crew[i].STATS.EXP();
                ui_element.transform.FindChild("BUY").FindChild("text").GetComponent<UILabel>().text = Language.GetTranslation("HIRE");
                ui_element.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
                // The kind "tavern" and the crew index make ShopTransaction treat a click as
                // hiring that crew member.
                ui_element.transform.FindChild("BUY").FindChild("buy").name = "buy_tavern_" + i + "_" + cost;

                try
                {
                    // A card the player cannot afford gets red text and loses its scale effect and
                    // its ShopTransaction messages, so clicking it does nothing. The try/catch
                    // covers prefabs lacking any of these children.
                    if (Engine.instance.OurShipDATA.GOLD < cost)
                    {
                        ui_element.transform.FindChild("BUY").FindChild("text").GetComponent<TweenColor>().enabled = false;
                        ui_element.transform.FindChild("BUY").FindChild("text").GetComponent<TweenRotation>().enabled = false;
                        ui_element.transform.FindChild("BUY").FindChild("text").GetComponent<UILabel>().color = Color.red;
                        Destroy(ui_element.transform.FindChild("BUY").GetComponentInChildren<UIButtonScale>());
                        UIButtonMessage[] mesgs = ui_element.transform.FindChild("BUY").GetComponentsInChildren<UIButtonMessage>();
                        for (int ii = 0; ii < mesgs.Length; ii++)
                        {
                            if (mesgs[ii].functionName == "ShopTransaction")
                            {
                                Destroy(mesgs[ii]);
                            }
                        }
                    }
                }
                catch { }

				// Advances the grid cursor, wrapping after the third column.
				nextposX += 1;
				if (nextposX > 2)
				{
					nextposX = 0;
					nextposY += 1;
				}
			}

			// A tavern never lists shop stock, so the item loop below is skipped.
			return;
		}

		// Shop stock path. The template index returned for each item picks the entry in the
		// weapon, passive or tile tables; a negative index skips the item.
		foreach (ShopItemData item in shopBuilding.ShopItems)
		{
			// The same template index is used again by ShopTransaction to find and decrement this
			// stock entry after a purchase.
			int itemTemplateIndex = item.GetShopItemTemplateIndex();
			if (itemTemplateIndex < 0)
			{
				continue;
			}

			// Adjusting panel top pos for each new ui element
			shop_point.GetComponent<UIDraggablePanel>().ResetPosition();

			// Setting starting pos and scales
			float scaleFactore = 0.02f;
			float onescreen = 160f;
			float scalesize = (onescreen / scaleFactore);
			
			// Creating ui element
			GameObject ui_element = (GameObject)Instantiate((GameObject)Engine.instance.RandomPrefabs[10]);

			// Setting appropriate parent (serialized to fit into scroll view) and set the position and scale for the element
			ui_element.transform.parent = shop_point.transform;
			// Same 1200 by -340 grid step and 160 scale as the tavern cards.
			ui_element.transform.localPosition = new Vector3(((0.6f * nextposX) * scalesize) / 4, (nextposY * -0.17f) * scalesize / 4, 0);
			ui_element.transform.localScale = new Vector3(scaleFactore * scalesize, scaleFactore * scalesize, scaleFactore * scalesize);

			// Adjusting for correct size
			shop_point.GetComponent<UIDraggablePanel>().ResetPosition();
			Vector4 clipRange = shop_point.GetComponent<UIPanel>().clipRange;
			clipRange.x = 1250;
			shop_point.GetComponent<UIPanel>().clipRange = clipRange;

            ui_element.transform.FindChild("BUY").FindChild("text").GetComponent<UILabel>().text = Language.GetTranslation("BUY");
            // Each item type reads its cost from a different template table and runs it through
            // GetFinalShopPrice before showing it and putting it in the button name.
            if (item.ItemType == ShopItemData.ItemTypes.RangedWeapon)
            {
                int cost = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.RangedWeapons[itemTemplateIndex].COST);
                ui_element.transform.FindChild("value").GetComponent<UILabel>().text = cost.ToString();
                float reload = (35 - Engine.instance.Equips.RangedWeapons[itemTemplateIndex].DELAY * 3) / 10;
                ui_element.transform.FindChild("info").GetComponent<UILabel>().text = Language.GetTranslation(Engine.instance.Equips.RangedWeapons[itemTemplateIndex].TAG).ToUpper();
                ui_element.transform.FindChild("desc").GetComponent<UILabel>().text = "ATK [ffffff]" + Engine.instance.Equips.RangedWeapons[itemTemplateIndex].DAMAGE;
                UIButtonMessage[] messages = ui_element.transform.FindChild("BUY").FindChild("buy").GetComponents<UIButtonMessage>();
                for (int ii = 0; ii < messages.Length; ii++)
                {
                    messages[ii].target = Engine.instance.gameObject;
                }
                ui_element.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
                // Button kinds must contain no underscore, because ShopTransaction splits the name
                // on '_' and reads the kind from the second field.
                ui_element.transform.FindChild("BUY").FindChild("buy").name = "buy_rwep_" + itemTemplateIndex + "_" + cost;
            }
            else if (item.ItemType == ShopItemData.ItemTypes.MeleeWeapon)
            {
                int cost = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.Weapons[itemTemplateIndex].COST);
                ui_element.transform.FindChild("value").GetComponent<UILabel>().text = cost.ToString();
                float reload = (35 - Engine.instance.Equips.Weapons[itemTemplateIndex].DELAY * 3) / 10;
                ui_element.transform.FindChild("info").GetComponent<UILabel>().text = Language.GetTranslation(Engine.instance.Equips.Weapons[itemTemplateIndex].TAG).ToUpper();
                ui_element.transform.FindChild("desc").GetComponent<UILabel>().text = "ATK [ffffff]" + Engine.instance.Equips.Weapons[itemTemplateIndex].DAMAGE;
                UIButtonMessage[] messages = ui_element.transform.FindChild("BUY").FindChild("buy").GetComponents<UIButtonMessage>();
                for (int ii = 0; ii < messages.Length; ii++)
                {
                    messages[ii].target = Engine.instance.gameObject;
                }
                ui_element.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
                ui_element.transform.FindChild("BUY").FindChild("buy").name = "buy_wep_" + itemTemplateIndex + "_" + cost;
            }
            else if (item.ItemType == ShopItemData.ItemTypes.PassiveItem)
            {
                int cost = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.PassiveItems[itemTemplateIndex].price);
                ui_element.transform.FindChild("value").GetComponent<UILabel>().text = cost.ToString();
                ui_element.transform.FindChild("info").GetComponent<UILabel>().text = Language.GetTranslation(Engine.instance.Equips.PassiveItems[itemTemplateIndex].TAG).ToUpper();
                // Passive items whose tp is above zero get a coloured name with a "[TP]" suffix.
                if (Engine.instance.Equips.PassiveItems[itemTemplateIndex].tp > 0)
                {
                    ui_element.transform.FindChild("info").GetComponent<UILabel>().text = "[6666FF]" + Language.GetTranslation(Engine.instance.Equips.PassiveItems[itemTemplateIndex].TAG).ToUpper() + "[ffffff] [TP]";
                }
                ui_element.transform.FindChild("desc").GetComponent<UILabel>().text = Language.GetTranslation(Engine.instance.Equips.PassiveItems[itemTemplateIndex].INFO).ToUpper();
                ui_element.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
                ui_element.transform.FindChild("BUY").FindChild("buy").name = "buy_passive_" + itemTemplateIndex + "_" + cost;
            }
            else if (item.ItemType == ShopItemData.ItemTypes.ShipTile)
            {
                int cost = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Tiles[itemTemplateIndex].COST);
                ui_element.transform.FindChild("value").GetComponent<UILabel>().text = cost.ToString();
                ui_element.transform.FindChild("info").GetComponent<UILabel>().text = Language.GetTranslation(Engine.instance.Tiles[itemTemplateIndex].NAME).ToUpper();
                ui_element.transform.FindChild("desc").GetComponent<UILabel>().text = Language.GetTranslation(Engine.instance.Tiles[itemTemplateIndex].FUNNY).ToUpper();
                ui_element.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
                ui_element.transform.FindChild("BUY").FindChild("buy").name = "buy_tile_" + itemTemplateIndex + "_" + cost;
            }

			// The affordability check parses the price back from the value label; a card whose
			// label never got a number throws into the empty catch and stays clickable.
			try{
				int getval = int.Parse(ui_element.transform.FindChild("value").GetComponent<UILabel>().text);
				if(Engine.instance.OurShipDATA.GOLD < getval){
					ui_element.transform.FindChild("BUY").FindChild("text").GetComponent<TweenColor>().enabled = false;
					ui_element.transform.FindChild("BUY").FindChild("text").GetComponent<TweenRotation>().enabled = false;
					ui_element.transform.FindChild("BUY").FindChild("text").GetComponent<UILabel>().color = Color.red;
					Destroy(ui_element.transform.FindChild("BUY").GetComponentInChildren<UIButtonScale>());
					UIButtonMessage[] mesgs = ui_element.transform.FindChild("BUY").GetComponentsInChildren<UIButtonMessage>();
					for(int ii = 0; ii < mesgs.Length; ii++){
						if(mesgs[ii].functionName == "ShopTransaction"){
							Destroy(mesgs[ii]);
						}
					}
				}

				// Sold-out stock shows the soldOutText child and loses every button message, not
				// only the ShopTransaction ones.
				if (item.Stock == 0)
				{
					ui_element.transform.FindChild("soldOutText").gameObject.SetActive(true);
					ui_element.transform.FindChild("BUY").FindChild("text").GetComponent<TweenColor>().enabled = false;
					ui_element.transform.FindChild("BUY").FindChild("text").GetComponent<TweenRotation>().enabled = false;
					ui_element.transform.FindChild("BUY").FindChild("text").GetComponent<UILabel>().color = Color.red;
					Destroy(ui_element.transform.FindChild("BUY").GetComponentInChildren<UIButtonScale>());
					UIButtonMessage[] mesgs = ui_element.transform.FindChild("BUY").GetComponentsInChildren<UIButtonMessage>();
					for (int ii = 0; ii < mesgs.Length; ii++)
					{
						Destroy(mesgs[ii]);
					}

					PauseMenu.instance.HideInfo(null);
				}
			}catch{}

			// Same 3-column wrap as the tavern loop.
			nextposX += 1;
			if(nextposX > 2){
				nextposX = 0;
				nextposY += 1;
			}
		}
		
	}

	/// <summary>
	/// Builds buy cards from the legacy shop_data string, a '&lt;'-separated list whose first field
	/// is skipped and whose remaining fields are template indices. For a tavern it appends the
	/// indices of TEAM 3 crew to that list.
	/// </summary>
	internal void ShopBuyOld () {
        beginsell = 0;

        string ret = shop_data;
		// The tavern check tests the raw shop_data text, so any key containing "tavern_shop" lists
		// hireable crew.
		if(ret.Contains("tavern_shop")){
			for(int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++){
				if(Engine.instance.OurShipDATA.Crew[i].STATS.TEAM != 3) {continue;}
				ret = ret+i+"<";
			}
            GameObject.Find("SHOP.BUY").GetComponentInChildren<UILabel>().text = "HIRE";
            GameObject.Find("SHOP.SELL").GetComponentInChildren<UILabel>().text = "KICK";
		}
		else{
            GameObject.Find("SHOP.BUY").GetComponentInChildren<UILabel>().text = "BUY";
            GameObject.Find("SHOP.SELL").GetComponentInChildren<UILabel>().text = "SELL";
		}

        GameObject shop_point = GameObject.Find("TopLeftAnchorShop").transform.Find("POINT").gameObject;
        foreach (Transform child in shop_point.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

		// RemoveEmptyEntries drops the empty field left by a trailing '<'.
		string[] find = ret.Split(new char[]{'<'}, StringSplitOptions.RemoveEmptyEntries);
		var point = GameObject.Find("SHOP.POINT").transform.FindChild("POINT").gameObject;
		foreach (Transform c in point.transform)
		{
			GameObject.Destroy(c.gameObject);
		}

		int nextposX = 0;
		int nextposY = 0;
		// The loop starts at 1 because the first field is the shop header, not an index.
		for(int i = 1; i < find.Length; i++){

			// Adjusting panel top pos for each new ui element
			shop_point.GetComponent<UIDraggablePanel>().ResetPosition();

			// Setting starting pos and scales
			float scaleFactore = 0.02f;
			float onescreen = 160f;
			float scalesize = (onescreen/scaleFactore);

			// Creating ui element
			GameObject ui_element = (GameObject)Instantiate((GameObject)Engine.instance.RandomPrefabs[10]);

			// Setting appropriate parent (serialized to fit into scroll view) and set the position and scale for the element
			ui_element.transform.parent = shop_point.transform;
			ui_element.transform.localPosition = new Vector3(((0.6f*nextposX)*scalesize)/4,(nextposY*-0.17f)*scalesize/4,0);
			ui_element.transform.localScale = new Vector3(scaleFactore*scalesize,scaleFactore*scalesize,scaleFactore*scalesize);

			// Adjusting for correct size
			shop_point.GetComponent<UIDraggablePanel>().ResetPosition();
			Vector4 clipRange = shop_point.GetComponent<UIPanel>().clipRange;
			clipRange.x = 1250;
			shop_point.GetComponent<UIPanel>().clipRange = clipRange;

			ui_element.transform.FindChild("BUY").FindChild("text").GetComponent<UILabel>().text = Language.GetTranslation("BUY");
			// int.Parse throws on a non-numeric field, which aborts the rest of the grid.
			int inde = int.Parse(find[i]);
			if(shop_data.Contains("weapon_shop")){
				// In weapon shops an index of 1000 or more names a ranged weapon: "1003" becomes
				// ranged weapon 3, while "3" is melee weapon 3.
				if(inde >= 1000){
					inde -= 1000;
					int cost = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.RangedWeapons[inde].COST);
					ui_element.transform.FindChild("value").GetComponent<UILabel>().text = cost.ToString();
					float reload = (35 - Engine.instance.Equips.RangedWeapons[inde].DELAY*3)/10;
					ui_element.transform.FindChild("info").GetComponent<UILabel>().text = Language.GetTranslation(Engine.instance.Equips.RangedWeapons[inde].TAG).ToUpper();
					ui_element.transform.FindChild("desc").GetComponent<UILabel>().text = "ATK [ffffff]"+Engine.instance.Equips.RangedWeapons[inde].DAMAGE+"";
                    UIButtonMessage[] messages = ui_element.transform.FindChild("BUY").FindChild("buy").GetComponents<UIButtonMessage>();
                    for (int ii = 0; ii < messages.Length; ii++)
                    {
                        messages[ii].target = Engine.instance.gameObject;
                    }
					ui_element.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
					ui_element.transform.FindChild("BUY").FindChild("buy").name = "buy_rwep_"+inde+"_"+cost;
				}
				else{
					int cost = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.Weapons[inde].COST);
					ui_element.transform.FindChild("value").GetComponent<UILabel>().text = cost.ToString();
					float reload = (35 - Engine.instance.Equips.Weapons[inde].DELAY*3)/10;
					ui_element.transform.FindChild("info").GetComponent<UILabel>().text = Language.GetTranslation(Engine.instance.Equips.Weapons[inde].TAG).ToUpper();
					ui_element.transform.FindChild("desc").GetComponent<UILabel>().text = "ATK [ffffff]"+Engine.instance.Equips.Weapons[inde].DAMAGE+"";
                    UIButtonMessage[] messages = ui_element.transform.FindChild("BUY").FindChild("buy").GetComponents<UIButtonMessage>();
                    for (int ii = 0; ii < messages.Length; ii++) {
                        messages[ii].target = Engine.instance.gameObject;
                    }
					ui_element.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
					ui_element.transform.FindChild("BUY").FindChild("buy").name = "buy_wep_"+inde+"_"+cost;
				}
			}
			// Shop kinds are found by substring, so a shop_data string containing several kinds
			// sets up the same card more than once, with the later kind's fields winning.
			if(shop_data.Contains("mayor_shop")){
				int cost = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.PassiveItems[inde].price);
				ui_element.transform.FindChild("value").GetComponent<UILabel>().text = cost.ToString();
				ui_element.transform.FindChild("info").GetComponent<UILabel>().text = Language.GetTranslation(Engine.instance.Equips.PassiveItems[inde].TAG).ToUpper();
				if(Engine.instance.Equips.PassiveItems[inde].tp > 0){
					ui_element.transform.FindChild("info").GetComponent<UILabel>().text = "[6666FF]"+Language.GetTranslation(Engine.instance.Equips.PassiveItems[inde].TAG).ToUpper()+"[ffffff] [TP]";
				}
				ui_element.transform.FindChild("desc").GetComponent<UILabel>().text = Language.GetTranslation(Engine.instance.Equips.PassiveItems[inde].INFO).ToUpper();
                ui_element.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
                ui_element.transform.FindChild("BUY").FindChild("buy").name = "buy_passive_"+inde+"_"+cost;
			}
			else if(shop_data.Contains("food_shop") || shop_data.Contains("ships_shop") || shop_data.Contains("goods_shop")){
				int cost = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Tiles[inde].COST);
				ui_element.transform.FindChild("value").GetComponent<UILabel>().text = cost.ToString();
				ui_element.transform.FindChild("info").GetComponent<UILabel>().text = Language.GetTranslation(Engine.instance.Tiles[inde].NAME).ToUpper();
				ui_element.transform.FindChild("desc").GetComponent<UILabel>().text = Language.GetTranslation(Engine.instance.Tiles[inde].FUNNY).ToUpper();
                ui_element.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
                ui_element.transform.FindChild("BUY").FindChild("buy").name = "buy_tile_"+inde+"_"+cost;
			}
			else if(shop_data.Contains("tavern_shop")){
				// Tavern indices are crew list positions, so they change whenever crew are added
				// or removed between building the grid and clicking.
				int cost = (int)Engine.instance.OurShipDATA.Crew[inde].STATS.SALARY;
				ui_element.transform.FindChild("value").GetComponent<UILabel>().text = cost.ToString();
				ui_element.transform.FindChild("info").GetComponent<UILabel>().text = Engine.instance.OurShipDATA.Crew[inde].name.ToUpper();

				string tog = Language.GetTranslation(Engine.instance.LIBRARY.bio_past[Engine.instance.OurShipDATA.Crew[inde].STATS.BIO_PAST]);
				string totalvalue = Language.GetTranslation("STAT VALUE");
				ui_element.transform.FindChild("desc").GetComponent<UILabel>().text = tog.Split(',')[0].ToUpper()+string.Format("\n[ffffff]{0}: [FFFF66]",totalvalue)+(int)Engine.instance.OurShipDATA.Crew[inde].STATS.EXP();
                ui_element.transform.FindChild("BUY").FindChild("text").GetComponent<UILabel>().text = Language.GetTranslation("HIRE");
                ui_element.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
                ui_element.transform.FindChild("BUY").FindChild("buy").name = "buy_tavern_"+inde+"_"+cost;
			} 

			//Too high
			try{
				// The legacy view only colours and de-animates unaffordable cards; their
				// ShopTransaction messages stay in place.
				int getval = int.Parse(ui_element.transform.FindChild("value").GetComponent<UILabel>().text);
				if(Engine.instance.OurShipDATA.GOLD < getval){
					ui_element.transform.FindChild("BUY").FindChild("text").GetComponent<TweenColor>().enabled = false;
					ui_element.transform.FindChild("BUY").FindChild("text").GetComponent<TweenRotation>().enabled = false;
					ui_element.transform.FindChild("BUY").FindChild("text").GetComponent<UILabel>().color = Color.red;
					Destroy(ui_element.transform.FindChild("BUY").GetComponentInChildren<UIButtonScale>());
				}
			}catch{}

			nextposX += 1;
			if(nextposX > 2){
				nextposX = 0;
				nextposY += 1;
			}
		}

	}

	/// <summary>
	/// Moves the sell view forward by 23 entries of the ITEMS list (the Crew list for a tavern),
	/// counting every entry rather than only those shown, and redraws.
	/// </summary>
	internal void SellPage () {
		this.beginsell += 23;
		this.ShopSell();
	}
	
	/// <summary>
	/// Moves the sell view back by 23 and redraws.
	/// </summary>
	internal void PrewPage () {
		this.beginsell -= 23;
		this.ShopSell();
	}

	/// <summary>
	/// Handles clicks on shop cards by parsing the button name "action_kind_index_price". Selling
	/// returns items or kicks crew for gold, buying takes gold and adds items or hires crew, and
	/// the affected view is redrawn afterwards.
	/// </summary>
	internal void ShopTransaction (Transform caller) {
		Debug.Log(((Component)caller).gameObject.name);
		// A name with fewer than three fields makes find[2] throw before anything changes.
		string[] find = ((Component)caller).gameObject.name.Split('_');

		// The index field means different things per action: an ITEMS or Crew position when
		// selling or hiring, and a template index when buying items.
		int inde = int.Parse(find[2]);
		SFX.instance.PlaySound("click",false,Vector3.zero);
		// "sellAll" comes from the SELL_ALL button, whose price field already holds the whole
		// stack's value.
		if(find[0] == "sell" || find[0].Equals("sellAll")){
			Engine.instance.DeselectShipTile();
			// Each combined MERCHANT ability level adds 5% to the sale price, truncated. A price
			// of 40 with 2 levels gives 10%, so 40 + 4 = 44.
			int dis3 = Engine.instance.OurShipDATA.SIM_LOGIC.GetCombinedAbilityLevels("MERCHANT") * 5;
			int num2 = 0;
			if (find.Length > 3)
			{
				// The adjusted price is written back into find[3], which is what the gold
				// additions below read.
				num2 = int.Parse(find[3]);
				num2 += (int)((num2/100f)*dis3);
				find[3] = num2.ToString();
			}

			// Weapons always sell one at a time, and the entry is removed from ITEMS once its
			// amount reaches 0.
			if(find[1] == "wep" || find[1] == "rwep"){
				Engine.instance.OurShipDATA.ITEMS[inde].amount -= 1;
				if(Engine.instance.OurShipDATA.ITEMS[inde].amount <= 0){
					Engine.instance.OurShipDATA.ITEMS.RemoveAt(inde);
				}
				Engine.instance.OurShipDATA.GOLD += int.Parse(find[3]);
			}
			// Tiles and passives sell either one unit or, with "sellAll", the whole entry at the
			// stack price.
			if(find[1] == "tile"){
				if(find[0].Equals("sellAll"))
				{
					Engine.instance.OurShipDATA.ITEMS.RemoveAt(inde);
				}
				else
				{
					Engine.instance.OurShipDATA.ITEMS[inde].amount -= 1;
					if(Engine.instance.OurShipDATA.ITEMS[inde].amount <= 0){
						Engine.instance.OurShipDATA.ITEMS.RemoveAt(inde);
					}
				}

				Engine.instance.OurShipDATA.GOLD += int.Parse(find[3]);
			}
			if(find[1] == "passive"){
				if(find[0].Equals("sellAll"))
				{
					Engine.instance.OurShipDATA.ITEMS.RemoveAt(inde);
				}
				else
				{
					Engine.instance.OurShipDATA.ITEMS[inde].amount -= 1;
					if(Engine.instance.OurShipDATA.ITEMS[inde].amount <= 0){
						Engine.instance.OurShipDATA.ITEMS.RemoveAt(inde);
					}
				}
				Engine.instance.OurShipDATA.GOLD += int.Parse(find[3]);
			}
			// Kicking sends a pirate back to the tavern pool: TEAM 3, group 9 and emblem sprite 9.
			// It also pays the listed salary value as gold.
			if(find[1] == "tavern"){
				Debug.Log("kicked crewman!");
				Engine.instance.OurShipDATA.Crew[inde].STATS.TEAM = 3;
				Engine.instance.OurShipDATA.Crew[inde].emblemtile._sprite = 9;
				Engine.instance.OurShipDATA.Crew[inde].STATS.GROUP = 9;
				Engine.instance.OurShipDATA.Crew[inde].emblemtile.ApplyOffset();
				// The new asking salary is 10 times an int roll of 2 to 4, plus AGE*10, plus 20
				// per ability. AGE 3, two abilities and a roll of 3 give 30 + 30 + 40 = 100.
				Engine.instance.OurShipDATA.Crew[inde].STATS.SALARY = (int)(10*UnityEngine.Random.Range(2,5)+Engine.instance.OurShipDATA.Crew[inde].STATS.AGE*10f)+(Engine.instance.OurShipDATA.Crew[inde].STATS.ABILITIES.Count*20);
				Engine.instance.OurShipDATA.ourmaxhp = 0.1f;
				Engine.instance.OurShipDATA.GOLD += int.Parse(find[3]);
			}

			// The gold label is rewritten every time, but its scale and colour tweens only replay
			// when the text differs from lastgold.
			STATE.instance.ui_golddisplay.text = Engine.instance.OurShipDATA.GOLD.ToString();
			if(STATE.instance.ui_golddisplay.text != Engine.instance.OurShipDATA.lastgold){
				Engine.instance.OurShipDATA.lastgold = STATE.instance.ui_golddisplay.text;
				STATE.instance.ui_golddisplay.GetComponent<TweenScale>().Reset();
				STATE.instance.ui_golddisplay.GetComponent<TweenScale>().Play(true);
				STATE.instance.ui_golddisplay.GetComponent<TweenColor>().Reset();
				STATE.instance.ui_golddisplay.GetComponent<TweenColor>().Play(true);
			}

			// The sell grid is rebuilt so indices in the remaining button names match the shifted
			// ITEMS list.
			ShopSell();
			if(PauseMenu.instance.menu == "SHIP SYSTEM") {
				PauseMenu.instance.DisplayCategory();
			}
		}

		// Purchases go through only when the price in the name is at or below current gold;
		// otherwise that branch does nothing.
		if(find[0] == "buy"){
			if(find[1] == "wep" && int.Parse(find[3]) <= Engine.instance.OurShipDATA.GOLD){
				Engine.instance.OurShipDATA.GOLD -= int.Parse(find[3]);

				// A bought weapon is generated as a new entry at the end of Equips.ITEMS, so the
				// owned item points at index Count-1 rather than at the shop template.
				Engine.instance.Equips.GenerateWeapon(true,1,0,inde);
				Engine.instance.Equips.ITEMS[Engine.instance.Equips.ITEMS.Count-1].PRICE = int.Parse(find[3]);
                Item i2 = new Item();
                i2.index = Engine.instance.Equips.ITEMS.Count - 1;
				i2.category = "wep";
				i2.amount = 1;
				Engine.instance.OurShipDATA.ITEMS.Add(i2);

				// Stock is lowered on the first matching entry of the same item type and template
				// index, and never below 0.
				if (shopBuilding != null)
				{
					for (int i = 0; i < shopBuilding.ShopItems.Count; i++)
					{
						ShopItemData item = shopBuilding.ShopItems[i];
						if (item.ItemType == ShopItemData.ItemTypes.MeleeWeapon 
						    && item.GetShopItemTemplateIndex() == inde)
						{
							if (item.Stock > 0)
							{
								item.Stock -= 1;
							}
							break;
						}
					}
				}
			}
			if(find[1] == "rwep" && int.Parse(find[3]) <= Engine.instance.OurShipDATA.GOLD){
				Engine.instance.OurShipDATA.GOLD -= int.Parse(find[3]);
				
				Engine.instance.Equips.GenerateWeapon(false,1,0,inde);
				Engine.instance.Equips.ITEMS[Engine.instance.Equips.ITEMS.Count-1].PRICE = int.Parse(find[3]);
                Item i2 = new Item();
                i2.index = Engine.instance.Equips.ITEMS.Count - 1;
				i2.category = "r wep";
				i2.amount = 1;
				Engine.instance.OurShipDATA.ITEMS.Add(i2);

				if (shopBuilding != null)
				{
					for (int i = 0; i < shopBuilding.ShopItems.Count; i++)
					{
						ShopItemData item = shopBuilding.ShopItems[i];
						if (item.ItemType == ShopItemData.ItemTypes.RangedWeapon
						    && item.GetShopItemTemplateIndex() == inde)
						{
							if (item.Stock > 0)
							{
								item.Stock -= 1;
							}
							break;
						}
					}
				}
			}
			// Tiles and passives stack: an existing entry with the same index and category gains
			// one, otherwise a new entry with amount 1 is added.
			if(find[1] == "tile" && int.Parse(find[3]) <= Engine.instance.OurShipDATA.GOLD){
				Engine.instance.OurShipDATA.GOLD -= int.Parse(find[3]);
				bool found = false;
				// The category strings "tiles", "passive", "wep" and "r wep" must match the ones
				// ShopSell filters on, or owned items never appear for sale.
				for(int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++){
					if(Engine.instance.OurShipDATA.ITEMS[i].index == inde && Engine.instance.OurShipDATA.ITEMS[i].category == "tiles"){
						Engine.instance.OurShipDATA.ITEMS[i].amount += 1;
						found = true;
						break;
					}
				}

				if(!found){
					Item i2 = new Item();
					i2.index = inde;
					i2.category = "tiles";
					i2.amount = 1;
					Engine.instance.OurShipDATA.ITEMS.Add(i2);
				}

				if (shopBuilding != null)
				{
					for (int i = 0; i < shopBuilding.ShopItems.Count; i++)
					{
						ShopItemData item = shopBuilding.ShopItems[i];
						if (item.ItemType == ShopItemData.ItemTypes.ShipTile
						    && item.GetShopItemTemplateIndex() == inde)
						{
							if (item.Stock > 0)
							{
								item.Stock -= 1;
							}
							break;
						}
					}
				}
			}
			if(find[1] == "passive" && int.Parse(find[3]) <= Engine.instance.OurShipDATA.GOLD){
				Engine.instance.OurShipDATA.GOLD -= int.Parse(find[3]);
				bool found = false;
				for(int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++){
					if(Engine.instance.OurShipDATA.ITEMS[i].index == inde && Engine.instance.OurShipDATA.ITEMS[i].category == "passive"){
						Engine.instance.OurShipDATA.ITEMS[i].amount += 1;
						found = true;
						break;
					}
				}
				
				if(!found){
					Item i2 = new Item();
					i2.index = inde;
					i2.category = "passive";
					i2.amount = 1;
					Engine.instance.OurShipDATA.ITEMS.Add(i2);
				}

				if (shopBuilding != null)
				{
					for (int i = 0; i < shopBuilding.ShopItems.Count; i++)
					{
						ShopItemData item = shopBuilding.ShopItems[i];
						if (item.ItemType == ShopItemData.ItemTypes.PassiveItem
						    && item.GetShopItemTemplateIndex() == inde)
						{
							if (item.Stock > 0)
							{
								item.Stock -= 1;
							}
							break;
						}
					}
				}
			}
			// Hiring moves a tavern pirate onto our team: TEAM 0, cleared bounds, grappled toward
			// the island centre and given its base group.
			if(find[1] == "tavern" && int.Parse(find[3]) <= Engine.instance.OurShipDATA.GOLD){
				Debug.Log("Hire crewmate from tavern");
				Engine.instance.OurShipDATA.GOLD -= int.Parse(find[3]);
				Engine.instance.OurShipDATA.Crew[inde].STATS.TEAM = 0;

				// Hiring halves the salary unless the pirate's background text contains "BANKER".
				if(!Engine.instance.LIBRARY.bio_past[Engine.instance.OurShipDATA.Crew[inde].STATS.BIO_PAST].Contains("BANKER")){
					Engine.instance.OurShipDATA.Crew[inde].STATS.SALARY /= 2;
				}
				Engine.instance.OurShipDATA.Crew[inde].STATS.BOUNDTO = Vector3.zero;
				Engine.instance.OurShipDATA.Crew[inde].STATS.BOUNDTO_RANGE = 0;
				// goingto is cleared before GrappleInitiator runs and then set to the island
				// centre after GOTO, so the pirate is left heading there.
				Vector3 ismt = Engine.instance.OurShipDATA.IslandCenter();
				Engine.instance.OurShipDATA.Crew[inde].goingto = Vector3.zero;
				Engine.instance.RadialOverlay.GetComponent<RadialController>().GrappleInitiator(inde,false);
				Engine.instance.OurShipDATA.Crew[inde].GOTO(ismt);
				Engine.instance.OurShipDATA.Crew[inde].goingto = ismt;
				Engine.instance.OurShipDATA.Crew[inde].block_randompath = true;
				Engine.instance.OurShipDATA.Crew[inde].STATS.GROUP = Engine.instance.OurShipDATA.Crew[inde].STATS.BASE_GROUP;
				Engine.instance.OurShipDATA.Crew[inde].emblemtile._sprite = 5;
				Engine.instance.OurShipDATA.Crew[inde].emblemtile.ApplyOffset();
				Engine.instance.OurShipDATA.ourmaxhp = 0.1f;

				// The hired pirate is removed from the island's registry by name, so it is not
				// listed on the island again.
				IslandGenerator.instance.RemovePirateFromIslandRegistery(Engine.instance.OurShipDATA.Crew[inde].name);
			}

			STATE.instance.ui_golddisplay.text = Engine.instance.OurShipDATA.GOLD.ToString();
			if(STATE.instance.ui_golddisplay.text != Engine.instance.OurShipDATA.lastgold){
				Engine.instance.OurShipDATA.lastgold = STATE.instance.ui_golddisplay.text;
				STATE.instance.ui_golddisplay.GetComponent<TweenScale>().Reset();
				STATE.instance.ui_golddisplay.GetComponent<TweenScale>().Play(true);
				STATE.instance.ui_golddisplay.GetComponent<TweenColor>().Reset();
				STATE.instance.ui_golddisplay.GetComponent<TweenColor>().Play(true);
			}

			// The buy grid is rebuilt so stock, sold-out marks and affordability reflect the
			// purchase.
			ShopBuy();
		}
	}


	/// <summary>
	/// Instantiates a sell card from the given Engine.RandomPrefabs slot into the scrolling shop
	/// container, ignoring the parent argument, and places it on the grid at column xx and row yy.
	/// </summary>
	private GameObject CreateShopButton (GameObject parent, int xx, int yy, int buttonPrefabIndex, bool sellAll) {
		float shiftX = 0.6f;

		// Cards with a sell-all button are wider, so their column step grows from 1200 to 1440
		// units.
		if (sellAll)
		{
			shiftX = 0.72f;
		}

		float shiftY = -0.17f;
		float dd = 0.08f;
		float scaleFactore = 0.02f;
		float onescreen = 160f;
		float scalesize = (onescreen/scaleFactore);

		GameObject point = GameObject.Find("TopLeftAnchorShop").transform.Find("POINT").gameObject;
		point.GetComponent<UIDraggablePanel>().ResetPosition();
		point.GetComponent<UIDraggablePanel>().UpdateScrollbars(true);
		GameObject.Find("TopLeftAnchorShop").GetComponentInChildren<UIScrollBar>().alpha = 1f;
		// The prefab index picks the card layout; ShopSell uses slots 10, 11, 12 and 17.
		GameObject ret = (GameObject)Instantiate((GameObject)Engine.instance.RandomPrefabs[buttonPrefabIndex]);

		ret.transform.parent = point.transform;
		// Rows step 340 units down, the same as the buy grid.
		ret.transform.localPosition = new Vector3(((shiftX*xx)*scalesize)/4,(yy*shiftY)*scalesize/4,0);
		ret.transform.localScale = new Vector3(scaleFactore*scalesize,scaleFactore*scalesize,scaleFactore*scalesize);


		point.GetComponent<UIDraggablePanel>().ResetPosition();
		Vector4 clipRange = point.GetComponent<UIPanel>().clipRange;
		clipRange.x = 1250;
		point.GetComponent<UIPanel>().clipRange = clipRange;

		return ret;
	}

	/// <summary>
	/// Builds the sell grid for shopBuilding from our ITEMS list, or our crew for a tavern,
	/// starting at beginsell. Each card's button is named
	/// "sell_&lt;kind&gt;_&lt;index&gt;_&lt;price&gt;" and tile or passive cards also get a
	/// "sellAll" button priced for the whole stack.
	/// </summary>
	internal void ShopSell()
	{
		if (shopBuilding == null)
		{
			return;
		}

		// Despite their names, height and width are prefab slots for CreateShopButton: 10 for
		// single-sell cards and 17 for cards with a sell-all button.
		int height = 10;
		int width = 17;

		string ret = shop_data;
		
		Debug.Log(ret+" "+selected_shop);
		if (shopBuilding.BuildingType == BuildingData.BuildingTypes.Tavern)
		{
			GameObject.Find("SHOP.BUY").GetComponentInChildren<UILabel>().text = "HIRE";
			GameObject.Find("SHOP.SELL").GetComponentInChildren<UILabel>().text = "KICK";
		}
		else
		{
			GameObject.Find("SHOP.BUY").GetComponentInChildren<UILabel>().text = "BUY";
			GameObject.Find("SHOP.SELL").GetComponentInChildren<UILabel>().text = "SELL";
		}

        GameObject shop_point2 = GameObject.Find("SHOP.POINT").transform.FindChild("POINT").gameObject;
        foreach (Transform child in shop_point2.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        GameObject shop_point = GameObject.Find("TopLeftAnchorShop").transform.Find("POINT").gameObject;
        foreach (Transform child in shop_point.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

		int nextposX = 0;
		int nextposY = 0;

		// tries counts matching entries, including those past max; can7 set to 1 gives a 2-column
		// grid, since nextposX wraps once it exceeds 1.
		int tries = 0;
		int max = 200;
		int maxcan7 = 7;
		int can7 = 1;
		GameObject ret2 = null;
		// Past the first page, a prefab-12 button takes the first cell and counts as one entry.
		if(beginsell != 0){
			ret2 = CreateShopButton(shop_point2,nextposX,nextposY,12,false);
			ret2.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
			nextposX += 1;
			tries += 1;
		}

		// Weapon shops buy back both melee ("wep") and ranged ("r wep") entries.
		if (shopBuilding.BuildingType == BuildingData.BuildingTypes.WeaponsShop)
		{
			for (int i = beginsell; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
			{
				if (Engine.instance.OurShipDATA.ITEMS[i].category == "wep")
				{
					// Once max cards exist, later matches are still counted but no more cards are
					// drawn.
					if (tries < max)
					{
						ret2 = CreateShopButton(shop_point2, nextposX, nextposY, height, false);

                        int buyValue = 0;
                        // The sale price comes from the first weapon template whose TAG matches
                        // the owned weapon's name, ignoring case; with no match the base price
                        // stays 0.
                        int WEAPON_NAME = Engine.instance.OurShipDATA.ITEMS[i].index;
                        PirateEquip pirateEquip = Engine.instance.Equips.ITEMS[WEAPON_NAME];
                        foreach (WeaponTemplate template in Engine.instance.Equips.Weapons)
                        {
                            if (template.TAG.ToLower().Equals(pirateEquip.WEAPON_NAME.ToLower()))
                            {
                                buyValue = template.COST;
                                break;
                            }
                        }

						// GetFinalShopSellPrice turns the template cost into the offered price;
						// ShopTransaction then adds the merchant bonus on the sale.
						buyValue = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopSellPrice(buyValue);
					    ret2.transform.FindChild("value").GetComponent<UILabel>().text = buyValue.ToString();
                        float reload = (35 - Engine.instance.Equips.ITEMS[WEAPON_NAME].DELAY * 3) / 10;
                        ret2.transform.FindChild("info").GetComponent<UILabel>().text = Language.GetTranslation(Engine.instance.Equips.ITEMS[WEAPON_NAME].WEAPON_NAME).ToUpper();
					    ret2.transform.FindChild("desc").GetComponent<UILabel>().text = "ATK [ffffff]" + Engine.instance.Equips.ITEMS[WEAPON_NAME].DAMAGE + "";
					    ret2.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
					    // The index in the name is the position in ITEMS, which ShopTransaction
					    // uses to decrement or remove that entry.
					    ret2.transform.FindChild("BUY").FindChild("buy").name = "sell_wep_" + i + "_" + buyValue;
					    ret2.transform.FindChild("BUY").FindChild("text").GetComponent<UILabel>().text = Language.GetTranslation("SELL");

						nextposX += 1;
						// Wrap after the second column, as set by can7.
						if (nextposX > can7)
						{
							nextposX = 0;
							nextposY += 1;
						}
					}

					// Counted for every matching entry whether drawn or not, so the overflow check
					// below sees the total.
					tries += 1;
				}
				else if (Engine.instance.OurShipDATA.ITEMS[i].category == "r wep")
				{
					if (tries < max)
					{
						ret2 = CreateShopButton(shop_point2,nextposX, nextposY, height, false);

						int raw = Engine.instance.OurShipDATA.ITEMS[i].index;

						int buyValue = 0;
						int WEAPON_NAME = Engine.instance.OurShipDATA.ITEMS[i].index;
						PirateEquip pirateEquip = Engine.instance.Equips.ITEMS[WEAPON_NAME];
						foreach (WeaponTemplate template in Engine.instance.Equips.RangedWeapons)
						{
							if (template.TAG.ToLower().Equals(pirateEquip.WEAPON_NAME.ToLower()))
							{
								buyValue = template.COST;
								break;
							}
						}

						buyValue = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopSellPrice(buyValue);
						ret2.transform.FindChild("value").GetComponent<UILabel>().text = buyValue.ToString();
						float reload = (35 - Engine.instance.Equips.ITEMS[raw].DELAY * 3) / 10;
						ret2.transform.FindChild("info").GetComponent<UILabel>().text = Language.GetTranslation(Engine.instance.Equips.ITEMS[raw].WEAPON_NAME).ToUpper();
						ret2.transform.FindChild("desc").GetComponent<UILabel>().text = "ATK [ffffff]" + Engine.instance.Equips.ITEMS[raw].DAMAGE + "";
						ret2.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
						ret2.transform.FindChild("BUY").FindChild("buy").name = "sell_rwep_" + i + "_" + buyValue;
						ret2.transform.FindChild("BUY").FindChild("text").GetComponent<UILabel>().text = Language.GetTranslation("SELL");

						nextposX += 1;
						if (nextposX > can7)
						{
							nextposX = 0;
							nextposY += 1;
						}
					}

					tries += 1;
				}
			}
		}
		// Food shops take only food tiles, ship shops only non-food tiles, and goods shops any
		// tile.
		if (shopBuilding.BuildingType == BuildingData.BuildingTypes.FoodShop
		    || shopBuilding.BuildingType == BuildingData.BuildingTypes.ShipsShop
		    || shopBuilding.BuildingType == BuildingData.BuildingTypes.GoodsShop)
		{
			for (int i = beginsell; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
			{
				if (Engine.instance.OurShipDATA.ITEMS[i].category == "tiles")
				{
					if (shopBuilding.BuildingType == BuildingData.BuildingTypes.FoodShop && !Engine.instance.OurShipDATA.ITEMS[i].IsFood)
					{
						continue;
					}
					if (shopBuilding.BuildingType == BuildingData.BuildingTypes.ShipsShop && Engine.instance.OurShipDATA.ITEMS[i].IsFood)
					{
						continue;
					}

					if (tries < max)
					{
						ret2 = CreateShopButton(shop_point2, nextposX, nextposY, width, true);
						int tile_index = Engine.instance.OurShipDATA.ITEMS[i].index;
						int buyValue = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopSellPrice(Engine.instance.Tiles[tile_index].COST);
						ret2.transform.FindChild("value").GetComponent<UILabel>().text = buyValue.ToString();
						ret2.transform.FindChild("info").GetComponent<UILabel>().text = Language.GetTranslation(Engine.instance.Tiles[tile_index].NAME).ToUpper() + " [ffffff]x" + Engine.instance.OurShipDATA.ITEMS[i].amount;
						ret2.transform.FindChild("desc").GetComponent<UILabel>().text = Language.GetTranslation(Engine.instance.Tiles[tile_index].FUNNY);
						ret2.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
						ret2.transform.FindChild("BUY").FindChild("buy").name = "sell_tile_" + i + "_" + buyValue;
						ret2.transform.FindChild("BUY").FindChild("text").GetComponent<UILabel>().text = Language.GetTranslation("SELL");

						// The sell-all price is the unit sell price times the stack amount: 12 per
						// unit with 5 owned gives 60.
						int allsell = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopSellPrice(Engine.instance.Tiles[tile_index].COST) * Engine.instance.OurShipDATA.ITEMS[i].amount;
						ret2.transform.FindChild("SELL_ALL").FindChild("sellAll").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
						ret2.transform.FindChild("SELL_ALL").FindChild("sellAll").name = "sellAll_tile_" + i + "_" + allsell;
						ret2.transform.FindChild("SELL_ALL").FindChild("all_value_label").GetComponent<UILabel>().text = allsell.ToString();
						ret2.transform.FindChild("SELL_ALL").FindChild("text").GetComponent<UILabel>().text = Language.GetTranslation("ALL");

						nextposX += 1;
						if (nextposX > can7)
						{
							nextposX = 0;
							nextposY += 1;
						}
					}

					tries += 1;
				}
			}
		}
		// The mayor buys back passive items, with single and sell-all buttons like tiles.
		if (shopBuilding.BuildingType == BuildingData.BuildingTypes.Mayor)
		{
			for (int i = beginsell; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
			{
				if (Engine.instance.OurShipDATA.ITEMS[i].category == "passive")
				{
					if (tries < max)
					{
						ret2 = CreateShopButton(shop_point2,nextposX, nextposY, width, true);
						int raw = Engine.instance.OurShipDATA.ITEMS[i].index;
						int cost = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopSellPrice(Engine.instance.Equips.PassiveItems[raw].price);
						ret2.transform.FindChild("value").GetComponent<UILabel>().text = cost.ToString();
						ret2.transform.FindChild("info").GetComponent<UILabel>().text = Language.GetTranslation(Engine.instance.Equips.PassiveItems[raw].TAG).ToUpper() + " [ffffff]x" + Engine.instance.OurShipDATA.ITEMS[i].amount;
						ret2.transform.FindChild("desc").GetComponent<UILabel>().text = Language.GetTranslation(Engine.instance.Equips.PassiveItems[raw].INFO);
						ret2.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
						ret2.transform.FindChild("BUY").FindChild("buy").name = "sell_passive_" + i + "_" + cost;
						ret2.transform.FindChild("BUY").FindChild("text").GetComponent<UILabel>().text = Language.GetTranslation("SELL");

						int allsell = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopSellPrice(Engine.instance.Equips.PassiveItems[raw].price) * Engine.instance.OurShipDATA.ITEMS[i].amount;
						ret2.transform.FindChild("SELL_ALL").FindChild("sellAll").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
						ret2.transform.FindChild("SELL_ALL").FindChild("sellAll").name = "sellAll_passive_" + i + "_" + allsell;
						ret2.transform.FindChild("SELL_ALL").FindChild("all_value_label").GetComponent<UILabel>().text = allsell.ToString();
						ret2.transform.FindChild("SELL_ALL").FindChild("text").GetComponent<UILabel>().text = Language.GetTranslation("ALL");

						nextposX += 1;
						if (nextposX > can7)
						{
							nextposX = 0;
							nextposY += 1;
						}
					}

					tries += 1;
				}
			}
		}
		else if (shopBuilding.BuildingType == BuildingData.BuildingTypes.Tavern)
		{
			for (int i = beginsell; i < Engine.instance.OurShipDATA.Crew.size; i++)
			{
				// Only our crew (TEAM 0) can be kicked, excluding group 10, the group a promoted
				// replacement captain is given.
				if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0 && Engine.instance.OurShipDATA.Crew[i].STATS.GROUP != 10)
				{
					if (tries < max)
					{
						ret2 = CreateShopButton(shop_point2, nextposX, nextposY, height, false);
						int raw = i;
						int cost = (int)Engine.instance.OurShipDATA.Crew[i].STATS.SALARY;
						ret2.transform.FindChild("value").GetComponent<UILabel>().text = cost.ToString();
						ret2.transform.FindChild("info").GetComponent<UILabel>().text = Engine.instance.OurShipDATA.Crew[i].name.ToUpper();

						string totalvalue = Language.GetTranslation("TOTAL VALUE");
						string level = Language.GetTranslation("LV");
						ret2.transform.FindChild("desc").GetComponent<UILabel>().text = string.Format("{0} ",totalvalue)+(int)Engine.instance.OurShipDATA.Crew[i].STATS.EXP() + string.Format("\n{0}",level)+ Engine.instance.OurShipDATA.Crew[i].STATS.AGE;
						ret2.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
						ret2.transform.FindChild("BUY").FindChild("buy").name = "sell_tavern_" + i + "_" + cost;
						ret2.transform.FindChild("BUY").FindChild("text").GetComponent<UILabel>().text = Language.GetTranslation("KICK");

						nextposX += 1;
						if (nextposX > can7)
						{
							nextposX = 0;
							nextposY += 1;
						}
					}

					tries += 1;
				}
			}
		}

		// When matches exceeded max, a prefab-11 card is appended; its width follows the layout
		// used by this shop's cards.
		if(tries > max){
			if(shopBuilding.BuildingType == BuildingData.BuildingTypes.FoodShop
			   || shopBuilding.BuildingType == BuildingData.BuildingTypes.ShipsShop
			   || shopBuilding.BuildingType == BuildingData.BuildingTypes.GoodsShop
			   || shopBuilding.BuildingType == BuildingData.BuildingTypes.Mayor){
				ret2 = CreateShopButton(shop_point2,nextposX,nextposY,11,true);
			}
			else{
				ret2 = CreateShopButton(shop_point2,nextposX,nextposY,11,false);
			}
			ret2.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
		}
	}

	/// <summary>
	/// Runs every frame. It clears a stuck black fade, resets a rotated camera and handles pause
	/// and game-over keys. Time scale moves 0.1 per frame toward 0 when paused, down to the
	/// kill-cam floor while kill cam runs, or back up to 1. The simulation runs only while not
	/// paused.
	/// </summary>
	void Update () {

		// When the fader is fully black with no story text, a 4-second countdown forces it clear;
		// story text or a partly clear fader resets the countdown.
		if(STATE.instance.FaderTweener.alpha == 1 && !this.menu){
			if(STATE.instance.story.label.text == string.Empty){
				if(timedelayblackoff == 0) timedelayblackoff = Time.time+4;
				if(timedelayblackoff != 0 && timedelayblackoff < Time.time){
					timedelayblackoff = 0;
					STATE.instance.FaderTweener.alpha = 0;
				}
			}
			else{
				timedelayblackoff = 0;
			}
		}
		else{
			timedelayblackoff = 0;
		}
		// A zoomed-in, rotated camera is snapped back to zero rotation and orthographic size 12.
		// Depth of field is configured when DEPTH is on, and motion blur is switched off when it
		// is not.
		if(!this.menu && Engine.instance.MainCamera.orthographicSize < 12 && Engine.instance.MainCamera.transform.eulerAngles != Vector3.zero){
			Engine.instance.MainCamera.transform.eulerAngles = new Vector3(0,0,0);
			Engine.instance.MainCamera.orthographicSize = 12;
			if(Engine.instance.DEPTH){
				UnityEngine.Camera.mainCamera.GetComponent<DepthOfField34>().enabled = true;
				UnityEngine.Camera.mainCamera.GetComponent<DepthOfField34>().focalPoint = 140;
				UnityEngine.Camera.mainCamera.GetComponent<DepthOfField34>().focalSize = 5;
			}
			if(!Engine.instance.DEPTH){
				UnityEngine.Camera.mainCamera.GetComponent<MotionBlur>().enabled = false;
			}
		}
		// The grayscale component is looked up until found, as PauseManual needs it.
		if(Engine.instance.MainCamera != null)
			if(gray == null)
				gray = Engine.instance.MainCamera.GetComponent<CC_Grayscale>();
		
		if(!this.menu){
			
			if(!UICamera.inputHasFocus){
			
				// Pause input needs no game over, a clear fader and kill cam ended 0.5 seconds
				// ago, for either MenuButton or Escape. While paused, a forward-playing fader also
				// triggers PauseManual, which resumes the game.
				if(Input.GetButtonDown("MenuButton")
			   && gameover == 0 && STATE.instance.FaderTweener.alpha == 0 && killcam+0.5f < Time.time || (Input.GetKeyDown(KeyCode.Escape)
				&& gameover == 0 && STATE.instance.FaderTweener.alpha == 0 && killcam+0.5f < Time.time || pause && STATE.instance.FaderTweener.direction == AnimationOrTween.Direction.Forward )){
					// Input is ignored while a notification is open or the end credits are
					// showing.
					if (!NotificationSystem.instance.IsShowingMessage && EndCredits.instance.State != EndCredits.States.Show)
					{
						PauseManual();
					}
				}
			}
			// After game over, Escape returns to the main menu and R reloads; onceesc makes only
			// the first key press count.
			if(gameover != 0 && !onceesc){
				if(Input.GetKeyDown(KeyCode.Escape)){
					Debug.Log("GAME OVER EXIT");
					onceesc = true;
					STATE.instance.ReturnToMainMenu();
				}
				else if(Input.GetKeyDown(KeyCode.R)){
					Debug.Log("GAME OVER restart");
					gameover = 0;
					onceesc = true;
					STATE.instance.ReLoadGame();
				}
			}
			// Pausing steps the scale down 0.1 per frame and snaps to 0 below 0.2, so from 1 it
			// reaches 0 in about ten frames.
			if(pause && Time.timeScale > 0){
				if(Time.timeScale < 0.2f){Time.timeScale = 0;}else{Time.timeScale -= 0.1f;}
			}
			else if(!pause && Time.timeScale < 1 && killcam < Time.time){
				// Once kill cam ends, the scale climbs back by 0.1 per frame and is then set to
				// exactly 1.
				Time.timeScale += 0.1f;
			}
			else if(!pause && killcam < Time.time){
				Time.timeScale = 1;
			}
			else if(killcam > Time.time){
				// During kill cam the scale drops 0.1 per frame and stops once below 0.3, leaving
				// slow motion instead of a full stop.
				if(Time.timeScale < 0.3f){}else{Time.timeScale -= 0.1f;}
			}
			if(pause){

			}
			else{
				// Each unpaused frame parks the map overlay off screen at (1000, 1000, 1000)
				// before the simulation step.
				Engine.instance.MapOverlay.transform.position = new Vector3(1000,1000,1000);
				UpdateSimulation();
			}
		}
	}

	/// <summary>
	/// Yes-callback of the bounty offer; it relies on GenerateBountyName and GenerateBountyIsland
	/// set by HandleBountyBoardNotifications. It records a quest from the current island, creates
	/// the target and tells the player.
	/// </summary>
	public void GenerateNewBounty()
	{
		// The quest stores the target island's map position and the current island as origin;
		// GetQuest matches the origin and GetQuestByTargetLocation the target.
		Quest newQuest = new Quest(GenerateBountyName, new Vector2(GenerateBountyIsland.X, GenerateBountyIsland.Y), new Vector2(IslandGenerator.instance.CurrentIsland.X, IslandGenerator.instance.CurrentIsland.Y));
		STATE.instance.Quests.Add(newQuest);
		// Template islands are generated first so the bounty target has an island to be placed on.
		if (GenerateBountyIsland.IsTemplate)
		{
			IslandGenerator.instance.GenerateIsland(GenerateBountyIsland.IslandType, GenerateBountyIsland.X, GenerateBountyIsland.Y, true, GenerateBountyIsland.Difficulty);
		}
		IslandGenerator.instance.GenerateBountyTarget(GenerateBountyIsland, GenerateBountyName, true, 1);

		string message = Language.GetTranslation("{0} was last seen at the island of {1}. Your map has been updated with a marker. Good luck Captain!");
		string title = Language.GetTranslation("Bounty Board");				
		string description = string.Format(message, GenerateBountyName, GenerateBountyIsland.Name);
		NotificationSystem.instance.ShowOKMessage(title, description, null, Language.GetTranslation("Close"));

		AchievementTracker.instance.OnBountyQuestAccepted();
	}

	/// <summary>
	/// Callback of the claim button. It pays out the quest whose origin is the current island, if
	/// completed, and removes it from STATE.Quests.
	/// </summary>
	public void ClaimBountyReward()
	{
		Debug.LogError("Claim bounty reward");
		Quest q = GetQuest(IslandGenerator.instance.CurrentIsland.X, IslandGenerator.instance.CurrentIsland.Y);
		if (q != null && q.Completed)
		{
			STATE.instance.Quests.Remove(q);
			// The gold reward is an int roll of 50 to 199 times 0.5 times island difficulty times
			// 3, truncated. A roll of 100 on a difficulty-2 island pays 300.
			float gold = UnityEngine.Random.Range(50, 200) * (0.5f * IslandGenerator.instance.CurrentIsland.Difficulty)*3;
			Engine.instance.OurShipDATA.GOLD += (int)gold;
			STATE.instance.Renown += 50;
			string goldReward = Language.GetTranslation("You gained {0} gold.");
			string renownReward = Language.GetTranslation("Your renown increased by {0}");
			instance.AddAccuire(string.Format(goldReward, (int)gold));
			instance.AddAccuire(string.Format(renownReward, 50));
		}
		else
		{
			Debug.LogError("God damit");
		}
	}

	/// <summary>
	/// Finds the quest whose bounty target sits exactly at the given map position, by exact float
	/// comparison, or null.
	/// </summary>
	public Quest GetQuestByTargetLocation(float targetMapX, float targetMapY)
	{
		foreach (Quest q in STATE.instance.Quests)
		{
			if (q.BountyMapPosition.x == targetMapX && q.BountyMapPosition.y == targetMapY)
			{
				return q;
			}
		}
		return null;
	}

	/// <summary>
	/// Finds the quest that was taken at the given map position, so each origin island holds at
	/// most one lookup result.
	/// </summary>
	private Quest GetQuest(float mapX, float mapY)
	{
		foreach (Quest q in STATE.instance.Quests)
		{
			if (q.QuestOriginMapPosition.x == mapX && q.QuestOriginMapPosition.y == mapY)
			{
				return q;
			}
		}
		return null;
	}

	/// <summary>
	/// Bounty board dialog shown in place of the pause menu when near the board. A completed quest
	/// from this island offers the claim, an open one repeats its directions, and no quest rolls a
	/// new offer.
	/// </summary>
	private void HandleBountyBoardNotifications()
	{
		// Nothing is shown while another notification is already open, so repeated presses do not
		// stack dialogs.
		if (!NotificationSystem.instance.IsShowingMessage)
		{
			Quest q = GetQuest(IslandGenerator.instance.CurrentIsland.X, IslandGenerator.instance.CurrentIsland.Y);
			if (q != null)
			{
				if (q.Completed)
				{
					string title = Language.GetTranslation("Bounty Board");
					string description = Language.GetTranslation("I see you have eliminated your target, here is your reward");
					string buttonText = Language.GetTranslation("Claim bounty");
					NotificationSystem.instance.ShowOKMessage(title, description, ClaimBountyReward, buttonText);
				}
				else
				{
					// If the target island cannot be found at the stored position, the board
					// reports that no bounties are available.
					IslandData aa = IslandGenerator.instance.GetIsland((int)q.BountyMapPosition.x, (int)q.BountyMapPosition.y);
					if (aa != null)
					{
						string message = Language.GetTranslation("Follow your map to the island of {0}, then eliminate {1}!");
						string title = Language.GetTranslation("Bounty Board");
						string buttonText = Language.GetTranslation("Close");
						string finalMessage = string.Format(message, aa.Name, q.BountyName);
						NotificationSystem.instance.ShowOKMessage(title, finalMessage, null, buttonText);
					}
					else
					{
						string title = Language.GetTranslation("Bounty Board");
						string description = Language.GetTranslation("There are no bounties available to pursure at this time.");
						string buttonText = Language.GetTranslation("Close");
						NotificationSystem.instance.ShowOKMessage(title, description, null, buttonText);
					}
				}
			}
			else
			{
				// A new offer uses the current island's difficulty, a random name and a random
				// island of one of the eight listed wild types.
				GenerateBountyDifficulty = IslandGenerator.instance.CurrentIsland.Difficulty;
				GenerateBountyName = Engine.instance.LIBRARY.GenerateRandomName();
				List<IslandData.IslandTypes> list = new List<IslandData.IslandTypes>();
				list.Add(IslandData.IslandTypes.Jungle);
				list.Add(IslandData.IslandTypes.OrientalIsland);
				list.Add(IslandData.IslandTypes.RandomWild);
				list.Add(IslandData.IslandTypes.SnowIsland);
				list.Add(IslandData.IslandTypes.ThickJungleIsland);
				list.Add(IslandData.IslandTypes.Tribal);
				list.Add(IslandData.IslandTypes.VikingIsland);
				list.Add(IslandData.IslandTypes.VolcanoIsland);
				// A null island means no suitable target exists, and the no-bounties message is
				// shown instead.
				GenerateBountyIsland = IslandGenerator.instance.GetRandomIsland(GenerateBountyDifficulty, 5f, list.ToArray());
				if (GenerateBountyIsland != null)
				{
					string reason = Engine.instance.LIBRARY.GetRandomWantedReason();
					string message = Language.GetTranslation("Wanted Dead: {0}, for {1}. Bounty paid for proof of demise.");
					string title = Language.GetTranslation("Bounty Board");
					string yes = Language.GetTranslation("I'll do it!");
					string no = Language.GetTranslation("Nope!");
					string description = string.Format(message, GenerateBountyName, reason);
					// GenerateNewBounty only runs if the player accepts; the prepared name and
					// island stay in the public fields until then.
					NotificationSystem.instance.ShowYesNoMessage(title, description, yes, no, GenerateNewBounty);
				}
				else
				{
					string title = Language.GetTranslation("Bounty Board");
					string description = Language.GetTranslation("There are no bounties available to pursure at this time.");
					string buttonText = Language.GetTranslation("Close");
					NotificationSystem.instance.ShowOKMessage(title, description, null, buttonText);
				}
			}
		}
	}

	/// <summary>
	/// Toggles pause. When unpaused and near the bounty board it opens the bounty dialog instead.
	/// Resuming tears down every pause view; pausing greys the scene, fills the stats panel and
	/// opens the nearest merchant's shop or the tactical HP view.
	/// </summary>
	internal void PauseManual () {
		// The bounty board takes priority only when opening; when already paused the same input
		// resumes normally.
		if(this.pause == false && CloseToBountyBoard)
		{
			HandleBountyBoardNotifications();
			return;
		}

		SFX.instance.PlaySound("pause",false,Vector3.zero);
		// Resuming is skipped after game over, so the paused view stays during the game-over
		// screen.
		if(this.pause == true && gameover == 0){
			FlagEditor.instance.Hide();
			UICommands.instance.ResetWorldMapCamera();
			UICommands.instance.PaintInfoHide(null);
			gray.enabled = false;
			gray.amount = 0;
			Engine.instance.PauseCamera.gameObject.SetActive(false);
			// Layer 9 returns team-0 crew to normal drawing after the pause highlight on layer 18.
			SetOurLayerTo(9);
			
			STATE.instance.CloseSeperators();
			
			STATE.instance.InGameAnchors[4].GetComponentInChildren<TweenPosition>().Play(false);
			PauseMenu.instance.hpinfi_position.Play(false);
			this.pause = false;
			PauseMenu.instance.ClearPoint();
			STATE.instance.MeleeEquip.Play(false);
			SFX.instance.FadeClipTo(SFX.instance.GetLoopSong(),PlayerPrefs.GetFloat("options_music"),false);
			Engine.instance.CharOverlay2.transform.position = new Vector3(1000,1000,1000);
			Engine.instance.CharOverlay2.DrawUpdate();
			// Many pause widgets are hidden by moving them to (1000, 1000, 1000) rather than
			// deactivating them.
			Engine.instance.MapOverlay.transform.position = new Vector3(1000,1000,1000);
			Engine.instance.ClearAllowedAreas();
			TweenPosition Ashowt = GameObject.Find("MAP.SAIL").GetComponent<TweenPosition>();
			Ashowt.Play(false);

			UICommands.instance.HideInfo(null);
			PauseMenu.instance.SHIPBUILD_INFOLABEL.transform.parent.transform.position = new Vector3(1000,1000,1000);
			// The hit zone's x and y are kept and its z is set to 29.
			Engine.instance.HITZONE.transform.position = new Vector3(Engine.instance.HITZONE.transform.position.x,Engine.instance.HITZONE.transform.position.y,29);
			PauseMenu.instance.PauseStats.GetComponent<TweenPosition>().Play(false);
			// The shop panel is shrunk to a tiny scale and its scroll contents destroyed, so
			// reopening starts empty.
			GameObject.Find("SHOP.POINT").transform.localScale = new Vector3(0.00001f,0.00001f,0.00001f);
			GameObject.Find("WORLDMAP_STATS").GetComponent<TweenPosition>().Play(false);
			GameObject point = GameObject.Find("TopLeftAnchorShop").transform.Find("POINT").gameObject;
			GameObject.Find("TopLeftAnchorShop").GetComponentInChildren<UIScrollBar>().alpha = 0f;
			if(point != null){
				Debug.Log ("Close pause menu - Destroying shop window contents");
				foreach (Transform c in point.transform)
				{
					GameObject.Destroy(c.gameObject);
				}
			}
			GameObject pointas1 = GameObject.Find("TopLeftAnchorShop").transform.Find("dragPanelContents").gameObject;
			if(pointas1 != null){
				pointas1.collider.enabled = false;
			}
			// Clearing merchant and shop means the next pause looks up the nearest merchant again.
			merchant_name = string.Empty;
			selected_shop = string.Empty;
			CloseTacticalHP();

			// Objects listed in STATE.ShipItemsList are destroyed and the list emptied, so nothing
			// carries over to the next pause.
			for(int i = 0; i < STATE.instance.ShipItemsList.Count; ++i)
			{
				Destroy(STATE.instance.ShipItemsList[i]);			
			}
			
			STATE.instance.ShipItemsList.Clear();

			Engine.instance.OnPauseMenuClosed();
			UICommands.instance.HideInfo(null);
		}
		else if(this.pause == false){
			// The character sheet tweens away and Engine.point is cleared.
			Engine.instance.CharSheet.GetComponent<TweenPosition>().Play(false);
			Engine.instance.point = Vector3.zero;
			
			STATE.instance.InGameAnchors[4].GetComponentInChildren<TweenPosition>().Play(true);
			PauseMenu.instance.hpinfi_position.Play(true);
			
			if(Screen.fullScreen){}
			gray.enabled = true;
			// Layer 18 and the 0.65 grayscale make team-0 crew stand out against the greyed scene.
			SetOurLayerTo(18);
			gray.amount = 0.65f;
			this.pause = true;

			SFX.instance.FadeClipTo(SFX.instance.GetLoopSong(),0.1f,false);
			// The camera holder position is saved for later restoring.
			Engine.instance.old_camera_holder_pos = Engine.instance.CAMERA_HOLDER.transform.localPosition;

			// Played time is stored seconds plus time since this session began. 3725 seconds
			// becomes "01:02:05"; TimeSpan.Hours leaves out whole days, so 90000 seconds shows
			// "01:00:00".
			int seconds = (int)(STATE.instance.played_time + (Time.time - STATE.instance.this_session_played_time));
			int value = seconds;
			System.TimeSpan t = new System.TimeSpan(0, 0, value);
			int h = t.Hours;
			int m = t.Minutes;
			int s = t.Seconds;
			string result = string.Format("{0:00}:{1:00}:{2:00}", h, m, s);
			
			PauseMenu.instance.PauseStats.transform.FindChild("TIME").GetComponent<UILabel>().text =result;
			PauseMenu.instance.PauseStats.transform.FindChild("DAY").GetComponent<UILabel>().text = instance.day.ToString();
			PauseMenu.instance.PauseStats.GetComponent<TweenPosition>().Play(true);

			// The closest merchant sets the shop to open; with none, shopBuilding is also cleared
			// so ShopBuy and ShopSell do nothing.
			Pirate pi = ShopNotification.instance.GetClosestMerchant(true);
			if(pi != null){
				this.merchant_name = pi.name;
				this.selected_shop = pi.STATS.ABILITY2;
			}
			else{
				this.merchant_name = string.Empty;
				selected_shop = string.Empty;
				shopBuilding = null;
			}
			
			// OpenShop fills shopBuilding and builds the buy grid when a matching building exists.
			this.OpenShop();

			// Tactical HP overlays appear only when no shop is open, so the two views never share
			// the pause screen.
			if(selected_shop == string.Empty){
				this.CreateTacticalHP();
			}
			
			ShopNotification.instance.Hide(true);
		}
	}

	/// <summary>
	/// Destroys every overlay made by CreateTacticalHP and empties the list.
	/// </summary>
	internal void CloseTacticalHP () {
		if(TacticalHps == null) return;
		for(int i = 0; i < TacticalHps.Count; ++i){
			Destroy(TacticalHps[i]);
		}
		TacticalHps.Clear();
	}

	/// <summary>
	/// Adds one icon per status effect of the given crew member under the icon root, each 0.7 units
	/// higher than the last.
	/// </summary>
	private void CreateStatusEffectIcons(int pirateIndex, Transform StatusEffectIconRoot)
	{
		var pirate = Engine.instance.OurShipDATA.Crew[pirateIndex];
		int current = 0;
		foreach(StatusEffect status in pirate.STATS.StatusEffects)
		{
			// Icons come from Engine.OtherEffects slot 68; their buttons message Engine with
			// "StatusEffectIcon_<name>_<crew index>".
			GameObject statusIcon = Instantiate(Engine.instance.OtherEffects[68].Effect) as GameObject;
			foreach(UIButtonMessage but in statusIcon.GetComponentsInChildren<UIButtonMessage>())
			{
				but.target = Engine.instance.gameObject;
				// Status names that contain '_' would add fields to this name for anything
				// splitting it on '_'.
				but.name = string.Format("StatusEffectIcon_{0}_{1}", status.Name, pirateIndex);
			}
			
			UILabel stackLabel = statusIcon.GetComponentInChildren<UILabel>();
			// The stack count shows only above 1; single stacks destroy the label.
			if(status.CurrentStacks > 1)
			{
				stackLabel.text = status.CurrentStacks.ToString();
			}
			else
			{
				GameObject.Destroy(stackLabel.gameObject);
			}

			// Timed effects fill the icon by elapsed share: 30% time remaining gives a fill of
			// 0.7.
			if(status is TickOverTimeStatusEffect)
			{
				TickOverTimeStatusEffect toms = (TickOverTimeStatusEffect)status;
				UIFilledSprite sprite = statusIcon.GetComponentInChildren<UIFilledSprite>();
				sprite.fillAmount = 1f - toms.RemainingTimePrc;
			}

			string iconPath = string.Format("StatusEffectIcons/{0}", status.Name);
			
			// The icon sprite loads from Resources/StatusEffectIcons/<name>; without that asset
			// the prefab's sprite stays.
			Sprite spriteObject= Resources.Load<Sprite>(iconPath);
			if(spriteObject != null)
			{
				statusIcon.GetComponent<SpriteRenderer>().sprite = spriteObject;
			}
			
			// Parenting keeps local placement, and the height offset is then added in world space.
			statusIcon.transform.SetParent(StatusEffectIconRoot, false);
			statusIcon.transform.position += new Vector3(0, current * 0.7f, 0);
			current++;
		}
	}

	/// <summary>
	/// Builds the tactical overlays shown on the pause screen: green bars with commands and status
	/// icons for our crew, and red bars without commands for non-breakable team-2 units.
	/// </summary>
	internal void CreateTacticalHP () {
		// A new list replaces the old one, so CloseTacticalHP must run first or the earlier
		// overlays stay in the scene untracked.
		TacticalHps = new List<GameObject>();
		for(int i = 0; i < Engine.instance.OurShipDATA.Crew.size; ++i){
			if(Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0)
			{
				GameObject HITZONE = (GameObject)Instantiate(Engine.instance.OtherEffects[41].Effect);
				// Overlays sit at (1, -1) from the pirate and 80 units nearer the camera on z.
				HITZONE.transform.position = Engine.instance.OurShipDATA.Crew[i].prefab.transform.position+new Vector3(1,-1,-80);

				Overlay ov = HITZONE.GetComponent<Overlay>();
				// Bar width is LIFE over LIFE_MAX times 2.5: 30 of 60 life gives 1.25.
				ov.Life.transform.localScale = new Vector3(Engine.instance.OurShipDATA.Crew[i].STATS.LIFE / Engine.instance.OurShipDATA.Crew[i].STATS.LIFE_MAX * 2.5f, ov.Life.transform.localScale.y, ov.Life.transform.localScale.z);
				ov.Life.GetComponent<UISprite>().color = Color.green;
				ov.Nimi.text = ((int)Engine.instance.OurShipDATA.Crew[i].STATS.LIFE).ToString();
				ov.Hunger.GetComponent<UILabel>().text = Engine.instance.OurShipDATA.Crew[i].name.Split(' ')[0].ToUpper();

				
				// Crew whose prefab is marked as an animal lose the attack command, and their
				// status icons are not created.
				if (Engine.instance.Pirates[Engine.instance.OurShipDATA.Crew[i].prefab_index].animal == true)
				{
					Destroy(HITZONE.transform.FindChild("command_attack").gameObject);
				}
				else
				{
					UIButtonMessage[] buttons = HITZONE.transform.FindChild("command_attack").GetComponentsInChildren<UIButtonMessage>();
					for (int ii = 0; ii < buttons.Length; ii++)
					{
						buttons[ii].target = ((Component)Engine.instance).gameObject;
						// The button name "<crew index>_attack_tactical" tells Engine which crew
						// member the command is for.
						buttons[ii].name = i + "_attack_tactical";
					}
				
				
					CreateStatusEffectIcons(i, HITZONE.transform.FindChild("StatusEffectIconRoot"));
				}
				TacticalHps.Add(HITZONE);
			}
			else if(Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 2 && Engine.instance.Pirates[Engine.instance.OurShipDATA.Crew[i].prefab_index].Breakable == false)
			{
				// Team-2 units that are not breakable get a red bar with no label, and both attack
				// and move commands are removed.
				GameObject HITZONE = (GameObject)Instantiate(Engine.instance.OtherEffects[41].Effect);
				HITZONE.transform.position = Engine.instance.OurShipDATA.Crew[i].prefab.transform.position+new Vector3(1,-1,-80);
				
				Overlay ov = HITZONE.GetComponent<Overlay>();
				ov.Life.transform.localScale = new Vector3(Engine.instance.OurShipDATA.Crew[i].STATS.LIFE / Engine.instance.OurShipDATA.Crew[i].STATS.LIFE_MAX * 2.5f, ov.Life.transform.localScale.y, ov.Life.transform.localScale.z);
				ov.Life.GetComponent<UISprite>().color = Color.red;
				ov.Nimi.text = ((int)Engine.instance.OurShipDATA.Crew[i].STATS.LIFE).ToString();
				ov.Hunger.GetComponent<UILabel>().text = string.Empty;
				
				// Only the HP bar remains clickable-free, since neither command object survives.
				Destroy(HITZONE.transform.FindChild("command_attack").gameObject);
				Destroy(HITZONE.transform.FindChild("command_move").gameObject);
				
				TacticalHps.Add(HITZONE);
			}
		}
	}
}
