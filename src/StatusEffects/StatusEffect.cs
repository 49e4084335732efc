/*
 * The base for status effects. It holds the name, stack limits, an expiry flag, the target pirate
 * and a list of stat modifiers. OnApply and OnRemove set and clear Target and Applied.
 * GetDescription uses Description or a fallback text, followed by the combined stat modifiers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// This is a Status Effect. It's kind of like a bad multiplayer spell.
/// Modifies attributes on pirates.  Has a duration. etc.
/// </summary>
public class StatusEffect
{
    public StatusEffect()
    {
	    Name = "Status Effect";
		MaximumStacks = 1;
		CurrentStacks = 0;
		Expired = false;
		Target = null;
    }

	public string Name;
	public bool Expired;
	public int MaximumStacks;
	public int CurrentStacks;
	public string Description;

	[RuntimeField]
	public bool Applied;
	[RuntimeField]
	public Pirate Target;

	public List<StatModifier> StatModifiers = new List<StatModifier>();

	public virtual void Update(float deltaTime)
	{
	}

	public virtual void OnApply(Pirate target)
	{
		Target = target;
		Applied = true;
		Debug.Log(String.Format("Status Effect '{0}' applied to {1}!", Name, target.name));
	}

	public virtual void OnRemove(Pirate target)
	{
		// Target is cleared here, so subclasses must finish any cleanup that needs Target before
		// they call this base method.
		Target = null;
		Applied = false;
		Debug.Log(String.Format("Status Effect '{0}' removed from {1}!", Name, target.name));
	}

	public virtual string GetDescription()
	{
		string result = string.Empty;

		if (string.IsNullOrEmpty(Description))
		{
			result = "This is the default description for the statuseffect";
		}
		else
		{
			result = Description;
		}

		// The modifiers are summed first, so opposing values cancel out. If they all sum to zero,
		// only the blank line is appended.
		if (StatModifiers.Count > 0)
		{
			return String.Format("{0} {2}{2} {1}", result, StatModifier.GetDisplayString(StatModifier.CombineModifiers(StatModifiers.ToArray()), ", ", "[C6FFB5]", "[FFB5B5]"), Environment.NewLine);
		}
		
		return result;
	}


}
