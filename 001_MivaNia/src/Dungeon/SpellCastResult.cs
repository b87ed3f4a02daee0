/*
 * Outcomes of a spell cast: success, failure, or deflected.
 */
namespace MivaNia.Dungeon
{
    public enum SpellCastResult
    {
        Success,
        Fail,
        Deflected,
    }
}
