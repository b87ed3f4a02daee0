/*
 * Reply carrying nothing but the player's IPlayerData.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IS2C_FacebookFriends
{
    IPlayerData Iplayer {get;}
}
}
