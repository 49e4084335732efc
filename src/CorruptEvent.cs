/*
 * Starts pirate story 13, at most once every 600 seconds, for a "Corrupt" pirate in combat below
 * half life.
 */
using UnityEngine;

public class CorruptEvent
{
	private float delay;

	internal void Update(Pirate pi)
	{
		if (pi.STATS.ABILITY2 == "Corrupt" && pi.STATS.LIFE_MAX * 0.5f > pi.STATS.LIFE && pi.STATS.TARGET != null && this.delay < Time.time)
		{
			STATE.instance.story.A = pi;
			this.delay = Time.time + 600f;
			STATE.instance.PirateStory(13);
		}
	}
}
