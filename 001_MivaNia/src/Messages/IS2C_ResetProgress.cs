/*
 * Reply with a success flag and the player's IPlayerData.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IS2C_ResetProgress
{
    bool success {get;}
    IPlayerData Iplayer {get;}
}
}
