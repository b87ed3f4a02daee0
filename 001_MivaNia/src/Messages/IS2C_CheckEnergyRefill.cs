/*
 * Reply holding an energy_refilled flag and one IRecapEvent.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IS2C_CheckEnergyRefill
{
    bool energy_refilled {get;}
    IRecapEvent Irecap_event {get;}
}
}
