/*
 * While the given pirate's ABILITY2 is "Tavern", it drives each crew member that has no path and
 * has a prefab. Nearby crew under 80% morale or hunger buy a drink or meal for one gold; it is
 * carried as a tile-59 object that the drag handler consumes. Crew holding something wander while
 * within 10 units. Nearby empty-handed non-captains who buy nothing are grappled to the player
 * ship, and distant needy ones walk to the tavern keeper while gold remains.
 */
using System.Collections.Generic;
using UnityEngine;

public class TavernEvent
{
	internal void Update(Pirate pi)
	{
		if (pi.STATS.ABILITY2 == "Tavern")
		{
			List<int> crewIndexesIncCaptain = Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewIndexesIncCaptain(0);
			for (int i = 0; i < crewIndexesIncCaptain.Count; i++)
			{
				Pirate pirate = Engine.instance.OurShipDATA.Crew[crewIndexesIncCaptain[i]];
				if (pirate.path == null && pirate.prefab != null)
				{
					bool flag = Engine.instance.OurShipDATA.Captain == pirate;
					bool flag2 = (double)pirate.STATS.HUNGER_MAX * 0.8 > (double)pirate.STATS.HUNGER;
					bool flag3 = (double)pirate.STATS.MORALE_MAX * 0.8 > (double)pirate.STATS.MORALE;
					bool flag4 = Engine.instance.OurShipDATA.GOLD > 0;
					float num = Vector3.Distance(pirate.prefab.transform.position, pi.prefab.transform.position);
					// Morale is checked before hunger, so a pirate short on both gets a drink
					// first.
					if (num < 5f && pirate.DragObject == null && flag3 && flag4)
					{
						string text = Engine.instance.LIBRARY.friend_tavernrum[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_tavernrum.Count)];
						text = Language.GetTranslation(text);
						pirate.Talk2(text, 9f, 15f);
						// The tile holds 2 portions of 2 percent each and an empty DATA4, so
						// neither healing nor vitamin effects apply. It is unparented so it
						// follows the carrier.
						pirate.DragObject = Engine.instance.ConstructTile(pirate.prefab.transform.position + new Vector3(0f, 0.1f, (float)Engine.instance.Tiles[59].LAYER), 59, false, false).GetComponent<ShipItemData>();
						pirate.DragObject.DATA1 = 2;
						pirate.DragObject.DATA2 = 2;
						pirate.DragObject.DATA4 = string.Empty;
						pirate.DragObject.TYPE = Tile.TileTypes.MealDrink;
						pirate.DragObject.transform.parent = null;
						Engine.instance.OurShipDATA.GOLD--;
					}
					else if (num < 5f && pirate.DragObject == null && flag2 && flag4)
					{
						string text2 = Engine.instance.LIBRARY.friend_tavernrum[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_tavernrum.Count)];
						text2 = Language.GetTranslation(text2);
						pirate.Talk2(text2, 9f, 15f);
						pirate.DragObject = Engine.instance.ConstructTile(pirate.prefab.transform.position + new Vector3(0f, 0.1f, (float)Engine.instance.Tiles[59].LAYER), 59, false, false).GetComponent<ShipItemData>();
						pirate.DragObject.DATA1 = 2;
						pirate.DragObject.DATA2 = 2;
						pirate.DragObject.DATA4 = string.Empty;
						// This is the same tile as the drink but typed Meal, so each bite restores
						// hunger instead of morale.
						pirate.DragObject.TYPE = Tile.TileTypes.Meal;
						pirate.DragObject.transform.parent = null;
						Engine.instance.OurShipDATA.GOLD--;
					}
					else if (num < 10f && pirate.DragObject != null && pirate.AI.IdleMoveTask.IdleMoveDelay < Time.time)
					{
						// Holders shuffle up to 3 units sideways, at most once every 3 seconds,
						// using the idle-move delay.
						pirate.AI.IdleMoveTask.IdleMoveDelay = Time.time + 3f;
						pirate.GOTO(pirate.prefab.transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f) * 3f, -0.4f, 0f));
					}
					else if (num < 5f && pirate.DragObject == null && !flag)
					{
						// This branch is reached by a close, empty-handed non-captain who needs
						// nothing, or who needs something while no gold is left.
						Engine.instance.OurShipDATA.GrappleToPlayerShip(Engine.instance.OurShipDATA.SIM_LOGIC.GetPirateListIndex(pirate));
					}
					else if (num > 5f && pirate.DragObject == null && !flag && flag4)
					{
						// A distant pirate heads to the keeper only if hungry or low on morale;
						// the captain never does.
						if (flag2 || flag3)
						{
							Transform tavernKeeperTransform = IslandGenerator.instance.TavernKeeperTransform;
							pirate.GOTO(tavernKeeperTransform.position);
						}
					}
				}
			}
		}
	}
}
