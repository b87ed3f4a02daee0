/*
 * States of a monster's behavior, numbered 0 for Idle through 8 for Confused.
 */
namespace MivaNia.Messages
{
	public enum MonsterActionState
	{
		Idle = 0,
		Roam = 1,
		Attack = 2,
		FleeActor = 3,
		FleeItem = 4,
		FleePosition = 5,
		PickUp = 6,
		AttackBlind = 7,
		Confused = 8,
	};
}
