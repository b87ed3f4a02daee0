// Stand-in for the Unity side of the maker's TorvaRio libraries (DbgUnity, IntVec2.normalized as a Unity vector); the conversions live in UnityEngine.Vector2.
using TorvaRio.Math;

namespace TorvaRio.Debug
{
	public static class DbgUnity
	{
		/// <summary>There is no Unity profiler to hand Dbg.Profile's scopes to.</summary>
		public static void InitUnityProfiler() { }
	}
}

namespace UnityEngine
{
	public static class IntVec2UnityExt
	{
		extension(IntVec2 v)
		{
			public Vector2 normalized { get { return ((Vector2)v).normalized; } }
		}
	}
}
