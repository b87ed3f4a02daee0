/*
 * Combines a ghost id with its dungeon location, player info, hero progress and tombstone.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IGhostData
{
    string id {get;}
    IDungeonLocation Ilocation {get;}
    IPublicPlayerInfo Iplayer_info {get;}
    IHeroProgress Ihero {get;}
    ITombstoneData Itombstone {get;}
}
}
