using System;
using Pathfinding;


/// <summary>
/// SE that demoralizes faster while... duh... wet!
/// </summary>
public class SE_Wet : TickOverTimeStatusEffect
{
	public SE_Wet()
    {
    }

	public SE_Wet(float duration)
		: base("Wet", duration, 10)
    {
    }

	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);
	}

	public override string GetDescription()
	{
		return String.Format("Wet and uncomfortable: morale drains 25% faster!");
	}

}
