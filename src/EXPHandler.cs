/*
 * Each second, a team-0 pirate with no target gains XP equal to twice ACTUAL_INT plus its FAST
 * LEARNER level, scaled by difficulty and by an active captain chair. Once the total reaches
 * BASE_XP plus 500 per AGE, the pirate levels up and keeps the excess.
 */
using UnityEngine;

public class EXPHandler
{
	private float delay;

	internal void Update(Pirate pi)
	{
		if (pi.STATS.TEAM == 0 && this.delay < Time.time && pi.STATS.TARGET == null)
		{
			int num = (int)(pi.STATS.BASE_XP + pi.STATS.AGE * 500f);
			float num2 = pi.STATS.ACTUAL_INT * 2f;
			num2 += (float)pi.STATS.GetSkillLV("FAST LEARNER");
			// Difficulty 1 or below gives 1.5x and difficulty 3 gives 0.5x. Difficulty 2, or any
			// value above 3, leaves the gain unchanged.
			if (STATE.GameDificulty() <= 1)
			{
				num2 *= 1.5f;
			}
			else if (STATE.GameDificulty() <= 2)
			{
				num2 *= 1f;
			}
			else if (STATE.GameDificulty() <= 3)
			{
				num2 *= 0.5f;
			}
			if (Engine.instance.captain_chair > Time.time)
			{
				num2 *= 1.5f;
			}
			pi.STATS.XP += num2;
			this.delay = Time.time + 1f;
			if ((float)num <= pi.STATS.XP)
			{
				float xp = pi.STATS.XP - (float)num;
				Engine.instance.OurShipDATA.LevelUp(pi, pi.STATS.GROUP, false);
				pi.STATS.XP = xp;
				Simulation.instance.AddAccuire(string.Format(Language.GetTranslation("[ffff66]{0}[-] is now Lv.{1}"), pi.name, pi.STATS.AGE));
			}
		}
	}
}
