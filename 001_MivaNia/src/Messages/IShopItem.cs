/*
 * Pairs an item id with a count.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IShopItem
{
    string item_id {get;}
    int count {get;}
}
}
