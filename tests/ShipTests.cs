// Ship building (and the yes/no box through the builder's "clear all"), world map and sailing, and enemy ships.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShipTests : GameTest
{
	static Simulation Sim { get { return Simulation.instance; } }
	static ShipData Ship { get { return Engine.instance.OurShipDATA; } }

	static int Stock(int tile)
	{
		// A tile index absent from the store reads as 0, the same as a stack that was used up.
		for (int i = 0; i < Ship.ITEMS.size; i++) if (Ship.ITEMS[i].category == "tiles" && Ship.ITEMS[i].index == tile) return Ship.ITEMS[i].amount;
		return 0;
	}

	static Transform TileAt(string name) { return Ship.transform.FindChild(name); }

	/// <summary>Map cells from the ship to a world map tile ("X_Y" an island, "X_Y_crew..." a ship); -1 for the others.</summary>
	static int Cells(GameObject tile)
	{
		// A tile name is "X_Y" or "X_Y_..."; only the first two parts are read.
		string[] p = tile.name.Split('_');
		// Names that do not start with two integers, and the 0_0 tile, give -1, so Island and
		// Hostile both reject them.
		if (p.Length < 2 || !int.TryParse(p[0], out int x) || !int.TryParse(p[1], out int y) || x == 0 && y == 0) return -1;
		// Manhattan distance in world units, 16 to a map cell. With the ship at (16,16), tile
		// "48_32" gives 32 + 16 = 48, which is 3 cells.
		return (int)(Mathf.Abs(x - Sim.X) + Mathf.Abs(y - Sim.Y)) / 16;
	}

	/// <summary>
	/// Exactly two name parts means an island, and distance above 0 leaves out the cell the ship is
	/// on.
	/// </summary>
	static bool Island(GameObject tile) { return Cells(tile) > 0 && tile.name.Split('_').Length == 2; }
	static bool Hostile(GameObject tile) { return Cells(tile) > 0 && !Island(tile) && !tile.name.Contains("Legendary") && !tile.name.Contains("Event"); }

	/// <summary>Opens the world map from the pause menu and clicks the first tile that fits, where the player sees it.</summary>
	void PickOnWorldMap(Func<GameObject, bool> which)
	{
		Run("key Escape", "wait 0.5", "click WORLD MAP", "wait 0.5");
		// First throws when no tile fits, so the test fails here rather than clicking somewhere
		// else.
		GameObject tile = PauseMenu.instance.MapLocations.First(which);
		Vector3 s = Engine.instance.NGUICamera.WorldToScreenPoint(tile.transform.position);
		// Invariant culture keeps '.' as the decimal separator in the command text.
		string at = s.x.ToString(CultureInfo.InvariantCulture) + " " + s.y.ToString(CultureInfo.InvariantCulture);
		Run("mouse " + at, "wait 0.2", "mouse " + at + " 0", "wait 0.2");
	}

	void SetSail()
	{
		Run("click SAIL");
		// Waits up to 5 s for sailing to start but does not fail; callers assert on SAILING.
		for (int i = 0; i < 10 && Sim.SAILING == 0; i++) Run("wait 0.5");
	}

	[Fact]
	public void ShipBuilderPlacesRotatesAndRemovesTilesAndShowsTheFlagEditor()
	{
		NewGame();
		Engine e = Engine.instance;
		const int melon = 23;   // the starting food: three watermelons
		Assert.Equal(3, Stock(melon));
		Run("key Escape", "wait 0.5", "click SHIP SYSTEM", "wait 0.5");
		Assert.Empty(STATE.instance.ShipItemsList);   // the hull page: no hull tiles in store
		// Button 23 is the melon's index, so the brush takes that tile.
		Run("click ShipSystemPanel/food", "click 23/button");
		Assert.Equal(melon, e.tile_index);

		// placed on deck (it needs a block below), taken from the store
		Run("mouse world -18 -6 0", "mouse world -19 -6 0", "mouse world -24 -6 0");
		Assert.Equal(melon, TileAt("-18_-6_0").GetComponent<ShipItemData>().TILE_INDEX);
		Assert.NotNull(TileAt("-19_-6_0"));
		Assert.Null(TileAt("-24_-6_0"));
		// The -24 click lands where nothing is below it, so nothing is placed and the message is
		// printed.
		Assert.True(Printed("cant float"));
		// 3 in store minus the 2 placed at -18 and -19 leaves 1.
		Assert.Equal(1, Stock(melon));
		Assert.Equal("1", Example.Scene.Find("23/Label").GetComponent<UILabel>().text);

		// a click on a placed item turns it around
		Run("mouse world -18 -6 0");
		// Compared to one decimal place, since a float angle need not come out at exactly 180.
		Assert.Equal(180f, TileAt("-18_-6_0").eulerAngles.y, 1);
		Assert.Equal(1, Stock(melon));

		// the last one placed empties the store and the brush
		Run("mouse world -20 -6 0", "mouse world -21 -6 0");
		Assert.NotNull(TileAt("-20_-6_0"));
		// When the stock reaches 0 the brush index falls to 0 as well, so the -21 click places
		// nothing.
		Assert.Equal((0, 0), (Stock(melon), e.tile_index));
		Assert.Null(TileAt("-21_-6_0"));
		Assert.Empty(STATE.instance.ShipItemsList);

		// right click takes it back into the store
		Run("mouse world -18 -6 1", "wait 0.1");
		Assert.Null(TileAt("-18_-6_0"));
		Assert.Equal(1, Stock(melon));

		// the flag editor opens and closes from the builder, and another page closes it
		Run("click EDIT FLAG");
		Assert.Equal(FlagEditor.FlagEditorState.SHOWING, FlagEditor.instance.State);
		Run("click EDIT FLAG");
		Assert.Equal(FlagEditor.FlagEditorState.HIDING, FlagEditor.instance.State);
		// Opening another builder page must hide the editor.
		Run("click EDIT FLAG", "click ShipSystemPanel/hull");
		Assert.Equal(FlagEditor.FlagEditorState.HIDING, FlagEditor.instance.State);

		// out of the builder, clicks build nothing
		Run("key Escape", "wait 1", "click 23/button", "mouse world -18 -6 0");
		Assert.Null(TileAt("-18_-6_0"));
	}

	[Fact]
	public void ClearingTheShipAsksFirstAndActsOnYesOnly()
	{
		NewGame();
		Assert.True(Printed("[ENGINE/ship_hp] 100%"));   // hull HP over the ship's blocks
		// Tile index 1 is the wood block, the only kind counted back into the store at the end.
		int tiles = Ship.GetComponentsInChildren<ShipItemData>().Length, blocks = Ship.ShipItems.Count(t => t.TILE_INDEX == 1);
		NotificationSystem box = NotificationSystem.instance;

		// with the crew aboard the builder only explains
		Run("key Escape", "wait 0.5", "click SHIP SYSTEM", "wait 0.5", "click CLEAR ALL");
		Assert.True(box.IsShowingMessage && box.OK.gameObject.activeSelf);
		Assert.Contains("Empty your ship", box.Text.text);
		Run("click OKMessage/OK");
		Assert.False(box.IsShowingMessage);
		Assert.Equal(tiles, Ship.GetComponentsInChildren<ShipItemData>().Length);

		// everyone ashore (the crew group and the captain grapple over): now it asks, and No keeps the ship
		Run("key Escape", "wait 1", "key Alpha3", "mouse world 8 -5.5 1", "mouse world 6 -5.5 0");
		// Waits up to 20 s until every team-0 pirate is on the island; the box that follows proves
		// they got there.
		for (int i = 0; i < 20 && Ship.Crew.Cast<Pirate>().Any(p => p.STATS.TEAM == 0 && p.CurrentLocation != Engine.Locations.Island); i++) Run("wait 1");
		Run("key Escape", "wait 0.5", "click SHIP SYSTEM", "wait 0.5", "click CLEAR ALL");
		Assert.True(box.IsShowingMessage && box.YesNo.gameObject.activeSelf);
		Assert.Contains("clear the entire ship", box.Text.text);
		Run("click YesNoMessage/No", "wait 0.1");
		Assert.False(box.IsShowingMessage);
		Assert.Equal(tiles, Ship.GetComponentsInChildren<ShipItemData>().Length);

		// Yes takes every tile back into the store
		int stock = Stock(1);
		Run("click CLEAR ALL", "click YesNoMessage/Yes", "wait 0.1");
		Assert.False(box.IsShowingMessage);
		Assert.Empty(Ship.GetComponentsInChildren<ShipItemData>());
		Assert.Equal(stock + blocks, Stock(1));
		Run("key Escape", "wait 1");
		// With no blocks left, the hull HP has nothing to count.
		Assert.Equal("0%", Sim.ship_hp.text);
	}

	[Fact]
	public void WorldMapDestinationSailsThereAndArrives()
	{
		NewGame();
		IslandData home = IslandGenerator.instance.CurrentIsland;
		Assert.Contains(Ship.Crew.Cast<Pirate>(), p => p.STATS.TEAM != 0);   // the town's people

		// no destination yet: the captain says so and we stay
		Run("key Escape", "wait 0.5", "click WORLD MAP", "wait 0.5", "click SAIL", "wait 1");
		Assert.True(Printed("Pick a destination on the world map first"));
		Assert.Equal(0, Sim.SAILING);
		Run("wait 2");   // the sail order has a cooldown

		// A one-cell hop keeps the voyage short enough for the 30 s arrival loop below.
		PickOnWorldMap(t => Island(t) && Cells(t) == 1);
		IslandData target = IslandGenerator.instance.GetIsland((int)Sim.SAIL_x, (int)Sim.SAIL_y);
		Assert.NotNull(target);
		// For a one-cell hop the path holds only the start and the target, both as "X_Y".
		Assert.Equal(new[] { home.X + "_" + home.Y, target.X + "_" + target.Y }, Sim.SAIL_PATH);
		SetSail();
		Assert.True(Sim.SAILING > 0 && !IslandGenerator.instance.HasIsland);
		Assert.DoesNotContain(Ship.Crew.Cast<Pirate>(), p => p.STATS.TEAM != 0);   // left behind
		Assert.Equal(2, Ship.Crew.size);
		Run("wait 2");
		Assert.InRange(Sim.MINUTES_SAIL, 1, 99);
		// The label shows the sailing minutes minus one, as a percent.
		Assert.Equal((Sim.MINUTES_SAIL - 1) + "%", PauseMenu.instance.SAILPERCENT.text);

		for (int i = 0; i < 30 && IslandGenerator.instance.CurrentIsland != target; i++) Run("wait 1");
		Assert.Equal(target, IslandGenerator.instance.CurrentIsland);
		Assert.True(IslandGenerator.instance.HasIsland);
		// On arrival the ship sits on the island's world coordinates and SAILING is back to 0.
		Assert.Equal(((float)target.X, (float)target.Y, 0), (Sim.X, Sim.Y, Sim.SAILING));
	}

	[Fact]
	public void EncounterShipIsBuiltBoardedAndPlundered()
	{
		NewGame();
		Run("key BackQuote", "type set godlike", "key Escape");   // a captain strong enough to win alone

		// sail to the nearest hostile ship and engage it
		PickOnWorldMap(t => Hostile(t) && Cells(t) == PauseMenu.instance.MapLocations.Where(Hostile).Min(Cells));
		Run("click SAIL");
		StoryWriter story = STATE.instance.story;
		// Waits up to 40 s for the encounter's story to offer "Engage them!" as its second answer.
		for (int i = 0; i < 40 && story.answer2.text != "Engage them!"; i++) Run("wait 1");
		Assert.True(Printed("Hostile Encounter!"));
		Run("click STORY/2", "wait 2");

		// the ship from the library's layouts: deck, cannons, and its crew with a captain
		ShipLibrary lib = ShipLibrary.instance;
		Assert.NotNull(IslandGenerator.instance.transform.Find("ShipCore(Clone)"));
		Assert.Contains(lib.ITEMS, t => t.TYPE == Tile.TileTypes.Block);
		Assert.Contains(lib.ITEMS, t => t.TYPE == Tile.TileTypes.Cannon);
		Pirate[] enemies = Ship.Crew.Cast<Pirate>().Where(p => p.STATS.TEAM == 2).ToArray();
		Assert.NotEmpty(enemies);
		Assert.All(enemies, p => Assert.Equal(Engine.Locations.EnemyShip, p.CurrentLocation));
		Assert.Single(enemies, p => p.name.StartsWith("Captain "));
		// each at the level the library drew for him (printed as it spawns him)
		int[] levels = game.Lines.Where(l => l.StartsWith("Spawning Pirate with Level (")).Select(l => int.Parse(l.Split('(', ')')[1])).ToArray();
		// Both sides are sorted, because spawn order need not match crew order.
		Assert.Equal(levels.OrderBy(l => l), enemies.Select(p => (int)p.STATS.AGE).OrderBy(l => l));
		// x of the first foe, at deck height -5, left button.
		string foe = enemies[0].prefab.transform.position.x.ToString(CultureInfo.InvariantCulture) + " -5 0";

		// no grappling over during the boarding phase; after it the captain boards and wins
		for (int i = 0; i < 10 && story.writing; i++) Run("wait 0.5");
		Run("mouse world " + foe, "wait 1");
		Assert.True(Printed("not in boarding range yet"));
		Assert.Equal(Engine.Locations.PlayerShip, Ship.Captain.CurrentLocation);
		// Waits out the boarding block; a grapple before its end is refused, as checked above.
		for (int i = 0; i < 40 && lib.GrappleHookBlockTimeEnd > Time.time; i++) Run("wait 1");
		// their gunners' hits stagger him, and a staggered captain drops the order: click again; then each foe left
		for (int i = 0; i < 3 && Ship.Captain.CurrentLocation == Engine.Locations.PlayerShip && Ship.Captain.STATE != "HOOK"; i++) Run("mouse world " + foe, "wait 2");
		// Attacks the remaining foes one at a time, 3 s each, for at most 20 rounds.
		for (int i = 0; i < 20 && Ship.Crew.Cast<Pirate>().Any(p => p.STATS.TEAM == 2); i++)
			Run("mouse world " + Ship.Crew.Cast<Pirate>().First(p => p.STATS.TEAM == 2).prefab.transform.position.x.ToString(CultureInfo.InvariantCulture) + " -5 0", "wait 3");
		Assert.DoesNotContain(Ship.Crew.Cast<Pirate>(), p => p.STATS.TEAM == 2);
		Assert.Equal(Engine.Locations.EnemyShip, Ship.Captain.CurrentLocation);

		// back aboard: capture asks (No keeps things as they are), plunder takes the spoils
		Run("mouse world -20 -6 0");
		// The captain counts as back aboard once his prefab is parented to our ship again.
		for (int i = 0; i < 20 && Ship.Captain.prefab.transform.parent != Ship.transform; i++) Run("wait 1");
		int renown = STATE.instance.Renown;
		Run("click RADIAL OPEN CAPTURE", "wait 0.5");
		Assert.Contains("capture enemy ship", NotificationSystem.instance.Text.text);
		Run("click YesNoMessage/No", "wait 1");
		Assert.NotEmpty(lib.ITEMS);
		// Kept so that, after sailing on, these objects can be checked for destruction.
		GameObject[] wreck = lib.ITEMS.Select(t => t.gameObject).ToArray();
		Run("click RADIAL OPEN PLUNDER", "wait 1");
		Assert.Empty(lib.ITEMS);
		Assert.True(STATE.instance.Renown > renown);

		// sailing on leaves the plundered ship behind: it is gone from the scene
		PickOnWorldMap(Island);
		SetSail();
		Assert.True(Sim.SAILING > 0);
		Assert.Null(IslandGenerator.instance.transform.Find("ShipCore(Clone)"));
		// Unity's overloaded == reports destroyed objects as null.
		Assert.All(wreck, t => Assert.True(t == null));
		// -1 marks that no ship encounter is in progress.
		Assert.Equal(-1, lib.SHIP_ENCOUNTER_ID);
	}

	[Fact]
	public void AThrownTomahawkFliesToTheFoeAndHurtsIt()
	{
		NewGame();
		Pirate captain = Ship.Captain;
		captain.STATS.EQUIP2 = Engine.instance.Equips.GenerateWeapon(false, 1, 0, Engine.instance.Equips.RangedWeapons.FindIndex(w => w.TAG == "Tomahawk"));
		captain.STATS.AttackDelay = Time.time + 60f;   // his sword held back: only the thrown one hurts
		float[] deck = Ship.ShipItems.Where(t => t.TYPE == Tile.TileTypes.Block).Select(t => t.transform.position.x).ToArray();
		// Picks a point one unit inside the deck end farther from the captain. With the deck from
		// -24 to -14 and the captain at -17, that is -23.
		float x = captain.prefab.transform.position.x > (deck.Min() + deck.Max()) / 2 ? deck.Min() + 1 : deck.Max() - 1;   // across the deck
		// The console spawns at the mouse, so the pointer moves there first.
		Run(string.Format(CultureInfo.InvariantCulture, "mouse world {0} -5.5", x), "key BackQuote", "type spawn animal PirateMale", "key Escape");
		// The newly spawned pirate is the last crew member.
		Pirate foe = Ship.Crew.ToArray().Last();
		float life = foe.STATS.LIFE;
		Run(string.Format(CultureInfo.InvariantCulture, "mouse world {0} -5.5 0", x));
		for (int i = 0; i < 10 && foe.STATS.LIFE >= life; i++) Run("wait 0.2");
		Assert.True(foe.STATS.LIFE < life, "the foe was not hit");
	}

	[Fact]
	public void OurGunnerHitsTheEnemyShipAndItsGunnersFireBack()
	{
		NewGame();
		Pirate gunner = Ship.Captain;   // selected, he doesn't stop to chat on his way to the cannon
		gunner.STATS.AI_GROUP = 1;
		gunner.STATS.AddSkill("CANNON MASTERY", 5);
		Run("key BackQuote", "type give tile basic cannon 1", "type give tile bombs 1", "key Escape");
		Run("key Escape", "wait 0.5", "click SHIP SYSTEM", "wait 0.5", "click ENGINE ShipCategorySet special", "click 5/button", "mouse world -17 -6 0",
			"click 15/button", "mouse world -19 -6 0", "key Escape", "wait 1");
		// The cannon went to -17 and the bombs to -19 in the builder above.
		TileAt("-17_-6_0").GetComponent<ShipItemData>().DATA1 = 1;   // loaded
		TileAt("-19_-6_0").GetComponent<ShipItemData>().DATA1 = 40;   // bombs to last until a block of theirs breaks

		PickOnWorldMap(t => Hostile(t) && Cells(t) == PauseMenu.instance.MapLocations.Where(Hostile).Min(Cells));
		Run("click SAIL");
		for (int i = 0; i < 40 && STATE.instance.story.answer2.text != "Engage them!"; i++) Run("wait 1");
		Run("click STORY/2", "wait 2");
		ShipLibrary.instance.GrappleHookBlockTimeEnd = Time.time + 200f;   // a cannon duel that lasts: nobody boards, nobody dies
		foreach (Pirate p in Ship.Crew.ToArray().Where(p => p != null)) { p.STATS.LIFE = p.STATS.LIFE_MAX = 100000; p.STATS.EQUIP3 = 122; }   // Thor's undies: no cannon damage
		// Hull strength is the sum of DATA1 over block tiles; null entries are skipped.
		Func<ShipItemData[], int> hull = items => items.Where(t => t != null && t.TYPE == Tile.TileTypes.Block).Sum(t => t.DATA1);
		int theirs = hull(ShipLibrary.instance.ITEMS_ARRAY), ours = hull(Ship.ShipItems);
		// Runs until both hulls have lost strength, or for at most 30 s.
		for (int i = 0; i < 30 && (hull(ShipLibrary.instance.ITEMS_ARRAY) == theirs || hull(Ship.ShipItems) == ours); i++) Run("wait 1");
		Assert.True(hull(ShipLibrary.instance.ITEMS_ARRAY) < theirs, "our ball never hit their hull");
		Assert.True(hull(Ship.ShipItems) < ours, "their gunners never hit ours");   // they arm from their bombs and fire

		// a block of theirs broken (on the "destroyed" layer) is not taken for our ship's edge: he loads from the bombs and fires on
		for (int i = 0; i < 60 && !ShipLibrary.instance.ITEMS_ARRAY.Any(t => t != null && t.TILE_INDEX == 48); i++) Run("wait 1");
		Run("wait 6");
		// A new baseline, so only hits after the break count.
		theirs = hull(ShipLibrary.instance.ITEMS_ARRAY);
		for (int i = 0; i < 30 && hull(ShipLibrary.instance.ITEMS_ARRAY) == theirs; i++) Run("wait 1");
		Assert.True(hull(ShipLibrary.instance.ITEMS_ARRAY) < theirs, "our gunner stopped once a block of theirs broke");
	}
}
