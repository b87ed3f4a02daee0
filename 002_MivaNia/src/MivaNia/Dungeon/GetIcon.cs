namespace MivaNia.Dungeon
{
	/// <summary>
	/// Icon of a floating label spawned by GetEffects. A serialized field of GetEffectDescription and
	/// AmmoDescription, so members are only ever appended.
	/// </summary>
	public enum GetIcon
	{
		Gold,
		XP,
		HP,
		HPNegative,
		MonsterDamage,
		Energy,
		Strength,
		Agility,
		Brains,
		Ammo1,
		Arrow1,
		Arrow2,
	}
}
