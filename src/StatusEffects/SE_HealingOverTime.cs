using System;
using UnityEngine;

/// <summary>
/// SE that causes Pirates to heal over time.  
/// </summary>
public class SE_HealingOverTime : TickOverTimeStatusEffect
{
	private float prcLifePerTick;

    /// <summary>
    /// Duration, interval and tick count all stay zero here, so no tick fires until they are set.
    /// </summary>
    public SE_HealingOverTime()
    {
		OnTick += HealTick;
    }

	public SE_HealingOverTime(float duration, int numberOfTicks, float prcLifePerTick)
		: base("HealingOverTime", duration, numberOfTicks)
    {
		OnTick += HealTick;
		this.prcLifePerTick = prcLifePerTick;
    }

	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);

		// Add the Tick handler if it is missing
		if (OnTick == null)
			OnTick = HealTick;
	}

	private void HealTick()
	{
		// Needs Target, which OnApply sets.
		Target.STATS.AddLifePrc(prcLifePerTick);
	}

	public override string GetDescription()
	{
		// The total is the per-tick fraction times the tick count. For example, 0.02 over 5 ticks
		// reads 10%.
		return String.Format("Heals a total of {0}% of life in {1} ticks over {2} seconds.", prcLifePerTick * 100f * NumberOfTicks, NumberOfTicks, DurationInSeconds);
	}

}
