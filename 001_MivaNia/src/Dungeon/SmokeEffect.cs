using System ;
using System.Linq ;
using System.Reflection ;
using System.Collections.Generic ;
using MivaNia.Messages ;
using MivaNia.Dungeon ;
using TorvaRio.UniMath ;
using TorvaRio.Math ;
using TorvaRio.Debug ;

namespace MivaNia.Dungeon
{
	/// <summary>
	/// A cloud over a fixed set of tiles that lasts a number of ticks and applies EffectBits and
	/// Damage to actors it covers.
	/// </summary>
	public class SmokeEffect : ISerializableSmokeEffect
	{
		#region Members

		static ILogger _log ;

		IntVec2[] tiles ; // the cloud covered tiles in absolute Stage coordinates
		IntRect bounds ; // the bounds in absolute tiles coordinates (as in Stage coords)
		HashSet<int> grid ; // bounds.Size.x * bounds.Size.y

		#endregion

		#region Construction

		/// <summary>
		/// @param ticks Number of game increments on how long the spell may last
		/// </summary>
		public SmokeEffect(int ticks, IEnumerable<IntVec2> tiles, int effectBits, int damage)
		{
			// Same +1 rule as Buff; TicksTotal stays the requested length.
			TicksLeft = ticks + 1 ;
			TicksTotal = ticks ;
			EffectBits = effectBits ;
			Damage = damage ;

			this.tiles = tiles.ToArray() ;

			Init() ;
		}

		SmokeEffect()
		{}

		#endregion

		#region Properties

		static ILogger log { get { return _log ?? (_log = Dbg.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name)); } }

		/// <summary>
		/// This is populated from SpellData.ConditionBits based on the object type
		/// and caster side.
		/// </summary>
		public int EffectBits { get; set; }

		/// <summary>
		/// This is the calculated effect of the spell damage.
		/// </summary>
		public int Damage { get; set; } 

		public int TicksLeft { get; set; }
		public int TicksTotal { get; private set; }

		/// <summary>
		/// This is a list of all tiles which are covered by the smoke,
		/// in absolute Stage coordinates.
		/// </summary>
		public IEnumerable<IntVec2> Tiles { get { return tiles; } }

		/// <summary>
		/// This is an absolute pos of the center tile for this cloud.
		/// In Stage coordinates.
		/// </summary>
		public IntVec2 Center { get; private set; }

		/// <summary>
		/// This is the radius which is sufficient to hold this smoke effect.
		/// </summary>
		public float MaxRadius { get; private set; }

		#endregion

		#region Restore and Serialize

		public static SmokeEffect Restore(IGameConfig gameConfig, ISerializableSmokeEffect src)
		{
			SmokeEffect effect = new SmokeEffect();

			effect.TicksLeft = src.TicksLeft;
			effect.TicksTotal = src.TicksTotal;
			effect.EffectBits = src.EffectBits;
			effect.Damage = src.Damage;
			effect.tiles = src.ITiles.Select(t => new IntVec2(t.X, t.Y)).ToArray();
			// Rebuilds bounds, grid, Center and MaxRadius, which are not saved.
			effect.Init();

			return effect;
		}

		#endregion


		#region Actions

		/// <summary>
		/// Needs at least one tile, since tiles[0] is read without a check.
		/// </summary>
		void Init()
		{
			// bounds

			IntVec2 min = tiles[0];
			IntVec2 max = tiles[0];
			foreach (IntVec2 p in tiles)
			{
				min = IntVecExt.Min(min, p);
				max = IntVecExt.Max(max, p);
			}

			// The bounds include the max tile, so tiles from (2,3) to (4,3) give size 3x1.
			bounds = IntRect.MinInclMax(min, max);

			// grid

			grid = new HashSet<int>();
			// Each tile is stored as a row-major index inside the bounds, so lookups need no
			// coordinate pairs; for tiles (2,3) to (4,3), tile (4,3) maps to 2.
			foreach (IntVec2 p in tiles)
				grid.Add((p.y - bounds.Min.y) * bounds.Size.x + (p.x - bounds.Min.x));
				

			// MaxRadius

			int largerSide = Math.Max(bounds.Size.x, bounds.Size.y);
			// Integer half of the larger side; a 5x3 cloud gives radius 2 and MaxRadius sqrt(8),
			// about 2.83.
			int radius = largerSide / 2;
			MaxRadius = Mathf.Sqrt(radius * radius*2);

			// For even sizes the centre rounds toward the max side; a 4-wide cloud starting at x=0
			// gets centre x=2.
			Center = bounds.Min + new IntVec2(bounds.Size.x / 2, bounds.Size.y / 2);
		}

		/// <summary>
		/// @param p absolute stage coordinates
		/// </summary>
		public bool Contains(IntVec2 p)
		{
			if (!bounds.Contains(p))
				return false ;

			// Scans tiles one by one even though grid could answer this lookup directly.
			for (int i=0; i<tiles.Length ; i++)
			if (p == tiles[i])
				return true ;

			return false ;
		}

		public bool CoversActor(Actor actor)
		{
			// A bounds check would almost never fail, but still speed up things a bit.
			if (!bounds.Intersects(actor.Bounds))
				return false ;

			var relativeObjectTiles = actor.Shape.Enumerate() ;
			foreach(var relativeObjectTile in relativeObjectTiles)
			{
				IntVec2 absolutePos = actor.Position + relativeObjectTile ;
				// The bounds check keeps the index inside the grid; a tile outside could otherwise
				// map to the index of some other tile.
				if (bounds.Contains(absolutePos))
				{
					if (grid.Contains((absolutePos.y - bounds.Min.y) * bounds.Size.x + (absolutePos.x - bounds.Min.x)))
						return true ;
				}
			}


			return false ;

		}

		#endregion


		#region ISerializableSmokeEffect implementation

		int ISerializableSmokeEffect.TicksLeft { get { return TicksLeft ; }}
		int ISerializableSmokeEffect.TicksTotal { get { return TicksTotal ; }}
		/// <summary>
		/// Builds new position objects each time it is enumerated.
		/// </summary>
		IEnumerable<ISerializablePosition> ISerializableSmokeEffect.ITiles { get { return tiles.Select(p=> { var tP=new SerializablePosition() ; tP.X=p.x ; tP.Y=p.y ; return (ISerializablePosition)tP ; } ) ; } }
		int ISerializableSmokeEffect.EffectBits { get { return EffectBits ; } }
		int ISerializableSmokeEffect.Damage { get { return Damage ; } }

		#endregion
	}
}
