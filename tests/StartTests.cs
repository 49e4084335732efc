/*
 * Xunit tests that drive the game through GameTest's Run and NewGame helpers and check the printed
 * lines, singletons and data tables Engine has loaded. The language test clicks the language
 * button twice and expects the second click to restore the first translation.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void MainMenuComesUpWithSlotsAndData()
	{
		Assert.True(Printed("[host] main menu: New Game"));
		Assert.True(Printed("Free Data Slot"));
		Assert.NotNull(STATE.instance);
		Assert.True(MusicPlayer.instance != null);
		// the data files were read through Engine.Start
		Engine e = Engine.instance;
		Assert.True(e.Tiles.Count > 91 && e.Tiles[1].NAME == "WOOD BLOCK");
		Assert.True(e.Equips.Weapons.Count > 65 && e.Equips.RangedWeapons.Count > 15 && e.Equips.PassiveItems.Count > 131);
		Assert.True(e.Pirates.Count > 30 && e.ShopProgression.Count > 0 && e.IslandSpawns.Count > 0);
		Assert.True(e.RegularChestLootTable != null);
	}

	[Fact]
	public void LanguageButtonSwitchesTheTranslatedTexts()
	{
		string before = Language.GetTranslation("New Game");
		Run("click Language");
		// LANGUAGE is upper-cased first, so any casing of the English name fails the check.
		Assert.NotEqual("ENGLISH", Engine.instance.LIBRARY.LANGUAGE.ToUpper());
		Assert.NotEqual(before, Language.GetTranslation("New Game"));
		Run("click Language");
		Assert.Equal(before, Language.GetTranslation("New Game"));
	}
}

public class NewGameTests : GameTest
{
	[Fact]
	public void NewGameBuildsWorldShipAndCrewAndSaves()
	{
		NewGame();
		Assert.True(Printed("New game started!"));
		ShipData ship = Engine.instance.OurShipDATA;
		Assert.True(ship.Crew.size >= 2);
		Assert.False(AchievementTracker.instance.MightyPirate);   // the main menu's showcase crew, on its way out, are no crewmates
		Assert.Equal("Captain Blackbeard", ship.Captain.name);
		Assert.True(ship.ShipItems.Length > 0);
		// Passes if the world holds any ship or an island is loaded.
		Assert.True(STATE.instance.SHIPS.size > 0 || IslandGenerator.instance.CurrentIsland != null);
	}
}
