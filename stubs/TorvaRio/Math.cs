// Stand-in for the maker's TorvaRio.Math library (not available): integer grid vectors and rectangles
// and a binary heap, written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace TorvaRio.Math
{
	public struct IntVec2 : IEquatable<IntVec2>
	{
		public readonly int x;
		public readonly int y;

		public IntVec2(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public static IntVec2 zero { get { return new IntVec2(0, 0); } }
		public static IntVec2 one { get { return new IntVec2(1, 1); } }

		public int sqrMagnitude { get { return x * x + y * y; } }

		public static IntVec2 operator +(IntVec2 a, IntVec2 b) { return new IntVec2(a.x + b.x, a.y + b.y); }
		public static IntVec2 operator -(IntVec2 a, IntVec2 b) { return new IntVec2(a.x - b.x, a.y - b.y); }
		public static IntVec2 operator *(int d, IntVec2 a) { return new IntVec2(d * a.x, d * a.y); }
		public static bool operator ==(IntVec2 a, IntVec2 b) { return a.x == b.x && a.y == b.y; }
		public static bool operator !=(IntVec2 a, IntVec2 b) { return !(a == b); }

		public bool Equals(IntVec2 other) { return this == other; }
		public override bool Equals(object obj) { return obj is IntVec2 && Equals((IntVec2)obj); }
		public override int GetHashCode() { return x * 73856093 ^ y * 19349663; }
		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	public static class IntVecExt
	{
		public static IntVec2 Min(IntVec2 a, IntVec2 b) { return new IntVec2(System.Math.Min(a.x, b.x), System.Math.Min(a.y, b.y)); }
		public static IntVec2 Max(IntVec2 a, IntVec2 b) { return new IntVec2(System.Math.Max(a.x, b.x), System.Math.Max(a.y, b.y)); }
	}

	/// <summary>Cells from Min (inclusive) over Size; enumerates row by row.</summary>
	public struct IntRect : IEnumerable<IntVec2>
	{
		public IntVec2 Min { get; private set; }
		public IntVec2 Size { get; private set; }
		public IntVec2 ExclMax { get { return Min + Size; } }
		public IntVec2 InclMax { get { return Min + Size - IntVec2.one; } }

		public static IntRect MinSize(IntVec2 min, IntVec2 size) { return new IntRect { Min = min, Size = size }; }
		public static IntRect MinExclMax(IntVec2 min, IntVec2 exclMax) { return MinSize(min, exclMax - min); }
		public static IntRect MinInclMax(IntVec2 min, IntVec2 inclMax) { return MinSize(min, inclMax - min + IntVec2.one); }

		public IntRect Intersection(IntRect other)
		{
			IntVec2 min = IntVecExt.Max(Min, other.Min);
			IntVec2 max = IntVecExt.Min(ExclMax, other.ExclMax);
			return MinExclMax(min, IntVecExt.Max(min, max));
		}

		public bool Intersects(IntRect other)
		{
			IntRect i = Intersection(other);
			return i.Size.x > 0 && i.Size.y > 0;
		}

		public IEnumerator<IntVec2> GetEnumerator()
		{
			for (int y = Min.y; y < Min.y + Size.y; y++)
				for (int x = Min.x; x < Min.x + Size.x; x++)
					yield return new IntVec2(x, y);
		}

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		public override string ToString() { return "[" + Min + " size " + Size + "]"; }
	}

	/// <summary>Min-heap under the comparer: RemoveRoot gives the smallest item.</summary>
	public class BinaryHeap<T>
	{
		private readonly List<T> items = new List<T>();
		private readonly IComparer<T> comparer;

		public BinaryHeap(IComparer<T> comparer) { this.comparer = comparer; }

		public int Count { get { return items.Count; } }

		public void Clear() { items.Clear(); }

		public void Insert(T item)
		{
			items.Add(item);
			int i = items.Count - 1;
			while (i > 0) {
				int parent = (i - 1) / 2;
				if (comparer.Compare(items[i], items[parent]) >= 0) break;
				Swap(i, parent);
				i = parent;
			}
		}

		public T RemoveRoot()
		{
			if (items.Count == 0) throw new InvalidOperationException("heap is empty");
			T root = items[0];
			int last = items.Count - 1;
			items[0] = items[last];
			items.RemoveAt(last);
			int i = 0;
			while (true) {
				int l = 2 * i + 1, r = l + 1, smallest = i;
				if (l < items.Count && comparer.Compare(items[l], items[smallest]) < 0) smallest = l;
				if (r < items.Count && comparer.Compare(items[r], items[smallest]) < 0) smallest = r;
				if (smallest == i) break;
				Swap(i, smallest);
				i = smallest;
			}
			return root;
		}

		private void Swap(int a, int b) { T t = items[a]; items[a] = items[b]; items[b] = t; }
	}
}
