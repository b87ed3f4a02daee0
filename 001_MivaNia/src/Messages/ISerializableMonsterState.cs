/*
 * Snapshot of monster behaviour: action state, tick counters, remembered positions, target ids for
 * attack, flee and pick-up, roam and blind attack data, loot ids, player info, tombstone and
 * generation data.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface ISerializableMonsterState
{
    MonsterActionState ActionState {get;}
    ISerializablePosition ILastHeroSeenPosition {get;}
    int TicksSinceLastSeenHero {get;}
    /// <summary>
    /// Actors and items are referenced here by string id, not by nested snapshots.
    /// </summary>
    string LastAttackedByActorId {get;}
    int TicksSinceUnderAttack {get;}
    ISerializablePosition ILastAttackedFromPosition {get;}
    string AttackTargetActorId {get;}
    ISerializablePosition IAttackTargetLastSeenPosition {get;}
    string FleeTargetActorId {get;}
    string FleeTargetItemId {get;}
    ISerializablePosition IFleePosition {get;}
    int TicksSinceActionStateChanged {get;}
    int TicksSincePerformedAttack {get;}
    int TicksSinceUnderAttackFromHero {get;}
    int KeepStateTicks {get;}
    ISerializablePosition IRoamTarget {get;}
    int RoamTankDir {get;}
    string PickUpTargetItemId {get;}
    int TicksSinceRanOutOfAmmo {get;}
    IEnumerable<string> ILootItems {get;}
    IPublicPlayerInfo IPlayerInfo {get;}
    /// <summary>
    /// The same IPublicPlayerInfo and ITombstoneData pair that IMonsterConfig declares.
    /// </summary>
    ITombstoneData ITombstoneData {get;}
    int AttackBlindTargetDir {get;}
    bool AttackBlindDidTargetActor {get;}
    int TicksSinceLastGeneration {get;}
    string GeneratedBy {get;}
}
}
