/*
 * A timed buff. Built with a duration, it adds one StatModifier giving +2 to all six core stats.
 * Its description replaces the base stat listing with fixed text plus the duration, which is 0
 * when the parameterless constructor is used.
 */
using System;
using Pathfinding;

/// <summary>
/// SE that boosts all stats of Pirates
/// </summary>
public class SE_SeaBlessing : TickOverTimeStatusEffect
{
	public SE_SeaBlessing()
    {
    }

	public SE_SeaBlessing(float duration)
		: base("Sea Blessing", duration, 10)
    {
		StatModifier statModifier = new StatModifier();
		statModifier.STR = 2;
		statModifier.VIT = 2;
		statModifier.INT = 2;
		statModifier.AGI = 2;
		statModifier.DEX = 2;
		statModifier.LUCK = 2;
		StatModifiers.Add(statModifier);
    }			

	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);
	}

	public override string GetDescription()
	{
		return String.Format("Sea Shanty: +2 to all stats for {0} seconds", DurationInSeconds);
	}

}
