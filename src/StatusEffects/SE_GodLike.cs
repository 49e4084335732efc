/*
 * A timed buff. Built with a duration, it adds one StatModifier giving +50 to all six core stats.
 * The parameterless constructor adds no modifier and keeps the base defaults.
 */
using System;
using Pathfinding;

/// <summary>
/// SE that greatly boosts all stats of Pirates
/// </summary>
public class SE_GodLike : TickOverTimeStatusEffect
{
	public SE_GodLike()
    {
    }

	public SE_GodLike(float duration)
		: base("GodLike", duration, 10)
    {
		StatModifier godModifier = new StatModifier();
		godModifier.STR = 50;
		godModifier.VIT = 50;
		godModifier.INT = 50;
		godModifier.AGI = 50;
		godModifier.DEX = 50;
		godModifier.LUCK = 50;
		StatModifiers.Add(godModifier);
    }			

	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);
	}

	public override string GetDescription()
	{
		return String.Format("GODLIKE (dev cheat hax!)");
	}
}
