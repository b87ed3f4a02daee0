/*
 * Counters for entered, failed and completed dungeons, started and completed trait upgrades,
 * revives and energy refills.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IPlayerStats
{
    int entered_dungeons {get;}
    int failed_dungeons {get;}
    int completed_dungeons {get;}
    int started_trait_upgrades {get;}
    int completed_trait_upgrades {get;}
    int revives {get;}
    int energy_refills {get;}
}
}
