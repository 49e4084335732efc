/*
 * Update raises a once-per-second counter for awake team-0 pirates aboard our ship. When the
 * counter passes a threshold that skill raises, Update resets it, calls Crap and cuts morale. Crap
 * grants XP and can reset the counter again, play a sound and place tile 54 under the pirate.
 * Callers can pass spawn false to Crap to skip the tile.
 */
using UnityEngine;

public class CrapHandler
{
	private float crapdelay;

	internal void Update(Pirate pi)
	{
		if (pi.STATS.TEAM == 0 && !pi.STATS.SLEEPING && this.crapdelay < Time.time)
		{
			if (pi.prefab.transform.parent != Engine.instance.OurShipDATA.transform)
			{
				return;
			}
			int skillLV = pi.STATS.GetSkillLV("TOILET STUDY");
			// The threshold rises 10 per TOILET STUDY level, so level 2 needs more than 140 ticks.
			// Crossing it costs 4% of max morale.
			if (pi.STATS.crap > 120 + skillLV * 10)
			{
				pi.STATS.crap = 0;
				this.Crap(pi, true);
				pi.STATS.MORALE -= pi.STATS.MORALE_MAX / 100f * 4f;
			}
			else if (pi.HasStatusEffect("Diarrhea"))
			{
				// Diarrhea fills the counter 25 times faster than the normal one-per-tick rise.
				pi.STATS.crap += 25;
			}
			else
			{
				pi.STATS.crap++;
			}
			this.crapdelay = Time.time + 1f;
		}
	}

	internal void Crap(Pirate pi, bool spawn)
	{
		if (pi.STATS.PassiveID() == 96)
		{
			pi.STATS.XP += 200f;
		}
		pi.STATS.AddSkillXP("TOILET STUDY", (float)UnityEngine.Random.Range(70, 100));
		// XP is granted even when these checks fail. The reset, sound, effect and tile happen only
		// aboard our ship, with gravity on and passive 4 absent.
		if (pi.prefab.transform.parent == Engine.instance.OurShipDATA.transform && pi.prefab.GetComponent<Rigidbody>().useGravity && pi.STATS.PassiveID() != 4)
		{
			pi.STATS.crap = 0;
			if (pi.STATS.GetSkillLV("POOP MACHINE") > 0)
			{
				// POOP MACHINE restarts the counter at half of base_crap instead of zero.
				pi.STATS.crap = pi.STATS.base_crap / 2;
			}
			SFX.instance.PlaySound2("fart", false, pi.prefab.transform.position, UnityEngine.Random.Range(0.2f, 1.2f));
			Engine.instance.OtherEffect(pi.emblem.transform.position, 22);
			if (pi.STATS.PassiveID() != 119 && spawn)
			{
				Engine.instance.ConstructTile(pi.prefab.transform.position + new Vector3(0f, -0.1f, (float)Engine.instance.Tiles[54].LAYER), 54, false, false);
				if (pi.name == "Horke")
				{
					AchievementTracker.instance.OnHorkePooped();
				}
			}
		}
	}
}
