/*
 * Places one IItemConfig into a slot given by EquipSlotType and index.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IEquippedItemConfig
{
    IItemConfig Iitem {get;}
    EquipSlotType slot_type {get;}
    int slot_index {get;}
}
}
