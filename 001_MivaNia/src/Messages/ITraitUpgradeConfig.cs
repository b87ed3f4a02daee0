/*
 * A table row keyed by level, giving minutes, gems and gold.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface ITraitUpgradeConfig
{
    int level {get;}
    int minutes {get;}
    int gems {get;}
    int gold {get;}
}
}
