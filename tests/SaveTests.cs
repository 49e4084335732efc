// Save, continue and load from slots; the tutorial; achievements.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
	static ShipData Ship { get { return Engine.instance.OurShipDATA; } }
	/// <summary>
	/// Re-read on each use, since continuing a game replaces the instance.
	/// </summary>
	static Simulation Sim { get { return Simulation.instance; } }

	/// <summary>New game in the given slot (as GameTest.NewGame does for slot 1).</summary>
	void NewGameIn(int slot)
	{
		Run("click New Game", "wait 1", "click customgame_slots/" + slot, "wait 1", "click Start Game", "wait 5");
		// Matches GameTest.NewGame's sequence of story clicks.
		for (int i = 0; i < 6; i++) Run("click STORY/1", "wait 3");
		Run("click STORY/2", "wait 10");
	}

	/// <summary>Our crew (name, level, group, weapon, grapple and cannon toggles) and the ship's blocks (tile, place), sorted.</summary>
	static string[] CrewAndShip()
	{
		var crew = Ship.Crew.Cast<Pirate>().Where(p => p.STATS.TEAM == 0).Select(p => p.name + " age" + p.STATS.AGE + " group" + p.STATS.GROUP + " weapon" + p.STATS.EQUIP1
			+ " grapple" + p.STATS.AI_GRAPPLE + " cannon" + p.STATS.AI_CANNON);
		// Null blocks are skipped. Depth is zeroed by Scale, so only x and y must survive the
		// save.
		var blocks = Ship.ShipItems.Where(b => b != null).Select(b => b.TILE_INDEX + "@" + Vector3.Scale(b.transform.position, new Vector3(1, 1, 0)));
		// Sorted, so crew and block order does not affect the comparison.
		return crew.Concat(blocks).OrderBy(s => s).ToArray();
	}

	/// <summary>Main menu → Continue → the slot, until the game is loaded.</summary>
	void ContinueFrom(int slot)
	{
		Run("click Continue", "wait 1", "click loadgame_slots/" + slot, "wait 1");
		// Polls up to 150 × 0.1 s = 15 s while loading or still on the menu.
		for (int i = 0; i < 150 && (STATE.instance.IsLoading || Sim.menu); i++) Run("wait 0.1");
	}

	[Fact]
	public void SavedGameContinuesFromItsSlotWithTheSameCrewAndShip()
	{
		NewGameIn(2);
		Run("wait 5");
		// a crewman's card: grapple and cannon off
		int c = Ship.Crew.ToList().FindIndex(p => p.STATS.TEAM == 0 && p != Ship.Captain);
		Run("key Space", "wait 0.5", "click PIRATE CREW", "wait 0.5", "click PAUSE/POINT/" + c, "wait 0.5", "click GRAPPLE", "click CANNON", "click PIRATE CREW", "key Space", "wait 0.5");
		// The two toggle clicks above must have set both flags to 0.
		Assert.Equal((0, 0), (Ship.Crew[c].STATS.AI_GRAPPLE, Ship.Crew[c].STATS.AI_CANNON));
		string[] before = CrewAndShip();
		// Total played seconds = saved time + seconds since this session began.
		int gold = Ship.GOLD, played = (int)(STATE.instance.played_time + Time.time - STATE.instance.this_session_played_time);
		// There must be at least ten blocks and at least two crew entries beyond them, so an empty
		// save can't pass.
		Assert.True(Ship.ShipItems.Length > 10 && before.Length > Ship.ShipItems.Length + 1);

		// the pause menu's exit saves into the slot and goes back to the main menu
		Run("key Escape", "wait 1", "click STATE ReturnToMainMenu", "wait 2");
		// Exiting this way must land on the main menu.
		Assert.True(Sim.menu);
		// Slot 2 now holds this game, while slot 1 stays free.
		Assert.Contains("Captain Blackbeard", Example.Scene.Find("loadgame_slots/2/LABEL").GetComponent<UILabel>().text);
		Assert.Contains("Free Data Slot", Example.Scene.Find("loadgame_slots/1/LABEL").GetComponent<UILabel>().text);

		Run("click Continue", "wait 1", "click loadgame_slots/1", "click loadgame_slots/Back");   // a free slot: its collider is off, the click hits nothing
		ContinueFrom(2);
		Run("wait 2");   // the main menu's showcase crew leaves
		Assert.False(Sim.menu);
		// Crew settings and block placements must come back unchanged.
		Assert.Equal(before, CrewAndShip());
		Assert.Equal("Captain Blackbeard", Ship.Captain.name);
		Assert.Equal(gold, Ship.GOLD);
		// The waits above make more than 4 seconds certain, so the next check can tell this save
		// from a fresh start.
		Assert.True(played > 4, "played " + played);
		// Allows ±1 s for the truncation above.
		Assert.InRange(STATE.instance.played_time, played - 1, played + 1);   // the save made at the exit, not the new game's
		// a continued game runs no tutorial
		Assert.Equal(TutorialMarker.TutSet.Empty, TutorialMarker.instance.CurrentTutSet);
	}

	[Fact]
	public void VoyageSavedHalfwayResumesHalfwayAndArrives()
	{
		NewGame();
		// a neighbouring island picked on the world map, and set sail
		Run("key Escape", "wait 0.5", "click WORLD MAP", "wait 0.5");
		GameObject tile = PauseMenu.instance.MapLocations.First(t => t.name.Split('_').Length == 2
			&& Mathf.Abs(int.Parse(t.name.Split('_')[0]) - Sim.X) + Mathf.Abs(int.Parse(t.name.Split('_')[1]) - Sim.Y) == 16);
		Vector3 s = Engine.instance.NGUICamera.WorldToScreenPoint(tile.transform.position);
		// The pointer moves first, then presses at the same spot.
		Run($"mouse {(int)s.x} {(int)s.y}", "wait 0.2", $"mouse {(int)s.x} {(int)s.y} 0", "wait 0.2", "click SAIL");
		Vector2 target = new Vector2(Sim.SAIL_x, Sim.SAIL_y);
		// Waits up to 200 × 0.05 s = 10 s for 40 sailing minutes.
		for (int i = 0; i < 200 && Sim.MINUTES_SAIL < 40; i++) Run("wait 0.05");
		Assert.Equal(1, Sim.SAILING);
		// no input of the game saves at sea past the voyage's start: save here as its autosave does
		int minutes = Sim.MINUTES_SAIL;
		STATE.instance.SaveGame();

		// leave without saving (the game asks), and continue
		Run("key Escape", "wait 0.5", "click STATE ReturnToMainMenu", "wait 0.5");
		// Leaving unsaved asks for confirmation first.
		Assert.True(NotificationSystem.instance.IsShowingMessage);
		Run("click YesNoMessage/Yes", "wait 2");
		ContinueFrom(1);
		Assert.Equal(1, Sim.SAILING);
		// Up to 10 minutes may pass while the game loads.
		Assert.InRange(Sim.MINUTES_SAIL, minutes, minutes + 10);
		Assert.False(IslandGenerator.instance.HasIsland);   // at sea, not back on the island left
		// Waits up to 50 × 0.2 s = 10 s to arrive.
		for (int i = 0; i < 50 && IslandGenerator.instance.CurrentIsland == null; i++) Run("wait 0.2");
		Assert.Equal(0, Sim.SAILING);
		IslandData arrived = IslandGenerator.instance.CurrentIsland;
		// The arrival must be the island the voyage was set for.
		Assert.Equal(target, new Vector2(arrived.X, arrived.Y));
	}

	[Fact]
	public void PaintedFlagAndTimeOfDayComeBackFromTheSave()
	{
		NewGame();
		// the ship builder's flag editor: a colour, then a cell of the flag symbol
		Run("key Escape", "wait 0.5", "click SHIP SYSTEM", "wait 0.5", "click ENGINE ShipEditFlag");
		Run("click Colors/Red", "click Cells/3_5", "click Colors/Yellow", "click Cells/10_20", "key Escape", "wait 0.5");
		Texture2D flag = Engine.instance.PirateFlagSymbolTexture;
		Color[] painted = flag.GetPixels();
		// The neighbouring cell (4, 5) was not painted and stays clear.
		Assert.Equal((Color.red, new Color(1f, 1f, 0f), Color.clear), (flag.GetPixel(3, 5), flag.GetPixel(10, 20), flag.GetPixel(4, 5)));
		// Minutes since midnight.
		int time = Sim.hour * 60 + Sim.minute;

		Run("key Escape", "wait 1", "click STATE ReturnToMainMenu", "wait 2");
		Assert.NotSame(flag, Engine.instance.PirateFlagSymbolTexture);   // a new scene
		ContinueFrom(1);
		Assert.Equal(painted, Engine.instance.PirateFlagSymbolTexture.GetPixels());
		// The % 1440 wraps past midnight, e.g. saved at 1435 and loaded at 5 gives (5 - 1435 +
		// 1440) % 1440 = 10.
		Assert.InRange((Sim.hour * 60 + Sim.minute - time + 1440) % 1440, 0, 20);   // the saved time of day, not a new one
	}
}

public class TutorialTests : GameTest
{
	[Fact]
	public void MarkerStepsAdvanceOnlyAsThePlayerDoesWhatTheySayAndCanBeSkipped()
	{
		// the main menu's label switches the tutorial off and on
		Run("click TutorialText");
		Assert.False(TutorialMarker.instance.IsFirstTime());
		Run("click TutorialText");
		Assert.True(TutorialMarker.instance.IsFirstTime());
		NewGame();
		TutorialMarker t = TutorialMarker.instance;
		Assert.Equal("PRESS [FFFF55]LEFT MOUSE BUTTON[-] TO MOVE YOUR CAPTAIN", t.TEXT.text);
		// waiting, or doing another step's action, doesn't advance it
		Run("wait 2", "keydown D", "wait 0.5", "keyup D", "key C", "wait 1");
		Assert.Equal(TutorialMarker.TutSet.MoveCaptain, t.CurrentTutSet);

		Run("mouse world -21 -6 0", "wait 2");
		Assert.Equal("PRESS [FFFF55]A/D[-] OR [FFFF55]W/S KEYBOARD BUTTON[-] TO MOVE CAMERA", t.TEXT.text);
		Run("keydown D", "wait 0.5", "keyup D", "wait 2");
		Assert.Equal("PRESS [FFFF55]C KEYBOARD BUTTON[-] TO FOCUS YOUR CAPTAIN", t.TEXT.text);
		Run("key C", "wait 2");
		Assert.Equal(TutorialMarker.TutSet.GrappleToIsland, t.CurrentTutSet);
		// The number of steps done is kept in PlayerPrefs.
		Assert.Equal(3, PlayerPrefs.GetInt("tutorial"));   // the steps done are kept
		Assert.Equal("true", PlayerPrefs.GetString("CameraCenter"));

		// the marker's skip text (under the pointer, left button) asks, and Yes ends the tutorial for good
		Vector3 skip = Engine.instance.MainCamera.WorldToScreenPoint(t.SKIPTEXT.transform.position);
		Run($"mouse {skip.x} {skip.y} 0", "wait 0.5");
		Assert.True(NotificationSystem.instance.IsShowingMessage);
		Run("click YesNoMessage/Yes", "wait 3");
		Assert.Equal(TutorialMarker.TutSet.Empty, t.CurrentTutSet);
		Assert.False(t.IsFirstTime());
		// A skipped tutorial is marked by a value of 1000 or more.
		Assert.True(PlayerPrefs.GetInt("tutorial") >= 1000);

		// the tutorial command opens the tutorial window at the next left click, and closes it at the one after
		Run("click command_tutorial", "mouse 300 300 0", "wait 0.5");
		// A local position of zero means the tutorial window is shown.
		Assert.Equal(Vector3.zero, Engine.instance.Tutorial.transform.localPosition);
		Run("click command_tutorial", "mouse 300 300 0", "wait 0.5");
		Assert.NotEqual(Vector3.zero, Engine.instance.Tutorial.transform.localPosition);
	}

	[Fact]
	public void TheTutorialStepsCompleteEachOnItsOwnActionToTheEnd()
	{
		NewGame();
		ShipData ship = Engine.instance.OurShipDATA;
		Pirate captain = ship.Captain;
		// The text is matched exactly as the game prints it.
		System.Func<string, bool> done = step => game.Lines.Contains("Complted Tut -> " + step);
		// on deck: move, camera, focus; the captain and the ship crew group grapple to the island
		Run("mouse world -21 -6 0", "wait 2", "keydown D", "wait 0.5", "keyup D", "wait 2", "key C", "wait 2", "mouse world 8 -5.5 0", "wait 8");
		Run("key Alpha3", "wait 2", "mouse world -19 -6 1", "wait 3", "mouse world 8 -5.5 1", "wait 8");
		Assert.True(done("GrappleToIsland") && done("CrewGroups") && done("MoveCrew") && done("GrappleCrewToIsland"));
		// to the tavern keeper (a click takes the captain some 6 units); the pause menu opens by his shop
		Transform keeper = IslandGenerator.instance.TavernKeeperTransform;
		for (int i = 0; i < 20 && !done("Tavern"); i++) Run($"mouse world {(int)Mathf.MoveTowards(captain.prefab.transform.position.x, keeper.position.x, 6f)} -5.5 0", "wait 3");
		Run("wait 7", "key Space", "wait 2");
		Assert.True(done("OtherShops") && done("OpenPauseMenu"));
		// the ship builder: a watermelon on deck (the shop's hire cards stay open beside it)
		Run("click SHIP SYSTEM", "wait 2", "click food", "wait 2", "click 23/button", "wait 0.5", "mouse world -18 -6 0", "wait 2", "click SHIP SYSTEM", "wait 2");
		Assert.True(done("SelectFood") && done("PlaceFood") && done("CloseShipMenu"));
		// the roster: the captain's card, his passive slot, and the book that a first game gives teaches him cleaning
		int c = ship.Crew.IndexOf(captain);
		Run("click PIRATE CREW", "wait 2", "click PAUSE/POINT/" + c, "wait 1", $"click {c}_3", "wait 1.5", "click equip_44", "wait 1.5", "click PIRATE CREW", "wait 2");
		Assert.True(done("SelectCaptain") && done("UnusedTP") && done("TeachSkill") && done("CloseCrewMenu"));
		// everyone back aboard: the group (right click) and the captain (left clicks)
		Run("key Space", "wait 1", "mouse world -20 -6 1");
		for (int i = 0; i < 20 && !done("AllOnBoat"); i++) Run("mouse world -17 -6 0", "wait 3");
		// the world map: a double click on the nearest island sets sail
		Run("key Space", "wait 1", "click WORLD MAP", "wait 2");
		// Skips "0_0" and picks the nearest island by Manhattan distance.
		GameObject island = PauseMenu.instance.MapLocations.Where(t => t.name.Split('_').Length == 2 && t.name != "0_0")
			.OrderBy(t => Mathf.Abs(int.Parse(t.name.Split('_')[0]) - Simulation.instance.X) + Mathf.Abs(int.Parse(t.name.Split('_')[1]) - Simulation.instance.Y)).First();
		Vector3 s = Engine.instance.NGUICamera.WorldToScreenPoint(island.transform.position);
		string at = (int)s.x + " " + (int)s.y;
		// Two presses at the same spot make the double click.
		Run("mouse " + at, "wait 0.2", "mouse " + at + " 0", "mouse " + at + " 0", "wait 3");
		Assert.True(done("OpenWorldMap") && done("SetSail"));
		// at sea the traitor turns on us
		Pirate traitor = ship.Crew.Cast<Pirate>().Single(p => p.STATS.ABILITY2 == "TutorialTraitor");
		Assert.False(done("Traitor"));
		Run("wait 1");
		// Team 2: the traitor has turned hostile.
		Assert.Equal(2, traitor.STATS.TEAM);
		// the captain's attack order ends him, and the tutorial's first part is done
		for (int i = 0; i < 10 && ship.Crew.Contains(traitor); i++) Run($"mouse world {(int)traitor.prefab.transform.position.x} -6 0", "wait 2");
		Run("wait 3");
		Assert.True(done("Traitor") && done("partonedone"));
	}
}

public class AchievementTests : GameTest
{
	[Fact]
	public void AchievementsCountAndPersistAcrossARestart()
	{
		NewGame();
		AchievementTracker a = AchievementTracker.instance;
		int x = (int)Simulation.instance.X / 16, y = (int)Simulation.instance.Y / 16;
		// two voyages (the console's: sail at once to the same place)
		Run("key BackQuote", $"type set worldPosition {x} {y}", "wait 1", $"type set worldPosition {x} {y}", "key Escape", "wait 1");
		Assert.Equal(2, a.SailedCount);
		Assert.True(a.IsAchieved("Sailed_1") && !a.IsAchieved("Sailed_100"));
		// An achievement is announced only once, however often it is earned.
		Assert.Equal(1, game.Lines.Count(l => l == "Achievement: Sailed_1"));   // marked once

		// quit from the main menu, and start the game again in the same place
		Run("key Escape", "wait 1", "click STATE ReturnToMainMenu", "wait 2", "click Quit", "wait 1");
		Assert.True(game.Quit);
		// The user data folder is two levels above the PlayerPrefs file.
		string userData = Path.GetDirectoryName(Path.GetDirectoryName(PlayerPrefs.FilePath));
		Example.Game.Start(userData, TextWriter.Null);
		// A restart makes a new tracker, so the counts must come from saved data.
		Assert.NotSame(a, AchievementTracker.instance);
		Assert.Equal(2, AchievementTracker.instance.SailedCount);
		Assert.True(AchievementTracker.instance.IsAchieved("Sailed_1"));
	}
}
