// Weather, day and night, music and sound; settings and language; the dev console and cheats.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests : GameTest
{
	Simulation Sim { get { return Simulation.instance; } }
	static GameObject Scene(string name) { return Example.Scene.Find(name); }

	/// <summary>An empty sea cell of the world map (no island, no ship), in map cells (the console's unit).</summary>
	static (int x, int y) EmptySea()
	{
		// Cells 1 to 39 on both axes, in world units of cell times 16. A cell with a ship within 1
		// unit counts as taken.
		for (int x = 1; x < 40; x++)
			for (int y = 1; y < 40; y++)
				if (IslandGenerator.instance.GetIsland(x * 16, y * 16) == null
					&& !Enumerable.Range(0, STATE.instance.SHIPS.size).Any(i => Vector2.Distance(STATE.instance.SHIPS[i].location, new Vector2(x * 16, y * 16)) < 1f))
					return (x, y);
		// Fails the test outright rather than sending the ship to an occupied cell.
		throw new InvalidOperationException("no empty sea");
	}

	[Fact]
	public void ClockTurnsDayIntoNightWithMoonNightSoundsAndANewYear()
	{
		NewGame();
		GameObject sun = Sim.Sun.gameObject, moon = Sim.Moon.gameObject;   // the scene's sun and moon
		int before = Sim.hour * 60 + Sim.minute;
		Run("wait 3");
		int now = Sim.hour * 60 + Sim.minute;
		// Adding 1440 before the modulo handles midnight. From 23:58 (1438) to 00:04 (4): (4 -
		// 1438 + 1440) % 1440 = 6.
		Assert.InRange((now - before + 1440) % 1440, 4, 8);   // 2 game minutes a second
		Assert.Equal(string.Format("{0:D2}:{1:D2}", Sim.hour, Sim.minute), Sim.TIME_LABEL.text);

		// evening into night: the moon rises, the island plays its night sounds
		Sim.hour = 20; Sim.minute = 58;
		Run("wait 2");
		Assert.Equal(EnviromentSystem.CurrentTime.Night, EnviromentSystem.CURRENT);
		Assert.True(moon.activeSelf && !sun.activeSelf);
		Assert.True(Sim.Night.activeSelf && Sim.Stars.isPlaying && !Sim.SunLight.gameObject.activeSelf);   // the scene's night lights
		Assert.True(MusicPlayer.instance.IsPlaying("night_1"));

		// the last minute of the year rolls the date over
		Sim.hour = 23; Sim.minute = 59; Sim.day = 30; Sim.month = 12; Sim.year = 3;
		Run("wait 1");
		Assert.Equal((0, 1, 1, 4), (Sim.hour, Sim.day, Sim.month, Sim.year));
		Assert.Equal("01.01.0004", Sim.DATE_LABEL.text);

		// night into morning, and a storm hides sun and moon with its sounds
		Sim.hour = 4; Sim.minute = 59;
		Run("wait 1");
		Assert.Equal(EnviromentSystem.CurrentTime.Morning, EnviromentSystem.CURRENT);
		Assert.True(sun.activeSelf && !moon.activeSelf);
		Assert.True(Sim.SunLight.gameObject.activeSelf && !Sim.Night.activeSelf && !Sim.Stars.isPlaying);
		Assert.Equal(Engine.instance.WeatherSystem.CurrentSunColor, Sim.SunLight.LightColor);   // the day's light in the weather's sun colour
		Engine.instance.WeatherSystem.SetWeather(Weather.WeatherTypes.Storm, 30f);
		Run("wait 1");
		Assert.True(!sun.activeSelf && !moon.activeSelf);
		Assert.True(MusicPlayer.instance.IsPlaying("storm"));
	}

	[Fact]
	public void FishingPirateCatchesAWildFishAtSea()
	{
		NewGame();
		var (x, y) = EmptySea();
		Run("key BackQuote", "type set worldPosition " + x + " " + y, "key Escape", "wait 1");
		Assert.False(IslandGenerator.instance.HasIsland);
		// A sea cell starts with 8 fish (wild index 1).
		Assert.Equal(8, Wild.instance.SpawnedWilds.Count(w => w != null && w.index == 1));

		// a crewman with the fishing skill and a rod goes fishing by himself
		Pirate fisher = Engine.instance.OurShipDATA.Crew.Cast<Pirate>().First(p => p.STATS.TEAM == 0 && p != Engine.instance.OurShipDATA.Captain && !Engine.instance.Pirates[p.prefab_index].animal);
		fisher.STATS.AddSkill("FISHING", 10);
		// Both the skill and its level are set for the fisher.
		fisher.STATS.ABILITIES_LV[fisher.STATS.ABILITIES.IndexOf("FISHING")] = 10;
		fisher.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, 1, 0, Engine.instance.Equips.Weapons.FindIndex(w => w.TAG == "Fishing Rod"));
		// Fish still in the water are those whose catched position is still zero.
		Func<int> fish = () => Wild.instance.SpawnedWilds.Count(w => w != null && w.index == 1 && w.catched == Vector3.zero);
		for (int i = 0; i < 60 && fish() == 8; i++) Run("wait 1");
		Assert.Equal(7, fish());
		Assert.True(Printed("FISH[-]"));
		Run("wait 2");   // the caught fish flies to the fisher and is gone
		Assert.Equal(7, Wild.instance.SpawnedWilds.Count(w => w != null && w.index == 1));
	}

	[Fact]
	public void SettingsAreKeptInPrefsAndBothLanguageButtonsSwitchOneLanguage()
	{
		// the main menu's sliders write the prefs ...
		Run("click Settings", "wait 1");
		Run("slide settings/music 0.25", "slide settings/autosave 0", "wait 0.2", "click settings/Back");
		Assert.Equal(0.25f, PlayerPrefs.GetFloat("options_music"));
		Assert.False(Engine.instance.UseAutosave);
		NewGame();
		// ... that the in-game settings window reads
		Run("click SETTINGS", "wait 0.5");
		GameObject w = Scene("SettingsWindow(Clone)");
		InGameSettingsWindow s = w.GetComponent<InGameSettingsWindow>();
		Assert.Equal(0.25f, s.MusicVolumeSlider.sliderValue);
		Assert.Equal(0f, s.AutosaveSlider.fillAmount);
		Assert.False(Engine.instance.UseAutosave);
		Run("slide SettingsWindow(Clone)/Music 0.6", "click SettingsWindow(Clone)/Autosave", "click SettingsWindow(Clone)/Vignette", "wait 0.2");
		Assert.True(Engine.instance.UseAutosave);
		Assert.False(Engine.instance.MainCamera.GetComponent<Vignetting>().enabled);
		// The prefs file stores one key, a tab and the value per entry.
		string prefs = File.ReadAllText(PlayerPrefs.FilePath);
		Assert.Contains("options_music\t0.6", prefs);
		Assert.Contains("options_autosave\t1", prefs);
		Assert.Contains("options_vignette\t0", prefs);

		// the window's language button: the same language the main menu's button sets, and the window's title translated
		UILabel title = w.transform.FindChild("Title").GetComponent<UILabel>();
		Assert.Equal("Settings", title.text);
		// The finally block restores English even when an assert fails, so later tests start from
		// it.
		try
		{
			Run("click SettingsWindow(Clone)/Language", "wait 0.2");
			Assert.Equal("Spanish", Language.CurrentLanguage);
			Assert.Equal("Spanish", Engine.instance.LIBRARY.LANGUAGE);
			Assert.Equal("Spanish", w.transform.FindChild("Language").GetComponent<UILabel>().text);
			Assert.Equal("Ajustes", title.text);
			Assert.Equal("Spanish", PlayerPrefs.GetString("PixelPiracy_CurrentLanguage"));
			Run("click SettingsWindow(Clone)/Language", "wait 0.2");
			Assert.Equal("English", Engine.instance.LIBRARY.LANGUAGE);
			Assert.Equal("Settings", title.text);
		}
		finally { Language.SetLanguage("English"); }
	}

	[Fact]
	public void DevConsoleOpensByItsKeyAndRunsTheCheats()
	{
		NewGame();
		DevConsole dc = DevConsole.instance;
		Vector3 closed = dc.ConsoleWindow.transform.position;
		Run("key BackQuote");
		Assert.True(dc.IsEnabled);
		// Opening the console shifts its window by offset; closing puts it back, as checked below.
		Assert.Equal(closed - dc.offset, dc.ConsoleWindow.transform.position);

		// spawn a hobo at the mouse
		ShipData ship = Engine.instance.OurShipDATA;
		Vector3 at = ship.Captain.prefab.transform.position + new Vector3(2f, 0f, 0f);
		int crew = ship.Crew.size;
		Run($"mouse world {at.x} {at.y}", "type spawn a hobo");
		Assert.Equal(crew + 1, ship.Crew.size);
		Pirate hobo = ship.Crew[ship.Crew.size - 1];
		Assert.Equal(new PirateData().GetPrefabIndex(PirateData.PirateTypes.Hobo), hobo.prefab_index);
		Assert.True(Vector2.Distance(hobo.prefab.transform.position, at) < 1f);

		// every skill for the captain
		Run("type give allskills");
		Assert.True(Engine.instance.SKILLS.All(k => ship.Captain.STATS.ABILITIES.Contains(k.Name)));

		// wrong input is told in the console's log, and changes nothing
		Run("type spawn a dragonfish", "type fly away");
		Assert.Contains("No animal called 'dragonfish'", dc.Log.text);
		Assert.Contains("Command not found!", dc.Log.text);
		Assert.Equal(crew + 1, ship.Crew.size);

		// sail at once to another island
		IslandData target = IslandGenerator.instance.Islands.First(i => i != IslandGenerator.instance.CurrentIsland && i.X > 0 && i.Y > 0);
		Run($"type set worldPosition {target.X / 16} {target.Y / 16}", "wait 1");
		Assert.Equal(target, IslandGenerator.instance.CurrentIsland);
		Assert.Equal((float)target.X, Sim.X);

		// epic loot from every buried chest; Escape closes the console (its input has the keys), and the captain digs
		Run("type set epicloot", "key Escape");
		Assert.True(CheatsHandler.instance.FindEpicLootWhenDigging);
		Assert.False(dc.IsEnabled);
		Assert.Equal(closed, dc.ConsoleWindow.transform.position);
		// A temporary chest with the buried-chest tag at the captain's feet; digging must destroy
		// it.
		GameObject chest = new GameObject("BuriedChest") { tag = "buriedChest" };
		chest.transform.position = ship.Captain.prefab.transform.position;
		Input.HostButtonPress("Interact");
		Run("wait 0.2");
		Assert.True(chest == null);
		Assert.True(AchievementTracker.instance.EpicTreasureFound);

		// a ship's cell: its encounter begins
		int shipId = Enumerable.Range(0, STATE.instance.SHIPS.size).First(i => STATE.instance.SHIPS[i].location.x > 16f && STATE.instance.SHIPS[i].location.y > 16f);
		Vector2 loc = STATE.instance.SHIPS[shipId].location;
		// Only lines printed after this count are searched, so earlier encounters are not counted.
		int before = game.Lines.Count;
		Run("key BackQuote", $"type set worldPosition {loc.x / 16} {loc.y / 16}", "key Escape", "wait 2");
		Assert.Equal(shipId, ShipLibrary.instance.temp_ship_encounter_id);
		Assert.Contains(game.Lines.Skip(before), l => l.Contains("Hostile Encounter!"));

		// outside a beta build F8 turns the cheats off: the key opens nothing then
		Run("key F8", "key BackQuote");
		Assert.False(Engine.instance.CheatsEnabled);
		Assert.False(dc.IsEnabled);
	}
}
