/*
 * Declares the read-only fields of a dungeon exit: the area, dungeon and stage numbers, the hero's
 * result and counters, and two nested sequences, equipped item placements and soul counters.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IC2S_ExitDungeon
{
    int area {get;}
    int dungeon {get;}
    int stage {get;}

    bool survived {get;}
    string hero {get;}
    int xp {get;}
    int gold {get;}
    /// <summary>
    /// Each entry pairs an IItemConfig with an EquipSlotType and a slot index.
    /// </summary>
    IEnumerable<IEquippedItemConfig> Iequipped_items {get;}
    int completed_tutorials {get;}
    string death_reason {get;}
    string killed_by {get;}
    int gems {get;}
    int completion_percentage {get;}
    int energy {get;}
    IEnumerable<ISoulCounter> Isoul_counters {get;}
    bool has_chest {get;}
    int crowns {get;}
    int revives_used {get;}
    int refills_used {get;}
}
}
