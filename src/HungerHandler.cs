/*
 * Drains hunger every half second for awake non-animal pirates; non-crew on an island are exempt.
 * The rate depends on difficulty, is four times higher with Diarrhea and stops while the pirate
 * carries a meal. Falling below zero costs 4% of max life and can kill the pirate. Hunger is
 * capped at its max. Every 12–17 seconds a pirate under 30% hunger plays a hungry cue, but only
 * when no enemies are present.
 */
using UnityEngine;

public class HungerHandler
{
	internal void Update(Pirate pi)
	{
		if (!Engine.instance.Pirates[pi.prefab_index].animal && !pi.STATS.SLEEPING)
		{
			if (pi.CurrentLocation == Engine.Locations.Island && pi.Team != Pirate.Teams.Crew)
			{
				return;
			}
			float num = 0f;
			// num stays 0 above difficulty 3, so hunger never drains there.
			if (STATE.GameDificulty() <= 1)
			{
				num = 0.25f;
			}
			else if (STATE.GameDificulty() <= 2)
			{
				num = 0.4f;
			}
			else if (STATE.GameDificulty() <= 3)
			{
				num = 0.8f;
			}
			if (pi.HasStatusEffect("Diarrhea"))
			{
				num *= 4f;
			}
			if (pi.DragObject != null && pi.DragObject.TYPE == Tile.TileTypes.Meal)
			{
				num = 0f;
			}
			if (pi.STATS.HUNGER_DELAY < Time.time)
			{
				pi.STATS.HUNGER_DELAY = Time.time + 0.5f;
				pi.STATS.HUNGER -= num;
			}
			if (pi.STATS.HUNGER < 0f)
			{
				if (pi.STATS.TalkDelay < Time.time)
				{
					pi.Talk(Language.GetTranslation(Engine.instance.LIBRARY.HungerMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.HungerMessages.Count)]), 15f, 30f);
				}
				// Resetting to 1 repeats the life loss each time hunger drops below zero again. At
				// 0.4 per half second it goes 1 → 0.6 → 0.2 → -0.2, so the loss recurs every 1.5
				// seconds.
				pi.STATS.HUNGER = 1f;
				pi.STATS.LIFE -= pi.STATS.LIFE_MAX * 0.04f;
				Engine.instance.OtherEffect(pi.prefab.transform.position + new Vector3(0f, 2f, 0f), 58);
				if (pi.STATS.LIFE <= 0f)
				{
					Engine.instance.OurShipDATA.KillPirate(pi);
				}
			}
			if (pi.STATS.HUNGER > pi.STATS.HUNGER_MAX)
			{
				pi.STATS.HUNGER = pi.STATS.HUNGER_MAX;
			}
			if (pi.hungerdelay < Time.time)
			{
				pi.hungerdelay = Time.time + UnityEngine.Random.Range(12f, 17f);
				if (pi.STATS.HUNGER_MAX * 0.3 > (double)pi.STATS.HUNGER && Engine.instance.OurShipDATA.enemies == 0)
				{
					SFX.instance.PlaySound2("hungry", false, Vector3.zero, UnityEngine.Random.Range(0.7f, 1.3f));
					Engine.instance.OtherEffect(pi.prefab.transform.position + new Vector3(0f, 2f, 0f), 49);
				}
			}
		}
	}
}
