/*
 * Counts GuardPost items for the brain and sends AI_GROUP 0 members to man them. Each Update
 * resets the count, lets Logic add one for every guard post it is given, caps the total at 5 and
 * stores it in brain.GuardsOnProximity. Trips to a post are spaced at least two seconds apart.
 */
using UnityEngine;

public class GuardPost
{
	private int guardCount;

	private float delay;

	public GuardPost()
	{
		
	}

	internal void Update(Brain brain)
	{
		guardCount = 0;
		if (!brain.AllowShipObjectInteraction() || brain.pirate.STATS.FISHING)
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
		// Seven posts give 7 and are stored as 5.
		if (guardCount > 5)
		{
			guardCount = 5;
		}
		brain.GuardsOnProximity = guardCount;
	}

	private void Logic(Brain brain, ShipItemData item)
	{
		if (Engine.instance.Tiles[item.TILE_INDEX].TYPE == Tile.TileTypes.GuardPost)
		{
			// Counted before the group check, so every pirate's brain gets the figure, not just
			// guards.
			this.guardCount = this.guardCount + 1;
			if (brain.pirate.STATS.AI_GROUP != 0)
			{
				return;
			}
			item = brain.ClosestShipItemTile(item);
			if (this.delay > Time.time || !item.CanUse(brain.pirate, 2f))
			{
				return;
			}
			this.delay = Time.time + 2f;
			if (brain.NearShipTile(item.transform.position))
			{
				// When near, using the item keeps the post claimed for another two seconds.
				item.Use(brain.pirate, 2f);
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
