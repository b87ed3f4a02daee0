/*
 * Names a hero by string id with an integer gem price.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IC2S_UnlockHero
{
    string hero_id {get;}
    int gem_price {get;}
}
}
