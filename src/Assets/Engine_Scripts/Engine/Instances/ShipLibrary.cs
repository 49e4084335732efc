/*
 * Builds the hostile ship for the current encounter from a template texture. CreateShip clears the
 * previous ship and reads the encounter's difficulty and faction from
 * STATE.instance.SHIPS[SHIP_ENCOUNTER_ID]. It then makes two passes over a 64 by 32 pixel area:
 * PixelLogic turns colours into floors in the first pass and into walls, items, chests, neutrals
 * and bosses in the second. Each tile goes through PlaceTile and ProcessTile, which record its
 * position in Walls and add it to ITEMS. Enemy spawn pixels are gathered and crewed after both
 * passes. FixedUpdate sinks the ship while ship_sink is set, and EnemyShipPlunderedOrSunk reports
 * when the encounter is over.
 */
using UnityEngine;
using System.Collections.Generic;


public class ShipLibrary : MonoBehaviour {

	/// <summary>
	/// Array copy of ITEMS taken at the end of CreateShip; Empty destroys objects through this
	/// copy.
	/// </summary>
	public ShipItemData[] ITEMS_ARRAY;
	public List<ShipItemData> ITEMS = new List<ShipItemData>();
	public List<ShipLibraryItem> ShipPrefabs = new List<ShipLibraryItem>();
	
	public List<TierShipData> ShipTemplates = new List<TierShipData>();
	public List<TierShipData> BossShipTemplates = new List<TierShipData>();
	/// <summary>
	/// Index into STATE.instance.SHIPS for the current encounter; -1 means no encounter, and most
	/// members return early or do nothing then.
	/// </summary>
	internal int SHIP_ENCOUNTER_ID = -1;
	internal string last_ship_name = string.Empty;
	internal int temp_ship_encounter_id = -1;
	/// <summary>
	/// Overwritten in CreateShip from the encounter and clamped to ShipTemplates.Count, so it also
	/// selects the template tier.
	/// </summary>
	internal int dificulty = 1;
	
	public static ShipLibrary instance;
	
	internal bool ship_sink = false;
	
	public int Difficulty
	{
		get {
			return dificulty;
		}
	}
	
	/// <summary>
	/// Reads the stored ship's own difficulty, not the clamped field; 1000 and above marks a boss
	/// template encounter.
	/// </summary>
	public bool HasLegendaryEncounter
	{
		get {
			if (SHIP_ENCOUNTER_ID == -1)
			{
				return false;
			}
			int a = STATE.instance.SHIPS[ShipLibrary.instance.SHIP_ENCOUNTER_ID].dificulty;
			if (a >= 1000)
			{
				return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// Any non-negative stored difficulty counts as an encounter.
	/// </summary>
	public bool HasEncounter
	{
		get {
			if (SHIP_ENCOUNTER_ID == -1)
			{
				return false;
			}
			int a = STATE.instance.SHIPS[ShipLibrary.instance.SHIP_ENCOUNTER_ID].dificulty;
			if (a >= 0)
			{
				return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// decks and walls are parallel lists: one random index (raa) picks from both, so each deck
	/// entry is used with the wall entry at the same position.
	/// </summary>
	List<int> decks = new List<int>();
	List<int> walls = new List<int>();
	void Start()
	{
		// The static instance is only set here, so other code reaching ShipLibrary.instance before
		// Start runs finds it null.
		instance = this;
		
		//Replace 2s & 3s
		decks.Add( 2);
		decks.Add( 118);
		decks.Add( 120);
		decks.Add( 122);
		decks.Add( 124);
		walls.Add( 3);
		walls.Add( 117);
		walls.Add( 119);
		walls.Add( 121);
		walls.Add( 123);
	}
	
	/// <summary>
	/// Clears ITEMS and the encounter, then destroys the objects held in the array copy from the
	/// last CreateShip, and leaves an empty array in its place.
	/// </summary>
	internal void Empty()
	{
		ShipLibrary.instance.ITEMS.Clear();
		SHIP_ENCOUNTER_ID = -1;
		for (int i = 0; i < ShipLibrary.instance.ITEMS_ARRAY.Length; i++)
		{
			if (ShipLibrary.instance.ITEMS_ARRAY[i] != null)
			{
				Destroy(ShipLibrary.instance.ITEMS_ARRAY[i].gameObject);
			}
		}
		ShipLibrary.instance.ITEMS_ARRAY = new ShipItemData[0];
	}
	void FixedUpdate()
	{
		// While sinking, the island object moves 0.05% of the remaining distance toward y = -24 on
		// each physics step, so it sinks slowly and ever slower. Otherwise y is pinned every step.
		if (ship_sink)
		{
			IslandGenerator.instance.gameObject.transform.localPosition = new Vector3(IslandGenerator.instance.gameObject.transform.localPosition.x,
			                                                                         Mathf.Lerp(IslandGenerator.instance.gameObject.transform.localPosition.y, -24f, 0.0005f),
			                                                                         IslandGenerator.instance.gameObject.transform.localPosition.z);
		}
		else
		{
			IslandGenerator.instance.gameObject.transform.localPosition = new Vector3(IslandGenerator.instance.gameObject.transform.localPosition.x,
			                                                                         -4.0007f,
			                                                                         IslandGenerator.instance.gameObject.transform.localPosition.z);
		}
	}
	
	 /// <summary>
	 /// Every position passed to PlaceTile. PixelLogic's first pass checks this list before placing
	 /// deck edge tiles, and CreateShip clears it for each ship.
	 /// </summary>
	 public List<Vector3> Walls = new List<Vector3>();
	/// <summary>
	/// Maps pixel (x, y) to world (x, y - 7, tile layer). Example: tile t at pixel (10, 20) goes to
	/// (10, 13, Tiles[t].LAYER).
	/// </summary>
	void PlaceTile(int tile, GameObject ob, int x, int y)
	{
		Vector3 newPosition = new Vector3((float)x, (float)(y - 7), (float)Engine.instance.Tiles[tile].LAYER);
		Walls.Add (newPosition);
		GameObject TILE = Engine.instance.ConstructTile(newPosition, tile, false, true);
		ProcessTile(TILE, ob, tile, newPosition);
	}
	
	/// <summary>
	/// Red spawn pixels from the second pass; CreateShip crews them only after the full scan, so
	/// the captain can be drawn from all of them.
	/// </summary>
	private List<Vector2> enemySpawnPositions = new List<Vector2>();
	
	/// <summary>
	/// The pirate is added to OurShipDATA's crew list, but it is parented to the enemy ship and put
	/// in AI group 1. Its z is -2 plus crew size over 1000; with 5 crew that is -1.995. It stands
	/// at y - 6, one unit above the tile row at y - 7. Each skill gets a random level from 1 to 9,
	/// because the integer Range excludes 10.
	/// </summary>
	public Pirate SpawnPirate(int index, int team, GameObject ob, int x, int y, int level, List<string> skills, bool captain = false)
	{
		Debug.Log("Spawning Pirate with Level (" + level + ")");
		float z = -2f + (((float)Engine.instance.OurShipDATA.Crew.size / 1000f));
		string name = string.Format("{0} {1}",
		                                     captain ? "Captain" : "Sailor",
		                                     captain ? Engine.instance.LIBRARY.GetRandomSurname() : Engine.instance.LIBRARY.GenerateRandomSingleName());

		Pirate captainOfEnemyShip = Engine.instance.OurShipDATA.AddCrew(name, index, team, new Vector3(x, y - 6, z), true, level);
		captainOfEnemyShip.prefab.transform.parent = ob.transform;
		captainOfEnemyShip.STATS.AI_GROUP = 1;
		for (int i = 0; i < skills.Count; i++)
		{
			captainOfEnemyShip.STATS.AddSkill(skills[i], UnityEngine.Random.Range(1, 10));
		}
		
		// Only captains can be flagged to drop a treasure map, and only when CoinFlip(0.15f)
		// succeeds.
		if (captain && Engine.instance.CoinFlip(0.15f))
		{
			captainOfEnemyShip.DropsTreasureMap = true;
		}
		
		return captainOfEnemyShip;
	}
	
	/// <summary>
	/// The index only chooses the display name; AddCrew is always called with prefab index 5. It
	/// uses the same z and y offsets as SpawnPirate and gives three fixed skills, each at level 1
	/// to 9. Unlike SpawnPirate, it does not change AI_GROUP.
	/// </summary>
	Pirate SpawnBoss(int index, int team, GameObject ob, int x, int y, int level)
	{
		List<string> skills = new List<string>();
		skills.Add("PARRY BASICS");
		skills.Add("COMBAT FOCUS");
		skills.Add("CANNON MASTERY");
		string name = "Boss Man";
		if (index == 0)
		{
			name = "Peter Sunde";
		}
		if (index == 1)
		{
			name = "Gottfrid Svartholm";
		}
		if (index == 2)
		{
			name = "Aaron Swartz";
		}
		if (index == 3)
		{
			name = "Tim Berners-Lee";
		}
		Debug.Log("Spawning Pirate with Level (" + level + ")");
		float z = -2f + (((float)Engine.instance.OurShipDATA.Crew.size / 1000f));
		Pirate captainOfEnemyShip = Engine.instance.OurShipDATA.AddCrew(name, 5, team, new Vector3(x, y - 6, z), true, level);
		captainOfEnemyShip.prefab.transform.parent = ob.transform;
		for (int i = 0; i < skills.Count; i++)
		{
			captainOfEnemyShip.STATS.AddSkill(skills[i], UnityEngine.Random.Range(1, 10));
		}
		captainOfEnemyShip.name = name;
		return captainOfEnemyShip;
	}

	/// <summary>
	/// Pass i = 0 lays floors and deck edges, and pass i = 1 places everything else. The four named
	/// factions each use their own tile set. Any other crew name keeps the default floor and border
	/// tiles but takes the deck edge tiles from decks[raa] and walls[raa].
	/// </summary>
	internal void PixelLogic(Texture2D _base, int i, Color pixel, GameObject ob, int x, int y)
	{
		// Needs a valid SHIP_ENCOUNTER_ID, because it indexes STATE.instance.SHIPS directly.
		string enm = STATE.instance.SHIPS[ShipLibrary.instance.SHIP_ENCOUNTER_ID].crew_name;
		//black - floor
		int floor_b = 1;
		//purple - floor overhang
		int floor_up = 2;
		//red - floor bottom-p
		int floor_down = 3;
		//cyan - wall border
		int wall_border = 5;
		//Sunland Fleet
		if (enm == "Sunland")
		{
			floor_b = 68;
			floor_up = 70;
			floor_down = 69;
			wall_border = 71;
		}
		else if (enm == "Viking")
		{
			floor_b = 72;
			floor_up = 79;
			floor_down = 78;
			wall_border = 73;
		}
		else if (enm == "Imperial")
		{
			floor_b = 74;
			floor_up = 81;
			floor_down = 80;
			wall_border = 75;
		}
		else if (enm == "Colonial")
		{
			floor_b = 76;
			floor_up = 83;
			floor_down = 82;
			wall_border = 77;
		}
		else
		{
			floor_up = decks[raa];
			floor_down = walls[raa];
		}
		
		// The byte values come from truncating channel times 255 (0.5 becomes 127). Later branches
		// match these bytes exactly, while earlier branches compare the float channels within
		// 0.01.
		int r = (int)(pixel.r * 255);
		int g = (int)(pixel.g * 255);
		int b = (int)(pixel.b * 255);
		int a = (int)(pixel.a * 255);
		if (i == 0)
		{
			if (pixel == Color.black)
			{
				PlaceTile(floor_b, ob, x, y);
			}
			else if (Mathf.Abs(pixel.r - 0.66f) <= 0.01f &&
					 Mathf.Abs(pixel.g - 0.33f) <= 0.01f &&
			         Mathf.Abs(pixel.b - 0f) <= 0.01f &&
			         pixel.a == 1f)
			{
				// The test position uses tile 3's layer, so a spot is skipped when Walls already
				// holds that exact position.
				Vector3 testPos = new Vector3((float)x, (float)(y - 7), (float)Engine.instance.Tiles[3].LAYER);
				if (!Walls.Contains(testPos))
				{
					// A transparent pixel above means a top edge: Random.Range(1, 7) yields 1 to
					// 6, so tile 49 replaces the top tile one time in six. The lower branch uses 1
					// to 9, so tile 47 appears one time in nine.
					if (_base.GetPixel(x, y + 1).a == 0f)
					{
						if (Random.Range(1, 7) == 5)
						{
							PlaceTile(49, ob, x, y);
						}
						else
						{
							PlaceTile(floor_up, ob, x, y);
						}
					}
					else
					{
						if (Random.Range(1, 10) == 5)
						{
							PlaceTile(47, ob, x, y);
						}
						else
						{
							PlaceTile(floor_down, ob, x, y);
						}
					}
				}
			}
			else if (Mathf.Abs(pixel.r - 0.38f) <= 0.01f &&
			         Mathf.Abs(pixel.g - 0.38f) <= 0.01f &&
			         Mathf.Abs(pixel.b - 0.38f) <= 0.01f &&
			         pixel.a == 1f)
			{
				// Places three tiles leftward from x; ProcessTile always flips these three
				// sprites.
				PlaceTile(17, ob, x, y);
				PlaceTile(18, ob, x - 1, y);
				PlaceTile(33, ob, x - 2, y);
			}
		}
		else if (i == 1)
		{
			// Second pass: objects and spawns. Most branches end with FillSpot, so a deck edge can
			// still be laid at the object's spot.
			if (Mathf.Abs(pixel.r - 0.129f) <= 0.01f && 
			    Mathf.Abs(pixel.g - 0.129f) <= 0.01f && 
			    Mathf.Abs(pixel.b - 0.129f) <= 0.01f && 
			    pixel.a == 1f)
			{
				PlaceTile(wall_border, ob, x, y);
			}
			else if (Mathf.Abs(pixel.r - 0.33f) <= 0.01f && 
			         Mathf.Abs(pixel.g - 0.33f) <= 0.01f && 
			         Mathf.Abs(pixel.b - 1) <= 0.01f && 
			         pixel.a == 1f)
			{
				// The same transparent-above test: a top spot gets two stacked tiles, and any
				// other spot gets one.
				if (_base.GetPixel(x, y + 1).a == 0f)
				{
					PlaceTile(10, ob, x, y);
					PlaceTile(16, ob, x, y);
				}
				else
				{
					PlaceTile(7, ob, x, y);
				}
				FillSpot(_base, i, pixel, ob, x, y);
			}
			else
			if (Mathf.Abs(pixel.r - 1f) <= 0.01f && 
			         Mathf.Abs(pixel.g - 1f) <= 0.01f && 
			         Mathf.Abs(pixel.b - 1f) <= 0.01f && 
			         pixel.a == 1f)
			{
				PlaceTile(4, ob, x, y);
				FillSpot(_base, i, pixel, ob, x, y);
			}
			else
			if (Mathf.Abs(pixel.r - 1f) <= 0.01f && 
			         Mathf.Abs(pixel.g - 0.49f) <= 0.01f && 
			         Mathf.Abs(pixel.b - 0f) <= 0.01f && 
			         pixel.a == 1f)
			{
				PlaceTile(6, ob, x, y);
				FillSpot(_base, i, pixel, ob, x, y);
			}
			else
			if (Mathf.Abs(pixel.r - 0.33f) <= 0.01f && 
			         Mathf.Abs(pixel.g - 1f) <= 0.01f && 
			         Mathf.Abs(pixel.b - 0.33f) <= 0.01f && 
			         pixel.a == 1f)
			{
				// The integer Range returns 26, 27 or 28.
				PlaceTile(Random.Range(26, 29), ob, x, y);
				FillSpot(_base, i, pixel, ob, x, y);
			}
			else
			if (Mathf.Abs(pixel.r - 1f) <= 0.01f && 
			         Mathf.Abs(pixel.g - 1f) <= 0.01f && 
			         Mathf.Abs(pixel.b - 0f) <= 0.01f && 
			         pixel.a == 1f)
			{
				// Picks a random chest prefab from island tile set 9. It clears the prefab's
				// rotation, parents it to the ship, and places it half a unit below the row at z
				// -4. It also gets layer 12 and the tag "chest".
				int r2 = Random.Range(0, IslandGenerator.instance.IslandTile[9].Prefab.Count);
				GameObject jsk = Instantiate(IslandGenerator.instance.IslandTile[9].Prefab[r2]) as GameObject;
				jsk.transform.parent = this.transform;
				jsk.transform.rotation = Quaternion.identity;
				jsk.transform.localRotation = Quaternion.identity;
				jsk.transform.eulerAngles = new Vector3(0f, 0f, 0f);
				jsk.transform.parent = ob.transform;
				jsk.transform.position = new Vector3((float)x, (float)(y - 7), -4f) + new Vector3(0f, -0.5f, 0f);
				jsk.layer = 12;
				jsk.tag = "chest";
				FillSpot(_base, i, pixel, ob, x, y);
				
				//put an arrow on it
				GameObject MARKER = Engine.instance.OtherEffect(jsk.transform.position, 74);
				MARKER.transform.parent = jsk.transform;
			}
			else
			if (Mathf.Abs(pixel.r - 1f) <= 0.01f && 
			         Mathf.Abs(pixel.g - 0f) <= 0.01f && 
			         Mathf.Abs(pixel.b - 0f) <= 0.01f && 
			         pixel.a == 1f)
			{
				enemySpawnPositions.Add(new Vector2(x, y));
				FillSpot(_base, i, pixel, ob, x, y);
			}
			else
			if (Mathf.Abs(pixel.r - 1f) <= 0.01f && 
			         Mathf.Abs(pixel.g - 0.49f) <= 0.01f && 
			         Mathf.Abs(pixel.b - 0.49f) <= 0.01f && 
			         pixel.a == 1f)
			{
				List<string> skills3 = new List<string>();
				// A neutral on team 2 with prefab index 30, level 1, no skills and its own group
				// 26.
				Pirate neutral = SpawnPirate(30, 2, ob, x, y, 1, skills3, false);
				neutral.name = "Urn";
				neutral.prefab.name = "Urn";
				neutral.SetGroup(26);
				FillSpot(_base, i, pixel, ob, x, y);
			}
			
			//Monkey transformer
			else
			if (r == 113 && g == 56 && b == 0 && a == 255)
			{
				PlaceTile(54, ob, x, y);
				FillSpot(_base, i, pixel, ob, x, y);
			}
			//FINALLY spawn some random animals
			else
			if (r == 0 && g == 255 && b == 0 && a == 255)
			{
				float z2 = -2f + (((float)Engine.instance.OurShipDATA.Crew.size / 1000f));
				Pirate neutral2 = CheatsHandler.instance.SpawnRandomPassiveAnimal(new Vector3(x, y - 6, z2));
				neutral2.prefab.transform.parent = ob.transform;
				FillSpot(_base, i, pixel, ob, x, y);
			}
			
			//GRAPPLE HOOK BLOCK
			else
			if (r == 125 && g == 0 && b == 255 && a == 255)
			{
				// Blocks grappling from now for difficulty times 5 seconds, capped at 90:
				// difficulty 4 gives 20 s, and 20 or more gives 90. CreateShip can later overwrite
				// both times.
				GrappleHookBlockTimeStart = Time.time;
				GrappleHookBlockTimeEnd = Time.time + Mathf.Clamp(dificulty * 5, 0, 90);
				PlaceTile(46, ob, x, y);
				FillSpot(_base, i, pixel, ob, x, y);
			}
			
			//Bomb chest
			else
			if (r == 190 && g == 0 && b == 255 && a == 255)
			{
				PlaceTile(15, ob, x, y);
				FillSpot(_base, i, pixel, ob, x, y);
			}

			//enemy boss
			else
                if (r == 235 && g == 182 && b == 255 && a == 255)
			{
				// The integer Range gives dificulty - 1 to 2 * dificulty - 1; at difficulty 3 that
				// is 2 to 5. At difficulty 1 it yields 0 or 1, which the clamp raises to 1.
				int level = UnityEngine.Random.Range(dificulty - 1, dificulty * 2);
				if (level < 1)
				{
					level = 1;
				}
				SpawnBoss(0, 2, ob, x, y, level);
				FillSpot(_base, i, pixel, ob, x, y);
			}

			//enemy boss
			else
                if (r == 255 && g == 199 && b == 182 && a == 255)
			{
				int level = UnityEngine.Random.Range(dificulty - 1, dificulty * 2);
				if (level < 1)
				{
					level = 1;
				}
				SpawnBoss(1, 2, ob, x, y, level);
				FillSpot(_base, i, pixel, ob, x, y);
			}

			//enemy boss
			else
                if (r == 199 && g == 255 && b == 182 && a == 255)
			{
				int level = UnityEngine.Random.Range(dificulty - 1, dificulty * 2);
				if (level < 1)
				{
					level = 1;
				}
				SpawnBoss(2, 2, ob, x, y, level);
				FillSpot(_base, i, pixel, ob, x, y);
			}

			//enemy boss
			else
                if (r == 182 && g == 235 && b == 255 && a == 255)
			{
				int level = UnityEngine.Random.Range(dificulty - 1, dificulty * 2);
				if (level < 1)
				{
					level = 1;
				}
				SpawnBoss(3, 2, ob, x, y, level);
				FillSpot(_base, i, pixel, ob, x, y);
			}
		}
	}

	/// <summary>
	/// Scans an 8 by 4 window (x - 4 to x + 3, y to y + 3) for the deck edge colour. Each match
	/// runs the first pass at the original x and y, not at the matched pixel, so the tile lands on
	/// the object's own spot. The Walls check there decides whether later matches add another tile.
	/// </summary>
	void FillSpot(Texture2D _base, int i, Color pixel, GameObject ob, int x, int y)
	{
		for (int mm = -4; mm < 4; mm++)
		{
			for (int kk = 0; kk < 4; kk++)
			{
				Color pixel2 = _base.GetPixel(x + mm, y + kk);
				if (Mathf.Abs(pixel2.r - 0.66f) <= 0.01f &&
				    Mathf.Abs(pixel2.g - 0.33f) <= 0.01f &&
				    Mathf.Abs(pixel2.b - 0f) <= 0.01f &&
				    pixel2.a == 1f)
				{
					PixelLogic(_base, 0, pixel2, ob, x, y);
				}
			}
		}
	}
	
	/// <summary>
	/// Drawn once per ship in CreateShip before any PixelLogic call, so every default deck and wall
	/// tile on one ship comes from the same pair.
	/// </summary>
	int raa;
	internal void CreateShip(int special_index)
	{
		enemySpawnPositions.Clear();
		bool is_boss = false;
		Walls.Clear();
		ship_sink = false;
		raa = UnityEngine.Random.Range(0, decks.Count);
		// Old items are destroyed before the encounter check, so calling this with no encounter
		// still clears the previous ship.
		for (int i = 0; i < ITEMS.Count; i++)
		{
			if (ITEMS[i] != null && ITEMS[i].gameObject != null)
			{
				Destroy(ITEMS[i].gameObject);
			}
		}
		ITEMS.Clear();
		if (ShipLibrary.instance.SHIP_ENCOUNTER_ID == -1)
		{
			return;
		}
		int boss_index = -1;
		dificulty = STATE.instance.SHIPS[ShipLibrary.instance.SHIP_ENCOUNTER_ID].dificulty;
		// A stored difficulty of 1000 or more selects boss template boss_index = difficulty -
		// 1000; the value is then clamped for the tier lookup.
		if (dificulty >= 1000)
		{
			is_boss = true;
			Debug.Log("Legendary boss ship!");
			boss_index = dificulty - 1000;
			AchievementTracker.instance.OnLegendaryEncounterBegun();
		}
		// Keeps ShipTemplates[dificulty - 1] in range from above: a boss value such as 1003 drops
		// to the last tier.
		if ((dificulty - 1) >= ShipTemplates.Count)
		{
			dificulty = ShipTemplates.Count;
		}
		int nop = dificulty * UnityEngine.Random.Range(2, 3);
		if (dificulty == 1 && Simulation.instance.day <= 2)
		{
			nop = 1;
		}
		List<Vector3> foundpositions = new List<Vector3>();
		List<Vector3> linkspots = new List<Vector3>();
		List<int> deckTiles = new List<int>();
		deckTiles.Add(19);
		deckTiles.Add(20);
		deckTiles.Add(21);
		
		Vector3 deckpos = Vector3.zero;
		
		GameObject g = null;
		// The ship starts at x = 5 for camera centring and is moved 10 units right after spawning,
		// so its tiles and crew end up shifted with it.
		GameObject ob = Instantiate(ShipPrefabs[0].Prefab) as GameObject;
		ob.transform.parent = IslandGenerator.instance.transform;
		ob.transform.position = new Vector3(5f, 0f, 0f);
		Engine.instance.CenterCameraOnMiddleOfShips(ob.transform.position);
		Debug.Log("Generating Custom Hostile Ship (dificulty:" + this.dificulty + ")");
		Texture2D _base = null;
		// Picks a random texture from the tier's list; a boss encounter replaces it with the fixed
		// boss texture.
		_base = ShipTemplates[dificulty - 1].Tex[UnityEngine.Random.Range(0, ShipTemplates[dificulty - 1].Tex.Count)];
		if (is_boss)
		{
			_base = BossShipTemplates[0].Tex[boss_index];
		}
		// Both passes cover only pixels 0 to 63 by 0 to 31. The whole first pass finishes before
		// the second starts, so floors already exist when later border tiles check for a
		// neighbouring block and when FillSpot checks Walls.
		for (int k = 0; k < 2; k++)
		{
			for (int m = 0; m < 64; m++)
			{
				for (int n = 0; n < 32; n++)
				{
					Color pixel = _base.GetPixel(m, n); 
					PixelLogic(_base, k, pixel, ob, m, n);
				}
			}
		}
		string enm = STATE.instance.SHIPS[ShipLibrary.instance.SHIP_ENCOUNTER_ID].crew_name;
		// Crew prefab index per faction; any other name uses 0.
		int baseIndex = 0;
		if (enm == "Sunland")
		{
			baseIndex = 22;
		}
		if (enm == "Viking")
		{
			baseIndex = 23;
		}
		if (enm == "Imperial")
		{
			baseIndex = 16;
		}
		if (enm == "Colonial")
		{
			baseIndex = 24;
		}
		
		if (enemySpawnPositions.Count > 0)
		{
			// One random spawn point gets the captain, who gains one extra level when there is
			// more than one spawn. Example: difficulty 2 gives levels 1 to 3, so with three spawns
			// the captain gets 2 to 4.
			int random = UnityEngine.Random.Range(0, enemySpawnPositions.Count);
			
			for (int i = 0; i < enemySpawnPositions.Count; i++)
			{
				if (i == random)
				{
					List<string> skills2 = new List<string>();
					skills2.Add("PARRY BASICS");
					skills2.Add("COMBAT FOCUS");
					skills2.Add("CANNON MASTERY");
					int levelSpawn = UnityEngine.Random.Range(dificulty - 1, dificulty * 2);
					
					if (levelSpawn < 1)
					{
						levelSpawn = 1;
					}
					if (enemySpawnPositions.Count > 1)
					{
						levelSpawn++;
					}
					int newx = (int)enemySpawnPositions[i].x;
					int newy = (int)enemySpawnPositions[i].y;
					
					SpawnPirate(baseIndex, 2, ob, newx, newy, levelSpawn, skills2, true);
				}
				else
				{
					List<string> skills = new List<string>();
					skills.Add("PARRY BASICS");
					skills.Add("COMBAT FOCUS");
					skills.Add("CANNON MASTERY");
					int levelSpawn = UnityEngine.Random.Range(dificulty - 1, dificulty * 2);
					
					if (levelSpawn < 1)
					{
						levelSpawn = 1;
					}
					int newx = (int)enemySpawnPositions[i].x;
					int newy = (int)enemySpawnPositions[i].y;
					
					SpawnPirate(baseIndex, 2, ob, newx, newy, levelSpawn, skills);
				}
			}
		}

		ob.transform.position += new Vector3(10f, 0f, 0f);
		// Snapshot used by Empty to destroy this ship's tiles later.
		ITEMS_ARRAY = ITEMS.ToArray();
		// If our ship has any cannon item, the grapple block is reset to 30 s from now, replacing
		// any window set by a grapple pixel.
		for (int b = 0; b < Engine.instance.OurShipDATA.ShipItems.Length; b++)
		{
			if (Engine.instance.Tiles[Engine.instance.OurShipDATA.ShipItems[b].TILE_INDEX].TYPE == Tile.TileTypes.Cannon)
			{
				this.GrappleHookBlockTimeStart = Time.time;
				this.GrappleHookBlockTimeEnd = Time.time + 30f;
			}
		}
		
	}

	internal float GrappleHookBlockTimeEnd = 0f;
	internal float GrappleHookBlockTimeStart = 0f;
    /// <summary>
    /// Parents the tile to the ship and moves it to layer 15 unless it is already on 10. Ladders go
    /// to 12, and the three named weapons go to the "interactable" layer. It then marks the item as
    /// team 2. The constructed tile must carry a ShipItemData, because the component is used
    /// without a null check.
    /// </summary>
    void ProcessTile(GameObject TILE, GameObject ob, int sprite, Vector3 pos)
	{
		TILE.transform.parent = ob.transform;
        if (TILE.layer != 10)
        {
            TILE.layer = 15;
        }
		if (Engine.instance.Tiles[sprite].LADDER)
		{
			TILE.layer = 12;
		}
		if (Engine.instance.Tiles[sprite].NAME == "BASIC CANNON" || 
		    Engine.instance.Tiles[sprite].NAME == "SWIVEL GUN" || 
		    Engine.instance.Tiles[sprite].NAME == "BOMBS")
		{
			TILE.layer = LayerMask.NameToLayer("interactable");
		}
		ShipItemData newshipItem = TILE.GetComponent<ShipItemData>();
		newshipItem.team = 2;
		//Turn cannons and wall borders around when a block sits to their right.
		if (sprite == 5 
		    || sprite == 71 
		    || sprite == 73
		    || sprite == 75
		    || sprite == 17
		    || sprite == 18
		    || sprite == 33
		    || sprite == 77)
		{
			// Mirrors border sprites around y when a solid block sits one unit to the right;
			// sprites 17, 18 and 33 are always mirrored.
			if (this.HasBlockTileOnSpot(ob, pos + new Vector3(1f, 0f, 0f)) || sprite == 17 || sprite == 18 || sprite == 33)
			{
				TILE.transform.Rotate(new Vector3(0f, 1f, 0f), 180f, Space.Self);
			}
		}
		ITEMS.Add(newshipItem);
	}
	
	/// <summary>
	/// Looks up children named "x_y_z" for z from -5 to 4, using float ToString for x and y, so
	/// tile names must follow that pattern. A hit counts only if it has an AnimateTiledTexture and
	/// a non-trigger collider.
	/// </summary>
	internal bool HasBlockTileOnSpot(GameObject ob2, Vector3 newPosition)
	{
		for (int i = -5; i < 5; i++)
		{
			Transform transform = ob2.transform.Find(newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + i.ToString());
			if (transform != null)
			{
				if (transform.GetComponent<AnimateTiledTexture>() != null)
				{
					if (transform.collider != null && transform.collider.isTrigger == false)
					{
						return true;
					}
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// True while sinking, or when the found ship object has no children left. Otherwise it counts
	/// children that have a Rigidbody, sit on the VillageBlock layer and have a ShipItemData TYPE
	/// equal to the enum default. From the third such child on, it returns true as soon as the
	/// captain has no enemy left. If the object is missing or fewer than three such children match,
	/// it is false.
	/// </summary>
	public bool EnemyShipPlunderedOrSunk
	{
		get {
			if (ship_sink)
			{
				return true;
			}
			Transform ob = IslandGenerator.instance.transform.Find("ShipCore(Clone)");
			if (ob != null)
			{
				if (ob.childCount > 0)
				{
					int blockamount = 0;
					foreach (Transform children in ob)
					{
						if (children.GetComponent<Rigidbody>() != null && 
						    children.gameObject.layer == LayerMask.NameToLayer("VillageBlock") && 
						    children.GetComponent<ShipItemData>().TYPE == default(Tile.TileTypes))
						{
							blockamount = blockamount + 1;
						}
						if (blockamount >= 3)
						{
							if (!Engine.instance.OurShipDATA.SIM_LOGIC.AnyEnemy(Engine.instance.OurShipDATA.Captain))
							{
								Debug.Log("Pludered!");
								return true;
							}
						}
					}
				}
				else
				{
					return true;
				}
			}
			return false;
		}
	}
}
