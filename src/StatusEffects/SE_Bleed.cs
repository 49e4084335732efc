using System;
using UnityEngine;

/// <summary>
/// SE that causes Pirates to take damage over time.  
/// Health is decreased by damage_per_sec for duration_in_sec
/// </summary>
public class SE_Bleed : TickOverTimeStatusEffect
{
    public float damagePerTick;

    public SE_Bleed()
		: base("Bleed", 10, 10)
    {
		OnTick += Tick;
    }

    /// <summary>
    /// This overload does not subscribe Tick; Update attaches it later. With ten ticks over ten
    /// seconds the interval is 1 s, so damagePerSecond is also the damage per tick.
    /// </summary>
    public SE_Bleed(float damagePerSecond)
		: base("Bleed", 10, 10)
    {
        damagePerTick = damagePerSecond;
    }

	/// <summary>
	/// On the first Update no tick can fire (10 &lt; 10 * 1 is false), so attaching Tick after
	/// base.Update loses nothing.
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
			Target.STATS.AddLife(-damagePerTick);
			Engine.instance.OtherEffect(Target.prefab.transform.position + new Vector3(0, 0, 0.5f), 36);
		}
	}

	public override string GetDescription()
	{
		string result = "Target not found!";
		if (Target != null)
		{
			result = String.Format("Deals {0} bleed damage every second over {1} seconds.", damagePerTick, DurationInSeconds);
		}

		return result;
	}	

}
