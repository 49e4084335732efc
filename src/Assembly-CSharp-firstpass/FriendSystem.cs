/*
 * Drives the social behaviour of crew on our ship, one crew index per call. Simulate is the
 * per-crew entry point: after any idle voice line that is due, it throttles itself to once a
 * second. It then tries, in order, a tavern visit, a weapon-smith upgrade, or pairing up for a
 * chat; Merchant and Citizen crew instead show weapons and speak idle lines. Each pair's
 * conversation lives in STATS fields talk_target, talk_ready_delay, talk_delay and
 * old_talk_target_delay: SeekNewFriendship sets them, Hello and Talk advance them, and Talk clears
 * them when time is up. The GetFriend/AddFriend store holds per-name friendship scores and also
 * per-island keys that record the day a tavern or upgrade was used.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendSystem : object
{
	public FriendSystem()
	{
		
	}

	/// <summary>
	/// Opens a conversation: crew greets target by name with a random greeting and calls AddFriend
	/// for target with a change of 0. Both sides are then stamped with each other's index and an
	/// end time 61 seconds ahead, which Talk checks to end the chat.
	/// </summary>
	public void Hello(int index, int target)
	{
		Pirate crew = Engine.instance.OurShipDATA.Crew[index];
		Pirate target2 = Engine.instance.OurShipDATA.Crew[target];
		
		string myString = Engine.instance.LIBRARY.friend_hello[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_hello.Count)];
		myString = Language.GetTranslation(myString);
		
		myString = myString.Replace("[X]", target2.name);
		
		crew.Talk2(myString, 9, 15);
		crew.STATS.AddFriend(target2.name, 0);
		
		crew.STATS.old_talk_target = target;
		crew.STATS.old_talk_target_delay = Time.time + 61;
		
		target2.STATS.old_talk_target = index;
		target2.STATS.old_talk_target_delay = Time.time + 61;
	}
	
	public void Talk(int index, int target)
	{
		Pirate crew = Engine.instance.OurShipDATA.Crew[index];
		Pirate target2 = Engine.instance.OurShipDATA.Crew[target];
		
		// frien is crew's score toward target2, and together with the morale gap it alone selects
		// the branch below.
		int frien = crew.STATS.GetFriend(target2.name);
		int frien2 = crew.STATS.GetFriend(crew.name);
		
		string myString = string.Empty;
		
		// Bully trait: a 10% roll on each Talk, only for team 0, calls the ship's TakeDamage with
		// target2 first and crew second, before a chat line is chosen.
		if (crew.STATS.GetSkillLV("BULLY") > 0)
		{
			if (UnityEngine.Random.Range(0, 100) < 10)
			{
				if (crew.STATS.TEAM == 0)
				{
					Engine.instance.OurShipDATA.TakeDamage(target2, crew);
				}
			}
		}
		
		// Branches are checked in order. Near-neutral pairs (|frien| at most 30) split by morale
		// gap: over 200, e.g. 450 vs 200 gives 250, yields a negative line and -5 both ways;
		// otherwise a neutral line and +3. Scores between 30 and 60, or above 60, give a happy
		// line and +4; between -60 and -30, or below -60, a bad line and -4. A score of exactly 60
		// or -60 matches no branch, so nothing is said or changed.
		if (Mathf.Abs(crew.STATS.MORALE - target2.STATS.MORALE) > 200 && Mathf.Abs(frien) <= 30)
		{
			myString = Engine.instance.LIBRARY.friend_negative[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_negative.Count)];
			myString = Language.GetTranslation(myString);
			
			myString = myString.Replace("[X]", target2.name);
			
			crew.Talk2(myString, 9, 15);
			crew.STATS.AddFriend(target2.name, -5);
			target2.STATS.AddFriend(crew.name, -5);
		}
		else  if (Mathf.Abs(crew.STATS.MORALE - target2.STATS.MORALE) <= 200 && Mathf.Abs(frien) <= 30)
		{
			myString = Engine.instance.LIBRARY.friend_neutral[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_neutral.Count)];
			myString = Language.GetTranslation(myString);
			
			myString = myString.Replace("[X]", target2.name);
			
			crew.Talk2(myString, 9, 15);
			crew.STATS.AddFriend(target2.name, 3);
			target2.STATS.AddFriend(crew.name, 3);
		}
		else if (frien > 30 && frien < 60)
		{
			myString = Engine.instance.LIBRARY.friend_happy[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_happy.Count)];
			myString = Language.GetTranslation(myString);
			
			myString = myString.Replace("[X]", target2.name);
			
			crew.Talk2(myString, 9, 15);
			crew.STATS.AddFriend(target2.name, 4);
			target2.STATS.AddFriend(crew.name, 4);
			
		}
		else if (frien > 60)
		{
			myString = Engine.instance.LIBRARY.friend_happy[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_happy.Count)];
			myString = Language.GetTranslation(myString);
			
			myString = myString.Replace("[X]", target2.name);
			
			crew.Talk2(myString, 9, 15);
			crew.STATS.AddFriend(target2.name, 4);
			target2.STATS.AddFriend(crew.name, 4);
			
		}
		else if (frien < -30 && frien > -60)
		{
			myString = Engine.instance.LIBRARY.friend_bad[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_bad.Count)];
			myString = Language.GetTranslation(myString);
			
			myString = myString.Replace("[X]", target2.name);
			
			crew.Talk2(myString, 9, 15);
			crew.STATS.AddFriend(target2.name, -4);
			target2.STATS.AddFriend(crew.name, -4);
			
		}
		else if (frien < -60)
		{
			myString = Engine.instance.LIBRARY.friend_bad[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_bad.Count)];
			myString = Language.GetTranslation(myString);
			
			myString = myString.Replace("[X]", target2.name);
			
			crew.Talk2(myString, 9, 15);
			crew.STATS.AddFriend(target2.name, -4);
			target2.STATS.AddFriend(crew.name, -4);
		}
		
		// Ends the conversation once the end time set by Hello has passed; 0 marks no pending end.
		// Pairing in SeekNewFriendship sets this to -1, which also counts as passed, so a pair
		// that reaches Talk without a Hello is split after one exchange.
		if (crew.STATS.old_talk_target_delay < Time.time && crew.STATS.old_talk_target_delay != 0)
		{
			crew.STATS.talk_target = -1;
			crew.STATS.old_talk_target_delay = 0;
			
			target2.STATS.talk_target = -1;
			target2.STATS.old_talk_target_delay = 0;
		}
		
	}
	
	/// <summary>
	/// Target's entry for crew gets -1, crew speaks a thief line naming target, and the ship loses
	/// 1 or 2 gold (the integer Random.Range excludes its upper bound), floored at 0.
	/// </summary>
	public void SeekThief(int index, int target)
	{
		Pirate crew = Engine.instance.OurShipDATA.Crew[index];
		Pirate target2 = Engine.instance.OurShipDATA.Crew[target];
		
		target2.STATS.AddFriend(crew.name, -1);
		
		string myString = Engine.instance.LIBRARY.friend_thief[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_thief.Count)];
		myString = Language.GetTranslation(myString);
			
		myString = myString.Replace("[X]", target2.name);
			
		crew.Talk2(myString, 9, 15);
		
		Engine.instance.OurShipDATA.GOLD -= UnityEngine.Random.Range(1, 3);
		if ( Engine.instance.OurShipDATA.GOLD <= 0)
		{
			Engine.instance.OurShipDATA.GOLD = 0;
		}
	}
	
	/// <summary>
	/// Only for crew with both Citizen and Weapon abilities. impressedelay paces the weapon
	/// animation every 0.4–3.5 s, and inside that impressedelay2 limits the spoken line to once per
	/// 7–15 s, so most animations play silently.
	/// </summary>
	public void SeekWeaponEnthusiast(int index)
	{
		Pirate crew = Engine.instance.OurShipDATA.Crew[index];
		
		if (crew.STATS.HasAbility("Citizen") && crew.STATS.HasAbility("Weapon"))
		{
			if (crew.impressedelay < Time.time)
			{
				if (crew.impressedelay2 < Time.time)
				{
					string myString = Engine.instance.LIBRARY.friend_impressed[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_impressed.Count)];
					myString = Language.GetTranslation(myString);
				
					crew.Talk2(myString, 9, 15);
					crew.impressedelay2 = Time.time + UnityEngine.Random.Range(7.0f, 15.0f);
				}
				
				crew.impressedelay = Time.time + UnityEngine.Random.Range(0.4f, 3.5f);
				crew.MakeWeaponAnimation();
			}
		}
	}
	
	/// <summary>
	/// Called by SeekTavern when a thirsty crew member is within 6 units on x of a tavern keeper.
	/// It records today's day under the "tavern"+island key, zeroes eatdelay, and plays a request
	/// followed by the keeper's agreeing reply.
	/// </summary>
	public void TavernRum(int index, int target)
	{
		UnityEngine.Debug.Log("TavernRum!");
		
		Pirate crew = Engine.instance.OurShipDATA.Crew[index];
		Pirate target2= Engine.instance.OurShipDATA.Crew[target];
		
		crew.STATS.AddFriend("tavern" + IslandGenerator.instance.index, Simulation.instance.day);
		crew.eatdelay = 0.0f; //EAT
		
		
		string myString = Engine.instance.LIBRARY.friend_tavernrum[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_tavernrum.Count)];
		myString = Language.GetTranslation(myString);
		
		crew.Talk2(myString, 9, 15);
		
		myString = Engine.instance.LIBRARY.friend_tavernagree[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_tavernagree.Count)];
		myString = Language.GetTranslation(myString);
		
		target2.Talk2(myString, 9, 15);
	
		// Clearing path stops the walk toward the keeper. Tile 60 is spawned 0.1 above the crew at
		// that tile's LAYER depth, detached from any parent and kept as DragObject; while it is
		// set, SeekTavern and SeekWeaponSmith do not trigger.
		crew.path = null;
		crew.DragObject = Engine.instance.ConstructTile(crew.prefab.transform.position + new Vector3(0, 0.10f, Engine.instance.Tiles[60].LAYER), 60, false, false).GetComponent<ShipItemData>();
		crew.DragObject.transform.parent = null; 
		
		// The drink carries FOOD 1 and HP 4, against HP 1 for the food from TavernFood.
		crew.DragObject.FOOD = 1;
		crew.DragObject.HP = 4;
	}
	
	/// <summary>
	/// Called by SeekWeaponSmith when crew stands within 3 units on x of a weapon merchant. The
	/// equipped weapon (EQUIP1) gains one upgradelevel, and crew pays 100 from TOTAL_MONEY, which
	/// SeekWeaponSmith has checked is at least 100.
	/// </summary>
	public void UpgradeWeapon(int index, int target)
	{
		Pirate crew = Engine.instance.OurShipDATA.Crew[index];
		Pirate target2= Engine.instance.OurShipDATA.Crew[target];
		
		int weaponid = crew.STATS.EQUIP1;
		
		// Records the day under the "weaponupgrade"+island key; SeekWeaponSmith only upgrades
		// while that entry reads 0.
		crew.STATS.AddFriend("weaponupgrade" + IslandGenerator.instance.index, Simulation.instance.day);
		crew.eatdelay = 0.0f; //EAT
		
		
		string myString = Engine.instance.LIBRARY.friend_weaponupgrade[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_weaponupgrade.Count)];
		myString = Language.GetTranslation(myString);
		myString = myString.Replace("[X]", Language.GetTranslation(Engine.instance.Equips.ITEMS[weaponid].WEAPON_NAME));
		crew.Talk2(myString, 9, 15);
		
		myString = Engine.instance.LIBRARY.friend_weaponupgrade_merchant[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_weaponupgrade_merchant.Count)];
		myString = Language.GetTranslation(myString);
		target2.Talk2(myString, 9, 15);
		
		crew.path = null;
		
		Engine.instance.Equips.ITEMS[weaponid].upgradelevel++;
		crew.STATS.TOTAL_MONEY -= 100;
		
		// Stats are rebuilt from the base weapon whose TAG matches WEAPON_NAME, interpolating by
		// upgradelevel/7: damage toward 1.5x, delay toward 0.5x, range toward 2x. At level 3, t is
		// about 0.43, so base damage 10 becomes about 12.1 and base delay 1.0 about 0.79.
		// SeekWeaponSmith stops at level 6 (t about 0.86), so the full multipliers are not
		// reached. With no matching tag, level and price still change but stats stay as they were.
		for (int p = 0; p < Engine.instance.Equips.Weapons.Count; p++)
		{
			if (Engine.instance.Equips.ITEMS[weaponid].WEAPON_NAME == Engine.instance.Equips.Weapons[p].TAG)
			{
				NGUITools.PlaySound(UICommands.instance.upgrade_clip, 0.7f * PlayerPrefs.GetFloat("options_sfx"), UnityEngine.Random.Range(0.5f,0.9f));
				
				Engine.instance.Equips.ITEMS[weaponid].DAMAGE = Mathf.Lerp(Engine.instance.Equips.Weapons[p].DAMAGE, Engine.instance.Equips.Weapons[p].DAMAGE * 1.50f, Engine.instance.Equips.ITEMS[weaponid].upgradelevel / 7.0f);
				Engine.instance.Equips.ITEMS[weaponid].DELAY = Mathf.Lerp(Engine.instance.Equips.Weapons[p].DELAY, Engine.instance.Equips.Weapons[p].DELAY * 0.5f, Engine.instance.Equips.ITEMS[weaponid].upgradelevel / 7.0f);  
        		Engine.instance.Equips.ITEMS[weaponid].RANGE = Mathf.Lerp(Engine.instance.Equips.Weapons[p].RANGE, Engine.instance.Equips.Weapons[p].RANGE * 2.0f, Engine.instance.Equips.ITEMS[weaponid].upgradelevel / 7.0f);
            	
				break;
			}
		}
	}
	
	/// <summary>
	/// Food counterpart of TavernRum, tried first when hungry. It uses the same dialogue lists
	/// (friend_tavernrum and friend_tavernagree), the key "tavernfood"+island, and tile 59 with
	/// FOOD 1 and HP 1.
	/// </summary>
	public void TavernFood(int index, int target)
	{
		Pirate crew = Engine.instance.OurShipDATA.Crew[index];
		Pirate target2= Engine.instance.OurShipDATA.Crew[target];
		
		crew.STATS.AddFriend("tavernfood" + IslandGenerator.instance.index, Simulation.instance.day);
		crew.eatdelay = 0.0f; //EAT
		
		
		string myString = Engine.instance.LIBRARY.friend_tavernrum[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_tavernrum.Count)];
		myString = Language.GetTranslation(myString);
		
		crew.Talk2(myString, 9, 15);
		
		myString = Engine.instance.LIBRARY.friend_tavernagree[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_tavernagree.Count)];
		myString = Language.GetTranslation(myString);
		target2.Talk2(myString, 9, 15);
		
		crew.path = null;
		crew.DragObject = Engine.instance.ConstructTile(crew.prefab.transform.position + new Vector3(0, 0.10f, Engine.instance.Tiles[59].LAYER), 59, false, false).GetComponent<ShipItemData>();
		crew.DragObject.transform.parent = null; 
		
		crew.DragObject.FOOD = 1;
		crew.DragObject.HP = 1;
	}

	public void Simulate(int index)
	{
		// Nothing social runs while the ship has enemies.
		if (Engine.instance.OurShipDATA.enemies > 0)
		{
			return;	
		}
		
		Pirate crew = Engine.instance.OurShipDATA.Crew[index];
		
		if (crew == null)
		{
			return;
		}
		
		// When the talk timer is due, prefabs 16, 22, 23 and 24 speak their own idle list, reset
		// the timer to 8–15 s and return, skipping everything below for this call. Prefab 15 plays
		// a sound and 19 and 20 call out on a 6–10 s timer, then carry on.
		if (crew.STATS.TalkDelay < Time.time)
		{
			if (crew.prefab_index == 16) // Imperial Heavy
			{
				crew.Talk(Language.GetTranslation(Engine.instance.LIBRARY.IdleImperialMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.IdleImperialMessages.Count)]), 20, 50);
				crew.STATS.TalkDelay = Time.time + UnityEngine.Random.Range(8.0f, 15.0f);
				return;
			}
			
			if (crew.prefab_index == 22)
			{
				crew.Talk(Language.GetTranslation(Engine.instance.LIBRARY.IdleChineseMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.IdleChineseMessages.Count)]), 20, 50);
				crew.STATS.TalkDelay = Time.time + UnityEngine.Random.Range(8.0f, 15.0f);
				return;
			}
			if (crew.prefab_index == 23)
			{
				crew.Talk(Language.GetTranslation(Engine.instance.LIBRARY.IdleVikingMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.IdleVikingMessages.Count)]), 20, 50);
				crew.STATS.TalkDelay = Time.time + UnityEngine.Random.Range(8.0f, 15.0f);
				return;
			}
			if (crew.prefab_index == 24)
			{
				crew.Talk(Language.GetTranslation(Engine.instance.LIBRARY.IdleSpanishMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.IdleSpanishMessages.Count)]), 20, 50);
				crew.STATS.TalkDelay = Time.time + UnityEngine.Random.Range(8.0f, 15.0f);
				return;
			}
			
			if (crew.prefab_index == 15) // chicken
			{
				SFX.instance.PlaySoundChannel("chicken", false, Vector3.zero, UnityEngine.Random.Range(0.8f, 1.2f), SFX.Channels.Voice);
				crew.STATS.TalkDelay = Time.time + UnityEngine.Random.Range(6.0f, 10.0f);
			}
			else if (crew.prefab_index == 19)
			{
				crew.STATS.TalkDelay = Time.time + UnityEngine.Random.Range(6.0f, 10.0f);
				crew.Talk2("Blarg!", 5, 10);
			}
			else if (crew.prefab_index == 20)
			{
				crew.STATS.TalkDelay = Time.time + UnityEngine.Random.Range(6.0f, 10.0f);
				crew.Talk2("Iiiirgh!", 5, 10);
			}
			
		}
		
		// Animals, crew still inside their one-second throttle and crew with a TARGET do no social
		// behaviour.
		if (Engine.instance.Pirates[crew.prefab_index].animal == true || crew.friendsimulatedelay > Time.time || crew.STATS.TARGET != null)
		{
			return;
		}
		
		if (crew.prefab_index == 17)
		{
			return;
		}

		// The throttle is set before the remaining early exits, so even a call skipped below waits
		// a full second before the next try.
		crew.friendsimulatedelay = Time.time + 1;
		
		// Skips while GrappleToIsland lies more than 20 seconds ahead of now.
		if (crew.GrappleToIsland - 20 > Time.time)
		{
			return;
		}
		
		if (crew.SimulationTarget != null)
		{
			return;
		}
		
		// SeekTavern and SeekWeaponSmith return true when they served or walked, which blocks the
		// later steps. Only crew that are neither Merchant nor Citizen seek friends; the rest show
		// weapons and, when the talk timer is due, speak a tribal or general idle line.
		if (SeekTavern(index))
		{	
		}
		else if (SeekWeaponSmith(index))
		{	
		}
		else if (crew.STATS.HasAbility("Merchant") == false && crew.STATS.HasAbility("Citizen") == false)
		{
			bool found = SeekNewFriendship(index);
		}
		else
		{ 
			SeekWeaponEnthusiast(index);
			
			if (crew.STATS.TalkDelay < Time.time)
			{
				if (crew.prefab_index == 17)
				{
					return;
				}
				if (crew.prefab_index == 1) // tribal
				{
					crew.Talk(Language.GetTranslation(Engine.instance.LIBRARY.IdleTribal[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.IdleTribal.Count)]), 20, 50);
				}
				else
				{
					crew.Talk(Language.GetTranslation(Engine.instance.LIBRARY.IdleMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.IdleMessages.Count)]), 20, 50);
				}
			}
		}
		
	}
	
	
	
	//////////////////////////// UTIL
	internal bool CloseBy(int index, int target)
	{
		// True when both indices are in range, both slots are filled, and the bodies are under 2.5
		// apart on x and 3.0 on y. For example, 2.0 across and 2.9 up counts as close, while 2.6
		// across does not.
		if (target >= Engine.instance.OurShipDATA.Crew.size)
		{
			return false;
		}
		
		if (index >= Engine.instance.OurShipDATA.Crew.size)
		{
			return false;
		}
		
		if (Engine.instance.OurShipDATA.Crew[target] == null)
		{
			return false;
		}
		
		if (Engine.instance.OurShipDATA.Crew[index] == null)
		{
			return false;
		}
		
		if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[index].prefab.transform.position.x - Engine.instance.OurShipDATA.Crew[target].prefab.transform.position.x) < 2.5f)
		{
			if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[index].prefab.transform.position.y - Engine.instance.OurShipDATA.Crew[target].prefab.transform.position.y) < 3.0f)
			{
				return true;
			}	
		}
		
		return false;
	}
	
	internal bool SeekNewFriendship(int index)
	{
		// Every path here returns false, so Simulate's found flag never reports a pairing.
		Pirate crew = Engine.instance.OurShipDATA.Crew[index];
		
		if (crew == null)
		{
			return false;
		}
		
		if (crew.STATS.HasAbility("Merchant") || crew.STATS.HasAbility("Citizen"))
		{
			return false;
		}
		
		// A partner whose slot has gone null is dropped so that a new one can be sought.
		if (crew.STATS.talk_target != -1)
		{
			if (Engine.instance.OurShipDATA.Crew[crew.STATS.talk_target] == null)
			{
				crew.STATS.talk_target = -1;
			}
		}
		
		if (crew.STATS.talk_target == -1)
		{
			// Searches only when crew is not already following a path.
			if (crew.path == null)
			{
				{
					List<int> cl = Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewIndexesIncCaptain(crew.STATS.TEAM);
					int attepmts = 10;
					
					bool found = false;
					// Teams are tried in the order own team, 0, 3, 1 (own team may appear twice).
					// Each team gets up to 10 random picks, which can repeat, so a valid partner
					// can be missed.
					int[] o = new int[4]{crew.STATS.TEAM, 0, 3, 1};
					for (int h = 0; h < o.Length; h++)
					{
						if (found == false)
						{
							cl = Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewIndexesIncCaptain(o[h]);
							attepmts = 10;
							
							while (attepmts > 0 && crew != null && cl.Count > 0)
							{
								attepmts--;
								int id = cl[UnityEngine.Random.Range(0, cl.Count)];
								
								Pirate crew2 = Engine.instance.OurShipDATA.Crew[id];
								// A partner must have idled within the last 0.5 s, be free, not be
								// crew itself, not be an animal, and share crew's parent
								// transform. It must also be neither Merchant nor Citizen and have
								// no OnHook set.
								if (crew2 != null && crew2.prefab != null && crew2.idled + 0.5f > Time.time && crew2.idled != 0 && crew2.STATS.talk_target == -1 && id != index && crew2.STATS.ANIMAL == 0 && crew2.prefab.transform.parent == crew.prefab.transform.parent && crew2.STATS.HasAbility("Merchant") == false && crew2.STATS.HasAbility("Citizen") == false && crew2.STATS.OnHook == null)
								{
								// Both sides point at each other and get a 30 s ready window, in
								// which the first close meeting triggers Hello; Hello replaces the
								// -1 end times.
								crew.STATS.talk_target = id;
								
								crew2.STATS.talk_target = index;
								
								crew.STATS.talk_ready_delay = Time.time + 30;
								crew2.STATS.talk_ready_delay = Time.time + 30;
								
								crew.STATS.old_talk_target = -1;
								crew.STATS.old_talk_target_delay = -1;
								
								crew2.STATS.old_talk_target = -1;
								crew2.STATS.old_talk_target_delay = -1;
								
								found = true;
								break;
								}
							}
						}
					}
					
				}
			}
		}
		else
		{
			// When close, Hello runs once inside the ready window and closes it. After that, Talk
			// runs every 2–3.3 s until Talk ends the pair.
			if (CloseBy(index, crew.STATS.talk_target))
			{
				Pirate crew2 = Engine.instance.OurShipDATA.Crew[crew.STATS.talk_target];
				
				int frien = crew.STATS.GetFriend(crew2.name);
				
				
				if (crew.STATS.talk_ready_delay > Time.time)
				{
					Hello(index, crew.STATS.talk_target);
					
					crew.STATS.talk_delay = Time.time + UnityEngine.Random.Range(2.0f, 3.3f);
					crew.STATS.talk_ready_delay = 0.0f;
				}
				else if (crew.STATS.talk_delay < Time.time)
				{
					crew.STATS.talk_delay = Time.time + UnityEngine.Random.Range(2.0f, 3.3f);
				
					Talk(index, crew.STATS.talk_target);
				}

			}
			else
			{
				// When apart, a vanished partner frees only crew, and a partner under a different
				// parent frees both; otherwise crew walks to a spot 1 unit beside the partner.
				Pirate crew2 = Engine.instance.OurShipDATA.Crew[crew.STATS.talk_target];
				
				if (crew2 == null || crew2.prefab == null)
				{
					crew.STATS.talk_target = -1;
					crew.STATS.talk_ready_delay = 0;
					return false;
				}
				
				if (crew2.prefab.transform.parent != crew.prefab.transform.parent)
				{
					crew.STATS.talk_target = -1;
					crew.STATS.talk_ready_delay = 0;
					crew2.STATS.talk_target = -1;
					crew2.STATS.talk_ready_delay = 0;
				}
				else
				{				
					GoToTarget(index, crew.STATS.talk_target, 1.0f);
				}
			}
		
		}
		
		return false;
		
	}

	
	internal bool SeekTavern(int index)
	{
		// Food comes first when HUNGER is under 40% of HUNGER_MAX (e.g. 35 of 100). Drink comes
		// next when DRINK is under 40% of DRINK_MAX, unless the crew member has ABSTINENTS. Only
		// the first crew member with ABILITY2 "Tavern" is used: within 6 units on x it serves,
		// otherwise crew walks to a random 1–5 units beside them, and either way the method
		// returns true.
		Pirate crew = Engine.instance.OurShipDATA.Crew[index];
		
		if (crew.STATS.ABILITY1 == "Merchant" || crew.STATS.ABILITY1 == "Citizen")
		{
			return false;
		}
		 
		// Requires crew not parented to our ship's transform, an island with a town, pathdelay no
		// more than 2 s ahead, and no DragObject.
		if (crew.prefab.transform.parent != Engine.instance.OurShipDATA.transform && 
			IslandGenerator.instance.HasIsland == true && 
			IslandGenerator.instance.HasTown && 
			crew.pathdelay - 2.0f < Time.time && crew.DragObject == null)
		{
			int frien = crew.STATS.GetFriend("tavernfood" + IslandGenerator.instance.index);
			
			if (crew.STATS.HUNGER_MAX * 0.4 > crew.STATS.HUNGER)
			{
				for (int q = 0; q < Engine.instance.OurShipDATA.Crew.size; q++)
				{
					if (Engine.instance.OurShipDATA.Crew[q] != null && Engine.instance.OurShipDATA.Crew[q].STATS.ABILITY2 == "Tavern")
					{
						if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[q].prefab.transform.position.x - crew.prefab.transform.position.x) < 6.0f)
						{
							TavernFood(index, q);
						}
						else
						{
							GoToTarget(index, q, UnityEngine.Random.Range(1.0f, 5.0f));
						}
						
						return true;
					}
				}
			}
			
			frien = crew.STATS.GetFriend("tavern" + IslandGenerator.instance.index);
			 
			if (crew.STATS.GetSkillLV("ABSTINENTS") == 0 && crew.STATS.DRINK_MAX * 0.4 > crew.STATS.DRINK)
			{
				for (int q = 0; q < Engine.instance.OurShipDATA.Crew.size; q++)
				{
					if (Engine.instance.OurShipDATA.Crew[q] != null && Engine.instance.OurShipDATA.Crew[q].STATS.ABILITY2 == "Tavern")
					{
						if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[q].prefab.transform.position.x - crew.prefab.transform.position.x) < 6.0f)
						{
							TavernRum(index, q);
						}
						else
						{
							GoToTarget(index, q, UnityEngine.Random.Range(1.0f, 5.0f));
						}
						
						return true;
					}
				}
			}
			
		}
		
		return false;
	}
	
	internal bool SeekWeaponSmith(int index)
	{
		// Preconditions are: ABILITY1 not Merchant or Citizen, at least 100 money, a weapon
		// equipped (EQUIP1 not -1), and upgradelevel below 6. The location checks that follow are
		// the same as in SeekTavern.
		Pirate crew = Engine.instance.OurShipDATA.Crew[index];
		
		if (crew.STATS.ABILITY1 == "Merchant" || crew.STATS.ABILITY1 == "Citizen"
			|| crew.STATS.TOTAL_MONEY < 100
			|| crew.STATS.EQUIP1 == -1 || Engine.instance.Equips.ITEMS[crew.STATS.EQUIP1].upgradelevel >= 6)
		{
			return false;
		}
		
		if (crew.prefab.transform.parent != Engine.instance.OurShipDATA.transform && 
			IslandGenerator.instance.HasIsland == true && 
			IslandGenerator.instance.HasTown && 
			crew.pathdelay - 2.0f < Time.time && crew.DragObject == null)
		{
			int frien = crew.STATS.GetFriend("weaponupgrade" + IslandGenerator.instance.index);
			
			
			
			// The entry reads 0 until UpgradeWeapon passes a day to AddFriend for this island's
			// key.
			if (frien == 0 && frien != Simulation.instance.day)
			{
				for (int q = 0; q < Engine.instance.OurShipDATA.Crew.size; q++)
				{
					// The smith is the first crew member with ABILITY1 Merchant and ABILITY2
					// starting "Weapon". An upgrade needs x within 3 units, half the tavern
					// distance.
					if (Engine.instance.OurShipDATA.Crew[q] != null && Engine.instance.OurShipDATA.Crew[q].STATS.ABILITY1 == "Merchant" && Engine.instance.OurShipDATA.Crew[q].STATS.ABILITY2.StartsWith("Weapon"))
					{
						if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[q].prefab.transform.position.x - crew.prefab.transform.position.x) < 3.0f)
						{
							UpgradeWeapon(index, q);
						}
						else
						{
							GoToTarget(index, q, UnityEngine.Random.Range(1.0f, 5.0f));
						}
						
						return true;
					}
				}
			}
		}
		
		return false;
	}

	internal void GoToTarget(int index, int target, float radius)
	{
		// The pirate at Engine's selected_pirate index is never redirected.
		if (index == Engine.instance.selected_pirate)
		{
			return;
		}
		
		Pirate crew = Engine.instance.OurShipDATA.Crew[index];
		
		if (target == -1 || target >= Engine.instance.OurShipDATA.Crew.size)
		{
			
		}
		else
		{
			if (Engine.instance.OurShipDATA.Crew[target] != null)
			{
				
				// The destination is target's position offset along target's own right axis by
				// radius, so crew stands beside the target. An out-of-range index or empty slot
				// leaves crew's path unchanged.
				crew.GOTO(Engine.instance.OurShipDATA.Crew[target].prefab.transform.position + Engine.instance.OurShipDATA.Crew[target].prefab.transform.right * radius);
			
			}
		}
	}
	
	
}
