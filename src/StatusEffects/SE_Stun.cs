using System;
using UnityEngine;

/// <summary>
/// SE that causes Pirates to be stunned for duration and unable to act
/// </summary>
public class SE_Stun : TickOverTimeStatusEffect
{
    /// <summary>
    /// This effect has no OnTick handler: the five ticks pass with no effect and the stun lasts
    /// five seconds.
    /// </summary>
    public SE_Stun()
		: base("Stun", 5, 5)
    {
    }

	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);
	}

	public override string GetDescription()
	{
		string result = "Target not found!";
		if (Target != null)
		{
			result = String.Format("Stunned for {0} seconds. Can't move or attack, dodge reduced to 0.", DurationInSeconds);
		}

		return result;
	}	

	// Stunned pirates can't run, walk, attack can't attack, dodge reduced to 0
	public override void OnApply(Pirate target)
	{
		base.OnApply (target);

		Engine.instance.OtherEffect(target.prefab.transform.position, 39);

		// The stun works by adding 5 to both attack delays when it is applied, not through ticks.
		target.STATS.AttackDelay += 5;
		target.STATS.RangedAttackDelay += 5;
	}

}
