/*
 * A friend entry: network id, name and a player_id string.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface ISocialNetworkFriend
{
    string id {get;}
    string name {get;}
    string player_id {get;}
}
}
