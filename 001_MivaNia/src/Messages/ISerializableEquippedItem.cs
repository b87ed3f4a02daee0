/*
 * One slot entry: an item id and a tick count.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface ISerializableEquippedItem
{
    string Id {get;}
    int Ticks {get;}
}
}
