/*
 * Reply bundling player data together with world map data.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IS2C_DonateEnergy
{
    IPlayerData Iplayer {get;}
    IWorldMapData Iworld_map {get;}
}
}
