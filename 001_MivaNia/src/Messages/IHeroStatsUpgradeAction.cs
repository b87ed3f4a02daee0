/*
 * Pairs a hero id with the LevelUpTrait to raise.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IHeroStatsUpgradeAction
{
    string id {get;}
    LevelUpTrait trait {get;}
}
}
