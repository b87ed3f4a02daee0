/*
 * Runs a non-hero actor's AI as a per-turn state machine followed by an action chooser. InitTurn
 * ages the tick counters in MonsterState, lets generator monsters spawn minions, and moves
 * ActionState between Confused, FleeActor, PickUp, Attack, AttackBlind, Idle and Roam according to
 * temperament, courage and brains. GetNextAction then reads whatever state the last InitTurn left
 * and returns a skip, move, melee, shot or blind attack. Event writes attack outcomes back into
 * MonsterState so the next InitTurn can react to them. All movement checks go through a CanMoveTo
 * cache that InitTurn clears, and PathFindTowards keeps one path that it reuses across turns.
 */
using TorvaRio.Math;
using System;
using System.Collections.Generic;
using System.Linq;

using System.Diagnostics;
using MivaNia.Messages;


namespace MivaNia.Dungeon
{
    /// <summary>
    /// Combines fixed data from monsterConfig with the mutable MonsterState. Restore rebuilds
    /// stage, monsterConfig and MonsterState, while currentPath and the CanMoveTo cache always
    /// start empty on a new or restored instance.
    /// </summary>
    public class Monster : Actor
    {
        private static TorvaRio.Debug.ILogger _log;
        /// <summary>
        /// The logger is created on first use and then shared by every Monster. Inside this getter
        /// GetCurrentMethod's declaring type is Monster, so the logger is named after this class.
        /// </summary>
        private static TorvaRio.Debug.ILogger log { get { return _log ?? (_log = TorvaRio.Debug.Dbg.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name)); } }

        protected Stage stage;
        protected MivaNia.Messages.IMonsterConfig monsterConfig;
        /// <summary>
        /// Holds the cells of the path PathFindTowards is following. After trimming, element 0 is
        /// the next cell to step into, so the list never keeps cells the monster has already
        /// passed.
        /// </summary>
        private List<IntVec2> currentPath = new List<IntVec2>();
        /// <summary>
        /// Every random choice goes through the stage's Rnd, so monster decisions draw from the
        /// same random sequence as the rest of the stage.
        /// </summary>
        private Rnd rnd { get { return stage.Rnd; } }

        /// <summary>
        /// Clamps the footprint to at least 1x1, so a config size of 0 still gives a one-cell
        /// shape, and copies strength, agility, brains and hp from the config into the base actor.
        /// </summary>
        public Monster(MivaNia.Messages.IMonsterConfig monsterConfig, Stage stage
            , string id, IntVec2 pos, IEnumerable<string> loot, bool dropWeaponsAfterDeath = false, string generatedBy = null)
            : base(id, pos, MivaNia.Dungeon.Shape.Rectangle(Math.Max(1, monsterConfig.size_x), Math.Max(1, monsterConfig.size_y))
                  , monsterConfig.id, MivaNia.Messages.HeroSkill.none
                  , monsterConfig.strength, monsterConfig.agility, monsterConfig.brains, monsterConfig.hp, 0, 0)
        {
            this.monsterConfig = monsterConfig;

            this.stage = stage;

            this.Level = monsterConfig.mlevel;

            // The loot enumerable is read twice, once here and once for InitLoot. It must
            // therefore yield the same items on both passes, or MonsterState and Loot will
            // disagree.
            this.MonsterState = new MonsterState(){
                LootItems = loot.ToList()
                , PlayerInfo = monsterConfig.Iplayer_info
                , GeneratedBy = generatedBy
            };

            this.InitLoot(stage, loot.ToArray());
            this.DropWeaponsAfterDeath = dropWeaponsAfterDeath;

            // The first configured weapon goes to slot 0 and the second to slot 1. An id that
            // cannot be found is only logged, and construction continues without that weapon.
            if (!string.IsNullOrEmpty(monsterConfig.weapon1))
            {
                var itemCfg = MivaNia.GameConfigHelper.FindItem(stage.GameConfig, monsterConfig.weapon1);
                if(itemCfg == null)
                {
                    log.Error("Invalid weapon: "+monsterConfig.weapon1);
                }
                else
                {
                    this.Weapons.Insert(0, new EquippedItem(itemCfg));

                    if(GameConfigHelper.IsRangedWeapon(itemCfg))
                    {
                        // Math.Min caps the count at this weapon's ammo value. With RangedAmmo 0
                        // and ammo 12 the result is 12; if a later ranged weapon has ammo 6, the
                        // count becomes min(6, 18) = 6.
                        this.RangedAmmo = Math.Min(itemCfg.ammo, RangedAmmo + itemCfg.ammo);
                    }
                }
            }

            if (!string.IsNullOrEmpty(monsterConfig.weapon2))
            {
                var itemCfg = MivaNia.GameConfigHelper.FindItem(stage.GameConfig, monsterConfig.weapon2);
                if (itemCfg == null)
                {
                    log.Error("Invalid weapon: " + monsterConfig.weapon2);
                }
                else
                {
                    this.Weapons.Insert(1,new EquippedItem(itemCfg));

                    if (GameConfigHelper.IsRangedWeapon(itemCfg))
                    {
                        this.RangedAmmo = Math.Min(itemCfg.ammo, RangedAmmo + itemCfg.ammo);
                    }
                }
            }

            if(!string.IsNullOrEmpty(monsterConfig.spell))
            {
                var itemCfg = MivaNia.GameConfigHelper.FindItem(stage.GameConfig, monsterConfig.spell);
                if (itemCfg == null)
                {
                    log.Error("Invalid spell: " + monsterConfig.spell);
                }
                else
                {
                    Spells.Insert(0,new EquippedItem());
                }
            }
        }

        /// <summary>
        /// Used only by Restore. It leaves stage, monsterConfig and MonsterState unset until
        /// Restore assigns them.
        /// </summary>
        protected Monster() { }

        /// <summary>
        /// Yields the stored path starting at the current Position. For a path [A,B,C] with the
        /// monster on B it yields B,C; if Position is not on the path it yields nothing.
        /// </summary>
        public IEnumerable<IntVec2> CurrentPath { get { return currentPath.SkipWhile(p => p != Position); } }

        /// <summary>
        /// Sizes Loot to exactly one slot per id and fills those slots in order. Because it is
        /// virtual, a subclass can replace how the loot container is filled.
        /// </summary>
        protected virtual void InitLoot(Stage stage, string[] loot)
        {
            Loot.SetSize(loot.Length);

            foreach (var itemId in loot)
            {
                var itemCfg = MivaNia.GameConfigHelper.FindItem(stage.GameConfig, itemId);

                EquippedItem newItem = new EquippedItem(itemCfg);
                Loot.InsertInEmptySlot(newItem);
            }
        }

        /// <summary>
        /// Rebuilds a monster from saved data without running the constructor's loot and weapon
        /// setup. RestoreBase supplies the actor state, the config is looked up again through the
        /// restored RaceId, and MonsterState is read from src.
        /// </summary>
        public static Monster Restore(MivaNia.Messages.IGameConfig gameConfig, MivaNia.Messages.ISerializableActor src, Stage stage)
        {
            var ret = new Monster();

            Actor.RestoreBase(ret, gameConfig, src);

            ret.monsterConfig = MivaNia.GameConfigHelper.FindMonster(gameConfig, ret.RaceId);
            ret.stage = stage;
            ret.MonsterState = MonsterState.Restore(gameConfig, src.IMonsterState);
            return ret;
        }

        public override bool IsHero { get { return false; } }
        public override bool NeedsInput { get { return false; } }
        public override bool IsBoss { get { return monsterConfig.id.StartsWith("boss"); } }

        public override int ArmorExtra { get { return monsterConfig.armor; } }

        /// <summary>
        /// A set gentype makes this monster a generator. InitTurn then only runs the spawning
        /// branch, and GetNextAction always returns a skip for it.
        /// </summary>
        public override bool IsGenerator { get { return !string.IsNullOrEmpty(monsterConfig.gentype); } }

        public override string GeneratedBy { get { return MonsterState.GeneratedBy; } }

        /// <summary>
        /// Returns true for path, tankpath, sitpath and random; room, tankroom, sitroom and every
        /// other roam type return false. CanMoveTo uses this to keep those monsters inside their
        /// room.
        /// </summary>
        private bool IsAllowedToMoveOutOfRoom
        {
            get
            {
                switch (monsterConfig.roam)
                {
                    case MivaNia.Messages.MonsterRoamType.path:
                    case MivaNia.Messages.MonsterRoamType.tankpath:
                    case MivaNia.Messages.MonsterRoamType.sitpath:
                    case MivaNia.Messages.MonsterRoamType.random:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Memoises CanMoveTo results per target cell. A result is only valid while Position and
        /// the other actors stay put, which is why InitTurn clears the cache every turn.
        /// </summary>
        private Dictionary<int, bool> canMoveToCache = new Dictionary<int, bool>();

        /// <summary>
        /// Applies three rules in order: the room restriction, actor repulsiveness, and then the
        /// general MoveAction check. Each result is stored in the cache, so later calls in the same
        /// turn return it without checking again.
        /// </summary>
        private bool CanMoveTo(IntVec2 to)
        {
            // Flattens the cell to a row-major index. On a map 40 wide, cell (3,2) becomes 2*40+3
            // = 83.
            var key = to.y * stage.Map.Width + to.x;
            bool cached;
            if (canMoveToCache.TryGetValue(key, out cached))
            {
                return cached;
            }

            // A room-bound monster standing on a room tile cannot step onto a non-room tile. Once
            // it stands outside a room, this rule no longer applies.
            if (!IsAllowedToMoveOutOfRoom && Tile.IsRoom(stage.Map.Get(Position)) && !Tile.IsRoom(stage.Map.Get(to)))
            {
                canMoveToCache[key] = false;
                return false;
            }

            if (IsPositionAffectedByRepulsiveness(to, Position))
            {
                canMoveToCache[key] = false;
                return false;
            }

            var ret = MoveAction.CanMoveTo(stage, this, to);
            canMoveToCache[key] = ret;
            return ret;
        }

        /// <summary>
        /// Reports whether stepping from fromPos to tgtPos would move closer to another actor and
        /// land inside one of that actor's repulsive buffs. The actor's own buffs are ignored.
        /// </summary>
        protected bool IsPositionAffectedByRepulsiveness(IntVec2 tgtPos, IntVec2 fromPos)
        {
            foreach (var actor in stage.Actors)
            {
                if (actor == this)
                {
                    continue;
                }

                // Moves that do not shorten the distance to the actor are never blocked, so a
                // monster that is already inside a repulsive radius can still back away or step
                // sideways. For example, going from distance 2 to 3 is allowed.
                if ((tgtPos - actor.Position).GetGridMagnitude() >= (fromPos - actor.Position).GetGridMagnitude())
                {
                    continue;
                }

                foreach (var buff in actor.Buffs)
                {
                    if (buff.Repulsiveness <= 0)
                    {
                        continue;
                    }
                    // Buffs with a repulsiveness of zero or less were skipped above. Any positive
                    // value acts as a radius around the actor, and a single matching buff is
                    // enough to block the move.
                    if (CircleUtil.Contains(buff.Repulsiveness, tgtPos - actor.Position))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Updates MonsterState once per turn, before GetNextAction reads it. The steps run in
        /// order: tick counters first, then generator spawning or the AI, where confusion, fleeing,
        /// ammo pickup, attack upkeep and temperament each get a chance to overwrite the state set
        /// by the step before.
        /// </summary>
        public override void InitTurn(Stage stage, List<EventBase> eventList)
        {
            base.InitTurn(stage, eventList);

            // Actors may have moved since last turn, so the cached move results would be stale.
            this.canMoveToCache.Clear();

            // Event sets these counters to 0 when something happens between turns, and this
            // increment turns that 0 into 1. A later check of <= 1 therefore means the event
            // happened since the previous InitTurn.
            MonsterState.TicksSincePerformedAttack++;
            MonsterState.TicksSinceActionStateChanged++;
            MonsterState.TicksSinceLastSeenHero++;
            MonsterState.TicksSinceUnderAttack++;
            MonsterState.TicksSinceUnderAttackFromHero++;

            // The counter stays at 0 while there is ammo. On the first turn without ammo it
            // becomes 1, and that is the only turn on which the out-of-ammo flee check below can
            // succeed.
            if (RangedAmmo > 0)
            {
                MonsterState.TicksSinceRanOutOfAmmo = 0;
            }
            else
            {
                MonsterState.TicksSinceRanOutOfAmmo++;
            }

            if (IsGenerator)
            {
                MonsterState.TicksSinceLastGeneration++;

                // The counter must exceed genfrequency. With genfrequency 5 and the counter reset
                // to 0, spawning happens on the sixth InitTurn after the reset.
                if (MonsterState.TicksSinceLastGeneration > monsterConfig.genfrequency)
                {
                    int aliveGenerated = 0;
                    // Counts living actors of any kind whose GeneratedBy equals this monster's Id,
                    // so minions that have died free up room under genmax.
                    foreach (var actor in stage.Actors)
                    {
                        if (actor.HP > 0 && actor.MonsterState != null && actor.MonsterState.GeneratedBy == Id)
                        {
                            aliveGenerated++;
                        }
                    }

                    if (aliveGenerated < monsterConfig.genmax)
                    {
                        stage.GenerateMonster(this, monsterConfig.gentype, eventList);
                    }

                    // The counter resets even when genmax blocked the spawn. A generator at its
                    // cap therefore waits a full interval after a minion dies before it spawns
                    // again.
                    MonsterState.TicksSinceLastGeneration = 0;
                }
            }
            else
            {
                // Kept so the state-change and speech events at the end fire only when this turn
                // changed the state.
                var prevState = MonsterState.ActionState;

                // Confusion comes from either the actor's own status or confusion smoke covering
                // it. A confused monster never counts as seeing the hero.
                bool isConfused = IsConfused() || stage.IsActorCoveredBySmoke(this, SmokeEffectBit.Confusion);

                // The monster sees the hero when the hero is not invisible and either the hero's
                // cell is visible, or the hero's cell is visible with darkness ignored and the
                // hero's previous cell is visible normally.
                bool sawHeroInvBuff = !isConfused && !stage.Hero.IsInvisible()
                    && (stage.CanSee(this, stage.Hero.Position)
                        || (stage.CanSeeWithDarknessIgnored(this, stage.Hero.Position) && stage.CanSee(this, stage.Hero.PrevPosition))
                    )
                ;

                if (sawHeroInvBuff)
                {
                    // The notice speech fires only when the hero has been out of sight for more
                    // than 20 ticks, so regaining sight after a short break stays silent.
                    if (MonsterState.TicksSinceLastSeenHero > 20)
                    {
                        eventList.Add(new StageActorSpeechEvent()
                        {
                            actor = this,
                            speechEvent = StageActorSpeechEvent.Event.MonsterNoticeHero,
                        });
                    }

                    MonsterState.TicksSinceLastSeenHero = 0;
                    MonsterState.LastHeroSeenPosition = stage.Hero.Position;
                }

                // TicksSinceActionStateChanged is reset only on entering Confused, so it keeps
                // counting how long the monster has been confused. Leaving confusion always drops
                // the monster back to Idle.
                if (isConfused)
                {
                    if (MonsterState.ActionState != MonsterActionState.Confused)
                    {
                        MonsterState.TicksSinceActionStateChanged = 0;
                    }
                    MonsterState.ActionState = MonsterActionState.Confused;
                }
                else if (MonsterState.ActionState == MonsterActionState.Confused)
                {
                    MonsterState.ActionState = MonsterActionState.Idle;
                    MonsterState.TicksSinceActionStateChanged = 0;
                }

                if (MonsterState.ActionState != MonsterActionState.Confused)
                {
                    // A hero showing a RevivalRage buff makes every temperament, including
                    // berserkers, flee from the hero. This is checked before courage.
                    if (sawHeroInvBuff && stage.Hero.AnyBuff(buff => buff.RevivalRage))
                    {
                        if (MonsterState.ActionState != MonsterActionState.FleeActor)
                        {
                            MonsterState.TicksSinceActionStateChanged = 0;
                        }
                        MonsterState.ActionState = MonsterActionState.FleeActor;
                        MonsterState.FleeTargetActorId = stage.Hero.Id;
                    }
                    else if (monsterConfig.temperament != Temperament.berserker)
                    {
                        // The monster flees once HP falls to the courage threshold or below. With
                        // courage 70 and config hp 50 the threshold is (100-70)*50/100 = 15;
                        // courage 100 gives a threshold of 0.
                        bool needCourageCheck = HP <= (100 - monsterConfig.courage) * monsterConfig.hp / 100;

                        if (sawHeroInvBuff && needCourageCheck)
                        {
                            if (MonsterState.ActionState != MonsterActionState.FleeActor)
                            {
                                MonsterState.TicksSinceActionStateChanged = 0;
                            }
                            MonsterState.ActionState = MonsterActionState.FleeActor;
                            MonsterState.FleeTargetActorId = stage.Hero.Id;
                        }
                        else if (MonsterState.ActionState == MonsterActionState.FleeActor
                            && !sawHeroInvBuff && !needCourageCheck
                            && MonsterState.TicksSinceLastSeenHero >= stage.GameConfig.Ivariables.monster_flee_duration_after_courage_check)
                        {
                            MonsterState.TicksSinceActionStateChanged = 0;
                            MonsterState.ActionState = MonsterActionState.Idle;
                        }
                        else if (GetRangedWeaponCount() > 0
                            && RangedAmmo <= 0
                            && MonsterState.TicksSinceRanOutOfAmmo <= 1
                            && rnd.Next(100) < 100 - monsterConfig.courage
                        )
                        {
                            if (MonsterState.ActionState != MonsterActionState.FleeActor)
                            {
                                MonsterState.TicksSinceActionStateChanged = 0;
                            }
                            MonsterState.ActionState = MonsterActionState.FleeActor;
                            MonsterState.FleeTargetActorId = stage.Hero.Id;
                        }

                    }
                    else if (MonsterState.ActionState == MonsterActionState.FleeActor )
                    {
                        MonsterState.TicksSinceActionStateChanged = 0;
                        MonsterState.ActionState = MonsterActionState.Idle;
                    }
                }

                //if same state ends try other states
                if (MonsterState.ActionState != MonsterActionState.Confused)
                {
                    // Monsters that are not berserkers, not fleeing and not already picking up,
                    // and whose ranged weapon is empty, look for a nearby stack of that weapon's
                    // item that still has ammo.
                    if (monsterConfig.temperament != Temperament.berserker
                        && MonsterState.ActionState != MonsterActionState.FleeActor
                        && MonsterState.ActionState != MonsterActionState.PickUp
                    )
                    {
                        var rangedWeapon = GetRangedWeapon();
                        if (rangedWeapon != null && RangedAmmo < 1)
                        {
                            var nearbyAmmoItem = stage.LookForItem(this, item => item.ItemId == rangedWeapon.Id && item.Ammo > 0);
                            if (nearbyAmmoItem != null)
                            {
                                MonsterState.ActionState = MonsterActionState.PickUp;
                                MonsterState.TicksSinceActionStateChanged = 0;
                                MonsterState.PickUpTargetItemId = nearbyAmmoItem.Id;
                            }
                        }
                    }

                    // Picking up ends when ammo has come back, when the item is gone or empty, or
                    // when the monster already stands on the item's cell.
                    if (MonsterState.ActionState == MonsterActionState.PickUp)
                    {
                        var pickUpItem = stage.GetItem(MonsterState.PickUpTargetItemId);
                        if (RangedAmmo > 0 || pickUpItem == null || pickUpItem.Position == Position || pickUpItem.Ammo == 0)
                        {
                            MonsterState.TicksSinceActionStateChanged = 0;
                            MonsterState.ActionState = MonsterActionState.Idle;
                        }
                    }
                }

                // Runs before the temperament logic below, so a target dropped here can be
                // replaced by a new target in the same turn.
                if (MonsterState.ActionState == MonsterActionState.Attack)
                {
                    var tgt = stage.GetActor(MonsterState.AttackTargetActorId);
                    if (tgt.HP <= 0)
                    {
                        MonsterState.TicksSinceActionStateChanged = 0;
                        MonsterState.ActionState = MonsterActionState.Idle;
                    }
                    else
                    {
                        // For the hero, the earlier sight check is reused, which includes the
                        // darkness and previous-position rule; any other target must be directly
                        // visible and not invisible.
                        bool canSee = tgt != stage.Hero ? stage.CanSee(this, tgt.Position) && !tgt.IsInvisible() : sawHeroInvBuff;
                        if (canSee)
                        {
                            MonsterState.AttackTargetLastSeenPosition = tgt.Position;
                        }
                        else
                        { 
                            // A monster below the brains threshold forgets an unseen target at
                            // once. A smarter one walks to the last seen position and gives up
                            // only when it reaches it.
                            if (monsterConfig.brains < stage.GameConfig.Ivariables.monster_forget_attack_when_cannot_see_target_if_brains_less_than)
                            {
                                MonsterState.TicksSinceActionStateChanged = 0;
                                MonsterState.ActionState = MonsterActionState.Idle;
                            }
                            else if (Position == MonsterState.AttackTargetLastSeenPosition)
                            {
                                MonsterState.TicksSinceActionStateChanged = 0;
                                MonsterState.ActionState = MonsterActionState.Idle;
                            }
                        }
                    }
                }

                // The blind countdown only runs while blind swings hit nothing. Each miss uses up
                // one tick and picks a random new cardinal direction, while a hit keeps both the
                // countdown and the direction.
                if (MonsterState.ActionState == MonsterActionState.AttackBlind)
                {
                    if (!MonsterState.AttackBlindDidTargetActor)
                    {
                        MonsterState.KeepStateTicks--;
                        if (MonsterState.KeepStateTicks <= 0)
                        {
                            MonsterState.TicksSinceActionStateChanged = 0;
                            MonsterState.ActionState = MonsterActionState.Idle;
                        }
                        else //change attack direction
                        {
                            MonsterState.AttackBlindTargetDir = rnd.NextCardinalDirection();
                        }
                    }
                }

                switch (monsterConfig.temperament)
                {
                    case Temperament.berserker:
                        if (MonsterState.ActionState != MonsterActionState.Confused)
                        {
                            // An empty target id means no current target. A dead or missing target
                            // lets the nearest visible actor take over.
                            var currentAttackTarget = string.IsNullOrEmpty(MonsterState.AttackTargetActorId) ? null : stage.GetActor(MonsterState.AttackTargetActorId);

                            // The berserker considers every visible, non-invisible actor except
                            // itself and the actor that generated it. This includes other monsters
                            // as well as the hero.
                            Actor nearestActor = stage.Navi.FindNearestActor(Position, actor => actor != this
                                && stage.CanSee(this, actor.Position)
                                && !actor.IsInvisible()
                                && (string.IsNullOrEmpty(MonsterState.GeneratedBy) || actor.Id != MonsterState.GeneratedBy)
                            );

                            // The berserker switches to a nearer actor by grid distance. If the
                            // current target is 4 away and another visible actor is 2 away, the
                            // nearer one becomes the target.
                            if((currentAttackTarget == null || currentAttackTarget.HP <= 0) || (nearestActor != null && (nearestActor.Position - Position).GetGridMagnitude() < (currentAttackTarget.Position - Position).GetGridMagnitude()))
                            {
                                currentAttackTarget = nearestActor;
                            }


                            if (currentAttackTarget != null)
                            {
                                if (MonsterState.ActionState != MonsterActionState.Attack)
                                {
                                    MonsterState.TicksSinceActionStateChanged = 0;
                                }
                                MonsterState.ActionState = MonsterActionState.Attack;
                                MonsterState.AttackTargetActorId = currentAttackTarget.Id;
                                MonsterState.AttackTargetLastSeenPosition = currentAttackTarget.Position;
                            }
                            else if (MonsterState.ActionState == MonsterActionState.Attack)
                            {
                                MonsterState.TicksSinceActionStateChanged = 0;
                                MonsterState.ActionState = MonsterActionState.Idle;
                            }

                            // The berserker was hit since the last turn but can see nobody to
                            // blame, so it swings blindly toward the cell it was attacked from.
                            if (MonsterState.ActionState != MonsterActionState.Attack
                                && MonsterState.TicksSinceUnderAttack <= 1
                            )
                            {
                                Actor nearestActorCanSee = stage.Navi.FindNearestActor(Position, actor => actor != this
                                    && stage.CanSee(this, actor.Position)
                                    && !actor.IsInvisible()
                                );

                                // the berserker does not know who to attack
                                if (nearestActorCanSee == null)
                                {
                                    MonsterState.ActionState = MonsterActionState.AttackBlind;
                                    MonsterState.TicksSinceActionStateChanged = 0;
                                    MonsterState.AttackBlindTargetDir = DirectionExt.ToCardinalDirection((MonsterState.LastAttackedFromPosition - Position));
                                    // Monsters at or below the brains threshold keep swinging
                                    // blindly for only one missed tick; smarter ones keep going
                                    // for as many ticks as their brains value. With a threshold of
                                    // 5, brains 3 gives 1 and brains 8 gives 8.
                                    MonsterState.KeepStateTicks = Math.Max(1, (monsterConfig.brains <= stage.GameConfig.Ivariables.monster_keep_attacking_invisible_if_brains_greater_than) ? 1 : monsterConfig.brains);
                                }
                            }
                        }

                        break;

                    case Temperament.aggressive:
                        // Aggressive monsters ignore the hero while confused, fleeing or picking
                        // up ammo. In every other state, seeing the hero is enough to start an
                        // attack.
                        if (MonsterState.ActionState != MonsterActionState.Confused
                            && MonsterState.ActionState != MonsterActionState.FleeActor 
                            && MonsterState.ActionState != MonsterActionState.PickUp
                        )
                        {
                            if(sawHeroInvBuff)
                            {
                                // An attack on another actor switches to the hero only for
                                // monsters above the brains threshold, or when the hero has hit
                                // this monster since the last turn.
                                if (MonsterState.ActionState != MonsterActionState.Attack
                                    || monsterConfig.brains > stage.GameConfig.Ivariables.monster_switch_attack_to_hero_if_brains_greater_than
                                    || MonsterState.TicksSinceUnderAttackFromHero <= 1
                                )
                                {
                                    if (MonsterState.ActionState != MonsterActionState.Attack)
                                    {
                                        MonsterState.TicksSinceActionStateChanged = 0;
                                    }
                                    MonsterState.ActionState = MonsterActionState.Attack;
                                    MonsterState.AttackTargetActorId = stage.Hero.Id;
                                    MonsterState.AttackTargetLastSeenPosition = stage.Hero.Position;
                                }
                            }

                            // the aggressive is under attack by an actor, chance to counter attack
                            if (MonsterState.ActionState != MonsterActionState.Attack
                                && MonsterState.TicksSinceUnderAttack <= 1
                                && MonsterState.TicksSinceUnderAttackFromHero > 1
                                && rnd.NextDouble() < stage.GameConfig.Ivariables.monster_aggressive_attack_another_monster_chance_pct
                            )
                            {
                                var attackingActor = stage.GetActor(MonsterState.LastAttackedByActorId);

                                if (attackingActor.HP > 0 && stage.CanSee(this, attackingActor.Position) && !attackingActor.IsInvisible())
                                {
                                    MonsterState.ActionState = MonsterActionState.Attack;
                                    MonsterState.TicksSinceActionStateChanged = 0;
                                    MonsterState.AttackTargetActorId = MonsterState.LastAttackedByActorId;
                                    MonsterState.AttackTargetLastSeenPosition = attackingActor.Position;
                                }
                            }

                            // the hero is under attack by an invisible actor, and the aggressive is not too smart, chance to counter attack
                            if (!sawHeroInvBuff
                                && MonsterState.ActionState != MonsterActionState.Attack
                                && MonsterState.TicksSinceUnderAttackFromHero <= 1
                                && monsterConfig.brains < stage.GameConfig.Ivariables.monster_hero_can_induce_monster_attack_if_brains_less_than)
                            {
                                var attacker = stage.Navi.FindNearestActor(Position, actor => actor != this
                                    && stage.CanSee(this, actor.Position)
                                    && !actor.IsInvisible()
                                );
                                if (attacker != null)
                                {
                                    MonsterState.ActionState = MonsterActionState.Attack;
                                    MonsterState.TicksSinceActionStateChanged = 0;
                                    MonsterState.AttackTargetActorId = attacker.Id;
                                    MonsterState.AttackTargetLastSeenPosition = attacker.Position;
                                }
                            }

                            // the aggressive does not know who to attack
                            if (MonsterState.ActionState != MonsterActionState.Attack
                                && MonsterState.TicksSinceUnderAttack <= 1
                            )
                            {
                                Actor nearestActorCanSee = stage.Navi.FindNearestActor(Position, actor => actor != this
                                    && stage.CanSee(this, actor.Position)
                                    && !actor.IsInvisible()
                                );

                                if (nearestActorCanSee == null)
                                {
                                    MonsterState.ActionState = MonsterActionState.AttackBlind;
                                    MonsterState.TicksSinceActionStateChanged = 0;
                                    MonsterState.AttackBlindTargetDir = DirectionExt.ToCardinalDirection((MonsterState.LastAttackedFromPosition - Position));
                                    MonsterState.KeepStateTicks = Math.Max(1, (monsterConfig.brains <= stage.GameConfig.Ivariables.monster_keep_attacking_invisible_if_brains_greater_than) ? 1 : monsterConfig.brains);
                                }
                            }
                        }
                        break;

                    // Works like the aggressive branch, except that seeing the hero triggers an
                    // attack only when the hero is at grid distance 1, and counter-attacks use the
                    // neutral chance setting.
                    case Temperament.neutral:
                        if (MonsterState.ActionState != MonsterActionState.Confused
                            && MonsterState.ActionState != MonsterActionState.FleeActor
                            && MonsterState.ActionState != MonsterActionState.PickUp
                            )
                        {
                            if (sawHeroInvBuff && (stage.Hero.Position - Position).GetGridMagnitude() == 1)
                            {
                                if (MonsterState.ActionState != MonsterActionState.Attack
                                    || monsterConfig.brains > stage.GameConfig.Ivariables.monster_switch_attack_to_hero_if_brains_greater_than
                                    || MonsterState.TicksSinceUnderAttackFromHero <= 1
                                )
                                {
                                    if (MonsterState.ActionState != MonsterActionState.Attack)
                                    {
                                        MonsterState.TicksSinceActionStateChanged = 0;
                                    }
                                    MonsterState.ActionState = MonsterActionState.Attack;
                                    MonsterState.AttackTargetActorId = stage.Hero.Id;
                                    MonsterState.AttackTargetLastSeenPosition = stage.Hero.Position;
                                }
                            }

                            // the neutral is under attack by an actor, chance to counter attack
                            if (MonsterState.ActionState != MonsterActionState.Attack
                                && MonsterState.TicksSinceUnderAttack <= 1
                                && MonsterState.TicksSinceUnderAttackFromHero > 1
                                && rnd.NextDouble() < stage.GameConfig.Ivariables.monster_neutral_attack_another_monster_chance_pct
                            )
                            {
                                var attackingActor = stage.GetActor(MonsterState.LastAttackedByActorId);

                                if (attackingActor.HP > 0 && stage.CanSee(this, attackingActor.Position) && !attackingActor.IsInvisible())
                                {
                                    MonsterState.ActionState = MonsterActionState.Attack;
                                    MonsterState.TicksSinceActionStateChanged = 0;
                                    MonsterState.AttackTargetActorId = MonsterState.LastAttackedByActorId;
                                    MonsterState.AttackTargetLastSeenPosition = attackingActor.Position;
                                }
                            }

                            // the hero is under attack by an invisible actor, and the neutral is not too smart, chance to counter attack
                            if (!sawHeroInvBuff
                                && MonsterState.ActionState != MonsterActionState.Attack
                                && MonsterState.TicksSinceUnderAttackFromHero <= 1
                                && monsterConfig.brains < stage.GameConfig.Ivariables.monster_hero_can_induce_monster_attack_if_brains_less_than)
                            {
                                var attacker = stage.Navi.FindNearestActor(Position, actor => actor != this
                                    && stage.CanSee(this, actor.Position)
                                    && !actor.IsInvisible()
                                );
                                if (attacker != null)
                                {
                                    MonsterState.ActionState = MonsterActionState.Attack;
                                    MonsterState.TicksSinceActionStateChanged = 0;
                                    MonsterState.AttackTargetActorId = attacker.Id;
                                    MonsterState.AttackTargetLastSeenPosition = attacker.Position;
                                }
                            }

                            // the neutral is under attack and does not know who to attack
                            if (MonsterState.ActionState != MonsterActionState.Attack
                                && MonsterState.TicksSinceUnderAttack <= 1
                            )
                            {
                                Actor nearestActorCanSee = stage.Navi.FindNearestActor(Position, actor => actor != this
                                    && stage.CanSee(this, actor.Position)
                                    && !actor.IsInvisible()
                                );

                                if (nearestActorCanSee == null)
                                {
                                    MonsterState.ActionState = MonsterActionState.AttackBlind;
                                    MonsterState.TicksSinceActionStateChanged = 0;
                                    MonsterState.AttackBlindTargetDir = DirectionExt.ToCardinalDirection((MonsterState.LastAttackedFromPosition - Position));
                                    MonsterState.KeepStateTicks = Math.Max(1, (monsterConfig.brains <= stage.GameConfig.Ivariables.monster_keep_attacking_invisible_if_brains_greater_than) ? 1 : monsterConfig.brains);
                                }
                            }
                        }
                        break;

                    // Defensive monsters attack only in response to being hit. Each attack starts
                    // a randomised timer, and the attack ends when the hero has not hit the
                    // monster for longer than that timer.
                    case Temperament.defensive:
                        if (MonsterState.ActionState != MonsterActionState.Confused
                            && MonsterState.ActionState != MonsterActionState.FleeActor
                            && MonsterState.ActionState != MonsterActionState.PickUp
                            )
                        {
                            if (sawHeroInvBuff && MonsterState.TicksSinceUnderAttackFromHero <= 1)
                            {
                                if (MonsterState.ActionState != MonsterActionState.Attack)
                                {
                                    MonsterState.TicksSinceActionStateChanged = 0;
                                }
                                MonsterState.ActionState = MonsterActionState.Attack;
                                MonsterState.AttackTargetActorId = stage.Hero.Id;
                                MonsterState.AttackTargetLastSeenPosition = stage.Hero.Position;
                                // The timer is spread around the configured keep-attack ticks by
                                // the stage's default variance percentage.
                                MonsterState.KeepStateTicks = rnd.NormalIntWithMaxDevPct(stage.GameConfig.Ivariables.monster_defensive_keep_attack_ticks, stage.GameConfig.Ivariables.random_default_variance_pct);
                            }

                            // the hero is under attack by an invisible actor, and the defensive is not too smart, chance to counter attack
                            if (!sawHeroInvBuff
                                && MonsterState.ActionState != MonsterActionState.Attack
                                && MonsterState.TicksSinceUnderAttackFromHero <= 1
                                && monsterConfig.brains < stage.GameConfig.Ivariables.monster_hero_can_induce_monster_attack_if_brains_less_than)
                            {
                                var attacker = stage.Navi.FindNearestActor(Position, actor => actor != this
                                    && stage.CanSee(this, actor.Position)
                                    && !actor.IsInvisible()
                                );
                                if (attacker != null)
                                {
                                    MonsterState.ActionState = MonsterActionState.Attack;
                                    MonsterState.TicksSinceActionStateChanged = 0;
                                    MonsterState.AttackTargetActorId = attacker.Id;
                                    MonsterState.AttackTargetLastSeenPosition = attacker.Position;
                                    MonsterState.KeepStateTicks = rnd.NormalIntWithMaxDevPct(stage.GameConfig.Ivariables.monster_defensive_keep_attack_ticks, stage.GameConfig.Ivariables.random_default_variance_pct);
                                }
                            }

                            //the defensive does not know who to atack
                            if (MonsterState.ActionState != MonsterActionState.Attack
                                && MonsterState.TicksSinceUnderAttack <= 1
                            )
                            {
                                Actor nearestActorCanSee = stage.Navi.FindNearestActor(Position, actor => actor != this
                                    && stage.CanSee(this, actor.Position)
                                    && !actor.IsInvisible()
                                );

                                if (nearestActorCanSee == null)
                                {
                                    MonsterState.ActionState = MonsterActionState.AttackBlind;
                                    MonsterState.TicksSinceActionStateChanged = 0;
                                    MonsterState.AttackBlindTargetDir = DirectionExt.ToCardinalDirection((MonsterState.LastAttackedFromPosition - Position));
                                    MonsterState.KeepStateTicks = Math.Max(1, (monsterConfig.brains <= stage.GameConfig.Ivariables.monster_keep_attacking_invisible_if_brains_greater_than) ? 1 : monsterConfig.brains);
                                }
                            }

                            // The countdown is measured with the hero-hit counter, even when the
                            // current target is another actor.
                            if (MonsterState.ActionState == MonsterActionState.Attack
                                && MonsterState.TicksSinceUnderAttackFromHero > MonsterState.KeepStateTicks
                            )
                            {
                                MonsterState.TicksSinceActionStateChanged = 0;
                                MonsterState.ActionState = MonsterActionState.Idle;
                            }
                        }

                        break;

                    case Temperament.pacifist:
                        //do nothing
                        break;
                }

                // The state whose underlying value is 0 switches to Roam. The roam target is
                // cleared to the zero vector and a new random tank direction is drawn.
                if(MonsterState.ActionState == 0)
                {
                    MonsterState.TicksSinceActionStateChanged = 0;
                    MonsterState.ActionState = MonsterActionState.Roam;
                    MonsterState.RoamTarget = IntVec2.zero;
                    MonsterState.RoamTankDir = rnd.NextCardinalDirection();
                }

                if (MonsterState.ActionState == MonsterActionState.Roam)
                {
                    // A counter of 0 means Roam started this turn, which forces a fresh target or
                    // direction below.
                    bool roamStateJustChanged = MonsterState.TicksSinceActionStateChanged == 0;
                    switch(monsterConfig.roam)
                    {
                        // Room roamers aim for a random cell in their current room, or in the next
                        // room when they stand outside one. They pick again each time they reach
                        // the target.
                        case MonsterRoamType.room:
                            {
                                if(roamStateJustChanged
                                    || Position == MonsterState.RoamTarget)
                                {
                                    MonsterState.RoamTarget = FindNewRoamTargetRoom();
                                }
                            }
                            break;

                        case MonsterRoamType.path:
                            {
                                if (roamStateJustChanged
                                    || Position == MonsterState.RoamTarget)
                                {
                                    MonsterState.RoamTarget = FindNewRoamTarget();
                                }
                            }
                            break;

                        case MonsterRoamType.random:
                            {
                                if (roamStateJustChanged
                                    || Position == MonsterState.RoamTarget)
                                {
                                    // The random range comes from the game config and is measured
                                    // from the monster's current Position.
                                    MonsterState.RoamTarget = FindNewRoamTargetWithinRange(stage.GameConfig.Ivariables.monster_random_roam_range);
                                }
                            }
                            break;

                        // Tank roamers have no target cell. They only change heading on entering
                        // Roam or at a bifurcation, and Roam then moves straight along
                        // RoamTankDir.
                        case MonsterRoamType.tankpath:
                        case MonsterRoamType.tankroom:
                            {
                                if (roamStateJustChanged
                                    || IsAtTankBifurcationPosition())
                                {
                                    MonsterState.RoamTankDir = ChooseNewRoamTankDir();
                                }
                            }
                            break;
                    }

                }

                // Compared against the state at the start of the turn, so a state that changed and
                // changed back within one turn emits nothing.
                if (MonsterState.ActionState != prevState)
                {
                    eventList.Add(new StageMonsterChangedActionStateEvent()
                    {
                        actor = this,
                    });

                    if (MonsterState.ActionState == MonsterActionState.Roam)
                    {
                        eventList.Add(new StageActorSpeechEvent()
                        {
                            actor = this,
                            speechEvent = StageActorSpeechEvent.Event.MonsterEnterRoamState,
                        });
                    }
                    else if (MonsterState.ActionState == MonsterActionState.FleeActor)
                    {
                        eventList.Add(new StageActorSpeechEvent()
                        {
                            actor = this,
                            speechEvent = StageActorSpeechEvent.Event.MonsterEnterFleeState,
                        });
                    }
                }
            }
        }

        /// <summary>
        /// The zero vector stands for "no target", and Roam skips its turn when it sees it. Because
        /// of this, the map cell (0,0) can never serve as a roam target.
        /// </summary>
        private IntVec2 FindNewRoamTargetRoom()
        {
            IntVec2? newTgt;

            if (!Tile.IsRoom(stage.Map.Get(Position)))
            {
                newTgt = stage.Navi.FindRandomPositionInNextRoom(Position);
            }
            else
            {
                newTgt = stage.Navi.FindRandomPositionInSameRoom(Position);
            }

            return newTgt ?? IntVec2.zero;
        }

        private IntVec2 FindNewRoamTarget()
        {
            IntVec2? newTgt = stage.Navi.FindRandomPosition();
            return newTgt ?? IntVec2.zero;
        }

        private IntVec2 FindNewRoamTargetWithinRange(int range)
        {
            IntVec2? newTgt = stage.Navi.FindRandomPositionWithinRange(Position, range);
            return newTgt ?? IntVec2.zero;
        }

        /// <summary>
        /// Returns true when the tank roamer must or may turn. It must turn when the cell ahead is
        /// not enterable. It may turn when a side opens up, meaning the cell behind on that side
        /// reads 0 and the side cell is enterable; that turn is then taken with a configured
        /// probability.
        /// </summary>
        private bool IsAtTankBifurcationPosition()
        {
            var lastDir = MonsterState.RoamTankDir;

            if(!CanMoveTo(Position + lastDir.ToIntVec2()))
            {
                return true;
            }

            var left = lastDir.RotateCW90();
            var right = lastDir.RotateCCW90();
            var back = lastDir.Opposite();

            if ( 
                (stage.Map.Get(Position + back.ToIntVec2() + left.ToIntVec2()) == 0 && CanMoveTo(Position + left.ToIntVec2()))
                || (stage.Map.Get(Position + back.ToIntVec2() + right.ToIntVec2()) == 0 && CanMoveTo(Position + right.ToIntVec2()))
                )
            {
                // The corner probability is the default. It is replaced by the door probability
                // when the monster stands in a room next to a pathway tile on either side.
                float chance = stage.GameConfig.Ivariables.monster_tank_turn_at_corner_probability;
                if(Tile.IsRoom(stage.Map.Get(Position)))
                {
                    if(Tile.IsPathway(stage.Map.Get(Position + left.ToIntVec2()))
                    || Tile.IsPathway(stage.Map.Get(Position + right.ToIntVec2())))
                    {
                        chance = stage.GameConfig.Ivariables.monster_tank_turn_at_door_probability;
                    }
                }

                if(rnd.NextDouble() < chance)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tries the two side turns in random order and then reversing, taking the first direction
        /// that can be moved into. If all three are blocked it keeps the old heading, and Roam will
        /// then skip.
        /// </summary>
        private Direction ChooseNewRoamTankDir()
        {
            var lastDir = MonsterState.RoamTankDir;

            var turnedSelection = new Direction[]{
                lastDir.RotateCW90()
                , lastDir.RotateCCW90()
                , lastDir.Opposite()
            };

            if(rnd.Next(2) == 0)
            {
                var tmp = turnedSelection[0];
                turnedSelection[0] = turnedSelection[1];
                turnedSelection[1] = tmp;
            }

            foreach (var dir in turnedSelection)
            {
                if (CanMoveTo(Position + dir.ToIntVec2()))
                {
                    return dir;
                }
            }

            return lastDir;
        }

        /// <summary>
        /// Receives attack events and updates the MonsterState fields that InitTurn reads on the
        /// next turn.
        /// </summary>
        public override void Event(ActionEvent ev)
        {
            if (ev is StageActorAttackedEvent || ev is StageActorShotEvent)
            {
                // The last attacker's id and position are recorded only when this monster is the
                // target. LastAttackedFromPosition is what blind attacks aim toward.
                bool didHit = ev is StageActorAttackedEvent ? (ev as StageActorAttackedEvent).target == this : (ev as StageActorShotEvent).target == this;
                if (didHit)
                {
                    MonsterState.LastAttackedByActorId = ev.actor.Id;
                    MonsterState.TicksSinceUnderAttack = 0;
                    MonsterState.LastAttackedFromPosition = ev.actor.Position;

                    if (ev.actor == stage.Hero)
                    {
                        MonsterState.TicksSinceUnderAttackFromHero = 0;
                    }
                }

                // Any melee or shot by this monster counts as having reached an actor, which stops
                // the blind-attack countdown. A swing at empty space turns the flag off again.
                if (ev.actor == this)
                {
                    MonsterState.TicksSincePerformedAttack = 0;
                    MonsterState.AttackBlindDidTargetActor = true;
                }
            }
            else if (ev is StageActorAttackedEmptySpaceEvent)
            {
                if (ev.actor == this)
                {
                    MonsterState.AttackBlindDidTargetActor = false;
                }
            }
        }

        /// <summary>
        /// Checks run in a fixed order: generators and frozen monsters skip, confused monsters act
        /// randomly, and an unfocused roll makes the monster wander. Next, a repulsive hero forces
        /// a flee. Only after all of these does the monster act on its ActionState.
        /// </summary>
        public override ActionBase GetNextAction()
        {
            if (IsGenerator)
            {
                return new SkipTurnAction();
            }

            if (IsFrozen())
            {
                return new SkipTurnAction();
            }

            if (MonsterState.ActionState == MonsterActionState.Confused)
            {
                return RandomAction();
            }

            // Sitting roamers skip the focus roll, so while in Roam they never wander and Roam
            // always returns a skip for them.
            bool shouldSit = MonsterState.ActionState == MonsterActionState.Roam && (monsterConfig.roam == MonsterRoamType.sitpath || monsterConfig.roam == MonsterRoamType.sitroom);
            if(!shouldSit)
            {
                var focus = monsterConfig.focus;
                if(MonsterState.ActionState == MonsterActionState.FleeActor || MonsterState.ActionState == MonsterActionState.FleeItem || MonsterState.ActionState == MonsterActionState.FleePosition)
                {
                    // When fleeing, focus is scaled by the flee multiplier. With focus 60 and
                    // multiplier 1.5 it becomes 90, which makes wandering less likely while
                    // fleeing.
                    focus = (int)Math.Round(stage.GameConfig.Ivariables.monster_flee_focus_multiplier * focus);
                }

                if (rnd.Next(100) > focus)
                {
                    return RoamRandom();
                }
            }

            //avoid hero

            int repulsiveness = 0;
            // Only the strongest repulsiveness among the hero's buffs counts. When the monster
            // stands inside that radius around the hero, it flees the hero whatever its state.
            foreach(var buff in stage.Hero.Buffs)
            {
                repulsiveness = Math.Max(repulsiveness, buff.Repulsiveness);
            }
            if(repulsiveness > 0 && CircleUtil.Contains(repulsiveness, Position - stage.Hero.Position))
            {
                return FleeActor(stage.Hero);
            }

            switch (MonsterState.ActionState)
            {
                case MonsterActionState.Attack:
                    return AttackActor(stage.GetActor(MonsterState.AttackTargetActorId), MonsterState.AttackTargetLastSeenPosition);

                case MonsterActionState.AttackBlind:
                    if (CanAttackBlind(MonsterState.AttackBlindTargetDir))
                    {
                        return AttackBlind(MonsterState.AttackBlindTargetDir);
                    }
                    return new SkipTurnAction();

                // A fleeing monster first tries to move away. If it is cornered, it attacks the
                // target when it can shoot or stands adjacent; otherwise it waits.
                case MonsterActionState.FleeActor:
                    var fleeTgt = stage.GetActor(MonsterState.FleeTargetActorId);
                    if (CanFleeActor(fleeTgt))
                    {
                        return FleeActor(fleeTgt);
                    }
                    if (CanAttackActor(fleeTgt))
                    {
                        return AttackActor(fleeTgt, fleeTgt.Position);
                    }
                    return new SkipTurnAction();

                case MonsterActionState.PickUp:
                    return PickUp();

                case MonsterActionState.Roam:
                    return Roam();

                case MonsterActionState.Idle:
                    return new SkipTurnAction();

                // FleeItem, FleePosition and any other state without a case here fall back to a
                // random wander.
                default:
                    return RoamRandom();
            }
        }

        private bool CanAttackActor(Actor target){
            return ShootAction.CanShoot(stage, this, target) || (target.Position - Position).GetGridMagnitude() == 1;
        }

        /// <summary>
        /// Prefers a shot when the monster can see the target and shoot it, sometimes fleeing
        /// instead. Otherwise it melees an adjacent target, or walks toward the target, or toward
        /// its last seen position when the target is out of sight.
        /// </summary>
        private ActionBase AttackActor(Actor target, IntVec2 lastSeenPos){

            IntVec2 distVec = target.Position - Position;

            bool canShoot = ShootAction.CanShoot(stage, this, target);
            bool canMelee = (distVec).GetGridMagnitude() == 1;
            bool canSee = stage.CanSee(this, target.Position) && !target.IsInvisible();
            bool canFlee = CanFleeActor(target);
            
            if(canSee)
            {
                if(canShoot)
                {
                    // The flee chance is the config probability raised to the grid distance. With
                    // 0.5, a target at distance 1 gives a 0.5 chance and one at distance 3 gives
                    // 0.125.
                    if(canFlee && rnd.NextDouble() < Math.Pow(stage.GameConfig.Ivariables.monster_ranged_flee_probability_per_distance, distVec.GetGridMagnitude()))
                    {
                        return FleeActor(target);
                    }
                    return new ShootAction(target);
                }
            }

            if (canMelee)
            {
                // A positive x offset gives E and a negative one gives W. A zero x offset gives N
                // when y is 0 or more, and S otherwise, so (0,1) maps to N and (0,-1) to S.
                Direction dir = distVec.x >= 0 ? (distVec.x <= 0 ? (distVec.y >= 0 ? Direction.N : Direction.S) : Direction.E) : Direction.W;
                return new AttackAction(dir, target);
            }

            if(canSee)
            {
                return PathFindTowards(target.Position);
            }

            // The last seen position is passed in, so a target that is out of sight draws the
            // monster toward that cell.
            return PathFindTowards(lastSeenPos);
        }

         
        /// <summary>
        /// A blind swing is allowed only when the whole footprint, shifted one step in dir, stays
        /// inside the map bounds, overlaps no prop item, and covers only walkable tiles.
        /// </summary>
        private bool CanAttackBlind(Direction dir)
        {
            var tgtPos = Position + dir.ToIntVec2();

            if (!stage.Map.Bounds.Contains(IntRect.MinSize(tgtPos, Shape.Size)))
            {
                return false;
            }

            // Finding even one prop in the shifted footprint is enough to forbid the swing.
            foreach (var t in stage.GetItemsAtShape(tgtPos, Shape, item => GameConfigHelper.IsProp(item.Config)))
            {
                return false;
            }

            foreach(var p in Shape.Enumerate())
            {
                if (!Tile.IsWalkable(stage.Map.Get(tgtPos + p)))
                {
                    return false;
                }
            }

            return true;
        }

        private ActionBase AttackBlind(Direction dir)
        {
            // Looks for a victim one step beyond the shape's edge that faces the given direction.
            // Example: a 2x2 monster at (5,5) attacking E checks (7,6).
            var step = dir.ToIntVec2();
            var tgt = stage.GetActorAt(Position + new IntVec2(step.x < 0 ? 0 : Shape.Width - 1, step.y < 0 ? 0 : Shape.Height - 1) + step);
            if(tgt != null)
            {
                return new AttackAction(dir, tgt);
            }
            // With nobody in front, the attack goes ahead against an empty target list.
            return new AttackAction(dir, new List<Actor>());
        }

        /// <summary>
        /// Uses the same four direction tests as FleeActor but without any randomness. It returns
        /// true as soon as one direction away from the target, or sideways on a shared row or
        /// column, can be moved into.
        /// </summary>
        private bool CanFleeActor(Actor target){
            IntVec2 distVec = target.Position - Position;

            //ok just try to move over anything no matter how dangerous it is...
            if (distVec.x <= 0 && CanMoveTo(Position + Direction.E.ToIntVec2()))
            {
                return true;
            }

            if (distVec.x >= 0 && CanMoveTo(Position + Direction.W.ToIntVec2()))
            {
                return true;
            }

            if (distVec.y <= 0 && CanMoveTo(Position + Direction.N.ToIntVec2()))
            {
                return true;
            }

            if (distVec.y >= 0 && CanMoveTo(Position + Direction.S.ToIntVec2()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each candidate step must not reduce the offset to the target along its own axis. When
        /// the target shares a column (x offset 0), both E and W qualify.
        /// </summary>
        private ActionBase FleeActor(Actor target){
            IntVec2 distVec = target.Position - Position;

            int chance = 0;
            Direction? moveDir = null;

            //ok just try to move over anything no matter how dangerous it is...
            if (distVec.x <= 0 && CanMoveTo(Position + Direction.E.ToIntVec2()))
            {
                // The k-th valid direction replaces the current choice when rnd.Next(k) is below
                // 1. This is reservoir-style selection, so with a uniform Next every valid
                // direction is equally likely to be chosen.
                if (rnd.Next(++chance) < 1) moveDir = Direction.E;
            }

            if (distVec.x >= 0 && CanMoveTo(Position + Direction.W.ToIntVec2()))
            {
                if (rnd.Next(++chance) < 1) moveDir = Direction.W;
            }

            if (distVec.y <= 0 && CanMoveTo(Position + Direction.N.ToIntVec2()))
            {
                if (rnd.Next(++chance) < 1) moveDir = Direction.N;
            }

            if (distVec.y >= 0 && CanMoveTo(Position + Direction.S.ToIntVec2()))
            {
                if (rnd.Next(++chance) < 1) moveDir = Direction.S;
            }

            if (moveDir.HasValue)
            {
                return new MoveAction(moveDir.Value);
            }

            return new SkipTurnAction();
        }

        /// <summary>
        /// Turns the roam settings from InitTurn into one step. Target-based roamers path toward
        /// RoamTarget and skip when it is the zero vector. Tank roamers step along their heading or
        /// skip when blocked.
        /// </summary>
        private ActionBase Roam()
        {
            switch (monsterConfig.roam)
            {
                case MonsterRoamType.room:
                case MonsterRoamType.path:
                case MonsterRoamType.random:
                    if (MonsterState.RoamTarget != IntVec2.zero)
                    {
                        return PathFindTowards(MonsterState.RoamTarget);
                    }
                    else
                    {
                        return new SkipTurnAction();
                    }

                case MonsterRoamType.tankpath:
                case MonsterRoamType.tankroom:
                    if (CanMoveTo(Position + MonsterState.RoamTankDir.ToIntVec2()))
                    {
                        return new MoveAction(MonsterState.RoamTankDir);
                    }
                    else
                    {
                        return new SkipTurnAction();
                    }

                case MonsterRoamType.sitpath:
                case MonsterRoamType.sitroom:
                    return new SkipTurnAction();

                default:
                    return new SkipTurnAction();
            }
        }

        /// <summary>
        /// A monster with a melee weapon attacks any actor it finds in the four cardinal neighbour
        /// cells, checked in random order, before walking to the item. When it is already on the
        /// item's cell it skips.
        /// </summary>
        private ActionBase PickUp()
        {
            Item pickUpItem = stage.GetItem(MonsterState.PickUpTargetItemId);

            if (GetMeleeWeaponCount() > 0)
            {
                foreach (var dir in DirectionExt.IterateCardinalDirections(rnd))
                {
                    var tgtActor = stage.GetActorAt(Position + dir.ToIntVec2());
                    if (tgtActor != null && tgtActor != this)
                    {
                        return new AttackAction(dir, tgtActor);
                    }

                }
            }

            if (pickUpItem != null && pickUpItem.Position != Position)
            {
                return PathFindTowards(pickUpItem.Position);
            }

            return new SkipTurnAction();
        }

        /// <summary>
        /// Reuses the stored path when it still contains both the current Position and the target.
        /// Otherwise it asks the path finder for a new path. Either way, it then takes one cardinal
        /// step toward the path's next cell.
        /// </summary>
        private ActionBase PathFindTowards(IntVec2 tgtPos)
        {
            if (Position == tgtPos)
            {
                return new SkipTurnAction();
            }

            int positionIdx = -1;
            int targetIdx = -1;

            if (currentPath.Count > 0)
            {
                //find path segment
                for (int i = 0, j = currentPath.Count - 1; i <= j && (positionIdx == -1 && targetIdx == -1); ++i, --j)
                {
                    if (currentPath[i] == Position)
                    {
                        positionIdx = i;
                    }
                    if (currentPath[j] == tgtPos)
                    {
                        targetIdx = j;
                    }
                }
            }

            //no path segment found, replace it
            if (positionIdx == -1 || targetIdx == -1)
            {
                currentPath.Clear();
                // A freshly found path has its first entry removed, so element 0 becomes the next
                // step. If no path is found the monster waits, and currentPath stays empty.
                if (stage.Navi.PathFinder.FindPath(currentPath, Position, tgtPos))
                {
                    currentPath.RemoveAt(0);
                }
                else
                {
                    return new SkipTurnAction();
                }
            }
            else //path segment found
            {
                // Drops everything up to and including the current cell. For [A,B,C,D] with the
                // monster on B, two entries are removed, leaving [C,D] with C as the next step.
                currentPath.RemoveRange(0, positionIdx + 1);
            }

            if (currentPath.Count == 0)
            {
                return new SkipTurnAction();
            }

            var moveVec = currentPath[0] - Position;
            // Uses the same mapping as melee: a positive x gives E, a negative x gives W, and a
            // zero x gives N or S by the sign of y.
            var dir = moveVec.x >= 0 ? (moveVec.x <= 0 ? (moveVec.y >= 0 ? Direction.N : Direction.S) : Direction.E) : Direction.W;

            // When the next cell is blocked this turn, the monster waits and the path is kept, so
            // the next call can reuse it from the same cell.
            if (CanMoveTo(Position + dir.ToIntVec2()))
            {
                return new MoveAction(dir);
            }
            else
            {
                return new SkipTurnAction();
            }
        }

        /// <summary>
        /// First skips with the configured probability. Otherwise it steps into the first enterable
        /// neighbour cell, trying the directions in random order.
        /// </summary>
        private ActionBase RoamRandom()
        {
            if (rnd.NextDouble() < stage.GameConfig.Ivariables.monster_focus_skip_turn_probability)
            {
                return new SkipTurnAction();
            }

            foreach (var dir in DirectionExt.IterateCardinalDirections(rnd))
            {
                if (CanMoveTo(Position + dir.ToIntVec2()))
                {
                    return new MoveAction(dir);
                }
            }

            return new SkipTurnAction();
        }

        /// <summary>
        /// Used while confused. For each direction in random order it moves if it can, or swings
        /// blindly there if it can, and the first direction that allows either decides the action.
        /// </summary>
        private ActionBase RandomAction(){
            foreach(var dir in DirectionExt.IterateCardinalDirections(rnd))
            {
                if(CanMoveTo(Position + dir.ToIntVec2()))
                {
                    return new MoveAction(dir);
                }

                if(CanAttackBlind(dir))
                {
                    return AttackBlind(dir);
                }
            }

            return new SkipTurnAction();
        }
    }
}
