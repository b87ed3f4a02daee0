/*
 * One equip change for a hero id: placements to unequip, placements to equip, and seen item
 * strings.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IHeroEquipAction
{
    string id {get;}
    IEnumerable<IEquippedItemConfig> Iunequip {get;}
    IEnumerable<IEquippedItemConfig> Iequip {get;}
    IEnumerable<string> Iseen {get;}
}
}
