/*
 * Public view of a player: id and name, gc and fb ids and names, and location data.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IPublicPlayerInfo
{
    string id {get;}
    string name {get;}
    string gc_id {get;}
    string gc_name {get;}
    string fb_id {get;}
    string fb_name {get;}
    IPlayerLocationData Ilocation {get;}
}
}
