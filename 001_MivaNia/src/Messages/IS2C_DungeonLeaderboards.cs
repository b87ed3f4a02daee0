/*
 * Reply holding a sequence of IDungeonLeaderboard, each with a location.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IS2C_DungeonLeaderboards
{
    IEnumerable<IDungeonLeaderboard> Ileaderboards {get;}
}
}
