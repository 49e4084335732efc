/*
 * Answers queries about the player's ship and changes its crew and item inventory by scanning
 * Engine.instance.OurShipDATA's Crew and ITEMS lists directly, keeping no state of its own. Most
 * crew tallies filter by STATS.TEAM, usually team 0, and some filter further by GROUP, AI_GROUP or
 * the prefab's animal flag. The item helpers add a new entry only when no entry with the same
 * category and index exists, and otherwise merge amounts into the match. The shop price helpers
 * build on GetBestInt and GetBestDex.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimulationLogics
{
	/// <summary>
	/// Highest ACTUAL_DEX among team-0 members, truncated to int; the search starts from 0, so a
	/// crew with no team-0 members yields 0.
	/// </summary>
	internal int GetBestDex ()
	{
		int num = 0;
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i].STATS.TEAM == 0 && (num < Engine.instance.OurShipDATA.Crew [i].STATS.ACTUAL_DEX)) {
				num = (int)Engine.instance.OurShipDATA.Crew [i].STATS.ACTUAL_DEX;
			}
		}
		return num;
	}

	/// <summary>
	/// Every crew member targeting this pirate lets go: its attacks wait one second from now, and
	/// clearing TARGET and path leaves it to pick a new target and route.
	/// </summary>
	internal void DropTarget (Pirate target)
	{
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i] != null && Engine.instance.OurShipDATA.Crew [i].STATS.TARGET == target) {
				Engine.instance.OurShipDATA.Crew [i].STATS.AttackDelay = Time.time + 1f;
				Engine.instance.OurShipDATA.Crew [i].STATS.TARGET = null;
				Engine.instance.OurShipDATA.Crew [i].path = null;
			}
		}
	}

	/// <summary>
	/// Adds xp to every member of the given team, whatever their group.
	/// </summary>
	internal void GiveEveryoneExp (int team, int xp)
	{
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i].STATS.TEAM == team) {
				Engine.instance.OurShipDATA.Crew [i].STATS.XP += xp;
			}
		}
	}

	/// <summary>
	/// Returns the AGE of the first team-0 member in GROUP 10, or 0 when there is none.
	/// </summary>
	internal int GetCaptainLevel ()
	{
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i].STATS.TEAM == 0 && Engine.instance.OurShipDATA.Crew [i].STATS.GROUP == 10) {
				return (int)Engine.instance.OurShipDATA.Crew [i].STATS.AGE;
			}
		}
		return 0;
	}

	/// <summary>
	/// Counts team-0 members by AI_GROUP, which is a different field from the GROUP that
	/// GetClassSize counts.
	/// </summary>
	internal int GetGroupNumbers (int group)
	{
		int num = 0;
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i].STATS.TEAM == 0 && Engine.instance.OurShipDATA.Crew [i].STATS.AI_GROUP == group) {
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Returns a count rather than a bool, so callers can compare it with zero or use the number of
	/// matching ship items.
	/// </summary>
	internal int AnyTileTypesOnShip (Tile.TileTypes type)
	{
		int num = 0;
		foreach (ShipItemData current in Engine.instance.OurShipDATA.ShipItems) {
			if (current.TYPE == type) {
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// A pirate that is not in the list also yields 0, the same value as a match in the first slot.
	/// </summary>
	internal int GetPirateListIndex (Pirate pi)
	{
		int result = 0;
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i] == pi) {
				return i;
			}
		}
		return result;
	}

	/// <summary>
	/// Raises the amount of an existing category/index entry by one, or adds a new entry with
	/// amount 1; either way a passive item also posts a "+1 NAME" pickup line through
	/// Simulation.AddAccuire, with the name translated and upper-cased and the number wrapped in
	/// colour markup.
	/// </summary>
	internal void GiveItem (string category, int index)
	{
		bool flag = false;
		for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++) {
			if (Engine.instance.OurShipDATA.ITEMS [i].category == category && Engine.instance.OurShipDATA.ITEMS [i].index == index) {
				Engine.instance.OurShipDATA.ITEMS [i].amount++;
				if (category == "passive") {
					Simulation.instance.AddAccuire ("+[77FF77]" + 1 + "[-] " + Language.GetTranslation (Engine.instance.Equips.PassiveItems [index].TAG).ToUpper () + string.Empty);
				}
				flag = true;
				break;
			}
		}
		if (!flag) {
			Item item = new Item ();
			item.index = index;
			item.category = category;
			item.amount = 1;
			Engine.instance.OurShipDATA.ITEMS.Add (item);
			if (category == "passive") {
				Simulation.instance.AddAccuire ("+[77FF77]" + 1 + "[-] " + Language.GetTranslation (Engine.instance.Equips.PassiveItems [index].TAG).ToUpper () + string.Empty);
			}
		}
	}

	/// <summary>
	/// The loop has no break, so if several entries match, the last one's amount wins; the result
	/// is 0 when none match.
	/// </summary>
	internal int GetPassiveItemAmount (int index)
	{
		int result = 0;
		for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++) {
			if (Engine.instance.OurShipDATA.ITEMS [i].category == "passive" && Engine.instance.OurShipDATA.ITEMS [i].index == index) {
				result = Engine.instance.OurShipDATA.ITEMS [i].amount;
			}
		}
		return result;
	}

	/// <summary>
	/// A positive amount is added to the first matching passive entry or starts a new one. A zero
	/// or negative amount is added to the first match, and the entry is removed once it reaches 0
	/// or below: holding 3 and passing -5 leaves -2, so the entry goes. With no match, a
	/// non-positive amount changes nothing.
	/// </summary>
	internal void SetPassiveItemAmount (int index, int amount)
	{
		if (amount > 0) {
			bool flag = false;
			for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++) {
				if (Engine.instance.OurShipDATA.ITEMS [i].category == "passive" && Engine.instance.OurShipDATA.ITEMS [i].index == index) {
					Engine.instance.OurShipDATA.ITEMS [i].amount += amount;
					flag = true;
					break;
				}
			}
			if (!flag) {
				Item item = new Item ();
				item.index = index;
				item.category = "passive";
				item.amount = amount;
				Engine.instance.OurShipDATA.ITEMS.Add (item);
				return;
			}
		} else {
			for (int j = 0; j < Engine.instance.OurShipDATA.ITEMS.size; j++) {
				if (Engine.instance.OurShipDATA.ITEMS [j].category == "passive" && Engine.instance.OurShipDATA.ITEMS [j].index == index) {
					Engine.instance.OurShipDATA.ITEMS [j].amount += amount;
					if (Engine.instance.OurShipDATA.ITEMS [j].amount <= 0) {
						Engine.instance.OurShipDATA.ITEMS.RemoveAt (j);
						return;
					}
					return;
				}
			}
		}
	}

	/// <summary>
	/// Same scan as GetBestDex but over ACTUAL_INT; both shop rulesets use it.
	/// </summary>
	internal int GetBestInt ()
	{
		int num = 0;
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i].STATS.TEAM == 0 && (num < Engine.instance.OurShipDATA.Crew [i].STATS.ACTUAL_INT)) {
				num = (int)Engine.instance.OurShipDATA.Crew [i].STATS.ACTUAL_INT;
			}
		}
		return num;
	}

	/// <summary>
	/// Sums ACTUAL_LUCK, truncating each member's value to int before adding it.
	/// </summary>
	internal int GetAllLuck ()
	{
		int num = 0;
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i].STATS.TEAM == 0) {
				num += (int)Engine.instance.OurShipDATA.Crew [i].STATS.ACTUAL_LUCK;
			}
		}
		return num;
	}

	/// <summary>
	/// The index keeps being overwritten, so this returns the last team-0 member in GROUP 14, or -1
	/// when there is none.
	/// </summary>
	internal int GetQuarterINDEX ()
	{
		int result = -1;
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i].STATS.TEAM == 0 && Engine.instance.OurShipDATA.Crew [i].STATS.GROUP == 14) {
				result = i;
			}
		}
		return result;
	}

	/// <summary>
	/// Sums the AGE of team-0 members, truncating each to int.
	/// </summary>
	internal int GetCombinedLevels ()
	{
		int num = 0;
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i].STATS.TEAM == 0) {
				num += (int)Engine.instance.OurShipDATA.Crew [i].STATS.AGE;
			}
		}
		return num;
	}

	/// <summary>
	/// Totals GetSkillLV(ability) across team-0 members.
	/// </summary>
	internal int GetCombinedAbilityLevels (string ability)
	{
		int num = 0;
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i].STATS.TEAM == 0) {
				num += Engine.instance.OurShipDATA.Crew [i].STATS.GetSkillLV (ability);
			}
		}
		return num;
	}

	internal int GetCrewSize ()
	{
		int num = 0;
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i].STATS.TEAM == 0) {
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Returns Crew indexes of the team's members, leaving out GROUP 10.
	/// </summary>
	internal List<int> GetCrewIndexes (int team)
	{
		List<int> list = new List<int> ();
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i].STATS.TEAM == team && Engine.instance.OurShipDATA.Crew [i].STATS.GROUP != 10) {
				list.Add (i);
			}
		}
		return list;
	}

	/// <summary>
	/// Like the one-argument overload, but also keeps only members whose prefab in
	/// Engine.instance.Pirates has an animal flag equal to the argument.
	/// </summary>
	internal List<int> GetCrewIndexes (int team, bool animal)
	{
		List<int> list = new List<int> ();
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i].STATS.TEAM == team && Engine.instance.OurShipDATA.Crew [i].STATS.GROUP != 10 && Engine.instance.Pirates [Engine.instance.OurShipDATA.Crew [i].prefab_index].animal == animal) {
				list.Add (i);
			}
		}
		return list;
	}

	/// <summary>
	/// Keeps GROUP 10 but drops animals, so it is not a superset of GetCrewIndexes(team), which
	/// keeps animals.
	/// </summary>
	internal List<int> GetCrewIndexesIncCaptain (int team)
	{
		List<int> list = new List<int> ();
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i].STATS.TEAM == team && !Engine.instance.Pirates [Engine.instance.OurShipDATA.Crew [i].prefab_index].animal) {
				list.Add (i);
			}
		}
		return list;
	}

	/// <summary>
	/// Returns animals only, from any group.
	/// </summary>
	internal List<int> GetCrewIndexesAnimal (int team)
	{
		List<int> list = new List<int> ();
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i].STATS.TEAM == team && Engine.instance.Pirates [Engine.instance.OurShipDATA.Crew [i].prefab_index].animal) {
				list.Add (i);
			}
		}
		return list;
	}

	/// <summary>
	/// Returns members whose "FIRST MATE" skill level is above 0.
	/// </summary>
	internal List<int> GetFirstMates (int team)
	{
		List<int> list = new List<int> ();
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i].STATS.TEAM == team && Engine.instance.OurShipDATA.Crew [i].STATS.GetSkillLV ("FIRST MATE") > 0) {
				list.Add (i);
			}
		}
		return list;
	}

	/// <summary>
	/// Counts team-0 members in the given GROUP.
	/// </summary>
	internal int GetClassSize (int _class)
	{
		int num = 0;
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i].STATS.TEAM == 0 && Engine.instance.OurShipDATA.Crew [i].STATS.GROUP == _class) {
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// True when someone on another team is in GROUP 1, or when pi is on team 2 and any team-0
	/// member exists; a null pi always gives false.
	/// </summary>
	internal bool AnyEnemy (Pirate pi)
	{
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i] != null && pi != null) {
				if ((Engine.instance.OurShipDATA.Crew [i].STATS.TEAM != pi.STATS.TEAM && Engine.instance.OurShipDATA.Crew [i].STATS.GROUP == 1) || (pi.STATS.TEAM == 2 && Engine.instance.OurShipDATA.Crew [i].STATS.TEAM == 0)) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns false as soon as any member has CurrentLocation 0 or is OnHook; an empty or all-null
	/// crew counts as empty.
	/// </summary>
	internal bool OurShipEmpty ()
	{
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i] != null) {
				if ((int)Engine.instance.OurShipDATA.Crew [i].CurrentLocation == 0 || Engine.instance.OurShipDATA.Crew [i].STATS.OnHook) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Counts only AnyEnemy's first case, the other-team GROUP-1 members, so this can be 0 while
	/// AnyEnemy is true for a team-2 pirate.
	/// </summary>
	internal int AnyEnemyCount (Pirate pi)
	{
		int num = 0;
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i] != null && pi != null) {
				if (Engine.instance.OurShipDATA.Crew [i].STATS.TEAM != pi.STATS.TEAM && Engine.instance.OurShipDATA.Crew [i].STATS.GROUP == 1) {
					num++;
				}
			}
		}
		return num;
	}

	/// <summary>
	/// True if anyone is on team 1.
	/// </summary>
	internal bool AnyAllys ()
	{
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i].STATS.TEAM == 1) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Integer mean of team-0 AGE: ages 3, 4 and 6 give 13 / 3 = 4. The zero check avoids dividing
	/// by zero when there are no team-0 members.
	/// </summary>
	internal int OurAvgLevels ()
	{
		int num = 0;
		int num2 = 0;
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew [i].STATS.TEAM == 0) {
				num2 += (int)Engine.instance.OurShipDATA.Crew [i].STATS.AGE;
				num++;
			}
		}
		if (num == 0) {
			return 0;
		}
		num2 /= num;
		return num2;
	}

	/// <summary>
	/// Applies the active ruleset's discount; any other ruleset returns the price unchanged.
	/// </summary>
	internal int GetFinalShopPrice (int price)
	{
		if (Engine.CurrentRuleset == Engine.Rulesets.Classic) {
			// The integer steps run in order: a price of 250 with best INT 10 and DEX 15 gives 250
			// / 100 = 2, times 25 is 50, divided by 25 is 2, so the result is 248. Any price under
			// 100 gets no discount.
			return price - price / 100 * (this.GetBestInt () + this.GetBestDex ()) / 25;
		}
		if (Engine.CurrentRuleset == Engine.Rulesets.Balanced) {
			// Takes half a percent off per point of best INT, floors the result, then keeps it
			// between half price and 100000: a price of 1000 with INT 20 gives 900, while INT 150
			// would give 250 and is raised to 500.
			int num = Mathf.FloorToInt ((float)price - (float)price * 0.005f * (float)this.GetBestInt ());
			return Mathf.Clamp (num, price / 2, 100000);
		}
		return price;
	}

	/// <summary>
	/// Sells at a tenth of the price, floored, never under 1 or over 100000: 25 gives 2, and 5
	/// gives 0, which is raised to 1.
	/// </summary>
	internal int GetFinalShopSellPrice (int price)
	{
		int num = Mathf.FloorToInt ((float)price * 0.1f);
		return Mathf.Clamp (num, 1, 100000);
	}
}
