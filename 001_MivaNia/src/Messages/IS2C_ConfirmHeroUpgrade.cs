/*
 * Reply with player data, a completed flag and a long server time.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IS2C_ConfirmHeroUpgrade
{
    IPlayerData Iplayer {get;}
    bool completed {get;}
    long server_time {get;}
}
}
