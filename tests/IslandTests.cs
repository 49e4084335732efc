// Islands, shops and tavern, crew screens, story events and quests, played through the start.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class IslandTests : GameTest
{
	static ShipData Ship { get { return Engine.instance.OurShipDATA; } }
	static Pirate Crew(Func<Pirate, bool> which) { return Ship.Crew.ToList().First(p => p != null && which(p)); }

	/// <summary>Puts the captain beside p (walking there is the orders' job).</summary>
	static void StandBy(Pirate p, float dx = 1f)
	{
		Transform c = Ship.Captain.prefab.transform;
		c.position = new Vector3(p.prefab.transform.position.x + dx, c.position.y, c.position.z);
	}

	/// <summary>The name of the shop window's first button starting so ("buy_wep_", "sell_tavern_" …), or null.</summary>
	static string ShopButton(string prefix)
	{
		Transform list = GameObject.Find("TopLeftAnchorShop").transform.Find("POINT");
		return list.GetComponentsInChildren<Transform>(true).Select(t => t.name).FirstOrDefault(n => n.StartsWith(prefix));
	}

	/// <summary>Sails at once to map cell (x, y) with the dev console (opened with the back quote key, closed with escape).</summary>
	void ArriveAt(int x, int y) { Run("key BackQuote", "type set worldPosition " + x + " " + y, "key Escape", "wait 2"); }

	[Fact]
	public void IslandsOfEachTypeHaveGroundChestsBuildingsAndPeople()
	{
		NewGame();
		IslandGenerator gen = IslandGenerator.instance;
		var types = new[] { IslandData.IslandTypes.Town, IslandData.IslandTypes.Jungle, IslandData.IslandTypes.Tribal, IslandData.IslandTypes.HoboIsland,
			IslandData.IslandTypes.PandaIsland, IslandData.IslandTypes.SnowIsland, IslandData.IslandTypes.VolcanoIsland, IslandData.IslandTypes.OrientalIsland,
			IslandData.IslandTypes.ThickJungleIsland, IslandData.IslandTypes.VikingIsland, IslandData.IslandTypes.RandomWild };
		for (int k = 0; k < types.Length; k++)
		{
			gen.GenerateIsland(types[k], 16 * (100 + k), 1600, false, 3);   // a template (as the world has them) off the map; made in full on arrival
			ArriveAt(100 + k, 100);
			IslandData island = gen.CurrentIsland;
			string at = types[k] + ": ";
			Assert.True(island != null && island.X == 16 * (100 + k) && island.Instantiated, at + "not arrived");
			if (types[k] == IslandData.IslandTypes.RandomWild) Assert.True(island.IsOfType(IslandData.IslandTypes.Jungle, IslandData.IslandTypes.PandaIsland, IslandData.IslandTypes.HoboIsland), at + island.IslandType);
			else Assert.Equal(types[k], island.IslandType);
			Assert.Equal(island.Width, island.IslandTiles.Count(t => t.Ground));
			bool chestless = island.IsOfType(IslandData.IslandTypes.Town, IslandData.IslandTypes.VolcanoIsland);
			Assert.True(island.IslandTiles.Count(t => t.Chest && t.Interactable) == (chestless ? 0 : 1), at + "chests");
			// everyone living there walks the island now, and only they (the last island's people are gone)
			var natives = Ship.Crew.ToList().Where(p => p.STATS.TEAM != 0).Select(p => p.name).OrderBy(n => n).ToList();
			Assert.True(island.IslandCharacters.Count > 0, at + "nobody");
			var names = island.IslandCharacters.Select(c => c.Name).ToList();   // a dog of face 5 is named Padna (ShipData)
			Assert.Equal(names.Count, natives.Count);
			foreach (string n in natives) Assert.True(names.Remove(n) || n == "Dog Padna", at + n);
			if (island.IslandType == IslandData.IslandTypes.Town)
			{
				Assert.True(island.ContainsBuilding(BuildingData.BuildingTypes.WeaponsShop) && island.ContainsBuilding(BuildingData.BuildingTypes.FoodShop));
				foreach (BuildingData b in island.IslandBuildings.Where(b => b.BuildingType != BuildingData.BuildingTypes.Wanted))
					Assert.Contains(Ship.Crew.ToList(), p => p.STATS.ABILITY1 == "Merchant" && p.STATS.ABILITY2 == b.BuildingType.ToString());
			}
			if (island.IslandType == IslandData.IslandTypes.PandaIsland) Assert.All(natives.Take(8), n => Assert.StartsWith("Panda", n));
			if (island.IslandType == IslandData.IslandTypes.SnowIsland) Assert.Contains(natives, n => n.StartsWith("Penguin"));
		}
	}

	[Fact]
	public void AClonedIslandKeepsItsNameAndNumbers()
	{
		IslandData copy = QDUtilities.Clone(new IslandData { Name = "Tortuga", X = 3 });
		Assert.Equal("Tortuga 3", copy.Name + " " + copy.X);
	}

	[Fact]
	public void ChestsGiveLootAndTheShovelDigsUpBuriedTreasure()
	{
		NewGame();
		IslandData town = IslandGenerator.instance.CurrentIsland;
		IslandTileData chest = town.IslandTiles.First(t => t.Chest);
		Pirate captain = Ship.Captain;
		captain.prefab.transform.position = new Vector3(chest.Position.x, Ship.IslandCenter().y, captain.prefab.transform.position.z);
		int gold = Ship.GOLD;
		Run("wait 0.5", "key E", "wait 2");
		Assert.DoesNotContain(chest, town.IslandTiles);
		Assert.True(Ship.GOLD > gold, "a regular chest gives gold (LootTypes.Regular)");
		Assert.True(Printed("TreasureChestsOpened"));

		// the shovel order: bare hands can't dig
		Run("click command_shovel", "mouse 300 300 0", "wait 0.5");
		Assert.True(Printed("Can't dig with me bare hands matey!"));
		// with a shovel, on the spot of a treasure map's mark, a chest comes up; opening it gives the map's loot
		captain.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, 1, 0, Engine.instance.Equips.Weapons.FindIndex(w => w.TAG == "Shovel"));
		STATE.instance.TreasureLocations.Add(new TreasureLocation(town.X, town.Y, captain.prefab.transform.position));
		gold = Ship.GOLD;
		Run("click command_shovel", "mouse 300 300 0", "wait 0.5");
		Assert.Empty(STATE.instance.TreasureLocations);
		Assert.Single(GameObject.FindGameObjectsWithTag("treasureMapChest"));
		Run("key E", "wait 2");
		Assert.Empty(GameObject.FindGameObjectsWithTag("treasureMapChest"));
		Assert.True(Ship.GOLD > gold);
		// the shovel needs a rest before digging again
		Run("click command_shovel", "mouse 300 300 0", "wait 0.5");
		Assert.Contains(new[] { "I be tired of digging!", "Yo Ho NOPE!", "Won't dig right now, no sir!", "Can't lift me shovelin' arm ONE BIT!", "Need ta rest before diggin' again!" }, Printed);
	}

	[Fact]
	public void TownShopsSellBuyHireAndKickAndTheSmithUpgradesWeapons()
	{
		NewGame();
		// the weapons merchant lists melee weapons (ShopItemData MeleeWeapon) beside ranged ones
		StandBy(Crew(p => p.STATS.ABILITY1 == "Merchant" && p.STATS.ABILITY2 == "WeaponsShop"));
		Ship.GOLD = 1000;
		Run("wait 0.5", "key Space", "wait 0.5");
		Assert.Equal("WeaponsShop", Simulation.instance.selected_shop);
		string buy = ShopButton("buy_wep_");
		Assert.NotNull(buy);
		int price = int.Parse(buy.Split('_')[3]), gold = Ship.GOLD, items = Ship.ITEMS.size;
		Run("click " + buy);
		Assert.Equal(gold - price, Ship.GOLD);
		Assert.Equal(items + 1, Ship.ITEMS.size);
		Assert.Equal("wep", Ship.ITEMS[items].category);
		// the sell list takes it back for less
		Run("click SHOP.SELL");
		string sell = ShopButton("sell_wep_" + items + "_");
		Assert.NotNull(sell);
		gold = Ship.GOLD;
		Run("click " + sell);
		Assert.Equal(items, Ship.ITEMS.size);
		Assert.True(Ship.GOLD > gold && Ship.GOLD < gold + price);
		Run("key Space", "wait 0.5");

		// the tavern: hire a pirate for his salary (not without the gold), then kick him back to the tavern
		StandBy(Crew(p => p.STATS.ABILITY1 == "Merchant" && p.STATS.ABILITY2 == "Tavern"));
		Ship.GOLD = 10;
		Run("wait 0.5", "key Space", "wait 0.5");
		string hire = ShopButton("buy_tavern_");
		int who = int.Parse(hire.Split('_')[2]), cost = int.Parse(hire.Split('_')[3]);
		Pirate hired = Ship.Crew[who];
		Run("click " + hire);
		Assert.Equal(3, hired.STATS.TEAM);
		Assert.Equal(10, Ship.GOLD);
		Ship.GOLD = 500;
		Run("click SHOP.BUY", "click " + hire);
		Assert.Equal(0, hired.STATS.TEAM);
		Assert.Equal(500 - cost, Ship.GOLD);
		Assert.DoesNotContain(IslandGenerator.instance.CurrentIsland.IslandCharacters, c => c.Name == hired.name);
		Run("click SHOP.SELL");
		Assert.NotNull(ShopButton("sell_tavern_" + who + "_"));
		Run("click " + ShopButton("sell_tavern_" + who + "_"));
		Assert.Equal(3, hired.STATS.TEAM);
		Run("key Space", "wait 0.5");

		// the weapon smith upgrades a crewman's weapon for 100 of his own money (FriendSystem), once a day
		Pirate mate = Crew(p => p.STATS.TEAM == 0 && p != Ship.Captain);
		Pirate smith = Crew(p => p.STATS.ABILITY1 == "Merchant" && p.STATS.ABILITY2.StartsWith("Weapon"));
		mate.prefab.transform.parent = null;
		mate.prefab.transform.position = smith.prefab.transform.position + new Vector3(1f, 0.8f, 0f);
		mate.STATS.TOTAL_MONEY = 250;
		int level = Engine.instance.Equips.ITEMS[mate.STATS.EQUIP1].upgradelevel;
		Run("wait 3");
		Assert.Equal(level + 1, Engine.instance.Equips.ITEMS[mate.STATS.EQUIP1].upgradelevel);
		Assert.Equal(150, mate.STATS.TOTAL_MONEY);
		Run("wait 3");
		Assert.Equal(150, mate.STATS.TOTAL_MONEY);
	}

	[Fact]
	public void CrewRosterPirateCardAndCharSheetShowTheCrew()
	{
		NewGame();
		Pirate captain = Ship.Captain, mate = Crew(p => p.STATS.TEAM == 0 && p != captain);
		// the character sheet shows the selected pirate (the captain)
		Assert.Equal(Ship.Crew[Engine.instance.selected_pirate], captain);
		CharSheet sheet = Engine.instance.CharSheet.GetComponent<CharSheet>();
		Assert.Equal(captain.name, sheet.Nimi.text);
		Assert.Equal(captain.STATS.SALARY.ToString(), sheet.STAT_TEXT_SALARY.text);
		Assert.Equal(Engine.instance.Equips.ITEMS[captain.STATS.EQUIP1].WEAPON_NAME, sheet.Equip1.text);
		captain.STATS.LIFE = captain.STATS.LIFE_MAX / 2;
		Run("wait 0.2");
		Assert.Equal(((int)captain.STATS.LIFE).ToString(), sheet.STAT_TEXT_LIFE.text);

		// a tamed animal (a pet of our team)
		Pirate pet = CheatsHandler.instance.SpawnAnimal("Chicken", captain.prefab.transform.position);
		pet.STATS.TEAM = 0;

		// the roster: one CrewSlot per crew member (animals have their own roster), named by crew index
		Run("key Space", "wait 0.5", "click PIRATE CREW", "wait 0.5");
		Transform point = PauseMenu.instance.POINT.transform;
		var slots = point.GetComponentsInChildren<CrewSlot>().Where(s => s.pirate != null).ToList();
		Assert.Equal(Ship.SIM_LOGIC.GetCrewIndexesIncCaptain(0).Count, slots.Count);
		Assert.Contains(slots, s => s.pirate == mate && s.transform.FindChild("NAME").GetComponent<UILabel>().text == mate.name.Replace(" ", "\n").ToUpper());
		Assert.DoesNotContain(slots, s => s.pirate == pet);
		// a slot opens the pirate card: numbers, equipment, passive item, salary due, training points; a point raises a stat
		int index = Ship.Crew.ToList().IndexOf(mate);
		mate.STATS.TP = 2;
		mate.STATS.EQUIP3 = 0;
		mate.STATS.MORALE = mate.STATS.MORALE_MAX / 2;
		Run("click " + PauseMenu.instance.POINT.name + "/" + index, "wait 0.5");
		Assert.True(PauseMenu.instance.ShowingPirateCard);
		Transform card = point.Cast<Transform>().Last(t => t.name == index.ToString());
		Assert.Equal(mate.name.ToUpper(), card.FindChild("name").GetComponent<UILabel>().text);
		Assert.Equal("2", card.FindChild("stat_TP/txt_value").GetComponent<UILabel>().text);
		Func<string, string> label = parent => card.GetComponentsInChildren<UILabel>().First(l => l.transform.parent.name == parent).text;
		Assert.Equal(Engine.instance.Equips.ITEMS[mate.STATS.EQUIP1].WEAPON_NAME.ToUpper(), label(index + "_1"));
		Assert.Equal(Language.GetTranslation(Engine.instance.Equips.PassiveItems[0].TAG).ToUpper(), label(index + "_3"));
		Assert.Equal(((int)(mate.STATS.SALARY * 0.5f)).ToString(), label(index + "_pay"));
		float str = mate.STATS.STR;
		Run("click " + card.GetComponentsInChildren<UIButtonMessage>().First(m => m.functionName == "TpIncrease" && m.name == "str").name, "wait 0.2");
		Assert.Equal(str + 1, mate.STATS.STR);
		Assert.Equal(1, mate.STATS.TP);

		// the animals' roster and card
		Run("click PIRATE CREW", "click PARROTS", "wait 0.5");
		int petIndex = Ship.Crew.ToList().IndexOf(pet);
		Run("click " + PauseMenu.instance.POINT.name + "/" + petIndex, "wait 0.5");
		Assert.True(PauseMenu.instance.ShowingAnimalCard);
		Assert.Equal(pet.name.ToUpper(), point.Cast<Transform>().Last(t => t.name == petIndex.ToString()).FindChild("name").GetComponent<UILabel>().text);
	}

	[Fact]
	public void CrewCardEquipsAWeaponAndAPassiveItemFromTheShipsItems()
	{
		NewGame();
		Pirate captain = Ship.Captain;
		int c = Ship.Crew.ToList().IndexOf(captain), passive = Engine.instance.Equips.PassiveItems.FindIndex(p => p.TAG == "Shark Tooth");
		Run("key BackQuote", "type give shovel", "type give shark*", "key Escape", "key Space", "wait 0.5", "click PIRATE CREW", "wait 0.5", "click PAUSE/POINT/" + c, "wait 0.5");
		// the card's weapon slot lists the weapons in store; a click on one gives it
		Func<string> item = () => STATE.instance.MeleeEquip.GetComponentsInChildren<UIButtonMessage>().Single(m => m.functionName == "FinalEquip").name;
		Run("click " + c + "_1", "wait 0.2");
		Run("click " + item(), "wait 0.2");
		Assert.Equal("Shovel", Engine.instance.Equips.ITEMS[captain.STATS.EQUIP1].WEAPON_NAME);
		Run("click " + c + "_3", "wait 0.2");
		Run("click equip_" + passive, "wait 0.2");
		Assert.Equal(passive, captain.STATS.EQUIP3);
		Transform card = PauseMenu.instance.POINT.transform.Cast<Transform>().Last(t => t.name == c.ToString());
		Assert.Equal("SHOVEL", card.FindChild(c + "_1/NAME").GetComponent<UILabel>().text);
		Assert.Equal(Language.GetTranslation(Engine.instance.Equips.PassiveItems[passive].TAG).ToUpper(), card.FindChild(c + "_3/NAME").GetComponent<UILabel>().text);
	}

	[Fact]
	public void PersonalityEventAndPirateStoryAskTheCaptain()
	{
		NewGame();
		// a "Traitor" pirate at half life in a fight asks to join; yes takes him into the crew
		Pirate traitor = Crew(p => p.STATS.TEAM == 3);
		traitor.STATS.ABILITY2 = "Traitor";
		traitor.STATS.LIFE = traitor.STATS.LIFE_MAX * 0.4f;
		traitor.STATS.TARGET = Ship.Captain;
		Run("wait 3");
		Assert.True(Printed(traitor.name + " doesnt want to die! He would like to join your crew!"));
		Run("click STORY/2", "wait 2");
		Assert.Equal(0, traitor.STATS.TEAM);
		Assert.Equal(string.Empty, traitor.STATS.ABILITY2);
		Run("click STORY/2", "wait 2");   // Close

		// a crewman asks for gold on the voyage (a random pirate story); paying costs the gold asked
		int gold = Ship.GOLD;
		STATE.instance.PirateStory(-1);
		Run("wait 3");
		string ask = game.Lines.Last(l => l.Contains(" is asking for a "));
		Run("click STORY/2", "wait 2");
		if (ask.Contains("salary")) Assert.Equal(gold, Ship.GOLD);
		else Assert.Equal(gold - int.Parse(ask.Split(new[] { " is asking for a " }, StringSplitOptions.None)[1].Split(' ')[0]), Ship.GOLD);
	}

	/// <summary>The starting town has no Wanted building: its mayor stands in for the board's keeper (the Wanted building's citizen).</summary>
	void GoToBountyBoard()
	{
		Pirate keeper = Crew(p => p.STATS.ABILITY2 == "Mayor" || p.STATS.ABILITY2 == "MissionWanted");
		keeper.STATS.ABILITY1 = "Citizen";
		keeper.STATS.ABILITY2 = "MissionWanted";
		StandBy(keeper, 0.5f);
		Run("wait 0.5");
	}

	[Fact]
	public void BountyQuestFromTheBoardToTheReward()
	{
		NewGame();
		IslandData home = IslandGenerator.instance.CurrentIsland;
		// a wild island of the same danger near the town (in case the world has none)
		IslandGenerator.instance.GenerateIsland(IslandData.IslandTypes.Jungle, home.X + 16, home.Y, false, home.Difficulty);
		GoToBountyBoard();
		Run("key Space", "wait 0.5");
		Assert.True(Printed("Wanted Dead: "));
		Run("click Yes", "wait 0.5");
		Quest quest = Assert.Single(STATE.instance.Quests);
		IslandData wild = IslandGenerator.instance.GetIsland((int)quest.BountyMapPosition.x, (int)quest.BountyMapPosition.y);
		Assert.True(wild.Difficulty == home.Difficulty && wild.IslandCharacters.Any(c => c.BountyTarget && c.Name == quest.BountyName));
		Run("click OK");

		// the target waits on that island; killed, the quest is done
		ArriveAt(wild.X / 16, wild.Y / 16);
		Pirate target = Crew(p => p.name == quest.BountyName);
		Assert.Equal(2, target.STATS.TEAM);
		target.STATS.LIFE = 0;
		Run("wait 2");
		Assert.True(quest.Completed);
		Assert.True(Printed("You killed your bounty target."));

		// back at the board, the reward is claimed
		ArriveAt(home.X / 16, home.Y / 16);
		GoToBountyBoard();
		int gold = Ship.GOLD, renown = STATE.instance.Renown;
		Run("key Space", "wait 0.5", "click OK", "wait 0.5");
		Assert.Empty(STATE.instance.Quests);
		Assert.True(Ship.GOLD > gold);
		Assert.Equal(renown + 50, STATE.instance.Renown);
	}

	[Fact]
	public void TheCaptainWalksWhereClickedOnTheIslandToTheTavernAndAChest()
	{
		NewGame();
		Pirate captain = Ship.Captain;
		Func<float> x = () => captain.prefab.transform.position.x;
		// a click on the island grapples him over; there each click on the ground walks him on (a click takes him some 6 units)
		Run("mouse world 8 -5.5 0", "wait 8");
		Assert.Equal(Engine.Locations.Island, captain.CurrentLocation);
		Action<float> walkTo = to => { for (int i = 0; i < 20 && Mathf.Abs(x() - to) > 1f; i++) Run($"mouse world {(int)Mathf.MoveTowards(x(), to, 6f)} -5.5 0", "wait 3"); };
		float before = x();
		walkTo(before + 12f);
		Assert.True(x() > before + 10f, "walked from " + before + " to " + x());
		// to the tavern keeper, near enough for the tutorial's Tavern step (in 3D), and his shop opens
		Transform keeper = IslandGenerator.instance.TavernKeeperTransform;
		walkTo(keeper.position.x);
		Assert.True(Vector3.Distance(captain.prefab.transform.position, keeper.position) < 3f);
		Run("key Space", "wait 0.5");
		Assert.Equal("Tavern", Simulation.instance.selected_shop);
		Run("key Space", "wait 0.5");
		// to a chest, opened with the interact key
		IslandTileData chest = IslandGenerator.instance.CurrentIsland.IslandTiles.First(t => t.Chest);
		walkTo(chest.Position.x);
		int gold = Ship.GOLD;
		Run("key E", "wait 2");
		Assert.True(Ship.GOLD > gold);
		// a click where there is no ground is refused
		before = x();
		Run("mouse world 300 -5.5 0", "wait 2");
		Assert.True(Printed("Captain movement - no collider under clicked position"));
		Assert.Equal(before, x());
	}

	[Fact]
	public void CrewChattingAsTheShipLeavesTheTownCanGoAshoreOnTheNextIsland()
	{
		NewGame();
		// the captain and his mate pair up to chat: their talk targets are indices into the crew, where the town's people stand first
		Assert.True(game.WaitFor(() => Ship.Captain.STATS.talk_target != -1, 30f), "no chat");
		IslandData wild = IslandGenerator.instance.Islands.Where(i => i.IslandType == IslandData.IslandTypes.RandomWild)
			.OrderBy(i => Mathf.Abs(i.X - Simulation.instance.X) + Mathf.Abs(i.Y - Simulation.instance.Y)).First();
		ArriveAt(wild.X / 16, wild.Y / 16);
		Assert.True(Engine.instance.OnGoingBattle, "its beasts begin a battle (when the crew's friendships rest)");
		// leaving the town moved the crew down the list; the captain shoots his hook over at the first order
		int before = game.Lines.Count;
		Run("mouse world 6 -4 0", "wait 3");
		Assert.Contains(game.Lines.Skip(before), l => l.Contains("Shooting hook at island!"));
		Assert.DoesNotContain(game.Lines.Skip(before), l => l.Contains("Exception"));
	}
}
