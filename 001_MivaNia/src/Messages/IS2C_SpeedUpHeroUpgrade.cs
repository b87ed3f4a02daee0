/*
 * Reply with player data, a success flag, gems spent and long server time.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IS2C_SpeedUpHeroUpgrade
{
    IPlayerData Iplayer {get;}
    bool success {get;}
    int gems_spent {get;}
    long server_time {get;}
}
}
