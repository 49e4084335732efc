/*
 * Sends a non-animal pirate whose crap value has reached 100 to a toilet bowl that still has
 * capacity, or lets it use one when it is near. Update screens the pirate and loops over the
 * ship's items. Logic first swaps in the closest item, then checks its type, its capacity and
 * CanUse. No timer gates these attempts.
 */
using UnityEngine;

public class ToiletBowlTask {


	float cooktime;
	float delay;
	
	
	
	internal void Update (Brain brain) {
		
		if(brain.pirate.STATS.crap < 100)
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
		
		// The closest item is resolved before the type test, so the test and the tile's DATA2
		// capacity refer to that item.
		item = brain.ClosestShipItemTile(item);
		Tile TILE = Engine.instance.Tiles[item.TILE_INDEX];
		

		// DATA1 counts uses against the capacity in DATA2; e.g. with DATA2 of 5 the bowl accepts
		// uses while DATA1 is 0 to 4.
		if (item.TYPE == Tile.TileTypes.ToiletBowl && item.DATA1 < TILE.DATA2 )
		if(  item.CanUse(brain.pirate, 2) == true) {
			
			
					if( brain.NearShipTile(item.transform.position)) {
						item.Use(brain.pirate, 2);
						item.Finished();
						item.DATA1 ++;
						brain.pirate.STATS.crap = 0;
						brain.crapHandler.Crap(brain.pirate,false);
						
						// Unless DATA3 is 1, morale drops by 4% of MORALE_MAX; e.g. a MORALE_MAX
						// of 200 costs 8.
						if(item.DATA3 != 1 )
							brain.pirate.STATS.MORALE -= (brain.pirate.STATS.MORALE_MAX/100)*4;
					}
					else {
						item.Use(brain.pirate, 2);
						brain.pirate.GOTO( item.transform.position );
					}
					
			
		}
		
	}
}
