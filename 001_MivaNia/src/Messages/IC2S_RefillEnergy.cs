/*
 * Names a hero by string id with an integer refill cost.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IC2S_RefillEnergy
{
    string hero_id {get;}
    int refill_cost {get;}
}
}
