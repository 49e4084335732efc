using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

//A building of an island (IslandData.IslandBuildings): its tiles, its kind and, for shops, what it sells.
public class BuildingData
{
	public enum BuildingTypes
	{
		Tavern, WeaponsShop, FoodShop, ShipsShop, GoodsShop, Mayor, Wanted, TribalHut
	}

	public BuildingTypes BuildingType;
	public List<IslandTileData> BuildingTiles = new List<IslandTileData>();
	public string LegacyShopData = string.Empty;
	public List<ShopItemData> ShopItems = new List<ShopItemData>();

	public static BuildingTypes GetRandomType()
	{
		Array types = Enum.GetValues(typeof(BuildingTypes));
		return (BuildingTypes)types.GetValue(UnityEngine.Random.Range(0, types.Length));
	}

	public void AddToBuildingTiles(int tileIndex, int prefabIndex, Vector3 pos, Vector3 rotEuler, Vector3 scale, params string[] data)
	{
		BuildingTiles.Add(new IslandTileData(tileIndex, prefabIndex, pos, rotEuler, scale));
	}

	//Middle of the building at the height of its lowest tile: where its merchant stands.
	public Vector3 BottomCenter
	{
		get
		{
			if (BuildingTiles.Count == 0)
			{
				return Vector3.zero;
			}
			float left = float.MaxValue, right = float.MinValue, bottom = float.MaxValue;
			foreach (IslandTileData tile in BuildingTiles)
			{
				left = Mathf.Min(left, tile.Position.x);
				right = Mathf.Max(right, tile.Position.x);
				bottom = Mathf.Min(bottom, tile.Position.y);
			}
			return new Vector3((left + right) / 2f, bottom, 0f);
		}
	}

	//"WeaponsShop" -> "Weapons Shop"
	public string DisplayName
	{
		get { return Regex.Replace(BuildingType.ToString(), "(?<=[a-z])(?=[A-Z])", " "); }
	}
}
