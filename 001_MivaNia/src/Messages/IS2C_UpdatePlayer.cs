/*
 * Reply with player data and server_time typed int, unlike the long server_time elsewhere.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IS2C_UpdatePlayer
{
    IPlayerData Iplayer {get;}
    int server_time {get;}
}
}
