/*
 * A camping flag plus three IDungeonLocation values: current, last visited and last finished.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IPlayerLocationData
{
    bool camping {get;}
    IDungeonLocation Icurrent_dungeon {get;}
    IDungeonLocation Ilast_dungeon_visited {get;}
    IDungeonLocation Ilast_dungeon_finished {get;}
}
}
