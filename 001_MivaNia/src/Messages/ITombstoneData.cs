/*
 * A death record: id, hero id and level, death reason, killer, int timestamp and dungeon location.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface ITombstoneData
{
    string id {get;}
    string hero_id {get;}
    int hero_level {get;}
    string death_reason {get;}
    string killed_by {get;}
    int timestamp {get;}
    IDungeonLocation Ilocation {get;}
}
}
