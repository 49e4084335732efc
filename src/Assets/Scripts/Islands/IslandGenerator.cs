using System.Collections.Generic;
using System;

#if !UNITY_FLASH
using System.Xml.Serialization;
#endif

//////////////////
// IslandGenerator
using UnityEngine;
using Random = UnityEngine.Random;
public partial class IslandGenerator : MonoBehaviour {
	internal int MENU_STYLE;
	
	public int index;
	
	public bool treasure_found;
	
	public IslandData CurrentIsland;
	
	public IslandData DestinationIsland;
	
	float showcase;
	
	public bool showcaseStatus;
	
	float sweetsavedelay;
	
	float sailbuttondelay;
	
	public static IslandGenerator instance;
	
	public bool menu;
	
	internal string[] music_town = new string[] { "happy_island", "pp_mus_isle_neutral_full_01" };
	
	internal string[] music_island = new string[] { "jungle" };
	
	string[] music_tavern = new string[] { "pp_mus_myfavoritethings_full_01", "pp_mus_piratejig_solo_real_01" };
	
	float UpdateMusicDelay;
	
	internal BetterList<BetterList<string>> RawIslandData = new BetterList<BetterList<string>>();
	
	internal BetterList<string> OptimizedIslandData = new BetterList<string>();
	
	public List<IslandData> Islands = new List<IslandData>();
	
	public List<IslandTile> IslandTile = new List<IslandTile>();
	
	int village = 5;
	
	int walkable = 6;
	
	int decor = 7;
	
	int actions = 8;
	
	float he = 7f;
	
	Vector3 start = Vector3.zero;
	
	Vector3 end = Vector3.zero;
	
	internal HouseHelper househelper = new HouseHelper();
	
	// Methods

	public IslandData GetIsland(int X, int Y) {
		foreach(IslandData islandData in Islands) {
			if(islandData.X == X && islandData.Y == Y) {
				return islandData;
			}
		}
		return null;
	}
	
	void Start() {
		MENU_STYLE = Random.Range(1, 3);
		Time.timeScale = 1;
		IslandGenerator.instance = this;
		showcase = 0f;
		if (PlayerPrefs.HasKey("RESTART")) {
			GameObject.Find("main_menu").GetComponent<TweenPosition>().enabled = false;
			GameObject.Find("main_menu").GetComponent<TweenPosition>().position = GameObject.Find("main_menu").GetComponent<TweenPosition>().from;
			GameObject.Find("FADER3").GetComponent<TweenAlpha>().enabled = true;
			GameObject.Find("FADER3").GetComponent<UISprite>().alpha = 1f;
			int restart_slot = PlayerPrefs.GetInt("RESTART");
			showcaseStatus = false;
			STATE.instance.SLOT = restart_slot;
			STATE.instance.ContinueGame();
		} else {
			if (showcaseStatus) {
				if (menu) {
					showcase = Time.time + 11125f;
				} else {
					showcase = Time.time + 25f;
				}
				GenerateShowcase();
			}
		}
	}
	
	internal BetterList<GameObject> LoadedTiles = new BetterList<GameObject>();
	
	void GenerateShowcase() {
		if(Engine.instance.UseTestingDebugLogs) {
			Debug.Log("IslandGenerator.cs -> GenerateShowcase()");
		}
		if (!menu) {
			GenerateIsland(Random.Range(0, 3), Random.Range(5, 70), 0, 0, -1);
		} else {
			GenerateIsland(IslandData.IslandTypes.PandaIsland, 3333, 3333, true);
			Islands[0].Instantiate();
			Engine.instance.CAMERA_HOLDER.transform.position += new Vector3(5f, 0f);
			AstarPath.active.Scan();
			float bob = 0;
			for (int i = 0; i < 35; i++) {
			    var pirate = Engine.instance.OurShipDATA.AddCrew("Ally", 0, 0, new Vector3(Random.Range(0, Islands[0].Width) + 0f, start.y - 2.1f, bob), true);
				pirate.prefab.transform.parent = transform;
				pirate.SetGroup(2);
			}
		}
		if (!menu) {
			float bob = 0;
			for (int i = 0; i < 5; i++) {
			    var pirate = Engine.instance.OurShipDATA.AddCrew("Ally", 0, 0, new Vector3(Random.Range(start.x, end.x), start.y - 2.1f, bob), true);
				pirate.prefab.transform.parent = transform;
				pirate.SetGroup(2);
			}
			Debug.LogWarning("IslandGenerator.cs -> GenerateShowcase() -> Astar Scan");
			AstarPath.active.Scan();
		}
	}
	
	void Update() {
		if (showcase < Time.time && showcase != 0) {
			Application.LoadLevel(Application.loadedLevel);
		}
		if (Engine.instance.UseXmlSaves == false) {
			if (OptimizedIslandData.size != RawIslandData.size) {
				OptimizedIslandData.Clear();
				for (int i = 0; i < RawIslandData.size; i++) {
					OptimizedIslandData.Add(string.Empty);
				}
			} else {
				if (sweetsavedelay < Time.time) {
					bool doonce = false;
					for (int i = 0; i < OptimizedIslandData.size; i++) {
						if (OptimizedIslandData[i] == string.Empty) {
							for (int l = 0; l < instance.RawIslandData[i].size; l++) {
								OptimizedIslandData[i] += instance.RawIslandData[i][l] + "/";
							}
							doonce = true;
							sweetsavedelay = Time.time + 0.02f;
							break;
						}
					}
					if (!doonce) {
						sweetsavedelay = Time.time + 2f;
					}
				}
			}
		}
	}

	public bool HasEnemyShip {
		get {
			Transform enemyShip = gameObject.transform.Find("ShipCore(Clone)");
			if(enemyShip != null)
				return true;
			return false;
		}
	}
	
	// Instance Properties
	public bool HasIsland {
		get {
			if(Engine.instance.UseXmlSaves) {
				if(CurrentIsland != null)
					return true;
				return false;
			}
			if(index != 0) {
				return true;
			}
			return false;
		}
	}
	
	public bool HasTown
	{
		get {
			if(Engine.instance.UseXmlSaves) {
				if(CurrentIsland != null)
				{
					if(CurrentIsland.IslandType == IslandData.IslandTypes.Town ||
						CurrentIsland.IslandType == IslandData.IslandTypes.StartingTown) {
						return true;
					}
				}
				return false;
			}
			if(instance.RawIslandData[instance.index][5] == "1" || 
				instance.RawIslandData[instance.index][5] == "999") {
				return true;
			}
			return false;
		}
	}
	
	public bool HasBountyTarget {
        get {
            if (Engine.instance.UseXmlSaves) {
                if (CurrentIsland != null && CurrentIsland.Name == STATE.instance.bounty_island) {
                    return true;
                }
                return false;
            }
            if (RawIslandData[index][0] == STATE.instance.bounty_island) {
                return true;
            }
            return false;
        }
    }

    public Transform TavernKeeperTransform {
        get {
            float range = 7f;
            foreach (Pirate p in Engine.instance.OurShipDATA.Crew) {
                if (p.STATS.HasAbility("Tavern")) {
                    return p.prefab.transform;
                }
            }
            return null;
        }
    }

    public TreasureLocation GetRandomTreasureLocation()
    {
        WeightedList<IslandData> list = new WeightedList<IslandData>();

        foreach (IslandData data in Islands)
        {
            Vector2 player = new Vector2(Simulation.instance.X, Simulation.instance.Y);
            Vector2 island = new Vector2(data.X, data.Y);

            if (data.IslandType == IslandData.IslandTypes.HoboIsland ||
                data.IslandType == IslandData.IslandTypes.Jungle ||
                data.IslandType == IslandData.IslandTypes.RandomWild ||
                data.IslandType == IslandData.IslandTypes.OrientalIsland ||
                data.IslandType == IslandData.IslandTypes.PandaIsland ||
                data.IslandType == IslandData.IslandTypes.SnowIsland ||
                data.IslandType == IslandData.IslandTypes.ThickJungleIsland ||
                data.IslandType == IslandData.IslandTypes.VikingIsland ||
                data.IslandType == IslandData.IslandTypes.VolcanoIsland)
            {
                float dist = Vector2.Distance(player, island);
                if (dist <= 80f && !data.HasBuriedTreasure)
                {
                    list.Add(data, 1 / dist);
                }
            }
        }

        IslandData rnd = list.GetRandomWeighted();
        if (rnd != null)
        {
            if (rnd.IsTemplate)
            {
                GenerateIsland(rnd.IslandType, rnd.X, rnd.Y, true);
            }
            rnd.RefreshGroundTiles();

            Vector3 pos = rnd.GroundTiles[Random.Range(0, rnd.GroundTiles.Count)].Position;

            return new TreasureLocation(rnd.X, rnd.Y, pos);
        }

        return null;
    }

    public IslandData GetRandomIsland(int difficulty = 0, float maxDistance = 0, params IslandData.IslandTypes[] types)
    {
        WeightedList<IslandData> list = new WeightedList<IslandData>();

        foreach (IslandData data in Islands)
        {
            Vector2 player = new Vector2(Simulation.instance.X, Simulation.instance.Y);
            Vector2 island = new Vector2(data.X, data.Y);

            bool isType = data.IsOfType(types);
            bool isNear = maxDistance == 0 ? true : data.IsInRange(player, maxDistance);
            bool isDif = difficulty == 0 ? true : data.Difficulty == difficulty;

            if (isType && isNear && isDif && data != CurrentIsland)
            {
               list.Add(data, 1);
            }
        }

        IslandData rnd = list.GetRandomWeighted();
        if (rnd != null)
        {
            return rnd;
        }

        return null;
    }
	
	public void Interact(Vector3 pos)
    {
        for (int i = 0; i < LoadedTiles.size; i++)
        {
            if (Mathf.Abs(LoadedTiles[i].transform.position.x - pos.x) < 3f)
            {
                if (Mathf.Abs(LoadedTiles[i].transform.position.y - pos.y) < 16f)
                {
                    if (LoadedTiles[i].name.Contains("BONES") && STATE.instance.EventCan("bones"))
                    {
                        Vector3 conv = LoadedTiles[i].transform.position + new Vector3(0, 2);
                        Engine.instance.OtherEffect(conv + new Vector3(0f, 0f, -1), 13);
                        SFX.instance.PlaySound2("chest", false, Vector3.zero, Random.Range(2.4f, 2.7f));
                        for (int p = 0; p < Random.Range(3, 6); p++)
                        {
                            float z = -2 + Engine.instance.OurShipDATA.Crew.size / 1000f;
                            conv = new Vector3(conv.x, conv.y + 0.5f, z);
                            Pirate crew = Engine.instance.OurShipDATA.AddCrew("Skeleton " + i, 4, 2, conv + new Vector3(Random.Range(-3f, 3f) * 2f, 0f, 0f), true);
                            Engine.instance.OtherEffect(crew.prefab.transform.position + new Vector3(0f, 0f, -1), 54);
                        }
                        STATE.instance.EventSet("bones");
                        return;
                    } 
                    else if (LoadedTiles[i].name.Contains("NEST") && STATE.instance.EventCan("chicken")) 
                    {
                        Vector3 conv = LoadedTiles[i].transform.position + new Vector3(0, 2);
                        Engine.instance.OtherEffect(conv + new Vector3(0f, 0f, -1), 13);
                        SFX.instance.PlaySound2("chest", false, Vector3.zero, Random.Range(2.4f, 2.7f));
                        for (int p = 0; p < Random.Range(3, 6); p++)
                        {
                            float z = -2 + Engine.instance.OurShipDATA.Crew.size / 1000f;
                            conv = new Vector3(conv.x, conv.y + 0.5f, z);
                            Pirate crew = Engine.instance.OurShipDATA.AddCrew("Chicken " + i, 15, 2, conv + new Vector3(Random.Range(-3f, 3f) * 2f, 0f, 0f), true);
                            Engine.instance.OtherEffect(crew.prefab.transform.position + new Vector3(0f, 0f, -1), 54);
                        }
                        STATE.instance.EventSet("chicken");
                        return;
                    } 
                    else if (LoadedTiles[i].name.Contains("BANANA_TREE") && STATE.instance.EventCan("banana")) 
                    {
                        Vector3 conv = LoadedTiles[i].transform.position + new Vector3(0, 2);
                        Engine.instance.OtherEffect(conv + new Vector3(0f, 0f, -1), 13);
                        SFX.instance.PlaySound2("chest", false, Vector3.zero, Random.Range(2.4f, 2.7f));
                        for (int p = 0; p < Random.Range(1, 4); p++)
                        {
                            SpawnItem(18, conv, true, "[FFFFFF]");
                        }
                        STATE.instance.EventSet("banana");
                        return;
                    } 
                    else if (LoadedTiles[i].name.Contains("COCONUT_TREE") && STATE.instance.EventCan("coconut")) 
                    {
                        Vector3 conv = LoadedTiles[i].transform.position + new Vector3(0, 2);
                        Engine.instance.OtherEffect(conv + new Vector3(0f, 0f, -1), 13);
                        SFX.instance.PlaySound2("chest", false, Vector3.zero, Random.Range(2.4f, 2.7f));
                        for (int p = 0; p < Random.Range(1, 4); p++)
                        {
                            SpawnItem(19, conv, true, "[FFFFFF]");
                        }
                        STATE.instance.EventSet("coconut");
                        return;
                    } 
                    else if (LoadedTiles[i].name.Contains("BERRY_BUSH") && STATE.instance.EventCan("berryblue")) 
                    {
                        Vector3 conv = LoadedTiles[i].transform.position + new Vector3(0, 1);
                        Engine.instance.OtherEffect(conv + new Vector3(0f, 0f, -1), 13);
                        SFX.instance.PlaySound2("chest", false, Vector3.zero, Random.Range(2.4f, 2.7f));
                        for (int p = 0; p < Random.Range(1, 4); p++)
                        {
                            SpawnItem(15, conv, true, "[FFFFFF]");
                        }
                        STATE.instance.EventSet("berryblue");
                        return;
                    }
                    else if (LoadedTiles[i].name.Contains("TRIBAL_STATUE2") && STATE.instance.EventCan("statue2")) 
                    {
                        Vector3 conv = LoadedTiles[i].transform.position;
                        SFX.instance.PlaySound2("fantasy", false, Vector3.zero, Random.Range(1.4f, 1.7f));
                        Simulation.instance.AddAccuire(Language.GetTranslation("+Tribal XP Blessing!"));
                        for (int s = 0; s < Engine.instance.OurShipDATA.Crew.size; s++)
                        {
                            if (Engine.instance.OurShipDATA.Crew[s].STATS.TEAM == 0)
                            {
                                Engine.instance.OurShipDATA.Crew[s].STATS.XP += 300;
                                Engine.instance.OtherEffect(Engine.instance.OurShipDATA.Crew[s].prefab.transform.position + new Vector3(0f, 0f, -1), 53);
                            }
                        }
                        for (int p = 0; p < Random.Range(1, 4); p++)
                        {
                            float z = -2 + Engine.instance.OurShipDATA.Crew.size / 1000f;
                            conv = new Vector3(conv.x, conv.y + 0.5f, z);
                            Pirate crew = Engine.instance.OurShipDATA.AddCrew("Klamath Tribe " + i, 14, 2, conv + new Vector3(Random.Range(-3f, 3f) * 2f, 0f, 0f), true);
                            Engine.instance.OtherEffect(crew.prefab.transform.position + new Vector3(0f, 0f, -1), 54);
                        }
                        STATE.instance.EventSet("statue2");
                        return;
                    } 
                    else if (LoadedTiles[i].name.Contains("TRIBAL_HOOK") && STATE.instance.EventCan("statue2")) 
                    {
                        Vector3 conv = LoadedTiles[i].transform.position;
                        SFX.instance.PlaySound2("fantasy", false, Vector3.zero, Random.Range(1.4f, 1.7f));
                        for (int p = 0; p < Random.Range(2, 7); p++)
                        {
                            float z = -2 + Engine.instance.OurShipDATA.Crew.size / 1000f;
                            conv = new Vector3(conv.x, conv.y + 0.5f, z);
                            Pirate crew = Engine.instance.OurShipDATA.AddCrew("Butchers Tribe " + i, 21, 2, conv + new Vector3(Random.Range(-3f, 3f) * 2f, 0f, 0f), true);
                            Engine.instance.OtherEffect(crew.prefab.transform.position + new Vector3(0f, 0f, -1), 54);
                        }
                        STATE.instance.EventSet("statue2");
                        return;
                    } 
                    else if (LoadedTiles[i].name.Contains("TRIBAL_STATUE1") && STATE.instance.EventCan("statue1")) 
                    {
                        Vector3 conv = LoadedTiles[i].transform.position;
                        SFX.instance.PlaySound2("fantasy", false, Vector3.zero, Random.Range(1.4f, 1.7f));
                        Simulation.instance.AddAccuire(Language.GetTranslation("+Tribal TP Blessing!"));
                        for (int s = 0; s < Engine.instance.OurShipDATA.Crew.size; s++)
                        {
                            if (Engine.instance.OurShipDATA.Crew[s].STATS.TEAM == 0)
                            {
                                Engine.instance.OurShipDATA.Crew[s].STATS.TP++;
                                Engine.instance.OtherEffect(Engine.instance.OurShipDATA.Crew[s].prefab.transform.position + new Vector3(0f, 0f, -1), 53);
                            }
                        }
                        STATE.instance.EventSet("statue1");
                        return;
                    } 
                    else if (LoadedTiles[i].name.Contains("CAMPFIRE")) 
                    {
                        Vector3 conv = LoadedTiles[i].transform.position;
                        SFX.instance.PlaySound2("fantasy", false, Vector3.zero, Random.Range(1.4f, 1.7f));
                        foreach (Pirate p in Engine.instance.OurShipDATA.Crew)
                        {
                            if (p.Team == Pirate.Teams.Captain || p.Team == Pirate.Teams.Crew)
                            {
                                p.STATS.MORALE = p.STATS.MORALE_MAX;
                            }
                        }
                        SFX.instance.PlaySound2("burn", false, Vector3.zero, Random.Range(0.8f, 1.1f));
                        Simulation.instance.AddAccuire(Language.GetTranslation("+Hero and Crew Morale Restored!"));
                        return;
                    }
                }
            }
        }
    }
	
	public bool NewInteract(Pirate actor)
    {
        bool chestFound = false;

        // Islands
        if (actor.CurrentLocation == Engine.Locations.Island && CurrentIsland != null)
        {
            // Tiles
            List<IslandTileData> dataList = CurrentIsland.FindInteractablesNearPosition(actor.prefab.transform.position, 3);
            foreach (IslandTileData data in dataList) {
                if (data.Chest) {
                    chestFound = true;

                    ChestReward(data.Position, LootTypes.Regular);
                    data.Despawn();
                    CurrentIsland.IslandTiles.Remove(data);
                    AchievementTracker.instance.OnTreasureChestOpened();
                } else if (data.OnInteract != null && data.InteractedWith == false) {
                    chestFound = true;

                    data.OnInteract();
                }
            }
        }

        // Chests
        Vector3 pos = actor.prefab.transform.position;
        GameObject[] chests = GameObject.FindGameObjectsWithTag("chest");
        for (int c = 0; c < chests.Length; c++)
        {
            if (Mathf.Abs(pos.x - chests[c].transform.position.x) < 1.5f)
            {
                if (Mathf.Abs(pos.y - chests[c].transform.position.y) < 1.5f)
                {
                    chestFound = true;

                    ChestReward(chests[c].transform.position, LootTypes.Regular);
                    GameObject.Destroy(chests[c]);
                    AchievementTracker.instance.OnTreasureChestOpened();
                }
            }
        }
        chests = GameObject.FindGameObjectsWithTag("buriedChest");
        for (int c = 0; c < chests.Length; c++)
        {
            if (Mathf.Abs(pos.x - chests[c].transform.position.x) < 1.5f)
            {
                if (Mathf.Abs(pos.y - chests[c].transform.position.y) < 1.5f)
                {
                    chestFound = true;

                    if (Engine.instance.CoinFlip(0.1f) || CheatsHandler.instance.FindEpicLootWhenDigging)
                    {
                        ChestReward(chests[c].transform.position, LootTypes.BuriedEpic);
                        AchievementTracker.instance.EpicTreasureFound = true;
                    }
                    else
                    {
                        ChestReward(chests[c].transform.position, LootTypes.Regular);
                    }
                    GameObject.Destroy(chests[c]);
                    AchievementTracker.instance.OnTreasureChestOpened();
                }
            }
        }
        chests = GameObject.FindGameObjectsWithTag("treasureMapChest");
        for (int c = 0; c < chests.Length; c++)
        {
            if (Mathf.Abs(pos.x - chests[c].transform.position.x) < 1.5f)
            {
                if (Mathf.Abs(pos.y - chests[c].transform.position.y) < 1.5f)
                {
                    chestFound = true;

                    ChestReward(chests[c].transform.position, LootTypes.TreasureMapLoot);
                    GameObject.Destroy(chests[c]);
                    AchievementTracker.instance.OnTreasureChestOpened();
                }
            }
        }
        chests = GameObject.FindGameObjectsWithTag("christmasGift");
        for (int c = 0; c < chests.Length; c++)
        {
            if (Mathf.Abs(pos.x - chests[c].transform.position.x) < 1.5f)
            {
                if (Mathf.Abs(pos.y - chests[c].transform.position.y) < 1.5f)
                {
                    chestFound = true;
                    ChestReward(chests[c].transform.position, LootTypes.ChristmasGift);
                    GameObject.Destroy(chests[c]);
                }
            }
        }

        // Pet Interaction
        foreach (Pirate p in Engine.instance.OurShipDATA.Crew)
        {
            if (p.Team == Pirate.Teams.Pet && Engine.instance.XYDistance(p.prefab.transform.position, actor.prefab.transform.position) <= 1.5f)
            {
                Engine.instance.OtherEffect(67, p.prefab.transform, new Vector3(0f, 0f, -1));
                chestFound = true;
                break;
            }
        }

        return chestFound;
    }
	
	public void OpenChest(Vector3 pos) {
		try {
			for (int l = 0; l < RawIslandData[index].size; l++) {
				if (RawIslandData[index][l].Contains("chest")) {
					string[] array = RawIslandData[index][l].Split(new char[] { ',' });
					Vector3 conv = STATE.instance.ConvertStringToV3(array[2]);
					if (Mathf.Abs(pos.x - conv.x) < 2.2f) {
						if (Mathf.Abs(pos.y - conv.y) < 3f) {
							RawIslandData[index][l] = RawIslandData[index][l].Replace("chest", "empty");
							ChestReward(conv, LootTypes.Regular);
							for (int i = 0; i < LoadedTiles.size; i++) {
								if (LoadedTiles[i].name.Contains("CHEST")) {
									if (Mathf.Abs(pos.x - LoadedTiles[i].transform.position.x) < 2.2f) {
										if (Mathf.Abs(pos.y - LoadedTiles[i].transform.position.y) < 3f) {
											GameObject.Destroy(LoadedTiles[i]);
											LoadedTiles.RemoveAt(i);
										}
									}
								}
							}
						}
					}
				}
			}
		}
		catch {
			Debug.LogError("Error trying to read chest data in save file!");
		}
		GameObject[] chests = GameObject.FindGameObjectsWithTag("chest");
		for (int c = 0; c < chests.Length; c++) {
			if (Mathf.Abs(pos.x - chests[c].transform.position.x) < 1.5f) {
				if (Mathf.Abs(pos.y - chests[c].transform.position.y) < 1.5f) {
					ChestReward(chests[c].transform.position, LootTypes.Regular);
					GameObject.Destroy(chests[c]);
				}
			}
		}
		chests = GameObject.FindGameObjectsWithTag("buriedChest");
		for (int c = 0; c < chests.Length; c++) {
			if (Mathf.Abs(pos.x - chests[c].transform.position.x) < 1.5f) {
				if (Mathf.Abs(pos.y - chests[c].transform.position.y) < 1.5f) {
					if (Engine.instance.CoinFlip(0.02f) || CheatsHandler.instance.FindEpicLootWhenDigging) {
						ChestReward(chests[c].transform.position, LootTypes.BuriedEpic);
					} else {
						ChestReward(chests[c].transform.position, LootTypes.Regular);
					}
					GameObject.Destroy(chests[c]);
				}
			}
		}
	}
	
	public void SpawnGold(Vector3 pos, int numCoins, int minValueOfCoin, int maxValueOfCoin) {
        for (int i = 0; i < numCoins; i++)
        {
            int coinValue = (int)Random.Range(minValueOfCoin, maxValueOfCoin + 1);

            if (i == 0)
            {
                for (int o = 0; o < Engine.instance.OurShipDATA.Crew.size; o++)
                {
                    if (Engine.instance.OurShipDATA.Crew[o].STATS.TEAM == 0)
                    {
                        // Bonus from treasure skill
                        coinValue += (int)(Engine.instance.OurShipDATA.Crew[o].STATS.GetSkillLV("TREASURE COINS") * 5f / 100f * coinValue);
                        Engine.instance.OurShipDATA.Crew[o].STATS.AddSkillXP("TREASURE COINS", 100);
                    }
                }
            }

            GameObject coin = Instantiate(Engine.instance.Coin) as GameObject;
            coin.name = string.Format("Coin_{0}", coinValue);
            coin.transform.position = pos + new Vector3(0f, 0f, -1);
            coin.rigidbody.AddForce(new Vector3(Random.Range(-2f, 2f), Random.Range(1f, 3f), 0) * Random.Range(2f, 3f), ForceMode.Impulse);
            coin.AddComponent<RaycastParent>();
            Engine.instance.DroppedItems.Add(coin);
            Engine.instance.DroppedItemsCD.Add(Time.time + 0.7f);
        }
    }
	
	void ChestRewardBuriedEpic(Vector3 conv) {
		Engine.instance.OtherEffect(conv + new Vector3(0f, 0f, -1), 13);
		Engine.instance.OtherEffect(conv + new Vector3(0f, 0f, -1), 13);
		SFX.instance.PlaySound2("chest", false, Vector3.zero, Random.Range(1.7f, 2f));
		SFX.instance.PlaySound2("chest", false, Vector3.zero, Random.Range(1.2f, 1.4f));
		SFX.instance.PlaySound2("levelup", false, Vector3.zero, Random.Range(3.8f, 4f));
		SpawnGold(conv, 2, 3, 7);
        int[] weapons = { 53, 54, 55, 56, 57, 58, 59 };
		SpawnWeapons(weapons[Random.Range(0, weapons.Length)], 1, false, conv);
	}
	
	void ChestRewardStandard(Vector3 conv) {
		Engine.instance.OtherEffect(conv + new Vector3(0f, 0f, -1), 13);
		Engine.instance.OtherEffect(conv + new Vector3(0f, 0f, -1), 13);
		SFX.instance.PlaySound2("chest", false, Vector3.zero, Random.Range(1.7f, 2f));
		SFX.instance.PlaySound2("chest", false, Vector3.zero, Random.Range(1.2f, 1.4f));
		SFX.instance.PlaySound2("levelup", false, Vector3.zero, Random.Range(3.8f, 4f));
		if(instance.CurrentIsland == null)
		{
			Engine.instance.OurShipDATA.SpawnTreasureChestLoot( Engine.instance.RegularChestLootTable.GetAvailableLoot(ShipLibrary.instance.dificulty), conv, Engine.instance.OurShipDATA.Captain);
		}
	    else
		{
			Engine.instance.OurShipDATA.SpawnTreasureChestLoot( Engine.instance.RegularChestLootTable.GetAvailableLoot(instance.CurrentIsland.Difficulty), conv, Engine.instance.OurShipDATA.Captain);
		}

	}
}
