/*
 * Pairs a long camping_started_at value with a race_id string.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IC2S_StartCamping
{
    long camping_started_at {get;}
    string race_id {get;}
}
}
