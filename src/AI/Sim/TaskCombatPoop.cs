/*
 * When the pirate is within 1 unit of a Crap item, Logic sets a 2-second delay, grants 10 to 19 XP
 * and makes the item the DragObject.
 */
using UnityEngine;

public class CombatPoop {

	private float delay;
	
	internal void Update(Brain brain){

	}
	
	private void Logic(Brain brain, ShipItemData item){
		
		Tile tile = Engine.instance.Tiles[item.TILE_INDEX];
		
		if(tile.TYPE == Tile.TileTypes.Crap){

			if(brain.NearShipTile(item.transform.position,1f)){

				delay = Time.time + 2f;
				brain.pirate.STATS.XP = brain.pirate.STATS.XP + Random.Range(10,20);
				brain.pirate.DragObject = item;

			}
		}
	}
}
