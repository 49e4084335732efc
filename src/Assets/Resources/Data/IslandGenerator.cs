/*
 * Fills an island with its houses, shop stock, bounty target and crates. GenerateHouse picks a
 * building type for town islands, forcing any missing essential shop first. It places a facade,
 * stand, ground and actions tile, then lays a w by h grid of body tiles, and adds the building
 * only if it got at least one tile. Shop buildings are stocked by GenerateShopData from
 * Engine.instance.ShopProgression. The bounty target and crates are added to
 * island.IslandCharacters at random x positions between fractions of the island's walkable span.
 * Engine.instance supplies the player ship data, and STATE.instance.HOST_ADRESS can switch off
 * shop placement.
 */
using System;
using System.Linq;
using UnityEngine;

public partial class IslandGenerator : UnityEngine.MonoBehaviour {
	/// <summary>
	/// Builds one house whose body starts at x = i and spans w columns and h rows, one unit per
	/// tile. It returns the width actually used, which can differ from w: w + 7 for a new tavern,
	/// and 0 for a Wanted stand or when no new shop could be placed. Only Town, StartingTown and
	/// Tribal islands get tiles; for other types building stays null and nothing is added.
	/// </summary>
	private int GenerateHouse(IslandData island, int i, int w, int h) {
		BuildingData building = null;
		int index = 0;
		
		// Offset into the village prefabs for body tiles. Town gives (1 - 1) * 3 = 0 and
		// StartingTown's 999 also becomes 0, so both use body prefabs 0 to 2. Tribal gives (2 - 1)
		// * 3 = 3, so it uses 3 to 5.
		int oldType = GetOldType(island.IslandType);
		if (oldType == 999) {
			oldType = 0;
		} else {
			oldType = (oldType - 1) * 3;
		}
		
		// Only towns get a typed building here. The tribal building is created lazily inside the
		// grid loop further down.
		if ((island.IslandType == IslandData.IslandTypes.Town) || (island.IslandType == IslandData.IslandTypes.StartingTown)) {
			building = new BuildingData();
			// The roll is repeated until it is anything but TribalHut, which is set only on tribal
			// islands below.
			BuildingData.BuildingTypes newBuildingType = BuildingData.GetRandomType();
			
			// Make sure our building isn't a TribalHut?
			while (newBuildingType == BuildingData.BuildingTypes.TribalHut) {
				newBuildingType = BuildingData.GetRandomType();
			}
			
			// On a starting town, the first missing building in the order Tavern, WeaponsShop,
			// FoodShop, Mayor, ShipsShop overrides the roll. Once all five exist, the random roll
			// stands. A plain town forces only WeaponsShop and then FoodShop.
			if (island.IslandType == IslandData.IslandTypes.StartingTown) {
				
				// Let's just do some if checks
				if (!island.ContainsBuilding(BuildingData.BuildingTypes.Tavern)) {
					
					// We need a tavern (duh)
					newBuildingType = BuildingData.BuildingTypes.Tavern;
					
				} else if (!island.ContainsBuilding(BuildingData.BuildingTypes.WeaponsShop)) {
					
					// We need a weapons shop!
					newBuildingType = BuildingData.BuildingTypes.WeaponsShop;
					
				} else if (!island.ContainsBuilding(BuildingData.BuildingTypes.FoodShop)) {
					
					// We need a food store!
					newBuildingType = BuildingData.BuildingTypes.FoodShop;
					
				} else if (!island.ContainsBuilding(BuildingData.BuildingTypes.Mayor)) {
					
					// We need a mayor's main hall!
					newBuildingType = BuildingData.BuildingTypes.Mayor;
					
				} else if (!island.ContainsBuilding(BuildingData.BuildingTypes.ShipsShop)) {
					
					// We need a ships store!
					newBuildingType = BuildingData.BuildingTypes.ShipsShop;
					
				}

			} else {
				
				// Let's just do some if checks
				if (!island.ContainsBuilding(BuildingData.BuildingTypes.WeaponsShop)) {
				
					// We need a weapons shop!
					newBuildingType = BuildingData.BuildingTypes.WeaponsShop;
					
				} else if (!island.ContainsBuilding(BuildingData.BuildingTypes.FoodShop)) {
					
					// We need a food store!
					newBuildingType = BuildingData.BuildingTypes.FoodShop;
					
				}
				
			}
			
			// The type must be set before placement, because GenerateShopData filters the
			// progression table by building.BuildingType.
			building.BuildingType = newBuildingType;
			
			Debug.Log(newBuildingType);
			
			// For the "arena" host the loop never runs. w stays as passed, and the building gets
			// only grid body tiles, with no facade, stand or shop stock.
			int maxAttempts = 10;
			if (STATE.instance.HOST_ADRESS == "arena") maxAttempts = 0;
			
			// Any other building is inside the town
			for (int n = 0; n < maxAttempts; n++) {
			
				// newBuildingType does not change inside the loop, so each pass tests the same
				// branch. Every shop branch adds four tiles in the same order (village facade,
				// decor stand, decor ground at index 0, actions tile) and differs only in prefab
				// indices, then sets n to 50 to leave the loop.
				if ((newBuildingType == BuildingData.BuildingTypes.WeaponsShop) && (!island.ContainsBuilding(BuildingData.BuildingTypes.WeaponsShop))) {
					
					// Do some transformaition on the prefabs and add them to the building!
					var islandTileBuilding = GetIslandTile("village");
					// Despite the name, this is a fixed index into the village prefabs: 8 for the
					// weapons shop. Scale comes from that prefab's own localScale, not the fixed
					// 0.5 used for body tiles.
					int isGoodShopRandom = 8;

					index = GetIslandTileIndex(islandTileBuilding);
					
					// The facade sits one unit left of the first body column (x = i - 1), its y
					// follows the top row h - 1, and it shares the body depth of 4.5.
					var BuildingPosition = new Vector3((1 * i) - 1, -he + ((h - 1) * 1) - 0.37f, 4.5f);
					var BuildingPositionSize = islandTileBuilding.Prefab[isGoodShopRandom].transform.localScale;
					var BuildingPositionRotation = Vector3.zero;
					
					building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
					
					// Add our base building type, this way we don't have any stacking houses
					var islandTileStand = GetIslandTile("decor");
					isGoodShopRandom = 1;

					index = GetIslandTileIndex(islandTileStand);
					
					// The stand is centred on the house: x = i + w / 2 - 0.5, so i = 10 and w = 6
					// give 12.5. The ground below is placed at 13 with depth -10 instead of 0.
					BuildingPosition = new Vector3((1 * i) + (w / 2f) - 0.5f, -he + (0f + 0.57f) - 0.37f, 0f);
					BuildingPositionSize = islandTileStand.Prefab[isGoodShopRandom].transform.localScale;
					BuildingPositionRotation = Vector3.zero;
					
					building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
					
					// Add our base building type, this way we don't have any stacking houses
					var islandTileGround = GetIslandTile("decor");
					isGoodShopRandom = 0;

					index = GetIslandTileIndex(islandTileGround);
					
					BuildingPosition = new Vector3((1 * i) + (w / 2f), -he + (0f + 0.57f) - 0.37f, -10);
					BuildingPositionSize = islandTileGround.Prefab[isGoodShopRandom].transform.localScale;
					BuildingPositionRotation = Vector3.zero;
					
					building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
					
					// Add our base building type, this way we don't have any stacking houses
					var islandTileShopActions = GetIslandTile("actions");
					isGoodShopRandom = 0;

					index = GetIslandTileIndex(islandTileShopActions);
					
					// The actions tile uses a fixed vertical offset of 3.82 + 0.17 = 3.99, so
					// unlike the facade it does not move with h.
					BuildingPosition = new Vector3((1 * i) + (w / 2f), -he + (3.82f + 0.17f), -10);
					BuildingPositionSize = islandTileShopActions.Prefab[isGoodShopRandom].transform.localScale;
					BuildingPositionRotation = Vector3.zero;
					
					building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
					
					// Fills building.ShopItems from the progression table for this shop type and
					// the island's difficulty.
					GenerateShopData(building, island.Difficulty);
					
					// Any value of at least maxAttempts ends the for loop after this pass.
					n = 50;
				} else if ((newBuildingType == BuildingData.BuildingTypes.FoodShop) && (!island.ContainsBuilding(BuildingData.BuildingTypes.FoodShop))) {
					
					// Do some transformaition on the prefabs and add them to the building!
					var islandTileBuilding = GetIslandTile("village");
					// The food shop uses facade 10 and stand 8; its ground and actions tiles are
					// the same as the weapons shop's.
					int isGoodShopRandom = 10;
					
					index = GetIslandTileIndex(islandTileBuilding);
					
					var BuildingPosition = new Vector3((1 * i) - 1, -he + ((h - 1) * 1) - 0.37f, 4.5f);
					var BuildingPositionSize = islandTileBuilding.Prefab[isGoodShopRandom].transform.localScale;
					var BuildingPositionRotation = Vector3.zero;
					
					building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
					
					// Add our base building type, this way we don't have any stacking houses
					var islandTileStand = GetIslandTile("decor");
					isGoodShopRandom = 8;

					index = GetIslandTileIndex(islandTileStand);
					
					BuildingPosition = new Vector3((1 * i) + (w / 2f) - 0.5f, -he + (0f + 0.57f) - 0.37f, 0f);
					BuildingPositionSize = islandTileStand.Prefab[isGoodShopRandom].transform.localScale;
					BuildingPositionRotation = Vector3.zero;
					
					building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
					
					// Add our base building type, this way we don't have any stacking houses
					var islandTileGround = GetIslandTile("decor");
					isGoodShopRandom = 0;

					index = GetIslandTileIndex(islandTileGround);
					
					BuildingPosition = new Vector3((1 * i) + (w / 2f), -he + (0f + 0.57f) - 0.37f, -10);
					BuildingPositionSize = islandTileGround.Prefab[isGoodShopRandom].transform.localScale;
					BuildingPositionRotation = Vector3.zero;
					
					building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
					
					// Add our base building type, this way we don't have any stacking houses
					var islandTileShopActions = GetIslandTile("actions");
					isGoodShopRandom = 0;

					index = GetIslandTileIndex(islandTileShopActions);
					
					BuildingPosition = new Vector3((1 * i) + (w / 2f), -he + (3.82f + 0.17f), -10);
					BuildingPositionSize = islandTileShopActions.Prefab[isGoodShopRandom].transform.localScale;
					BuildingPositionRotation = Vector3.zero;
					
					building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
					
					GenerateShopData(building, island.Difficulty);
					
					n = 50;
				} else {
					
					if ((newBuildingType == BuildingData.BuildingTypes.Tavern) && (!island.ContainsBuilding(BuildingData.BuildingTypes.Tavern))) {
						
						// w is widened before any position is computed. The stand, ground and
						// actions tiles therefore centre on the wider house, the grid gets 7 more
						// columns, and the caller receives w + 7. For i = 10 and w = 6, w becomes
						// 13, the stand lands at x = 16 and the ground at 16.5.
						w = w + 7;
						
						// Do some transformaition on the prefabs and add them to the building!
						var islandTileBuilding = GetIslandTile("village");
						int isGoodShopRandom = 9;

						index = GetIslandTileIndex(islandTileBuilding);
						
						var BuildingPosition = new Vector3((1 * i) - 1, -he + ((h - 1) * 1) - 0.37f, 4.5f);
						var BuildingPositionSize = islandTileBuilding.Prefab[isGoodShopRandom].transform.localScale;
						var BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
						
						// Add our base building type, this way we don't have any stacking houses
						var islandTileStand = GetIslandTile("decor");
						isGoodShopRandom = 4;

						index = GetIslandTileIndex(islandTileStand);
						
						BuildingPosition = new Vector3((1 * i) + (w / 2f) - 0.5f, -he + (0f + 0.57f) - 0.37f, 0f);
						BuildingPositionSize = islandTileStand.Prefab[isGoodShopRandom].transform.localScale;
						BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
						
						// Add our base building type, this way we don't have any stacking houses
						var islandTileGround = GetIslandTile("decor");
						isGoodShopRandom = 0;

						index = GetIslandTileIndex(islandTileGround);
						
						BuildingPosition = new Vector3((1 * i) + (w / 2f), -he + (0f + 0.57f) - 0.37f, -10);
						BuildingPositionSize = islandTileGround.Prefab[isGoodShopRandom].transform.localScale;
						BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
						
						// Add our base building type, this way we don't have any stacking houses
						var islandTileShopActions = GetIslandTile("actions");
						// The tavern uses actions prefab 1, while every other shop uses 0.
						isGoodShopRandom = 1;

						index = GetIslandTileIndex(islandTileShopActions);
						
						BuildingPosition = new Vector3((1 * i) + (w / 2f), -he + (3.82f + 0.17f), -10);
						BuildingPositionSize = islandTileShopActions.Prefab[isGoodShopRandom].transform.localScale;
						BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
						
						// The tavern's stock comes from GenerateTavernData into LegacyShopData,
						// not from GenerateShopData into ShopItems.
						building.LegacyShopData = GenerateTavernData();
						
						n = 50;
					} else if ((newBuildingType == BuildingData.BuildingTypes.ShipsShop) && (!island.ContainsBuilding(BuildingData.BuildingTypes.ShipsShop))) {
						
						// Do some transformaition on the prefabs and add them to the building!
						var islandTileBuilding = GetIslandTile("village");
						// The ships shop uses facade 11 and stand 3.
						int isGoodShopRandom = 11;
						
						index = GetIslandTileIndex(islandTileBuilding);
						
						var BuildingPosition = new Vector3((1 * i) - 1, -he + ((h - 1) * 1) - 0.37f, 4.5f);
						var BuildingPositionSize = islandTileBuilding.Prefab[isGoodShopRandom].transform.localScale;
						var BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
						
						// Add our base building type, this way we don't have any stacking houses
						var islandTileStand = GetIslandTile("decor");
						isGoodShopRandom = 3;

						index = GetIslandTileIndex(islandTileStand);
						
						BuildingPosition = new Vector3((1 * i) + (w / 2f) - 0.5f, -he + (0f + 0.57f) - 0.37f, 0f);
						BuildingPositionSize = islandTileStand.Prefab[isGoodShopRandom].transform.localScale;
						BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
						
						// Add our base building type, this way we don't have any stacking houses
						var islandTileGround = GetIslandTile("decor");
						isGoodShopRandom = 0;

						index = GetIslandTileIndex(islandTileGround);
						
						BuildingPosition = new Vector3((1 * i) + (w / 2f), -he + (0f + 0.57f) - 0.37f, -10);
						BuildingPositionSize = islandTileGround.Prefab[isGoodShopRandom].transform.localScale;
						BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
						
						// Add our base building type, this way we don't have any stacking houses
						var islandTileShopActions = GetIslandTile("actions");
						isGoodShopRandom = 0;

						index = GetIslandTileIndex(islandTileShopActions);
						
						BuildingPosition = new Vector3((1 * i) + (w / 2f), -he + (3.82f + 0.17f), -10);
						BuildingPositionSize = islandTileShopActions.Prefab[isGoodShopRandom].transform.localScale;
						BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
						
						GenerateShopData(building, island.Difficulty);
						
						n = 50;
					} else if ((newBuildingType == BuildingData.BuildingTypes.GoodsShop) && (!island.ContainsBuilding(BuildingData.BuildingTypes.GoodsShop))) {
						
						// Do some transformaition on the prefabs and add them to the building!
						var islandTileBuilding = GetIslandTile("village");
						// The goods shop uses facade 12 and stand 2. It is in neither forced list
						// above, so it is reached only through the random roll.
						int isGoodShopRandom = 12;
						
						index = GetIslandTileIndex(islandTileBuilding);
						
						var BuildingPosition = new Vector3((1 * i) - 1, -he + ((h - 1) * 1) - 0.37f, 4.5f);
						var BuildingPositionSize = islandTileBuilding.Prefab[isGoodShopRandom].transform.localScale;
						var BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
						
						// Add our base building type, this way we don't have any stacking houses
						var islandTileStand = GetIslandTile("decor");
						isGoodShopRandom = 2;

						index = GetIslandTileIndex(islandTileStand);
						
						BuildingPosition = new Vector3((1 * i) + (w / 2f) - 0.5f, -he + (0f + 0.57f) - 0.37f, 0f);
						BuildingPositionSize = islandTileStand.Prefab[isGoodShopRandom].transform.localScale;
						BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
						
						// Add our base building type, this way we don't have any stacking houses
						var islandTileGround = GetIslandTile("decor");
						isGoodShopRandom = 0;

						index = GetIslandTileIndex(islandTileGround);
						
						BuildingPosition = new Vector3((1 * i) + (w / 2f), -he + (0f + 0.57f) - 0.37f, -10);
						BuildingPositionSize = islandTileGround.Prefab[isGoodShopRandom].transform.localScale;
						BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
						
						// Add our base building type, this way we don't have any stacking houses
						var islandTileShopActions = GetIslandTile("actions");
						isGoodShopRandom = 0;

						index = GetIslandTileIndex(islandTileShopActions);
						
						BuildingPosition = new Vector3((1 * i) + (w / 2f), -he + (3.82f + 0.17f), -10);
						BuildingPositionSize = islandTileShopActions.Prefab[isGoodShopRandom].transform.localScale;
						BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
						
						GenerateShopData(building, island.Difficulty);
						
						n = 50;
					} else if ((newBuildingType == BuildingData.BuildingTypes.Mayor) && (!island.ContainsBuilding(BuildingData.BuildingTypes.Mayor))) {
						
						// Do some transformaition on the prefabs and add them to the building!
						var islandTileBuilding = GetIslandTile("village");
						// The mayor's hall uses facade 13 and stand 5.
						int isGoodShopRandom = 13;
						
						index = GetIslandTileIndex(islandTileBuilding);
						
						var BuildingPosition = new Vector3((1 * i) - 1, -he + ((h - 1) * 1) - 0.37f, 4.5f);
						var BuildingPositionSize = islandTileBuilding.Prefab[isGoodShopRandom].transform.localScale;
						var BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
						
						// Add our base building type, this way we don't have any stacking houses
						var islandTileStand = GetIslandTile("decor");
						isGoodShopRandom = 5;

						index = GetIslandTileIndex(islandTileStand);
						
						BuildingPosition = new Vector3((1 * i) + (w / 2f) - 0.5f, -he + (0f + 0.57f) - 0.37f, 0f);
						BuildingPositionSize = islandTileStand.Prefab[isGoodShopRandom].transform.localScale;
						BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
						
						// Add our base building type, this way we don't have any stacking houses
						var islandTileGround = GetIslandTile("decor");
						isGoodShopRandom = 0;

						index = GetIslandTileIndex(islandTileGround);
						
						BuildingPosition = new Vector3((1 * i) + (w / 2f), -he + (0f + 0.57f) - 0.37f, -10);
						BuildingPositionSize = islandTileGround.Prefab[isGoodShopRandom].transform.localScale;
						BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
						
						// Add our base building type, this way we don't have any stacking houses
						var islandTileShopActions = GetIslandTile("actions");
						isGoodShopRandom = 0;

						index = GetIslandTileIndex(islandTileShopActions);
						
						BuildingPosition = new Vector3((1 * i) + (w / 2f), -he + (3.82f + 0.17f), -10);
						BuildingPositionSize = islandTileShopActions.Prefab[isGoodShopRandom].transform.localScale;
						BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
						
						GenerateShopData(building, island.Difficulty);
						
						n = 50;
					} else if ((newBuildingType == BuildingData.BuildingTypes.Wanted) && (!island.ContainsBuilding(BuildingData.BuildingTypes.Wanted))) {
						
						// Add our base building type, this way we don't have any stacking houses
						var islandTileStand = GetIslandTile("decor");
						// A Wanted building is only a decor stand (index 7), with no facade,
						// ground, actions tile or body.
						int isGoodShopRandom = 7;

						index = GetIslandTileIndex(islandTileStand);
						
						var BuildingPosition = new Vector3((1 * i) + (w / 2f) - 0.5f, -he + (0f + 0.57f) - 0.37f, 0f);
						var BuildingPositionSize = islandTileStand.Prefab[isGoodShopRandom].transform.localScale;
						var BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodShopRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
						
						// Zero width skips the grid loop and makes the method return 0. The single
						// stand tile still lets the building be added at the end.
						w = 0;
						
						n = 50;
					} else {
						
						// Reached when the chosen type already exists on the island, or has no
						// branch here. With w at 0 the building stays empty, so the final check
						// logs an error instead of adding it, and the method returns 0.
						w = 0;
						
					}
				
				}
				
			}
			
		}
		// Lays the body grid column by column, with j as the column and k as the row. Each tile
		// sits at x = i + j and one unit higher per row.
		for (int j = 0; j < w; j++) {
			for (int k = 0; k < h; k++) {
				if ((island.IslandType == IslandData.IslandTypes.Town) || (island.IslandType == IslandData.IslandTypes.StartingTown)) {
					// Matches interior columns (neither first nor last) in every row except the
					// top. When h is 1 the k == 0 clause still admits the single row. With w = 4
					// and h = 3, cells j = 1..2 and k = 0..1 take prefab 1 + oldType.
					if ((((k == 0) && (j != 0)) && ((j + 1) != w)) || (((j != 0) && ((j + 1) != w)) && ((k + 1) != h))) {
						
						int isGoodRandom = 1 + oldType;

						index = GetIslandTileIndex(GetIslandTile("village"));
						
						var BuildingPosition = new Vector3((1 * i) + j, -he + ((k + 1) * 1) - 0.37f, 4.5f);
						var BuildingPositionSize = new Vector3(0.5f, 0.5f, 0.5f);
						var BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
					} else if ((((j == 0) && (k == 1)) || ((((j + 1) == w) && (k == 1)) || (((j == 0) && (k == 0)) || (((j + 1) == w) && (k == 0)))))) {
						
						// The first and last columns in the bottom two rows get prefab 2 +
						// oldType. The x scale is 0.25 instead of 0.5.
						int isGoodRandom = 2 + oldType;

						index = GetIslandTileIndex(GetIslandTile("village"));
						
						var BuildingPosition = new Vector3((1 * i) + j, -he + ((k + 1) * 1) - 0.37f, 4.5f);
						var BuildingPositionSize = new Vector3(0.25f, 0.5f, 0.5f);
						var BuildingPositionRotation = Vector3.zero;
						
						// The left edge is turned 180 degrees about y and moved 0.25 right; the
						// right edge is moved 0.3 left.
						if (j == 0) {
							BuildingPositionRotation.y = 180;
							BuildingPosition = BuildingPosition + new Vector3(0.25f, 0f, 0f);
						} else {
							BuildingPosition = BuildingPosition - new Vector3(0.3f, 0f, 0f);
						}
						
						building.AddToBuildingTiles(index, isGoodRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
					} else {
						// Everything left over: the top row's interior columns and the edge
						// columns from row 2 upward. With w = 4 and h = 3, that is every cell of
						// row 2, each with prefab 0 + oldType.
						int isGoodRandom = 0 + oldType;

						index = GetIslandTileIndex(GetIslandTile("village"));
						
						var BuildingPosition = new Vector3((1 * i) + j, -he + ((k + 1) * 1) - 0.37f, 4.5f);
						var BuildingPositionSize = new Vector3(0.5f, 0.5f, 0.5f);
						var BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
					}
				} else if (island.IslandType == IslandData.IslandTypes.Tribal) {
					
					// Created on the first cell, so a zero or negative w or h leaves building null
					// and nothing is added. The same type is reassigned on every cell.
					if (building == null) building = new BuildingData();
					building.BuildingType = BuildingData.BuildingTypes.TribalHut;
					
					// Same split as for towns, except that tribal edge tiles are neither rotated
					// nor shifted.
					if ((((k == 0) && (j != 0)) && ((j + 1) != w)) || (((j != 0) && ((j + 1) != w)) && ((k + 1) != h))) {
						
						int isGoodRandom = 1 + oldType;

						index = GetIslandTileIndex(GetIslandTile("village"));
						
						var BuildingPosition = new Vector3((1 * i) + j, -he + ((k + 1) * 1) - 0.37f, 4.5f);
						var BuildingPositionSize = new Vector3(0.5f, 0.5f, 0.5f);
						var BuildingPositionRotation = Vector3.zero;

						building.AddToBuildingTiles(index, isGoodRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
					} else if ((((j == 0) && (k == 1)) || ((((j + 1) == w) && (k == 1)) || (((j == 0) && (k == 0)) || (((j + 1) == w) && (k == 0)))))) {
						
						int isGoodRandom = 2 + oldType;

						index = GetIslandTileIndex(GetIslandTile("village"));
						
						var BuildingPosition = new Vector3((1 * i) + j, -he + ((k + 1) * 1) - 0.37f, 4.5f);
						var BuildingPositionSize = new Vector3(0.25f, 0.5f, 0.5f);
						var BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
					} else if ((((k + 1) != h) && (j != 0)) || ((((k + 1) != h) && ((j + 1) != w)) || ((j != 0) && ((j + 1) != w)))) {
						
						// Unlike the town branch, this is a condition, not a catch-all. Top-row
						// interior cells pass through the last clause, and edge cells below the
						// top pass when w > 1. The two top-row corners fail every clause when h >=
						// 3, so a tribal hut leaves them empty.
						int isGoodRandom = 0 + oldType;

						index = GetIslandTileIndex(GetIslandTile("village"));
						
						var BuildingPosition = new Vector3((1 * i) + j, -he + ((k + 1) * 1) - 0.37f, 4.5f);
						var BuildingPositionSize = new Vector3(0.5f, 0.5f, 0.5f);
						var BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
					}
					
					// Adds an extra tile in row h - 2 at column 1 and, through the else-if, at
					// column w - 2, at depth 4.4 instead of 4.5. The k + 1 != h test is implied by
					// k + 2 == h. With w = 5 and h = 4, the extras land at (1, 2) and (3, 2). With
					// w = 3 both columns are 1, so only one extra is added.
					if ((((k + 1) != h) && (j == 1)) && ((k + 2) == h)) {
						
						int isGoodRandom = 0 + oldType;

						index = GetIslandTileIndex(GetIslandTile("village"));
						
						var BuildingPosition = new Vector3((1 * i) + j, -he + ((k + 1) * 1) - 0.37f, 4.4f);
						var BuildingPositionSize = new Vector3(0.5f, 0.5f, 0.5f);
						var BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
					} else if (((((k + 1) != h) && ((k + 2) == h)) && (j == (w - 2)))) {
						
						int isGoodRandom = 0 + oldType;

						index = GetIslandTileIndex(GetIslandTile("village"));
						
						var BuildingPosition = new Vector3((1 * i) + j, -he + ((k + 1) * 1) - 0.37f, 4.4f);
						var BuildingPositionSize = new Vector3(0.5f, 0.5f, 0.5f);
						var BuildingPositionRotation = Vector3.zero;
						
						building.AddToBuildingTiles(index, isGoodRandom, BuildingPosition, BuildingPositionRotation, BuildingPositionSize, new string[0]);
					}
				}
			}
		}
		
		// A null building (non-town and non-tribal types, or a tribal house with an empty grid) is
		// skipped silently. A typed town building without tiles is reported instead.
		if (building != null) {
			if (building.BuildingTiles.Count > 0) {
				island.IslandBuildings.Add(building);
			} else {
				Debug.LogError("Trying to add an empty building to the buildings list!");
			}
		}
		
		// Returns the possibly changed width described at the top of the method.
		return w;
	}
	
	/// <summary>
	/// Stocks a shop from Engine.instance.ShopProgression. Entries that fit are split into
	/// guaranteed and optional lists, each weighted 1, so every pick is uniform. All guaranteed
	/// items are added, then up to 12 optional ones that pass an availability roll.
	/// </summary>
	private void GenerateShopData(BuildingData building, int islandDifficulty) {
		// The player ship's combined level gates entries through MinimumCombinedLevel.
		int combinedLevels = Engine.instance.OurShipDATA.SIM_LOGIC.GetCombinedLevels();
		WeightedList<ShopProgressionData> availableItems = new WeightedList<ShopProgressionData>();
		WeightedList<ShopProgressionData> guaranteeItems = new WeightedList<ShopProgressionData>();
		
		foreach (ShopProgressionData item in Engine.instance.ShopProgression) {
			if (item.ShopType == building.BuildingType) {
				
				// The difficulty must lie within the entry's danger range, where a
				// MaximumDangerLevel of 0 means no upper bound. Difficulty 3 passes Min 2 with Max
				// 0, but fails Min 2 with Max 2.
				if (islandDifficulty >= item.MinimumDangerLevel) {
					if (item.MaximumDangerLevel == 0 || islandDifficulty <= item.MaximumDangerLevel) {
						if (combinedLevels >= item.MinimumCombinedLevel) {
							
							// AlwaysAvailable entries skip both the 12-item cap and the
							// availability roll.
							if (item.AlwaysAvailable) {
								guaranteeItems.Add(item, 1f);
							} else {
								availableItems.Add(item, 1f);
							}
							
						}
					}
				}
				
			}
		}
		
		// ADD ITEMS GUARANTEED TO BE THERE!
		while (guaranteeItems.Count > 0) {
			// The loop relies on GetRandomWeighted(true) taking the picked entry out of the list,
			// since nothing else lowers Count. Guaranteed items therefore all end up in the shop,
			// in random order.
			ShopProgressionData item = guaranteeItems.GetRandomWeighted(true);
			
			// Each shop item copies name, type and stock straight from its progression entry.
			ShopItemData shopItem = new ShopItemData();
			shopItem.Name = item.ItemName;
			
			shopItem.ItemType = item.ItemType;
			shopItem.Stock = item.Stock;
			
			building.ShopItems.Add(shopItem);
		}
		
		// Max amount of items in our store is 12
		int amount = Mathf.Clamp(availableItems.Count, 0, 12);
		
		// ADD ITEMS THAT ARE POSSIBLE TO BE THERE
		while (availableItems.Count > 0) {
			
			// Make sure we aren't over our amount
			if (amount <= 0) {
				break;
			}
			
			// amount counts only accepted items. It starts at the candidate count capped at 12, so
			// 20 candidates allow at most 12. A picked entry leaves the list whether or not its
			// roll succeeds, so a rejected item is not tried again. The loop ends at 12 accepted
			// items or an empty list.
			ShopProgressionData item = availableItems.GetRandomWeighted(true);
			
			// Check if we have a change to add the item
			if (UnityEngine.Random.Range(0, 101) <= item.Availability) {
				// The integer Range excludes its upper bound, so the roll is 0 to 100.
				// Availability 100 always succeeds, 50 succeeds with odds 51 in 101, 0 with 1 in
				// 101, and a negative value never does.
				ShopItemData shopItem = new ShopItemData();
				shopItem.Name = item.ItemName;
				
				shopItem.ItemType = item.ItemType;
				shopItem.Stock = item.Stock;
				
				building.ShopItems.Add(shopItem);
				
				// Decremented only on success, so failed rolls do not use up shop slots.
				amount--;
			}
		}
	}
	
	/// <summary>
	/// Spawns one bounty target on the island. Only the x values of the walkable positions at 0.1
	/// and 0.9 are used, and y is fixed at -4.
	/// </summary>
	public void GenerateBountyTarget(IslandData island, string bountyTargetName, bool levelByDifficulty = true, int level = 1) {
		Vector3 minimum = island.GetWalkablePosition(0.1f);
		Vector3 maximum = island.GetWalkablePosition(0.9f);
		// This value becomes the z of the position: -2 plus crew size over 1000. A crew size of
		// 250 gives -1.75.
		float floatY = -2f + ((float)Engine.instance.OurShipDATA.Crew.size / 1000f);
		
		// The level argument takes effect only when levelByDifficulty is false; otherwise the
		// island's difficulty-based level replaces it.
		if (levelByDifficulty) {
			level = island.GetNPCLevelByDifficulty();
		}
		
		// Lerp with a uniform 0 to 1 factor picks any x between the two walkable positions.
		Vector3 position = new Vector3(Mathf.Lerp(minimum.x, maximum.x, UnityEngine.Random.Range(0f, 1f)), -4f, floatY);
		
		string name = bountyTargetName;				
		
		PirateData pirate = new PirateData(PirateData.PirateTypes.PirateMale, name, 2, island.Difficulty, level);
		// The group, both ability strings and the BountyTarget flag are set after construction,
		// and the target is then added to the island's characters.
		pirate.GROUP = 28;
		pirate.ABILITY1 = "Citizen";
		pirate.ABILITY2 = "MostWanted";
		pirate.Position = position;
		pirate.BountyTarget = true;
		
		island.IslandCharacters.Add(pirate);
	}
	
	/// <summary>
	/// Adds amount crates, none when amount is zero or negative. Each one is placed independently
	/// at a random x between the 0.75 and 0.89 walkable positions, a narrower band than the bounty
	/// target's.
	/// </summary>
	private void GenerateCrates(IslandData island, int amount) {
		for (int i = 0; i < amount; i++) {
			Vector3 minimum = island.GetWalkablePosition(0.75f);
			Vector3 maximum = island.GetWalkablePosition(0.89f);
			float floatY = -2f + ((float)Engine.instance.OurShipDATA.Crew.size / 1000f);
			
			Vector3 position = new Vector3(Mathf.Lerp(minimum.x, maximum.x, UnityEngine.Random.Range(0f, 1f)), -4f, floatY);
			
			// string.Format with no arguments returns "Crate", so every crate gets the same name.
			string name = string.Format("Crate");				
			
			// Crates are always level 1, whatever the island's difficulty.
			PirateData pirate = new PirateData(PirateData.PirateTypes.Crate, name, 2, island.Difficulty, 1);
			// Crates get group 13 and ANIMAL 2, and take the same z from crew size as the bounty
			// target.
			pirate.GROUP = 13;
			pirate.ANIMAL = 2;
			pirate.Position = position;
			
			island.IslandCharacters.Add(pirate);
		}
	}
	
	/// <summary>
	/// Maps island types to the base used for GenerateHouse's prefab offset. StartingTown returns
	/// 999, which GenerateHouse turns into offset 0. Jungle and any unlisted type return 0.
	/// </summary>
	private int GetOldType(IslandData.IslandTypes newType) {
		switch (newType) {
			case IslandData.IslandTypes.Jungle : {
				return 0;
			}
			case IslandData.IslandTypes.Town : {
				return 1;
			}
			case IslandData.IslandTypes.Tribal : {
				return 2;
			}
			case IslandData.IslandTypes.StartingTown : {
				return 999;
			}
		}
		return 0;
	}
}
