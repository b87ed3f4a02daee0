/*
 * One level table row: the level number with its xp, hp and xpdelta.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IPlayerLevelConfig
{
    int level {get;}
    int xp {get;}
    int hp {get;}
    int xpdelta {get;}
}
}
