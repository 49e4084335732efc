/*
 * Feeds a pirate from Food, Meal or CowBucket items on our ship. Update filters the pirate and
 * visits the allowed items. Logic decides whether the pirate wants to eat, then either walks it to
 * the item or, once near, serves it: a Meal is carried as it is, and the other types lose one
 * charge and produce a new tile 59 object for the pirate to carry.
 */
using UnityEngine;

public class EatTask
{
	public EatTask()
	{
		
	}

	internal void Update(Brain brain)
	{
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
		if (brain.pirate.DragObject != null)
		{
			return;
		}
		// The tile definition is looked up from the item passed in, before any switch to the
		// closest item below.
		Tile tile = Engine.instance.Tiles[item.TILE_INDEX];
		if (item.TYPE == Tile.TileTypes.Food || item.TYPE == Tile.TileTypes.Meal || item.TYPE == Tile.TileTypes.CowBucket)
		{
			bool hasScurvy = brain.pirate.HasStatusEffect("Scurvy");
			bool wantsToEat = false;
			// A pirate with Scurvy goes for a "vitamin" item and keeps that item, so the
			// closest-item switch is skipped.
			if (hasScurvy && item.DATA4 == "vitamin")
			{
				wantsToEat = true;
			}
			// Hunger below half its maximum switches to the closest matching item: with HUNGER_MAX
			// 100, a hunger of 49 qualifies.
			if (brain.pirate.STATS.HUNGER < brain.pirate.STATS.HUNGER_MAX * 0.5f && !wantsToEat)
			{
				item = brain.ClosestShipItemTile(item);
				wantsToEat = true;
			}
			if ((int)item.DATA1 > 0 && item.CanUse(brain.pirate, 3f) && wantsToEat)
			{
				if (brain.NearShipTile(item.transform.position))
				{
					item.Use(brain.pirate, 3f);
					if (tile.TYPE == Tile.TileTypes.Meal)
					{
						brain.pirate.DragObject = item;
						brain.pirate.DragObject.transform.position = Vector3.Lerp(brain.pirate.DragObject.transform.position, brain.pirate.prefab.transform.position + new Vector3(brain.pirate.prefab.transform.right.x / 2f, -0.4f, -1f), 1f);
						return;
					}
					else
					{
						item.DATA1 = (byte)(item.DATA1 - 1);
						ShipItemData component = Engine.instance.ConstructTile(brain.pirate.prefab.transform.position + new Vector3(0f, 0.1f, (float)Engine.instance.Tiles[59].LAYER), 59, false, false).GetComponent<ShipItemData>();
						component.DATA1 = (byte)tile.DATA2;
						component.DATA2 = (byte)tile.DATA3;
						component.DATA4 = tile.DATA4;
						if (item.TYPE == Tile.TileTypes.CowBucket)
						{
							// Food from a cow bucket gets fixed values of 3 and 6 and no DATA4
							// tag, whatever the tile definition holds.
							component.DATA1 = (byte)3;
							component.DATA2 = (byte)6;
							component.DATA4 = string.Empty;
						}
						component.Use(brain.pirate, 3f);
						brain.pirate.DragObject = component;
						// A cow bucket stays on the ship at zero charges, so it can be refilled;
						// any other empty source is removed.
						if ((int)item.DATA1 <= 0 && item.TYPE != Tile.TileTypes.CowBucket)
						{
							item.Destroy();
							return;
						}
					}
				}
				else
				{
					item.Use(brain.pirate, 2f);
					// Walks to a point 0.3 above the item.
					brain.pirate.GOTO(item.transform.position + new Vector3(0f, 0.3f, 0f));
					return;
				}
			}
		}
	}
}
