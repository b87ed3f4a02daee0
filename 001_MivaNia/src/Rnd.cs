/*
 * Wraps System.Random, seeded or unseeded, and adds normally distributed draws, bounded integer
 * noise around an expected value, rectangle sampling and in-place shuffles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaRio.Math;
using TorvaRio.Debug;

namespace MivaNia
{
	public class Rnd
	{
		Random rnd;

		public Rnd()
		{
			rnd = new Random();
		}

		public Rnd(int seed)
		{
			rnd = new Random(seed);
		}

		public int Next()
		{
			return rnd.Next();
		}

		public int Next(int maxValue)
		{
			return rnd.Next(maxValue);
		}

		public int Next(int minValue, int maxValue)
		{
			return rnd.Next(minValue, maxValue);
		}

		public double NextDouble()
		{
			return rnd.NextDouble();
		}

		public double NormalDouble(double variance)
		{
			// https://en.wikipedia.org/wiki/Box%E2%80%93Muller_transform
			double x = NextDouble();
			// Keeps the logarithm finite when NextDouble returns 0; the result is a standard
			// normal scaled by sqrt(variance).
			if (x < 1e-100)
			{
				x = 1e-100;
			}
			x = -2d * Math.Log(x);
			double y = NextDouble() * 2 * Math.PI;
			return Math.Sqrt(variance * x) * Math.Cos(y);
		}

		public IntVec2 NextInRect(IntRect r)
		{
			// Max is exclusive on both axes, matching Random.Next.
			return new IntVec2(Next(r.Min.x, r.ExclMax.x), Next(r.Min.y, r.ExclMax.y));
		}

		/// <summary>
		/// Example: expected 20 with maxDevPct 0.1 gives maxDev 2, so the result falls in 18..22.
		/// Expected 5 with 0.1 gives 0.5 &lt; 1, so it returns exactly 5.
		/// </summary>
		public int NormalIntWithMaxDevPct(int expected, double maxDevPct)
		{
			if (expected == 0)
			{
				return 0;
			}
			if (Math.Abs(expected * maxDevPct) < 1)
			{
				return expected;
			}
			int maxDev = (int)Math.Round(maxDevPct * Math.Abs(expected));
			int result = NormalIntWithMaxDev(expected, Math.Max(1, maxDev));
			// The noise never flips the sign: a positive expectation can't fall below 0, and a
			// negative one can't rise above 0.
			if (expected > 0)
			{
				return Math.Max(0, result);
			}
			else
			{
				return Math.Min(0, result);
			}
		}

		public int NormalIntWithMaxDev(int expected, int maxDev)
		{
			if (maxDev == 0)
			{
				return expected;
			}
			// 95% confidence interval = maxDev 
			double normalDouble = NormalDouble((maxDev * maxDev) / 4d);
			int normalInt = (int)Math.Round(normalDouble);
			// A draw beyond maxDev is replaced by a uniform pick in [-maxDev, maxDev], so the
			// result stays within expected ± maxDev.
			if (Math.Abs(normalInt) > maxDev)
			{
				return expected + rnd.Next(-maxDev, maxDev + 1);
			}
			return expected + normalInt;
		}

		/// <summary>
		/// Fisher–Yates: each position i takes a uniform pick from indices 0..i, giving an unbiased
		/// in-place permutation.
		/// </summary>
		public void Shuffle<T>(T[] items)
		{
			for (int i = items.Length - 1; i >= 1; --i)
			{
				int j = Next(i + 1);
				var temp = items[i];
				items[i] = items[j];
				items[j] = temp;
			}
		}

		public void Shuffle<T>(List<T> items)
		{
			for (int i = items.Count - 1; i >= 1; --i)
			{
				int j = Next(i + 1);
				var temp = items[i];
				items[i] = items[j];
				items[j] = temp;
			}
		}
	}

}
