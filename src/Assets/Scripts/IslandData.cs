using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class IslandData 
{
	//=============================================================================
	//Inner Types
	//=============================================================================
	public enum IslandTypes
	{
		StartingTown, Town, RandomWild, Jungle, Tribal, HoboIsland, PandaIsland, SnowIsland, VolcanoIsland, OrientalIsland, ThickJungleIsland, VikingIsland
	}
	
	//=============================================================================
	//Serialized Members
	//=============================================================================
	
	public string Name;
	public IslandTypes IslandType;
	public List<IslandTileData> IslandTiles = new List<IslandTileData>();
	public List<BuildingData> IslandBuildings = new List<BuildingData>();
	public List<PirateData> IslandCharacters = new List<PirateData>();
	public int X;
	public int Y;
	public bool Explored = false;
	public int Difficulty;
	public int Width;
	public bool HasParrots;
	public bool HasBountyTarget;
	
	//=============================================================================
	//Un-Serialized Members
	//=============================================================================
	
	[RuntimeField]
	public IslandTileData LeftEdgeTile;
	[RuntimeField]
	public IslandTileData RightEdgeTile;
	[RuntimeField]
	public GameObject BuriedTreasureIndicator;
	[RuntimeField]
	public List<GameObject> InstantiatedTiles = new List<GameObject>();
	[RuntimeField]
	public List<Pirate> InstantiatedCharacters = new List<Pirate>();
	[RuntimeField]
	public List<IslandTileData> GroundTiles = new List<IslandTileData>();

	//=============================================================================
	//Methods
	//=============================================================================
	
	/// <summary>
	/// Gets a random island type from those classified as wild.
	/// </summary>
	/// <returns>The random wild type.</returns>
	public static IslandTypes GetRandomWildType()
	{
		// The weights add up to 1.0, and Jungle outweighs the other two by 48 to 1 each.
		WeightedList<IslandTypes> weightedList = new WeightedList<IslandTypes>();
		weightedList.Add(IslandTypes.Jungle, 0.96f);
		weightedList.Add(IslandTypes.PandaIsland, 0.02f);
		weightedList.Add(IslandTypes.HoboIsland, 0.02f);
		
		return weightedList.GetRandomWeighted();
	}
	
	///<summary>True if the island has no tiles yet.</summary>
	public bool IsTemplate
	{
		get { return IslandTiles.Count == 0; }
	}
	
	///<summary>True if island has already been instantiated.</summary>
	public bool Instantiated 
	{
		// Building tiles are added to InstantiatedTiles too, so an island whose only tiles are
		// building tiles also counts as instantiated.
		get { return InstantiatedTiles.Count > 0; }
	}
	
	///<summary>Checks list of buildings to see if this island contains a certain building type.</summary>
	///<returns> True if instance exists. False if none exist.</returns>
	///<param name='buildingType'>
	/// Building type to search for. Actual arguments should just be taken from BuildingData.BuildingTypes enum
	///</param>
	public bool ContainsBuilding(BuildingData.BuildingTypes buildingType)
	{
		foreach (BuildingData buildingData in IslandBuildings)
		{
			if (buildingData.BuildingType == buildingType)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns a subset of the island tiles containing only the tiles that are interactable and within proximity of position.
	/// </summary>
	/// <returns>
	/// The subset of island tiles.
	/// </returns>
	/// <param name='position'>
	/// Position.
	/// </param>
	/// <param name='radius'>
	/// Radius.
	/// </param>
	public List<IslandTileData> FindInteractablesNearPosition(Vector3 position, float radius)
	{
		List<IslandTileData> result = new List<IslandTileData>();
		foreach(IslandTileData tileData in IslandTiles)
		{
			// The tile is compared at the query's own z, so only x and y distance counts.
			if(Vector3.Distance(position, new Vector3(tileData.Position.x , tileData.Position.y , position.z)) <= radius
				&& tileData.Interactable)
				result.Add(tileData);
		}
		return result;		
	}
	
	///<summary>True if treasure location is on this island.</summary>
	public bool HasBuriedTreasure
	{
		get
		{
			foreach(TreasureLocation treasureLocation in STATE.instance.TreasureLocations)
			{
				if (X == treasureLocation.IslandX && Y == treasureLocation.IslandY)
				{
					return true;
				}
			}
		
			return false;
		}
	}
	

	/// <summary>
	/// Gets the buried treasure location. 
	/// Returns Vector3.zero if there is no treasure here.
	/// </summary>
	/// <value>
	/// The buried treasure location.
	/// </value>
	public Vector3 BuriedTreasureLocation
	{
		get
		{
			foreach (TreasureLocation treasureLocation in STATE.instance.TreasureLocations)
			{
				// If several locations share these island coordinates, the first one in the list
				// wins.
				if (X == treasureLocation.IslandX && Y == treasureLocation.IslandY)
				{
					return treasureLocation.LocationOnIsland;
				}
			}
			
			// A treasure placed exactly at the origin looks the same as no treasure. Use
			// HasBuriedTreasure to tell them apart.
			return Vector3.zero;
		}
	}
	
	///<summary>Avearge age among all pirates on island</summary>
	public int GetAverageCharacterLevel()
	{
		int numChars = 0;
		float sumLevel = 0.0f;
		foreach (PirateData pirateData in IslandCharacters)
		{
			sumLevel += pirateData.AGE;
			numChars++;
		}
		int avgLevel = numChars == 0 ? 0 : Mathf.FloorToInt(sumLevel / numChars);
		
		// No characters, or an average that floors to 0, gives 1, so the result is never below 1.
		// Ages 3 and 4 average 3.5 and floor to 3.
		return avgLevel == 0 ? 1 : avgLevel;
	}
	
	///<summary>Create game objects for the island in the scene.</summary>
	public void Instantiate()
	{
		//do return here if we're reloading a area map, 
		//that way the buried tresure and enemies wont be reset everytime the area map is loaded.
		if (Instantiated)
			return;
		
		if (EnviromentSystem.instance != null)
		{
			EnviromentSystem.instance.SetRandomTime();
		}
		
		if (HasBuriedTreasure)
		{
			BuriedTreasureIndicator = UnityEngine.Object.Instantiate(Engine.instance.BuriedTreasureIndicatorPrefab) as GameObject;
			// The indicator's z is always set to 0.
			BuriedTreasureIndicator.transform.position = new Vector3 (BuriedTreasureLocation.x, BuriedTreasureLocation.y, 0);
		}
		
		Debug.Log("Instantiating island data");
		Debug.Log(IslandTiles.Count);
		Debug.Log(IslandBuildings.Count);
		List <IslandTile> islandTiles = IslandGenerator.instance.IslandTile;
		Transform islandGeneratorTransform = IslandGenerator.instance.transform;
		// GroundTiles is emptied here but not refilled. GetWalkablePosition rebuilds it on its
		// next call.
		GroundTiles.Clear();		
		foreach (IslandTileData tile in IslandTiles)
		{
			tile.Instantiate(InstantiatedTiles);
		}
		
		foreach (BuildingData building in IslandBuildings)
		{
			foreach (IslandTileData tile in building.BuildingTiles)
			{
				// TileIndex and PrefabIndex must be valid indexes into the generator's tile list
				// and that tile's prefab array.
				GameObject instantiatedTile = UnityEngine.Object.Instantiate(islandTiles[tile.TileIndex].Prefab[tile.PrefabIndex]) as GameObject;
				instantiatedTile.transform.parent = islandGeneratorTransform;
				instantiatedTile.transform.position = tile.Position;
				instantiatedTile.transform.localEulerAngles = tile.RotationEuler;
				instantiatedTile.transform.localScale = tile.Scale;
				ShopActivator shopActivator = instantiatedTile.GetComponent<ShopActivator>();
				//Shop stuff
				if (shopActivator != null)
				{
					shopActivator.data = building.LegacyShopData;
					shopActivator.shopBuilding = building;
				}
				
				InstantiatedTiles.Add(instantiatedTile);
			}
		}
		
		foreach (PirateData character in IslandCharacters)
		{
			character.Instantiate();
		}
		
		// This is set only after every tile, building and character has been created.
		Explored = true;
		if (EnviromentSystem.instance != null)
		{
			EnviromentSystem.instance.SetRandomTime();
		}
	}
	
	///<summary>Should always be called after all island tiles are set.</summary>
	public void RefreshGroundTiles()
	{
		GroundTiles.Clear();
		
		LeftEdgeTile = null;
		RightEdgeTile = null;
		
		foreach (IslandTileData tile in IslandTiles)
		{
			if (tile.Ground)
			{
				GroundTiles.Add(tile);
			}
			// The edges are taken from all tiles, not only ground tiles. The strict comparisons
			// keep the first tile found when x values tie.
			if (LeftEdgeTile == null)
			{
				LeftEdgeTile = tile;
			}
			else if (tile.Position.x < LeftEdgeTile.Position.x)
			{
				LeftEdgeTile = tile;
			}
			
			if (RightEdgeTile == null)
			{
				RightEdgeTile = tile;
			}
			else if (tile.Position.x > RightEdgeTile.Position.x)
			{
				RightEdgeTile = tile;
			}
		}			
	}
	
	///<summary>Position between the left and right edge tiles, one unit below them.</summary>
	public Vector3 GetWalkablePosition(float prcFromLeftEdge)
	{
		Vector3 walkablePosition = Vector3.zero;
		if (GroundTiles.Count == 0 
		    || LeftEdgeTile == null 
		    || RightEdgeTile == null)
		{
			// This also runs whenever there are no ground tiles, even if the edges are set, so an
			// island without ground tiles rescans on every call.
			RefreshGroundTiles();		
		}
		
		// This needs at least one entry in IslandTiles, or both edge tiles stay null after the
		// refresh. Lerp clamps the fraction to 0..1: with edges at x = -10 and x = 10, 0.25 gives
		// x = -5.
		walkablePosition = Vector3.Lerp(LeftEdgeTile.Position, RightEdgeTile.Position, prcFromLeftEdge);
		walkablePosition.y--;
		return walkablePosition;
	}
	
	///<summary>Random level for NPCs based on difficulty</summary>
	public int GetNPCLevelByDifficulty()
	{
		// Unity's int Random.Range excludes the max, so Difficulty 2 gives 1 to 5. Difficulty 0
		// gives -1 and Difficulty 1 gives 0 to 2, both clamped up to at least 1.
		int difficulty = Random.Range(Difficulty-1, Difficulty*3);
		return Mathf.Clamp(difficulty, 1, 255);
	}
	
	/// <summary>
	/// This destroys the scene objects for the tiles, buildings, treasure indicator and characters.
	/// The serialized island data is kept.
	/// </summary>
	public void Despawn()
	{
		if (BuriedTreasureIndicator != null)
		{
			UnityEngine.Object.Destroy(BuriedTreasureIndicator);
		}
		
		foreach (IslandTileData tile in IslandTiles)
		{
			if (tile.InstantiatedTile != null)
			{
				tile.Despawn();
			}
		}		
		
		foreach (GameObject instantiatedTile in InstantiatedTiles)
		{
			if (instantiatedTile != null)
			{
				UnityEngine.Object.Destroy(instantiatedTile);
			}
		}
		
		// Emptying this list makes Instantiated false again, so a later Instantiate rebuilds the
		// island. Explored is not reset.
		InstantiatedTiles.Clear();
		
		foreach (PirateData pirateData in IslandCharacters)
		{
			if (pirateData.InstantiatedPirate != null)
			{
				pirateData.DeSpawn();
			}
		}
	}
	
	///<summary>Convenience method to add an entry in the IslandTiles array with the specified details.</summary>
	public void AddToIslandTiles(int tileIndex, int prefabIndex, Vector3 tilePosition, Vector3 rotationEuler, Vector3 scale, params string[] data)
	{
		IslandTileData tileData = new IslandTileData();
		tileData.TileIndex = tileIndex;
		tileData.PrefabIndex = prefabIndex;
		tileData.Position = tilePosition;
		tileData.RotationEuler = rotationEuler;
		tileData.Scale = scale;
		
		IslandTiles.Add(tileData);
	}
	
	///<summary>Population on the island</summary>
	public int GetPopulation()
	{
		return IslandCharacters.Count;
	}
	
	///<summary>Checks if island is of any of the passed in island types.</summary>
	///<returns>True if any of the passed in types match island type. False if none match.</returns>
	///<param name='types'>IslandType params to check.</param>
	public bool IsOfType(params IslandTypes[] types)
	{
		// Passing no types matches every island.
		if (types.Length > 0)
		{
			foreach (IslandTypes type in types)
			{
				if (type == IslandType)
					return true;
			}
			return false;
		}
		//If user didn't specify any types to check for, return true.  (Ugh, variadic functions)
		return true;
	}
	
	///<summary>True if island would be visible on area map at current zoom level.</summary>
	public bool IsInRange(Vector2 mapPosition, float rangeInMapUnits)
	{
		float distFromMapPosition = Vector2.Distance(mapPosition, new Vector2(X, Y));
		// With rangeInMapUnits 2, islands within 32 units of mapPosition count as in range.
		if (distFromMapPosition <= 16 * rangeInMapUnits)
			return true;
		
		return false;
	}
}
