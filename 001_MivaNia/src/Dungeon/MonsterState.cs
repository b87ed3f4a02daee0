/*
 * MonsterState holds one monster's AI memory: action state, timers counted in ticks, remembered
 * positions, target and item ids, loot, and generation data. Restore builds a new instance from
 * any ISerializableMonsterState, and the explicit interface members hand the same fields back.
 * Positions travel as ISerializablePosition and directions as int in both directions. Public
 * fields are read and written directly; the interface view is read-only.
 */
using System.Collections.Generic;
using MivaNia.Messages;
using TorvaRio.Math;

namespace MivaNia.Dungeon
{
    public class MonsterState : ISerializableMonsterState
    {
        public MonsterActionState ActionState;
        public IntVec2 LastHeroSeenPosition = IntVec2.zero;
        /// <summary>
        /// The TicksSince counters named with 9999 start at that value in a new instance, while
        /// TicksSinceActionStateChanged and TicksSinceLastGeneration start at 0. Restore overwrites
        /// all of them.
        /// </summary>
        public int TicksSinceLastSeenHero = 9999;
        /// <summary>
        /// Actor and item references are kept as string ids, not object references, so they pass
        /// through the serializable interface unchanged.
        /// </summary>
        public string LastAttackedByActorId;
        public int TicksSinceUnderAttack = 9999;
        public IntVec2 LastAttackedFromPosition = IntVec2.zero;
        public int TicksSinceUnderAttackFromHero = 9999;
        public string AttackTargetActorId;
        public IntVec2 AttackTargetLastSeenPosition = IntVec2.zero;
        public string FleeTargetActorId;
        public string FleeTargetItemId;
        public IntVec2 FleePosition = IntVec2.zero;
        public int TicksSinceActionStateChanged;
        public int TicksSincePerformedAttack = 9999;
        /// <summary>
        /// KeepStateTicks is plain data here; this class neither counts it down nor reads it.
        /// </summary>
        public int KeepStateTicks;
        public IntVec2 RoamTarget = IntVec2.zero;
        /// <summary>
        /// Direction value 0 is the default; Restore and the interface move it as an int.
        /// </summary>
        public Direction RoamTankDir = 0;
        public string PickUpTargetItemId;
        public int TicksSinceRanOutOfAmmo = 9999;
        /// <summary>
        /// Starts as an empty list, never null, so callers can add loot without a check.
        /// </summary>
        public List<string> LootItems = new List<string>();

        /// <summary>
        /// Restore copies these two references as given; it does not build new objects for them.
        /// </summary>
        public IPublicPlayerInfo PlayerInfo;
        public ITombstoneData TombstoneData;

        /// <summary>
        /// Saved and restored by value cast like RoamTankDir.
        /// </summary>
        public Direction AttackBlindTargetDir;
        public bool AttackBlindDidTargetActor;

        public int TicksSinceLastGeneration;
        public string GeneratedBy;

        /// <summary>
        /// Every field is copied from src into a new instance. Each position property of src must
        /// be non-null, since its X and Y are read directly. ILootItems must be enumerable, or the
        /// foreach throws.
        /// </summary>
        public static MonsterState Restore(IGameConfig gameConfig, ISerializableMonsterState src)
        {
            MonsterState dst = new MonsterState();

            dst.ActionState = src.ActionState;
            // Positions are rebuilt as new IntVec2 from X and Y, so the result does not share
            // position objects with src.
            dst.LastHeroSeenPosition = new IntVec2(src.ILastHeroSeenPosition.X, src.ILastHeroSeenPosition.Y);
            dst.TicksSinceLastSeenHero = src.TicksSinceLastSeenHero;
            dst.LastAttackedByActorId = src.LastAttackedByActorId;
            dst.TicksSinceUnderAttack = src.TicksSinceUnderAttack;
            dst.LastAttackedFromPosition = new IntVec2(src.ILastAttackedFromPosition.X, src.ILastAttackedFromPosition.Y);
            dst.TicksSinceUnderAttackFromHero = src.TicksSinceUnderAttackFromHero;
            dst.AttackTargetActorId = src.AttackTargetActorId;
            dst.AttackTargetLastSeenPosition = new IntVec2(src.IAttackTargetLastSeenPosition.X, src.IAttackTargetLastSeenPosition.Y);
            dst.FleeTargetActorId = src.FleeTargetActorId;
            dst.FleeTargetItemId = src.FleeTargetItemId;
            dst.FleePosition = new IntVec2(src.IFleePosition.X, src.IFleePosition.Y);
            dst.TicksSinceActionStateChanged = src.TicksSinceActionStateChanged;
            dst.TicksSincePerformedAttack = src.TicksSincePerformedAttack;
            dst.KeepStateTicks = src.KeepStateTicks;
            dst.RoamTarget = new IntVec2(src.IRoamTarget.X, src.IRoamTarget.Y);
            // The int is cast to Direction with no range check, so any stored integer is accepted.
            dst.RoamTankDir = (Direction)src.RoamTankDir;
            dst.PickUpTargetItemId = src.PickUpTargetItemId;
            dst.TicksSinceRanOutOfAmmo = src.TicksSinceRanOutOfAmmo;
            // A fresh list is filled element by element, so later changes to dst.LootItems do not
            // change what src enumerates.
            dst.LootItems = new List<string>();
            dst.PlayerInfo = src.IPlayerInfo;
            dst.TombstoneData = src.ITombstoneData;
            foreach (var item in src.ILootItems)
            {
                dst.LootItems.Add(item);
            }
            dst.AttackBlindTargetDir = (Direction)src.AttackBlindTargetDir;
            dst.AttackBlindDidTargetActor = src.AttackBlindDidTargetActor;
            dst.TicksSinceLastGeneration = src.TicksSinceLastGeneration;
            dst.GeneratedBy = src.GeneratedBy;

            return dst;
        }

        /// <summary>
        /// Explicit interface members are visible only through ISerializableMonsterState. This lets
        /// the public fields and the interface properties share names.
        /// </summary>
        MonsterActionState ISerializableMonsterState.ActionState { get { return this.ActionState; } }
        /// <summary>
        /// Each position is converted by a cast to SerializablePosition when read.
        /// </summary>
        ISerializablePosition ISerializableMonsterState.ILastHeroSeenPosition { get { return (SerializablePosition)LastHeroSeenPosition; } }
        int ISerializableMonsterState.TicksSinceLastSeenHero { get { return TicksSinceLastSeenHero; } }
        string ISerializableMonsterState.LastAttackedByActorId { get { return LastAttackedByActorId; } }
        int ISerializableMonsterState.TicksSinceUnderAttack { get { return TicksSinceUnderAttack; } }
        ISerializablePosition ISerializableMonsterState.ILastAttackedFromPosition { get { return (SerializablePosition)LastAttackedFromPosition; } }
        int ISerializableMonsterState.TicksSinceUnderAttackFromHero { get { return TicksSinceUnderAttackFromHero; } }
        string ISerializableMonsterState.AttackTargetActorId { get { return AttackTargetActorId; } }
        ISerializablePosition ISerializableMonsterState.IAttackTargetLastSeenPosition { get { return (SerializablePosition)AttackTargetLastSeenPosition; } }
        string ISerializableMonsterState.FleeTargetActorId { get { return FleeTargetActorId; } }
        string ISerializableMonsterState.FleeTargetItemId { get { return FleeTargetItemId; } }
        ISerializablePosition ISerializableMonsterState.IFleePosition { get { return (SerializablePosition)FleePosition; } }
        int ISerializableMonsterState.TicksSinceActionStateChanged { get { return TicksSinceActionStateChanged; } }
        int ISerializableMonsterState.TicksSincePerformedAttack { get { return TicksSincePerformedAttack; } }
        int ISerializableMonsterState.KeepStateTicks { get { return KeepStateTicks; } }
        ISerializablePosition ISerializableMonsterState.IRoamTarget { get { return (SerializablePosition)RoamTarget; } }
        int ISerializableMonsterState.RoamTankDir { get { return (int)RoamTankDir; } }
        string ISerializableMonsterState.PickUpTargetItemId { get { return PickUpTargetItemId; } }
        int ISerializableMonsterState.TicksSinceRanOutOfAmmo { get { return TicksSinceRanOutOfAmmo; } }
        /// <summary>
        /// Returns the live LootItems list, not a copy, so enumerating it while the list changes
        /// can throw.
        /// </summary>
        IEnumerable<string> ISerializableMonsterState.ILootItems { get { return LootItems; } }
        IPublicPlayerInfo ISerializableMonsterState.IPlayerInfo { get { return this.PlayerInfo; } }
        ITombstoneData ISerializableMonsterState.ITombstoneData { get { return this.TombstoneData; } }
        int ISerializableMonsterState.AttackBlindTargetDir { get { return (int)this.AttackBlindTargetDir; } }
        bool ISerializableMonsterState.AttackBlindDidTargetActor { get { return this.AttackBlindDidTargetActor; } }
        int ISerializableMonsterState.TicksSinceLastGeneration { get { return TicksSinceLastGeneration; } }
        string ISerializableMonsterState.GeneratedBy { get { return GeneratedBy; } }
    }
}
