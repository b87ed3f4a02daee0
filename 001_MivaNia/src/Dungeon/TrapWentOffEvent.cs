/*
 * Event payload for a trap item: whether it was avoided and the damage dealt.
 */
using MivaNia.Dungeon;

namespace MivaNia.Dungeon
{
	public class TrapWentOffEvent : ActionEvent
	{
		public Item trap;
		public bool didAvoid;
		public int damage;
	}
}
