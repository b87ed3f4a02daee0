/*
 * Finds shortest four-way paths on the stage map with A*, using unit step cost and a Manhattan
 * heuristic. A grid of per-cell Node records and a binary heap ordered by those nodes' fScore are
 * allocated once, sized to the map, and reused on every call. Because of this, each search
 * overwrites the previous one's node state. A cell can be pushed into the heap more than once when
 * a cheaper route to it is found.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TorvaRio.Debug;
using TorvaRio.Math;

namespace MivaNia.Dungeon
{
	public class PathFinder
	{
		private static ILogger _log;
		private static ILogger log { get { return _log ?? (_log = Dbg.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name)); } }

		class Node
		{
			public int gScore;
			public int fScore;
			public IntVec2 parent;
			public bool opened;
			public bool closed;
		}

		class NodeComparer : IComparer<IntVec2>
		{
		    private Node[,] grid;

		    public NodeComparer(Node[,] grid)
		    {
		        this.grid = grid;
		    }

		    public int Compare(IntVec2 a, IntVec2 b)
		    {
                // Reads the fScore currently stored in the shared grid, not a value captured when
                // the cell was inserted.
                return grid[a.x,a.y].fScore - grid[b.x,b.y].fScore;
		    }
		}

		private Stage stage;
		private Rnd rnd;
		private Node[,] grid;
		private BinaryHeap<IntVec2> heap;

		public PathFinder(Stage stage, Rnd rnd)
		{
			this.stage = stage;
			this.rnd = rnd;
			grid = new Node[stage.Map.Width, stage.Map.Height];
			foreach (IntVec2 p in stage.Map.Bounds)
			{
				grid[p.x, p.y] = new Node();
			}
            heap = new BinaryHeap<IntVec2>(new NodeComparer(grid));
		}

		private bool IsWalkable(IntVec2 p)
		{
			return stage.Map.Get(p).IsWalkable();
		}

		/// <summary>
		/// Finds a path between the start and end nodes. If no path is found, path will be empty.
		/// </summary>
		/// <returns>True if a path was found.</returns>
		public bool FindPath(List<IntVec2> path, IntVec2 startPos, IntVec2 endPos)
		{
			return FindPath(path, startPos, endPos, IsWalkable);
		}

		public bool FindPath(List<IntVec2> path, IntVec2 startPos, IntVec2 endPos, Func<IntVec2, bool> isWalkable)
		{
			// Sanity check.
			if (!isWalkable(startPos) || !isWalkable(endPos))
			{
				return false;
			}

			// Initialize nodes.
			foreach (IntVec2 p in stage.Map.Bounds)
			{
				grid[p.x, p.y].opened = false;
				grid[p.x, p.y].closed = false;
			}

			grid[startPos.x, startPos.y].gScore = 0;
			grid[startPos.x, startPos.y].fScore = H(startPos, endPos);

			// Initialize open list.
			heap.Clear();
			heap.Insert(startPos);
			grid[startPos.x, startPos.y].opened = true;

			while (heap.Count > 0)
			{
				// Pop loc from open and put it on the closed.
				IntVec2 curPos = heap.RemoveRoot();

				// When start equals end, the first pop is the goal, and the path gets just that
				// one cell.
				if (curPos == endPos)
				{
					// Found the goal!
					ReconstructPath(path, startPos, endPos);
					return true;
				}

				Node curNode = grid[curPos.x, curPos.y];
				curNode.closed = true;

				// Expand all the walkable neighbors.
				foreach (Direction dir in DirectionExt.EnumerateCW90(Direction.N))
				{
					IntVec2 neighborPos = curPos + dir.ToIntVec2();

					if (!stage.Map.Bounds.Contains(neighborPos))
						continue;

					if (!isWalkable(neighborPos))
						continue;

					Node neighborNode = grid[neighborPos.x, neighborPos.y];
					if (neighborNode.closed)
						continue;

					// Each step costs 1. A neighbor is opened when first seen, or re-opened when
					// reached more cheaply. For example, from a node at gScore 3, a neighbor at
					// gScore 5 drops to 4 and takes this node as its parent.
					if (!neighborNode.opened || curNode.gScore + 1 < neighborNode.gScore)
					{
						neighborNode.parent = curPos;
						neighborNode.gScore = curNode.gScore + 1;
						neighborNode.fScore = neighborNode.gScore + H(neighborPos, endPos);
						heap.Insert(neighborPos); // opened (possibly more than once)
						neighborNode.opened = true;
					}
				}
			}

			return false;
		}

		private void ReconstructPath(List<IntVec2> path, IntVec2 startPos, IntVec2 endPos)
		{
			IntVec2 p = endPos;
			// Walks parent links back from the goal, inserting each cell at the front, so the path
			// runs from start to goal with both ends included. Anything already in the list ends
			// up after them.
			while (p != startPos)
			{
				path.Insert(0, p);
				p = grid[p.x, p.y].parent;
			}
			path.Insert(0, startPos);
		}

		/// <summary>
		/// The heuristic function.
		/// </summary>
		private int H(IntVec2 a, IntVec2 b)
		{
			return (a - b).GetGridMagnitude(); // Manhattan distance
		}
	}
}
