/*
 * Reply with the player's IPlayerData and a long server_time.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IS2C_UpgradeHero
{
    IPlayerData Iplayer {get;}
    long server_time {get;}
}
}
