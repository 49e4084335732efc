/*
 * Lets a pirate with the FISHING skill and a rod fish from our ship. Update checks the skill, the
 * ship, that nothing is dragged and whether fishing is allowed, then calls Logic. Logic starts the
 * Fishing coroutine only under open sky, and otherwise has the pirate walk over the edge. The
 * coroutine casts a line, watches for nearby fish, may land one, then fades the line out.
 * STATS.FISHING is the shared flag: clearing it from outside ends every loop early and cleans up
 * the line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FishingTask
{
	public FishingTask()
	{
		
	}

	internal void Update(Brain brain)
	{
		int skillLevel = brain.pirate.STATS.GetSkillLV("FISHING");
		if (skillLevel <= 0 || brain.pirate.prefab.transform.parent != Engine.instance.OurShipDATA.transform)
		{
			return;
		}
		if (brain.pirate.DragObject != null || !brain.AllowShipObjectInteractionFishing())
		{
			return;
		}
		if (brain.pirate.prefab.transform.parent == Engine.instance.OurShipDATA.transform)
		{
			this.Logic(brain, false);
			return;
		}
		this.Logic(brain, true);
	}

	private void Logic(Brain brain, bool enemy_ship)
	{
		int skillLevel = brain.pirate.STATS.GetSkillLV("FISHING");
		if (skillLevel <= 0)
		{
			return;
		}
		// Only a pirate whose equipped weapon name contains "Rod" can fish.
		if (brain.pirate.STATS.EQUIP1 != -1 && Engine.instance.Equips.ITEMS[brain.pirate.STATS.EQUIP1].WEAPON_NAME.Contains("Rod"))
		{
			// Holds off other simulation for two seconds; calling this on each update keeps it
			// held off while the pirate stays put.
			brain.pirate.blocksimulation = Time.time + 2f;
			RaycastHit raycastHit = new RaycastHit();
			// A hit from the upward ray means something blocks the sky, so the pirate is not yet
			// at the open edge.
			if (!Physics.Raycast(brain.pirate.prefab.transform.position, Vector3.up, out raycastHit, float.PositiveInfinity, (int)Engine.instance.blocklayermask))
			{
				// The FISHING flag stops a second coroutine starting while one is already running.
				if (!brain.pirate.STATS.FISHING)
				{
					brain.pirate.path = null;
					brain.pirate.STATS.FISHING = true;
					brain.StartCoroutine(this.Fishing(brain.pirate));
					return;
				}
				return;
			}
			else
			{
				if (brain.pirate.path == null)
				{
					brain.pirate.WalkOverEdge();
				}
				return;
			}
		}
	}

	private System.Collections.IEnumerator Fishing(Pirate pi)
	{
		int skillLevel = pi.STATS.GetSkillLV("FISHING");
		pi.fish_delay2 = Time.time + 2f;
		yield return new WaitForSeconds(0.1f);
		GameObject line = UnityEngine.Object.Instantiate(Engine.instance.RandomPrefabs[18]) as GameObject;
		line.transform.position = pi.prefab.transform.position + new Vector3(0f, 1f, -5f);
		pi.MakeWeaponAnimation();
		SFX.instance.PlaySound2("grapple_shoot", false, Vector3.zero, 2f);
		float progress = 0f;
		// The cast runs 20 steps of 0.025 and eases the line toward a point at y -7.1, four units
		// to the pirate's right.
		while (progress < 0.5f && pi.STATS.FISHING)
		{
			progress += 0.025f;
			line.transform.position = Vector3.Lerp(line.transform.position, new Vector3(pi.prefab.transform.position.x, -7.1f, -5f) + pi.prefab.transform.right * 4f, progress);
			yield return new WaitForSeconds(0.01f);
		}
		if (pi.STATS.FISHING)
		{
			line.transform.position = Vector3.Lerp(line.transform.position, new Vector3(pi.prefab.transform.position.x, -7.1f, -5f) + pi.prefab.transform.right * 4f, 1f);
			Engine.instance.OtherEffect(new Vector3(pi.prefab.transform.position.x, -7.1f, -10f) + pi.prefab.transform.right * 4f, Engine.EffectType.Splash);
			SFX.instance.PlaySound2("splash", false, Vector3.zero, 2f);
		}
		// Progress goes from 0.5 to 60 in steps of 0.5 every 0.1 s, which is 119 ticks, about 12
		// seconds, unless a catch ends it sooner.
		while (progress < 60f && pi.STATS.FISHING)
		{
			yield return new WaitForSeconds(0.1f);
			progress += 0.5f;
			for (int i = 0; i < Wild.instance.SpawnedWilds.Count; i++)
			{
				Wild wild = Wild.instance.SpawnedWilds[i];
				// Only spawned wilds with index 1 that are within 1.3 horizontally of the line
				// count as a bite.
				if (wild.index != 1 || Mathf.Abs(line.transform.position.x - wild.transform.position.x) >= 1.3f)
				{
					continue;
				}
				pi.STATS.AddSkillXP("FISHING", 1);
				Engine.instance.OtherEffect(wild.transform.position + new Vector3(0f, 0f, -10f), Engine.EffectType.FishBite);
				// The integer Random.Range(1, 1000) yields 1 to 999; with skill 2 a roll of 13 or
				// less lands the fish, 13 chances in 999.
				if (UnityEngine.Random.Range(1, 1000) <= 7 + skillLevel * 3)
				{
					SFX.instance.PlaySound2("fishing", false, Vector3.zero, UnityEngine.Random.Range(0.8f, 1.2f));
					wild.catched = pi.prefab.transform.position + new Vector3(0f, 1f, 0f);
					Engine.instance.DisplayText(Color.white, "[FFFFFF]FISH[-]", 3f, pi.prefab.transform.position, new Vector3(0f, 2f, 0f));
					pi.STATS.XP = pi.STATS.XP + UnityEngine.Random.Range(10, 20);
					if (pi.STATS.TEAM == 0)
					{
						// Only team 0 gets the catch, one tile 20, added to the inventory.
						Engine.instance.AddTileFromInventory(20, 1);
					}
					progress = 100f;
				}
				// Only the first fish within range is checked on each tick, whether it is caught
				// or not.
				break;
			}
		}
		// The added Rigidbody lets the line fall under physics while it fades out over about ten
		// steps of 0.1 alpha.
		line.AddComponent<Rigidbody>();
		progress = 1f;
		while (progress > 0f && pi.STATS.FISHING)
		{
			progress -= 0.1f;
			line.renderer.material.SetColor("_TintColor", new Color(0f, 0f, 0f, progress));
			yield return new WaitForSeconds(0.025f);
		}
		UnityEngine.Object.Destroy(line);
		// Resetting idled and FISHING lets other tasks, and the next cast, take over.
		pi.idled = 0f;
		pi.STATS.FISHING = false;
	}
}
