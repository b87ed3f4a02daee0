/*
 * Outcomes of an attack: hit, miss, blocked or critical hit.
 */
namespace MivaNia.Dungeon
{
    public enum AttackResult
    {
        Hit,
        Miss,
        Blocked,
        CriticalHit,
    }
}
