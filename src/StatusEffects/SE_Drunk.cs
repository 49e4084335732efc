/*
 * A stacking drunk effect that lasts 30 seconds per stack. The constructor creates a single
 * StatModifier, stores it in StatModifiers and keeps a direct reference to it. Each Update
 * rewrites that modifier's stats from the current stack count and re-attaches the drunk visual if
 * it is missing. OnRemove destroys the visual. Because ReduceStacksOnTimeout is set, each timeout
 * with more than one stack drops a stack and restarts the timer, so three stacks last about 90
 * seconds in total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pathfinding;

/// <summary>
/// SE that makes Pirates drunk, modifying their stats by the number of stacks
/// </summary>
public class SE_Drunk : TickOverTimeStatusEffect
{
	public SE_Drunk()
		: base("Drunk", 30, 10)
    {
		MaximumStacks = 5; // In practice, gotta kill 'em if thay ain't sober!
		ReduceStacksOnTimeout = true;
		StatModifier drunkStatModifier = new StatModifier();
		StatModifiers.Add(drunkStatModifier);
		DrunkStatModifier = drunkStatModifier;
    }

	[RuntimeField]
	public StatModifier DrunkStatModifier;						

	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);


		// If loaded from a save, StatModifier reference may be broken but List
		// will still contain the object
		if (DrunkStatModifier == null && StatModifiers.Count == 1)
		{
			// The constructor adds exactly one modifier, so a list holding a single entry means
			// that entry is the drunk modifier.
			DrunkStatModifier = StatModifiers[0];
		}


		if (DrunkStatModifier != null)
		{
			// Any stack count outside 1 to 5, including 0, leaves the modifier's last values in
			// place.
			switch (CurrentStacks)
			{
				case 1:
					{
						DrunkStatModifier.STR = 1;
						DrunkStatModifier.VIT = 0;
						DrunkStatModifier.INT = 0;
						DrunkStatModifier.AGI = -1;
						DrunkStatModifier.DEX = 0;
						DrunkStatModifier.LUCK = 1;
					}
					break;
				case 2:
					{
						DrunkStatModifier.STR = 2;
						DrunkStatModifier.VIT = 1;
						DrunkStatModifier.INT = 0;
						DrunkStatModifier.AGI = -1;
						DrunkStatModifier.DEX = -1;
						DrunkStatModifier.LUCK = 1;
					}
					break;
				case 3:
					{
						DrunkStatModifier.STR = 1;
						DrunkStatModifier.VIT = 0;
						DrunkStatModifier.INT = -1;
						DrunkStatModifier.AGI = -2;
						DrunkStatModifier.DEX = -2;
						DrunkStatModifier.LUCK = 2;
					}
					break;
				case 4:
					{
						DrunkStatModifier.STR = 0;
						DrunkStatModifier.VIT = -1;
						DrunkStatModifier.INT = -2;
						DrunkStatModifier.AGI = -3;
						DrunkStatModifier.DEX = -3;
						DrunkStatModifier.LUCK = 3;
					}
					break;
				case 5:
					{
						DrunkStatModifier.STR = -1;
						DrunkStatModifier.VIT = -2;
						DrunkStatModifier.INT = -3;
						DrunkStatModifier.AGI = -4;
						DrunkStatModifier.DEX = -5;
						DrunkStatModifier.LUCK = 5;
					}
					break;
			}
		}

		// If we're missing the drunk effect from our Pirate's visual, add it as it means we loaded from a save
		if (Target != null && Target.prefab != null && Target.prefab.transform.Find("DrunkEffect") == null)
		{
			// The visual is found again by its name, so the rename below is required. Without it,
			// Find would keep returning null and a new effect would be spawned every frame.
			GameObject drunkEffect = Engine.instance.OtherEffect(Target.prefab.transform.position, 69);
			drunkEffect.transform.SetParent(Target.prefab.transform, true);
			drunkEffect.name = "DrunkEffect";
		}
	}

	public override string GetDescription()
	{
		string statModDescription = string.Empty;

		if (DrunkStatModifier != null)
			statModDescription = StatModifier.GetDisplayString(DrunkStatModifier, ", ", "[C6FFB5]", "[FFB5B5]");

		// Format index {2} is the newline, used twice, so the stat list appears one blank line
		// below the flavour text.
		return string.Format("{0} {2}{2} {1}", GetDescriptionString(), statModDescription, Environment.NewLine);
	}

	private string GetDescriptionString()
	{
		switch (CurrentStacks)
		{
			case 1:
				return "Feeling a bit tipsy, tee-hee!";
			case 2:
				return "Feeling warm and fuzzy and social";
			case 3:
				return "Feeling a bit clumsy and wobbly";
			case 4:
				return "Oh shite, where's me mates?!";
			case 5:
				return "...yer arses ass and I'm the grass man, punk yeah ya havin' heathen...*hic*";
		}

		// This text is used for any stack count outside 1 to 5.
		return "This guy's under the influence of alcoholic beverages!";
	}

	public override void OnApply(Pirate target)
	{
		base.OnApply(target);
	}

	public override void OnRemove(Pirate target)
	{
		// Remove the visual effect 
		if (Target != null && Target.prefab != null)
		{
			// This matches the name given to the effect object in Update.
			Transform statusPrefab = Target.prefab.transform.Find("DrunkEffect");
			if (statusPrefab != null)
				UnityEngine.Object.Destroy(statusPrefab.gameObject);
		}

		// The base call clears Target, so the visual cleanup above must run before it.
		base.OnRemove(target);
	}
}
