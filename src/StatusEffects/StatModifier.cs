/*
 * A set of per-stat deltas. CombineModifiers sums several sets into a new instance, and
 * GetDisplayString renders the non-zero core stats as colour-tagged text joined by a separator.
 */
using System.Collections.Generic;
using UnityEngine;


public class StatModifier
{
	// Empty constructor for JsonUtility... 
	public StatModifier()
	{
	}

	public StatModifier(int STR, int VIT, int INT, int AGI, int DEX, int LUCK)
	{
		this.STR = STR;
		this.VIT = VIT;
		this.INT = INT;
		this.AGI = AGI;
		this.DEX = DEX;
		this.LUCK = LUCK;
	}

	public int STR;
	public int VIT;
	public int INT;
	public int AGI;
	public int DEX;
	public int LUCK;
	/// <summary>
	/// HP, MORALE and HUNGER are neither summed by CombineModifiers nor shown by GetDisplayString.
	/// </summary>
	public int HP;
	public int MORALE;
	public int HUNGER;

	/// <summary>
	/// With no arguments this returns an all-zero modifier. A null element throws a
	/// NullReferenceException when its fields are read. For example, STR 2 plus STR -3 gives STR
	/// -1.
	/// </summary>
	public static StatModifier CombineModifiers(params StatModifier[] modifiers)
	{
		StatModifier newModifier = new StatModifier();

		foreach (StatModifier modifier in modifiers)
		{
			newModifier.STR += modifier.STR;
			newModifier.VIT += modifier.VIT;
			newModifier.INT += modifier.INT;
			newModifier.AGI += modifier.AGI;
			newModifier.DEX += modifier.DEX;
			newModifier.LUCK += modifier.LUCK;
		}

		return newModifier;
	}

	/// <summary>
	/// Each entry is the colour tag, a signed value and the stat name, closed by "[-]". For
	/// example, STR 2 and AGI -1 with the defaults give "[00ff00]+2 STR[-], [ff0000]-1 AGI[-]".
	/// </summary>
	public static string GetDisplayString(StatModifier modifier, string separator = ", ", string positiveColor = "[00ff00]", string negativeColor = "[ff0000]")
	{
		string result = string.Empty;

		List<string> modList = new List<string>();
		if (modifier.STR != 0)
			modList.Add(modifier.STR > 0 ? string.Format("{0}+{1} STR[-]", positiveColor, modifier.STR) : string.Format("{0}{1} STR[-]", negativeColor, modifier.STR));
		if (modifier.VIT != 0)
			modList.Add(modifier.VIT > 0 ? string.Format("{0}+{1} VIT[-]", positiveColor, modifier.VIT) : string.Format("{0}{1} VIT[-]", negativeColor, modifier.VIT));
		if (modifier.INT != 0)
			modList.Add(modifier.INT > 0 ? string.Format("{0}+{1} INT[-]", positiveColor, modifier.INT) : string.Format("{0}{1} INT[-]", negativeColor, modifier.INT));
		if (modifier.AGI != 0)
			modList.Add(modifier.AGI > 0 ? string.Format("{0}+{1} AGI[-]", positiveColor, modifier.AGI) : string.Format("{0}{1} AGI[-]", negativeColor, modifier.AGI));
		if (modifier.DEX != 0)
			modList.Add(modifier.DEX > 0 ? string.Format("{0}+{1} DEX[-]", positiveColor, modifier.DEX) : string.Format("{0}{1} DEX[-]", negativeColor, modifier.DEX));
		if (modifier.LUCK != 0)
			modList.Add(modifier.LUCK > 0 ? string.Format("{0}+{1} LUCK[-]", positiveColor, modifier.LUCK) : string.Format("{0}{1} LUCK[-]", negativeColor, modifier.LUCK));

		// If every stat is zero, the list is empty and the empty result is returned.
		if (modList.Count == 1)
		{
			return modList[0];
		}
		else if (modList.Count > 1)
		{
			for (int i = 0; i < modList.Count; i++)
			{
				// The separator goes between entries but not after the last one.
				result += i == modList.Count - 1 ? modList[i] : string.Format("{0}{1}", modList[i], separator);
			}
		}

		return result;
	}
}
