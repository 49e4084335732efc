/*
 * Heals a hurt pirate whose hunger is above 100, once per tick. Each tick adds VIT under Classic,
 * or floor(AGE/2 + ACTUAL_VIT/2) under Balanced, plus the MEDITATION level. Life is capped at max,
 * and a sleeper is woken when full. A sleeping pirate with a target is woken on every call.
 */
using UnityEngine;

public class HpRegenHandler
{
	internal void Update(Pirate pi)
	{
		if (pi.STATS.LIFE != pi.STATS.LIFE_MAX && pi.STATS.HUNGER > 100f && this.tick_delay < Time.time)
		{
			int num = STATE.GameDificulty();
			// The delay is set before the bleed and combat check, so those ticks pass without
			// healing. At difficulty 2 a tick comes every 10 seconds.
			this.tick_delay = Time.time + this.speed * (float)num;
			if (!pi.STATS.CONDITION.Contains("bleed") && pi.STATS.TARGET == null)
			{
				if (Engine.CurrentRuleset == Engine.Rulesets.Classic)
				{
					pi.STATS.LIFE += pi.STATS.VIT;
				}
				if (Engine.CurrentRuleset == Engine.Rulesets.Balanced)
				{
					pi.STATS.LIFE += Mathf.Floor(pi.STATS.AGE / 2f + pi.STATS.ACTUAL_VIT / 2f);
				}
				if (pi.STATS.SLEEPING)
				{
					// Sleeping replaces that delay with a flat 2.5 seconds, whatever the
					// difficulty.
					this.tick_delay = Time.time + this.speed / 2f;
					Engine.instance.OtherEffect(pi.prefab.transform.position + new Vector3(0f, 0.5f, 0f), 26);
				}
				int skillLV = pi.STATS.GetSkillLV("MEDITATION");
				if (skillLV > 0)
				{
					pi.STATS.AddSkillXP("MEDITATION", 10f + pi.STATS.ACTUAL_VIT / 5f);
				}
				pi.STATS.LIFE += (float)skillLV;
				if (pi.STATS.LIFE >= pi.STATS.LIFE_MAX)
				{
					pi.STATS.LIFE = pi.STATS.LIFE_MAX;
					if (pi.STATS.SLEEPING)
					{
						pi.MakeAwake();
					}
				}
			}
		}
		if (pi.STATS.SLEEPING && pi.STATS.TARGET != null)
		{
			pi.MakeAwake();
		}
	}

	private float speed = 5f;

	private float tick_delay;
}
