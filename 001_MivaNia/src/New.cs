/*
 * Factory helpers for dictionaries and sets built with an explicit comparer. The Slow variants use
 * the Defaults comparer, which works for any element type through object.Equals. Dict and Set
 * require IEquatable elements and use EquatableEqualityComparer, which calls the typed Equals
 * directly. Both comparers treat null as equal only to null and hash it to zero.
 */
using System.Collections.Generic;

public static class New
{
	public static Dictionary<K, V> SlowDict<K, V>()
	{
		return new Dictionary<K, V> (Defaults<K>.EqualityComparer);
	}

	public static Dictionary<K, V> SlowDict<K, V>(IDictionary<K, V> src)
	{
		return new Dictionary<K, V> (src, Defaults<K>.EqualityComparer);
	}

	public static Dictionary<K, V> SlowDict<K, V>(int capacity)
	{
		return new Dictionary<K, V> (capacity, Defaults<K>.EqualityComparer);
	}

	public static Dictionary<K, V> Dict<K, V>() where K : System.IEquatable<K>
	{
		return new Dictionary<K, V> (new EquatableEqualityComparer<K> ());
	}

	public static Dictionary<K, V> Dict<K, V>(IDictionary<K, V> src) where K : System.IEquatable<K>
	{
		return new Dictionary<K, V> (src, new EquatableEqualityComparer<K> ());
	}

	/// <summary>
	/// Copies entries one at a time so the capacity can be preset. A key that is duplicate under
	/// the new comparer makes Add throw.
	/// </summary>
	public static Dictionary<K, V> Dict<K, V>(IDictionary<K, V> src, int capacity) where K : System.IEquatable<K>
	{
		Dictionary<K, V> dict = new Dictionary<K, V> (capacity, new EquatableEqualityComparer<K> ());
		foreach (KeyValuePair<K, V> kvp in src)
		{
			dict.Add (kvp.Key, kvp.Value);
		}
		return dict;
	}

	public static Dictionary<K, V> Dict<K, V>(int capacity) where K : System.IEquatable<K>
	{
		return new Dictionary<K, V> (capacity, new EquatableEqualityComparer<K> ());
	}

	public static HashSet<E> SlowSet<E>()
	{
		return new HashSet<E> (Defaults<E>.EqualityComparer);
	}

	public static HashSet<E> SlowSet<E>(IEnumerable<E> src)
	{
		return new HashSet<E> (src, Defaults<E>.EqualityComparer);
	}

	public static HashSet<E> Set<E>() where E : System.IEquatable<E>
	{
		return new HashSet<E> (new EquatableEqualityComparer<E> ());
	}

	/// <summary>
	/// Elements are added one at a time, and HashSet.Add silently skips duplicates.
	/// </summary>
	public static HashSet<E> Set<E>(IEnumerable<E> src) where E : System.IEquatable<E>
	{
		var set = new HashSet<E>(new EquatableEqualityComparer<E>());
		foreach(var e in src)
			set.Add(e);
		return set;
	}

	public class EquatableEqualityComparer<T> : IEqualityComparer<T>
		where T : System.IEquatable<T>
	{
		#region IEqualityComparer implementation

		/// <summary>
		/// The IEquatable constraint makes this call the typed Equals(T) rather than object.Equals.
		/// </summary>
		public bool Equals(T a, T b)
			=>
			a != null ? a.Equals(b) : b == null;

		public int GetHashCode(T a)
			=>
			a != null ? a.GetHashCode() : 0;

		#endregion
	}
}
