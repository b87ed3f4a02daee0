/*
 * Describes a gold drop: id, gold amount, int expire_at, player info and dungeon location.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IGoldDropData
{
    string id {get;}
    int gold {get;}
    int expire_at {get;}
    IPublicPlayerInfo Iplayer_info {get;}
    IDungeonLocation Ilocation {get;}
}
}
