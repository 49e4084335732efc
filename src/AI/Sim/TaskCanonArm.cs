/*
 * Lets a pirate with cannon mastery carry cannon balls, held in DragCannon, from ammo items toward
 * empty cannons; CanonShootTask does the loading. Update scans the ship's items when the pirate is
 * parented to our ship, otherwise ShipLibrary's array. It passes Logic each allowed item that is
 * the current interactable, or every allowed item when there is none. A ball is only taken while
 * some usable cannon has DATA1 0, and a held ball is returned or dropped once no such cannon
 * remains.
 */
using UnityEngine;

public class CanonArmTask {

	internal void Update(Brain brain){

		int LV = brain.pirate.STATS.GetSkillLV("CANNON MASTERY");

		if(LV <= 0)
			return;


		if(brain.pirate.DragObject != null || !brain.AllowShipObjectInteractionCannon() || brain.pirate.STATS.FISHING) return;
		
		if(brain.pirate.prefab.transform.parent == Engine.instance.OurShipDATA.transform){

			foreach(ShipItemData item in Engine.instance.OurShipDATA.ShipItems){

				if(item != null){
				if(brain.AllowedTileType(item.TYPE)){
				if(brain.current_interactable == item || brain.current_interactable == null){
					Logic(brain,item);

				}
				}
				}
			}
		}
		else{
			
			foreach(ShipItemData tile in ShipLibrary.instance.ITEMS_ARRAY){
				
				if(tile != null){
				if(brain.AllowedTileType(tile.TYPE)){
				if(brain.current_interactable == tile || brain.current_interactable == null){
					Logic(brain,tile);
				}
				}
				}
			}
		}


		// A ball still held while the pirate has no path, no interactable and no free cannon is
		// destroyed.
		if((brain.pirate.DragCannon != null) && brain.pirate.path == null)
		if(brain.current_interactable == null)
		if(!AnyFreeUnarmedCannons(brain)){

			Object.Destroy(brain.pirate.DragCannon); brain.pirate.DragCannon = null;

		}


	}
	
	private void Logic(Brain brain, ShipItemData item){

		int LV = brain.pirate.STATS.GetSkillLV("CANNON MASTERY");

		Tile tile = null;

		// Picking up needs AI group 1, the skill, empty hands and a free cannon. Failing that, a
		// held ball with no free cannon left is returned to an ammo item.
		if(brain.pirate.STATS.AI_GROUP != 1 || LV <= 0 || brain.pirate.DragCannon != null || !AnyFreeUnarmedCannons(brain)){
			
			if(brain.pirate.DragCannon != null)
			if(!AnyFreeUnarmedCannons(brain)){
				tile = Engine.instance.Tiles[item.TILE_INDEX];
				
				// A ball is only put back while the item's DATA1 is below the tile definition's
				// DATA1, so returns never push the stock above it.
				if(tile.TYPE == Tile.TileTypes.CannonAmmo)
					if(tile.DATA1 > item.DATA1)
						if(item.CanUse(brain.pirate,3f)){
						if(brain.NearShipTile(item.transform.position)){
							
							item.Use(brain.pirate,1f);
							
							Object.Destroy(brain.pirate.DragCannon);
							brain.pirate.DragCannon = null;
							
							
							item.DATA1++;
						}
						else{
							item.Use(brain.pirate,1f);
							brain.pirate.GOTO(item.transform.position);
						}
						
					}
			}
			return;
		}

		tile = Engine.instance.Tiles[item.TILE_INDEX];
		
		if(tile.TYPE == Tile.TileTypes.CannonAmmo){

			// Later checks and the stock change apply to the item that ClosestShipItemTile
			// returns, which need not be the scanned one.
			item = brain.ClosestShipItemTile(item);

			if(item.CanUse(brain.pirate,3f)){
				if(brain.NearShipTile(item.transform.position)){
					item.Use(brain.pirate,1f);
					
					brain.pirate.DragCannon = Object.Instantiate(Engine.instance.OtherEffects[25].Effect, brain.pirate.prefab.transform.position, Quaternion.identity) as GameObject;
					item.DATA1 --;

					// Taking the last ball removes the ammo item.
					if(item.DATA1 <= 0)
							Object.Destroy(item.gameObject);
					
				}
				else{
					item.Use(brain.pirate,1f);
					brain.pirate.GOTO(item.transform.position);
				}
				
			}

		}

	}

	/// <summary>
	/// Returns true at the first cannon with DATA1 0 that CanUse accepts, scanning the same
	/// collection Update does.
	/// </summary>
	private bool AnyFreeUnarmedCannons(Brain brain){

		if(brain.pirate.prefab.transform.parent == Engine.instance.OurShipDATA.transform){

			foreach(ShipItemData item in Engine.instance.OurShipDATA.ShipItems){
				if(item != null)
				if(item.TYPE == Tile.TileTypes.Cannon)
					if(item.DATA1 == 0)
						if(item.CanUse(brain.pirate,3f))
							return true;
			}
		}
		else{

			foreach(ShipItemData item in ShipLibrary.instance.ITEMS_ARRAY){
				if(item != null)
				if(item.TYPE == Tile.TileTypes.Cannon)
					if(item.DATA1 == 0)
						if(item.CanUse(brain.pirate,3f))
							return true;
			}
		}

		return false;
	}
}
