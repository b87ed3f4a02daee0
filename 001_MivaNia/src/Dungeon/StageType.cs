/*
 * Stage kinds: normal, stage complete or dungeon complete.
 */
namespace MivaNia.Dungeon {
    public enum StageType {
        Normal,
        StageComplete,
        DungeonComplete,
    }

}
