using System;
using System.Collections.Generic;

namespace MivaNia
{
	public static class ListExt
	{
		#region List

		/// <summary>
		/// Durstenfeld's version of Fisher-Yates shuffle
		/// </summary>
		public static void Shuffle<T>(this IList<T> list)
		{
			// A new Random is made on each call; callers that shuffle often can pass one to reuse
			// it.
			Shuffle(list, new System.Random());
		}

		public static void Shuffle<T>(this IList<T> list, System.Random rnd)
		{
			// To shuffle an array a of n elements (indices 0..n-1):
			// for i from n − 1 downto 1 do
			// j := random integer with 0 ≤ j ≤ i
			// exchange a[j] and a[i]

			int i ;
			int j ;
			T tmp ;

			i = list.Count ;
			// Lists of 0 or 1 items are left unchanged. Next(i + 1) returns 0..i inclusive, so an
			// item may stay where it is.
			while (i > 1)
			{
				i--;

				j = rnd.Next(i + 1) ;
				tmp = list[j] ;

				list[j] = list[i] ;
				list[i] = tmp ;
			}
		}

		#endregion
	}
}
