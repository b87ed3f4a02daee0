using System;
using System.Collections.Generic;
using System.Reflection;
using TorvaRio.Debug;
using TorvaRio.Math;

namespace MivaNia.Dungeon
{
	/// <summary>
	/// Map queries over the stage. The flood-fill queue and set are reused fields, so calls on one
	/// instance must not overlap.
	/// </summary>
	public class Navigation
	{
		private static ILogger _log;
		private static ILogger log { get { return _log ?? (_log = Dbg.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name)); } }

		private Stage stage;
		private Rnd  rnd;
		private PathFinder pathFinder;
		private Queue<IntVec2> sameRoomOpenQueue = new Queue<IntVec2>();
		private HashSet<int> sameRoomClosedSet = new HashSet<int>();

		public Navigation(Stage stage, Rnd rnd)
		{
			this.stage = stage;
			this.rnd = rnd;
			pathFinder = new PathFinder(stage, rnd);
		}

		public PathFinder PathFinder { get { return pathFinder; } }

		public Actor FindNearestActor(IntVec2 pos, Func<Actor, bool> filter)
		{
			using (Dbg.Profile("Navigation.FindNearestActor"))
			{
				Actor nearestActor = null;
				// Holds a Manhattan distance. Because it starts at 9999, an actor 9999 or more
				// cells away is never returned.
				int nearestActorDistance = 9999;
				foreach (Actor actor in stage.Actors)
				{
					// Dead actors are skipped before the filter runs. With strict '<', a tie keeps
					// the actor that comes first in stage.Actors.
					if (actor.HP > 0 && filter(actor))
					{
						int actorDistance = Math.Abs(actor.Position.x - pos.x) + Math.Abs(actor.Position.y - pos.y);
						if (actorDistance < nearestActorDistance)
						{
							nearestActor = actor;
							nearestActorDistance = actorDistance;
						}
					}
				}
				return nearestActor;
			}
		}

		public Actor FindNearestActor(IntVec2 pos, params Actor[] exclude)
		{
			// Matching uses Array.IndexOf (Equals). An empty exclude list means any living actor
			// can be returned.
			return FindNearestActor(pos, actor => Array.IndexOf(exclude, actor) == -1);
		}

		/// <summary>
		/// Rolls the dice for a random position within the map bounds that is also walkable. 
		/// It doesn't care what kind of tile - pathway or room. Could be useful for placing monsters.
		/// Gives up after 100 attempts and returns null.
		/// </summary>
		public IntVec2? FindRandomPosition()
		{
			using (Dbg.Profile("Navigation.FindRandomRoomPosition"))
			{
				// With rnd.Next(n) giving 0..n-1, x lands in 1..Width-2. For example, Width 10
				// gives x in 1..8.
				for (int trial = 0; trial < 100; trial++)
				{
					// Leave 1 tile border around map.
					IntVec2 pos = new IntVec2(
						1 + rnd.Next(stage.Map.Width - 2),
						1 + rnd.Next(stage.Map.Height - 2));
					if (stage.Map.Get(pos).IsWalkable())
					{
						return pos;
					}
				}
				log.Error("Reached max iterations.");
				return null;
			}
		}

		public IntVec2? FindRandomPositionWithinRange(IntVec2 pos, int range)
		{
			using (Dbg.Profile("Navigation.FindRandomRoomPosition"))
			{
				// Search at least 1 cell around the position.
				range = Math.Max(1, range);

				// Results are clamped to 1..Width-2 and 1..Height-2, so the border is never
				// returned. Clamping piles out-of-map rolls onto the edge cells, which makes those
				// cells more likely.
				for (int trial = 0; trial < 100; trial++)
				{
					IntVec2 p = new IntVec2(
						Math.Max(1, Math.Min(stage.Map.Width - 2, pos.x + rnd.Next(-range, range + 1))),
						Math.Max(1, Math.Min(stage.Map.Height - 2, pos.y + rnd.Next(-range, range + 1))));
					if (stage.Map.Get(p).IsWalkable())
					{
						return p;
					}
				}
				log.Error("Reached max iterations.");
				return null;
			}
		}

		/// <summary>
		/// Flood-fills out from the specified position to nearby positions that are 
		/// also part of the room, then selects a random position from the resulting
		/// possibilities.
		/// Useful for chucking monsters into a prepared room after generating the map.
		/// </summary>
		public IntVec2? FindRandomPositionInSameRoom(IntVec2 p0)
		{
			using (Dbg.Profile("Navigation.FindRandomPositionInSameRoom"))
			{
				// A room start always yields a result, at least p0 itself.
				if (!stage.Map.Get(p0).IsRoom())
					return null;

				int w = stage.Map.Width;
				sameRoomOpenQueue.Clear();
				sameRoomClosedSet.Clear();
				sameRoomOpenQueue.Enqueue(p0);
				// Cells are keyed as y*w+x; with w 40, (3,2) becomes 83. A cell is marked when it
				// is enqueued, so it is queued only once.
				sameRoomClosedSet.Add(p0.y * w + p0.x);

                IntVec2? result = null;
				int numFound = 0;

				while (sameRoomOpenQueue.Count > 0)
				{
					IntVec2 p = sameRoomOpenQueue.Dequeue();

					// 1/n chance to replace the currently selected result with this one.
					numFound++;
					// Reservoir sampling. The k-th cell replaces the result with chance 1/k, so
					// every room cell ends equally likely without storing a list.
					if (rnd.Next(numFound) == 0)
					{
						result = p;
					}

					foreach (Direction dir in DirectionExt.EnumerateCW90(Direction.N))
					{
						IntVec2 ps = p + dir.ToIntVec2();
						if (stage.Map.Get(ps).IsRoom())
						{
							int key = ps.y * w + ps.x;
							if (!sameRoomClosedSet.Contains(key))
							{
								sameRoomOpenQueue.Enqueue(ps);
								sameRoomClosedSet.Add(key);
							}
						}
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Follows a pathway in a random direction from the specified starting point until it
		/// finds a room. Flood-fills from that point to find other room positions, then randomly 
		/// selects one of those positions.
		/// Useful for chucking monsters into a prepared room after generating the map.
		/// </summary>
		public IntVec2? FindRandomPositionInNextRoom(IntVec2 p0)
		{
			using (Dbg.Profile("Navigation.FindRandomPositionInNextRoom"))
			{
				// Counts how often the walk comes back to p0, which happens after turning round at
				// a dead end.
				int numEndsOpen = 0;
				Direction dir = rnd.NextCardinalDirection();
				IntVec2 p1 = p0;

				// Advance until we find a room.
				int iterations = 0;
				// Caps the walk at 1000 steps in case the pathway loops without reaching a room.
				while (!stage.Map.Get(p1).IsRoom())
				{
					if (++iterations > 1000)
					{
						log.Error("Reached max iterations.");
						return null;
					}

					if (p1 == p0)
					{
						// The fifth return to p0 gives up.
						if (++numEndsOpen >= 5)
						{
							log.Warning("Could not find a way to a room from {0}. There could be closed doors at both ends of the pathway.", p0);
							return null;
						}
					}

					bool advanced = false;
                    // The first walkable neighbour in this order becomes both the step and the new
                    // heading, so the order follows the current heading.
                    foreach (Direction t in dir.Opposite().RotateCCW90().EnumerateCCW90())
					{
						IntVec2 pt = t.ToIntVec2();
						if (stage.Map.Get(p1 + pt).IsWalkable())
						{
							dir = t;
							p1 += pt;
							advanced = true;
							break;
						}
					}

					if (!advanced)
					{
						log.Warning("Could not advance to any direction from {0}.", p1);
						return null;
					}
				}

				// p1 is a room cell here, so this is only null if the flood fill finds nothing.
				return FindRandomPositionInSameRoom(p1);
			}
		}
	}
}
