/*
 * Lets an AI group 1 pirate with cannon mastery fire and load cannons, scanning the same item sets
 * as CanonArmTask. A cannon item's DATA1 counts its loaded shots. Above zero, the pirate walks to
 * the cannon and fires while an enemy exists. At zero, a carried DragCannon ball is spent to load
 * it. Each shot sets a 3-second cooldown_cannonfire and spends one load.
 */
using UnityEngine;

public class CanonShootTask {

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

			foreach(ShipItemData item in ShipLibrary.instance.ITEMS_ARRAY){
				
				if(item != null){
				if(brain.AllowedTileType(item.TYPE)){
				if(brain.current_interactable == item || brain.current_interactable == null){
					
					Logic(brain,item);
					
				}
				}
				}
			}
		}
		
		
	}
	
	private void Logic(Brain brain, ShipItemData item){


		int LV = brain.pirate.STATS.GetSkillLV("CANNON MASTERY");

		if(brain.pirate.STATS.AI_GROUP != 1 || LV <= 0)
			return;
		
		
		Tile tile = Engine.instance.Tiles[item.TILE_INDEX];
		
		if(tile.TYPE == Tile.TileTypes.Cannon){

			item = brain.ClosestShipItemTileCannon(item);

			if(item.DATA1 > 0){
				
				// Because these ifs have no braces, both firing and walking to the cannon happen
				// only while AnyEnemy reports an enemy.
				if(Engine.instance.OurShipDATA.SIM_LOGIC.AnyEnemy(brain.pirate))
				if(item.CanUse(brain.pirate,3f)){
					
					if(brain.NearShipTile(item.transform.position)){


						// The index selects the aim point in OurShipDATA.Crew. A negative index
						// means there is no target, and then nothing is spent.
						int enemy_index = Engine.instance.OurShipDATA.FindAnyTargetForCannon(brain.pirate);
						Debug.Log(string.Format("Shooting at pirate id {0}",enemy_index));

						if(enemy_index >= 0){

							item.Use(brain.pirate,2f);
							item.cooldown_cannonfire = Time.time + 3f;
							item.DATA1--;

							Vector3 errorshoot = new Vector3(Random.Range(-(5f - (LV/2f)),(5f - (LV/2f)) ), 0f,0f);
							// XP per shot is 10 plus a fifth of ACTUAL_DEX, so a DEX of 25 gives
							// 15.
							brain.pirate.STATS.AddSkillXP("CANNON MASTERY", 10f + (brain.pirate.STATS.ACTUAL_DEX / 5f));

							// A swivel gun plays the sound at a random pitch of 1.5 to 2 and
							// passes 4 instead of 0 as SpawnCannon's fourth argument.
							if(Engine.instance.Tiles[item.TILE_INDEX].NAME == "SWIVEL GUN"){
								SFX.instance.PlaySound2("cannon_shoot",false,Vector3.zero,Random.Range(1.5f,2f));

								Engine.instance.OurShipDATA.SpawnCannon(item.transform.position, Engine.instance.OurShipDATA.Crew[enemy_index].prefab.transform.position, true, 4, 4.5f);
							}
							else{
								SFX.instance.PlaySound("cannon_shoot",false,Vector3.zero);

								Engine.instance.OurShipDATA.SpawnCannon(item.transform.position, Engine.instance.OurShipDATA.Crew[enemy_index].prefab.transform.position, true, 0, 4.5f);
							}


							// Integer Random.Range(1,4) yields 1, 2 or 3, so a fire message is
							// shouted one time in three.
							if(Random.Range(1,4) < 2)
								brain.pirate.Talk(Language.GetTranslation(Engine.instance.LIBRARY.FireMessages[Random.Range(0,Engine.instance.LIBRARY.FireMessages.Count)]),20f,50f);
						
						}
						
					}
					else{
						item.Use(brain.pirate,2f);
						brain.pirate.GOTO(item.transform.position);
					}
					
				}
			}
			else{
				// Loading needs an empty cannon and a held ball; the ball is destroyed and DATA1
				// rises to 1.
				if(item.DATA1 == 0)
				if(brain.pirate.DragCannon != null)
				if(item.CanUse(brain.pirate,3f)){
				if(brain.NearShipTile(item.transform.position)){
					
					Object.Destroy(brain.pirate.DragCannon);
					
					item.Finished();
					
					item.DATA1++;
					
					SFX.instance.PlaySound2("lock",false,Vector3.zero,Random.Range(0.4f,0.8f));
					Engine.instance.DisplayText(Color.white,"[FFFFFF]ARMED[-]",3f,brain.pirate.prefab.transform.position, new Vector3(0f,2f,0f));		
					
					item.Use(brain.pirate,2f);
				}
				else{
					item.Use(brain.pirate,2f);
					brain.pirate.GOTO(item.transform.position);
				}
				}
			}






		}
	}
}
