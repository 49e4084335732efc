using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

// Keeps the path-finding grid graphs on the player ship, the enemy ship and the island. A ship is built of tiles on a
// one-unit grid: a pirate stands in a free cell above a block, ladder or walkable tile, and climbs along ladder cells.
public class GridGraphManager : MonoBehaviour {
	public static GridGraphManager instance;
	const string PLAYER_GRAPH = "PlayerShipGraph", ENEMY_GRAPH = "EnemyShipGraph", ISLAND_GRAPH = "IslandGraph";

	public bool UseNewGridSystem = false;
	public Transform PlayerShipRightEdgeBlockTransform;
	public Transform EnemyShipLeftEdgeBlockTransform;
	public ShipBlockContainer PlayerShipGrid;
	public ShipBlockContainer OtherGrid;

	void Awake() {
		instance = this;
		Graph(PLAYER_GRAPH);
		Graph(ENEMY_GRAPH);
		Graph(ISLAND_GRAPH);
	}

	// The named graph of the scene's AstarPath; made (with its scan) when missing.
	GridGraph Graph(string name) {
		GridGraph g = AstarPath.active.astarData.FindGraph(name);
		if (g == null) {
			g = AstarPath.active.astarData.AddGridGraph(name);
			g.onScan = graph => {
				Transform t = TargetOf(graph.name);
				Mark(graph, t == null ? new ShipBlockContainer() : CreateGridOfShipBlocks(t), t == null ? new Rect() : GetShipDimensionsInBlocks(t));
			};
		}
		return g;
	}

	Transform TargetOf(string graph) {
		if (graph == PLAYER_GRAPH) return Engine.instance.OurShipDATA == null ? null : Engine.instance.OurShipDATA.transform;
		if (IslandGenerator.instance == null) return null;
		return graph == ISLAND_GRAPH ? IslandGenerator.instance.transform : IslandGenerator.instance.transform.Find("ShipCore(Clone)");
	}

	void Rescan(string name) {
		GridGraph g = Graph(name);
		g.enabled = true;
		g.Scan();
	}

	// all: also the enemy ship's and the island's graphs (after an encounter or a new game).
	public void RecalculatePlayerShipGridGraph(bool all) {
		if (all) {
			RecalculateEnemyShipGridGraph();
			RecalculateIslandGridGraph();
		}
		Rescan(PLAYER_GRAPH);
	}

	public void RecalculateEnemyShipGridGraph() { Rescan(ENEMY_GRAPH); }

	public void RecalculateIslandGridGraph() { Rescan(ISLAND_GRAPH); }

	// Everything beside the player ship (island or enemy ship) is left behind.
	public void DisableIslandGrid() {
		Graph(ISLAND_GRAPH).enabled = false;
		Graph(ENEMY_GRAPH).enabled = false;
		EnemyShipLeftEdgeBlockTransform = null;
	}

	public void UpdateWalkableAreas(float delay) {
		Invoke("UpdatePlayerShipWalkableAreas", delay);
	}

	void UpdatePlayerShipWalkableAreas() {
		Transform ship = TargetOf(PLAYER_GRAPH);
		if (ship == null) return;
		PlayerShipGrid = CreateGridOfShipBlocks(ship);
		UpdateWalkableAreas(PlayerShipGrid, ship);
	}

	// Marks the graph that follows the given ship (or the island) from its grid of blocks.
	public void UpdateWalkableAreas(ShipBlockContainer grid, Transform ship) {
		string name = ship == TargetOf(PLAYER_GRAPH) ? PLAYER_GRAPH : ship == TargetOf(ISLAND_GRAPH) ? ISLAND_GRAPH : ENEMY_GRAPH;
		GridGraph g = Graph(name);
		g.enabled = true;
		Mark(g, grid, GetShipDimensionsInBlocks(ship));
		g.UpdateConnections();
	}

	// One node per cell, with a free column on each side, a free row below and two above.
	void Mark(GridGraph g, ShipBlockContainer grid, Rect r) {
		int w = (int)r.width, h = (int)r.height;
		if (w == 0 || grid.Blocks.Count < w * h) {
			g.SetDimensions(0, 0, Vector3.zero);
			return;
		}
		g.nodeSize = 1f;
		g.SetDimensions(w + 2, h + 3, new Vector3(r.x - 1.5f + (w + 2) / 2f, r.y - 1.5f + (h + 3) / 2f, 0f));
		Transform edge = null;
		int edgeX = 0;
		foreach (GridNode n in g.nodes) {
			ShipBlock.ShipBlockTypes here = TypeAt(grid, w, h, n.x - 1, n.z - 1), below = TypeAt(grid, w, h, n.x - 1, n.z - 2);
			n.Walkable = here != ShipBlock.ShipBlockTypes.Block && (here == ShipBlock.ShipBlockTypes.Ladder || below != ShipBlock.ShipBlockTypes.Empty);
			if (n.Walkable && below == ShipBlock.ShipBlockTypes.Block) {
				bool right = g.name == PLAYER_GRAPH;
				if (edge == null || (right ? n.x >= edgeX : n.x <= edgeX)) {
					edge = grid.Blocks[(n.z - 2) * w + n.x - 1].Prefab.transform;
					edgeX = n.x;
				}
			}
		}
		if (g.name == PLAYER_GRAPH) PlayerShipRightEdgeBlockTransform = edge;
		if (g.name == ENEMY_GRAPH) EnemyShipLeftEdgeBlockTransform = edge;
	}

	static ShipBlock.ShipBlockTypes TypeAt(ShipBlockContainer grid, int w, int h, int x, int y) {
		return x < 0 || y < 0 || x >= w || y >= h ? ShipBlock.ShipBlockTypes.Empty : grid.Blocks[y * w + x].BlockType;
	}

	// The blocks of a ship (its tiles) or of the island (its ground and ladders), loose ones left out.
	List<ShipBlock> BlocksOf(Transform ship) {
		var list = new List<ShipBlock>();
		foreach (Transform c in ship) {
			ShipItemData item = c.GetComponent<ShipItemData>();
			ShipBlock.ShipBlockTypes type = ShipBlock.ShipBlockTypes.Empty;
			if (item != null) {
				if (c.GetComponent<Rigidbody>() != null) continue;
				if (item.TILE_INDEX >= 0 && item.TILE_INDEX < Engine.instance.Tiles.Count) {
					Tile tile = Engine.instance.Tiles[item.TILE_INDEX];
					type = tile.BLOCK ? ShipBlock.ShipBlockTypes.Block : tile.LADDER ? ShipBlock.ShipBlockTypes.Ladder : tile.WALKABLE ? ShipBlock.ShipBlockTypes.Walkable : ShipBlock.ShipBlockTypes.Empty;
				}
			} else if (c.gameObject.layer == LayerMask.NameToLayer("VillageBlock") || c.gameObject.layer == LayerMask.NameToLayer("Block")) {
				type = ShipBlock.ShipBlockTypes.Block;
			} else if (c.gameObject.layer == LayerMask.NameToLayer("Ladder") && c.tag != "chest") {
				type = ShipBlock.ShipBlockTypes.Ladder;
			} else {
				continue;
			}
			list.Add(new ShipBlock(type, c.gameObject));
		}
		return list;
	}

	// x, y: the world position of the lower-left block; width, height: the size in blocks.
	public Rect GetShipDimensionsInBlocks(Transform ship) {
		List<ShipBlock> blocks = BlocksOf(ship);
		if (blocks.Count == 0) return new Rect(0f, 0f, 0f, 0f);
		Vector3 p0 = blocks[0].Prefab.transform.position;
		float ax = p0.x - Mathf.Round(p0.x), ay = p0.y - Mathf.Round(p0.y);
		int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
		foreach (ShipBlock b in blocks) {
			Vector3 p = b.Prefab.transform.position;
			int x = Mathf.RoundToInt(p.x - ax), y = Mathf.RoundToInt(p.y - ay);
			minX = Mathf.Min(minX, x); maxX = Mathf.Max(maxX, x);
			minY = Mathf.Min(minY, y); maxY = Mathf.Max(maxY, y);
		}
		return new Rect(minX + ax, minY + ay, maxX - minX + 1, maxY - minY + 1);
	}

	// The ship's cells row by row from the bottom left; where tiles share a cell, Block beats Ladder beats Walkable.
	public ShipBlockContainer CreateGridOfShipBlocks(Transform ship) {
		var grid = new ShipBlockContainer();
		Rect r = GetShipDimensionsInBlocks(ship);
		int w = (int)r.width, h = (int)r.height;
		for (int i = 0; i < w * h; i++) grid.Blocks.Add(new ShipBlock(ShipBlock.ShipBlockTypes.Empty, null));
		foreach (ShipBlock b in BlocksOf(ship)) {
			Vector3 p = b.Prefab.transform.position;
			int i = Mathf.RoundToInt(p.y - r.y) * w + Mathf.RoundToInt(p.x - r.x);
			ShipBlock old = grid.Blocks[i];
			if (old.Prefab == null || Rank(b.BlockType) > Rank(old.BlockType)) grid.Blocks[i] = b;
		}
		return grid;
	}

	static int Rank(ShipBlock.ShipBlockTypes t) {
		return t == ShipBlock.ShipBlockTypes.Block ? 3 : t == ShipBlock.ShipBlockTypes.Ladder ? 2 : t == ShipBlock.ShipBlockTypes.Walkable ? 1 : 0;
	}

	// Console "grid con": links node (x, z) both ways with node (x + width, z + height).
	public void AddNodeConnection(string graph, int width, int height, int x, int z, bool flatten) {
		GridGraph g = AstarPath.active.astarData.FindGraph(graph);
		if (g == null || g.GetNode(x, z) == null || g.GetNode(x + width, z + height) == null) {
			Debug.Log("AddNodeConnection: no such node in " + graph);
			return;
		}
		g.AddLink(g.GetNode(x, z), g.GetNode(x + width, z + height), flatten);
	}

	public void SetGridNodeAttributes(string graph, int x, int z, bool walkable, int penalty) {
		GridGraph g = AstarPath.active.astarData.FindGraph(graph);
		GridNode n = g == null ? null : g.GetNode(x, z);
		if (n == null) {
			Debug.Log("SetGridNodeAttributes: no such node in " + graph);
			return;
		}
		n.Walkable = walkable;
		n.penalty = penalty;
		g.UpdateConnections();
	}
}
