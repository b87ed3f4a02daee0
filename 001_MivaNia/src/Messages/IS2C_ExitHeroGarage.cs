/*
 * Reply with a success flag, player data and world map data.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IS2C_ExitHeroGarage
{
    bool success {get;}
    IPlayerData Iplayer {get;}
    IWorldMapData Iworld_map {get;}
}
}
