/*
 * Event payloads holding a Buff; ActionBase.AddBuff raises BuffCreatedEvent.
 */
using MivaNia.Dungeon;

namespace MivaNia.Dungeon
{
	public class BuffCreatedEvent : ActionEvent
	{
		public Buff buff;
	}

	public class BuffExpiredEvent : ActionEvent
	{
		public Buff buff;
	}
}
