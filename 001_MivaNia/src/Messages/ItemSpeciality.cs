namespace MivaNia.Messages
{
	/// <summary>
	/// Numbers are stored in item config and must not be renumbered; 15 is unused, so any new
	/// member must not silently reuse a value that old data may hold.
	/// </summary>
	public enum ItemSpeciality
	{
		none = 0,
		bomb = 1, // attack all monsters in a room lit by the torch.
		smokebomb = 2, // blind all monsters in a room lit by torch for level turns - 1 (out of shocked).
		compass = 3, // point you towards the dungeon exit.
		torch = 4, // lights a room in the dungeon for a max of 3 turns, then goes out.
		/// <summary>
		/// burned_torch keeps its own value apart from torch, so code switching on torch alone will
		/// not match it.
		/// </summary>
		burned_torch = 5, // lights a room in the dungeon for a max of 3 turns, then goes out.
		map = 6, // shows you all the rooms that exist in visited corridors
		confusion = 7, // causes monsters to fight each other when friends.
		key = 8, // unlocks a level locked door as high as the key of that color is, will stop the quest if monster
		lockpick = 9, // increases the attack of the hero by + .1 to unlock doors, needs to make 7 out of 10 rolls before
		poison = 10, // attacks an adjacent monster
		findsecret = 11, // turns on visible display on tiletype for 10 turns.
		freezebomb = 12, // attack all monsters lit by torches. shocks all monsters
		dig = 13, // makes a shortcut to the exit in a stage
		sacrifice = 14, // can use on friends to replenish energy
		/// <summary>
		/// find_secret (16) is a separate member from findsecret (11); both numbers may appear in
		/// data, so neither can be removed or merged without migrating stored items.
		/// </summary>
		find_secret = 16, // turns on secret finding gloves which will change the squares on secret doors
		tunnel = 17, // moves forward in the direction the player moves for a set amount of turns until hitting something larger or its HP runs out
		teleport_random = 18, // move hero to a random location in the dungeon
		invisibility = 19, // hero becomes invisible to monsters but displayed if attacked for a certain number of turns
		grow = 20, // increase player to full-height for magic-points seconds
		snuff = 21, // puts out torches making room dark as you pass through such that all monsters have torches.
		teleport_smart = 22, // move hero to a new location not directly seen and out of monsters vision at least 5 tiles away
		repulsiveness = 23, // monster has -2 chance to find player via dead-zone
		monster_shuffle = 24, // changes all monster locations currently visible to you in the dungeon
		fireball = 25, // shoots a projectile weapon in the direction of the hero until it hits something nontransparent or a monster
		smokebomb_unholy = 26, // like smokebomb but will reroll every tick to stay lit
	};
}
