/*
 * Event payloads for turn start, camping start and stop, and energy replenishment, with optional
 * extra fields.
 */
using MivaNia.Dungeon;

namespace MivaNia.Dungeon
{
	public class ActorTurnInitedEvent : ActionEvent {}
	public class ActorStartedCampingEvent : ActionEvent {}
	public class ActorStoppedCampingEvent : ActionEvent
	{
		public bool didSpeedUp;
		public int speedUpGemPrice;
	}
	public class ActorEnergyReplenishedEvent : ActionEvent
	{
		public int prevEnergy;
	}
}
