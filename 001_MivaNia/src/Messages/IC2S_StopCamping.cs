/*
 * Carries only a race_id string, matching IC2S_StartCamping's race_id.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IC2S_StopCamping
{
    string race_id {get;}
}
}
