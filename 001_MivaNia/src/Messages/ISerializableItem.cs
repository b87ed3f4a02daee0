/*
 * One item instance on a stage: id, position, item id, ammo, hp, two weights, gold, ticks,
 * gone-off flag, prop reward id.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface ISerializableItem
{
    string Id {get;}
    ISerializablePosition IPosition {get;}
    string ItemId {get;}
    int Ammo {get;}
    int HP {get;}
    int Weight {get;}
    int WeightForMonster {get;}
    int Gold {get;}
    int Ticks {get;}
    bool HasGoneOff {get;}
    string PropRewardItemId {get;}
}
}
