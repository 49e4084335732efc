// Stand-in for the A* Pathfinding Project's Seeker component (global namespace, as the game uses it) and Path:
// StartPath searches the scanned graphs with A* (from the nearest walkable node of the start to the nearest walkable node
// of the end) and hands the Path to the callback at once.
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class Seeker : MonoBehaviour
{
	public Path StartPath(Vector3 start, Vector3 end) { return StartPath(start, end, null); }

	public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
	{
		var p = new Path(start, end);
		p.Search(AstarPath.active.GetNearest(start, NNConstraint.Default).node, AstarPath.active.GetNearest(end, NNConstraint.Default).node);
		if (callback != null) callback(p);
		return p;
	}
}

namespace Pathfinding
{
	public delegate void OnPathDelegate(Path p);

	public class Path
	{
		public Vector3 startPoint, endPoint;
		public List<GraphNode> path = new List<GraphNode>();
		public List<Vector3> vectorPath = new List<Vector3>();
		public bool error;
		public string errorLog = "";

		public Path(Vector3 start, Vector3 end) { startPoint = start; endPoint = end; }

		// A* over the nodes' connections; cost = connection length plus the entered node's penalty (in thousandths).
		internal void Search(GraphNode start, GraphNode goal)
		{
			if (start == null || goal == null || !PathUtilities.IsPathPossible(start, goal))
			{
				error = true;
				errorLog = "No path found";
				return;
			}
			var g = new Dictionary<GraphNode, float> { { start, 0f } };
			var from = new Dictionary<GraphNode, GraphNode>();
			var open = new PriorityQueue<GraphNode, float>();
			open.Enqueue(start, Vector3.Distance(start.position, goal.position));
			while (open.TryDequeue(out GraphNode n, out float f))
			{
				if (n == goal) break;
				if (f > g[n] + Vector3.Distance(n.position, goal.position) + 0.0001f) continue;
				for (int i = 0; i < n.connections.Count; i++)
				{
					GraphNode m = n.connections[i];
					if (!m.Walkable) continue;
					float cost = g[n] + n.connectionCosts[i] + m.penalty / 1000f;
					if (g.TryGetValue(m, out float old) && old <= cost) continue;
					g[m] = cost;
					from[m] = n;
					open.Enqueue(m, cost + Vector3.Distance(m.position, goal.position));
				}
			}
			for (GraphNode n = goal; n != null; n = n == start ? null : from[n]) path.Insert(0, n);
			foreach (GraphNode n in path) vectorPath.Add(n.position);
		}
	}
}
