/*
 * Bundles game configuration: a hash string, one IVariableConfig, and sequences of player level,
 * hero, item, monster, localization, trait upgrade, soul circle and shop coin item configs.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IGameConfig
{
    string hash {get;}
    IEnumerable<IPlayerLevelConfig> Ilevels {get;}
    IEnumerable<IHeroConfig> Iheros {get;}
    IEnumerable<IItemConfig> Iitems {get;}
    IEnumerable<IMonsterConfig> Imonsters {get;}
    IEnumerable<IL10NConfig> Ilocalizations {get;}
    IVariableConfig Ivariables {get;}
    IEnumerable<ITraitUpgradeConfig> Itrait_upgrades {get;}
    IEnumerable<ISoulCircleConfig> Isoul_circles {get;}
    IEnumerable<IShopCoinItemConfig> Ishop_coin_items {get;}
}
}
