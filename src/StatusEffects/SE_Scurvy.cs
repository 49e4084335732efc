/*
 * A stacking scurvy effect that derives straight from StatusEffect, so it has no timer and nothing
 * in this class sets Expired. Each Update first rewrites the single stat modifier from the stack
 * count. It then counts down a one-second cooldown and, from three stacks up, takes a fraction of
 * life through ReduceLifePrc when the cooldown runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pathfinding;

/// <summary>
/// SE that weakens Pirates with stat penalties by stack count,
/// and damages them every second from 3 stacks on
/// </summary>
public class SE_Scurvy : StatusEffect
{
	private static float prcDamagePerTick = 0.01f;

	public SE_Scurvy()
    {
		Name = "Scurvy";
		MaximumStacks = 5; // Stackable up to 5 times
		// The cooldown starts full, so the first damage comes one cooldown after construction.
		RemainingCooldown = DamageCooldown;
		StatModifier scurvyStatmod = new StatModifier();
		StatModifiers.Add(scurvyStatmod);
		ScurvyStatModifier = scurvyStatmod;
    }

	[RuntimeField]
	private float DamageCooldown = 1.0f;

	private float RemainingCooldown;

	[RuntimeField]
	public StatModifier ScurvyStatModifier;

	private void UpdateStatModifier()
	{
		// If loaded from a save, StatModifier reference may be broken but List
		// will still contain the object
		if (ScurvyStatModifier == null && StatModifiers.Count == 1)
		{
			// Exactly one modifier is added in the constructor, so a single list entry is taken to
			// be the scurvy modifier.
			ScurvyStatModifier = StatModifiers[0];
		}


		if (ScurvyStatModifier != null)
		{
			// One stack zeroes every stat. Counts outside 1 to 5 leave the previous values
			// untouched.
			switch (CurrentStacks)
			{
				case 1:
					{
						ScurvyStatModifier.STR = 0;
						ScurvyStatModifier.VIT = 0;
						ScurvyStatModifier.INT = 0;
						ScurvyStatModifier.AGI = 0;
						ScurvyStatModifier.DEX = 0;
						ScurvyStatModifier.LUCK = 0;
					}
					break;
				case 2:
					{
						ScurvyStatModifier.STR = -1;
						ScurvyStatModifier.VIT = -1;
						ScurvyStatModifier.INT = -1;
						ScurvyStatModifier.AGI = -1;
						ScurvyStatModifier.DEX = -1;
						ScurvyStatModifier.LUCK = 1;
					}
					break;
				case 3:
					{
						ScurvyStatModifier.STR = -2;
						ScurvyStatModifier.VIT = -2;
						ScurvyStatModifier.INT = -2;
						ScurvyStatModifier.AGI = -2;
						ScurvyStatModifier.DEX = -2;
						ScurvyStatModifier.LUCK = 2;
					}
					break;
				case 4:
					{
						ScurvyStatModifier.STR = -5;
						ScurvyStatModifier.VIT = -5;
						ScurvyStatModifier.INT = -5;
						ScurvyStatModifier.AGI = -5;
						ScurvyStatModifier.DEX = -5;
						ScurvyStatModifier.LUCK = 5;
					}
					break;
				case 5:
					{
						ScurvyStatModifier.STR = -10;
						ScurvyStatModifier.VIT = -10;
						ScurvyStatModifier.INT = -10;
						ScurvyStatModifier.AGI = -10;
						ScurvyStatModifier.DEX = -10;
						ScurvyStatModifier.LUCK = 10;
					}
					break;
			}
		}
	}

	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);

		UpdateStatModifier();

		RemainingCooldown -= Time.deltaTime;
		if (RemainingCooldown <= 0)
		{
			// The fractions per cooldown are 0.005 at three stacks, 0.01 at four and 0.05 at five.
			// One or two stacks do no damage.
			switch (CurrentStacks)
			{
				case 3:
				{
					PoisonTick(0.005f);
				}
				break;
				case 4:
				{
					PoisonTick(0.01f);
				}
				break;
				case 5:
				{
					PoisonTick(0.05f);
				}
				break;
			}

			// The timer is reset to the full cooldown rather than adding to it, so any overshoot
			// is dropped and at most one hit lands per Update.
			RemainingCooldown = DamageCooldown;
		}
	}

	private void PoisonTick(float lifePrc)
	{
		// Damage is skipped while the effect has no target.
		if (Target != null)
		{
			Target.STATS.ReduceLifePrc(lifePrc);
		}
	}

	public override string GetDescription()
	{
		string ailmentDescriptions = string.Empty;

		switch (CurrentStacks)
		{
			case 1:
			{
				ailmentDescriptions = "Having a craving for some fresh fruits or vegetables";
			}
			break;
			case 2:
			{
				ailmentDescriptions = "Feeling lethargic and a bit weak";
			}
			break;
			case 3:
			{
				ailmentDescriptions = "Having a strange rash and not feeling well";
			}
			break;
			case 4:
			{
				ailmentDescriptions = "Teeth seem loose and mouth is dry and sore. Feeling irritable and a bit feverish";
			}
			break;
			case 5:
			{
				ailmentDescriptions = "High fever, shortness of breath, skin is looking yellow. This guy won't live long!";
			}
			break;
		}

		// The cure hint is appended after a blank line at every stack level. For counts outside 1
		// to 5 it is the whole description.
		ailmentDescriptions += string.Format("{0}{0}Eat something containing [5667FF]Vitamins[-] to get well, untreated Scurvy is FATAL!", Environment.NewLine);

		return ailmentDescriptions;
	}
}
