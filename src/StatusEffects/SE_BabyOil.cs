/*
 * A status effect that starts at five stacks and expires once its stacks reach zero. Its
 * description reports the remaining stacks as attacks.
 */
using System;
using Pathfinding;

public class SE_BabyOil : StatusEffect
{
	public SE_BabyOil()
		: base()
	{
		Name = "BabyOil";
		MaximumStacks = 5;
		CurrentStacks = 5;
	}

	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);

		// Expire when reach 0 stacks
		if (CurrentStacks <= 0)
		{
			Expired = true;
		}
	}

	public virtual void Refresh()
	{
	}

	public override string GetDescription()
	{
		return String.Format("For the next {0} attacks, 100% critical hit chance", CurrentStacks);
	}

}
