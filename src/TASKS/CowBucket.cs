/*
 * Drives two farm chores for a crew member on our ship: a non-fishing animal named "Cow" works the
 * nearest CowBucket tile, and an AI_GROUP 2 non-animal empties a ChickenNest into the ship's
 * stock. Update drops ineligible pirates, then passes each allowed ship item to Logic, but only
 * the brain's current interactable, or any item while none is set. Logic either claims the item
 * and walks the pirate to it, or acts on it once the pirate is near. The delay field limits
 * actions to one per second for each instance.
 */
using UnityEngine;

public class CowBucket
{
	private float delay;

	public CowBucket()
	{
	}

	internal void Update(Brain brain)
	{
		// Only animals or AI group 2 members go on, and only when they are not dragging anything,
		// not fishing and allowed to use ship objects.
		if ((!Engine.instance.Pirates[brain.pirate.prefab_index].animal && brain.pirate.STATS.AI_GROUP != 2) || brain.pirate.DragObject != null || !brain.AllowShipObjectInteraction() || brain.pirate.STATS.FISHING)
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
		if (tile.TYPE == Tile.TileTypes.CowBucket && Engine.instance.Pirates[brain.pirate.prefab_index].animal && Engine.instance.Pirates[brain.pirate.prefab_index].NAME == "Cow")
		{
			item = brain.ClosestShipItemTile(item);
			// The tile definition's DATA2 caps the bucket's DATA1 count, so a full bucket gets no
			// more work.
			if ((int)item.DATA1 >= (int)tile.DATA2)
			{
				return;
			}
			if (this.delay > Time.time || !item.CanUse(brain.pirate, 3f))
			{
				return;
			}
			this.delay = Time.time + 1f;
			if (brain.NearShipTile(item.transform.position))
			{
				item.Use(brain.pirate, 2f);
				Engine.instance.OtherEffect(brain.pirate.emblem.transform.position, Engine.EffectType.DustAura);
				brain.pirate.STATS.XP = brain.pirate.STATS.XP + UnityEngine.Random.Range(5, 10) + brain.pirate.STATS.AGE;
				brain.pirate.STATS.ActionEffectDelay = Time.time + 2f;


                // The integer Random.Range(1, 100) yields 1 to 99, so 4 of 99 rolls add one to the
                // bucket and play the low-pitched sound.
                if (UnityEngine.Random.Range(1, 100) < 5)
                {
                    item.DATA1++;
                    SFX.instance.PlaySound2("cow", false, Vector3.zero, UnityEngine.Random.Range(0.5f, 0.7f));
                }
                else
                {
                    SFX.instance.PlaySound2("cow", false, Vector3.zero, 2.2f);
                }

				return;
			}
			else
			{
				// Not near yet: claim the item and walk to it, so the next updates can act once
				// the pirate arrives.
				item.Use(brain.pirate, 2f);
				brain.pirate.GOTO(item.transform.position);
				return;
			}
		}
		if (tile.TYPE == Tile.TileTypes.ChickenNest && !Engine.instance.Pirates[brain.pirate.prefab_index].animal && brain.pirate.STATS.AI_GROUP == 2)
		{
			if ((int)item.DATA1 <= 0)
			{
				return;
			}
			if (this.delay > Time.time || !item.CanUse(brain.pirate, 3f))
			{
				return;
			}
			this.delay = Time.time + 1f;
			if (brain.NearShipTile(item.transform.position))
			{
				item.Use(brain.pirate, 2f);
				// Collecting empties the nest whatever its count and gives exactly one passive
				// item 65, with a message in the log.
				item.DATA1 = 0;
				Simulation.instance.AddAccuire(Language.GetTranslation(string.Format("{0} collected [77FF77]{1}[-]", brain.pirate.name, Language.GetTranslation(Engine.instance.Equips.PassiveItems[65].TAG).ToUpper())));
				Engine.instance.OurShipDATA.SIM_LOGIC.GiveItem("passive", 65);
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
