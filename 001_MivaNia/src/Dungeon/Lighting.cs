/*
 * Builds a per-tile light mask for a stage, one byte per map cell. Refresh rebuilds the mask from
 * wall torches and lanterns, burning torch items, the final stage's end position and actors
 * carrying torches. Each source lights the walkable tiles its shadowcast field of view reaches,
 * and the low four bits record which sides of a tile face a light. Get reads the mask and reflects
 * the state as of the last Refresh.
 */
using System;
using System.Linq;
using System.Reflection;
using TorvaRio;
using TorvaRio.Debug;
using TorvaRio.Math;

namespace MivaNia.Dungeon {
	public class Lighting {

		private static ILogger _log;

		private Stage stage;
		/// <summary>
		/// Indexed as y * Width + x and sized once in the constructor, so it assumes the map size
		/// stays fixed afterwards.
		/// </summary>
		private byte[] data;

		public Lighting(Stage stage) {
			this.stage = stage;
			data = new byte[stage.Map.Width * stage.Map.Height];
		}

		private static ILogger log { get { return _log != null ? _log : (_log = Dbg.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name)); } }

		public byte[] Data {
			get {
				return data;
			}
		}
	
		public void Refresh() {
			if(!stage.RevealAllTiles) {
				// Shared buffer for every field-of-view pass; it is cleared before each pass so
				// results from one source don't carry into the next.
				var tiles = New.Set<IntVec2>();
				for(var i = 0; i < data.Length; i++) {
					data[i] = 0;
				}
				foreach(var p in stage.Map.Bounds) {
					var tileType = stage.Map.Get(p);
					if(Tile.IsTorch(tileType) || Tile.IsLantern(tileType)) {
						var dir = Tile.TorchOrLanternTileToDirection(tileType);
						// The torch tile itself is assigned rather than ORed, keeping only the bit
						// for the side opposite its facing direction.
						data[p.y * stage.Map.Width + p.x] = (byte)(1 << (int)dir.Opposite());
						var frontPos = p + dir.ToIntVec2();
						if(stage.Map.Bounds.Contains(frontPos)) {
							tiles.Clear();
							ShadowCaster.ComputeFOV(frontPos, 100, (p3) => Tile.IsWalkable(stage.Map.Get(p3)), (q) => tiles.Add(q));
							foreach(var p3 in tiles) {
								// A bit stays clear when the tile lies strictly beyond the source
								// on that side; on the source's own row or column, it is set only
								// when the facing direction matches.
								var sideBits = (byte)(
									(p3.x < p.x || (p3.x == p.x && dir != Direction.E) ? 0 : 0x02) |
									(p3.x > p.x || (p3.x == p.x && dir != Direction.W) ? 0 : 0x08) |
									(p3.y < p.y || (p3.y == p.y && dir != Direction.N) ? 0 : 0x01) |
									(p3.y > p.y || (p3.y == p.y && dir != Direction.S) ? 0 : 0x04)
								);
								data[p3.y * stage.Map.Width + p3.x] |= sideBits;
							}
						}
					} else if(stage.AnyItemAt(p, (item) => item.Config.IsBurningTorch()) || (stage.IsFinalStage && stage.Map.EndPos == p)) {
						// Free-standing sources light all four sides of their own tile.
						data[p.y * stage.Map.Width + p.x] |= 0xf;
						tiles.Clear();
						ShadowCaster.ComputeFOV(p, 100, (p3) => Tile.IsWalkable(stage.Map.Get(p3)), (q) => tiles.Add(q));
						foreach(var p3 in tiles) {
							// Example: a source at (5,5) and a lit tile at (3,5) clear 0x02
							// because x is smaller, while 0x08, 0x01 and 0x04 stay set, giving
							// 0x0D.
							var sideBits = (byte)(
								(p3.x < p.x ? 0 : 0x02) |
								(p3.x > p.x ? 0 : 0x08) |
								(p3.y < p.y ? 0 : 0x01) |
								(p3.y > p.y ? 0 : 0x04)
							);
							data[p3.y * stage.Map.Width + p3.x] |= sideBits;
						}
					}
				}
				foreach(var actor in stage.Actors) {
					var torch = actor.GetTorch();
					if(torch != null) {
						var p = actor.Position;
						data[p.y * stage.Map.Width + p.x] |= 0xf;
						tiles.Clear();
						ShadowCaster.ComputeFOV(p, 100, (p3) => Tile.IsWalkable(stage.Map.Get(p3)), (x) => tiles.Add(x));
						foreach(var p3 in tiles) {
							var sideBits = (byte)(
								(p3.x < p.x ? 0 : 0x02) |
								(p3.x > p.x ? 0 : 0x08) |
								(p3.y < p.y ? 0 : 0x01) |
								(p3.y > p.y ? 0 : 0x04)
							);
							data[p3.y * stage.Map.Width + p3.x] |= sideBits;
						}
					}
				}
			} else {
				// Reveal mode sets only bit 0x01, so Get(p) is true for every in-bounds tile, but
				// a masked Get is true only if the mask includes 0x01.
				for(var i = 0; i < data.Length; i++) {
					data[i] = 1;
				}
			}
		}

		public bool Get(IntVec2 p, int mask) {
			// Positions outside the map report unlit instead of indexing outside the array.
			return stage.Map.Bounds.Contains(p) && (data[p.y * stage.Map.Width + p.x] & mask) != 0;
		}

		public bool Get(IntVec2 p) {
			return stage.Map.Bounds.Contains(p) && (data[p.y * stage.Map.Width + p.x]) != 0;
		}
	}
}
