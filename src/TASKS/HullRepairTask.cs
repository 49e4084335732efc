/*
 * Has an AI_GROUP 2 non-animal with SHIP REPAIR skill mend damaged hull tiles on our ship. Update
 * filters the pirate and visits the items allowed for repair; Logic switches to the closest hull
 * item and repairs it in place, without walking, each time the pirate's action delay has passed.
 * The tile definition's DATA1 is the hull's full value, and the item's DATA1 is its current value.
 */
using UnityEngine;

public class HullRepairTask
{
	public HullRepairTask()
	{
		
	}

	internal void Update(Brain brain)
	{
		int skillLevel = brain.pirate.STATS.GetSkillLV("SHIP REPAIR");
		if (brain.pirate.STATS.AI_GROUP != 2 || brain.pirate.IsAnimal() || skillLevel <= 0)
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
				if (!(shipItem != null) || !brain.AllowedTileTypeRepair(shipItem.TYPE))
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
		item = brain.ClosestHullShipItemTile(item);
		Tile tile = Engine.instance.Tiles[item.TILE_INDEX];
		// Tile index 48 is left out. CanUseNonNode and ActionEffectDelay decide when another hit
		// may land.
		if (tile.TYPE == Tile.TileTypes.Hull && (int)tile.DATA1 != (int)item.DATA1 && (int)tile.DATA1 > (int)item.DATA1 && item.TILE_INDEX != 48 && item.CanUseNonNode(brain.pirate, 2f) && brain.pirate.STATS.ActionEffectDelay < Time.time)
		{
			if ((int)item.DATA1 < 0)
			{
				item.DATA1 = (byte)0;
			}
			item.Use(brain.pirate, 2f);
			brain.pirate.MakeWeaponAnimation();
            SFX.instance.PlaySound("repair", false, Vector3.zero);
			Engine.instance.OtherEffect(brain.pirate.emblem.transform.position, Engine.EffectType.OrangeAura);
			Engine.instance.OtherEffect(item.ORIGINAL_POS, Engine.EffectType.OrangeShatter);
			int repairLevel = brain.pirate.STATS.GetSkillLV("SHIP REPAIR");
			// Each hit adds four times the skill level: at skill 2, a hull at 10 goes to 18.
			item.DATA1 = (byte)(item.DATA1 + repairLevel * 4);
			brain.pirate.STATS.ActionEffectDelay = Time.time + 1f;
			brain.pirate.STATS.AddSkillXP("SHIP REPAIR", 6);
			// On reaching or passing full value, the hull is set to exactly full and the brain
			// releases the item so it can pick another task.
			if ((int)tile.DATA1 <= item.DATA1)
			{
				item.DATA1 = tile.DATA1;
				brain.current_interactable = null;
				brain.current_interactable_lock = 0f;
				return;
			}
		}
	}
}
