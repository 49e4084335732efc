using System;
using Pathfinding;

/// <summary>
/// SE that causes Pirates to be extra hungry and poop a log
/// </summary>
public class SE_Diarrhea : TickOverTimeStatusEffect
{
    public SE_Diarrhea()
    {
    }

    /// <summary>
    /// HungerHandler matches the name "Diarrhea" to quadruple drain, so the name must stay in sync.
    /// </summary>
    public SE_Diarrhea(float duration)
		: base("Diarrhea", duration, 10)
    {
    }

	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);
	}

	public override string GetDescription()
	{
		return String.Format("Upset stomach: more poop, more hunger loss!");
	}
}
