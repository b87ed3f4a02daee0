/*
 * Represents a grid footprint of up to 64 cells as a long bit mask, where bit y*Width + x marks
 * cell (x, y) as filled. Shapes are built directly, as full rectangles, or restored from
 * serialized data. They are then queried for single cells, for overlap with another shape at an
 * offset or with a rectangle, or to list their filled cells.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using TorvaRio;
using TorvaRio.Math;
using MivaNia.Messages;

namespace MivaNia.Dungeon
{
	public class Shape : ISerializableShape
	{
		public Shape(int width, int height, long mask)
		{
			Width = width;
			Height = height;
			Mask = mask;
		}

		private Shape()
		{
		}

		public static readonly Shape tile = Shape.Rectangle(1, 1);

		public int Width { get; private set; }
		public int Height { get; private set; }
		public long Mask { get; private set; }

		public static Shape Rectangle(int width, int height)
		{
			// Sets the low width*height bits; for 2x3 this is (1 << 6) - 1 = 63, so all six cells
			// are filled.
			return new Shape(width, height, (1L << (width * height)) - 1);
		}

		public static Shape Restore(IGameConfig gameConfig, ISerializableShape src)
		{
			var shape = new Shape();
			shape.Width = src.Width;
			shape.Height = src.Height;
			shape.Mask = src.Mask;
		    return shape;
		}

		int ISerializableShape.Width { get { return this.Width; } }
		int ISerializableShape.Height { get { return this.Height; } }
		long ISerializableShape.Mask { get { return this.Mask; } }

		private static bool EdgeCheck(int width, int height, long mask)
		{
			bool left = false, right = false;
			for (int y = 0; y < height && !left && !right; y++)
			{
				if (((mask >> (y * width)) & 1) == 1)
				{
					left = true;
				}
				if (((mask >> (((y + 1) * width) - 1)) & 1) == 1)
				{
					right = true;
				}
			}
			bool top = false, bottom = false;
			for (int x = 0; x < width && !top && !bottom; x++)
			{
				if (((mask >> x) & 1) == 1)
				{
					top = true;
				}
				if (((mask >> ((height - 1) * width + x)) & 1) == 1)
				{
					bottom = true;
				}
			}
			return left && right && top && bottom;
		}

		public IntVec2 Size
		{
			get { return new IntVec2(Width, Height); }
		}

		public bool Contains(IntVec2 p)
		{
			// Bounds are checked first, so points outside the grid are never tested against the
			// mask.
			return p.x >= 0 && p.y >= 0 && p.x < Width && p.y < Height && ((Mask >> ((p.y * Width) + p.x)) & 1) == 1;
		}

		/// <summary>
		/// Offset is the other shape's origin in this shape's coordinates, so cell (x, y) here maps
		/// to (x - offset.x, y - offset.y) there. A full 2x2 shape and a tile at (1, 1) meet at
		/// cell (1, 1).
		/// </summary>
		public bool Intersects(Shape other, IntVec2 offset)
		{
			if (offset.x >= Width || offset.y >= Height)
			{
				return false;
			}
			if (offset.x + other.Width <= 0 || offset.y + other.Height <= 0)
			{
				return false;
			}
			var mask = Mask;
			for (int y = 0; y < Height; ++y)
			{
				var oy = y - offset.y;
				if (oy >= 0 && oy < other.Height)
				{
					for (int x = 0; x < Width; ++x)
					{
						if ((mask & 1) == 1)
						{
							var ox = x - offset.x;
							if (ox >= 0 && ox < other.Width && (other.Mask & (1L << (oy * other.Width + ox))) != 0)
							{
								return true;
							}
						}
						mask >>= 1;
					}
				}
				else
				{
					// The mask is consumed one bit per cell in row order, so a row outside the
					// other shape is skipped by shifting a whole Width.
					mask >>= Width;
				}
			}
			return false;
		}

		public bool Intersects(IntRect rect)
		{
			// The rect's max is exclusive, so a rect ending at 0 cannot touch the grid.
			if (rect.Min.x >= Width || rect.Min.y >= Height || rect.ExclMax.x <= 0 || rect.ExclMax.y <= 0)
			{
				return false;
			}
			foreach (var p in Enumerate())
			{
				if (rect.Contains(p))
				{
					return true;
				}
			}
			return false;
		}

		public IEnumerable<IntVec2> Enumerate()
		{
			long mask = Mask;
			for (int y = 0; y < Height; ++y)
			{
				for (int x = 0; x < Width; ++x)
				{
					if ((mask & 1) == 1)
					{
						yield return new IntVec2(x, y);
					}
					mask >>= 1;
				}
			}
		}
	}
}
