using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShipTests : GameTest
{
	[Fact]
	public void Explore()
	{
		NewGame();
		var e = Engine.instance; var sim = Simulation.instance; var pm = PauseMenu.instance;
		game.Print("at " + sim.X + "," + sim.Y + " island " + IslandGenerator.instance.CurrentIsland.X + "," + IslandGenerator.instance.CurrentIsland.Y);
		game.Print("islands: " + string.Join(" ", IslandGenerator.instance.Islands.Select(i => i.X + "_" + i.Y + ":" + i.IslandType)));
		game.Print("ships: " + string.Join(" ", Enumerable.Range(0, STATE.instance.SHIPS.size).Select(i => STATE.instance.SHIPS[i].location + ":" + STATE.instance.SHIPS[i].dificulty)));
		Run("key Escape", "wait 1", "click WORLD MAP", "wait 1");
		game.Print("menu=" + pm.menu + " locs " + pm.MapLocations.Count + ": " + string.Join(" ", pm.MapLocations.Take(20).Select(m => m.name + "@" + m.transform.position)));
		var target = pm.MapLocations.First(m => m.name != "0_0" && m.name.Split('_').Length == 2);
		Vector3 sp = e.NGUICamera.WorldToScreenPoint(target.transform.position);
		game.Print("target " + target.name + " screen " + sp);
		Run("mouse " + sp.x + " " + sp.y, "wait 0.3");
		Ray ray = e.NGUICamera.ScreenPointToRay(Input.mousePosition);
		game.Print("ray " + ray.origin + " dir " + ray.direction + " cam " + e.NGUICamera.transform.position + " rot " + e.NGUICamera.transform.eulerAngles + " ortho " + e.NGUICamera.orthographic + " size " + e.NGUICamera.orthographicSize);
		foreach (var h in Physics.RaycastAll(ray, 1000)) game.Print("hit " + h.collider.name + " tag " + h.collider.tag + " at " + h.point);
		game.Print("target pos " + target.transform.position + " scale " + target.transform.lossyScale + " col " + (target.collider != null));
		Run("mouse " + sp.x + " " + sp.y + " 0", "wait 0.3");
		game.Print("sail to " + sim.SAIL_x + "," + sim.SAIL_y + " path " + string.Join(" ", sim.SAIL_PATH));
		Run("click SAIL", "wait 1");
		game.Print("SAILING=" + sim.SAILING + " pause=" + sim.pause);
		for (int i = 0; i < 20 && ShipLibrary.instance.temp_ship_encounter_id < 0; i++) Run("wait 1");
		Run("wait 2", "click STORY/2", "wait 5");
		var lib = ShipLibrary.instance;
		game.Print("enc " + lib.SHIP_ENCOUNTER_ID + " items " + lib.ITEMS.Count + " arr " + lib.ITEMS_ARRAY.Length + " core " + (IslandGenerator.instance.transform.Find("ShipCore(Clone)") != null));
		for (int i = 0; i < e.OurShipDATA.Crew.size; i++) { var p = e.OurShipDATA.Crew[i]; game.Print(" crew " + p.name + " team " + p.STATS.TEAM + " at " + p.prefab.transform.position + " " + p.CurrentLocation); }
		File.WriteAllLines("/tmp/t_ship_scratch/explore.txt", game.Lines);
	}
}
