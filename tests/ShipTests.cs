// Jobs 7 (ship building), 8 (world map and sailing) and 10 (enemy ships).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShipTests : GameTest
{
	static Simulation Sim { get { return Simulation.instance; } }
	static ShipData Ship { get { return Engine.instance.OurShipDATA; } }

	/// <summary>Opens the world map from the pause menu and clicks the map tile named so (as the player sees and clicks it).</summary>
	void PickOnWorldMap(Func<GameObject, bool> which)
	{
		Run("key Escape", "wait 0.5", "click WORLD MAP", "wait 0.5");
		GameObject tile = PauseMenu.instance.MapLocations.First(which);
		Vector3 s = Engine.instance.NGUICamera.WorldToScreenPoint(tile.transform.position);
		string at = s.x.ToString(CultureInfo.InvariantCulture) + " " + s.y.ToString(CultureInfo.InvariantCulture);
		Run("mouse " + at, "wait 0.2", "mouse " + at + " 0", "wait 0.2");
	}

	static bool Cell(GameObject tile, out int x, out int y)
	{
		string[] p = tile.name.Split('_');
		x = y = 0;
		return p.Length >= 2 && int.TryParse(p[0], out x) && int.TryParse(p[1], out y) && (x != 0 || y != 0);
	}

	/// <summary>A map tile one cell from the ship: an island (tile named "X_Y") or a ship (named "X_Y_crew").</summary>
	static bool Next(GameObject tile, bool ship)
	{
		return Cell(tile, out int x, out int y) && Mathf.Abs(x - Sim.X) + Mathf.Abs(y - Sim.Y) == 16 && (tile.name.Split('_').Length > 2) == ship;
	}

	[Fact]
	public void WorldMapDestinationSailsThereAndArrives()
	{
		try { Sail1(); } finally { File.WriteAllLines("/tmp/t_ship_scratch/explore.txt", game.Lines); }
	}
	void Sail1()
	{
		NewGame();
		IslandData home = IslandGenerator.instance.CurrentIsland;
		Assert.Contains(Ship.Crew.Cast<Pirate>(), p => p.STATS.TEAM != 0);   // the town's people

		// no destination yet: the captain says so and we stay
		Run("key Escape", "wait 0.5", "click WORLD MAP", "wait 0.5", "click SAIL", "wait 1");
		Assert.True(Printed("Pick a destination on the world map first"));
		Assert.Equal(0, Sim.SAILING);
		Run("wait 2");   // the sail order has a cooldown

		PickOnWorldMap(t => Next(t, false));
		IslandData target = IslandGenerator.instance.GetIsland((int)Sim.SAIL_x, (int)Sim.SAIL_y);
		Assert.NotNull(target);
		Assert.Equal(new[] { home.X + "_" + home.Y, target.X + "_" + target.Y }, Sim.SAIL_PATH);
		Run("click SAIL");
		for (int i = 0; i < 10 && Sim.SAILING == 0; i++) Run("wait 0.5");
		Assert.True(Sim.SAILING > 0 && !IslandGenerator.instance.HasIsland);
		Assert.DoesNotContain(Ship.Crew.Cast<Pirate>(), p => p.STATS.TEAM != 0);   // left behind
		Assert.Equal(2, Ship.Crew.size);

		for (int i = 0; i < 30 && IslandGenerator.instance.CurrentIsland != target; i++) Run("wait 1");
		Assert.Equal(target, IslandGenerator.instance.CurrentIsland);
		Assert.True(IslandGenerator.instance.HasIsland);
		Assert.Equal(((float)target.X, (float)target.Y, 0), (Sim.X, Sim.Y, Sim.SAILING));
		Assert.True(Printed("[PAUSEMENU/SAILPERCENT] 5"));
	}

	[Fact]
	public void EncounterShipIsBuiltBoardedAndPlundered()
	{
		try { Enc1(); } finally { File.WriteAllLines("/tmp/t_ship_scratch/explore2.txt", game.Lines); }
	}
	void Enc1()
	{
		NewGame();
		Run("key BackQuote", "type set godlike", "key Escape");
		// the nearest ship on the map: sail there and engage it
		PickOnWorldMap(t => t.name.Split('_').Length > 2 && !t.name.Contains("Legendary") && !t.name.Contains("Event") && Cell(t, out int x, out int y)
			&& Mathf.Abs(x - Sim.X) + Mathf.Abs(y - Sim.Y) == PauseMenu.instance.MapLocations.Where(m => m.name.Split('_').Length > 2 && !m.name.Contains("Legendary") && !m.name.Contains("Event"))
				.Min(m => Cell(m, out int mx, out int my) ? Mathf.Abs(mx - Sim.X) + Mathf.Abs(my - Sim.Y) : 9999));
		Run("click SAIL");
		StoryWriter story = STATE.instance.story;
		for (int i = 0; i < 40 && story.answer2.text != "Engage them!"; i++) Run("wait 1");
		Assert.True(Printed("Hostile Encounter!"));
		Run("click STORY/2", "wait 2");

		ShipLibrary lib = ShipLibrary.instance;
		Transform core = IslandGenerator.instance.transform.Find("ShipCore(Clone)");
		Assert.NotNull(core);
		Assert.Contains(lib.ITEMS, t => t.TYPE == Tile.TileTypes.Block);
		Assert.Contains(lib.ITEMS, t => t.TYPE == Tile.TileTypes.Cannon);
		Pirate[] enemies = Ship.Crew.Cast<Pirate>().Where(p => p.STATS.TEAM == 2).ToArray();
		Assert.NotEmpty(enemies);
		Assert.All(enemies, p => Assert.Equal(Engine.Locations.EnemyShip, p.CurrentLocation));
		Assert.StartsWith("Captain ", enemies[0].name);
		game.Print("DBG enemies " + string.Join(",", enemies.Select(p => p.name + " " + p.prefab.transform.position)) + " tiles " + lib.ITEMS.Count + " core " + core.position);
		float x0 = enemies[0].prefab.transform.position.x;
		game.Print("DBG fader " + STATE.instance.FaderTweener.alpha + " ts " + Time.timeScale + " sel " + Engine.instance.selected_pirate + " input " + Engine.instance.PlayerInputEnabled + " menu " + Sim.menu + " pause " + Sim.pause + " radial " + Engine.instance.RadialOverlay.transform.position + " opens " + Engine.instance.Opens() + " col " + (Engine.instance.collidedobject == null ? "null" : Engine.instance.collidedobject.name + "/" + Engine.instance.collidedobject.layer) + " igmenu " + IslandGenerator.instance.menu + " writing " + STATE.instance.story.writing + " faderEn " + STATE.instance.FaderTweener.enabled);

		// no grappling over during the boarding phase; then the captain boards and fights
		Run("mouse world " + x0.ToString(CultureInfo.InvariantCulture) + " -5 0", "wait 1");
		Assert.True(Printed("not in boarding range yet"));
		Assert.Equal(Engine.Locations.PlayerShip, Ship.Captain.CurrentLocation);
		for (int i = 0; i < 40 && lib.GrappleHookBlockTimeEnd > Time.time; i++) Run("wait 1");
		Run("mouse world " + x0.ToString(CultureInfo.InvariantCulture) + " -5 0");
		for (int i = 0; i < 60 && Ship.Crew.Cast<Pirate>().Any(p => p.STATS.TEAM == 2); i++) Run("wait 1");
		game.Print("DBG after fight captain at " + Ship.Captain.CurrentLocation + " life " + Ship.Captain.STATS.LIFE);
		Assert.DoesNotContain(Ship.Crew.Cast<Pirate>(), p => p.STATS.TEAM == 2);
		Assert.Equal(Engine.Locations.EnemyShip, Ship.Captain.CurrentLocation);

		// back home, then capture? no: plunder
		Run("mouse world -20 -6 0");
		for (int i = 0; i < 20 && Ship.Captain.prefab.transform.parent != Ship.transform; i++) Run("wait 1");
		int renown = STATE.instance.Renown;
		Run("click RADIAL OPEN CAPTURE", "wait 0.5");
		Assert.True(NotificationSystem.instance.IsShowingMessage);
		Run("click YesNoMessage/No", "wait 1");
		Assert.NotEmpty(lib.ITEMS);
		Run("click RADIAL OPEN PLUNDER", "wait 1");
		Assert.Empty(lib.ITEMS);
		Assert.True(STATE.instance.Renown > renown);
		game.Print("DBG plundered renown " + renown + " -> " + STATE.instance.Renown + " gold " + Ship.GOLD);
	}
}
