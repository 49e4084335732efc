/*
 * Counts the telescope items a pirate could interact with, and sends AI group 2 pirates to man
 * one. Update resets REFS, screens the pirate, requires an enemy to be present, loops over the
 * items, and writes the count to brain.TelescopesOnProximity. Logic counts every Telescope tile
 * before the group check, so the count covers pirates of any group.
 */
using UnityEngine;

public class TelescopePost {
	
	int REFS;
	float delay;
	
	
	internal void Update (Brain brain) {
		
		// REFS is reset before the early returns, but TelescopesOnProximity is written only at the
		// end, so it keeps its old value when a check returns early.
		REFS = 0;
		
		if( ! brain.AllowShipObjectInteraction() )
			return;
		
		if( brain.pirate.IsAnimal() == true)
			return;
		
		if( brain.pirate.STATS.FISHING == true )
			return;
		
		if( Engine.instance.OurShipDATA.SIM_LOGIC.AnyEnemy(brain.pirate) == false )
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
		
		brain.TelescopesOnProximity = REFS;
	}
	
	void Logic(Brain brain, ShipItemData item ){
		
		Tile TILE = Engine.instance.Tiles[item.TILE_INDEX];
		
		if( TILE.TYPE == Tile.TileTypes.Telescope )
		{
			
			REFS++;
			
			if( brain.pirate.STATS.AI_GROUP != 2 )
				return;
			
			item = brain.ClosestShipItemTile(item);
			
			if( delay > Time.time)
				return;
			if( item.CanUse(brain.pirate, 2) == false)
				return;
			
			// Telescope attempts are spaced two seconds apart, and only after CanUse passes.
			delay = Time.time + 2.0f;
			
			if (brain.NearShipTile(item.transform.position)) {
				item.Use(brain.pirate, 2);
			} else {
				item.Use(brain.pirate, 2);
				brain.pirate.GOTO(item.transform.position);
			}
			
		}
		
	}
}
