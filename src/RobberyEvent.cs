/*
 * For a "Robbery" pirate in combat, starts pirate story 12 when any crew member, captain included,
 * is within 4 units horizontally. It then waits 600 seconds before it can fire again.
 */
using System.Collections.Generic;
using UnityEngine;

public class RobberyEvent
{
	private float delay;

	internal void Update(Pirate pi)
	{
		if (pi.STATS.ABILITY2 == "Robbery" && pi.STATS.TARGET != null && this.delay < Time.time)
		{
			List<int> crewIndexesIncCaptain = Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewIndexesIncCaptain(0);
			for (int i = 0; i < crewIndexesIncCaptain.Count; i++)
			{
				Pirate pirate = Engine.instance.OurShipDATA.Crew[crewIndexesIncCaptain[i]];
				if (pirate != null)
				{
					float num = Mathf.Abs(pi.prefab.transform.position.x - pirate.prefab.transform.position.x);
					if (num < 4f)
					{
						STATE.instance.story.A = pi;
						this.delay = Time.time + 600f;
						STATE.instance.PirateStory(12);
						// Breaking at the first nearby crew member starts the story just once per
						// trigger.
						break;
					}
				}
			}
		}
	}
}
