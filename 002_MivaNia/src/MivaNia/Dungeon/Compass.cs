/*
 * Rotates the arrow about Z to point from the hero's cell toward the stairs, and leaves it
 * unchanged when both share a cell, since the direction would be zero.
 */
using UnityEngine;
using TorvaRio.Math;

namespace MivaNia.Dungeon
{
	public class Compass : MonoBehaviour
	{
		public Transform compassArrow;

		public void Refresh (IntVec2 heroPos, IntVec2 stairPos)
		{
			var dir = stairPos - heroPos;
			if (dir != IntVec2.zero) {
				compassArrow.eulerAngles = new Vector3 (0, 0, Mathf.Atan2 (dir.y, dir.x) * Mathf.Rad2Deg);
			}
		}
	}
}
