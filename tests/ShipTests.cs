using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShipTests : GameTest
{
	void Dump(string tag)
	{
		var e = Engine.instance;
		for (int i = 0; i < e.OurShipDATA.Crew.size; i++) { var p = e.OurShipDATA.Crew[i]; game.Print(tag + " crew " + p.name + " team " + p.STATS.TEAM + " group " + p.STATS.GROUP + " at " + p.prefab.transform.position + " " + p.CurrentLocation); }
	}
	[Fact]
	public void Explore()
	{
		NewGame();
		var e = Engine.instance;
		Dump("A");
		var cols = IslandGenerator.instance.GetComponentsInChildren<Collider>().Where(c => c.gameObject.layer == 15 || c.gameObject.layer == 11).Select(c => c.transform.position).OrderBy(p => p.x).ToList();
		game.Print("island ground " + cols.Count + ": " + string.Join(" ", cols.Take(30)));
		game.Print("island at " + IslandGenerator.instance.transform.position);
		game.Print("sel=" + e.selected_pirate + " groups " + string.Join(",", PauseMenu.instance.SelectedGroups));
		Run("key Alpha1", "key Alpha2", "key Alpha3");
		game.Print("sel=" + e.selected_pirate + " groups " + string.Join(",", PauseMenu.instance.SelectedGroups));
		Run("mouse world -5 -5 0", "wait 8");
		Dump("B");
		Run("key Escape", "wait 1", "click SHIP SYSTEM", "wait 1", "click ENGINE ShipClearAllTiles", "wait 0.5");
		game.Print("msg=" + NotificationSystem.instance.IsShowingMessage + " " + NotificationSystem.instance.Text.text);
		File.WriteAllLines("/tmp/t_ship_scratch/explore.txt", game.Lines);
	}
}
