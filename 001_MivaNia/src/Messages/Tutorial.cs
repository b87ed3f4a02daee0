namespace MivaNia.Messages
{
	/// <summary>
	/// Numbers identify tutorials in saved progress, so keep them fixed and append new ones at the
	/// end.
	/// </summary>
	public enum Tutorial
	{
		swipe_to_move = 0,
		pick_up_item = 1,
		hold_to_move = 2,
		potion = 3, // include food potion but say potion
		food = 4,
		ranged1 = 5, // ranged attack with levels
		ranged2 = 6, // ranged damage as implement leavle plus dex
		ate_food_1 = 7,
		ate_food_2 = 8,
		ate_food_3 = 9,
		melee_attack = 10, // attack by stepping on them
		monster_killed = 11,
		torch = 12,
		random_generation = 13,
		chest_picked_up = 14,
		trap = 15,
		camping = 16,
	};
}
