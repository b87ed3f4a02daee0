/*
 * Reply whose single member is the player's IPlayerData.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IS2C_Revive
{
    IPlayerData Iplayer {get;}
}
}
