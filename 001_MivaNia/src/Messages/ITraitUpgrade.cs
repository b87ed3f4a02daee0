/*
 * A trait upgrade: its LevelUpTrait, int complete_at, and gem and gold costs.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface ITraitUpgrade
{
    LevelUpTrait trait {get;}
    int complete_at {get;}
    int gem_cost {get;}
    int gold_cost {get;}
}
}
