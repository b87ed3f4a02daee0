/*
 * Dungeon snapshot: its description and selected world map entry, the current stage index and
 * stage, the hero actor, killed monster ids, gold, tile, monster and gold totals, and the hero's
 * gold, xp and level before entering.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface ISerializableDungeon
{
    IDungeonDescription IDescription {get;}
    IWorldMapDungeon ISelectedDungeon {get;}
    int CurrentStageIndex {get;}
    ISerializableStage ICurrentStage {get;}
    ISerializableActor IHero {get;}
    IEnumerable<string> IMonstersKilled {get;}
    int GoldCollected {get;}
    int TilesExplored {get;}
    int TotalMonsterCount {get;}
    int TotalGoldCount {get;}
    int ExplorableTileCount {get;}
    int HeroGoldBeforeDungeon {get;}
    int HeroXPBeforeDungeon {get;}
    int HeroLevelBeforeDungeon {get;}
}
}
