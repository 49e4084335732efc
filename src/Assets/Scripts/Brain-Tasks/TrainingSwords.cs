/*
 * Lets AI group 3 crew on our ship train at a training-swords item for XP. Update screens the
 * pirate and loops over the ship's items. Logic handles TrainingSwords tiles, one attempt per
 * second through the shared delay field. A near pirate uses the item, animates, plays a sound and
 * an effect and gains XP; a far one reserves the item and walks there.
 */
using UnityEngine;

public class TrainingSwords {
	
	float delay;
	
	internal void Update (Brain brain) {
		
		if(brain.pirate.STATS.AI_GROUP != 3)
			return;

		
		if(brain.pirate.IsAnimal() == true)
			return;
		
		if( brain.pirate.DragObject != null )
			return;
		
		if( ! brain.AllowShipObjectInteraction() )
			return;
		
		if( brain.pirate.STATS.FISHING == true )
			return;
		
		if(brain.pirate.prefab.transform.parent == Engine.instance.OurShipDATA.transform)
		foreach (ShipItemData item in Engine.instance.OurShipDATA.ShipItems)
		{
			if( item == null )
				continue;
			
			
			if( ! brain.AllowedTileType(item.TYPE) )
				continue;
			
			if( brain.current_interactable != item )
				if( brain.current_interactable != null )
					continue;
				
			Logic(brain, item);
		}
	}
	
	void Logic(Brain brain, ShipItemData item ){
		
		Tile TILE = Engine.instance.Tiles[item.TILE_INDEX];

		if( TILE.TYPE == Tile.TileTypes.TrainingSwords )
		{

			// The item is replaced by the result of ClosestShipItemTile, so the cooldown and
			// CanUse checks apply to that item.
			item = brain.ClosestShipItemTile(item);
			
			if( delay > Time.time)
				return;
			if( item.CanUse(brain.pirate, 3) == false)
				return;
			
			delay = Time.time + 1.0f;
			
			if (brain.NearShipTile(item.transform.position)) {
				// Use takes 2 in both branches, although CanUse was checked with 3.
				item.Use(brain.pirate, 2);
				brain.pirate.MakeWeaponAnimation();
				SFX.instance.PlaySound("training" + Random.Range(1,3), false, Vector3.zero);
				Engine.instance.OtherEffect(brain.pirate.emblem.transform.position, 21);
				// The XP gain is a random 10 to 14 plus AGE, since int Random.Range excludes 15;
				// e.g. a roll of 12 with AGE 30 adds 42.
				brain.pirate.STATS.XP += (Random.Range(10, 15) + brain.pirate.STATS.AGE);
				brain.pirate.STATS.ActionEffectDelay = Time.time + 2;
			} else {
				item.Use(brain.pirate, 2);
				brain.pirate.GOTO(item.transform.position);
			}
			
		}
		
	}
}
