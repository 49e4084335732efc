/*
 * Lets a team-0 pirate pick up dropped items within 1.5 units horizontally and 3 vertically once
 * each item's cooldown has passed. The kind of item and its number come from the GameObject name
 * split on underscores. Coins add gold, passive items stack or are added and may be equipped at
 * once, and weapons are added as new entries. Each collected item is removed from the parallel
 * DroppedItems and DroppedItemsCD lists and shrunk away, and null or marked entries are pruned on
 * the same pass.
 */
using UnityEngine;

public class LootCollectHandler
{
	internal void Update(Pirate pi)
	{
		if (pi.STATS.TEAM != 0)
		{
			return;
		}
		for (int i = 0; i < Engine.instance.DroppedItems.Count; i++)
		{
			GameObject gameObject = Engine.instance.DroppedItems[i];
			// A DestroyAfterSomeTime component marks an item as already taken, so it falls to the
			// pruning branch below.
			if (gameObject != null && gameObject.GetComponent<DestroyAfterSomeTime>() == null)
			{
				// DroppedItemsCD runs in parallel with DroppedItems and holds the time before
				// which each item can't be collected.
				if (Engine.instance.DroppedItemsCD[i] < Time.time)
				{
					if (Mathf.Abs(gameObject.transform.position.x - pi.prefab.transform.position.x) < 1.5f)
					{
						if (Mathf.Abs(gameObject.transform.position.y - pi.prefab.transform.position.y) < 3f)
						{
							// A name that matches none of the kinds below is still removed and
							// shrunk, with nothing granted.
							if (gameObject.name.Contains("Coin"))
							{
								string[] array = gameObject.name.Split(new char[]
								{
									'_'
								});
								// The second underscore field is the amount, so a name Coin_50
								// gives 50.
								int num = int.Parse(array[1]);
								if (STATE.instance.HOST_ADRESS != "casual")
								{
									// Outside the casual setting the amount is divided by 1.3–1.8
									// and truncated, so 50 becomes 27 to 38.
									num = (int)((float)num / UnityEngine.Random.Range(1.3f, 1.8f));
								}
								Engine.instance.OurShipDATA.GOLD += num;
								AchievementTracker.instance.OnGoldLooted(num);
								Simulation.instance.AddAccuire(string.Format(Language.GetTranslation("+[FFFF77]{0}[-] GOLD"), array[1]));
								SFX.instance.PlaySound2("coin" + UnityEngine.Random.Range(1, 3), false, Vector3.zero, UnityEngine.Random.Range(1.6f, 2f));
							}
							else if (gameObject.name.Contains("passive"))
							{
								bool flag = false;
								string[] array2 = gameObject.name.Split(new char[]
								{
									'_'
								});
								// Passive items stack: an existing entry with the same index just
								// gains one.
								for (int j = 0; j < Engine.instance.OurShipDATA.ITEMS.size; j++)
								{
									if (Engine.instance.OurShipDATA.ITEMS[j].category == "passive" && Engine.instance.OurShipDATA.ITEMS[j].index == int.Parse(array2[1]))
									{
										Engine.instance.OurShipDATA.ITEMS[j].amount++;
										flag = true;
										break;
									}
								}
								// A new passive gets its own entry. One flagged consume_on_pickup
								// is equipped at once on the collecting pirate, and equip_pi_index
								// and equip_wep must be set before FinalEquip.
								if (!flag)
								{
									Item item = new Item();
									item.index = int.Parse(array2[1]);
									item.category = "passive";
									item.amount = 1;
									Engine.instance.OurShipDATA.ITEMS.Add(item);
									if (Engine.instance.Equips.PassiveItems[item.index].consume_on_pickup)
									{
										Simulation.instance.AddAccuire(Language.GetTranslation(string.Format("{0} consumed [77FF77]{1}[-]", pi.name, Language.GetTranslation(Engine.instance.Equips.PassiveItems[int.Parse(array2[1])].TAG).ToUpper())));
										UICommands.instance.equip_pi_index = Engine.instance.OurShipDATA.SIM_LOGIC.GetPirateListIndex(pi);
										UICommands.instance.equip_wep = "passive";
										UICommands.instance.FinalEquip(item.index);
									}
									else
									{
										Simulation.instance.AddAccuire(string.Concat(new object[]
										{
											"+[77FF77]",
											1,
											"[-] ",
											Language.GetTranslation(Engine.instance.Equips.PassiveItems[int.Parse(array2[1])].TAG).ToUpper(),
											string.Empty
										}));
										SFX.instance.PlaySound2("coin" + UnityEngine.Random.Range(1, 3), false, Vector3.zero, UnityEngine.Random.Range(1.6f, 2f));
									}
								}
								else
								{
									Simulation.instance.AddAccuire(string.Concat(new object[]
									{
										"+[77FF77]",
										1,
										"[-] ",
										Language.GetTranslation(Engine.instance.Equips.PassiveItems[int.Parse(array2[1])].TAG).ToUpper(),
										string.Empty
									}));
									SFX.instance.PlaySound2("coin" + UnityEngine.Random.Range(1, 3), false, Vector3.zero, UnityEngine.Random.Range(1.6f, 2f));
								}
							}
							else if (gameObject.name.Contains("rweapon"))
							{
								// "rweapon" is tested before "weapon" because such names also
								// contain "weapon". Each pickup adds a new entry with no stacking.
								string[] array3 = gameObject.name.Split(new char[]
								{
									'_'
								});
								Item item2 = new Item();
								item2.index = int.Parse(array3[1]);
								item2.category = "r wep";
								item2.amount = 1;
								Engine.instance.OurShipDATA.ITEMS.Add(item2);
								Simulation.instance.AddAccuire(string.Concat(new object[]
								{
									"+[FF7777]",
									1,
									"[-] ",
									Language.GetTranslation(Engine.instance.Equips.ITEMS[item2.index].WEAPON_NAME).ToUpper(),
									string.Empty
								}));
								SFX.instance.PlaySound2("coin" + UnityEngine.Random.Range(1, 3), false, Vector3.zero, UnityEngine.Random.Range(1.6f, 2f));
							}
							else if (gameObject.name.Contains("weapon"))
							{
								string[] array4 = gameObject.name.Split(new char[]
								{
									'_'
								});
								Item item3 = new Item();
								item3.index = int.Parse(array4[1]);
								item3.category = "wep";
								item3.amount = 1;
								Engine.instance.OurShipDATA.ITEMS.Add(item3);
								Simulation.instance.AddAccuire(string.Concat(new object[]
								{
									"+[FF7777]",
									1,
									"[-] ",
									Language.GetTranslation(Engine.instance.Equips.ITEMS[item3.index].WEAPON_NAME).ToUpper(),
									string.Empty
								}));
								SFX.instance.PlaySound2("coin" + UnityEngine.Random.Range(1, 3), false, Vector3.zero, UnityEngine.Random.Range(1.6f, 2f));
							}
							// Removing from both lists keeps them aligned, and i-- revisits the
							// slot that now holds the next item.
							Engine.instance.DroppedItems.RemoveAt(i);
							Engine.instance.DroppedItemsCD.RemoveAt(i);
							i--;
							// The added component makes later passes treat the item as taken while
							// TweenScale shrinks it to zero over half a second.
							gameObject.AddComponent<DestroyAfterSomeTime>();
							Vector3 localScale = gameObject.transform.localScale;
							TweenScale tweenScale = gameObject.AddComponent<TweenScale>();
							tweenScale.to = Vector3.zero;
							tweenScale.from = localScale;
							tweenScale.method = UITweener.Method.EaseInOut;
							tweenScale.duration = 0.5f;
							tweenScale.Reset();
							tweenScale.Play(true);
						}
					}
				}
			}
			else
			{
				// Null or marked entries are dropped from both lists, with i-- so the next item
				// isn't skipped.
				Engine.instance.DroppedItems.RemoveAt(i);
				Engine.instance.DroppedItemsCD.RemoveAt(i);
				i--;
			}
		}
	}
}
