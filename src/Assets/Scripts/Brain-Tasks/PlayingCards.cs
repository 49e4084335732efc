/*
 * Lets a non-animal crew member on our ship, who is not dragging anything or fishing, play cards
 * at a playing-cards item. Update screens the pirate and walks the ship's items. Logic acts only
 * on items whose tile is PlayingCards. The single delay field is shared by every item and every
 * call, so attempts are spaced one second apart.
 */
using UnityEngine;

public class PlayingCards{
	
	float delay;
	
	internal void Update (Brain brain) {
		
		
		if(brain.pirate.DragObject != null )
			return;
		
		if( ! brain.AllowShipObjectInteraction() )
			return;
		
		if( brain.pirate.STATS.FISHING == true )
			return;
		
		if( brain.pirate.IsAnimal() == true)
			return;
			
			
		// Only pirates parented to our ship's transform scan its items; the foreach is this if's
		// only body.
		if(brain.pirate.prefab.transform.parent == Engine.instance.OurShipDATA.transform)
		foreach (ShipItemData item in Engine.instance.OurShipDATA.ShipItems)
		{
			if( item == null )
				continue;
			
			
			if( ! brain.AllowedTileType(item.TYPE) )
				continue;
			
			// Once the pirate has a current interactable, only that item is considered; with none,
			// every item passes.
			if( brain.current_interactable != item )
				if( brain.current_interactable != null )
					continue;
				
			Logic(brain, item);
		}
	}
	
	void Logic(Brain brain, ShipItemData item ){
		
		Tile TILE = Engine.instance.Tiles[item.TILE_INDEX];
		
		if( TILE.TYPE == Tile.TileTypes.PlayingCards )
		{
			
			item = brain.ClosestShipItemTile(item);
			
			// Above 60% morale the pirate only keeps going with the item it already holds; e.g.
			// MORALE_MAX 100 and MORALE 70 returns unless current_interactable is this item.
			if( brain.pirate.STATS.MORALE_MAX*0.6f < brain.pirate.STATS.MORALE )
				if( brain.current_interactable != item )
					return;
			
			if( delay > Time.time)
				return;
			if( item.CanUse(brain.pirate, 3) == false)
				return;
			
			// The cooldown starts only after CanUse passes, so a refused item does not block the
			// next one.
			delay = Time.time + 1.0f;
			
			if (brain.NearShipTile(item.transform.position)) {
				item.Use(brain.pirate, 2);
				SFX.instance.PlaySound2("cards", false, Vector3.zero, Random.Range(0.8f, 1.2f));
				Engine.instance.OtherEffect(brain.pirate.emblem.transform.position, 21);
				brain.pirate.STATS.MORALE += 6;
				brain.pirate.STATS.ActionEffectDelay = Time.time + 2;
			} else {
				item.Use(brain.pirate, 2);
				brain.pirate.GOTO(item.transform.position);
			}
			
		}
		
	}
}
