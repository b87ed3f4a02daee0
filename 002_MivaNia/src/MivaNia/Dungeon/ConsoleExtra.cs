namespace MivaNia.Dungeon
{
	/// <summary>
	/// Kind of the icon-and-number extra a console line carries (ConsoleItem picks icon and text by
	/// it). Also a serialized field of AmmoDescription, so members are only ever appended.
	/// </summary>
	public enum ConsoleExtra
	{
		Gold,
		XP,
		HP,
		DamageToHero,
		DamageFromHero,
		DamageFromMonster,
		Energy,
		Ammo1,
		Arrow1,
		Arrow2,
		Syrup,
		Strength,
		Agility,
		Brains,
	}
}
