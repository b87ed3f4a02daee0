/*
 * Wraps one IHeroStatsUpgradeAction, which pairs a hero id with a LevelUpTrait.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IC2S_UpgradeHero
{
    IHeroStatsUpgradeAction Iaction {get;}
}
}
