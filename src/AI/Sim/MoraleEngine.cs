/*
 * Drains the morale of awake, non-animal pirates on team 0 that have no target, and turns them to
 * team 2 once morale drops below zero. The drain per second grows with brain.CrapsOnProximity,
 * which CleaningTask fills in, and is then scaled by group, passive, ability, status and
 * difficulty. An active cute-cat boost or a carried meal stops the drain. Once per second, the
 * mindset group is chosen from the fraction of MORALE_MAX the pirate still has.
 */
using UnityEngine;

public class MoraleHandler {

	internal void Update(Brain brain){
		if(!Engine.instance.Pirates[brain.pirate.prefab_index].animal && !brain.pirate.STATS.SLEEPING){
			if(brain.pirate.STATS.TEAM == 0 && brain.pirate.STATS.TARGET == null){

				// On the island, pirates not in the crew team are skipped. The inner if is the
				// body of the outer one, so elsewhere every team-0 pirate goes on.
				if(brain.pirate.CurrentLocation == Engine.Locations.Island)
				if(brain.pirate.Team != Pirate.Teams.Crew)
					return;

				int dificulty = STATE.GameDificulty();

				// Drain per second is a base of 0.4 plus 1/35 per counted crap. For example, 7
				// craps give 0.6, and being wet raises that to 0.75.
				float crap_factor = (0.4f + (brain.CrapsOnProximity / 35f) );

				if(brain.pirate.STATS.GROUP == 10){
					crap_factor /= 1.4f;
				}
				if(brain.pirate.STATS.PassiveID() == 10){
					crap_factor /= 1.4f;
				}
				if(brain.pirate.STATS.HasAbility("Loyal")){
					crap_factor /= 1.4f;
				}
				if(brain.pirate.HasStatusEffect("Wet")){
					crap_factor *= 1.25f;
				}
				
				
				// Below difficulty 3 the drain is capped at 1.5. From difficulty 3 up it is scaled
				// instead and not capped, so 0.75 becomes 0.75 * 1.5 + 0.2 = 1.325.
				if(crap_factor > 1.5f && dificulty < 3){
					crap_factor = 1.5f;
				}
				else if(dificulty > 2){
					crap_factor *= 1.5f;
					crap_factor += 0.2f;
				}


				if(brain.pirate.ANIMAL_BOOST == "CUTE CAT" && brain.pirate.ANIMAL_BOOST_TIME > Time.time)
					crap_factor = 0f;


				if(brain.pirate.DragObject != null)
				if(brain.pirate.DragObject.TYPE == Tile.TileTypes.MealDrink)
					crap_factor = 0f;

				// MORALE_DELAY limits the subtraction to once per second, so crap_factor is the
				// morale lost each second.
				if(brain.pirate.STATS.MORALE_DELAY < Time.time){
					brain.pirate.STATS.MORALE_DELAY = Time.time + 1f;
					brain.pirate.STATS.MORALE -= crap_factor;
				}


				if(brain.pirate.STATS.MORALE < 0){

					// A captain turning hostile clears the player's selection.
					if(brain.pirate == Engine.instance.OurShipDATA.Captain){
						Engine.instance.selected_pirate = -1;
					}

					// Turning hostile resets morale to 0 and returns before the mindset step.
					brain.pirate.STATS.TEAM = 2;
					brain.pirate.STATS.MORALE = 0;
					brain.pirate.SetGroup(1);
					brain.pirate.Talk(Language.GetTranslation(Engine.instance.LIBRARY.NegativeMessages[Random.Range(0,Engine.instance.LIBRARY.NegativeMessages.Count)]),15f,30f);

					AchievementTracker.instance.OnCrewmateTurnedHostile();
					return;
				}
				else{
					if(brain.pirate.STATS.MORALE > brain.pirate.STATS.MORALE_MAX){
						brain.pirate.STATS.MORALE = brain.pirate.STATS.MORALE_MAX;
					}
				}


				//Yop, the change mindset var is hardcoded...
				if(brain.pirate.mindsetdelay < Time.time && brain.pirate.STATS.GROUP != 10){

					brain.pirate.mindsetdelay = Time.time + 1f;

					if(Engine.instance.OurShipDATA.enemies == 0){
					//out of battle MAX would mean the mindset is fine..
						if(brain.pirate.STATS.MORALE_MAX * 0.6 < brain.pirate.STATS.MORALE)
							brain.pirate.SetGroup(5);
						else if(brain.pirate.STATS.MORALE_MAX * 0.3 < brain.pirate.STATS.MORALE)
							brain.pirate.SetGroup(6);
						else
							brain.pirate.SetGroup(4);
					}
					else if(brain.pirate.Team == Pirate.Teams.Crew){

						if(brain.pirate.STATS.MORALE_MAX * 0.6 < brain.pirate.STATS.MORALE)
							brain.pirate.SetGroup(5);
						else if(brain.pirate.STATS.MORALE_MAX * 0.3 < brain.pirate.STATS.MORALE)
							brain.pirate.SetGroup(6);
						else
							brain.pirate.SetGroup(4);
					}
				}


			}

		}
	}


}
