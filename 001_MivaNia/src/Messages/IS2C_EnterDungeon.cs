/*
 * Reply pairing a dungeon description with player data.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IS2C_EnterDungeon
{
    IDungeonDescription Idungeon {get;}
    IPlayerData Iplayer {get;}
}
}
