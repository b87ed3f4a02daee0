/*
 * Tracks which map tiles have been seen, one byte per tile stored row-major at y * width + x,
 * where nonzero means seen. Refresh marks visible tiles and returns only the newly seen ones.
 * CountSeenTiles reports exploration progress over walkable tiles.
 */
using TorvaRio.Debug;
using System;
using System.Collections;
using System.Collections.Generic;
using MivaNia.Messages;
using MivaNia.Dungeon;
using TorvaRio.Math;

namespace MivaNia.Dungeon
{
	public class Visibility
	{
		static ILogger _log;
		byte[] data;
		Stage stage;

		public Visibility(Stage stage)
		{
			this.stage = stage;
			data = new byte[stage.Map.Width * stage.Map.Height];
		}

		/// <summary>
		/// Copies the bytes, so later changes to the caller's array don't affect this instance. The
		/// length is taken as given, not checked against the map size.
		/// </summary>
		public Visibility(Stage stage, byte[] bytes)
		{
			this.stage = stage;
			data = new byte[bytes.Length];
			Array.Copy(bytes, data, data.Length);
		}
		static ILogger log
		{
			get
			{
				var result = _log;
				if (result == null)
				{
					result = Dbg.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
					_log = result;
				}
				return result;
			}
		}

		/// <summary>
		/// Returns the live array, so writes through it change this visibility.
		/// </summary>
		public byte[] Bytes { get { return data; } }

		public bool Get(IntVec2 p)
		{
			return data[p.y * stage.Map.Width + p.x] != 0;
		}

		/// <summary>
		/// A tile listed twice in visibleTiles, or seen before, is not added again.
		/// </summary>
		public List<IntVec2> Refresh(IEnumerable<IntVec2> visibleTiles)
		{
			List<IntVec2> newTiles = new List<IntVec2>();
			foreach (IntVec2 tile in visibleTiles)
			{
				int offset = tile.y * stage.Map.Width + tile.x;
				if (data[offset] == 0)
				{
					data[offset] = 0x01;
					newTiles.Add(tile);
				}
			}
			return newTiles;
		}

		public void CountSeenTiles(out int numSeen, out int numTotal)
		{
			numSeen = 0;
			numTotal = 0;
			foreach (IntVec2 p in IntRect.MinSize(IntVec2.zero, stage.Map.Size))
			{
				if (Tile.IsWalkable(stage.Map.Get(p)))
				{
					++numTotal;
					if (Get(p))
					{
						++numSeen;
					}
				}
			}
			// Keeps numTotal at least 1, so the ratio numSeen / numTotal is defined even on a map
			// with no walkable tiles.
			if (numTotal < 1)
			{
				numTotal = 1;
			}
		}
	}
}
