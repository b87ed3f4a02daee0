namespace MivaNia.Dungeon
{
    /// <summary>
    /// Ways an actor can die.
    /// </summary>
    public enum ActorDeathType
    {
        MeleeAttack,
        RangedAttack,
        ThrownItem,
        AppliedItem,
        Bomb,
        Poison,
        PoisonSmoke,
		OutOfEnergy,
        Trap,
        Suicide,
        Spell, // can be fatal if actor is wrecked and knocked out
    }
}
