/*
 * Pairs a race id with the souls collected for it.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface ISoulCounter
{
    string race_id {get;}
    int souls_collected {get;}
}
}
