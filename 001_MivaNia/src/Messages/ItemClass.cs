namespace MivaNia.Messages
{
	/// <summary>
	/// Explicit values are fixed so serialized item data keeps its meaning; reordering or
	/// renumbering members would misread stored configs.
	/// </summary>
	public enum ItemClass
	{
		weapon = 0, // usable in one hand for attack on an monster by stepping on them
		clothing = 1, // equip to player to see/change
		magic = 2, // used in one hand to  caste a spell
		item = 3, // usable in one hand for multiple actions
		food = 4, // consomable deposited into repected item location ie right pocket
		gold = 5, // added to gold amount
		prop = 6, // can be a visible currency in stage, maybe forced item or powerup
		trap = 7, // use time = level to avoid based on dex, but is fight like a monster
		chest = 8, // treasure levels 1-6
	};
}
