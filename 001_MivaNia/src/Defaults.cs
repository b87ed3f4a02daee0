/*
 * Gives any T a comparer that calls the first value's Equals, treats null as equal only to null,
 * and hashes null to zero.
 */
using System.Collections.Generic;

public static class Defaults<T>
{
	public static IEqualityComparer<T> EqualityComparer
	{
		get { return new ObjectEqualityComparer (); }
	}

	private class ObjectEqualityComparer : IEqualityComparer<T>
	{
		#region IEqualityComparer implementation

		public bool Equals(T a, T b)
			=>
			a != null ? a.Equals(b) : b == null;

		public int GetHashCode(T a)
			=>
			a != null ? a.GetHashCode() : 0;

		#endregion
	}
}
