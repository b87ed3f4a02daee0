/*
 * Holds a bag Size and a sequence of slots, each an id and ticks.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface ISerializableEquippedItemBag
{
    int Size {get;}
    IEnumerable<ISerializableEquippedItem> ISlots {get;}
}
}
