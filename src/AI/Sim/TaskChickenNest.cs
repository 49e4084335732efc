/*
 * Runs a nest cycle on our ship: a Chicken animal lays into an empty ChickenNest item, and a
 * non-animal pirate in AI group 2 collects from a filled one. DATA1 holds the egg count. Laying
 * only happens at 0, and collecting resets it to 0. Both branches are throttled through the same
 * delay field.
 */
using UnityEngine;

public class ChickenNest {

	
	private float delay;
	
	internal void Update(Brain brain){

		// Only animals or AI group 2 pirates go on. Animals other than the Chicken pass this check
		// but do nothing in Logic.
		if(!Engine.instance.Pirates[brain.pirate.prefab_index].animal && brain.pirate.STATS.AI_GROUP != 2) return;
		if(brain.pirate.DragObject != null || !brain.AllowShipObjectInteraction() || brain.pirate.STATS.FISHING) return;
		
		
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
		
		
	}
	
	private void Logic(Brain brain, ShipItemData item){
		
		Tile tile = Engine.instance.Tiles[item.TILE_INDEX];
		
		if(tile.TYPE == Tile.TileTypes.ChickenNest){


			if(Engine.instance.Pirates[brain.pirate.prefab_index].animal){

				if(Engine.instance.Pirates[brain.pirate.prefab_index].NAME == "Chicken"){

					item = brain.ClosestShipItemTile(item);

					if(item.DATA1 > 0) return;
					if(delay > Time.time) return;
					if(!item.CanUse(brain.pirate,3f)) return;
					delay = Time.time + 1f;
					if(brain.NearShipTile(item.transform.position)){
						item.Use(brain.pirate,2f);
						Engine.instance.OtherEffect(brain.pirate.emblem.transform.position,21);
						// The XP gain is 5 to 9, since integer Random.Range excludes the top, plus
						// AGE; at age 3 that gives 8 to 12.
						brain.pirate.STATS.XP = brain.pirate.STATS.XP + Random.Range(5,10) + brain.pirate.STATS.AGE;
						brain.pirate.STATS.ActionEffectDelay = Time.time + 2f;
						
						// Random.Range(1,100) yields 1 to 99, so an egg is laid on 4 of the 99
						// values. The squawk pitch differs between the two cases.
						if(Random.Range(1,100) < 5)
						{
							item.DATA1++;
							SFX.instance.PlaySound2("chicken",false,Vector3.zero,Random.Range(0.5f,0.7f));
						}
						else{

							SFX.instance.PlaySound2("chicken",false,Vector3.zero,2.2f);

						}
					}
					else{
						item.Use(brain.pirate,2f);
						brain.pirate.GOTO(item.transform.position);
					}
				}


			}
			else{
				if(brain.pirate.STATS.AI_GROUP == 2){

					if(item.DATA1 <= 0) return;
					if(delay > Time.time) return;
					if(!item.CanUse(brain.pirate,3f)) return;
					delay = Time.time + 1f;
					if(brain.NearShipTile(item.transform.position)){
					
					
						item.Use(brain.pirate,2f);
						// Collecting always grants exactly one passive item 65, however large
						// DATA1 was.
						item.DATA1 = 0;


						Simulation.instance.AddAccuire(Language.GetTranslation(string.Format("{0} collected [77FF77]{1}[-]",
	                                                                              brain.pirate.name,
	                                                                              Language.GetTranslation(Engine.instance.Equips.PassiveItems[65].TAG).ToUpper())));
						Engine.instance.OurShipDATA.SIM_LOGIC.GiveItem("passive",65);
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
