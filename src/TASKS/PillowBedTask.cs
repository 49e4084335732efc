/*
 * Sends a hurt or sleeping non-animal pirate to the nearest bed and puts it to sleep there. Update
 * filters the pirate and visits the allowed ship items; Logic walks the pirate to the bed or, once
 * near, calls MakeSleep.
 */
using UnityEngine;

public class PillowBedTask
{
	public PillowBedTask()
	{
		
	}

	internal void Update(Brain brain)
	{
		// && binds before ||, so the check goes on when life is at or below two thirds of max or
		// the pirate already sleeps, and HUNGER is at least 50.
		if (Engine.instance.Pirates[brain.pirate.prefab_index].animal || brain.pirate.STATS.LIFE_MAX / 1.5f < brain.pirate.STATS.LIFE && !brain.pirate.STATS.SLEEPING || brain.pirate.STATS.HUNGER < 50f)
		{
			return;
		}
		if (brain.pirate.DragObject != null || !brain.AllowShipObjectInteraction() || brain.pirate.STATS.FISHING)
		{
			return;
		}
		if (brain.pirate.prefab.transform.parent == Engine.instance.OurShipDATA.transform)
		{
			foreach (ShipItemData shipItem in Engine.instance.OurShipDATA.ShipItems)
			{
				if (!(shipItem != null) || !brain.AllowedTileType(shipItem.TYPE))
				{
					continue;
				}
				if (brain.current_interactable == shipItem || brain.current_interactable == null)
				{
					this.Logic(brain, shipItem);
				}
			}
		}
	}

	private void Logic(Brain brain, ShipItemData item)
	{
		if (Engine.instance.Tiles[item.TILE_INDEX].TYPE == Tile.TileTypes.Bed)
		{
			item = brain.ClosestShipItemTile(item);
			if (item.CanUse(brain.pirate, 3f))
			{
				if (brain.NearShipTile(item.transform.position))
				{
					// Using the bed each update keeps it claimed while the pirate sleeps.
					item.Use(brain.pirate, 2f);
					brain.pirate.MakeSleep();
					return;
				}
				else
				{
					item.Use(brain.pirate, 2f);
					brain.pirate.GOTO(item.transform.position);
					return;
				}
			}
		}
	}
}
