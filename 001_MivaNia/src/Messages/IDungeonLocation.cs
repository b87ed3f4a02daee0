/*
 * Area, dungeon and stage ints, reused by leaderboards, ghosts, gold drops and tombstones.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IDungeonLocation
{
    int area {get;}
    int dungeon {get;}
    int stage {get;}
}
}
