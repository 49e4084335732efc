/*
 * Lets AI_GROUP 3 crew train on the nearest Dumbell tile for experience. Update filters the pirate
 * and the ship items; Logic walks the pirate to the dumbbell or, once near, runs a training rep.
 * The delay field limits reps to one per second.
 */
using System;
using UnityEngine;

public class DumbellTask
{
	private float delay;

	public DumbellTask()
	{
		
	}

	internal void Update(Brain brain)
	{
		if (brain.pirate.STATS.AI_GROUP != 3)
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
		if (Engine.instance.Tiles[item.TILE_INDEX].TYPE == Tile.TileTypes.Dumbell)
		{
			item = brain.ClosestShipItemTile(item);
			if (this.delay > Time.time || !item.CanUse(brain.pirate, 3f))
			{
				return;
			}
			this.delay = Time.time + 1f;
			if (brain.NearShipTile(item.transform.position))
			{
				item.Use(brain.pirate, 2f);
				brain.pirate.MakeWeaponAnimation();
                // The integer Random.Range(1, 3) yields 1 or 2, so one of two training sounds
                // plays.
                SFX.instance.PlaySound("training" + UnityEngine.Random.Range(1, 3), false, Vector3.zero);
				Engine.instance.OtherEffect(brain.pirate.emblem.transform.position, Engine.EffectType.DustAura);
				// Each rep grants 20 to 39 XP plus the pirate's AGE; a pirate aged 5 gets 25 to
				// 44.
				brain.pirate.STATS.XP = brain.pirate.STATS.XP + UnityEngine.Random.Range(20, 40) + brain.pirate.STATS.AGE;
				// Puts off other uses of ActionEffectDelay, such as idle wandering, while the rep
				// plays out.
				brain.pirate.STATS.ActionEffectDelay = Time.time + 2f;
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
