// Stand-in for the A* Pathfinding Project's AstarPath (the scene's path-finding core, global namespace as in the asset),
// AstarData (the graphs), NNInfo / NNConstraint (nearest-node queries) and PathUtilities.
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class AstarPath : MonoBehaviour
{
	static AstarPath current;
	// The scene's AstarPath; one is made on first use when the scene has none.
	public static AstarPath active
	{
		get
		{
			if (current == null) current = FindObjectOfType<AstarPath>() ?? new GameObject("AstarPath").AddComponent<AstarPath>();
			return current;
		}
	}

	public AstarData astarData = new AstarData();
	public GridGraph[] graphs { get { return astarData.graphs.ToArray(); } }

	void Awake() { current = this; }

	// Re-scans every enabled graph.
	public void Scan()
	{
		foreach (GridGraph g in astarData.graphs)
			if (g.enabled) g.Scan();
	}

	public NNInfo GetNearest(Vector3 position) { return GetNearest(position, NNConstraint.None); }

	// The nearest node of all enabled graphs (in the X-Y plane); with a walkability constraint, the nearest walkable one.
	public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
	{
		bool walkableOnly = constraint != null && constraint.constrainWalkability && constraint.walkable;
		GraphNode best = null;
		float bestD = float.MaxValue;
		foreach (GridGraph g in astarData.graphs)
		{
			GridNode n = g.GetNearest(position, walkableOnly);
			if (n == null) continue;
			float d = new Vector2(n.position.x - position.x, n.position.y - position.y).sqrMagnitude;
			if (d < bestD - 0.0001f || d < bestD + 0.0001f && n.Walkable && !best.Walkable) { bestD = d; best = n; }
		}
		return new NNInfo(best);
	}
}

namespace Pathfinding
{
	public class AstarData
	{
		public List<GridGraph> graphs = new List<GridGraph>();

		public GridGraph FindGraph(string name) { return graphs.Find(g => g.name == name); }

		public GridGraph AddGridGraph(string name)
		{
			var g = new GridGraph(name);
			graphs.Add(g);
			return g;
		}
	}

	public struct NNInfo
	{
		public GraphNode node;
		public NNInfo(GraphNode node) { this.node = node; }
	}

	public class NNConstraint
	{
		public bool constrainWalkability = true;
		public bool walkable = true;
		public static NNConstraint Default { get { return new NNConstraint(); } }
		public static NNConstraint None { get { return new NNConstraint { constrainWalkability = false }; } }
	}

	public static class PathUtilities
	{
		// Both nodes walkable and in the same connected area.
		public static bool IsPathPossible(GraphNode a, GraphNode b)
		{
			return a != null && b != null && a.Walkable && b.Walkable && a.Area == b.Area;
		}
	}
}
