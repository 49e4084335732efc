/*
 * Fills island.IslandTiles with placement records (tile index, prefab variation, position,
 * rotation, scale, and sometimes Ground or a grey TintColor) that describe an island column by
 * column. GenerateTerrain lays one ground column per unit of island.Width, with town bands that
 * can hold houses. The other methods add layers of background props for different island styles.
 * In the prop layers, z is a random depth plus 6, the column loop mostly decides only how many
 * props appear, and RemapValue turns depth into scale and tint. Every method appends, so running
 * one twice duplicates its layer.
 */
using System;
using UnityEngine;

public partial class IslandGenerator : MonoBehaviour
{
	/// <summary>
	/// Walks columns 0 to Width-1. For each column it adds a base tile (IslandTile index 6,
	/// variation 0) and then exactly one sand ground record chosen by position: variation 0 at both
	/// ends, variation 3 in a town band, and variation 1 or 2 elsewhere. Town-band columns may also
	/// receive houses and stacked village pieces. With Width 1 only the first-column branch runs.
	/// </summary>
	private void GenerateTerrain(IslandData island)
	{
		IslandTile tile = null;
		int tileIndex = 0;
		int variationIndex = 0;
		Vector3 position = default(Vector3);
		Vector3 scale = default(Vector3);
		Vector3 rotation = default(Vector3);
		int width = island.Width;
		Debug.Log(width);
		// Column countdown for houses. It is set to GenerateHouse's return value plus 2 when a
		// house is placed and decremented once per town-band column. A new house may only start
		// once it is zero or below.
		int num = 0;
		for (int i = 0; i < width; i++)
		{
			variationIndex = 0;
			tileIndex = 6;
			tile = IslandTile[tileIndex];
			// x is the column index. This base row sits 0.8 units above the sand records, which
			// use -0.3 instead of +0.5, at z 2.
			position = new Vector3(1 * i, (0f - he) + 0.5f, 2f);
			scale = tile.Prefab[variationIndex].transform.localScale;
			rotation = tile.Prefab[variationIndex].transform.rotation.eulerAngles;
			island.AddToIslandTiles(tileIndex, variationIndex, position, rotation, scale);
			if (i == 0)
			{
				variationIndex = 0;
				tileIndex = GetIslandTileIndex("sand");
				tile = GetIslandTile("sand");
				position = new Vector3(1 * i, 0f - he - 0.3f, 2f);
				scale = tile.Prefab[variationIndex].transform.localScale;
				rotation = tile.Prefab[variationIndex].transform.rotation.eulerAngles;
				// Constructed directly rather than through AddToIslandTiles so Ground can be set
				// before the record is added. Every sand record in this method is flagged this
				// way, unlike the base row.
				IslandTileData islandTileData = new IslandTileData(tileIndex, variationIndex, position, rotation, scale);
				islandTileData.Ground = true;
				island.IslandTiles.Add(islandTileData);
			}
			else if (i + 1 == width)
			{
				variationIndex = 0;
				tileIndex = GetIslandTileIndex("sand");
				tile = GetIslandTile("sand");
				position = new Vector3(1 * i, 0f - he - 0.3f, 2f);
				scale = tile.Prefab[variationIndex].transform.localScale;
				// Unlike the first column, which keeps the prefab's own rotation, the last column
				// uses zero rotation.
				rotation = Vector3.zero;
				IslandTileData islandTileData2 = new IslandTileData(tileIndex, variationIndex, position, rotation, scale);
				islandTileData2.Ground = true;
				island.IslandTiles.Add(islandTileData2);
			}
			else if ((island.IslandType == IslandData.IslandTypes.Town || island.IslandType == IslandData.IslandTypes.StartingTown) && Mathf.Abs((float)width / 2f - (float)i) < (float)width / 5f)
			{
				// Random.Range with ints excludes the upper bound, so this is always 3.
				variationIndex = UnityEngine.Random.Range(3, 4);
				tileIndex = GetIslandTileIndex("sand");
				tile = GetIslandTile("sand");
				position = new Vector3(1 * i, 0f - he - 0.3f, 2f);
				scale = tile.Prefab[variationIndex].transform.localScale;
				rotation = Vector3.zero;
				IslandTileData islandTileData3 = new IslandTileData(tileIndex, variationIndex, position, rotation, scale);
				islandTileData3.Ground = true;
				island.IslandTiles.Add(islandTileData3);
				// Range(1,3) yields 1 or 2, so a house is attempted on about half of the band
				// columns whose countdown has run out.
				if (UnityEngine.Random.Range(1, 3) == 2 && num <= 0)
				{
					if (island.IslandType != IslandData.IslandTypes.Tribal)
					{
						variationIndex = 6;
						tileIndex = village;
						tile = IslandTile[village];
						// Village piece 6 goes one unit above the sand height and piece 7 goes two
						// units above, both pushed back to z 4.55. This pair is added on band
						// columns whether or not a house starts there.
						position = new Vector3(1 * i, 0f - he + 1f - 0.37f, 4.55f);
						scale = tile.Prefab[variationIndex].transform.localScale;
						rotation = Vector3.zero;
						island.AddToIslandTiles(tileIndex, variationIndex, position, rotation, scale);
						variationIndex = 7;
						tileIndex = village;
						tile = IslandTile[village];
						position = new Vector3(1 * i, 0f - he + 2f - 0.37f, 4.55f);
						scale = tile.Prefab[variationIndex].transform.localScale;
						rotation = Vector3.zero;
						island.AddToIslandTiles(tileIndex, variationIndex, position, rotation, scale);
					}
					// House length in columns (7 to 9) and a second size value (5 or 6), both with
					// the upper bound excluded. How they are used is up to GenerateHouse.
					int num2 = UnityEngine.Random.Range(7, 10);
					int num3 = UnityEngine.Random.Range(5, 7);
					if (island.IslandType == IslandData.IslandTypes.Tribal && STATE.instance.HOST_ADRESS == "arena")
					{
						num3 = 6;
						num2 = i + 15;
					}
					// A house only starts if its length fits before the last column. Otherwise the
					// countdown is not reset, and the next band column may try again.
					if (num2 + i < width)
					{
						// Example: if GenerateHouse returns 8, num becomes 10, and the decrement
						// below drops it to 9 on this same column, so the next nine band columns
						// cannot start a house.
						num = GenerateHouse(island, i, num2, num3) + 2;
					}
				}
				else if (island.IslandType != IslandData.IslandTypes.Tribal)
				{
					variationIndex = 6;
					tileIndex = village;
					tile = IslandTile[village];
					position = new Vector3(1 * i, 0f - he + 1f - 0.37f, 4.55f);
					scale = tile.Prefab[variationIndex].transform.localScale;
					rotation = Vector3.zero;
					island.AddToIslandTiles(tileIndex, variationIndex, position, rotation, scale);
					variationIndex = 7;
					tileIndex = village;
					tile = IslandTile[village];
					position = new Vector3(1 * i, 0f - he + 2f - 0.37f, 4.55f);
					scale = tile.Prefab[variationIndex].transform.localScale;
					rotation = Vector3.zero;
					island.AddToIslandTiles(tileIndex, variationIndex, position, rotation, scale);
				}
				// Runs for every band column, so the countdown is measured in band columns only.
				// It goes negative while no house is placed, which still passes the <= 0 test.
				num--;
			}
			else
			{
				// Outside the band the sand variation is 1 or 2, with the upper bound excluded.
				variationIndex = UnityEngine.Random.Range(1, 3);
				tileIndex = GetIslandTileIndex("sand");
				tile = GetIslandTile("sand");
				position = new Vector3(1 * i, 0f - he - 0.3f, 2f);
				scale = tile.Prefab[variationIndex].transform.localScale;
				rotation = Vector3.zero;
				IslandTileData islandTileData4 = new IslandTileData(tileIndex, variationIndex, position, rotation, scale);
				islandTileData4.Ground = true;
				island.IslandTiles.Add(islandTileData4);
			}
		}
	}

	/// <summary>
	/// Scatters 2 or 3 times Width palm records, since Range(2,4) excludes 4, at random x between 1
	/// and Width-2 and y -he. One random value of 3.5–6.5 serves both as depth, placed at z = value
	/// + 6, and as uniform x/y scale, so deeper palms are also larger. The variation is any index
	/// of the palm tile's prefab list.
	/// </summary>
	private void GeneratePalms(IslandData island)
	{
		int width = island.Width;
		int num = UnityEngine.Random.Range(2, 4) * width;
		for (int i = 0; i < num; i++)
		{
			float num2 = UnityEngine.Random.Range(3.5f, 6.5f);
			IslandTile islandTile = GetIslandTile("palm");
			int num3 = UnityEngine.Random.Range(0, islandTile.Prefab.Count);
			int islandTileIndex = GetIslandTileIndex(islandTile);
			Vector3 position = new Vector3(1f * UnityEngine.Random.Range(1f, (float)width - 2f), 0f - he, num2 + 6f);
			Vector3 scale = new Vector3(num2, num2, 1f);
			Vector3 rotation = Vector3.zero;
			island.AddToIslandTiles(islandTileIndex, num3, position, rotation, scale);
		}
	}

	/// <summary>
	/// Adds three rows of Width bamboo records each. The back row sits at z 12.5–13.5 with tint 64
	/// and scale 3–8. The middle row sits at z 10.5–11.5 with tint 128 and scale 4.5–7. Both use
	/// random x. The front row, at z 8.5–9.5, sets no tint and places one record per column,
	/// jittered up to half a unit around the column index so coverage stays even.
	/// </summary>
	private void GenerateBambooTrees(IslandData island)
	{
		int width = island.Width;
		for (int i = 0; i < width; i++)
		{
			float num = UnityEngine.Random.Range(6.5f, 7.5f);
			float num2 = UnityEngine.Random.Range(3f, 8f);
			IslandTile islandTile = GetIslandTile("bamboo");
			int num3 = UnityEngine.Random.Range(0, islandTile.Prefab.Count);
			int islandTileIndex = GetIslandTileIndex(islandTile);
			Vector3 position = new Vector3(1f * UnityEngine.Random.Range(1f, (float)width - 2f), 0f - he, num + 6f);
			Vector3 scale = new Vector3(num2, num2, 1f);
			Vector3 rotation = Vector3.zero;
			IslandTileData islandTileData = new IslandTileData(islandTileIndex, num3, position, rotation, scale);
			islandTileData.TintColor = new Color32((byte)64, (byte)64, (byte)64, byte.MaxValue);
			island.IslandTiles.Add(islandTileData);
		}
		for (int j = 0; j < width; j++)
		{
			float num4 = UnityEngine.Random.Range(4.5f, 5.5f);
			float num5 = UnityEngine.Random.Range(4.5f, 7f);
			IslandTile islandTile2 = GetIslandTile("bamboo");
			int num6 = UnityEngine.Random.Range(0, islandTile2.Prefab.Count);
			int islandTileIndex2 = GetIslandTileIndex(islandTile2);
			Vector3 position2 = new Vector3(1f * UnityEngine.Random.Range(1f, (float)width - 2f), 0f - he, num4 + 6f);
			Vector3 scale2 = new Vector3(num5, num5, 1f);
			Vector3 rotation2 = Vector3.zero;
			IslandTileData islandTileData2 = new IslandTileData(islandTileIndex2, num6, position2, rotation2, scale2);
			islandTileData2.TintColor = new Color32((byte)128, (byte)128, (byte)128, byte.MaxValue);
			island.IslandTiles.Add(islandTileData2);
		}
		for (int k = 0; k < width; k++)
		{
			float num7 = UnityEngine.Random.Range(2.5f, 3.5f);
			float num8 = UnityEngine.Random.Range(2f, 7f);
			IslandTile islandTile3 = GetIslandTile("bamboo");
			int num9 = UnityEngine.Random.Range(0, islandTile3.Prefab.Count);
			int islandTileIndex3 = GetIslandTileIndex(islandTile3);
			float num10 = (float)k + UnityEngine.Random.Range(-0.5f, 0.5f);
			Vector3 position3 = new Vector3(num10, 0f - he, num7 + 6f);
			Vector3 scale3 = new Vector3(num8, num8, 1f);
			Vector3 rotation3 = Vector3.zero;
			IslandTileData item = new IslandTileData(islandTileIndex3, num9, position3, rotation3, scale3);
			island.IslandTiles.Add(item);
		}
	}

	/// <summary>
	/// Builds pine layers from one tile in three passes: a sparse variation 2 pass over the middle
	/// 80% of columns, a sparser variation 3 pass over the middle 40%, and six passes of variation
	/// 0 or 1. Each record gets a random depth of 2.5–7.5 (z = depth + 6). Its scale is 5 minus
	/// RemapValue of depth onto 3..5, plus up to ±2. Its grey tint comes from RemapValue of depth
	/// onto 255..64.
	/// </summary>
	private void GeneratePineTrees(IslandData island)
	{
		int width = island.Width;
		// Shared bounds: depth runs from num2 to num, scale from num3 to num4 with jitter num5,
		// and tint from value2 at num2 to value at num.
		float num = 7.5f;
		int value = 64;
		float num2 = 2.5f;
		int value2 = 255;
		float num3 = 3f;
		float num4 = 5f;
		float num5 = 2f;
		IslandTile islandTile = GetIslandTile("pineTrees");
		int islandTileIndex = GetIslandTileIndex(islandTile);
		WeightedList<int> weightedList = new WeightedList<int>();
		weightedList.Add(0, 100f);
		weightedList.Add(1, 100f);
		weightedList.Add(2, 10f);
		weightedList.Add(3, 20f);
		for (int i = 0; i < width; i++)
		{
			// The column only decides whether a tree is placed; its x is drawn independently, so i
			// controls density, not where the tree lands. A true CoinFlip skips the column.
			if ((float)i < (float)width * 0.1f || (float)i > (float)width * 0.9f || Engine.instance.CoinFlip(0.8f))
			{
				continue;
			}
			float num6 = UnityEngine.Random.Range(num2, num);
			float num7 = num4 - QDUtilities.RemapValue(num6, num2, num, num3, num4);
			num7 += UnityEngine.Random.Range(0f - num5, num5);
			int variationIndex = 2;
			Vector3 position = new Vector3(1f * UnityEngine.Random.Range(1f, (float)width - 2f), 0f - he, num6 + 6f);
			Vector3 scale = new Vector3(num7, num7, 1f);
			Vector3 rotation = Vector3.zero;
			IslandTileData islandTileData = new IslandTileData(islandTileIndex, variationIndex, position, rotation, scale);
			float num8 = QDUtilities.RemapValue(num6, num2, num, value2, value);
			// Casting to byte truncates the remapped value. The same grey goes into red, green and
			// blue, with full alpha.
			islandTileData.TintColor = new Color32((byte)num8, (byte)num8, (byte)num8, byte.MaxValue);
			island.IslandTiles.Add(islandTileData);
		}
		for (int j = 0; j < width; j++)
		{
			if ((float)j < (float)width * 0.3f || (float)j > (float)width * 0.7f || Engine.instance.CoinFlip(0.9f))
			{
				continue;
			}
			float num9 = UnityEngine.Random.Range(num2, num);
			float num10 = num4 - QDUtilities.RemapValue(num9, num2, num, num3, num4);
			num10 += UnityEngine.Random.Range(0f - num5, num5);
			int variationIndex2 = 3;
			Vector3 position2 = new Vector3(1f * UnityEngine.Random.Range(1f, (float)width - 2f), 0f - he, num9 + 6f);
			Vector3 scale2 = new Vector3(num10, num10, 1f);
			Vector3 rotation2 = Vector3.zero;
			IslandTileData islandTileData2 = new IslandTileData(islandTileIndex, variationIndex2, position2, rotation2, scale2);
			float num11 = QDUtilities.RemapValue(num9, num2, num, value2, value);
			islandTileData2.TintColor = new Color32((byte)num11, (byte)num11, (byte)num11, byte.MaxValue);
			island.IslandTiles.Add(islandTileData2);
		}
		for (int k = 0; k < 6; k++)
		{
			for (int l = 0; l < width; l++)
			{
				// Columns in the outer 7% on each side are always skipped. Those between 7% and
				// 10% are also skipped when CoinFlip(0.3) is true, which thins the edges
				// gradually.
				if ((float)l < (float)width * 0.07f || (float)l > (float)width * 0.93f || ((float)l < (float)width * 0.1f || (float)l > (float)width * 0.9f) && Engine.instance.CoinFlip(0.3f))
				{
					continue;
				}
				float num12 = UnityEngine.Random.Range(num2, num);
				// A second, depth-dependent draw: it passes 1 minus PrcBetween of the depth within
				// its range, and a true result drops the tree, so the chance of keeping it varies
				// with depth.
				if (!Engine.instance.CoinFlip(1f - QDUtilities.PrcBetween(num12, num2, num)))
				{
					float num13 = num4 - QDUtilities.RemapValue(num12, num2, num, num3, num4);
					num13 += UnityEngine.Random.Range(0f - num5, num5);
					// Range(0,2) excludes 2, so only variations 0 and 1 appear here.
					int variationIndex3 = UnityEngine.Random.Range(0, 2);
					Vector3 position3 = new Vector3(1f * UnityEngine.Random.Range(1f, (float)width - 2f), 0f - he, num12 + 6f);
					Vector3 scale3 = new Vector3(num13, num13, 1f);
					// A true CoinFlip negates x scale, mirroring that tree horizontally.
					if (Engine.instance.CoinFlip())
					{
						scale3.x *= -1f;
					}
					Vector3 rotation3 = Vector3.zero;
					IslandTileData islandTileData3 = new IslandTileData(islandTileIndex, variationIndex3, position3, rotation3, scale3);
					float num14 = QDUtilities.RemapValue(num12, num2, num, value2, value);
					islandTileData3.TintColor = new Color32((byte)num14, (byte)num14, (byte)num14, byte.MaxValue);
					island.IslandTiles.Add(islandTileData3);
				}
			}
		}
	}

	/// <summary>
	/// Adds five layers from the orientalProps tile and one from mossyRocks. The orientalProps
	/// layers are evenly spaced variation 2 props near the front, four passes of variation 0/1, one
	/// pass of variation 3, and four passes of variation 4/5. Large mossy rocks fill the middle
	/// 70%. The middle three orientalProps layers share the pine layers' depth-based thinning,
	/// scale formula (base 3..5 with ±2 jitter) and random mirroring. They differ in their far tint
	/// endpoint (128, 230, 128).
	/// </summary>
	private void GenerateOrientalFlora(IslandData island)
	{
		int width = island.Width;
		float num = 3f;
		float num2 = 5f;
		float num3 = 2f;
		IslandTile islandTile = GetIslandTile("orientalProps");
		int islandTileIndex = GetIslandTileIndex(islandTile);
		WeightedList<int> weightedList = new WeightedList<int>();
		weightedList.Add(0, 100f);
		weightedList.Add(1, 100f);
		weightedList.Add(2, 100f);
		weightedList.Add(3, 100f);
		weightedList.Add(4, 100f);
		weightedList.Add(5, 100f);
		WeightedList<int> weightedList2 = new WeightedList<int>();
		weightedList2.Add(4, 100f);
		weightedList2.Add(5, 100f);
		WeightedList<int> weightedList3 = new WeightedList<int>();
		weightedList3.Add(0, 100f);
		weightedList3.Add(1, 100f);
		// Spacing counter for the first layer. Starting at 4 makes the first column eligible after
		// four increments, that is column 3.
		int num4 = 4;
		for (int i = 0; i < width; i++)
		{
			num4++;
			// Skips while the counter is below 8. A skip for an edge or a CoinFlip leaves it
			// counting up, so the next column is eligible again. Only a placement resets it to 0,
			// which blocks the next 7 columns. Example: a prop at column 3 blocks columns 4–10,
			// and column 11 is the next candidate.
			if (num4 < 8 || (float)i < (float)width * 0.03f || (float)i > (float)width * 0.97f || Engine.instance.CoinFlip(0.5f))
			{
				continue;
			}
			if (num4 >= 8)
			{
				num4 = 0;
			}
			float num5 = 7.5f;
			int num6 = 200;
			float num7 = 2.5f;
			int num8 = 255;
			// This layer uses a fixed x of i+1, a shallow depth of 1.8–2, and a near-constant
			// scale of 3.4–3.8 after the ±0.1 jitter.
			float num9 = UnityEngine.Random.Range(1.8f, 2f);
			float num10 = UnityEngine.Random.Range(3.5f, 3.7f);
			num10 += UnityEngine.Random.Range(-0.1f, 0.1f);
			int variationIndex = 2;
			Vector3 position = new Vector3(i + 1, 0f - he, num9 + 6f);
			Vector3 scale = new Vector3(num10, num10, 1f);
			Vector3 rotation = Vector3.zero;
			IslandTileData islandTileData = new IslandTileData(islandTileIndex, variationIndex, position, rotation, scale);
			float num11 = QDUtilities.RemapValue(num9, num7, num5, num8, num6);
			islandTileData.TintColor = new Color32((byte)num11, (byte)num11, (byte)num11, byte.MaxValue);
			island.IslandTiles.Add(islandTileData);
		}
		for (int j = 0; j < 4; j++)
		{
			for (int k = 0; k < width; k++)
			{
				if ((float)k < (float)width * 0.07f || (float)k > (float)width * 0.93f)
				{
					continue;
				}
				float num12 = 7.5f;
				int num13 = 128;
				float num14 = 2.5f;
				int num15 = 255;
				float num16 = UnityEngine.Random.Range(num14, num12);
				if (Engine.instance.CoinFlip(1f - QDUtilities.PrcBetween(num16, num14, num12)))
				{
					continue;
				}
				float num17 = num2 - QDUtilities.RemapValue(num16, num14, num12, num, num2);
				num17 += UnityEngine.Random.Range(0f - num3, num3);
				// weightedList3 holds variations 0 and 1 at equal weight.
				int variationIndex2 = weightedList3.GetRandomWeighted();
				Vector3 position2 = new Vector3(1f * UnityEngine.Random.Range(1f, (float)width - 2f), 0f - he, num16 + 6f);
				Vector3 scale2 = new Vector3(num17, num17, 1f);
				if (Engine.instance.CoinFlip())
				{
					scale2.x *= -1f;
				}
				Vector3 rotation2 = Vector3.zero;
				IslandTileData islandTileData2 = new IslandTileData(islandTileIndex, variationIndex2, position2, rotation2, scale2);
				float num18 = QDUtilities.RemapValue(num16, num14, num12, num15, num13);
				islandTileData2.TintColor = new Color32((byte)num18, (byte)num18, (byte)num18, byte.MaxValue);
				island.IslandTiles.Add(islandTileData2);
			}
		}
		for (int l = 0; l < width; l++)
		{
			if ((float)l < (float)width * 0.07f || (float)l > (float)width * 0.93f || ((float)l < (float)width * 0.1f || (float)l > (float)width * 0.9f) && Engine.instance.CoinFlip(0.3f))
			{
				continue;
			}
			float num19 = 7.5f;
			int num20 = 230;
			float num21 = 2.5f;
			int num22 = 255;
			float num23 = UnityEngine.Random.Range(num21, num19);
			if (Engine.instance.CoinFlip(1f - QDUtilities.PrcBetween(num23, num21, num19)))
			{
				continue;
			}
			float num24 = num2 - QDUtilities.RemapValue(num23, num21, num19, num, num2);
			num24 += UnityEngine.Random.Range(0f - num3, num3);
			int variationIndex3 = 3;
			Vector3 position3 = new Vector3(1f * UnityEngine.Random.Range(1f, (float)width - 2f), 0f - he, num23 + 6f);
			Vector3 scale3 = new Vector3(num24, num24, 1f);
			if (Engine.instance.CoinFlip())
			{
				scale3.x *= -1f;
			}
			Vector3 rotation3 = Vector3.zero;
			IslandTileData islandTileData3 = new IslandTileData(islandTileIndex, variationIndex3, position3, rotation3, scale3);
			float num25 = QDUtilities.RemapValue(num23, num21, num19, num22, num20);
			islandTileData3.TintColor = new Color32((byte)num25, (byte)num25, (byte)num25, byte.MaxValue);
			island.IslandTiles.Add(islandTileData3);
		}
		for (int m = 0; m < 4; m++)
		{
			for (int n = 0; n < width; n++)
			{
				if ((float)n < (float)width * 0.07f || (float)n > (float)width * 0.93f || ((float)n < (float)width * 0.1f || (float)n > (float)width * 0.9f) && Engine.instance.CoinFlip(0.3f))
				{
					continue;
				}
				float num26 = 7.5f;
				int num27 = 128;
				float num28 = 2.5f;
				int num29 = 255;
				float num30 = UnityEngine.Random.Range(num28, num26);
				if (!Engine.instance.CoinFlip(1f - QDUtilities.PrcBetween(num30, num28, num26)))
				{
					float num31 = num2 - QDUtilities.RemapValue(num30, num28, num26, num, num2);
					num31 += UnityEngine.Random.Range(0f - num3, num3);
					// weightedList2 holds variations 4 and 5 at equal weight.
					int value = weightedList2.GetRandomWeighted();
					Vector3 position4 = new Vector3(1f * UnityEngine.Random.Range(1f, (float)width - 2f), 0f - he, num30 + 6f);
					Vector3 scale4 = new Vector3(num31, num31, 1f);
					if (Engine.instance.CoinFlip())
					{
						scale4.x *= -1f;
					}
					Vector3 rotation4 = Vector3.zero;
					IslandTileData islandTileData4 = new IslandTileData(islandTileIndex, value, position4, rotation4, scale4);
					float num32 = QDUtilities.RemapValue(num30, num28, num26, num29, num27);
					islandTileData4.TintColor = new Color32((byte)num32, (byte)num32, (byte)num32, byte.MaxValue);
					island.IslandTiles.Add(islandTileData4);
				}
			}
		}
		for (int num33 = 0; num33 < width; num33++)
		{
			// Rocks go only between 15% and 85% of the width, and only when CoinFlip(0.5) is
			// false.
			if (Engine.instance.CoinFlip(0.5f) || (float)num33 < (float)width * 0.15f || (float)num33 > (float)width * 0.85f)
			{
				continue;
			}
			float num34 = UnityEngine.Random.Range(8f, 10f);
			float num35 = 8f;
			float num36 = 15f;
			float num37 = 7.5f;
			int num38 = 128;
			float num39 = 2.5f;
			int num40 = 255;
			float num41 = UnityEngine.Random.Range(num35, num36);
			// Relative distance from the centre column, where width/2 uses integer division. Size
			// is reduced by twice that fraction. With Width 40 at column 10 the fraction is 0.25
			// and the size halves. At column 6 it is 0.35, and 30% of the size remains.
			float num42 = (float)Mathf.Abs(width / 2 - num33) / (float)width;
			num41 -= num41 * num42 * 2f;
			IslandTile islandTile2 = GetIslandTile("mossyRocks");
			int num43 = UnityEngine.Random.Range(0, islandTile2.Prefab.Count);
			int islandTileIndex2 = GetIslandTileIndex(islandTile2);
			// Unlike the layers with drawn x, rocks follow the column with half a unit of jitter.
			// Their mirroring is folded into the scale constructor.
			float num44 = (float)num33 + UnityEngine.Random.Range(-0.5f, 0.5f);
			Vector3 position5 = new Vector3(num44, 0f - he, num34 + 6f);
			Vector3 scale5 = new Vector3(Engine.instance.CoinFlip() ? num41 : (0f - num41), num41, 1f);
			Vector3 rotation5 = Vector3.zero;
			IslandTileData islandTileData5 = new IslandTileData(islandTileIndex2, num43, position5, rotation5, scale5);
			// Tint remaps the rock's own 8–10 depth onto 255..128.
			float num45 = QDUtilities.RemapValue(num34, 8f, 10f, num40, num38);
			islandTileData5.TintColor = new Color32((byte)num45, (byte)num45, (byte)num45, byte.MaxValue);
			island.IslandTiles.Add(islandTileData5);
		}
	}

	/// <summary>
	/// Builds three layers from the snowProps tile. The first is four passes of variations 0, 2, 3,
	/// 4 over the middle 86% of columns. The second is two passes of variations 7, 9, 10 over the
	/// middle 60%, with thinned edges. The third is one pass of large variations 5, 6, 8 over the
	/// middle 60% at the back. The first two share the pine-style depth thinning, scale formula and
	/// mirroring, with tint from 255 to 180. The last scales by distance from the centre instead of
	/// by depth.
	/// </summary>
	private void GenerateSnowIslandBackground(IslandData island)
	{
		int width = island.Width;
		IslandTile islandTile = GetIslandTile("snowProps");
		int islandTileIndex = GetIslandTileIndex(islandTile);
		WeightedList<int> weightedList = new WeightedList<int>();
		weightedList.Add(0, 100f);
		weightedList.Add(1, 100f);
		weightedList.Add(2, 100f);
		weightedList.Add(3, 100f);
		weightedList.Add(4, 100f);
		weightedList.Add(5, 100f);
		weightedList.Add(6, 100f);
		weightedList.Add(7, 100f);
		weightedList.Add(8, 100f);
		weightedList.Add(9, 100f);
		weightedList.Add(10, 100f);
		WeightedList<int> weightedList2 = new WeightedList<int>();
		weightedList2.Add(5, 100f);
		weightedList2.Add(6, 100f);
		weightedList2.Add(8, 100f);
		WeightedList<int> weightedList3 = new WeightedList<int>();
		weightedList3.Add(7, 100f);
		weightedList3.Add(9, 100f);
		weightedList3.Add(10, 100f);
		WeightedList<int> weightedList4 = new WeightedList<int>();
		weightedList4.Add(0, 100f);
		weightedList4.Add(2, 100f);
		weightedList4.Add(3, 100f);
		weightedList4.Add(4, 100f);
		for (int i = 0; i < 4; i++)
		{
			for (int j = 0; j < width; j++)
			{
				if ((float)j < (float)width * 0.07f || (float)j > (float)width * 0.93f)
				{
					continue;
				}
				float num = 7.5f;
				int num2 = 180;
				float num3 = 2.5f;
				int num4 = 255;
				float num5 = 3f;
				float num6 = 5f;
				float num7 = 2f;
				float num8 = UnityEngine.Random.Range(num3, num);
				if (Engine.instance.CoinFlip(1f - QDUtilities.PrcBetween(num8, num3, num)))
				{
					continue;
				}
				float num9 = num6 - QDUtilities.RemapValue(num8, num3, num, num5, num6);
				num9 += UnityEngine.Random.Range(0f - num7, num7);
				// weightedList4 holds variations 0, 2, 3, 4 at equal weight.
				int value = weightedList4.GetRandomWeighted();
				Vector3 position = new Vector3(1f * UnityEngine.Random.Range(1f, (float)width - 2f), 0f - he, num8 + 6f);
				Vector3 scale = new Vector3(num9, num9, 1f);
				if (Engine.instance.CoinFlip())
				{
					scale.x *= -1f;
				}
				Vector3 rotation = Vector3.zero;
				IslandTileData islandTileData = new IslandTileData(islandTileIndex, value, position, rotation, scale);
				float num10 = QDUtilities.RemapValue(num8, num3, num, num4, num2);
				islandTileData.TintColor = new Color32((byte)num10, (byte)num10, (byte)num10, byte.MaxValue);
				island.IslandTiles.Add(islandTileData);
			}
		}
		for (int k = 0; k < 2; k++)
		{
			for (int l = 0; l < width; l++)
			{
				// Columns outside 20%–80% are always skipped. Those at 20–30% and 70–80% are also
				// skipped when CoinFlip(0.3) is true.
				if ((float)l < (float)width * 0.2f || (float)l > (float)width * 0.8f || ((float)l < (float)width * 0.3f || (float)l > (float)width * 0.7f) && Engine.instance.CoinFlip(0.3f))
				{
					continue;
				}
				float num11 = 7.5f;
				int num12 = 180;
				float num13 = 2.5f;
				int num14 = 255;
				float num15 = 3f;
				float num16 = 5f;
				float num17 = 2f;
				float num18 = UnityEngine.Random.Range(num13, num11);
				if (Engine.instance.CoinFlip(1f - QDUtilities.PrcBetween(num18, num13, num11)))
				{
					continue;
				}
				float num19 = num16 - QDUtilities.RemapValue(num18, num13, num11, num15, num16);
				num19 += UnityEngine.Random.Range(0f - num17, num17);
				int value2 = weightedList3.GetRandomWeighted();
				Vector3 position2 = new Vector3(1f * UnityEngine.Random.Range(1f, (float)width - 2f), 0f - he, num18 + 6f);
				Vector3 scale2 = new Vector3(num19, num19, 1f);
				if (Engine.instance.CoinFlip())
				{
					scale2.x *= -1f;
				}
				Vector3 rotation2 = Vector3.zero;
				IslandTileData islandTileData2 = new IslandTileData(islandTileIndex, value2, position2, rotation2, scale2);
				float num20 = QDUtilities.RemapValue(num18, num13, num11, num14, num12);
				islandTileData2.TintColor = new Color32((byte)num20, (byte)num20, (byte)num20, byte.MaxValue);
				island.IslandTiles.Add(islandTileData2);
			}
		}
		// Single pass; the outer loop runs once.
		for (int m = 0; m < 1; m++)
		{
			for (int n = 0; n < width; n++)
			{
				if ((float)n < (float)width * 0.2f || (float)n > (float)width * 0.8f)
				{
					continue;
				}
				float num21 = 10f;
				int num22 = 200;
				float num23 = 9f;
				int num24 = 255;
				float num25 = 8f;
				float num26 = 10f;
				float num27 = 0f;
				float num28 = UnityEngine.Random.Range(num25, num26);
				// Centre falloff as in the mossy rocks, but with factor 1.8. Width 50 at column 10
				// gives |25-10|/50 = 0.3, leaving 1 - 0.54 = 0.46 of the size, so a drawn 9
				// becomes 4.14. The clamp keeps the result between 0.1 and 10.
				float num29 = (float)Mathf.Abs(width / 2 - n) / (float)width;
				num28 -= num28 * num29 * 1.8f;
				num28 = Mathf.Clamp(num28, 0.1f, num26);
				float num30 = UnityEngine.Random.Range(num23, num21);
				float value3 = num28;
				// num27 is 0, so this jitter adds nothing and the scale equals the falloff value.
				value3 += UnityEngine.Random.Range(0f - num27, num27);
				int variationIndex = weightedList2.GetRandomWeighted();
				// Placed at column n+1 with depth 9–10, behind the other snow layers, whose depth
				// tops out at 7.5.
				Vector3 position3 = new Vector3(n + 1, 0f - he, num30 + 6f);
				Vector3 scale3 = new Vector3(value3, value3, 1f);
				if (Engine.instance.CoinFlip())
				{
					scale3.x *= -1f;
				}
				Vector3 rotation3 = Vector3.zero;
				IslandTileData islandTileData3 = new IslandTileData(islandTileIndex, variationIndex, position3, rotation3, scale3);
				// Tint remaps depth within 9..10 onto 255..200.
				float num31 = QDUtilities.RemapValue(num30, num23, num21, num24, num22);
				islandTileData3.TintColor = new Color32((byte)num31, (byte)num31, (byte)num31, byte.MaxValue);
				island.IslandTiles.Add(islandTileData3);
			}
		}
	}
}
