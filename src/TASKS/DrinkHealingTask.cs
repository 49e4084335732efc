/*
 * Sends a hurt non-animal pirate to the nearest DrinkMedicineBottle tile, takes one charge from it
 * and hands the pirate a newly built tile 60 object to carry. Update filters the pirate and the
 * ship items, and Logic either walks the pirate to the bottle or, once near, makes the exchange.
 */
using UnityEngine;

public class DrinkHealingTask
{
	public DrinkHealingTask()
	{
		
	}

	internal void Update(Brain brain)
	{
		// Acts only at or below two thirds of max life: with LIFE_MAX 150 the pirate drinks only
		// at 100 or less.
		if (brain.pirate.STATS.LIFE > brain.pirate.STATS.LIFE_MAX / 1.5f || brain.pirate.IsAnimal())
		{
			return;
		}
		if (brain.pirate.DragObject != null || !brain.AllowShipObjectInteraction())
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
		Tile tile = Engine.instance.Tiles[item.TILE_INDEX];
		if (tile.TYPE == Tile.TileTypes.DrinkMedicineBottle)
		{
			item = brain.ClosestShipItemTile(item);
			if ((int)item.DATA1 > 0 && item.CanUse(brain.pirate, 3f))
			{
				if (brain.NearShipTile(item.transform.position))
				{
					item.Use(brain.pirate, 2f);
					item.DATA1 = (byte)(item.DATA1 - 1);
					brain.pirate.DragObject = Engine.instance.ConstructTile(brain.pirate.prefab.transform.position + new Vector3(0f, 0.1f, (float)Engine.instance.Tiles[60].LAYER), 60, false, false).GetComponent<ShipItemData>();
					// The carried object takes its values from the tile definition, not from the
					// bottle item.
					brain.pirate.DragObject.DATA1 = (byte)tile.DATA2;
					brain.pirate.DragObject.DATA2 = (byte)tile.DATA3;
					brain.pirate.DragObject.DATA4 = tile.DATA4;
					brain.pirate.DragObject.Use(brain.pirate, 2f);
					// A bottle with no charges left is removed from the ship.
					if ((int)item.DATA1 <= 0)
					{
						item.Destroy();
						return;
					}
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
