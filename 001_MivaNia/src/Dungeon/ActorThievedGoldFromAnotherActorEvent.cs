/*
 * Event payload carrying an integer amount and a target actor.
 */
using MivaNia.Dungeon;

namespace MivaNia.Dungeon
{
	public class ActorThievedGoldFromAnotherActorEvent : ActionEvent
	{
		public int amount;
		public Actor tgtActor;
	}
}
