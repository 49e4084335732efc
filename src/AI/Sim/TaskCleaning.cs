/*
 * Counts Crap items for morale and lets cleaners remove mess. Update scans our ship's items and
 * has Logic count each Crap item it sees into craps_nearby. It stores the total in
 * brain.CrapsOnProximity, which MoraleHandler turns into morale drain. UpdateBowl scans the same
 * way for toilet bowls. A cleaner (AI group 2, CLEANING skill, no target) picks up either a Crap
 * item or a new tile 54 built at its feet as its DragObject.
 */
using UnityEngine;

public class CleaningTask {

	private int craps_nearby;

	internal void Update(Brain brain){

		if(brain.pirate.DragObject != null || brain.pirate.IsAnimal() || !brain.AllowShipObjectInteractionWithoutTarget() || brain.pirate.STATS.FISHING) return;
		
		// The count is reset on each pass, and off the ship it stays 0. An early return above
		// leaves the previous CrapsOnProximity in place.
		craps_nearby = 0;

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

		brain.CrapsOnProximity = craps_nearby;
	
		

	}

	internal void UpdateBowl(Brain brain){
		
		if(brain.pirate.DragObject != null || !brain.AllowShipObjectInteractionWithoutTarget() || brain.pirate.STATS.FISHING) return;
		
		
		if(brain.pirate.prefab.transform.parent == Engine.instance.OurShipDATA.transform){
			
			foreach(ShipItemData item in Engine.instance.OurShipDATA.ShipItems){
				
				if(item != null){
				if(brain.AllowedTileType(item.TYPE)){
				if(brain.current_interactable == item || brain.current_interactable == null){
					
					LogicBowl(brain,item);
					
				}
				}
				}
			}
		}
		
		
		
	}
	
	private void LogicBowl(Brain brain, ShipItemData item){


		Tile tile = Engine.instance.Tiles[item.TILE_INDEX];
		
		if(tile.TYPE == Tile.TileTypes.ToiletBowl){

			item = brain.ClosestShipItemTile(item);

			int LV = brain.pirate.STATS.GetSkillLV("CLEANING");
			
			if(brain.pirate.STATS.AI_GROUP != 2 || LV <= 0 || brain.pirate.STATS.TARGET != null)
				return;

			

			if(item.CanUse(brain.pirate,3f) && item.DATA1 > 0){
			if(brain.NearShipTile(item.transform.position)){
				
				// Each visit takes one unit from the bowl's DATA1, clamped at 0.
				item.DATA1 -= 1;
				if(item.DATA1 < 0)	item.DATA1 = 0;
				
				item.Use(brain.pirate,2f);
				
				brain.pirate.STATS.AddSkillXP("CLEANING",10);
				brain.pirate.STATS.XP = brain.pirate.STATS.XP + Random.Range(10,20);
				
				
				// The carried tile is placed just below the pirate at tile 54's LAYER depth.
				brain.pirate.DragObject = Engine.instance.ConstructTile(brain.pirate.prefab.transform.position + new Vector3(0f,-0.1f,Engine.instance.Tiles[54].LAYER),54,false,false).GetComponent<ShipItemData>();
				
				brain.pirate.STATS.ActionEffectDelay = Time.time + 2f;
			
			}
			else{
				item.Use(brain.pirate,2f);
				brain.pirate.GOTO(item.transform.position + new Vector3(0f,0.3f,0f) );
			}
			}
		}

	}
	
	private void Logic(Brain brain, ShipItemData item){
		
		Tile tile = Engine.instance.Tiles[item.TILE_INDEX];
		
		if(tile.TYPE == Tile.TileTypes.Crap){


			item = brain.ClosestShipItemTile(item);

			// Crap is counted before the cleaner checks, so non-cleaners count it too.
			craps_nearby++;

			int LV = brain.pirate.STATS.GetSkillLV("CLEANING");
			
			if(brain.pirate.STATS.AI_GROUP != 2 || LV <= 0 || brain.pirate.STATS.TARGET != null)
				return;
			
			
			if(item.CanUse(brain.pirate,3f)){
			if(brain.NearShipTile(item.transform.position)){
				
				item.Use(brain.pirate,2f);
				
				brain.pirate.STATS.AddSkillXP("CLEANING",10);
				brain.pirate.STATS.XP = brain.pirate.STATS.XP + Random.Range(10,20);
				
				brain.pirate.DragObject = item;
				
				brain.pirate.STATS.ActionEffectDelay = Time.time + 2f;

			}
			else{
				item.Use(brain.pirate,2f);
				brain.pirate.GOTO(item.transform.position + new Vector3(0f,0.3f,0f) );
			}
			}
		}
	}
}
