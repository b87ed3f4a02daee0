/*
 * Computes field of view by shadowcasting with a work queue. The area around pos is split into
 * eight octants, and each is mapped onto octant zero, where x grows away from the viewer and y
 * runs from 0 up to x. A ColumnPortion is one column x inside a wedge bounded by top and bottom
 * slope vectors. Scanning a portion marks cells visible and queues narrower wedges for column x+1
 * wherever runs of see-through cells end. The viewer cell and cells on octant edges are reported
 * more than once.
 */
using System;
using System.Collections.Generic;
using TorvaRio.Math;

namespace MivaNia.Dungeon
{
	/// <summary>
	/// Ported from:
	/// http://www.roguebasin.com/index.php?title=FOV_using_recursive_shadowcasting_-_improved
	/// </summary>
	public static class ShadowCaster
	{
		public static void ComputeFOV(IntVec2 pos, int radius, Func<IntVec2, bool> isSeeThrough, Action<IntVec2> markVisible)
		{
			// A canonical point is first mapped into its octant, then shifted by the viewer
			// position.
			Func<IntVec2, bool> isSeeThrough2 = p0 =>
				isSeeThrough(TransformOrigin(p0, pos)); 
			Action<IntVec2> markVisible2 = p0 =>
				markVisible(TransformOrigin(p0, pos));
			for (int octant = 0; octant < 8; octant++)
			{
				Func<IntVec2, bool> isSeeThrough3 = p1 =>
					isSeeThrough2(TransformOctant(p1, octant));
				Action<IntVec2> markVisible3 = p1 =>
					markVisible2(TransformOctant(p1, octant));
				ComputeFOVInOctantZero(isSeeThrough3, markVisible3, radius);
			}
		}

		private struct ColumnPortion
		{
			public int x;
			public IntVec2 topVec;
			public IntVec2 bottomVec;
		}

		private static Queue<ColumnPortion> queue_ComputeFOVInOctantZero = new Queue<ColumnPortion>();

		private static void ComputeFOVInOctantZero(
			Func<IntVec2, bool> isSeeThrough, 
			Action<IntVec2> markVisible,
			int radius)
		{
			Queue<ColumnPortion> queue = queue_ComputeFOVInOctantZero;
			queue.Enqueue(new ColumnPortion {
				x = 0,
				topVec = new IntVec2(1, 1),
				bottomVec = new IntVec2(1, 0),
			});
			while (queue.Count > 0)
			{
				ColumnPortion portion = queue.Dequeue();
				// Wedges that reach past the radius are dropped.
				if (portion.x > radius)
				{
					continue;
				}
				ComputeFOVForColumnPortion(
					portion.x,
					portion.topVec,
					portion.bottomVec,
					isSeeThrough, 
					markVisible, 
					radius,
					queue);
			}
		}

		private static void ComputeFOVForColumnPortion(
			int x, 
			IntVec2 topVec, 
			IntVec2 bottomVec, 
			Func<IntVec2, bool> isSeeThrough, 
			Action<IntVec2> markVisible, 
			int radius,
			Queue<ColumnPortion> queue)
		{
			int topY;
			if (x == 0)
			{
				topY = 0;
			}
			else
			{
				// Top cell is the top slope evaluated at the column's far edge x+0.5, rounded to
				// nearest with exact halves rounding down. For example, x=2 with topVec (1,1)
				// gives 5/2: q 2, rem 1, not above 1, so topY is 2.
				int num = (2 * x + 1) * topVec.y;
				int q = num / (2 * topVec.x);
				int rem = num % (2 * topVec.x);
				if (rem > topVec.x)
				{
					topY = q + 1;
				}
				else
				{
					topY = q;
				}
			}

			int bottomY;
			if (x == 0)
			{
				bottomY = 0;
			}
			else
			{
				// Bottom cell is the bottom slope evaluated at the near edge x-0.5, with exact
				// halves rounding up. For example, x=1 with bottomVec (1,0) gives 0.
				int num2 = (2 * x - 1) * bottomVec.y;
				int q = num2 / (2 * bottomVec.x);
				int rem = num2 % (2 * bottomVec.x);
				if (rem >= bottomVec.x)
				{
					bottomY = q + 1;
				}
				else
				{
					bottomY = q;
				}
			}

			bool? lastSeeThrough = null;
			for (int y = topY; y >= bottomY; --y)
			{
				bool inRadius = IsInRadius(new IntVec2(x, y), radius);
				if (inRadius)
				{
					markVisible(new IntVec2(x, y));
				}
				// Cells beyond the radius count as opaque, which closes the wedge there.
				bool seeThrough = inRadius && isSeeThrough(new IntVec2(x, y));
				if (lastSeeThrough != null)
				{
					// Found column end.
					if (lastSeeThrough.Value && !seeThrough)
					{
						// A see-through run just hit a blocker, so the next column continues below
						// the old top, with a new bottom slope through the corner (x-0.5, y+0.5),
						// doubled to stay in integers.
						queue.Enqueue(new ColumnPortion {
							x = x + 1, 
							topVec = topVec, 
							bottomVec = new IntVec2(x * 2 - 1, y * 2 + 1),
						});
					}
					// Found column start.
					else if (!lastSeeThrough.Value)
					{
						if (seeThrough)
						{
							// First see-through cell after a blocker narrows the top slope to pass
							// the blocker's corner (x+0.5, y+0.5), doubled.
							topVec = new IntVec2(x * 2 + 1, y * 2 + 1);
						}
					}
				}
				lastSeeThrough = seeThrough;
			}
			// Column ended at bottom.
			if (lastSeeThrough != null && lastSeeThrough.Value)
			{
				queue.Enqueue(new ColumnPortion {
					x = x + 1, 
					topVec = topVec, 
					bottomVec = bottomVec,
				});
			}
		}

		private static bool IsInRadius(IntVec2 p, int radius)
		{
            // Tests the cell's corner nearest the origin, (x-0.5, y-0.5), against the radius, all
            // doubled to stay in integers. For radius 2, cell (2,1) gives 9+1=10 ≤ 16, so it is
            // inside, while (2,2) gives 18 and falls outside.
            return (2*p.x - 1)*(2*p.x - 1) + (2*p.y - 1)*(2*p.y - 1) <= (4 * radius * radius);
		}

		private static IntVec2 TransformOrigin(IntVec2 p, IntVec2 origin)
		{
			return p + origin;
		}

		private static IntVec2 TransformOctant(IntVec2 p, int octant)
		{
			switch (octant)
			{
				case 1:  return new IntVec2( p.y, p.x);
				case 2:  return new IntVec2(-p.y, p.x);
				case 3:  return new IntVec2(-p.x, p.y);
				case 4:  return new IntVec2(-p.x,-p.y);
				case 5:  return new IntVec2(-p.y,-p.x);
				case 6:  return new IntVec2( p.y,-p.x);
				case 7:  return new IntVec2( p.x,-p.y);

				default: return new IntVec2( p.x, p.y);
			}
		}
	}
}
