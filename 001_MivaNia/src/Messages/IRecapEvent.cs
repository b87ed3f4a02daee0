/*
 * An event with a long creation time, RecapEventType, player id, ghost data and player info.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IRecapEvent
{
    long created_at {get;}
    RecapEventType event_type {get;}
    string player_id {get;}
    IGhostData Ighost {get;}
    IPublicPlayerInfo Iplayer_info {get;}
}
}
