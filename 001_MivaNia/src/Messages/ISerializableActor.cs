/*
 * Snapshot of one actor for serialization: id, current and previous position, shape, heading,
 * race, name and skill, level and resource numbers, stats, five item bags, buffs, monster state,
 * tutorial progress, counters, timestamps and a chest flag. Heroes and monsters share this one
 * shape.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface ISerializableActor
{
    string Id {get;}
    ISerializablePosition IPosition {get;}
    ISerializablePosition IPrevPosition {get;}
    ISerializableShape IShape {get;}
    int Heading {get;}
    string RaceId {get;}
    string Name {get;}
    HeroSkill Skill {get;}
    int Level {get;}
    int XP {get;}
    int Gold {get;}
    int HP {get;}
    int Energy {get;}
    int RangedAmmo {get;}
    int MaxHP {get;}
    int MaxEnergy {get;}
    int Strength {get;}
    int Agility {get;}
    int Brains {get;}
    int SpellCooldown {get;}
    int SpellCooldownMax {get;}
    /// <summary>
    /// Each of the five bags is a Size plus a sequence of slots holding an item id and ticks.
    /// </summary>
    ISerializableEquippedItemBag IWeapons {get;}
    ISerializableEquippedItemBag IClothing {get;}
    ISerializableEquippedItemBag IItems {get;}
    ISerializableEquippedItemBag ISpells {get;}
    ISerializableEquippedItemBag ILoot {get;}
    bool DropWeaponsAfterDeath {get;}
    IEnumerable<ISerializableBuff> IBuffs {get;}
    ISerializableMonsterState IMonsterState {get;}
    int CompletedTutorials {get;}
    int HoldToMoveTutorialCounter {get;}
    IEnumerable<string> IActorsKilled {get;}
    int GoldCollected {get;}
    /// <summary>
    /// This and the next two timestamps are long; every other numeric member here is int.
    /// </summary>
    long LastActionPerformedAt {get;}
    long CampingStartedAt {get;}
    long LastEnergyReplenishedAt {get;}
    int RefillCount {get;}
    int TotalRefillCount {get;}
    int NextReviveCost {get;}
    int ReviveCount {get;}
    int Gems {get;}
    int TicksSinceDamagedByPoison {get;}
    bool HasChest {get;}
}
}
