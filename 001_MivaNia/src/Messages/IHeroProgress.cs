/*
 * Snapshot of one hero: id, level, xp, stats, backpack size, equipped items, an ITraitUpgrade,
 * energy with its timestamps, and a locked flag.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IHeroProgress
{
    string id {get;}
    int level {get;}
    int xp {get;}
    int last_stat_upgrade {get;}
    int strength {get;}
    int agility {get;}
    int brains {get;}
    int backpack_size {get;}
    IEnumerable<IEquippedItemConfig> Iequipped_items {get;}
    ITraitUpgrade Itrait_upgrade {get;}
    int energy {get;}
    /// <summary>
    /// These timestamps are int, unlike the long created_at fields in IPlayerData.
    /// </summary>
    int last_dungeon_finished_at {get;}
    int last_energy_replenished_at {get;}
    bool locked {get;}
}
}
