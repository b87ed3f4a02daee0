/*
 * Holds a timed status effect: a turn count plus stat modifiers and condition flags. The public
 * constructor sets everything once, and afterwards only TicksLeft can be changed. Explicit
 * ISerializableBuff members return the same values. Restore rebuilds a Buff from any such source
 * by copying each value, so saving and restoring round-trips all thirteen values.
 */
using MivaNia.Messages;
using MivaNia.Dungeon;


namespace MivaNia.Dungeon
{
	public class Buff : ISerializableBuff
	{
		/// <summary>
		/// @param ticks Number of game turns how long this Buff will be in effect
		/// </summary>
		public Buff(int ticks, string spellId=null, int strength=0, int agility=0, int brains=0,
			bool confusion=false, bool poison=false, bool invisibility=false, bool supersize=false,
			bool freeze=false, int repulsiveness=0, bool revivalRage=false)
		{
			// +1 because a Buff object gets updated once in the same turn when it is created!!
			TicksLeft =  ticks + 1 ;
			// Example: ticks=3 gives TicksLeft 4 and TicksTotal 3, so TicksTotal keeps the
			// requested duration unaltered.
			TicksTotal = ticks ;

			SpellId = spellId ;
			Strength = strength ;
			Agility = agility ;
			Brains = brains ;
			Confusion = confusion ;
			Poison = poison ;
			Invisibility = invisibility ;
			Supersize = supersize ;
			Freeze = freeze ;
			Repulsiveness = repulsiveness ;
			RevivalRage = revivalRage ;
		}

		/// <summary>
		/// Private and empty, so only Restore can create a Buff without the tick adjustment and
		/// fill in its values directly.
		/// </summary>
		Buff()
		{}

		/// <summary>
		/// The only property with a public setter, so code outside the class can count down the
		/// remaining turns.
		/// </summary>
		public int TicksLeft { get; set; }
		public int TicksTotal { get; private set; }
		public string SpellId { get; private set; }
		public int Strength { get; private set; }
		public int Agility { get; private set; }
		public int Brains { get; private set; }
		public bool Confusion { get; private set; }
		public bool Poison { get; private set; }
		public bool Invisibility { get; private set; }
		public bool Supersize { get; private set; }
		public bool Freeze { get; private set; }
		public int Repulsiveness { get; private set; }
		public bool RevivalRage { get; private set; }


		#region Restore and Serialize

		public static Buff Restore(IGameConfig gameConfig, ISerializableBuff src)
		{
			Buff buff = new Buff();

			// Copied as stored, without adding 1 again, so a restored buff resumes with exactly
			// the remaining count it was saved with.
			buff.TicksLeft = src.TicksLeft;
			buff.TicksTotal = src.TicksTotal;
			buff.SpellId = src.SpellId;
			buff.Strength = src.Strength;
			buff.Agility = src.Agility;
			buff.Brains = src.Brains;
			buff.Confusion = src.Confusion;
			buff.Poison = src.Poison;
			buff.Invisibility = src.Invisibility;
			buff.Supersize = src.Supersize;
			buff.Freeze = src.Freeze;
			buff.Repulsiveness = src.Repulsiveness;
			buff.RevivalRage = src.RevivalRage;

			return buff ;
		}

		#endregion

		#region ISerializableBuff implementation

		/// <summary>
		/// Explicit implementation: these members are reachable only through an ISerializableBuff
		/// reference and simply mirror the public properties.
		/// </summary>
		int     ISerializableBuff.TicksLeft                 { get { return TicksLeft ; } }
		int     ISerializableBuff.TicksTotal                { get { return TicksTotal ; } }
		string  ISerializableBuff.SpellId                   { get { return SpellId ; } }
		int     ISerializableBuff.Strength                  { get { return Strength ; } }
		int     ISerializableBuff.Agility                   { get { return Agility ; } }
		int     ISerializableBuff.Brains                    { get { return Brains ; } }
		bool    ISerializableBuff.Confusion                 { get { return Confusion ; } }
		bool    ISerializableBuff.Poison                    { get { return Poison ; } }
		bool    ISerializableBuff.Invisibility              { get { return Invisibility ; } }
		bool    ISerializableBuff.Supersize                 { get { return Supersize ; } }
		bool    ISerializableBuff.Freeze                    { get { return Freeze ; } }
		int     ISerializableBuff.Repulsiveness             { get { return Repulsiveness ; } }
		bool    ISerializableBuff.RevivalRage               { get { return RevivalRage ; } }

		#endregion

	}
}
