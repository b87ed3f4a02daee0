/*
 * Reduces an actor's buffs to one summary per effect and passes it to a caller-supplied callback
 * as a value plus a ticks-left and ticks-total pair. Three private folds do the work: a sum for
 * stat bonuses, a flag that reports the longest-lasting matching buff, and a maximum. The public
 * wrappers only choose which buff field to read. The flag wrappers count only buffs with no
 * SpellId, while FoldSpell picks out the buffs of one spell.
 */
using System;
using System.Collections.Generic;
using MivaNia.Messages;

namespace MivaNia.Dungeon
{
	public static class BuffUtils
	{
		/// <summary>
		/// Only positive values count, unlike Actor.CalcTotalStrength, which adds negatives. Timing
		/// is the shortest TicksLeft, ties broken by the smaller TicksTotal: +2 (5 left of 10) and
		/// +3 (5 left of 8) give callback(5, 5, 8). With nothing positive the int.MaxValue seeds
		/// are replaced by zeros, giving (0, 0, 0).
		/// </summary>
		private static void FoldSum(IEnumerable<Buff> buffs, Func<Buff, int> match, Action<int, int, int> callback)
		{
			var accumSum = 0;
			var accumMinTicksLeft = int.MaxValue;
			var accumMinTicksTotal = int.MaxValue;
			foreach (var buff in buffs)
			{
				var value = match(buff);
				if (value > 0)
				{
					accumSum += value;
					if (buff.TicksLeft < accumMinTicksLeft || (buff.TicksLeft == accumMinTicksLeft && buff.TicksTotal < accumMinTicksTotal))
					{
						accumMinTicksLeft = buff.TicksLeft;
						accumMinTicksTotal = buff.TicksTotal;
					}
				}
			}

			if (accumSum <= 0)
			{
				accumMinTicksLeft = 0;
				accumMinTicksTotal = 0;
			}

			callback(accumSum, accumMinTicksLeft, accumMinTicksTotal);
		}
		
		/// <summary>
		/// Reports the longest TicksLeft among matching buffs, ties broken by the larger
		/// TicksTotal; with no match the callback gets (false, 0, 0).
		/// </summary>
		private static void FoldBool(IEnumerable<Buff> buffs, Func<Buff, bool> match, Action<bool,int,int> callback)
		{
			var accumAny = false;
			var accumMaxTicksLeft = 0;
			var accumMaxTicksTotal = 0;
			foreach (var buff in buffs)
			{
				if (match(buff))
				{
					accumAny = true;
					if (buff.TicksLeft > accumMaxTicksLeft || (buff.TicksLeft == accumMaxTicksLeft && buff.TicksTotal > accumMaxTicksTotal))
					{
						accumMaxTicksLeft = buff.TicksLeft;
						accumMaxTicksTotal = buff.TicksTotal;
					}
				}
			}
			
			callback(accumAny, accumMaxTicksLeft, accumMaxTicksTotal);
		}
		
		/// <summary>
		/// Reports the highest positive value; the duration pair is the longest among buffs whose
		/// value matched or exceeded the running maximum when visited. Without positive values it
		/// reports (0, 0, 0).
		/// </summary>
		private static void FoldMax(IEnumerable<Buff> buffs, Func<Buff, int> match, Action<int, int, int> callback)
		{
			var accumMaxValue = 0;
			var accumMaxTicksLeft = 0;
			var accumMaxTicksTotal = 0;
			foreach (var buff in buffs)
			{
				var value = match(buff);
				if (value > 0 && value >= accumMaxValue)
				{
					accumMaxValue = value;
					if (buff.TicksLeft > accumMaxTicksLeft || (buff.TicksLeft == accumMaxTicksLeft && buff.TicksTotal > accumMaxTicksTotal))
					{
						accumMaxTicksLeft = buff.TicksLeft;
						accumMaxTicksTotal = buff.TicksTotal;
					}
				}
			}
			
			callback(accumMaxValue, accumMaxTicksLeft, accumMaxTicksTotal);
		}

		public static void FoldStrength(IEnumerable<Buff> buffs, Action<int,int,int> callback)
		{
			FoldSum(buffs, buff => buff.Strength, callback);
		}

		public static void FoldAgility(IEnumerable<Buff> buffs, Action<int,int,int> callback)
		{
			FoldSum(buffs, buff => buff.Agility, callback);
		}

		public static void FoldBrains(IEnumerable<Buff> buffs, Action<int,int,int> callback)
		{
			FoldSum(buffs, buff => buff.Brains, callback);
		}

		public static void FoldConfusion(IEnumerable<Buff> buffs, Action<bool,int,int> callback)
		{
			// Buffs tied to a spell are excluded here; they are reported through FoldSpell.
			FoldBool(buffs, buff => buff.SpellId == null && buff.Confusion, callback);
		}

		public static void FoldPoison(IEnumerable<Buff> buffs, Action<bool,int,int> callback)
		{
			FoldBool(buffs, buff => buff.SpellId == null && buff.Poison, callback);
		}

		public static void FoldInvisibility(IEnumerable<Buff> buffs, Action<bool,int,int> callback)
		{
			FoldBool(buffs, buff => buff.SpellId == null && buff.Invisibility, callback);
		}

		public static void FoldSupersize(IEnumerable<Buff> buffs, Action<bool,int,int> callback)
		{
			FoldBool(buffs, buff => buff.SpellId == null && buff.Supersize, callback);
		}
		
		public static void FoldFreeze(IEnumerable<Buff> buffs, Action<bool,int,int> callback)
		{
			FoldBool(buffs, buff => buff.SpellId == null && buff.Freeze, callback);
		}

		public static void FoldRevivalRage(IEnumerable<Buff> buffs, Action<bool,int,int> callback)
		{
			FoldBool(buffs, buff => buff.SpellId == null && buff.RevivalRage, callback);
		}

		public static void FoldSpell(IEnumerable<Buff> buffs, string spellId, Action<bool,int,int> callback)
		{
			// Matches on SpellId alone, whatever effect flags the buff carries.
			FoldBool(buffs, buff => buff.SpellId == spellId, callback);
		}
	}
}
