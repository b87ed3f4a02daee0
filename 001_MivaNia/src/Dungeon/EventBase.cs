/*
 * Declares the event payloads the dungeon game posts through IGameEvent. They are plain classes
 * with public fields and no behaviour or initializers, so every reference field starts null and
 * every number starts at zero until the sender fills it. EventBase is the common root, and
 * ActionEvent adds the actor that caused the event. The types fall into run-level events, which
 * cover entering, exiting and summarising a dungeon or stage, and per-turn stage events such as
 * moves, attacks, spells, doors, bombs, smoke and visibility changes.
 */
using System.Collections.Generic;
using MivaNia.Engine;
using TorvaRio.Math;
using MivaNia.Messages;

namespace MivaNia.Dungeon {

    /// <summary>
    /// Empty root type; deriving from it is what makes each class here an IGameEvent.
    /// </summary>
    public abstract class EventBase : IGameEvent {}


    /// <summary>
    /// Base for events caused by one actor; subclasses add only the details that differ per action.
    /// </summary>
    public abstract class ActionEvent : EventBase {
        public Actor actor;
    }

    // Global:

    public class DungeonEnteredEvent : EventBase {
        public Dungeon dungeon;
    }

    /// <summary>
    /// Exit summary. It is not an ActionEvent, so it carries indices, totals and hero state instead
    /// of an acting actor.
    /// </summary>
    public class DungeonExitedEvent : EventBase {
        public int areaIndex;
        public int dungeonIndex;
        public int stageIndex;
        public bool survived;
        public int energy;
        public int xp;
        public int gems;
        public int gold;
        // Needed to evaluate quests
        public int goldBeforeDungeon;
        public int xpBeforeDungeon;
        public int levelBeforeDungeon;
        public string hero;
        /// <summary>
        /// The list fields have no initializer, so a consumer has to handle null as well as empty.
        /// </summary>
        public List<EquippedItemConfig> equippedItems;
        public int completedTutorials;
        public List<string> monstersKilled;
        public List<ISoulCircleData> soulCircles;
        public bool heroHasChest;
    }

    public class TorchBurnedOutEvent : ActionEvent {
        public int slot;
    }

    public class ActorUsedEnergyEvent : ActionEvent {
        /// <summary>
        /// Only the value before the use is recorded; no field holds the amount spent or the value
        /// after it.
        /// </summary>
        public int prevEnergy;
    }

    public class ActorLostHPBecauseOutOfEnergyEvent : ActionEvent {
        public int amount;
    }

    public class ActorLostHPBecausePoisonEvent : ActionEvent {
        public int amount;
    }

    public class DungeonWaitForDescriptionEvent : EventBase {
        public int areaIndex;
        public int dungeonIndex;
    }

    public class StageEnteredEvent : EventBase {
        public int areaIndex;
        public int dungeonIndex;
        public int stageIndex;
        public Dungeon dungeon;
        public Stage stage;
        public StageType type;
    }

    public class StageExitedEvent : EventBase {}

    public class HeroRevivedEvent : EventBase {}

    /// <summary>
    /// Counts come in collected-versus-total pairs, such as monstersKilled out of monsterCount, and
    /// XP is split by source with no total field.
    /// </summary>
    public class ShowStageCompletedScreenEvent : EventBase {
        public Dungeon dungeon;
        public int completedStageIndex; // 0 to dungeonStageCount-1
        public int dungeonStageCount;
        public int monstersKilled;
        public int monsterCount;
        public int goldCollected;
        public int goldCount;
        public int tilesExplored;
        public int tileCount;

        public int finishedXp;
        public int monsterXp;
        public int exploreXp;
        public int goldXp;
    }

    /// <summary>
    /// Unlike the stage screen, this adds secretsXp and the crown amount before the run, and it has
    /// no stage index.
    /// </summary>
    public class ShowDungeonCompletedScreenEvent : EventBase {
        public Dungeon dungeon;
        public int dungeonIndex;

        public int finishedXp;
        public int monstersKilled;
        public int monsterCount;
        public int monsterXp;
        public int goldCollected;
        public int goldCount;
        public int goldXp;
        public int tilesExplored;
        public int tileCount;
        public int exploredXp;
        public int secretsXp;

        public int prevCrownAmount;
    }

    /// <summary>
    /// Derives from EventBase rather than ActionEvent: the acting creature is the generator field,
    /// and the new creature is the monster field.
    /// </summary>
    public class StageMonsterGeneratedEvent : EventBase {
        public Actor generator;
        public Actor monster;
    }

    public class StageActorSkippedTurnEvent : ActionEvent {
    }

    public class StageActorMovedEvent : ActionEvent {
        public IntVec2 prevPos;
        public bool isRepeatedMovement;
    }

    /// <summary>
    /// Carries only the item and its previous position; no field holds the new position.
    /// </summary>
    public class StageItemMovedEvent : EventBase {
        public Item item;
        public IntVec2 prevPos;
    }

    public class StageActorPushedItemEvent : ActionEvent {
        public Item item;
        public IntVec2 prevPos;
    }

    public class StageActorHitPropEvent : ActionEvent {
        public Item item;
        public int damage;
    }

    public class StageActorBreakPropEvent : ActionEvent {
        public Item item;
        public Item rewardItem;
        public int rewardGoldAmount;
    }

    public class StageActorAttackedEvent : ActionEvent {
        public Actor target;
        public AttackResult result;
        public int damage;
    }

    public class StageActorAttackedEmptySpaceEvent : ActionEvent {
        public IntVec2 tgtPos;
    }

    public class StageActorCastSpellOnAreaEvent : ActionEvent {
        public SpellCastResult result;
        public IItemConfig spellCfg;
        public IntVec2 tgtPos;
    }

    public class StageActorCastSpellOnActorEvent : ActionEvent {
        public SpellCastResult result;
        public IItemConfig spellCfg;
        public Actor target;
        public int damage;
    }

    public class StageActorShotEvent : ActionEvent {
        public Actor target;
        public AttackResult result;
        public int damage;
        public string rangedWeaponId;
        public int numWeapons;
        public AmmoType ammoType; // ignore if not Shot
    }

    public class StageActorThrewItemEvent : ActionEvent {
        public Actor target;
        public AttackResult result;
        public int damage;
        public EquippedItem item;
    }

    public class StageActorLostHPEvent : ActionEvent {
        public int prevHP;
    }

    public class StageActorDiedEvent : ActionEvent {
        public Actor killedBy;
        public int goldBonus;
        public int xpBonus;
        public string reason;
        public ActorDeathType deathType;
    }

    public class StageActorOpenedDoorEvent : ActionEvent {
        public IntVec2 doorPos;
    }

    public class StageActorUnlockedDoorEvent : ActionEvent {
        public IntVec2 doorPos;
        public bool didHaveKey;
    }

    public class StageActorPickedLockEvent : ActionEvent {
        public IntVec2 doorPos;
        public int prevValue;
        public int newValue;
        public int goal;
    }

    /// <summary>
    /// Targets and their damage sit in two separate arrays rather than in one array of pairs.
    /// </summary>
    public class StageBombExplodedEvent : ActionEvent {
        public IntVec2 position;
        public int range;
        public Actor[] targetActors;
        public int[] targetDamage;
        public bool visualExplosion; // false if explosion happens after dungeon exit action
    }

    /// <summary>
    /// Holds the affected tiles together with position and range; the dispersed event below repeats
    /// just the tiles.
    /// </summary>
    public class StageSmokeBombEvent : EventBase {
        public IItemConfig itemCfg;
        public IntVec2 position;
        public int range;
        public IntVec2[] tiles;
    }

    public class StageSmokeBombDispersedEvent : EventBase {
        public IntVec2[] tiles;
    }

    /// <summary>
    /// Only tiles that became visible are listed; no field lists tiles that stopped being visible.
    /// </summary>
    public class StageVisibilityChangedEvent : EventBase {
        public IntVec2[] newVisibleTiles;
    }
}
