/*
 * A shop offer: id, gem price and coin count.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IShopCoinItemConfig
{
    string id {get;}
    int gem_price {get;}
    int coins {get;}
}
}
