/*
 * Pairs public player info with that player's completion percentage.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IDungeonLeaderboardEntry
{
    IPublicPlayerInfo Iplayer_info {get;}
    int completion_percentage {get;}
}
}
