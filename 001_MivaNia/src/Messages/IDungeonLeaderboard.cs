/*
 * Ties one IDungeonLocation to a sequence of leaderboard entries.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IDungeonLeaderboard
{
    IDungeonLocation Ilocation {get;}
    IEnumerable<IDungeonLeaderboardEntry> Ientries {get;}
}
}
