/*
 * Tracks which tiles are visible from one position on a Stage and caches them in a set.
 * SetPosition and the Invalidate overloads only raise a dirty flag. The next GetAllVisibleTiles or
 * TestVisibility call then rebuilds the set through ComputeFOV. Sight is blocked by non-walkable
 * tiles and by full-height props, and both the shadow-casting pass and Raycast use this rule. When
 * the stage reveals all tiles, the set holds every tile near walkable ground.
 */
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using MivaNia.Messages;
using MivaNia.Dungeon;
using TorvaRio.Str;
using TorvaRio.Math;
using TorvaRio.Debug;
using TorvaRio.UniMath;

namespace MivaNia.Dungeon
{
	public class LineOfSight
	{
		#region Members

		static ILogger _log ;

		Stage stage;
		Actor actor ;
		IntVec2 pos;
		HashSet<IntVec2> fov;
		/// <summary>
		/// Starts true so the first query computes the set; it is cleared at the start of
		/// ComputeFOV.
		/// </summary>
		bool isDirty;

		#endregion

		#region Construction

		public LineOfSight(Stage stage, Actor actor, IntVec2 pos)
		{
			this.stage = stage;
			this.actor = actor;
			this.pos = pos;
			fov = New.Set<IntVec2>();
			isDirty = true;
		}

		#endregion

		#region Properties

		static ILogger log { get { return _log ?? (_log = Dbg.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name)); } }

		#endregion

		#region Actions

		public IEnumerable<IntVec2> GetAllVisibleTiles()
		{
			if (isDirty)
				ComputeFOV();

			// Returns the cached set itself, which ComputeFOV clears and refills, so callers see
			// later recomputations.
			return fov;
		}

		public bool TestVisibility(IntVec2 other)
		{
			if (isDirty)
				ComputeFOV();

			return fov.Contains(other);

		}

		public void SetPosition(IntVec2 p)
		{
			if (pos != p)
			{
				pos = p;
				isDirty = true;
			}
		}

		/// <summary>
		/// Only a change at a currently visible tile forces a recompute; changes elsewhere cannot
		/// alter what is seen.
		/// </summary>
		public void Invalidate(IntVec2 p)
		{
			if (!isDirty)
			if (fov.Contains(p))
				isDirty = true;
		}

		public void Invalidate(params IntVec2[] p)
		{
			for(int i=0;!isDirty && i<p.Length;++i)
			if (fov.Contains(p[i]))
				isDirty = true;
		}

		/// <summary>
		/// Casts a ray from the centre of the actor's tile toward a world point (tile centres lie at
		/// +0.5). iRes is the last see-through tile the ray reaches and res the point where it is
		/// cut; returns true when nothing obstructs the way to the target.
		/// </summary>
		public bool Raycast(Vector2 target, out IntVec2 iRes, out Vector2 res)
		{
			const float step = 0.05f;
			float ox = pos.x + 0.5f, oy = pos.y + 0.5f;
			float dx = target.x - ox, dy = target.y - oy;
			// Samples the segment every 0.05 units. For example, a target 1 unit away gives 20
			// samples, and the last sample lands exactly on the target.
			int steps = (int)System.Math.Ceiling(System.Math.Sqrt(dx * dx + dy * dy) / step);
			iRes = pos;
			res = new Vector2(ox, oy);
			for (int i = 1; i <= steps; i++)
			{
				Vector2 p = new Vector2(ox + dx * i / steps, oy + dy * i / steps);
				IntVec2 tile = new IntVec2((int)System.Math.Floor(p.x), (int)System.Math.Floor(p.y));
				// Samples still inside the starting tile are never tested, so the origin tile
				// itself never blocks.
				if (tile != pos && !IsSeeThrough(tile))
					return false;
				iRes = tile;
				res = p;
			}
			return true;
		}

		void ComputeFOV()
		{
			isDirty = false; 
			fov.Clear();

			if (stage.RevealAllTiles)
			{
				Map map = stage.Map ;

				for(int x=0; x<map.Width; x++)
				for(int y=0; y<map.Height; y++)
				{
					var tp = new IntVec2(x, y) ;

					// Keeps a tile if it or any of its eight neighbours is walkable, so walls
					// bordering floors are shown too.
					if (Tile.IsWalkable(map.Get(tp)) ||
						Tile.IsWalkable(map.Get(tp + new IntVec2(1, 0))) ||
						Tile.IsWalkable(map.Get(tp + new IntVec2(-1, 0))) ||
						Tile.IsWalkable(map.Get(tp + new IntVec2(1, 1))) ||
						Tile.IsWalkable(map.Get(tp + new IntVec2(1, -1))) ||
						Tile.IsWalkable(map.Get(tp + new IntVec2(0, -1))) ||
						Tile.IsWalkable(map.Get(tp + new IntVec2(0, 1))) ||
						Tile.IsWalkable(map.Get(tp + new IntVec2(-1, 1))) ||
						Tile.IsWalkable(map.Get(tp + new IntVec2(-1, -1)))
					   )
						fov.Add(tp);
				}
			}
			else
			{
				ShadowCaster.ComputeFOV(pos, 100, IsSeeThrough, (IntVec2 p) => {
					fov.Add(p);
				});
			}
		}

		bool IsSeeThrough(IntVec2 p)
		{
			if (!Tile.IsWalkable(stage.Map.Get(p)))
				return false ;

			return !stage.AnyItemAt(p, (Item item) =>GameConfigHelper.IsProp(item.Config) && item.Config.height==ItemHeightClass.full) ;
		}

		#endregion


	}
}
