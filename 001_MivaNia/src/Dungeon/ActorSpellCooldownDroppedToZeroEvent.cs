using MivaNia.Dungeon;

namespace MivaNia.Dungeon
{
	// this event is needed by monsters
	public class ActorSpellCooldownDroppedToZeroEvent : ActionEvent {}
}
