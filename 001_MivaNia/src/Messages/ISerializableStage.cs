/*
 * Stage snapshot: depth, map, actors, items, a Visibility byte array, smoke effects, an item id
 * counter, doors, monster, tile and gold totals, and a finished flag.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface ISerializableStage
{
    int DepthInDungeon {get;}
    ISerializableMap IMap {get;}
    IEnumerable<ISerializableActor> IActors {get;}
    IEnumerable<ISerializableItem> IItems {get;}
    byte[] Visibility {get;}
    IEnumerable<ISerializableSmokeEffect> ISmokeEffects {get;}
    int ItemIdCounter {get;}
    IEnumerable<ISerializableDoor> IDoors {get;}
    int TotalMonsterCount {get;}
    int ExplorableTileCount {get;}
    int TotalGoldCount {get;}
    bool IsFinished {get;}
}
}
