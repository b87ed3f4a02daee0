// Stand-in for the maker's TorvaRio.UniMath library (not available): Unity-style math without Unity,
// written from the game's callers.
namespace TorvaRio.UniMath
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	public static class Mathf
	{
		public static int Abs(int value) { return System.Math.Abs(value); }
		public static int RoundToInt(float f) { return (int)System.Math.Round(f); }
		public static float Sqrt(float f) { return (float)System.Math.Sqrt(f); }
	}
}
