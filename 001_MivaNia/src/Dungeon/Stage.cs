/*
 * Runs one dungeon level. It builds the map, actors, items, doors and smoke either from a stage
 * description or, through Restore, from saved state. Update then advances play by draining a queue
 * of actions for the current actor, refreshing the hero's visibility after every step and rotating
 * to the next living actor. It returns to the caller only when an actor that needs input has
 * nothing queued. One line-of-sight object per actor id is kept in step with moves, doors and
 * props through HandleEvents, and together with lighting it drives CanSee. While the hero is idle,
 * Update also runs a camping timer that restores energy from wall-clock seconds.
 */
using System;
using MivaNia.Messages;
using TorvaRio.Debug;
using TorvaRio.Math;
using TorvaRio.UniMath;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MivaNia.Util;

namespace MivaNia.Dungeon
{
    /// <summary>
    /// Implements ISerializableStage explicitly at the end of the class, so a live stage can be
    /// handed straight to a saver, and Restore can rebuild a stage from any ISerializableStage.
    /// </summary>
    public class Stage : ISerializableStage
    {
        private static ILogger _log;
        /// <summary>
        /// The logger is created on first use, named after the declaring type, and reused for every
        /// later call.
        /// </summary>
        private static ILogger log
        {
            get
            {
                if (_log == null)
                {
                    _log = Dbg.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType.Name);
                }
                return _log;
            }
        }
        
        public int DepthInDungeon { get; private set; }
        public Map Map { get; private set; }
        public Rnd Rnd { get; private set; }

        /// <summary>
        /// The hero is always at index 0, and list order is turn order. The shown code never
        /// removes entries, so dead actors stay in the list and are skipped through HP checks.
        /// </summary>
        private List<Actor> actors;
        private List<Item> items;
        private List<Door> doors;
        private List<SmokeEffect> smokeEffects;
        private Hero hero;
        /// <summary>
        /// Index 0 is the action currently being performed for CurrentActor; Update removes it only
        /// once its result reports done.
        /// </summary>
        private List<ActionBase> actions;
        /// <summary>
        /// Counts finished but failed actions of a non-hero current actor. It is reset whenever the
        /// turn yields, and at 10 a SkipTurnAction is forced.
        /// </summary>
        private int actionFailCount;
        private int currentActorIndex;
        /// <summary>
        /// Snapshot of actors.Count, refreshed only when a new round starts. Actors added
        /// mid-round, for example by GenerateMonster, get their first turn in the next round.
        /// </summary>
        private int numActors;
        private int itemIdCounter;
        /// <summary>
        /// Keyed by actor id. Every actor added to the stage gets an entry, because CanSee, Raycast
        /// and HandleEvents index this map directly.
        /// </summary>
        private Dictionary<string, LineOfSight> lineOfSight;
        /// <summary>
        /// False means CurrentActor.InitTurn has not yet run for the very first turn; Update
        /// performs it lazily.
        /// </summary>
        private bool firstTurnInited;
        private int numStagesInDungeon;
        /// <summary>
        /// These three camping requests are only recorded here; Update applies them on its next
        /// pass while the hero is the current actor, then clears the flags.
        /// </summary>
        private bool heroStartCampingRequested;
        private bool heroStopCampingAfterSpeedUpRequested;
        private int heroCampingSpeedUpPrice;

        public Stage(IGameConfig gameConfig, int stageIndex, int numStagesInDungeon, IStageDescription desc, Hero hero, IGhostData ghost, bool revealAllTiles = false)
        {
            // Stage indexes are zero-based, while DepthInDungeon is one-based, so index 0 becomes
            // depth 1.
            DepthInDungeon = stageIndex + 1;
            GameConfig = gameConfig;
            Map = new Map(desc);
            this.hero = hero;
            Rnd = new Rnd();
            RevealAllTiles = revealAllTiles;
            this.numStagesInDungeon = numStagesInDungeon;
            Navi = new Navigation(this, Rnd);
            
            lineOfSight = new Dictionary<string, LineOfSight>();

            actors = new List<Actor>();
            actors.Add(hero);
            hero.Position = Map.StartPos;
            hero.CampingStartedAt = 0;
            // The hero's line of sight is created only after the hero is moved to the start
            // position, so it starts out at the right tile.
            lineOfSight[hero.Id] = new LineOfSight(this, hero, hero.Position);

            // Key items are deleted from the hero's inventory, so keys picked up on an earlier
            // stage do not carry over to this one.
            for (int i = 0; i < hero.Items.Size; i++)
            {
                if (!hero.Items.IsSlotEmpty(i) && hero.Items.Get(i).Config.IsKey())
                {
                    hero.Items.Delete(i);
                }
            }

            // Per-stage hero counters are cleared here; CalcCompletionPercentage later reads
            // counters such as ActorsKilled and GoldCollected.
            hero.ClearStageCounters();
            
            IsBossStage = false;
            foreach (IMonsterDescription monsterDesc in desc.Imonsters)
            {
                IMonsterConfig conf = GameConfig.FindMonster(monsterDesc.race_id);
                if (conf == null)
                {
                    log.Error("Monster config not found for " + monsterDesc.race_id + ".");
                }
                else
                {
                    Monster monster;

                    // The number in the id is the current actor count. Because the hero occupies
                    // slot 0, the first monster becomes monster-1, and a skipped monster uses up
                    // no number.
                    string id = string.Format("monster-{0}", actors.Count);
                    IntVec2 position = new IntVec2(monsterDesc.Iposition.x, monsterDesc.Iposition.y);

                    // Validity check.
                    if (!Tile.IsWalkable(Map.Get(position)))
                    {
                        log.Error("Position {0} for monster {1} is wall.", position, id);
                        // A monster placed on a non-walkable tile is logged and left out; the
                        // stage continues without it.
                        continue;
                    }

                    monster = new Monster(conf, this, id, position, monsterDesc.Iloot_items, monsterDesc.drop_weapons);
                    actors.Add(monster);
                    lineOfSight[monster.Id] = new LineOfSight(this, monster, monster.Position);

                    // One boss among the monsters is enough to make this a boss stage, and
                    // CanFinish then also requires IsBossAlive to be false.
                    if (monster.IsBoss)
                    {
                        IsBossStage = true;
                    }
                }
            }
            
            if (ghost != null)
            {
                // The ghost has no placed position in the description, so a random position is
                // taken from Navigation; null means none was found.
                IntVec2? ghostPos = Navi.FindRandomPosition();
                if (ghostPos != null)
                {
                    // Validity check.
                    IntVec2 position = ghostPos.Value;
                    string ghostId = string.Format("ghost-{0}", ghost.id);
                    if (Tile.IsWalkable(Map.Get(position)))
                    {
                        // The ghost's HP comes from the levels table entry that matches the ghost
                        // hero's level; First throws when no entry matches.
                        Ghost ghostMonster = new Ghost(ghost, this, ghostId, position,
                            gameConfig.Ilevels.Where(l => l.level == ghost.Ihero.level).First().hp);
                        // The difference must be strictly smaller than the limit. With a hero at
                        // level 10 and a limit of 5, a level 13 ghost is added and a level 15
                        // ghost is dropped.
                        if (TorvaRio.UniMath.Mathf.Abs(ghostMonster.Level - hero.Level) < gameConfig.Ivariables.ghost_max_level_difference)
                        {
                            actors.Add(ghostMonster);
                            lineOfSight[ghostId] = new LineOfSight(this, ghostMonster, ghostMonster.Position);
                        }
                    }
                    else
                    {
                        log.Error("Position {0} for monster {1} is wall.", position, ghostId);
                    }
                }
                else
                {
                    log.Error("Unable to find a position for the ghost!");
                }
            }

            itemIdCounter = 0;
            items = new List<Item>();
            foreach (IItemDescription itemDesc in desc.Iitems)
            {
                IItemConfig conf = GameConfig.FindItem(itemDesc.item_id);
                // Validity check.
                string itemId = GetNextItemId();
                IntVec2 position = new IntVec2(itemDesc.Iposition.x, itemDesc.Iposition.y);
                if (!Tile.IsWalkable(Map.Get(position)))
                {
                    log.Error("Position {0} for item {1} is wall.", position, itemId);
                    continue;
                }
                items.Add(new Item(GameConfig.Ivariables, conf, itemId, position, itemDesc.ammo, itemDesc.gold, itemDesc.prop_reward_item_id, 0));
            }

            doors = new List<Door>();
            // Doors are derived from the map tiles rather than the description. Locked doors also
            // get the configured pick target value.
            foreach (IntVec2 pos in IntRect.MinSize(IntVec2.zero, Map.Size))
            {
                switch (Map.Get(pos))
                {
                case Tile.DOOR_LOCKED:
                    doors.Add(new Door(pos, DoorState.Locked, gameConfig.Ivariables.door_pick_target_value));
                    break;
                case Tile.DOOR_CLOSED:
                    doors.Add(new Door(pos, DoorState.Unlocked));
                    break;
                case Tile.DOOR_OPEN:
                    doors.Add(new Door(pos, DoorState.Open));
                    break;
                }
            }

            smokeEffects = new List<SmokeEffect>();

            actions = new List<ActionBase>();
            currentActorIndex = 0;
            // The first round covers every actor added above, including a ghost.
            numActors = actors.Count;

            TotalMonsterCount = desc.Imonsters.Count();
            // TotalGoldCount sums the gold amounts of all gold-class items placed at load time.
            // Together with TotalMonsterCount, it is a denominator for CalcCompletionPercentage.
            TotalGoldCount = Items.Where(it => it.Config.itemclass == ItemClass.gold).Select(it => it.Gold).Sum();
            ExplorableTileCount = 0;
            foreach (IntVec2 pos in Map.Bounds)
            {
                if (Tile.IsWall(Map.Get(pos)))
                {
                    ExplorableTileCount++;
                }
            }

            Visibility = new Visibility(this);
            Lighting = new Lighting(this);
            // Lighting must be refreshed before Visibility, because the IsLit filter reads
            // Lighting. Only tiles that are both in the hero's line of sight and lit are marked as
            // seen.
            Lighting.Refresh();
            Visibility.Refresh(
                lineOfSight[hero.Id].GetAllVisibleTiles().Where(p => IsLit(hero, p)));
            // InitTurn is deferred to the first Update, because it emits events that a stage
            // viewer has to be ready to receive.
            firstTurnInited = false;
        }

        /// <summary>
        /// Used only by Restore, which fills every field itself.
        /// </summary>
        private Stage()
        {
        }
        
        public bool CanFinish
        {
            get
            {
                // Finishing requires a living hero standing on the exit tile, a stage not already
                // finished, and, on a boss stage, every boss dead.
                return hero.HP > 0 && hero.Position == Map.EndPos && !IsFinished && !(IsBossStage && IsBossAlive());
            }
        }

        public bool IsFinished { get; private set; }

        public Actor CurrentActor
        {
            get
            {
                // Valid as long as currentActorIndex stays within the list; NextActor wraps it to
                // 0 at the end of each round.
                return actors[currentActorIndex];
            }
        }

        public Hero Hero
        {
            get
            {
                return hero;
            }
        }

        public IEnumerable<Actor> Actors
        {
            get
            {
                return actors;
            }
        }

        public IEnumerable<Item> Items
        {
            get
            {
                return items;
            }
        }

        public IEnumerable<Door> Doors
        {
            get
            {
                return doors;
            }
        }

        public Visibility Visibility { get; private set; }

        public Lighting Lighting { get; private set; }

        public Navigation Navi { get; private set; }

        public bool RevealAllTiles { get; private set; }

        public IGameConfig GameConfig { get; private set; }

        public int TotalMonsterCount { get; set; }

        public int ExplorableTileCount { get; private set; }

        public int TotalGoldCount { get; private set; }

        public bool IsFinalStage
        {
            get
            {
                // A count of 0 or less means no stage is ever final. With 5 stages, depth 5 and
                // deeper are final.
                return numStagesInDungeon > 0 && DepthInDungeon >= numStagesInDungeon;
            }
        }

        public bool IsBossStage { get; private set; }

        /// <summary>
        /// Only living bosses count, so a boss stage becomes finishable once all bosses reach zero
        /// HP.
        /// </summary>
        public bool IsBossAlive()
        {
            foreach (Actor a in actors)
            {
                if (a.IsBoss && a.HP > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds a stage from saved state. The hero is supplied separately, and the rest of the
        /// turn state restarts at the first actor with an empty action queue.
        /// </summary>
        public static Stage Restore(IGameConfig gameConfig, ISerializableStage src, Hero hero, int numStagesInDungeon)
        {
            Stage ret = new Stage();
            
            ret.DepthInDungeon = src.DepthInDungeon;
            ret.numStagesInDungeon = numStagesInDungeon;
            ret.GameConfig = gameConfig;
            ret.Map = Map.Restore(gameConfig, src.IMap);
            ret.hero = hero;
            ret.Rnd = new Rnd();
            ret.RevealAllTiles = false;
            
            ret.lineOfSight = new Dictionary<string, LineOfSight>();

            ret.actors = new List<Actor>();
            ret.actors.Add(hero);
            ret.lineOfSight[hero.Id] = new LineOfSight(ret, hero, hero.Position);

            ret.TotalMonsterCount = src.TotalMonsterCount;
            ret.ExplorableTileCount = src.ExplorableTileCount;
            ret.TotalGoldCount = src.TotalGoldCount;
            
            ret.IsFinished = src.IsFinished;

            ret.IsBossStage = false;
            // The saved actor list begins with the hero, because IActors exposes the actors list
            // with the hero at index 0. That entry is skipped, since the hero is passed in.
            foreach (ISerializableActor sActor in src.IActors.Skip(1))
            {
                Monster monster = null;
                // A race id with no monster config is restored as a ghost only when player info
                // was saved with it; otherwise the actor is dropped with a warning.
                if (gameConfig.FindMonster(sActor.RaceId) == null)
                {
                    if (sActor.IMonsterState.IPlayerInfo != null)
                    {
                        monster = Ghost.RestoreGhost(gameConfig, sActor, ret);
                    } else
                    {
                        log.Warning("Skipping monster " + sActor.RaceId + ", because config not found.");
                    }
                } else
                {
                    monster = Monster.Restore(gameConfig, sActor, ret);
                }

                if (monster != null)
                {
                    ret.actors.Add(monster);
                    ret.lineOfSight[monster.Id] = new LineOfSight(ret, monster, monster.Position);
                
                    if (monster.IsBoss)
                    {
                        ret.IsBossStage = true;
                    }
                }
            }

            // The saved counter is restored so that items created after loading do not reuse the
            // ids of items that already exist.
            ret.itemIdCounter = src.ItemIdCounter;
            ret.items = new List<Item>();
            foreach (ISerializableItem sItem in src.IItems)
            {
                ret.items.Add(Item.Restore(gameConfig, sItem));
            }

            ret.doors = new List<Door>();
            foreach (ISerializableDoor sDoor in src.IDoors)
            {
                ret.doors.Add(Door.Restore(gameConfig, sDoor));
            }

            ret.smokeEffects = new List<SmokeEffect>();
            foreach (ISerializableSmokeEffect sSmokeEffect in src.ISmokeEffects)
            {
                ret.smokeEffects.Add(SmokeEffect.Restore(gameConfig, sSmokeEffect));
            }
            
            ret.actions = new List<ActionBase>();
            ret.currentActorIndex = 0;
            ret.numActors = ret.actors.Count;
            
            ret.Navi = new Navigation(ret, ret.Rnd);
            // Seen tiles are rebuilt from the saved bytes instead of being recomputed, so earlier
            // exploration is kept.
            ret.Visibility = new Visibility(ret, src.Visibility);
            ret.Lighting = new Lighting(ret);
            ret.Lighting.Refresh();
            // Marked as already inited, so loading does not replay InitTurn and its events for the
            // current actor.
            ret.firstTurnInited = true;

            if (!ret.IsFinished)
            {
                // Only records a request; the next Update pass starts camping if the hero is the
                // current actor.
                ret.StartCamping();
            }
            
            return ret;
        }

        // Somewhat hacky here. We want to use the Unity's DateTime.Now-like funtioanlity,
        // but can't have game logic depend on it.
        // Performance-wise this property access is damn expensive, so some helper methods should
        // use it, cache such values (if appropriate) and use these values for entire method call
        // instead of repeatedly accessing this slow property.
        public long CurrentTimeInSeconds
        {
            get
            {
                return TimeUtils.CurrentSecondsSinceEpoch;
            }
        }

        // Public, because Hero needs to adjust price as he keeps camping.
        public int GetEnergyFillUpPrice()
        {
            // After the camping tutorial, the first refill ever costs nothing, which is the case
            // when the stage and total refill counts are both zero.
            if (Hero.HasCompletedTutorial(Tutorial.camping) && Hero.RefillCount + Hero.TotalRefillCount == 0)
            {
                return 0;
            }

            // Seconds still needed to fill up, minus time already accumulated since the last
            // replenishment. For example, 3 missing units at 60 s each give 180 s; with 50 s
            // elapsed, 130 s remain.
            int missingSeconds =
                (Hero.MaxEnergy - Hero.Energy) * GameConfig.Ivariables.energy_replenishment_seconds_per_unit -
                (int)(CurrentTimeInSeconds - Hero.LastEnergyReplenishedAt);

            if (missingSeconds <= 0)
            {
                return 0;
            }
            
            int secondsPerGem = Math.Max(1, GameConfig.Ivariables.energy_fill_up_cost_seconds_per_gem);
            // This is a ceiling division with a divisor of at least 1. At 60 s per gem, 130 s cost
            // (130 + 59) / 60 = 3 gems.
            return (missingSeconds + secondsPerGem - 1) / secondsPerGem;
        }
        
        /// <summary>
        /// Either refills energy completely or does nothing. When gems are short, no energy is
        /// added and no gems are taken. After a purchase, Update is asked to end camping and report
        /// the price.
        /// </summary>
        public void FillUpEnergy()
        {
            if (Hero.Energy >= Hero.MaxEnergy) {
                return;
            }

            int price = GetEnergyFillUpPrice();
            
            if (Hero.Gems >= price)
            {
                Hero.AddEnergy(Hero.MaxEnergy - hero.Energy);
                Hero.ConsumeGems(price);
                Hero.RefillCount = Hero.RefillCount + 1;
                StopCampingAfterSpeedUp(price);
            }
        }

        /// <summary>
        /// Update honours this request only when no idle-delay start applies at that moment. The
        /// flag is cleared on the same pass, whether or not camping started.
        /// </summary>
        public void StartCamping()
        {
            heroStartCampingRequested = true;
        }

        public void StopCampingAfterSpeedUp(int gemPrice)
        {
            heroStopCampingAfterSpeedUpRequested = true;
            heroCampingSpeedUpPrice = gemPrice;
        }

        /// <summary>
        /// Ids are the prefix item- plus a running counter, so repeated calls return item-0, item-1
        /// and so on.
        /// </summary>
        public string GetNextItemId()
        {
            string id = string.Format("item-{0}", itemIdCounter);
            itemIdCounter++;
            return id;
        }

        public Door GetDoorAt(IntVec2 pos)
        {
            foreach (Door d in doors)
            {
                if (d.Position == pos)
                {
                    return d;
                }
            }
            return null;
        }

        /// <summary>
        /// Shapes are tested relative to each actor's position, so a multi-tile actor is found from
        /// any tile it covers. The first living match in list order wins.
        /// </summary>
        public Actor GetActorAt(IntVec2 pos)
        {
            foreach (Actor a in actors)
            {
                if (a.HP > 0 && a.Shape.Contains(pos - a.Position))
                {
                    return a;
                }
            }
            return null;
        }

        /// <summary>
        /// Evaluated lazily. The offset is the actor's position minus pos, so both shapes are
        /// compared in the frame of pos.
        /// </summary>
        public IEnumerable<Actor> GetActorsAtShape(IntVec2 pos, Shape shape, Actor skipActor = null)
        {
            foreach (Actor actor in actors)
            {
                if (actor.HP > 0 && actor != skipActor && shape.Intersects(actor.Shape, actor.Position - pos))
                {
                    yield return actor;
                }
            }
        }

        /// <summary>
        /// Works tile by tile through GetActorAt, so an actor that covers several tiles of the
        /// rectangle is yielded once for each such tile.
        /// </summary>
        public IEnumerable<Actor> GetActorsAtRect(IntRect rect, Actor skipActor = null)
        {
            foreach (IntVec2 pos in rect)
            {
                Actor actor = GetActorAt(pos);
                if (actor != null && actor != skipActor)
                {
                    yield return actor;
                }
            }
        }

        public Actor GetActor(string id)
        {
            return actors.Find(x => x.Id == id);
        }

        /// <summary>
        /// A cheap square-range check, within maxDistance on each axis, runs before the full
        /// ShootAction.CanShoot test.
        /// </summary>
        public bool CanShootAnyActor(Actor actor, int maxDistance)
        {
            foreach (Actor other in actors)
            {
                if (other != actor && other.HP > 0 &&
                    Math.Abs(actor.Position.x - other.Position.x) <= maxDistance &&
                        Math.Abs(actor.Position.y - other.Position.y) <= maxDistance &&
                        ShootAction.CanShoot(this, actor, other))
                {
                    return true;
                }
            }

            return false;
        }

        public Actor FindActor(Predicate<Actor> match)
        {
            return actors.Find(match);
        }

        /// <summary>
        /// The four neighbours are checked in the order given by EnumerateCW90 starting from N. A
        /// torch only counts when its encoded facing points back toward fromPos, which is the
        /// negative of the step direction.
        /// </summary>
        public bool TryFindNeighboringTorchFrom(IntVec2 fromPos, out Direction torchDir)
        {
            foreach (Direction dir in DirectionExt.EnumerateCW90(Direction.N))
            {
                IntVec2 torchPos = fromPos + dir.ToIntVec2();
                if (Tile.IsTorch(Map.Get(torchPos)) && Tile.TorchTileToIntVec2(Map.Get(torchPos)) == -1 * dir.ToIntVec2())
                {
                    torchDir = dir;
                    return true;
                }
            }

            // On failure torchDir is still assigned, as an out parameter must be, and N is only a
            // placeholder.
            torchDir = Direction.N;
            return false;
        }

        public bool TryFindNeighboringEmptyTorchFrom(IntVec2 fromPos, out Direction torchDir)
        {
            foreach (Direction dir in DirectionExt.EnumerateCW90(Direction.N))
            {
                IntVec2 torchPos = fromPos + dir.ToIntVec2();
                // An empty torch slot is first converted to its torch tile so that the same facing
                // check can be reused.
                if (Tile.IsEmptyTorch(Map.Get(torchPos)) && Tile.TorchTileToIntVec2(Tile.EmptyTorchTileToTorch(Map.Get(torchPos))) == -1 * dir.ToIntVec2())
                {
                    torchDir = dir;
                    return true;
                }
            }

            torchDir = Direction.N;
            return false;
        }

        public bool CanGrabTorchFrom(IntVec2 pos, out Direction dir)
        {
            return TryFindNeighboringTorchFrom(pos, out dir);
        }

        public bool CanReturnTorchFrom(IntVec2 pos, out Direction dir)
        {
            return TryFindNeighboringEmptyTorchFrom(pos, out dir);
        }

        public bool AnyItemAt(IntVec2 pos, Func<Item, bool> test)
        {
            for (int i = 0; i < items.Count; i++)
            {
                Item item = items[i];
                if (item.Position == pos && test(item))
                {
                    return true;
                }
            }
            return false;
        }

        public IEnumerable<Item> GetItemsAt(IntVec2 pos, Func<Item, bool> filter = null)
        {
            for (int i = 0; i < items.Count; i++)
            {
                Item item = items[i];
                if (item.Position == pos && (filter == null || filter(item)))
                {
                    yield return item;
                }
            }
        }

        public IEnumerable<Item> GetItemsAtShape(IntVec2 pos, Shape shape, Func<Item, bool> filter = null)
        {
            for (int i = 0; i < items.Count; i++)
            {
                Item item = items[i];
                if (shape.Contains(item.Position - pos) && (filter == null || filter(item)))
                {
                    yield return item;
                }
            }
        }

        public Item GetItem(string id)
        {
            return items.Find(x => x.Id == id);
        }

        /// <summary>
        /// Nothing happens when no item has the id.
        /// </summary>
        public void RemoveItem(string id)
        {
            int idx = items.FindIndex(x => x.Id == id);
            if (idx >= 0 && idx < items.Count)
            {
                items.RemoveAt(idx);
            }
        }

        public void AddItem(Item item)
        {
            items.Add(item);
        }

        /// <summary>
        /// Only items the actor can currently see are considered. Ties keep the earlier item in the
        /// list, and items at distance 999 or more are never chosen.
        /// </summary>
        public Item LookForItem(Actor actor, Func<Item, bool> filter)
        {
            Item closestItem = null;
            int closestDist = 999;
            foreach (Item item in items)
            {
                if (filter(item) && CanSee(actor, item.Position))
                {
                    int dist = (item.Position - actor.Position).GetGridMagnitude();
                    if (dist < closestDist)
                    {
                        closestItem = item;
                        closestDist = dist;
                    }                        
                }                
            }
            return closestItem;     
        }

        /// <summary>
        /// Unlit tiles still count as lit for the actor's own tile and the eight tiles around it,
        /// which is a distance of at most 1 on both axes.
        /// </summary>
        public bool IsLit(Actor actor, IntVec2 pos)
        {
            return Lighting.Get(pos) || (Math.Abs(actor.Position.x - pos.x) <= 1 && Math.Abs(actor.Position.y - pos.y) <= 1);
        }

        /// <summary>
        /// The checks run from cheapest to costliest. Blinding smoke, whether on the viewer or on
        /// the target tile, only affects non-hero actors.
        /// </summary>
        public bool CanSee(Actor actor, IntVec2 pos)
        {
            if (!IsLit(actor, pos))
            {
                return false;
            }

            if (!lineOfSight[actor.Id].TestVisibility(pos))
            {
                return false;
            }

            if (!actor.IsHero && IsActorCoveredBySmoke(actor, SmokeEffectBit.Blindness))
            {
                return false;
            }

            if (!actor.IsHero && IsPositionCoveredBySmoke(pos, SmokeEffectBit.Blindness))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Identical to TestLineOfSight: only walls and obstacles tracked by the actor's line of
        /// sight matter, and lighting and smoke are ignored.
        /// </summary>
        public bool CanSeeWithDarknessIgnored(Actor actor, IntVec2 pos)
        {
            return lineOfSight[actor.Id].TestVisibility(pos);
        }

        public bool Raycast(Actor actor, Vector2 target, out IntVec2 iRes, out Vector2 res)
        {
            return lineOfSight[actor.Id].Raycast(target, out iRes, out res);
        }

        public bool TestLineOfSight(Actor actor, IntVec2 pos)
        {
            return lineOfSight[actor.Id].TestVisibility(pos);
        }

        /// <summary>
        /// An action queued for an actor that has since died counts as done, successful and
        /// turn-yielding, so the queue and the turn order keep moving.
        /// </summary>
        private ActionResult PerformAction(ActionBase action, List<EventBase> events)
        {
            if (action.Actor.HP > 0)
            {
                return action.Perform(events);
            } else
            {
                return new ActionResult { done = true, succeeded = true, yieldTurn = true };
            }
        }

        /// <summary>
        /// The outer loop runs while the hero is alive. Each pass performs queued actions, then
        /// updates hero camping, then refills the queue; the method returns only when a NeedsInput
        /// actor has no action.
        /// </summary>
        public void Update(List<EventBase> events)
        {
            while (hero.HP > 0)
            {
                // This code cannot not be in ctor, because it generates events - Stage viewer would need to
                // be initialized before Stage is created. Also, in a code at the end of Update method,
                // there's a possiblitity that new stage is created and Update is called. If first turn got
                // inited at that point, the diagnostic events would be generated before Stage is initalized,
                // which results in complete chaos.
                if (!firstTurnInited)
                {
                    CurrentActor.InitTurn(this, events);
                    firstTurnInited = true;
                }

                // An action that is not yet done stays at the head of the queue and is performed
                // again on the next iteration.
                while (actions.Count > 0)
                {
                    ActionBase a = actions[0];

                    IntVec2 startPos = a.Actor.Position;
                    ActionResult ret = PerformAction(a, events);
                    // Only non-hero actors are counted. After ten done-but-failed results in a
                    // row, a SkipTurnAction replaces the attempt, so the turn can advance.
                    if (!CurrentActor.IsHero && ret.done && !ret.succeeded)
                    {
                        actionFailCount++;
                        if (actionFailCount >= 10)
                        {
                            log.Warning("Looks like actor {0} cannot find a legal move - forcing SkipTurn.", CurrentActor.Id);
                            a = new SkipTurnAction();
                            a.Bind(this, CurrentActor);
                            ret = PerformAction(a, events);
                        }
                    }

                    // An action may answer with an alternative. The alternative replaces it at the
                    // head of the queue and is performed at once if allowed; chains are followed
                    // until no alternative remains. A refused alternative gives a not-done result.
                    while (ret.alternative != null)
                    {
                        actions.RemoveAt(0);
                        a = ret.alternative;
                        if (a.Actor.CanPerformAction(a))
                        {
                            actions.Insert(0, a);
                            ret = PerformAction(a, events);
                        }
                        else
                        {
                            ret = new ActionResult { done = false, succeeded = false };
                        }
                    }
                        
                    // Line-of-sight updates and event dispatch to actors run only after a finished
                    // hero action.
                    if (ret.done && a.Actor == hero)
                    {
                        HandleEvents(events);
                    }

                    // Runs after every action, finished or not. Refresh returns the tiles newly
                    // marked as seen, and an event is raised only if there are any.
                    List<IntVec2> visibleTiles = Visibility.Refresh(
                        lineOfSight[hero.Id].GetAllVisibleTiles().Where(p => IsLit(hero, p)));
                    
                    if (visibleTiles.Count > 0)
                    {
                        events.Add(new StageVisibilityChangedEvent { newVisibleTiles = visibleTiles.ToArray() });
                    }

                    if (ret.done)
                    {
                        actions.RemoveAt(0);

                        if (ret.succeeded)
                        {
                            // PrevPosition is the actor's position before the action started, not
                            // the position after any earlier action in the same turn.
                            a.Actor.PrevPosition = startPos;
                            a.ApplyEnergyCost(events);
                            // Any successful action stops camping and restarts the idle clock, so
                            // camping can only begin again after the initial delay or an explicit
                            // request.
                            bool wasCamping = CurrentActor.CampingStartedAt > 0;
                            long nowSec = CurrentTimeInSeconds;
                            CurrentActor.LastActionPerformedAt = nowSec;
                            CurrentActor.CampingStartedAt = 0;
                            CurrentActor.LastEnergyReplenishedAt = 0;
                            if (wasCamping && CurrentActor.IsHero)
                            {
                                events.Add(new ActorStoppedCampingEvent { actor = CurrentActor, didSpeedUp = false});
                            }
                            // A hero left with no energy and no sacrifice item starts camping
                            // immediately, without waiting for the idle delay.
                            if (CurrentActor.IsHero && CurrentActor.Energy <= 0 && !CurrentActor.HasSacrificeItem())
                            {
                                CurrentActor.CampingStartedAt = nowSec;
                                CurrentActor.LastEnergyReplenishedAt = CurrentActor.CampingStartedAt;
                                events.Add(new ActorStartedCampingEvent { actor = CurrentActor });
                            }
                            if (ret.yieldTurn)
                            {
                                bool newTurn = NextActor();

                                if (newTurn)
                                {
                                    // numActors is refreshed only when the round wraps, so
                                    // monsters created during the round join the next one.
                                    numActors = actors.Count;
                                    UpdateSmokeEffects(events);
                                }
                                
                                // InitTurn runs for whichever actor now holds the turn, including
                                // the hero after a wrap.
                                CurrentActor.InitTurn(this, events);
                                actionFailCount = 0;
                            }
                        }
                    }
                }

                // We want to continue camping while hero is idle (selecting action).

                if (!IsFinished && CurrentActor.IsHero)
                {
                    // The stop is applied only if the speed-up actually left the hero with energy
                    // and the hero was camping. The request flag is cleared below either way, so
                    // it never carries over to a later pass. The idle time counts anew from the
                    // stop, so camping does not start again before the initial delay has passed.
                    if (heroStopCampingAfterSpeedUpRequested
                            && CurrentActor.Energy > 0
                            && CurrentActor.CampingStartedAt > 0)
                    {
                        CurrentActor.LastActionPerformedAt = CurrentTimeInSeconds;
                        CurrentActor.CampingStartedAt = 0;
                        CurrentActor.LastEnergyReplenishedAt = 0;
                        events.Add(
                            new ActorStoppedCampingEvent
                            {
                                actor = CurrentActor,
                                didSpeedUp = true,
                                speedUpGemPrice = heroCampingSpeedUpPrice,
                            }
                        );
                    }

                    heroStopCampingAfterSpeedUpRequested = false;

                    // Though this check does repeat implicitly in case hero did an action, usually
                    // long time passes after finishing action and user starts camping, which causes
                    // unaffordable batches of energy restoration events being created.
                    if (CurrentActor.LastActionPerformedAt > 0)
                    {
                        // The camping block runs only after the hero has acted at least once on
                        // this stage, because LastActionPerformedAt stays 0 until then.
                        long nowSec = CurrentTimeInSeconds;

                        if (CurrentActor.CampingStartedAt == 0)
                        {
                            if (nowSec >= (CurrentActor.LastActionPerformedAt +
                                    GameConfig.Ivariables.energy_replenishment_initial_delay_seconds))
                            {
                                // Camping start is backdated to the end of the idle delay. With a
                                // last action at 1000 and a 30 s delay, a check at 1200 sets the
                                // start to 1030, and energy is counted from 1030.
                                CurrentActor.CampingStartedAt =
                                    CurrentActor.LastActionPerformedAt +
                                    GameConfig.Ivariables.energy_replenishment_initial_delay_seconds;
                                CurrentActor.LastEnergyReplenishedAt = CurrentActor.CampingStartedAt;
                                events.Add(new ActorStartedCampingEvent { actor = CurrentActor });
                            }
                            else if (heroStartCampingRequested)
                            {
                                // An explicit request starts camping now, even before the idle
                                // delay has passed.
                                CurrentActor.CampingStartedAt = nowSec;
                                CurrentActor.LastEnergyReplenishedAt = CurrentActor.CampingStartedAt;
                                events.Add(new ActorStartedCampingEvent { actor = CurrentActor });
                            }
                        }

                        if (CurrentActor.CampingStartedAt > 0)
                        {
                            // Whole units only; the remainder carries over. With 60 s per unit, a
                            // last replenishment at 1000 and now at 1150, 2 units are added and
                            // the mark moves to 1120, keeping 30 s.
                            long sinceLastRestoreSec = nowSec - CurrentActor.LastEnergyReplenishedAt;
                            int restoredUnits =
                                (int)(sinceLastRestoreSec / GameConfig.Ivariables.energy_replenishment_seconds_per_unit);

                            if (restoredUnits > 0)
                            {
                                int prevEnergy = CurrentActor.Energy;

                                CurrentActor.AddEnergy(restoredUnits);
                                CurrentActor.LastEnergyReplenishedAt +=
                                    restoredUnits * GameConfig.Ivariables.energy_replenishment_seconds_per_unit;

                                // The event is raised only when Energy actually increased.
                                if (CurrentActor.Energy > prevEnergy)
                                {
                                    events.Add(
                                        new ActorEnergyReplenishedEvent
                                        {
                                            actor = CurrentActor,
                                            prevEnergy = prevEnergy,
                                        }
                                    );
                                }
                            }
                        }
                    }

                    heroStartCampingRequested = false;
                }

                // Refills the queue for the current actor. A NeedsInput actor ends Update here. An
                // action refused by CanPerformAction is discarded, and the actor is asked again.
                while (actions.Count == 0)
                {
                    Actor a = CurrentActor;

                    // Do not init turn here. GetNextAction for NeedsInput actors just returns null.
                    // Later after some code in Update, InitTurn gets called and it performs damage etc;
                    // without proper view prepared, such events would cause invalid UI updates.

                    if (a.NeedsInput)
                    {
                        HandleEvents(events);
                        return;
                    }

                    ActionBase action = a.GetNextAction();
                    action.Bind(this, a);
                    if (a.CanPerformAction(action))
                    {
                        actions.Add(action);
                    }
                }
            }
        }

        /// <summary>
        /// Spawns one monster next to the generator, on the first tile in a random direction order
        /// that is in bounds, walkable, free of living actors and free of props. Nothing happens
        /// when no such tile exists or the race has no config.
        /// </summary>
        public void GenerateMonster(Monster gen, string raceId, List<EventBase> events)
        {
            IntVec2? pos = null;
            foreach (Direction dir in DirectionExt.IterateDirections(Rnd))
            {
                IntVec2 p = gen.Position + dir.ToIntVec2();
                if (!Map.Bounds.Contains(p))
                {
                    continue;
                }
                if (!Tile.IsWalkable(Map.Get(p)))
                {
                    continue;
                }
                if (GetActorAt(p) != null)
                {
                    continue;
                }
                if (AnyItemAt(p, item => item.Config.IsProp()))
                {
                    continue;
                }
                pos = p;
                break;
            }

            if (pos == null)
            {
                return;
            }

            IMonsterConfig conf = GameConfig.FindMonster(raceId);
            if (conf == null)
            {
                log.Error("Monster config not found for " + raceId + ".");
                return;
            }

            // The id uses the actor count. Because the shown code never removes actors, the count
            // keeps rising and a new id does not repeat an earlier one.
            string id = string.Format("monster-{0}", actors.Count);
            Monster monster = new Monster(conf, this, id, pos.Value, new string[0], false, gen.Id);
            actors.Add(monster);
            lineOfSight[monster.Id] = new LineOfSight(this, monster, monster.Position);
            // Spawned monsters raise TotalMonsterCount, so they also count toward completion.
            TotalMonsterCount++;
            events.Add(new StageMonsterGeneratedEvent {
                generator = gen,
                monster = monster,
            });
        }

        public void Finish()
        {
            IsFinished = true;
        }

        /// <summary>
        /// Applies the world effects of events that the line-of-sight caches and lighting depend
        /// on, then forwards the events to actors.
        /// </summary>
        private void HandleEvents(List<EventBase> events)
        {
            foreach (EventBase e in events)
            {
                if (e is StageActorMovedEvent)
                {
                    Actor actor = ((StageActorMovedEvent)e).actor;
                    lineOfSight[actor.Id].SetPosition(actor.Position);
                }

                if (e is StageActorPushedItemEvent)
                {
                    var spi = (StageActorPushedItemEvent)e;
                    if (spi.item.Config.IsProp() && spi.item.Config.height == ItemHeightClass.full)
                    {
                        foreach (Actor actor in actors)
                        {
                            // A full-height prop blocks sight, so both its old and new tiles are
                            // invalidated for every actor.
                            lineOfSight[actor.Id].Invalidate(new IntVec2[] { spi.item.Position, spi.prevPos });
                        }
                    }
                }

                if (e is StageActorBreakPropEvent)
                {
                    var brp = (StageActorBreakPropEvent)e;
                    if (brp.item.Config.IsProp() && brp.item.Config.height == ItemHeightClass.full)
                    {
                        foreach (Actor actor in actors)
                        {
                            lineOfSight[actor.Id].Invalidate(brp.item.Position);
                        }
                    }
                }

                if (e is StageActorOpenedDoorEvent)
                {
                    StageActorOpenedDoorEvent a = (StageActorOpenedDoorEvent)e;
                    // Only the opener's line of sight is invalidated at the door tile; other
                    // actors' cached views are left as they were.
                    lineOfSight[a.actor.Id].Invalidate(a.doorPos);
                }

                if (e is TorchBurnedOutEvent)
                {
                    TorchBurnedOutEvent tbe = (TorchBurnedOutEvent)e;
                    
                    // The item found under the id torch2 is inserted into the weapon slot named by
                    // the event, and lighting is recomputed because a light source changed.
                    tbe.actor.Weapons.Insert(tbe.slot, new EquippedItem(GameConfig.FindItem("torch2")));
                    Lighting.Refresh();
                }
            }
            DispatchEventsToActors(events);
        }

        /// <summary>
        /// Only ActionEvent instances are delivered, and only to living actors, each of which sees
        /// the whole list in order.
        /// </summary>
        private void DispatchEventsToActors(List<EventBase> events)
        {
            foreach (Actor actor in actors)
            {
                if (actor.HP > 0)
                {
                    foreach (EventBase e in events)
                    {
                        ActionEvent ae = e as ActionEvent;
                        if (ae != null)
                        {
                            actor.Event(ae);
                        }
                    }
                }
            }
        }

        // Returns true if at turn beginning.
        private bool NextActor()
        {
            // Advances past dead actors. With 4 actors at index 1, a dead actor 2 and a living
            // actor 3, the index becomes 3 and false is returned. If actor 3 is also dead, it
            // wraps to 0 and true is returned. Index 0 is never checked for HP.
            do
            {
                currentActorIndex++;
            }
            while (currentActorIndex < numActors && actors[currentActorIndex].HP <= 0);

            if (currentActorIndex >= numActors)
            {
                currentActorIndex = 0;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only ranged-weapon items under the actor's shape whose item id matches the equipped
        /// ranged weapon are used. AddAmmo reports how much was taken, and the rest stays on the
        /// item on the floor.
        /// </summary>
        public int PickUpSuitableAmmo(Actor actor)
        {
            EquippedItem weapon = actor.GetRangedWeapon();
            if (weapon == null)
            {
                return 0;
            }

            Item[] pickableItems =
                GetItemsAtShape(actor.Position, actor.Shape, item => item.Config.IsRangedWeapon()).ToArray();

            int totalTaken = 0;
            foreach (Item itm in pickableItems)
            {
                if (itm.ItemId == weapon.Id)
                {
                    int taken = actor.AddAmmo(itm.Ammo);
                    itm.SetAmmo(itm.Ammo - taken);
                    totalTaken += taken;
                }
            }
            return totalTaken;
        }

        /// <summary>
        /// Effects are kept in creation order, which GetTopmostSmokeEffectAt relies on.
        /// </summary>
        public SmokeEffect CreateSmokeEffect(int duration, IEnumerable<IntVec2> tiles, int effectBits, int damage)
        {
            SmokeEffect eff = new SmokeEffect(duration, tiles, effectBits, damage);
            smokeEffects.Add(eff);
            return eff;
        }

        /// <summary>
        /// Called once per round. Each effect loses one tick, and an expired effect is removed.
        /// Only its tiles not covered by any other effect are reported as dispersed.
        /// </summary>
        private void UpdateSmokeEffects(List<EventBase> eventList)
        {
            for (int i = 0; i < smokeEffects.Count; /* NOOP */)
            {
                smokeEffects[i].TicksLeft--;

                if (smokeEffects[i].TicksLeft <= 0)
                {
                    List<IntVec2> tilesToClear = new List<IntVec2>();
                    foreach (IntVec2 pos in smokeEffects[i].Tiles)
                    {
                        bool canClear = true;
                        // A tile shared with another effect stays covered, so it is left out of
                        // the dispersal event.
                        for (int j = 0; j < smokeEffects.Count && canClear != false; j++)
                        {
                            if (i != j && smokeEffects[j].Contains(pos))
                            {
                                canClear = false;
                            }
                        }
                        if (canClear)
                        {
                            tilesToClear.Add(pos);
                        }
                    }
                    if (tilesToClear.Count > 0)
                    {
                        eventList.Add(new StageSmokeBombDispersedEvent { tiles = tilesToClear.ToArray() });
                    }

                    // After a removal the index is not advanced, because the next effect has moved
                    // into slot i.
                    smokeEffects.RemoveAt(i);
                    continue;
                }

                i++;
            }
        }

        /// <summary>
        /// Returns the highest damage among all effects covering the actor, not a sum; 0 means no
        /// poisonous cover.
        /// </summary>
        public bool IsActorCoveredByPoisonousSmoke(Actor actor, out int damage)
        {
            damage = 0;

            foreach (SmokeEffect e in smokeEffects)
            {
                if (e.Damage > damage && e.CoversActor(actor))
                {
                    damage = e.Damage;
                }
            }
            return damage > 0;

        }

        public bool IsActorCoveredBySmoke(Actor actor, SmokeEffectBit effectBit)
        {
            foreach (SmokeEffect e in smokeEffects)
            {
                // Each SmokeEffectBit value is a bit position, so a value of 2 tests the mask 4.
                if ((e.EffectBits & (1 << ((int)effectBit))) != 0 && e.CoversActor(actor))
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsPositionCoveredBySmoke(IntVec2 pos)
        {
            foreach (SmokeEffect e in smokeEffects)
            {
                if (e.Contains(pos))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Searches from the newest effect back, so where effects overlap, the one created last is
        /// returned.
        /// </summary>
        public SmokeEffect GetTopmostSmokeEffectAt(IntVec2 pos)
        {
            for (int i = smokeEffects.Count - 1; i >= 0; i--)
            {
                if (smokeEffects[i].Contains(pos))
                {
                    return smokeEffects[i];
                }
            }
            return null;
        }

        public bool IsPositionCoveredBySmoke(IntVec2 pos, SmokeEffectBit effectBit)
        {
            foreach (SmokeEffect e in smokeEffects)
            {
                if ((e.EffectBits & (1 << ((int)effectBit))) != 0 && e.Contains(pos))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Combines kills, seen tiles and collected gold against stage totals; the last two
        /// arguments are passed as 0.
        /// </summary>
        public int CalcCompletionPercentage()
        {
            int seenTiles;
            int totalTiles;
            Visibility.CountSeenTiles(out seenTiles, out totalTiles);
            return DungeonUtil.GetCompletionPercentage(
                Hero.ActorsKilled.Count(),
                TotalMonsterCount,
                seenTiles,
                totalTiles,
                Hero.GoldCollected,
                TotalGoldCount,
                0,
                0
            );
        }

        /// <summary>
        /// These explicit members expose the live state to a saver; Restore reads the same members
        /// back.
        /// </summary>
        int ISerializableStage.DepthInDungeon
        {
            get { return DepthInDungeon; }
        }

        ISerializableMap ISerializableStage.IMap
        {
            get { return Map; }
        }

        IEnumerable<ISerializableActor> ISerializableStage.IActors
        {
            // The hero comes first in this sequence, which is why Restore skips the first saved
            // actor.
            get { return actors; }
        }

        IEnumerable<ISerializableItem> ISerializableStage.IItems
        {
            get { return items; }
        }

        byte[] ISerializableStage.Visibility
        {
            get { return Visibility.Bytes; }
        }

        IEnumerable<ISerializableSmokeEffect> ISerializableStage.ISmokeEffects
        {
            get { return smokeEffects; }
        }

        int ISerializableStage.ItemIdCounter
        {
            get { return itemIdCounter; }
        }

        IEnumerable<ISerializableDoor> ISerializableStage.IDoors
        {
            get { return doors; }
        }

        int ISerializableStage.TotalMonsterCount
        {
            get { return TotalMonsterCount; }
        }

        int ISerializableStage.ExplorableTileCount
        {
            get { return ExplorableTileCount; }
        }

        int ISerializableStage.TotalGoldCount
        {
            get { return TotalGoldCount; }
        }

        bool ISerializableStage.IsFinished
        {
            get { return IsFinished; }
        }
    }
}
