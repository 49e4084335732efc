/*
 * Chooses an attack target for a pirate from the ship's crew list, or sends it to grapple the
 * player ship when none is found. Update searches only when the pirate is not on a hook and either
 * has no path or is set to attack the player ship. SearchAttackTarget runs up to two passes. The
 * first takes only crew that nobody else targets; if it finds nothing, the second also allows crew
 * that are already targeted. Afterwards it drops targets that are in another location or, for
 * non-captains, still in their grace period.
 */
using UnityEngine;

public class TargetingTask {

	
	internal void Update (Brain brain, float range) {
		
		if(brain.pirate.STATS.OnHook == null)
		if( brain.pirate.path == null || brain.pirate.attackplayership == true )
		SearchAttackTarget(brain, range);
	}
	
	internal void SearchAttackTarget(Brain brain, float agro_range){
		
		bool prioritize_players = false;
		// Pass i == 0 is strict; pass i == 1 relaxes the already-targeted rule.
		int count = 2;
		
		for (int i = 0; i < count; i++) {
			
			// Both passes are skipped while a target is already held or the pirate's prefab entry
			// is passive, which leaves prioritize_players false.
			if( brain.pirate.STATS.TARGET == null )
			if( ! Engine.instance.Pirates[brain.pirate.prefab_index].passive )
			{
				Pirate TARGET = null;
				float distance = 0;
				
				for (int j = 0; j < Engine.instance.OurShipDATA.Crew.size; j++) {
					// A crew member qualifies only if it is present, has a prefab, is past its
					// grace period, is on another team, is out of water, is not hooked, is not
					// shackled (shacklepos is zero), is reachable, and is within agro_range by 3D
					// distance.
					if( Engine.instance.OurShipDATA.Crew[j] != null )
					if( Engine.instance.OurShipDATA.Crew[j].prefab != null )
					if( Engine.instance.OurShipDATA.Crew[j].graceperiod < Time.time )
					if( Engine.instance.OurShipDATA.Crew[j].STATS.TEAM != brain.pirate.STATS.TEAM )
					if( Engine.instance.OurShipDATA.Crew[j].STATS.INWATER == false )
					if( Engine.instance.OurShipDATA.Crew[j].STATS.OnHook == null )
					if( Engine.instance.OurShipDATA.Crew[j].STATS.shacklepos == Vector3.zero )
					if( brain.pirate.CanTravelTo( Engine.instance.OurShipDATA.Crew[j].prefab.transform.position ) )
					if( Vector3.Distance(brain.pirate.prefab.transform.position, Engine.instance.OurShipDATA.Crew[j].prefab.transform.position ) < agro_range )
					{
						
						if( Engine.instance.OurShipDATA.IsTargetedByAnybody(Engine.instance.OurShipDATA.Crew[j], brain.pirate) == false || ( prioritize_players == false && i == 1  ) )
						{
							// Only two pairings count: team 0 against team 2 members of group 1,
							// and team 2 against team 0. For example, a team 0 pirate ignores team
							// 2 crew in group 0.
							if( ( brain.pirate.STATS.TEAM == 0 && Engine.instance.OurShipDATA.Crew[j].STATS.TEAM == 2 && Engine.instance.OurShipDATA.Crew[j].STATS.GROUP == 1 ) || ( brain.pirate.STATS.TEAM == 2 && Engine.instance.OurShipDATA.Crew[j].STATS.TEAM == 0 ) )
							{
								
								if( TARGET == null )
								{
									TARGET = Engine.instance.OurShipDATA.Crew[j];
									Vector3 POS = Engine.instance.OurShipDATA.Crew[j].prefab.transform.position;
									Vector3 POS2 = brain.pirate.prefab.transform.position;
									// Ranking uses XY distance only; the nearest wins, and on a
									// tie the earlier list entry is kept.
									distance = Vector2.Distance(new Vector2(POS.x, POS.y), new Vector2(POS2.x, POS2.y));
								}
								else
								{
									Vector3 POS = Engine.instance.OurShipDATA.Crew[j].prefab.transform.position;
									Vector3 POS2 = brain.pirate.prefab.transform.position;
									float DIST = Vector2.Distance(new Vector2(POS.x, POS.y), new Vector2(POS2.x, POS2.y));
									
									if( DIST < distance)
									{
										TARGET = Engine.instance.OurShipDATA.Crew[j];
										distance = DIST;
									}
									
								}
								
							}
						}
						
					}
				}
				
				if( TARGET != null )
				if( TARGET != brain.pirate ) {
					brain.pirate.STATS.TARGET = TARGET;
					prioritize_players = true;
					
				}
				
			}
		}
		
		// A pirate bound for the player ship grapples only when no new target was found in this
		// call, and it then returns before the cleanup.
		if(brain.pirate.attackplayership)
		if(prioritize_players == false)
		{
			Engine.instance.OurShipDATA.GrappleToPlayerShip(brain.pirate);
			return;
		}
		
		
		
		if(prioritize_players == true)
			brain.pirate.attackplayership = false;
		
		// The captain keeps targets that are in their grace period and drops them only when they
		// are in another location.
		if(Engine.instance.OurShipDATA.Captain == brain.pirate)
		{
			if( brain.pirate.STATS.TARGET != null)
			if( brain.pirate.CurrentLocation != brain.pirate.STATS.TARGET.CurrentLocation)
				brain.pirate.STATS.TARGET = null;
		}
		else
		if( brain.pirate.STATS.TARGET != null)
		if( brain.pirate.STATS.TARGET.graceperiod > Time.time || brain.pirate.CurrentLocation != brain.pirate.STATS.TARGET.CurrentLocation)
				brain.pirate.STATS.TARGET = null;
	}
	
}
