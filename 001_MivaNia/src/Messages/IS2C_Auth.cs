/*
 * Reply carrying a success flag, session id, player data, game config, long server time, world
 * map, recap events and a version upgrade url string.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IS2C_Auth
{
    bool success {get;}
    string session_id {get;}
    IPlayerData Iplayer {get;}
    IGameConfig Iconfig {get;}
    long server_time {get;}
    IWorldMapData Iworld_map {get;}
    IEnumerable<IRecapEvent> Irecap_events {get;}
    string version_upgrade_url {get;}
}
}
