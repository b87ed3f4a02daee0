/*
 * Defines one item: an ItemClass and id, combat and stat numbers, weight and height classes, flags
 * such as loot, clutter, salesman, shop and chest, targeting, and an ammo type.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IItemConfig
{
    ItemClass itemclass {get;}
    string id {get;}
    bool loot {get;}
    int damage {get;}
    int armor {get;}
    int slots {get;}
    int level {get;}
    int gold {get;}
    int range {get;}
    int ammo {get;}
    bool clutter {get;}
    int hp {get;}
    int strength {get;}
    int agility {get;}
    int brains {get;}
    int duration {get;}
    int energy {get;}
    int cooldown {get;}
    int smoke {get;}
    ItemWeightClass weight {get;}
    ItemHeightClass height {get;}
    bool salesman {get;}
    bool shop {get;}
    ItemSpeciality speciality {get;}
    /// <summary>
    /// The only float member; the rest are ints, bools, strings or other declared types.
    /// </summary>
    float prevalence {get;}
    int effect_range {get;}
    ItemTarget target {get;}
    bool prop_reward {get;}
    bool chest {get;}
    AmmoType ammo_type {get;}
}
}
