/*
 * Lets an AI_GROUP 2 cook with COOKING skill turn the nearest RawFood item into Food. Update
 * filters the pirate and the ship items; Logic walks the pirate to the food or, while it stays
 * near, advances the cooking once per second. The delay and cooktime fields are per instance, so
 * one timer covers whichever item is being cooked.
 */
using UnityEngine;

public class FoodPrepareTask
{
	private float cooktime;

	private float delay;

	public FoodPrepareTask()
	{
		
	}

	internal void Update(Brain brain)
	{
		int skillLevel = brain.pirate.STATS.GetSkillLV("COOKING");
		if (brain.pirate.STATS.AI_GROUP != 2 || skillLevel <= 0)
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
		item = brain.ClosestShipItemTile(item);
		if (item.TYPE == Tile.TileTypes.RawFood && (int)item.DATA1 > 0 && item.CanUse(brain.pirate, 2f))
		{
			if (brain.NearShipTile(item.transform.position))
			{
				item.Use(brain.pirate, 2f);
				// Each second at the stove gives one COOKING XP and a dust effect.
				if (this.delay < Time.time)
				{
					this.delay = Time.time + 1f;
					Engine.instance.OtherEffect(brain.pirate.emblem.transform.position, Engine.EffectType.DustAura);
					brain.pirate.STATS.AddSkillXP("COOKING", 1);
					// A cooktime of zero means no timer is running; once a running timer has
					// passed, the item is finished and becomes Food.
					if (this.cooktime < Time.time && this.cooktime != 0f)
					{
						item.Finished();
						item.TYPE = Tile.TileTypes.Food;
						this.cooktime = 0f;
						return;
					}
					else if (this.cooktime == 0f)
					{
						// Cooking takes 11 seconds minus the skill level: skill 3 gives 8 seconds.
						this.cooktime = Time.time + 11f - (float)(brain.pirate.STATS.GetSkillLV("COOKING") * 1);
						return;
					}
				}
			}
			else
			{
				// Leaving the stove resets the timer, so cooking starts over on return.
				this.cooktime = 0f;
				item.Use(brain.pirate, 2f);
				brain.pirate.GOTO(item.transform.position);
				return;
			}
		}
	}
}
