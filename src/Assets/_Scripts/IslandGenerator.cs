/*
 * Builds, stores, reloads and tears down island scenes for the ship's current map cell, and spawns
 * chest loot. Two storage paths coexist: RawIslandData, a string table where GenerateIslandTrunk
 * writes an eight-field header per island, AddToRawData appends one comma-separated line per
 * placed tile and GenerateIslandMemory parses those lines back into objects; and IslandData
 * records, which GenerateIsland fills with tiles when FullGenerate is set. SailToArea picks
 * between them by Engine.instance.UseXmlSaves, and it first clears the previous scene through
 * ClearSceneFromEnemies. The shared field index selects the RawIslandData row that AddToRawData
 * and LoadMostWanted write to, so it must point at the current island before they run. ChestReward
 * routes each loot type to its reward method, which spawns gold, items and weapons at the chest
 * position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System.Linq;

public partial class IslandGenerator : MonoBehaviour
{
	/// <summary>
	/// Rolls gold, a possible weapon and several passive items at conv, scaled by island difficulty
	/// and the captain's TREASURE HUNT level. The 50 XP is granted only after every roll, so it
	/// cannot affect this chest's own loot.
	/// </summary>
	private void ChestRewardTreasureMap(Vector3 conv) 
	{
		Pirate pirate = Engine.instance.OurShipDATA.Captain;

		Engine.instance.OtherEffect(conv + new Vector3 (0, 0, -1), 13); //Coin
		Engine.instance.OtherEffect(conv + new Vector3 (0, 0, -1), 13); //Coin

		SFX.instance.PlaySound2("chest", false, Vector3.zero, UnityEngine.Random.Range(1.7f, 2f));
		SFX.instance.PlaySound2("chest", false, Vector3.zero, UnityEngine.Random.Range(1.2f, 1.4f));

		SFX.instance.PlaySound2("levelup", false, Vector3.zero, UnityEngine.Random.Range(3.8f, 4f));

		int thlevel = pirate.STATS.GetSkillLV ("TREASURE HUNT");
		int diff = instance.CurrentIsland.Difficulty;
		// Integer Random.Range excludes the upper bound, so the stash is 5 to 15 times the
		// difficulty; at difficulty 3 it falls between 15 and 45.
		int currentGoldStash = UnityEngine.Random.Range(5, 16) * diff;
		// Base of 5 to 8 plus the skill level, so a level-4 captain gets 9 to 12.
		int chestGold = UnityEngine.Random.Range(5, 9) + thlevel;

		SpawnGold(conv, chestGold, currentGoldStash, currentGoldStash);

		// Only islands above difficulty 5 can drop a weapon here, and then with a 5% chance.
		if(diff > 5 && Engine.instance.CoinFlip(0.05f))
		{
			int[] anywhere = {53, 54, 55, 56, 57, 58, 59};
			SpawnWeapons(anywhere[UnityEngine.Random.Range(0, anywhere.Length)], 1, false, conv);
		}

		// Every entry has weight 1, so each listed id is equally likely on each draw.
		WeightedList<int> my_items = new WeightedList<int> ();
		//[1] - 4 BASIC /7
		my_items.Add(23, 1f); //BARN PANTS
		my_items.Add(24, 1f); //LONG DRESS

		my_items.Add(27, 1f); //DON
		my_items.Add(28, 1f); //VAN RISEN H
		 
		my_items.Add(31, 1f); //FRKGRL
		my_items.Add(38, 1f); //MNBRD
		my_items.Add(41, 1f); //BOOT POW

		//[2] - 8 NORMAL /24
		my_items.Add(53, 1f); //FALCON
		my_items.Add(61, 1f); //FIRE JOE
		my_items.Add(66, 1f); //DRUM

		my_items.Add(74, 1f); //BILLNIYE
		my_items.Add(78, 1f); //NINJA CRYSTAL
		my_items.Add(79, 1f); //NINJA M		
		my_items.Add(80, 1f); //UNI POW	

		//[3] - 6 RARE /45	
		my_items.Add(96, 1f); //4
		my_items.Add(111, 1f); //3
		
		my_items.Add(118, 1f); //2
		my_items.Add(120, 1f); //12

		my_items.Add(122, 1f); //Q
		my_items.Add(125, 1f); //K
		
		// One to three items as a base; level 5 adds one and level 10 adds two more, so a level-10
		// captain gets four to six.
		int itemcount = UnityEngine.Random.Range(1, 4);
		if(thlevel >= 5) itemcount++;
		if(thlevel >= 10) itemcount+=2;

		for(int I = 0; I < itemcount; I++)
		{
			int index = my_items.GetRandomWeighted();
			SpawnItem((int)index, conv, true, "[88FF88]");
		}

		pirate.STATS.AddSkillXP("TREASURE HUNT", 50);
	}
	
	/// <summary>
	/// Uses the same gold roll as the treasure map chest, but with a smaller stash multiplier, and
	/// then gives exactly one reward from three equally weighted categories.
	/// </summary>
	private void ChestRewardChristmasGift(Vector3 conv)
	{
		Pirate pirate = Engine.instance.OurShipDATA.Captain;
		
		Engine.instance.OtherEffect(conv + new Vector3 (0, 0, -1), 13); //Coin
		Engine.instance.OtherEffect(conv + new Vector3 (0, 0, -1), 13); //Coin
	
		SFX.instance.PlaySound2("chest", false, Vector3.zero, UnityEngine.Random.Range(1.7f, 2f));
		SFX.instance.PlaySound2("chest", false, Vector3.zero, UnityEngine.Random.Range(1.2f, 1.4f));
	
		SFX.instance.PlaySound2("levelup", false, Vector3.zero, UnityEngine.Random.Range(3.8f, 4f));
	
		int thlevel = pirate.STATS.GetSkillLV ("TREASURE HUNT");
		int diff = instance.CurrentIsland.Difficulty;
		// 3 to 8 times the difficulty, so difficulty 2 gives 6 to 16.
		int currentGoldStash = UnityEngine.Random.Range(3, 9) * diff;
		int chestGold = UnityEngine.Random.Range(5, 9) + thlevel;
	
		SpawnGold(conv, chestGold, currentGoldStash, currentGoldStash);
		
		WeightedList<string> my_items = new WeightedList<string> ();
		my_items.Add("Melee", 1f); 
		my_items.Add("Ranged", 1f); 
		my_items.Add("Passive", 1f);
		
		// Each category has weight 1, giving a one-in-three chance for each switch branch below.
		string itemType = my_items.GetRandomWeighted();
		
		switch (itemType)
		{
			case "Melee":
				int[] melee = {69}; // STAR SWORD
				SpawnWeapons(melee[0], 1, false, conv);
				break;
			case "Ranged":
				SpawnWeapons(14, 1, true, conv); //ON SANTA
				break;
			case "Passive":
				SpawnItem(132, conv, true, "[88FF88]"); // HAPPY WRENCH
				break;
		}
	}

	/// <summary>
	/// Dispatches on loot type. A type not listed here produces no reward at all.
	/// </summary>
	private void ChestReward(Vector3 conv, LootTypes lootType)
	{
		if (lootType == LootTypes.BuriedEpic) ChestRewardBuriedEpic(conv);
		else if (lootType == LootTypes.Regular) ChestRewardStandard(conv);
		else if (lootType == LootTypes.TreasureMapLoot) ChestRewardTreasureMap(conv);
		else if (lootType == LootTypes.ChristmasGift) ChestRewardChristmasGift(conv);
		return;
	}

	/// <summary>
	/// Spawns a passive-item pickup by cloning Engine.instance.Coin and swapping its texture to
	/// that item's skin, so the pickup has the coin object's components, including the rigidbody
	/// used below.
	/// </summary>
	public GameObject SpawnItem(int id, Vector3 pos, bool gravity, string color)
	{
		int item_id = id;
		GameObject ob;
		ob = Instantiate(Engine.instance.Coin) as GameObject;
		ob.renderer.material.SetTexture("_MainTex", Engine.instance.Equips.PassiveItemSkins[Engine.instance.Equips.PassiveItems[item_id].texture]);
		// The item id is kept in the object name after the "passive_" prefix.
		ob.name = "passive_" + item_id;
		ob.transform.localScale *= 2;
		// Placed one unit lower on z than the given position.
		ob.transform.position = pos + new Vector3(0, 0, -1);
		// With gravity, the pickup is flung by an impulse with x in -2..2 and y in 1..3, with the
		// whole vector scaled by 2..3, so it always pops upward.
		if (gravity)
			ob.rigidbody.AddForce(new Vector3(UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(1f, 3f), 0) * UnityEngine.Random.Range(2f, 3f), ForceMode.Impulse);
		ob.AddComponent<RaycastParent>();
		// Registering in DroppedItems lets both clear methods find and destroy the pickup later.
		// At the same step, Time.time plus 0.7 seconds is added to DroppedItemsCD.
		Engine.instance.DroppedItems.Add(ob);
		Engine.instance.DroppedItemsCD.Add(Time.time + 0.7f);
		return ob;
	}
	
	/// <summary>
	/// Records a placed tile in two places: in LoadedTiles, so the scene clear destroys it, and as
	/// one comma-separated line in the RawIslandData row chosen by the field index. The row is not
	/// chosen by the _index argument, which is the prefab index within the tile group.
	/// </summary>
	public void AddToRawData(int tile_index, int _index, Vector3 pos, Vector3 _scale, GameObject tile, string data1, string data2, string data3, string data4, string data5)	
	{
		LoadedTiles.Add(tile);

		// A present tween is written as from,to,duration with vector parts joined by underscores,
		// adding three comma fields. An absent one adds a single empty field, which is why
		// GenerateIslandMemory reads the position tween from field 13 or 11.
		string rot_tween = string.Empty;
		TweenRotation rotTween = tile.GetComponent<TweenRotation>();
		if(rotTween != null) {
			rot_tween = rotTween.from.x + "_" + rotTween.from.y + "_" + rotTween.from.z + "," + rotTween.to.x + "_" + rotTween.to.y + "_" + rotTween.to.z + "," + rotTween.duration.ToString() + string.Empty;	
		}
		string pos_tween = string.Empty;
		TweenPosition posTween = tile.GetComponent<TweenPosition>();
		if(posTween != null) {
			pos_tween = posTween.from.x + "_" + posTween.from.y + "_" + posTween.from.z + "," + posTween.to.x + "_" + posTween.to.y + "_" + posTween.to.z + "," + posTween.duration.ToString() + string.Empty;	
		}
		// Field layout: 0 tile group, 1 prefab index, 2 position, 3 local Euler angles, 4 local
		// scale, 5 to 9 the data strings, then the rotation tween, the position tween and a
		// trailing comma. Position comes from pos, but angles and scale come from the tile itself.
		RawIslandData[index].Add(tile_index.ToString() + "," + _index.ToString() + "," + pos.x + "_" + pos.y + "_" + pos.z + "," + tile.transform.localEulerAngles.x + "_" + tile.transform.localEulerAngles.y + "_" + tile.transform.localEulerAngles.z + "," + tile.transform.localScale.x + "_" + tile.transform.localScale.y + "_" + tile.transform.localScale.z + "," + data1 + "," + data2 + "," + data3 + "," + data4 + "," + data5 + "," + rot_tween + "," + pos_tween + ",");				
	}

	/// <summary>
	/// Rebuilds a saved island from RawIslandData for the given cell, but only if that cell is the
	/// simulation's current one; for any other cell nothing happens.
	/// </summary>
	public void GenerateIslandMemory(int X, int Y)
	{	
		if(X != Simulation.instance.X || Y != Simulation.instance.Y) {
			return;	
		}
		
		// These resets run before the row lookup, so they happen even when no stored row matches
		// the cell.
		treasure_found = false;
		Engine.instance.OurShipDATA.RefreshCachedPositions();
    	househelper.Clear();
    	
		for(int i = 0; i < RawIslandData.size; i++)
		{			
			// Field 1 holds "x_y" as written by GenerateIslandTrunk, so cell (4, 7) matches the
			// string "4_7".
			if(RawIslandData[i][1] == X + "_" + Y)
			{
				// index is set to the matched row so that later writes, such as LoadMostWanted's
				// append, go to this island.
				index = i;												
				// A header has eight fields, so a size below ten means at most one tile line is
				// stored. The island is then generated afresh from the type stored in field 5
				// instead of being rebuilt.
				if(RawIslandData[i].size < 10)
				{
					Debug.Log("[Island Generator] - Loading Defined map without trunk");	
					if(Engine.instance.UseTestingDebugLogs)	{				
						Debug.Log("Break before GenerateIsland");	
					}
					GenerateIsland(int.Parse(RawIslandData[index][5]), UnityEngine.Random.Range(47, 100), 0, 0, 0);
				}
				else
				{					
					Debug.Log("[Island Generator] - Loading Defined map from memory");
					// Tile lines start right after the eight header fields.
					for(int z = 8; z < RawIslandData[i].size; z++)
					{
						string[] temp = RawIslandData[i][z].Split(',');
						if(temp[0] != string.Empty)
						{
							bool load = true;
							// A tile whose second data string (field 6) is "empty" stays in the
							// save but is not instantiated.
							if(temp[6].Length > 0 && temp[6] == "empty")
							{
								load = false;	
							}
							
							if(load)
							{
								GameObject ob;
								ob = Instantiate(IslandTile[int.Parse(temp[0])].Prefab[int.Parse(temp[1])]) as GameObject;
								ob.transform.parent = transform;
								ob.transform.position = STATE.instance.ConvertStringToV3(temp[2]);
								ob.transform.localEulerAngles = STATE.instance.ConvertStringToV3(temp[3]);
								ob.transform.localScale = STATE.instance.ConvertStringToV3(temp[4]);
								if(temp[5].Length > 0)
								{
									// Field 5 is the first data string; a non-empty value is
									// handed to the tile's ShopActivator.
									ob.GetComponent<ShopActivator>().data = temp[5];								
								}
								if(ob.GetComponent<TweenRotation>() != null)					
								{									
									TweenRotation rot_tween = ob.GetComponent<TweenRotation>();
									rot_tween.from = STATE.instance.ConvertStringToV3(temp[10]);
									rot_tween.to = STATE.instance.ConvertStringToV3(temp[11]);
									rot_tween.duration = float.Parse(temp[12]);									
								}
								if(ob.GetComponent<TweenPosition>() != null)					
								{					
									TweenPosition pos_tween = ob.GetComponent<TweenPosition>();
									// Without a rotation tween, field 10 is the single empty
									// placeholder and the position tween starts at 11. With a
									// rotation tween, that tween fills fields 10 to 12 and the
									// position tween starts at 13.
									int p = ob.GetComponent<TweenRotation>() != null ? 13 : 11;
									pos_tween.from = STATE.instance.ConvertStringToV3(temp[p]);
									pos_tween.to = STATE.instance.ConvertStringToV3(temp[p + 1]);
									pos_tween.duration = float.Parse(temp[p + 2]);									
								}
								LoadedTiles.Add(ob);
							}
						}
					}	

					// Field 3 holds pirate blueprints appended by LoadMostWanted. Its initial
					// value "empty" means there are no pirates to spawn.
					if(RawIslandData[i][3] != "empty")
					{
						Engine.instance.OurShipDATA.RefreshCachedPositions();
						if(Engine.instance.UseTestingDebugLogs)
						{
							Debug.Log("IslandGenerator.cs -> GenerateIslandMemory() -> SpawnIslandPirates(true)");
						}
						SpawnIslandPirates(true);
					}
				}
				
				// Runs on both branches, so a bounty target can join an island whether it was
				// regenerated or reloaded.
				LoadMostWanted ();

				// The pathfinding graphs are rebuilt only after all tiles exist, so the scan
				// covers the loaded geometry.
				AstarPath.active.Scan();
				GridGraphManager.instance.RecalculateIslandGridGraph();
				// Only the first matching row is loaded.
				break;
			}
		}		
	}

	/// <summary>
	/// Adds the bounty target to the ship's Crew list when HasBountyTarget is set and no crew
	/// member already has STATE.instance.bounty_name, so repeated loads do not add the target
	/// twice.
	/// </summary>
	internal void LoadMostWanted() {
		bool is_new_most_wanted = true;
		for(int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) 
		{
			if(Engine.instance.OurShipDATA.Crew[i].name == STATE.instance.bounty_name) {
				is_new_most_wanted = false;	
				break;
			}
		}	
		
		if(this.HasBountyTarget && is_new_most_wanted) {
			Vector3 ShipLeft = Engine.instance.OurShipDATA.IslandCenter(0f);
			Vector3 ShipRight = Engine.instance.OurShipDATA.IslandCenter(1f);
			Vector3 MiddleMan = Vector3.Lerp(ShipLeft, ShipRight, 0.5f);
			// Float division, so each crew member already aboard shifts depth by a thousandth;
			// with 5 crew the target is placed at z = -1.995.
			float crew_z_pos = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
			Pirate wanted = Engine.instance.OurShipDATA.AddCrew(STATE.instance.bounty_name, 0, 1, new Vector3(MiddleMan.x, 0, crew_z_pos), true);            
			wanted.prefab.rigidbody.useGravity = false;
			
			wanted.SetGroup(28);
			wanted.STATS.ABILITY1 = "Citizen";
			wanted.STATS.ABILITY2 = "MostWanted";
			
			// The blueprint plus a "?" separator is appended to field 3 of the current row. This
			// also moves the field away from "empty", so GenerateIslandMemory spawns pirates from
			// it on later loads.
			RawIslandData[index][3] += STATE.instance.GeneratePirateBlueprint(wanted, "&") + "?";	
		}
	}
	
	/// <summary>
	/// Finds the RawIslandData row whose field 1 "x_y" matches both coordinates. Because the
	/// differences are integers, the 0.1 tolerance amounts to exact equality.
	/// </summary>
	public int DestinationIndex(int x, int y)
	{
		for(int i = 0; i < RawIslandData.size; i++)
		{
			string[] temp = RawIslandData[i][1].Split('_');
			if(Mathf.Abs(x-int.Parse(temp[0])) <= 0.1f && Mathf.Abs(y-int.Parse(temp[1])) <= 0.1f)
			{
				Debug.Log (i + " " + Mathf.Abs(x-int.Parse(temp[0])) + " / " + Mathf.Abs(y-int.Parse(temp[1])));
				return i;
			}
		}
		// 0 doubles as "not found", and SailToArea treats index 0 as no stored island.
		return 0;
	}	

	/// <summary>
	/// Sets every crew member's talk_target to -1, skipping null slots.
	/// </summary>
	public void ResetFriendTalk() {
		for(int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
		{
			if(Engine.instance.OurShipDATA.Crew[i] != null)
				Engine.instance.OurShipDATA.Crew[i].STATS.talk_target = -1;
		}
	}

	/// <summary>
	/// Tears down the current island scene: dropped items not parented to the ship, every child of
	/// this object, every loaded tile, and off-ship crew who are not on team 0 and have a zero
	/// shacklepos.
	/// </summary>
	public void ClearSceneFromEnemies()
	{
        ResetFriendTalk();

        for (int i = 0; i < Engine.instance.DroppedItems.Count; i++)
		{
			if (Engine.instance.DroppedItems[i] == null)
			{

				Engine.instance.DroppedItems.RemoveAt(i);
				// Stepping back after RemoveAt stops the loop from skipping the element that
				// shifted into slot i.
				i--;
			}
			else
			{
				// Items parented to the ship's transform survive the clear.
				if (Engine.instance.DroppedItems[i].transform.parent != Engine.instance.OurShipDATA.transform)
				{
					Destroy(Engine.instance.DroppedItems[i]);
					Engine.instance.DroppedItems.RemoveAt(i);
					i--;
				}
			}
		}

		foreach(Transform child in this.transform)
		{
			Destroy(child.gameObject);
		}
		for(int i = 0; i < LoadedTiles.size; i++)
		{
			Destroy(LoadedTiles[i]);
		}
		LoadedTiles.Clear();

		for(int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
		{
			Pirate crew = Engine.instance.OurShipDATA.Crew[i];
			// Crew with a non-zero shacklepos, team 0, or a parent of the ship's transform are
			// kept. The rest are flagged with _remove rather than destroyed here.
			if(crew.STATS.TEAM != 0 && crew.STATS.shacklepos == Vector3.zero && (crew.prefab.transform.parent != Engine.instance.OurShipDATA.transform))
			{				
				crew._remove = true;
			}
		}				
		
		// In the XML save mode, the IslandData record is despawned and cleared so that SailToArea
		// can assign the next one.
		if (Engine.instance.UseXmlSaves && this.CurrentIsland != null) {
			this.CurrentIsland.Despawn ();
			this.CurrentIsland = null;
		}
	}
	
	/// <summary>
	/// Works like ClearSceneFromEnemies but leaves island tiles and child objects in place. It
	/// flags off-ship crew with a zero shacklepos regardless of team, so team 0 members are flagged
	/// too.
	/// </summary>
	public void ClearPiratesAndDroppedItems()
	{
        ResetFriendTalk();

		for (int i = 0; i < Engine.instance.DroppedItems.Count; i++)
		{
			if (Engine.instance.DroppedItems[i] == null)
			{

				Engine.instance.DroppedItems.RemoveAt(i);
				i--;
			}
			else
			{
				if (Engine.instance.DroppedItems[i].transform.parent != Engine.instance.OurShipDATA.transform)
				{
					Destroy(Engine.instance.DroppedItems[i]);
					Engine.instance.DroppedItems.RemoveAt(i);
					i--;
				}
			}
		}

		for(int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
		{
			Pirate crew = Engine.instance.OurShipDATA.Crew[i];
			if(crew.STATS.shacklepos == Vector3.zero && (crew.prefab.transform.parent != Engine.instance.OurShipDATA.transform))
			{
				crew._remove = true;
			}
		}
	}
	
	/// <summary>
	/// Moves the scene to cell (x, y): clears the old island, rolls new weather, then either loads
	/// the stored island or leaves open sea. Both save modes call Wild.instance.SpawnNewDistant
	/// with true when an island was found and false otherwise.
	/// </summary>
	public void SailToArea(int x, int y)
	{
		if(Engine.instance.UseTestingDebugLogs)
		{
			Debug.Log("IslandGenerator.cs -> SailToArea()");
		}

		ClearSceneFromEnemies();
		WeatherController.instance.RandomWeather();

		if (Engine.instance.UseXmlSaves) {
			// Look for existing island data at the position we want to sail to
			Debug.Log (string.Format ("{0}, {1}", x, y));
			IslandData data = this.GetIsland (x, y);
			if (data != null) {
				Engine.instance.OurShipDATA.RefreshCachedPositions ();
                // A template record is fully generated when it is reached. GenerateIsland refuses
                // to regenerate a record that already has tiles.
                if (data.IsTemplate) {
                    instance.GenerateIsland(data.IslandType, x, y, true, 1);
                }
                this.CurrentIsland = data;
                this.DestinationIsland = null;
                this.CurrentIsland.Instantiate ();
				Wild.instance.SpawnNewDistant (true);
			} else {
				// No island here, so the raw index is reset to 0. With SAILING above 1 and more
				// than one crew member, there is a one-in-four chance of a pirate story, since
				// Random.Range(0, 4) yields 0 to 3.
				index = 0;
				Wild.instance.SpawnNewDistant (false);
				if (Simulation.instance.SAILING > 1 && UnityEngine.Random.Range (0, 4) == 1 && Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewSize () > 1) {
					STATE.instance.PirateStory (-1);
				}
			}
		} else {
			int i = DestinationIndex (x, y);
            index = i;

            // With SAILING below 2, the lookup result is discarded and the cell is treated as open
            // sea.
            if (Simulation.instance.SAILING < 2)
            {
                i = 0;
                index = 0;
            }
            
		    Debug.Log("Sail index -> " + i + " sailing;" + Simulation.instance.SAILING);

            if (i != 0)
		    {
			    Engine.instance.OurShipDATA.RefreshCachedPositions();
			    instance.GenerateIslandMemory(x, y);
			    Wild.instance.SpawnNewDistant(true);
		    }		    
		    else
            {
			    Wild.instance.SpawnNewDistant(false);
			    if(Simulation.instance.SAILING > 1 && UnityEngine.Random.Range(0, 4) == 1 && Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewSize() > 1) 
			    {
				    STATE.instance.PirateStory(-1);			
			    }
		    }
		}
	}
	
	/// <summary>
	/// Appends a new RawIslandData row holding only the eight-field header and returns its row
	/// index; tile lines are added later through AddToRawData.
	/// </summary>
	public int GenerateIslandTrunk(int type, int width, int _x, int _y)
	{
		if(Engine.instance.UseTestingDebugLogs)
		{
			Debug.Log("IslandGenerator.cs -> GenerateIslandTrunk()");
		}
						
		string SETNAME = string.Empty;
		
		// Type 0 gets an island name, and every other type gets a town name.
		if(type == 0) {
			SETNAME = Engine.instance.LIBRARY.GenerateRandomIslandName();
        } else {
			SETNAME = Engine.instance.LIBRARY.GenerateRandomTownName();				
        }

		RawIslandData.Add(new BetterList<string>());
		int _index = RawIslandData.size-1;
		RawIslandData[_index].Add(SETNAME);
		RawIslandData[_index].Add(_x + "_" + _y);
		// Types 1 and 999 pick town music, type 0 picks island music, and any other type stores
		// "empty".
		if(type == 1 || type == 999) {
			RawIslandData[_index].Add(music_town[UnityEngine.Random.Range(0, music_town.Length)]);						
		} else if (type == 0) {
			RawIslandData[_index].Add(music_island[UnityEngine.Random.Range(0, music_island.Length)]);									
		}
		else {
			RawIslandData[_index].Add("empty");	
		}
		
		// The remaining header fields, in order, are pirate blueprints (field 3), the "unexplored"
		// marker (4), the type (5) and two placeholders (6 and 7).
		RawIslandData[_index].Add("empty");		
		RawIslandData[_index].Add("unexplored");
		
		RawIslandData[_index].Add(type.ToString());
		RawIslandData[_index].Add("empty");
		RawIslandData[_index].Add("empty");

        return _index;
	}

	#region New Island Data
	/// <summary>
	/// A case-insensitive lookup that returns the first tile group whose TAG matches, or null.
	/// GetIslandTileIndex(string) uses the same rule, so the two agree on which group a tag
	/// resolves to.
	/// </summary>
	private IslandTile GetIslandTile(string tag)
	{
		foreach (IslandTile tile in this.IslandTile) {
			if (tile.TAG.ToLower().Equals(tag.ToLower())) {
				return tile;
			}
		}
		return null;
	}
	/// <summary>
	/// Returns -1 when the group is not in IslandTile.
	/// </summary>
	private int GetIslandTileIndex(IslandTile tile)
	{
		for (int i = 0; i < this.IslandTile.Count; i++) {
			if (tile.Equals(this.IslandTile[i])) {
				return i;
			}
		}
		return -1;
	}
	private int GetIslandTileIndex(string tag)
	{
		for (int i = 0; i < this.IslandTile.Count; i++) {
			if (this.IslandTile[i].TAG.ToLower().Equals(tag.ToLower())) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// A linear search that returns null when no island record exists at the cell.
	/// </summary>
	public IslandData GetIslandData(int _x, int _y) {
		foreach (IslandData data in this.Islands) {
			if (data.X == _x && data.Y == _y) {
				return data;
			}
		}
		return null;
	}

	public IslandData GetStartingIsland() {
		return this.GetIslandOfType (IslandData.IslandTypes.StartingTown);
	}
	/// <summary>
	/// Returns the first island of the given type, or null.
	/// </summary>
	public IslandData GetIslandOfType(IslandData.IslandTypes type) {
		foreach (IslandData data in this.Islands) {
			if (data.IslandType == type) {
				return data;
			}
		}
		return null;
	}
	/// <summary>
	/// Creates the IslandData record for a cell if it is missing. With FullGenerate, it also fills
	/// the record with terrain, decoration, chests and characters for its type. Without
	/// FullGenerate, only the name, type, position and difficulty are set, and difficulty is
	/// applied only to a new record.
	/// </summary>
	public void GenerateIsland(IslandData.IslandTypes type, int _x, int _y, bool FullGenerate = false, int difficulty = 1)
	{
		// A value of -1 in either coordinate means there is no cell.
		if (_x == -1 || _y == -1) {
			return;
		}

		IslandData data = this.GetIslandData(_x, _y);
		if (data == null) {
			data = new IslandData();
			this.Islands.Add(data);
			if (type == IslandData.IslandTypes.StartingTown || type == IslandData.IslandTypes.Town) {
				data.Name = Engine.instance.LIBRARY.GenerateRandomTownName();
			} else {
				data.Name = Engine.instance.LIBRARY.GenerateRandomIslandName();
			}
			data.IslandType = type;
			data.X = _x;
			data.Y = _y;
			data.Difficulty = difficulty;
		} else if (FullGenerate && data.IslandTiles.Count > 0) {
			// A record that already has tiles is never regenerated, so its existing layout is
			// kept.
			Debug.LogWarning(string.Format("Fully generated island already exists at {0}, {1}, will not overwrite ", _x, _y));
			return;
		}

		if (!FullGenerate) {
			return;
		}

		// RandomWild is resolved to a concrete wild type, and the resolved type is stored on the
		// record.
		if (type == IslandData.IslandTypes.RandomWild) {
			type = IslandData.GetRandomWildType();
			data.IslandType = type;
		}

		// The default width is 35 to 79 columns. Hobo islands (8 to 14) and towns override it
		// below, before their terrain is built.
		data.Width = UnityEngine.Random.Range(35, 80);

		//FULL GENERATION
		if(type == IslandData.IslandTypes.HoboIsland)
		{
			data.Width = UnityEngine.Random.Range(8, 15);
			GenerateTerrain(data); //GROUND + WATER + BACKGROUND
			GenerateMisc(data, Engine.instance.CoinFlip() ? 1 : 2, UnityEngine.Random.Range(0.4f, 0.6f));
			GenerateHobos(data, 1, true, 1);
			GenerateChest(data, UnityEngine.Random.Range(0.65f, 0.9f));
		}
		else if(type == IslandData.IslandTypes.PandaIsland)
		{
			GenerateTerrain(data, TerrainTypes.Grass);
			GenerateBambooTrees(data);
			GenerateFlowers(data);
			GenerateRocks(data);
			GenerateIslandChests(data);
			data.RefreshGroundTiles();
			GeneratePandas(data, 8, true, 1);
		}
		else if(type == IslandData.IslandTypes.OrientalIsland)
		{
			GenerateTerrain(data, TerrainTypes.Oriental);
			GenerateOrientalFlora(data);
			GenerateIslandChests(data);
			data.RefreshGroundTiles(); 
			GenerateCharacters(data);
		}
		else if(type == IslandData.IslandTypes.VolcanoIsland)
		{
			GenerateTerrain(data, TerrainTypes.Lavastone);
			GenerateVolcanicIslandBackground(data);
			GenerateIslandChests(data);
			data.RefreshGroundTiles();
			GenerateCharacters(data);
		}
		else if(type == IslandData.IslandTypes.SnowIsland)
		{
			GenerateTerrain(data, TerrainTypes.Snow);
			GenerateSnowIslandBackground(data);
			
			GenerateIslandChests(data);
			data.RefreshGroundTiles();
			// The penguin count is Random.Range(difficulty, difficulty * 2), so difficulty 3 gives
			// 3 to 5 penguins and difficulty 1 always gives 1.
			GeneratePenguins(data, UnityEngine.Random.Range(data.Difficulty, data.Difficulty * 2), true, 1);
		}
		else if(type == IslandData.IslandTypes.ThickJungleIsland)
		{
			GenerateTerrain(data, TerrainTypes.JungleGrass);
			GenerateThickJungleBackground(data);

			GenerateIslandChests(data);
			data.RefreshGroundTiles();
			GenerateCharacters(data);
		}
		else if(type == IslandData.IslandTypes.VikingIsland)
		{
			GenerateTerrain(data, TerrainTypes.Moss);
			GenerateMossyRocks(data);
            GeneratePineTrees(data);
			GenerateIslandChests(data);
			data.RefreshGroundTiles();
			GenerateCharacters(data);
		}
		else
		{
			//NEUTRAL ISLANDS
			if(type == IslandData.IslandTypes.StartingTown) data.Width = UnityEngine.Random.Range(120, 130);
			// Starting towns get 120 to 129 columns and other towns get 100 to 119, replacing the
			// default width.
			if(type == IslandData.IslandTypes.Town) data.Width = UnityEngine.Random.Range(100, 120);
			GenerateTerrain(data); //GROUND + WATER + BACKGROUND
			// Here ground tiles are refreshed right after the terrain and before the decoration;
			// the other island types refresh after their chests.
			data.RefreshGroundTiles();
			GeneratePalms(data);
			GenerateFlowers(data);
			GenerateRocks(data);
			GenerateIslandChests(data);
			GenerateVolcanoes(data);
			GenerateMisc(data);

			if (type == IslandData.IslandTypes.Town || type == IslandData.IslandTypes.StartingTown) {
				GenerateCharacters(data);
			} else {
				// Wild neutral islands draw NPC groups from Engine.instance.IslandSpawns entries
				// whose danger range contains the difficulty and whose island type matches. Each
				// entry has weight 1.
				WeightedList<IslandSpawnData> possibleSpawns = new WeightedList<IslandSpawnData>();
				foreach (IslandSpawnData spawn in Engine.instance.IslandSpawns) {
					if (data.Difficulty >= spawn.MinDangerLevel && data.Difficulty <= spawn.MaxDangerLevel && spawn.IslandType == data.IslandType) {
						possibleSpawns.Add(spawn, 1f);
					}
				}

				List<int> layersUsed = new List<int>();
				// Each drawn entry spawns on a coin flip of SpawnChance percent, and only if no
				// earlier spawn used the same layer, so at most one group is placed per layer.
				while(possibleSpawns.Count > 0) {
					IslandSpawnData data1 = possibleSpawns.GetRandomWeighted(true);
					if (Engine.instance.CoinFlip(data1.SpawnChance / 100f) && !layersUsed.Contains(data1.Layer)) {
						this.GenerateNPCsFromSpawnData(data, data1);
						layersUsed.Add(data1.Layer);
					}
				}
			}
			Engine.instance.OurShipDATA.RefreshCachedPositions();
		}
	}

	/// <summary>
	/// Lays out the island columns from x = 0 to width - 1. Each column gets a tile from group 6 at
	/// y = -he + 0.5 and a ground tile from the terrain's tag group at y = -he - 0.3, both at z =
	/// 2.
	/// </summary>
	private void GenerateTerrain(IslandData island, TerrainTypes terrainType) {
		// Sand is the fallback tag for any terrain type not listed here.
		string groundTag = "sand";
		if (terrainType == TerrainTypes.Grass) groundTag = "grass";
		if (terrainType == TerrainTypes.Lavastone) groundTag = "lavastone";
		if (terrainType == TerrainTypes.Snow) groundTag = "snow";
		if (terrainType == TerrainTypes.Moss) groundTag = "moss";
		if (terrainType == TerrainTypes.Oriental) groundTag = "orientalGround";
		if (terrainType == TerrainTypes.JungleGrass) groundTag = "jungleGround";

		IslandTile tile = null;
		int groupIndex = 0;
		int tileIndex = 0;
		Vector3 v3 = new Vector3();
		Vector3 vector3 = new Vector3();
		Vector3 vector = new Vector3();
		int widthGround = island.Width ;

		Debug.Log(widthGround);
		for(int i = 0; i < widthGround; i++)
		{
			tileIndex = 0;
			groupIndex = 6;
			tile = this.IslandTile[groupIndex];
			v3 = new Vector3((1 * i), -he + 0.5f, 2);
			vector3 = tile.Prefab[tileIndex].transform.localScale;
			vector = tile.Prefab[tileIndex].transform.rotation.eulerAngles;

			island.AddToIslandTiles(groupIndex, tileIndex, v3, vector, vector3, new string[0]);

			// Both end columns use prefab 0. The first column keeps that prefab's own rotation,
			// while the last uses zero rotation.
			if (i == 0)
			{
				tileIndex = 0;
				groupIndex = GetIslandTileIndex(groundTag);
				tile = GetIslandTile(groundTag);
				v3 = new Vector3((1 * i), -he - 0.3f, 2);
				vector3 = tile.Prefab[tileIndex].transform.localScale; 
				vector = tile.Prefab[tileIndex].transform.rotation.eulerAngles;
				IslandTileData data1 = new IslandTileData(groupIndex, tileIndex, v3, vector, vector3, false, false);
                data1.Ground = true;
				island.IslandTiles.Add(data1);
			}
			else if (i + 1 == widthGround)
			{
				tileIndex = 0;
				groupIndex = GetIslandTileIndex(groundTag);
				tile = GetIslandTile(groundTag);
				v3 = new Vector3((1 * i), -he - 0.3f, 2);
				vector3 = tile.Prefab[tileIndex].transform.localScale;
				vector = Vector3.zero;

				IslandTileData data1 = new IslandTileData (groupIndex, tileIndex, v3, vector, vector3, false, false);
				data1.Ground = true;
				island.IslandTiles.Add (data1);
			}
		    else
		    {
				// For middle columns, Random.Range(3, 4) always yields 3 for sand, grass always
				// uses 1, and the other listed types pick 1 or 2.
				tileIndex = UnityEngine.Random.Range(3, 4);
				if (terrainType == TerrainTypes.Grass) tileIndex = 1;
				if (terrainType == TerrainTypes.Lavastone) tileIndex = UnityEngine.Random.Range(1, 3);
				if (terrainType == TerrainTypes.Snow) tileIndex = UnityEngine.Random.Range(1, 3);
				if (terrainType == TerrainTypes.Moss) tileIndex = UnityEngine.Random.Range(1, 3);
				if (terrainType == TerrainTypes.Oriental) tileIndex = UnityEngine.Random.Range(1, 3);
				if (terrainType == TerrainTypes.JungleGrass) tileIndex = UnityEngine.Random.Range(1, 3);

				groupIndex = GetIslandTileIndex(groundTag);
				tile = GetIslandTile(groundTag);
			    v3 = new Vector3((1 * i), -he - 0.3f, 2);
			    vector3 = tile.Prefab[tileIndex].transform.localScale;
			    vector = Vector3.zero;
			    IslandTileData data1 = new IslandTileData(groupIndex, tileIndex, v3, vector, vector3, false, false);
                data1.Ground = true;
                island.IslandTiles.Add(data1);
            }
		}
	}

	#endregion
}
