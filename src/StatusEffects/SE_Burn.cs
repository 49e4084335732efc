using System;
using UnityEngine;

/// <summary>
/// SE that causes Pirates to take damage over time.  
/// Health is decreased by a percentage of maximum life every tick
/// </summary>
public class SE_Burn : TickOverTimeStatusEffect
{
	/// <summary>
	/// This is a fraction of maximum life per tick. Five ticks over five seconds take off 0.15 in
	/// total.
	/// </summary>
	private static float prcDamagePerTick = 0.03f;

    public SE_Burn()
		: base("Burn", 5, 5)
    {
		OnTick += Tick;
    }

	/// <summary>
	/// Tick is put back whenever OnTick has been cleared.
	/// </summary>
	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);

		// Add the Tick handler if it is missing
		if (OnTick == null)
			OnTick = Tick;
	}

	private void Tick()
	{
		if (Target != null)
		{
			Target.STATS.ReduceLifePrc(prcDamagePerTick);
		}
	}

	public override string GetDescription()
	{
		string result = "Target not found!";
		if (Target != null)
		{
			// The shown figure scales with CurrentStacks. With LIFE_MAX 200 and two stacks it
			// reads 200 * 0.03 * 2 = 12.
			float damagePerTick = Target.STATS.LIFE_MAX * prcDamagePerTick * this.CurrentStacks;
			result = String.Format("Deals {0} burn damage every second over {1} seconds.", damagePerTick, DurationInSeconds);
		}

		return result;
	}	

}
