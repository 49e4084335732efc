/*
 * Keeps the captain of our ship using the captain chair. Only a crew-team pirate who is the
 * captain and is parented to the ship scans items. Logic either walks to the nearest chair or,
 * once there, refreshes Engine.instance.captain_chair.
 */
using UnityEngine;

public class CaptainChair {
	
	private float talkdelay;
	
	internal void Update(Brain brain){

		if(brain.pirate.Team != Pirate.Teams.Crew)
			return;

		if(!brain.AllowShipObjectInteraction() || brain.pirate.STATS.FISHING || brain.pirate != Engine.instance.OurShipDATA.Captain) return;
		
		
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
	
	private float delay;
	private void Logic(Brain brain, ShipItemData item){



		Tile tile = Engine.instance.Tiles[item.TILE_INDEX];
		
		if(tile.TYPE == Tile.TileTypes.CaptainChair){


			item = brain.ClosestShipItemTile(item);

			// The checks run at most once per second, and delay is only set after CanUse passes.
			if(delay > Time.time) return;
			if(!item.CanUse(brain.pirate,3f)) return;
			delay = Time.time + 1f;
			if(brain.NearShipTile(item.transform.position)){


				if(talkdelay < Time.time){
					// Chair messages are spoken at most every 4 seconds.
					talkdelay = Time.time + 4f;
					brain.pirate.Talk(Engine.instance.LIBRARY.CaptainChairMessages[Random.Range(0,Engine.instance.LIBRARY.CaptainChairMessages.Count)],7f,13f);
				}


				item.Use(brain.pirate,1f);

				// The timestamp lapses 2 seconds after the captain stops using the chair.
				Engine.instance.captain_chair = Time.time + 2f;

			}
			else{
				item.Use(brain.pirate,1f);
				brain.pirate.GOTO(item.transform.position);
			}
		}
	}
}
