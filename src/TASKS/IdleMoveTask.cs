/*
 * Moves a pirate around when it has nothing else to do. Update skips pirates that are dragging
 * something, not allowed to use ship objects, or have been idle for less than two seconds.
 */
using System;
using UnityEngine;

public class IdleMoveTask
{
	internal float IdleMoveDelay;

	public IdleMoveTask()
	{
		
	}

	internal void Update(Brain brain)
	{
		if (brain.pirate.DragObject != null || !brain.AllowShipObjectInteraction() || brain.pirate.idled + 2f > Time.time && brain.pirate.STATE == "IDLE")
		{
			return;
		}
		this.IdleMove(brain.pirate);
	}

	internal void IdleMove(Pirate pirate)
	{
		// Wanders only when the pirate has no path, no target, is not fishing or the captain, and
		// is free of blocksimulation, the 5-second wander delay and ActionEffectDelay plus two
		// seconds.
		if (pirate.path == null && pirate.blocksimulation < Time.time && !pirate.STATS.FISHING && pirate.STATS.TARGET == null && Engine.instance.OurShipDATA.Captain != pirate && this.IdleMoveDelay < Time.time && pirate.STATS.ActionEffectDelay < Time.time - 2f)
		{
			this.IdleMoveDelay = Time.time + 5f;
			// A pirate bound to a point, meaning BOUNDTO is non-zero, that has strayed beyond
			// BOUNDTO_RANGE goes back to it first.
			if (Vector3.Distance(pirate.STATS.BOUNDTO, pirate.prefab.transform.position) > pirate.STATS.BOUNDTO_RANGE && pirate.STATS.BOUNDTO != Vector3.zero)
			{
				pirate.GOTO(pirate.STATS.BOUNDTO);
				return;
			}
			else
			{
				// Otherwise it steps up to 3 units left or right.
				pirate.GOTO(pirate.prefab.transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f) * 3f, -0.4f, 0f));
				return;
			}
		}
		else if (pirate.path != null)
		{
			// While a path is being walked the delay keeps moving forward, so wandering starts at
			// least 5 seconds after the pirate stops.
			this.IdleMoveDelay = Time.time + 5f;
		}
	}
}
