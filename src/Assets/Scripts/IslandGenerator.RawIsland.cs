/*
 * Builds one island scene as a row of tile columns, then fills it with creatures and loot.
 * GenerateIsland lays out pieces from the IslandTile catalogue column by column and passes every
 * object it creates to AddToRawData. Outside the menu and the arena, it then rolls which group of
 * inhabitants appears and calls the Spawn methods. Each Spawn method adds its creatures through
 * the ship data's AddCrew and appends a '?'-terminated blueprint of each to slot 3 of the
 * RawIslandData row at index, so index must already point at the island being built.
 */
using UnityEngine;

public partial class IslandGenerator : MonoBehaviour
{
	/// <summary>
	/// type picks the island kind, and types 0, 1, 2 and 999 are handled specially here. width is
	/// the number of tile columns. An id of -1 builds a fresh row, while any other id keeps the
	/// current index.
	/// </summary>
	public void GenerateIsland (int type, int width, int _x, int _y, int id)
	{
		if (Engine.instance.UseTestingDebugLogs)
			Debug.Log ("IslandGenerator.cs -> GenerateIsland()");

		// In the arena the type is forced to 2 whatever the caller passed, which drops the village
		// props and fixes the house stats further down.
		if (STATE.instance.HOST_ADRESS == "arena") {
			type = 2;
		}

		// Emptied before the sand pass, where GenerateHouse may be called.
		househelper.Clear ();

		// Random.Range with int bounds excludes the upper bound, so type 1 gets 100–119 columns
		// and type 999 gets 120–129. Other types keep the width passed in.
		if (type == 1)
			width = Random.Range (100, 120);
		if (type == 999)
			width = Random.Range (120, 130);
		// THIS IS THE FRESH MAP BLUEPRINT
		if (id == -1) {
			Debug.Log ("[Island Generator] - Generating fresh map");
			// Only a fresh map creates a new row. For any other id the index set earlier is
			// reused, and everything below writes into that row.
			index = GenerateIslandTrunk (type, width, _x, _y);
		}

		// Slot 4 of the row is set to "explored" on every call, fresh or not.
		RawIslandData [index] [4] = "explored";
		Debug.Log ("Generating New Island (" + type + ")");
		if (Engine.instance.UseTestingDebugLogs)
			Debug.Log ("Before island has been generated");

		// Counts band columns left before another house may be placed. It starts at 0 so the first
		// eligible column can hold one.
		int houses = 0;
		int prefabNumbe = 0;
		// Entries are matched by TAG, so the order of IslandTile decides the order in which
		// objects are created and recorded.
		for (int k=0; k<IslandTile.Count; k++) {
			if (IslandTile [k].TAG == "sand") {
				for (int j=0; j<width; j++) {
					GameObject t;

					// Every column first gets the walkable strip, half a unit above -he, and then
					// its sand piece.
					t = Instantiate (IslandTile [walkable].Prefab [0]) as GameObject;
					t.transform.parent = transform;
					t.transform.position = new Vector3 (1 * j + 0, -he + 0.5f, 2.0f); 
					AddToRawData (walkable, 0, t.transform.position, t.transform.localScale, t, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);

					// The two edge columns use prefab 0 and save their local positions in start
					// and end. With width 1 only this first branch runs, and end is left as it
					// was.
					if (j == 0) {
						t = Instantiate (IslandTile [k].Prefab [0]) as GameObject;
						t.transform.parent = transform;
						t.transform.position = new Vector3 (1 * j + 0, -he + -0.3f, 2.0f); 
						start = t.transform.localPosition;
						AddToRawData (k, 0, t.transform.position, t.transform.localScale, t, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
					} else if (j + 1 == width) {
						t = Instantiate (IslandTile [k].Prefab [0]) as GameObject;
						t.transform.rotation = new Quaternion (0f, 0, 0, 0);
						t.transform.parent = transform;
						t.transform.position = new Vector3 (1 * j + 0, -he + -0.3f, 2.0f);
						end = t.transform.localPosition;
						AddToRawData (k, 0, t.transform.position, t.transform.localScale, t, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);

					} else if (type > 0 && Mathf.Abs (width / 2f - j) < (width / 5f)) {
						// With int arguments this always returns 3.
						prefabNumbe = Random.Range (3, 4);
						t = Instantiate (IslandTile [k].Prefab [prefabNumbe]) as GameObject;
						t.transform.parent = transform;
						t.transform.position = new Vector3 (1 * j + 0, -he + -0.3f, 2.0f); 
						AddToRawData (k, prefabNumbe, t.transform.position, t.transform.localScale, t, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
						// A house is tried on a coin flip (Random.Range gives 1 or 2), but only
						// once the spacing counter has run down to zero or below.
						if (Random.Range (1, 3) == 2 && houses <= 0) {
							// Props 6 and 7 are stacked one and two units up at depth 4.55. Type 2
							// skips them.
							if (type != 2) {
								t = Instantiate (IslandTile [village].Prefab [6]) as GameObject;
								t.transform.parent = transform;
								t.transform.position = new Vector3 (1 * j + 0, -he + 1f - 0.37f, 4.55f);
								AddToRawData (village, 6, t.transform.position, t.transform.localScale, t, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
							
								t = Instantiate (IslandTile [village].Prefab [7]) as GameObject;
								t.transform.parent = transform;
								t.transform.position = new Vector3 (1 * j + 0, -he + 2f - 0.37f, 4.55f);		
								AddToRawData (village, 7, t.transform.position, t.transform.localScale, t, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
							}
							// Width is 7–9 and health 5–6 from the exclusive int ranges. In the
							// arena both are fixed, with the width growing with the column.
							int house_width = Random.Range (7, 10);
							int house_health = Random.Range (5, 7);

							if (type == 2 && STATE.instance.HOST_ADRESS == "arena") {
								house_health = 6;
								house_width = j + 15;
							}

							// A house that would run past the last column is dropped, and houses
							// stays unchanged. When it fits, houses becomes the GenerateHouse
							// result plus 2 and is decremented once below on this same column. For
							// example, a result of 8 sets 10, and the next house can come no
							// sooner than 10 band columns later.
							if (house_width + j < width)
								houses = GenerateHouse (j, house_width, house_health, type, index) + 2;

						} else {

							// Columns that lose the roll or are still inside the spacing get the
							// same two props, again except on type 2.
							if (type != 2) {
								t = Instantiate (IslandTile [village].Prefab [6]) as GameObject;
								t.transform.parent = transform;
								t.transform.position = new Vector3 (1 * j + 0, -he + 1f - 0.37f, 4.55f);
								AddToRawData (village, 6, t.transform.position, t.transform.localScale, t, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
							
								t = Instantiate (IslandTile [village].Prefab [7]) as GameObject;
								t.transform.parent = transform;
								t.transform.position = new Vector3 (1 * j + 0, -he + 2f - 0.37f, 4.55f);
								AddToRawData (village, 7, t.transform.position, t.transform.localScale, t, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
							}
						}

						// Decremented on every band column, whether or not a house was built, so
						// it can go negative. Only the test against zero matters.
						houses -= 1;

					} else {
						// Outside the band, and on every inner column of type 0, the sand uses
						// prefab 1 or 2.
						prefabNumbe = Random.Range (1, 3);
						t = Instantiate (IslandTile [k].Prefab [prefabNumbe]) as GameObject;
						t.transform.parent = transform;
						t.transform.position = new Vector3 (1 * j + 0, -he + -0.3f, 2.0f);
						AddToRawData (k, prefabNumbe, t.transform.position, t.transform.localScale, t, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
					}
				}

			}

			if (IslandTile [k].TAG == "palm") {
				// Two or three palms per column, so width 100 gives 200 or 300. Each lands at a
				// random x between 1 and width-2.
				int palmCount = Random.Range (2, 4) * width;
				for (int p=0; p<palmCount; p++) {
					float scale = Random.Range (3.5f, 6.5f);
					prefabNumbe = Random.Range (0, IslandTile [k].Prefab.Count);
					GameObject p_Prefab;
					p_Prefab = Instantiate (IslandTile [k].Prefab [prefabNumbe]) as GameObject;
					p_Prefab.transform.parent = transform;
					// Half the palms mirror their sway tween by adding 180 on y to both ends. The
					// position is the same in both branches.
					if (Random.Range (1, 3) == 2) {
						p_Prefab.GetComponent<TweenRotation> ().from += new Vector3 (0, 180, 0);
						p_Prefab.GetComponent<TweenRotation> ().to += new Vector3 (0, 180, 0);
						// A depth of scale + 6 puts larger palms further back.
						p_Prefab.transform.position = new Vector3 (1f * Random.Range (1f, width - 2f), -he, scale + 6);
					} else
						p_Prefab.transform.position = new Vector3 (1f * Random.Range (1f, width - 2f), -he, scale + 6);
					
					p_Prefab.transform.localScale = new Vector3 (scale, scale, 1);
					p_Prefab.GetComponent<TweenRotation> ().duration = Random.Range (3f, 15f);
					AddToRawData (k, prefabNumbe, p_Prefab.transform.position, p_Prefab.transform.localScale, p_Prefab, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
				}
			}

			if (IslandTile [k].TAG == "flower") {
				// The integer division happens before the 1.5 factor. For example, width 100 with
				// a roll of 2 gives 200/3 = 66, and then 99 flowers.
				int flowerCount = (int)(Random.Range (2, 4)*width/3*1.5f);
				for (int p=0; p<flowerCount; p++) {
					float scale = Random.Range (1.5f, 4f);
					prefabNumbe = Random.Range (0, IslandTile [k].Prefab.Count);
					GameObject p_Prefab;
					p_Prefab = Instantiate (IslandTile [k].Prefab [prefabNumbe]) as GameObject;
					p_Prefab.transform.parent = transform;
					p_Prefab.transform.localScale = new Vector3 (scale, scale, 1);
					if (Random.Range (1, 3) == 2) {
						p_Prefab.GetComponent<TweenRotation> ().from += new Vector3 (0, 180, 0);
						p_Prefab.GetComponent<TweenRotation> ().to += new Vector3 (0, 180, 0);
						p_Prefab.transform.position = new Vector3 (1f * Random.Range (1f, width - 2f), -he, scale + 4.6f);
					} else
						p_Prefab.transform.position = new Vector3 (1f * Random.Range (1f, width - 2f), -he, scale + 4.6f);
					
					p_Prefab.GetComponent<TweenRotation> ().duration = Random.Range (1f, 10f);

					AddToRawData (k, prefabNumbe, p_Prefab.transform.position, p_Prefab.transform.localScale, p_Prefab, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
				}
			}

			if (IslandTile [k].TAG == "rock") {
				// The count is the roll times width over three in integer maths. For example,
				// width 100 with a roll of 3 gives 100 rocks.
				int rockCount = Random.Range (2, 4)*width/3;
				for (int p=0; p<rockCount; p++) {
					float scale = Random.Range (4.5f, 12f);
					prefabNumbe = Random.Range (0, IslandTile [k].Prefab.Count);
					GameObject p_Prefab;
					p_Prefab = Instantiate (IslandTile [k].Prefab [prefabNumbe]) as GameObject;
					p_Prefab.transform.parent = transform;
					// Rocks are stretched separately on each axis and sit at depth 14, behind the
					// palms and flowers.
					p_Prefab.transform.localScale = new Vector3 (Random.Range (4f, 8f), scale, Random.Range (1F, 2f));
					p_Prefab.transform.position = new Vector3 (1f * Random.Range (1f, width - 2f), -he - 0.2f, 14f);
					if (Random.Range (1, 3) == 2) {
						p_Prefab.transform.Rotate (new Vector3 (0, 1, 0), 180, Space.World);
					}
					AddToRawData (k, prefabNumbe, p_Prefab.transform.position, p_Prefab.transform.localScale, p_Prefab, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
				}
			}

			// Exactly one chest, and only on type 0. It is placed between 60% and 80% of the width
			// in front of the tiles at z -2, tagged "chest", and recorded with "chest" as an extra
			// field.
			if (IslandTile [k].TAG == "chest" && type == 0) {
				
				for (int p=0; p<1; p++) {
					float scale = 2.5f;

					prefabNumbe = Random.Range (0, IslandTile [k].Prefab.Count);
					GameObject p_Prefab;
					p_Prefab = Instantiate (IslandTile [k].Prefab [prefabNumbe]) as GameObject;
					p_Prefab.transform.parent = transform;
					p_Prefab.transform.localScale = new Vector3 (scale, scale, Random.Range (1f, 2f));
					p_Prefab.transform.position = new Vector3 (width * (Random.Range (0.6f, 0.8f)), -he + 0.15f, -2.0f);
					p_Prefab.tag = "chest";

					AddToRawData (k, prefabNumbe, p_Prefab.transform.position, p_Prefab.transform.localScale, p_Prefab, string.Empty, "chest", string.Empty, string.Empty, string.Empty);
				}				
			}
			// Only on type 0, and only when Random.Range(1, 10) hits 5, a one-in-nine chance. The
			// volcano sits at the centre, far back at z 17.
			if (IslandTile [k].TAG == "volcano" && type == 0 && Random.Range (1, 10) == 5) {
				for (int p=0; p<1; p++) {
					float scale = 5f+1f;
					prefabNumbe = Random.Range (0, IslandTile [k].Prefab.Count);
					GameObject p_Prefab;
					p_Prefab = Instantiate (IslandTile [k].Prefab [prefabNumbe]) as GameObject;
					p_Prefab.transform.parent = transform;
					p_Prefab.transform.localScale = new Vector3 (scale, scale, Random.Range (1f, 2f));
					p_Prefab.transform.position = new Vector3 ((width / 2f), -he + 0.15f, 17.0f);
					AddToRawData (k, prefabNumbe, p_Prefab.transform.position, p_Prefab.transform.localScale, p_Prefab, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
				}				
			}
		}
		if (Engine.instance.UseTestingDebugLogs)
			Debug.LogWarning ("Refreshing Cached pos before spawning");
		// Runs after all tiles exist and before the spawners below, which place everything through
		// OurShipDATA.IslandCenter.
		Engine.instance.OurShipDATA.RefreshCachedPositions ();
		// Both the simulation menu flag and the host name gate all spawning. The local menu field
		// is then checked again inside each branch.
		if (!Simulation.instance.menu && STATE.instance.HOST_ADRESS != "arena")
		{
			// Int arguments give a whole number from 0 to 2000, and the chain picks the first
			// threshold above it. For type 0 with slot 3 at "empty": 0–59 SpawnSkeletons, 60–99
			// SpawnWilKalamath, 100–449 SpawnWilTribals, 450–499 SpawnSpiders, 500–549
			// SpawnWildBoars, 550–599 SpawnWildMonkeys, 600–649 SpawnDogs, 650–800 SpawnChinese,
			// 801–1200 SpawnVikings, and the rest SpawnWildPirates. For example, a roll of 1000
			// spawns Vikings.
			float rand = Random.Range (0, 2001);
			if (!menu && type == 0 && RawIslandData [index] [3] == "empty" && rand < 60f) {

				// Slot 3 is cleared before each spawner runs, so the blueprints it appends start
				// from an empty string.
				RawIslandData [index] [3] = string.Empty;
				SpawnSkeletons ();
			} else {
				if (!menu && type == 0 && RawIslandData [index] [3] == "empty" && rand < 100f) {
					RawIslandData [index] [3] = string.Empty;
					SpawnWilKalamath ();
				} else {
					if (!menu && type == 0 && RawIslandData [index] [3] == "empty" && rand < 450f) {
						RawIslandData [index] [3] = string.Empty;
						SpawnWilTribals ();
					} else {
						if (!menu && type == 0 && RawIslandData [index] [3] == "empty" && rand < 500f) {
							RawIslandData [index] [3] = string.Empty;
							SpawnSpiders ();
						} else {
							if (!menu && type == 0 && RawIslandData [index] [3] == "empty" && rand < 550f) {
								RawIslandData [index] [3] = string.Empty;
								SpawnWildBoars ();
							} else {
								if (!menu && type == 0 && RawIslandData [index] [3] == "empty" && rand < 600f) {
									RawIslandData [index] [3] = string.Empty;
									SpawnWildMonkeys ();
								} else {
									if (!menu && type == 0 && RawIslandData [index] [3] == "empty" && rand < 650f) {
										RawIslandData [index] [3] = string.Empty;
										SpawnDogs ();
									} else {
										if (!menu && type == 0 && RawIslandData [index] [3] == "empty" && rand < 801f) {
											RawIslandData [index] [3] = string.Empty;
											SpawnChinese ();
										} else {
											if (!menu && type == 0 && RawIslandData [index] [3] == "empty" && rand < 1201f) {
												RawIslandData [index] [3] = string.Empty;
												SpawnVikings ();
											} else {
												// The 3001 bound is above any roll, so for type 0
												// with an "empty" slot this branch takes every
												// remaining roll. The next branch is reached only by
												// other types.
												if (!menu && type == 0 && RawIslandData [index] [3] == "empty" && rand < 3001f) {
													RawIslandData [index] [3] = string.Empty;
													SpawnWildPirates ();
												} else {
													// Types other than 0 whose slot 3 reads "empty" get
													// island pirates with false.
													if (!menu && RawIslandData [index] [3] == "empty") {
														RawIslandData [index] [3] = string.Empty;
														SpawnIslandPirates (false);
													} else {
														// When slot 3 already holds data, it is wiped and
														// SpawnIslandPirates is called with true instead.
														if (!menu) {
															RawIslandData [index] [3] = string.Empty;
															SpawnIslandPirates (true);
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Slot 0 holds the island's name. This one gets parrots on top of the roll above.
			if (RawIslandData [index] [0] == "Parrot Island")
				SpawnParrots ();
			// Each Random.Range(1, n) == 2 check is a one-in-(n-1) chance: 1 in 3 for crabs,
			// oysters and cats, and 1 in 5 for tortoises. Cats also need at least 60 columns.
			if (Random.Range (1, 4) == 2)
				SpawnCrabs ();
			if (Random.Range (1, 4) == 2)
				SpawnOysters ();
			if (Random.Range (1, 6) == 2)
				SpawnTortoise ();
			if (Random.Range (1, 4) == 2 && width >= 60)
				SpawnCats ();

			// Type 0 extras: crates and rats 1 in 6, hags 1 in 13, kegs and berry bushes 1 in 12.
			// Other types instead get chickens 1 in 3.
			if (type == 0) {
				if (Random.Range (1, 7) == 2)
					SpawnCrates ();
				if (Random.Range (1, 7) == 2)
					SpawnRats ();
				if (Random.Range (1, 14) == 2)
					SpawnHags ();
				if (Random.Range (1, 13) == 2)
					SpawnExplosiveKegs ();
				if (Random.Range (1, 13) == 2)
					SpawnRaspBerry ();
			}
			else if (Random.Range (1, 4) == 2)
				SpawnChicken ();
			
			// A hobo appears 1 in 14 times on type 0. A spiky bush is tried only when no hobo
			// came, and AnyEnemy is asked only after its 1-in-3 roll passes.
			if (type == 0 && Random.Range (1, 15) == 5) {
				SpawnHobo ();
			}
			else if (type == 0 && Random.Range (1, 4) == 2 && !Engine.instance.OurShipDATA.SIM_LOGIC.AnyEnemy (Engine.instance.OurShipDATA.Captain)) {
				SpawnSpikyBush ();
			}
			if (type == 0) {
				// One to three items of weapon 3 on a 1-in-6 roll. Otherwise a second, 1-in-49
				// roll gives a single item of weapon 35. Both pass Vector3.zero to get a random
				// spot.
				if (Random.Range (1, 7) == 2)
					SpawnWeapons(3,Random.Range(1,4),true, Vector3.zero);
				else if (Random.Range(1,50) == 2)
					SpawnWeapons(35,1, true, Vector3.zero);

			}
			// Entry 10 of IslandTile is placed near the middle, at width divided by 1.8–2.2, in
			// front at z -1. For example, width 100 divided by 2.0 gives x 50.
			if (type == 0) {
				GameObject t;
				prefabNumbe = Random.Range (0, IslandTile [10].Prefab.Count);
				t = Instantiate (IslandTile [10].Prefab [prefabNumbe]) as GameObject;
				t.transform.parent = transform;
				t.transform.position = new Vector3 (1 * (width/Random.Range(1.8f,2.2f)) + 0, -he + 0.15f, -1.0f);
				AddToRawData (10, prefabNumbe, t.transform.position, t.transform.localScale, t, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			}
			// If no spawner appended a blueprint, slot 3 goes back to "empty", the value the roll
			// above needs on a later call.
			if (RawIslandData [index] [3] == string.Empty) {
				RawIslandData [index] [3] = "empty";
			}
		}
	}

	/// <summary>
	/// This index selects a weapon template and hides the island index field. Each of the amount
	/// items gets a fresh GenerateWeapon result, whose first argument is the opposite of ranged.
	/// </summary>
	internal void SpawnWeapons(int index, int amount, bool ranged, Vector3 custom_position)
    {
			for (int k = 0; k < amount; ++k)
			{
				int value = 0;
				if (ranged)
					value = Engine.instance.Equips.GenerateWeapon(false,1,0, index);
				else value = Engine.instance.Equips.GenerateWeapon(true, 1, 0, index);

				GameObject coin = Instantiate(Engine.instance.Coin) as GameObject;
				if (ranged)
				{
					// The skin comes from the template's first texture entry. The generated value
					// survives only in the object's name, with an "rweapon_" or "weapon_" prefix.
					coin.renderer.material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[Engine.instance.Equips.RangedWeapons[index].textures[0]]);
					coin.name = "rweapon_" + value;
				}
				else
				{
					coin.renderer.material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[Engine.instance.Equips.Weapons[index].textures[0]]);
					coin.name = "weapon_" + value;
				}

				coin.transform.localScale *= 2;
				// Vector3.zero means "choose a spot", so a drop exactly at the origin cannot be
				// requested. The chosen spot is IslandCenter at a fraction between 0.3 and 0.7,
				// moved 1 unit toward -z.
				if (custom_position == Vector3.zero)
					coin.transform.position = Engine.instance.OurShipDATA.IslandCenter(Random.Range(0.3f,0.7f)) + new Vector3(0,0,-1);
				else
					coin.transform.position = custom_position;
				coin.AddComponent<RaycastParent>();
				// The item and a time 0.7 s ahead are added to DroppedItems and DroppedItemsCD
				// back to back.
				Engine.instance.DroppedItems.Add(coin);
				
				Engine.instance.DroppedItemsCD.Add(Time.time + 0.7f);

			}
    }

    /// <summary>
    /// The Spawn methods below share one pattern. Each takes two points from IslandCenter at fixed
    /// fractions, puts each creature at a random x between them, and adds it through AddCrew with a
    /// kind number. It then sets the creature's group, turns gravity off, marks it herbivore, and
    /// appends its blueprint plus '?' to slot 3. Here: one parrot, group 17, no second equip, at y
    /// 1 rather than -4.
    /// </summary>
    internal void SpawnParrots()
    {
		string GenerateData = string.Empty;
		Pirate p;
		
		Vector3 pos12 = Engine.instance.OurShipDATA.IslandCenter(0.1f);
		Vector3 pos22 = Engine.instance.OurShipDATA.IslandCenter(0.9f);
		
			for (int j = 0; j < 1; ++j)
			{
				// z grows by 0.001 per existing crew member, so later creatures sit slightly
				// further back. For example, 250 crew gives -1.75.
				float z = -2f+Engine.instance.OurShipDATA.Crew.size/1000f;
				Vector3 pos01 = new Vector3(Mathf.Lerp(pos12.x,pos22.x,Random.Range(0f,1f)), 1,z);
				p = Engine.instance.OurShipDATA.AddCrew("Parrot "+Engine.instance.LIBRARY.GenerateRandomSingleName(), 2, 2, pos01, true);
				p.STATS.EQUIP2 = -1;
				p.STATS.GROUP = 17;
				p.SetGroup(17);
				p.prefab.rigidbody.useGravity = false;
				p.STATS.ANIMAL = (int)(CARNIVORE.herbivore);
				GenerateData += STATE.instance.GeneratePirateBlueprint(p, "&") + '?';
			}
		RawIslandData[index][3] += GenerateData;
    }


    internal void SpawnDogs()
    {
		string GenerateData = string.Empty;
		Pirate p;
		
		Vector3 pos12 = Engine.instance.OurShipDATA.IslandCenter(0.1f);
		Vector3 pos22 = Engine.instance.OurShipDATA.IslandCenter(0.9f);
		
		// The default is the ship's allies plus 1–3. When slot 7 of the row, read through the
		// static instance, holds a number n instead of "empty", the count becomes 1 + (n-1)*2, so
		// "3" gives 5. A non-numeric value makes int.Parse throw.
		int amount = (Engine.instance.OurShipDATA.allies + Random.Range(1, 4));
		if (instance.RawIslandData[instance.index][7] != "empty" )
		{
			amount = 1 + ((int.Parse(instance.RawIslandData[instance.index][7])-1) * 2);
		}
			for (int j = 0; j < amount; ++j)
			{
				float z = -2f+Engine.instance.OurShipDATA.Crew.size/1000f;
				Vector3 pos01 = new Vector3(Mathf.Lerp(pos12.x,pos22.x,Random.Range(0f,1f)), -4,z);
				p = Engine.instance.OurShipDATA.AddCrew("Dog "+Engine.instance.LIBRARY.GenerateRandomSingleName(), 3, 2, pos01, true);
				p.STATS.GROUP = 13;
				p.SetGroup(13);
				p.STATS.EQUIP2 = -1;
				p.prefab.rigidbody.useGravity = false;
				p.STATS.ANIMAL = (int)(CARNIVORE.herbivore);
				GenerateData += STATE.instance.GeneratePirateBlueprint(p, "&") + '?';
			}
		RawIslandData[index][3] += GenerateData;
    }

    internal void SpawnCrabs()
    {
		string GenerateData = string.Empty;
		Pirate p;
		
		Vector3 pos12 = Vector3.zero;
		Vector3 pos22 = Vector3.zero;
		
		pos12 = Engine.instance.OurShipDATA.IslandCenter(0.1f);
		pos22 = Engine.instance.OurShipDATA.IslandCenter(0.9f);

			// The bound is re-rolled at every check. Two crabs always come, a third when the roll
			// is 3 or 4 (2 in 3), and a fourth only if the next roll is 4 (1 in 3).
			for (int j = 0; j < UnityEngine.Random.Range(2,5); ++j)
			{
				float z = -2f+Engine.instance.OurShipDATA.Crew.size/1000f;
				Vector3 pos01 = new Vector3(Mathf.Lerp(pos12.x,pos22.x,Random.Range(0f,1f)), -4f,z);
				p = Engine.instance.OurShipDATA.AddCrew("Crab "+Engine.instance.LIBRARY.GenerateRandomSingleName(), 9, 2, pos01, true);
				p.STATS.GROUP =13;
				p.STATS.EQUIP2 = -1;
				p.SetGroup(13);
				p.prefab.rigidbody.useGravity = false;
				p.STATS.ANIMAL = (int)(CARNIVORE.herbivore);
				GenerateData += STATE.instance.GeneratePirateBlueprint(p, "&") + '?';
			}
		RawIslandData[index][3] += GenerateData;
    }

    internal void SpawnOysters()
    {
		string GenerateData = string.Empty;
		Pirate p;
		
		Vector3 pos12 = Vector3.zero;
		Vector3 pos22 = Vector3.zero;
		
		pos12 = Engine.instance.OurShipDATA.IslandCenter(0.85f);
		pos22 = Engine.instance.OurShipDATA.IslandCenter(0.99f);

			// The same re-rolled bound gives one oyster always, a second with chance 2/3, and a
			// third with a further 1/3. Unlike crabs, EQUIP2 is left as AddCrew set it.
			for (int j = 0; j < UnityEngine.Random.Range(1,4); ++j)
			{
				float z = -2f+Engine.instance.OurShipDATA.Crew.size/1000f;
				Vector3 pos01 = new Vector3(Mathf.Lerp(pos12.x,pos22.x,Random.Range(0f,1f)), -4f,z);
				p = Engine.instance.OurShipDATA.AddCrew("Oyster "+Engine.instance.LIBRARY.GenerateRandomSingleName(), 10, 2, pos01, true);
				p.STATS.GROUP = 13;
				p.SetGroup(13);
				p.prefab.rigidbody.useGravity = false;
				p.STATS.ANIMAL = (int)(CARNIVORE.herbivore);
				GenerateData += STATE.instance.GeneratePirateBlueprint(p, "&") + '?';
			}
		RawIslandData[index][3] += GenerateData;
    }

    internal void SpawnSpikyBush()
    {
		string GenerateData = string.Empty;
		Pirate p;
		
		Vector3 pos12 = Vector3.zero;
		Vector3 pos22 = Vector3.zero;
		
		pos12 = Engine.instance.OurShipDATA.IslandCenter(0.15f);
		pos22 = Engine.instance.OurShipDATA.IslandCenter(0.35f);
			// Random.Range(1, 2) is always 1, so exactly one bush spawns and its name always ends
			// in 0.
			for (int j = 0; j < UnityEngine.Random.Range(1,2); ++j)
			{
				float z = -2f+Engine.instance.OurShipDATA.Crew.size/1000f;
				Vector3 pos01 = new Vector3(Mathf.Lerp(pos12.x,pos22.x,Random.Range(0f,1f)), -4,z);
				p = Engine.instance.OurShipDATA.AddCrew("Spiky Bush " + j, 27, 2, pos01, true);
				p.STATS.GROUP = 13;
				p.SetGroup(13);
				p.prefab.rigidbody.useGravity = false;
				p.STATS.ANIMAL = (int)(CARNIVORE.herbivore);
				GenerateData += STATE.instance.GeneratePirateBlueprint(p, "&") + '?';
			}
		RawIslandData[index][3] += GenerateData;
    }

    internal void SpawnRaspBerry()
    {
		string GenerateData = string.Empty;
		Pirate p;
		
		Vector3 pos12 = Vector3.zero;
		Vector3 pos22 = Vector3.zero;
		
		pos12 = Engine.instance.OurShipDATA.IslandCenter(0.1f);
		pos22 = Engine.instance.OurShipDATA.IslandCenter(0.25f);
		int crewIndex = 28;
		string name = "Raspberry Bush";
		// One time in three, a roll of 2 out of 0–2 makes a blueberry bush with kind 29 instead of
		// 28.
		if (UnityEngine.Random.Range(0, 3) == 2)
		{
			crewIndex = 29;
			name = "Blueberry Bush";
		}
			for (int j = 0; j < 1; ++j)
			{
				// The depth starts from -3 here instead of -2.
				float z = -3f+Engine.instance.OurShipDATA.Crew.size/1000f;
				Vector3 pos01 = new Vector3(Mathf.Lerp(pos12.x,pos22.x,Random.Range(0f,1f)), -4,z);
				p = Engine.instance.OurShipDATA.AddCrew(name + " " + j, crewIndex, 2, pos01, true);
				p.STATS.GROUP = 13;
				p.SetGroup(13);
				p.prefab.rigidbody.useGravity = false;
				p.STATS.ANIMAL = (int)(CARNIVORE.herbivore);
				GenerateData += STATE.instance.GeneratePirateBlueprint(p, "&") + '?';
			}
		RawIslandData[index][3] += GenerateData;
    }

    internal void SpawnExplosiveKegs()
    {
		string GenerateData = string.Empty;
		Pirate p;
		
		Vector3 pos12 = Vector3.zero;
		Vector3 pos22 = Vector3.zero;
		
		pos12 = Engine.instance.OurShipDATA.IslandCenter(0.3f);
		pos22 = Engine.instance.OurShipDATA.IslandCenter(0.7f);
			// Two kegs always, and a third when the re-rolled bound comes up 3, a 1-in-2 chance.
			for (int j = 0; j < UnityEngine.Random.Range(2,4); ++j)
			{
				float z = -2f+Engine.instance.OurShipDATA.Crew.size/1000f;
				Vector3 pos01 = new Vector3(Mathf.Lerp(pos12.x,pos22.x,Random.Range(0f,1f)), -4,z);
				p = Engine.instance.OurShipDATA.AddCrew("Explosive Keg " + j, 26, 2, pos01, true);
				p.STATS.GROUP =13;
				p.SetGroup(13);
				p.prefab.rigidbody.useGravity = false;
				p.STATS.ANIMAL = (int)(CARNIVORE.herbivore);
				GenerateData += STATE.instance.GeneratePirateBlueprint(p, "&") + '?';
			}
		RawIslandData[index][3] += GenerateData;
    }

    internal void SpawnCats()
    {
		string GenerateData = string.Empty;
		Pirate p;
		
		Vector3 pos12 = Vector3.zero;
		Vector3 pos22 = Vector3.zero;
		
		// A single cat placed between the 0.85 and 0.97 points.
		pos12 = Engine.instance.OurShipDATA.IslandCenter(0.85f);
		pos22 = Engine.instance.OurShipDATA.IslandCenter(0.97f);
			for (int j = 0; j < 1; ++j)
			{
				float z = -2f+Engine.instance.OurShipDATA.Crew.size/1000f;
				Vector3 pos01 = new Vector3(Mathf.Lerp(pos12.x,pos22.x,Random.Range(0f,1f)), -4,z);
				p = Engine.instance.OurShipDATA.AddCrew("Cat "+Engine.instance.LIBRARY.GenerateRandomSingleName(), 13, 2, pos01, true);
				p.STATS.GROUP = 17;
				p.SetGroup(17);
				p.prefab.rigidbody.useGravity = false;
				p.STATS.ANIMAL = (int)(CARNIVORE.herbivore);
				GenerateData += STATE.instance.GeneratePirateBlueprint(p, "&") + '?';
			}
		RawIslandData[index][3] += GenerateData;
    }

    internal void SpawnTortoise()
    {
		string GenerateData = string.Empty;
		Pirate p;
		
		Vector3 pos12 = Vector3.zero;
		Vector3 pos22 = Vector3.zero;
		
		pos12 = Engine.instance.OurShipDATA.IslandCenter(0.15f);
		pos22 = Engine.instance.OurShipDATA.IslandCenter(0.37f);
			// One tortoise always, with more on the same re-rolled bound as the oysters.
			for (int j = 0; j < UnityEngine.Random.Range(1,4); ++j)
			{
				float z = -2f+Engine.instance.OurShipDATA.Crew.size/1000f;
				Vector3 pos01 = new Vector3(Mathf.Lerp(pos12.x,pos22.x,Random.Range(0f,1f)), -4,z);
				p = Engine.instance.OurShipDATA.AddCrew("Tortoise "+Engine.instance.LIBRARY.GenerateRandomSingleName(), 18, 2, pos01, true);
				p.STATS.GROUP = 17;
				p.SetGroup(17);
				p.prefab.rigidbody.useGravity = false;
				p.STATS.ANIMAL = (int)(CARNIVORE.herbivore);
				GenerateData += STATE.instance.GeneratePirateBlueprint(p, "&") + '?';
			}
		RawIslandData[index][3] += GenerateData;
    }

    internal void SpawnChicken()
    {
		string GenerateData = string.Empty;
		Pirate p;
		
		Vector3 pos12 = Vector3.zero;
		Vector3 pos22 = Vector3.zero;
		
		pos12 = Engine.instance.OurShipDATA.IslandCenter(0.2f);
		pos22 = Engine.instance.OurShipDATA.IslandCenter(0.8f);
			// Three chickens always, a fourth with chance 2/3, and a fifth with a further 1/3.
			for (int j = 0; j < UnityEngine.Random.Range(3,6); ++j)
			{
				float z = -2f+Engine.instance.OurShipDATA.Crew.size/1000f;
				Vector3 pos01 = new Vector3(Mathf.Lerp(pos12.x,pos22.x,Random.Range(0f,1f)), -4,z);
				p = Engine.instance.OurShipDATA.AddCrew("Chicken "+Engine.instance.LIBRARY.GenerateRandomSingleName(), 15, 2, pos01, true);
				p.STATS.GROUP = 17;
				p.SetGroup(17);
				p.prefab.rigidbody.useGravity = false;
				p.STATS.ANIMAL = (int)(CARNIVORE.herbivore);
				GenerateData += STATE.instance.GeneratePirateBlueprint(p, "&") + '?';
			}
		RawIslandData[index][3] += GenerateData;
    }
}
