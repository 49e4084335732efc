/*
 * Starts pirate story 15, at most once every 600 seconds, for a "Cow" pirate in combat below 40%
 * life.
 */
using UnityEngine;

public class CowEvent
{
	private float delay;

	internal void Update(Pirate pi)
	{
		if (pi.STATS.ABILITY2 == "Cow" && pi.STATS.LIFE_MAX * 0.4f > pi.STATS.LIFE && pi.STATS.TARGET != null && this.delay < Time.time)
		{
			STATE.instance.story.A = pi;
			this.delay = Time.time + 600f;
			STATE.instance.PirateStory(15);
		}
	}
}
