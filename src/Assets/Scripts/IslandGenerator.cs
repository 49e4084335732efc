/*
 * Procedurally decorates an island by appending scenery tiles to its IslandTiles list and spawned
 * characters to its IslandCharacters list. Each generator reads island.Width, looks up a named
 * IslandTile and its index, and builds IslandTileData entries whose position, scale and grey tint
 * are drawn at random. Background generators run several passes over the width, each with its own
 * weighted prop list, depth range and edge margins. Chest and misc placement use either fixed
 * fractions of the width or island.GetWalkablePosition. NPC spawning turns an IslandSpawnData
 * record into PirateData entries, naming each through GenerateNameForNPC.
 */
using UnityEngine;
using System;

public partial class IslandGenerator : MonoBehaviour
{
	/// <summary>
	/// Adds four layered passes of volcano props; within a pass every candidate shares one tile
	/// index and differs only in prefab, position, scale, mirroring and tint.
	/// </summary>
	void GenerateVolcanicIslandBackground(IslandData island)
	{
		int w = island.Width;

		IslandTile it = GetIslandTile("volcanoProps");
		int tileIndex = GetIslandTileIndex(it);

		// Weighted prefab pools that split the volcano prop set into groups, each listing prefab
		// indices at equal weight.
		WeightedList<int> props2 = new WeightedList<int>();
		props2.Add(0, 100);props2.Add(1, 100);props2.Add(2, 100);
		props2.Add(3, 100);props2.Add(4, 100);props2.Add(5, 100);
		props2.Add(6, 100);props2.Add(7, 100);props2.Add(8, 100);
		props2.Add(9, 100);props2.Add(10, 100);props2.Add(11, 100);
		WeightedList<int> props3 = new WeightedList<int>();
		props3.Add(6, 100);props3.Add(7, 100);props3.Add(8, 100);
		props3.Add(9, 100);props3.Add(10, 100);props3.Add(11, 100);
		WeightedList<int> props4 = new WeightedList<int>();
		props4.Add(3, 100);props4.Add(4, 100);props4.Add(5, 100);
		WeightedList<int> props5 = new WeightedList<int>();
		props5.Add(0, 100);props5.Add(1, 100);props5.Add(2, 100);

		// First pass, run four times: the column loop only gates how many candidates are tried,
		// because each tile's x is drawn anywhere in 1..w-2 rather than taken from the column
		// index.
		for(int i=0;i<4;i++)
		{
			for(int x=0;x<w;x++)
			{
				// Columns in the outer 7% on each side are skipped; with w=100 only columns 7
				// through 93 produce candidates.
				if(x < w * 0.07 || x > w * 0.93)
				{
					continue;
				}
				float maxDepth = 7.5f;
				int maxColor = 128;
				float minDepth = 2.5f;
				int minColor = 255;
				float minSize = 2f;
				float maxSize = 3f;
				float sizeVariance = 0.5f;

				float depth = UnityEngine.Random.Range(minDepth, maxDepth);
				// The skip chance is one minus the depth's fraction of the 2.5–7.5 range, so
				// shallow draws are discarded more often than deep ones.
				if(Engine.instance.CoinFlip((1f - QDUtilities.PrcBetween(depth, minDepth, maxDepth))))
				{
					continue;
				}
				// Size runs the opposite way to depth: the remapped value is subtracted from
				// maxSize, then jittered by up to ±0.5.
				float size = maxSize - (QDUtilities.RemapValue(depth, minDepth, maxDepth, minSize, maxSize));
				size += UnityEngine.Random.Range(-sizeVariance, sizeVariance);
				int prefab = props4.GetRandomWeighted();
				// z is depth plus 6, so the depth drawn here also orders the tile against other
				// layers.
				Vector3 pos = new Vector3((1f) * UnityEngine.Random.Range(1f, w - 2f), -he , depth+6);
				Vector3 sca = new Vector3(size,size,1);
				// Mirrors half the props horizontally by negating the x scale.
				if(Engine.instance.CoinFlip()) sca.x *= -1;
				Vector3 rot = Vector3.zero;
				IslandTileData tile = new IslandTileData(tileIndex, prefab, pos, rot, sca);
				// Grey tint is derived from depth between minColor 255 and maxColor 128; all three
				// channels get the same byte, with alpha fixed at 255.
				float dec = QDUtilities.RemapValue(depth, minDepth, maxDepth, minColor, maxColor);
				tile.TintColor = new Color32((byte)dec, (byte)dec, (byte)dec, (byte)255);
				island.IslandTiles.Add(tile);
			}
		}
		// Second pass, twice over the central 60% of columns, draws from the 6–11 pool with a
		// larger 3–5 size range and ±2 jitter.
		for(int i=0;i<2;i++)
		{
			for(int x=0;x<w;x++)
			{
				if(x < w * 0.2 || x > w * 0.8)
				{
					continue;
				}
				// Columns in the 20–30% and 70–80% bands are skipped on a further 0.3 coin flip,
				// thinning candidates near the ends of the allowed range.
				if((x < w * 0.3 || x > w * 0.7) && Engine.instance.CoinFlip(0.3f))
				{
					continue;
				}
				float maxDepth = 7.5f;
				int maxColor = 128;
				float minDepth = 2.5f;
				int minColor = 255;
				float minSize = 3f;
				float maxSize = 5f;
				float mediumSize = 2f;

				float depth = UnityEngine.Random.Range(minDepth, maxDepth);
				if(Engine.instance.CoinFlip((1f - QDUtilities.PrcBetween(depth, minDepth, maxDepth))))
				{
					continue;
				}
				float size = maxSize - (QDUtilities.RemapValue(depth, minDepth, maxDepth, minSize, maxSize));
				size += UnityEngine.Random.Range(-mediumSize, mediumSize);
				int prefab = props3.GetRandomWeighted();
				Vector3 pos = new Vector3((1f) * UnityEngine.Random.Range(1f, w - 2f), -he , depth+6);
				Vector3 sca = new Vector3(size,size,1);
				if(Engine.instance.CoinFlip()) sca.x *= -1;
				Vector3 rot = Vector3.zero;
				IslandTileData tile = new IslandTileData(tileIndex, prefab, pos, rot, sca);
				float dec = QDUtilities.RemapValue(depth, minDepth, maxDepth, minColor, maxColor);
				tile.TintColor = new Color32((byte)dec, (byte)dec, (byte)dec, (byte)255);
				island.IslandTiles.Add(tile);
			}
		}
		// Third pass uses the 0–2 pool across the central 80%, with no depth-based skip, so every
		// surviving column adds a tile.
		for(int i=0;i<2;i++)
		{
			for(int x=0;x<w;x++)
			{
				if(x < w * 0.1 || x > w * 0.9)
				{
					continue;
				}
				if((x < w * 0.2 || x > w * 0.8) && Engine.instance.CoinFlip(0.3f))
				{
					continue;
				}
				float maxDepth = 7.5f;
				int maxColor = 128;
				float minDepth = 2.5f;
				int minColor = 255;
				float minSize = 2f;
				float maxSize = 4f;
				float sizeVariance = 0.5f;

				float depth = UnityEngine.Random.Range(minDepth, maxDepth);
				float size = maxSize - (QDUtilities.RemapValue(depth, minDepth, maxDepth, minSize, maxSize));
				size += UnityEngine.Random.Range(-sizeVariance, sizeVariance);
				int prefab = props5.GetRandomWeighted();
				Vector3 pos = new Vector3((1f) * UnityEngine.Random.Range(1f, w - 2f), -he , depth+6);
				Vector3 sca = new Vector3(size,size,1);
				if(Engine.instance.CoinFlip()) sca.x *= -1;
				Vector3 rot = Vector3.zero;
				IslandTileData tile = new IslandTileData(tileIndex, prefab, pos, rot, sca);
				float dec = QDUtilities.RemapValue(depth, minDepth, maxDepth, minColor, maxColor);
				tile.TintColor = new Color32((byte)dec, (byte)dec, (byte)dec, (byte)255);
				island.IslandTiles.Add(tile);
			}
		}
		// Final single pass places large props in column order at z 15–16, behind the earlier
		// layers, shrinking them with distance from the centre.
		for(int i=0;i<1;i++)
		{
			for(int x=0;x<w;x++)
			{
				if(x < w * 0.2 || x > w * 0.8)
				{
					continue;
				}
				float maxDepth = 10;
				int maxColor = 128;
				float minDepth = 9;
				int minColor = 255;
				float minSize = 8;
				float maxSize = 10;
				float mediumSize = 0f;

				float size = UnityEngine.Random.Range(minSize, maxSize);
				// w/2 is integer division: with w=40 and x=10, |20-10|/40 = 0.25, so a size of 9
				// becomes 9 - 9*0.25*1.8 = 4.95.
				float dist = (Mathf.Abs(w/2 - x) / (float)w);
				size-=(size* dist) * 1.8f;
				// Keeps size at least 0.1; with columns limited to 20–80% the distance stays at or
				// below 0.3, so size keeps at least 46% of its draw.
				size = Mathf.Clamp(size, 0.1f, maxSize);
				float depth = UnityEngine.Random.Range(minDepth, maxDepth);
				size += UnityEngine.Random.Range(-mediumSize, mediumSize);
				int prefab = props3.GetRandomWeighted();
				// Unlike the earlier passes, x follows the column index (x+1), giving an evenly
				// spaced row.
				Vector3 pos = new Vector3((1f) * (x+1), -he , depth+6);
				Vector3 sca = new Vector3(size,size,1);
				if(Engine.instance.CoinFlip()) sca.x *= -1;
				Vector3 rot = Vector3.zero;
				IslandTileData tile = new IslandTileData(tileIndex, prefab, pos, rot, sca);
				float dec = QDUtilities.RemapValue(depth, minDepth, maxDepth, minColor, maxColor);
				tile.TintColor = new Color32((byte)dec, (byte)dec, (byte)dec, (byte)255);
				island.IslandTiles.Add(tile);
			}
		}
	}

	/// <summary>
	/// Builds a dense jungle backdrop from three passes of four repetitions each; the size range
	/// declared at method level is shared by all passes.
	/// </summary>
	void GenerateThickJungleBackground(IslandData island)
	{
		int w = island.Width;

		float minSize = 3f;
		float maxSize = 5f;
		float midSizeVariance = 2f;

		IslandTile it = GetIslandTile("jungleProps");
		int tileIndex = GetIslandTileIndex(it);

		WeightedList<int> props1 = new WeightedList<int>();
		props1.Add(0, 100);props1.Add(1, 100);props1.Add(2, 100);
		props1.Add(3, 100);props1.Add(4, 100);props1.Add(5, 100);
		props1.Add(6, 100);props1.Add(7, 100);

		WeightedList<int> props2 = new WeightedList<int>();
		props2.Add(5, 50);props2.Add(6, 100);props2.Add(7, 100);

		WeightedList<int> props3 = new WeightedList<int>();
		props3.Add(0, 300);props3.Add(1, 100);props3.Add(2, 100);

		WeightedList<int> props4 = new WeightedList<int>();
		props4.Add(3, 100);props4.Add(4, 100);

		// First pass favours prefab 0, whose weight of 300 gives it three fifths of the draws from
		// props3.
		for(int i=0;i<4;i++)
		{
			for(int x=0;x<w;x++)
			{
				if(x< w *0.07 || x > w * 0.93)
				{
					continue;
				}
				float maxDepth = 7.5f;
				int maxColor = 128;
				float minDepth = 2.5f;
				int minColor = 255;
				float depth = UnityEngine.Random.Range(minDepth, maxDepth);
				if(Engine.instance.CoinFlip((1f - QDUtilities.PrcBetween(depth, minDepth, maxDepth))))
				{
					continue;
				}
				float size = maxSize - (QDUtilities.RemapValue(depth, minDepth, maxDepth, minSize, maxSize));
				size += UnityEngine.Random.Range(-midSizeVariance, midSizeVariance);
				int prefab = props3.GetRandomWeighted();
				Vector3 pos = new Vector3((1f) * UnityEngine.Random.Range(1f, w - 2f), -he , depth+6);
				Vector3 sca = new Vector3(size,size,1);
				if(Engine.instance.CoinFlip()) sca.x *= -1;
				Vector3 rot = Vector3.zero;
				IslandTileData tile = new IslandTileData(tileIndex, prefab, pos, rot, sca);
				float dec = QDUtilities.RemapValue(depth, minDepth, maxDepth, minColor, maxColor);
				tile.TintColor = new Color32((byte)dec, (byte)dec, (byte)dec, (byte)255);
				island.IslandTiles.Add(tile);
			}
		}
		// Second pass repeats the same rules with the 3–4 pool.
		for(int i=0;i<4;i++)
		{
			for(int x=0;x<w;x++)
			{
				if(x < w * 0.07 || x > w * 0.93)
				{
					continue;
				}
				float maxDepth = 7.5f;
				int maxColor = 128;
				float minDepth = 2.5f;
				int minColor = 255;
				float depth = UnityEngine.Random.Range(minDepth, maxDepth);
				if(Engine.instance.CoinFlip((1f - QDUtilities.PrcBetween(depth, minDepth, maxDepth))))
				{
					continue;
				}
				float size = maxSize - (QDUtilities.RemapValue(depth, minDepth, maxDepth, minSize, maxSize));
				size += UnityEngine.Random.Range(-midSizeVariance, midSizeVariance);
				int prefab = props4.GetRandomWeighted();
				Vector3 pos = new Vector3((1f) * UnityEngine.Random.Range(1f, w - 2f), -he , depth+6);
				Vector3 sca = new Vector3(size,size,1);
				if(Engine.instance.CoinFlip()) sca.x *= -1;
				Vector3 rot = Vector3.zero;
				IslandTileData tile = new IslandTileData(tileIndex, prefab, pos, rot, sca);
				float dec = QDUtilities.RemapValue(depth, minDepth, maxDepth, minColor, maxColor);
				tile.TintColor = new Color32((byte)dec, (byte)dec, (byte)dec, (byte)255);
				island.IslandTiles.Add(tile);
			}
		}
		// Third pass draws the 5–7 pool, with prefab 5 at half the weight of the others.
		for(int i=0;i<4;i++)
		{
			for(int x=0;x<w;x++)
			{
				if(x < w * 0.07 || x > w * 0.93)
				{
					continue;
				}
				if((x < w * 0.1 || x > w * 0.9) && Engine.instance.CoinFlip(0.3f))
				{
					continue;
				}
				// Reassigns the method-level range to 2–8; because this is the last pass, the
				// earlier passes still used 3–5.
				minSize = 2;
				maxSize = 8;
				float maxDepth = 7.5f;
				int maxColor = 128;
				float minDepth = 2.5f;
				int minColor = 255;
				float depth = UnityEngine.Random.Range(minDepth, maxDepth);
				if(Engine.instance.CoinFlip((1f - QDUtilities.PrcBetween(depth, minDepth, maxDepth))))
				{
					continue;
				}
				float size = maxSize - (QDUtilities.RemapValue(depth, minDepth, maxDepth, minSize, maxSize));
				size += UnityEngine.Random.Range(-midSizeVariance, midSizeVariance);
				int prefab = props2.GetRandomWeighted();
				// Prefab 5 is halved after jitter, so with size 6 it ends at 3.
				if(prefab == 5)
				{
					size *= 0.5f;
				}
				Vector3 pos = new Vector3((1f) * UnityEngine.Random.Range(1f, w - 2f), -he , depth+6);
				Vector3 sca = new Vector3(size,size,1);
				if(Engine.instance.CoinFlip()) sca.x *= -1;
				Vector3 rot = Vector3.zero;
				IslandTileData tile = new IslandTileData(tileIndex, prefab, pos, rot, sca);
				float dec = QDUtilities.RemapValue(depth, minDepth, maxDepth, minColor, maxColor);
				tile.TintColor = new Color32((byte)dec, (byte)dec, (byte)dec, (byte)255);
				island.IslandTiles.Add(tile);
			}
		}
	}

	/// <summary>
	/// Scatters flower tiles across the island, with depth driving both their z and their uniform
	/// scale.
	/// </summary>
	void GenerateFlowers(IslandData island)
	{
		int w = island.Width;
		// Unity's integer Random.Range(2, 4) yields 2 or 3; with w=20 and 2, 40/3 is integer
		// division to 13, then 13*1.5 truncates to 19 flowers.
		int count = (int)(UnityEngine.Random.Range(2, 4) * w / 3 * 1.5f);

		for(int i=0;i<count;i++)
		{
			float depth = UnityEngine.Random.Range(1.5f, 4);
			IslandTile it4 = GetIslandTile("flower");
			int prefab = UnityEngine.Random.Range(0,it4.Prefab.Count);
			int tileIndex = GetIslandTileIndex(it4);
			// z is depth plus 4.6, so flowers land between 6.1 and 8.6; scale equals depth, so
			// deeper flowers are also larger.
			Vector3 pos = new Vector3((1f) * UnityEngine.Random.Range(1f, w - 2f), -he , depth + 4.6f);
			Vector3 sca = new Vector3(depth,depth,1);
			Vector3 rot = Vector3.zero;
			island.AddToIslandTiles(tileIndex, prefab, pos, rot, sca);
		}
	}

	/// <summary>
	/// Places a width-scaled number of rock tiles at a fixed z of 14, slightly lower than the other
	/// scenery.
	/// </summary>
	void GenerateRocks(IslandData island)
	{
		int w = island.Width;
		// With w=20 and a draw of 3, 60/3 gives 20 rocks; integer division truncates remainders.
		int count = (UnityEngine.Random.Range(2, 4) * w / 3);

		for(int i=0;i<count;i++)
		{
			float depth = UnityEngine.Random.Range(4.5f, 12);
			IslandTile it6 = GetIslandTile("rock");
			int prefab = UnityEngine.Random.Range(0,it6.Prefab.Count);
			int tileIndex = GetIslandTileIndex(it6);
			Vector3 pos = new Vector3((1f) * UnityEngine.Random.Range(1f, w - 2f), -he - 0.2f, 14);
			// The depth value is used only as the y scale here, stretching rocks vertically
			// between 4.5 and 12.
			Vector3 sca = new Vector3(UnityEngine.Random.Range(4f,8f),depth,
				UnityEngine.Random.Range(1f,2f));
			Vector3 rot = Vector3.zero;
			island.AddToIslandTiles(tileIndex, prefab, pos, rot, sca);
		}
	}

	/// <summary>
	/// Walks each column once, keeping about half of them through a 0.5 coin flip and dropping the
	/// outer 7%, then places one snow rock near that column.
	/// </summary>
	void GenerateSnowRocks(IslandData island)
	{
		int w = island.Width;
		for(int i=0;i<w;i++)
		{
			if(Engine.instance.CoinFlip(0.5f))
			{
				continue;
			}
			if(i < w * 0.07 || i > w * 0.93)
			{
				continue;
			}
			float depth = UnityEngine.Random.Range(1.8f, 2);
			float minSize = 5;
			float maxSize = 12;
			float size = UnityEngine.Random.Range(minSize, maxSize);
			// With w=40 and i=30 the distance is 10/40 = 0.25, so a size of 8 shrinks to 6; the
			// centre column keeps its full size.
			float dist = (Mathf.Abs(w/2 - i) / (float)w);
			size-=(size* dist);
			IslandTile it16 = GetIslandTile("snowrock");
			int prefab = UnityEngine.Random.Range(0,it16.Prefab.Count);
			int tileIndex = GetIslandTileIndex(it16);
			// Jitters x by up to half a column so rocks do not sit on a rigid grid.
			float xpos = i+UnityEngine.Random.Range(-0.5f, 0.5f);
			Vector3 pos = new Vector3((xpos), -he , depth + 6);
			Vector3 sca = new Vector3(size,size,1);
			Vector3 rot = Vector3.zero;
			IslandTileData tile = new IslandTileData(tileIndex, prefab, pos, rot, sca);
			island.IslandTiles.Add(tile);
		}
	}

	/// <summary>
	/// Adds mossy rocks in two passes: a near layer over depth 2.5–10 with a tint fading from 255
	/// to 64, and a larger far layer at depth 8–10.
	/// </summary>
	void GenerateMossyRocks(IslandData island)
	{
		int w = island.Width;
		float maxDepth = 10;
		int maxColor = 64;
		float minDepth = 2.5f;
		int minColor = 255;
		for(int i=0;i<w;i++)
		{
			if(Engine.instance.CoinFlip(0.5f))
			{
				continue;
			}
			if(i < w * 0.07 || i > w * 0.93)
			{
				continue;
			}
			float depth = UnityEngine.Random.Range(minDepth, maxDepth);
			float minSize = 2;
			float maxSize = 5;
			float size = UnityEngine.Random.Range(minSize, maxSize);
			float dist = (Mathf.Abs(w/2 - i) / (float)w);
			size-=(size* dist);
			IslandTile it16 = GetIslandTile("mossyRocks");
			int prefab = UnityEngine.Random.Range(0, it16.Prefab.Count);
			int tileIndex = GetIslandTileIndex(it16);
			float xpos = i + UnityEngine.Random.Range(-0.5f, 0.5f);
			Vector3 pos = new Vector3((xpos), -he , depth + 6);
			// Mirroring is decided inline by choosing a positive or negative x scale.
			Vector3 sca = new Vector3(Engine.instance.CoinFlip() ? size : -size, size, 1);
			Vector3 rot = Vector3.zero;
			IslandTileData tile = new IslandTileData(tileIndex, prefab, pos, rot, sca);

			float dec = QDUtilities.RemapValue(depth, minDepth, maxDepth, minColor, maxColor);
			tile.TintColor = new Color32((byte)dec, (byte)dec, (byte)dec, (byte)255);
			island.IslandTiles.Add(tile);
		}

		for(int i=0;i<w;i++)
		{
			if(Engine.instance.CoinFlip(0.5f))
			{
				continue;
			}
			// The far layer uses a wider 10% margin, so distance from the centre stays at most
			// 0.4.
			if(i < w * 0.1 || i > w * 0.9)
			{
				continue;
			}
			float depth = UnityEngine.Random.Range(8f, 10f);
			float minSize = 8;
			float maxSize = 15;
			float size = UnityEngine.Random.Range(minSize, maxSize);
			float dist = (Mathf.Abs(w/2 - i) / (float)w);
			// The doubled factor shrinks harder: at distance 0.4 a size of 10 drops to 10 -
			// 10*0.4*2 = 2.
			size-=(size* dist) * 2f;
			IslandTile it16 = GetIslandTile("mossyRocks");
			int prefab = UnityEngine.Random.Range(0, it16.Prefab.Count);
			int tileIndex = GetIslandTileIndex(it16);
			float xpos = i + UnityEngine.Random.Range(-0.5f, 0.5f);
			Vector3 pos = new Vector3((xpos), -he , depth + 6);
			Vector3 sca = new Vector3(Engine.instance.CoinFlip() ? size : -size, size, 1);
			Vector3 rot = Vector3.zero;
			IslandTileData tile = new IslandTileData(tileIndex, prefab, pos, rot, sca);

			// Tint is remapped over this layer's own 8–10 depth range rather than the first
			// layer's 2.5–10, so it spans the full 255-to-64 range.
			float dec = QDUtilities.RemapValue(depth, 8, 10, minColor, maxColor);
			tile.TintColor = new Color32((byte)dec, (byte)dec, (byte)dec, (byte)255);
			island.IslandTiles.Add(tile);
		}
	}

	/// <summary>
	/// Adds exactly one chest unless the island is a Town or a VolcanoIsland, in which case nothing
	/// is added.
	/// </summary>
	void GenerateIslandChests(IslandData island)
	{
		int w = island.Width;
		if(island.IslandType != IslandData.IslandTypes.Town && island.IslandType != IslandData.IslandTypes.VolcanoIsland)
		{
			int count = (1);
			for(int i=0;i<count;i++)
			{
				float size = 2.5f;
				IslandTile it = GetIslandTile("chest");
				int prefab = UnityEngine.Random.Range(0,it.Prefab.Count);
				int tileIndex = GetIslandTileIndex(it);
				// The chest sits between 60% and 80% of the width at z -2, in front of the
				// background layers.
				Vector3 pos = new Vector3((w * UnityEngine.Random.Range(0.6f, 0.8f)), -he + 0.15f, -2);
				Vector3 sca = new Vector3(size,size,
					UnityEngine.Random.Range(1f,2f));
				Vector3 rot = Vector3.zero;
				// Built with the two extra true flags that the background tiles do not pass.
				IslandTileData tile = new IslandTileData(tileIndex, prefab, pos, rot, sca, true, true);
				island.IslandTiles.Add(tile);
			}
		}
	}

	/// <summary>
	/// Places one chest at a caller-chosen fraction of the island, taking only x from
	/// GetWalkablePosition; y and z match GenerateIslandChests.
	/// </summary>
	void GenerateChest(IslandData island, float prcFromLeftEdge)
	{
		float size = 2.5f;
		IslandTile it = GetIslandTile("chest");
		int prefab = UnityEngine.Random.Range(0,it.Prefab.Count);
		int tileIndex = GetIslandTileIndex(it);
		Vector3 tmpPos = island.GetWalkablePosition(prcFromLeftEdge);
		Vector3 pos = new Vector3(tmpPos.x, -he + 0.15f, -2);
		Vector3 sca = new Vector3(size,size,
			UnityEngine.Random.Range(1f,2f));
		Vector3 rot = Vector3.zero;
		IslandTileData tile = new IslandTileData(tileIndex, prefab, pos, rot, sca, true, true);
		island.IslandTiles.Add(tile);
	}

	/// <summary>
	/// Jungle islands only: on a coin flip with argument 0.111, adds one volcano tile centred at
	/// w/2 at z 17, behind the other layers.
	/// </summary>
	void GenerateVolcanoes(IslandData island)
	{
		int w = island.Width;

		if(island.IslandType == IslandData.IslandTypes.Jungle)
		{
			if(Engine.instance.CoinFlip(0.11111111f))
			{
				int count = (1);
				for(int i=0;i<count;i++)
				{
					float size = 6;
					IslandTile it = GetIslandTile("volcano");
					int prefab = UnityEngine.Random.Range(0,it.Prefab.Count);
					int tileIndex = GetIslandTileIndex(it);
					Vector3 pos = new Vector3((w / 2f), -he + 0.15f, 17);
					Vector3 sca = new Vector3(size,size,
						UnityEngine.Random.Range(1f,2f));
					Vector3 rot = Vector3.zero;
					island.AddToIslandTiles(tileIndex, prefab, pos, rot, sca);
				}
			}
		}
	}

	/// <summary>
	/// Jungle islands only: picks a random prefab from the tile set at index 10 and places it near
	/// the centre.
	/// </summary>
	void GenerateMisc(IslandData island)
	{
		int w = island.Width;
		if(island.IslandType == IslandData.IslandTypes.Jungle)
		{
			IslandTile it = this.IslandTile[10];
			int prefab = UnityEngine.Random.Range(0,it.Prefab.Count);
			// On islands with Difficulty below 2, drawing prefab 3, 4, 5 or 8 ends the method
			// without adding anything rather than redrawing.
			if(island.Difficulty < 2)
			{
				if(prefab == 3 || prefab == 4 || prefab == 5 || prefab == 8)
				{
					return;
				}
			}
			int tileIndex = GetIslandTileIndex(it);
			// Dividing w by 1.8–2.2 puts x near the middle: with w=40 it lands between about 18.2
			// and 22.2.
			Vector3 pos = new Vector3((1f) * (w / UnityEngine.Random.Range(1.8f, 2.2f)), -he + 0.15f, 0);
			// Scale is copied from the prefab's own localScale instead of being randomised.
			Vector3 sca = it.Prefab[prefab].transform.localScale;
			Vector3 rot = Vector3.zero;
			IslandTileData tile = new IslandTileData(tileIndex, prefab, pos, rot, sca, false, true);
			island.IslandTiles.Add(tile);
		}
	}

	/// <summary>
	/// Places a caller-chosen misc prefab at a walkable x; miscPrefabIndex must be a valid index
	/// into that tile's Prefab list.
	/// </summary>
	void GenerateMisc(IslandData island, int miscPrefabIndex, float prcFromLeftEdge)
	{
		IslandTile it = this.IslandTile[10];
		int prefab = miscPrefabIndex;
		int tileIndex = GetIslandTileIndex(it);
		Vector3 tmpPos = island.GetWalkablePosition(prcFromLeftEdge);
		Vector3 pos = new Vector3(tmpPos.x, -he + 0.15f, 0);
		Vector3 sca = it.Prefab[prefab].transform.localScale;
		Vector3 rot = Vector3.zero;
		IslandTileData tile = new IslandTileData(tileIndex, prefab, pos, rot, sca, false, true);
		island.IslandTiles.Add(tile);
	}


	/// <summary>
	/// Spawns a random number of NPCs of one type and team between the spawn data's left and right
	/// edges, optionally giving one of them a custom second ability.
	/// </summary>
	public void GenerateNPCsFromSpawnData(IslandData island, IslandSpawnData data)
	{
		// Unity's integer Random.Range excludes the maximum, so adding 1 makes MaxAmount
		// reachable; MinAmount 2 and MaxAmount 4 yield 2, 3 or 4.
		int amount = UnityEngine.Random.Range(data.MinAmount, data.MaxAmount + 1);
		int spawnLvl = 1;
		bool done = false;


		for(int i=0;i<amount;i++)
		{
			// Edges are percentages clamped to 0–1, so 150 is treated as the right end and
			// negatives as the left end.
			Vector3 edge = island.GetWalkablePosition(Mathf.Clamp01(data.SpawnAreaLeftEdge/100f));
			Vector3 edge2 = island.GetWalkablePosition(Mathf.Clamp01(data.SpawnAreaRightEdge/100f));
			// z depends only on the ship's crew size, so every NPC from one call shares it: 50
			// crew gives -2 + 0.05 = -1.95.
			float height = -2 + (Engine.instance.OurShipDATA.Crew.size/1000f);
			spawnLvl = island.GetNPCLevelByDifficulty();
			// x is a uniform blend between the two walkable edge positions; y is fixed at -4.
			Vector3 newPos = new Vector3(Mathf.Lerp(edge.x, edge2.x, UnityEngine.Random.Range(0f, 1f)), -4, height);
			string name = GenerateNameForNPC(data.NPCType);
			PirateData npc = new PirateData(data.NPCType, name, data.Team, island.Difficulty, spawnLvl);
			// Assigns GROUP (and ANIMAL for the two animal-like groups) by type; unlisted types
			// keep whatever PirateData's constructor set.
			switch(data.NPCType)
			{
			case PirateData.PirateTypes.Parrot:
			case PirateData.PirateTypes.Crab:
			case PirateData.PirateTypes.Oyster:
			case PirateData.PirateTypes.Cat:
			case PirateData.PirateTypes.Chicken:
			case PirateData.PirateTypes.Tortoise:
			case PirateData.PirateTypes.Rat:
				npc.GROUP = 17;
				npc.ANIMAL = 2;
				break;
			case PirateData.PirateTypes.Hobo:
			case PirateData.PirateTypes.SpikyBush:
			case PirateData.PirateTypes.Panda:
			case PirateData.PirateTypes.Penguin:
				npc.GROUP = 1;
				break;
			case PirateData.PirateTypes.Dog:
			case PirateData.PirateTypes.Spider:
			case PirateData.PirateTypes.BigSpider:
			case PirateData.PirateTypes.Boar:
			case PirateData.PirateTypes.Crate:
			case PirateData.PirateTypes.Monkey:
			case PirateData.PirateTypes.ExplosiveCrate:
				npc.GROUP = 13;
				npc.ANIMAL = 2;
				break;
			default:
				break;
			}
			npc.Position = newPos;
			// The roll is 0–100 inclusive, so DataChance 100 always passes and DataChance 0 passes
			// only on a roll of 0; done ensures at most one NPC per call gets the ability.
			if (data.DataChance >= UnityEngine.Random.Range(0,101) && !done)
			{
				// Data holds alternatives joined by '+'; one is picked at random, and a Data
				// without '+' yields itself.
				string[] abilities = data.Data.Split('+');
				npc.ABILITY2 = abilities[UnityEngine.Random.Range(0, abilities.Length)];
				done = true; //only needs to happen to one of them!
				Debug.Log("One of the island enemies has custom ability2 -> " + npc.ABILITY2);
			}
			island.IslandCharacters.Add(npc);
		}
	}
	/// <summary>
	/// Builds a display name from a per-type prefix plus a random single name; crates instead get a
	/// number from 0 to 99999, male pirates get a full random name, and any unlisted type is
	/// prefixed "NPC".
	/// </summary>
	string GenerateNameForNPC(PirateData.PirateTypes npcType)
	{
		switch(npcType)
		{
		case PirateData.PirateTypes.BigSpider:
			return string.Format("Big Spider {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Boar:
			return string.Format("Boar {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Cat:
			return string.Format("Cat {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Chicken:
			return string.Format("Chicken {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Chinese:
			return string.Format("Sunland {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Crab:
			return string.Format("Crab {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Dog:
			return string.Format("Dog {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Fishman:
			return string.Format("Fishman {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Hobo:
			return string.Format("Hobo {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Imperial:
			return string.Format("Imperial {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Monkey:
			return string.Format("Monkey {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.OldHag:
			return string.Format("Old Hag {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Oyster:
			return string.Format("Oyster {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Panda:
			return string.Format("Panda {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Parrot:
			return string.Format("Parrot {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Penguin:
			return string.Format("Penguin {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.PirateFemale:
			return string.Format("Pirate {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Rat:
			return string.Format("Rat {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Cow:
			return string.Format("Cow {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Skeleton:
			return string.Format("Skeleton {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Spanish:
			return string.Format("Colonial {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Spider:
			return string.Format("Spider {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Tortoise:
			return string.Format("Tortoise {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Tribal:
			return string.Format("Tribal {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Viking:
			return string.Format("Viking {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		case PirateData.PirateTypes.Crate:
			return string.Format("Crate {0}", UnityEngine.Random.Range(0, 100000));
		case PirateData.PirateTypes.ExplosiveCrate:
			return string.Format("Explosive Crate {0}", UnityEngine.Random.Range(0, 100000));
		case PirateData.PirateTypes.PirateMale:
			return string.Format("{0}", Engine.instance.LIBRARY.GenerateRandomName());
		default:
			return string.Format("NPC {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
		}
	}
}
