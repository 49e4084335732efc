using System;
using System.Linq;
using UnityEngine;
using Pathfinding;

/// <summary>
/// SE that causes Pirates to take damage over time.  
/// Health is decreased by a percentage of maximum life per stack every tick
/// </summary>
public class SE_Poison : TickOverTimeStatusEffect
{
	/// <summary>
	/// Deals 1% of max life per stack each tick: 5 stacks on 200 max life cost 10 life per tick.
	/// </summary>
	private static float prcDamagePerTick = 0.01f;

	public SE_Poison()
		: base("Poison", 10, 10)
    {
		// The handler is lost on load, so Update restores it when OnTick is null.
		OnTick += PoisonTick;
		MaximumStacks = 5; // Stackable up to 5 times
    }

	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);

		// Add the Tick handler if it is missing
		if (OnTick == null)
			OnTick = PoisonTick;

		// If we're missing the poison effect from our Pirate's visual, add it as it means we loaded from a save
		if (Target != null && Target.prefab != null && Target.prefab.transform.Find("PoisonEffect") == null)
		{
			GameObject poisonEffect = Engine.instance.OtherEffect(Target.prefab.transform.position, 70);
			poisonEffect.transform.SetParent(Target.prefab.transform, true);
			// This name must match the Find in Update and OnRemove, or a new effect spawns every
			// Update.
			poisonEffect.name = "PoisonEffect";
		}
	}

	public override void OnRemove(Pirate target)
	{
		// Remove the visual effect 
		if (Target != null && Target.prefab != null)
		{        
			Transform statusPrefab = Target.prefab.transform.Find("PoisonEffect");
			if (statusPrefab != null)
				UnityEngine.Object.Destroy(statusPrefab.gameObject);
		}

		base.OnRemove(target);
	}

	private void PoisonTick()
	{
		if (Target != null)
		{
			Target.STATS.ReduceLifePrc(prcDamagePerTick * CurrentStacks);
		}
	}

	public override string GetDescription()
	{
		// Damage depends on the target's LIFE_MAX, so no figure is possible without a target.
		string result = "Target not found!";
		if (Target != null)
		{
			float damagePerTick = Target.STATS.LIFE_MAX * prcDamagePerTick * CurrentStacks;
			result = String.Format("Deals {0} poison damage every second over {1} seconds. Stackable, maximum of {2} stacks.", damagePerTick, DurationInSeconds, MaximumStacks);
		}

		return result;
	}
}
