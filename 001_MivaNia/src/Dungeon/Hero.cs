/*
 * Builds and runs the player's actor in a dungeon. The constructor takes stats from progress and
 * config and places each equipped item into its weapon, clothing, backpack or spell bag, while
 * Restore rebuilds a saved hero through RestoreBase. Turn input moves one way: SetNextAction
 * stores an action, NeedsInput reports whether one is still wanted, and GetNextAction hands it out
 * once and clears it. GetEquippedItems turns the bags back into slot configs, and tutorial
 * progress is kept as bit flags in one int.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorvaRio.Debug;
using TorvaRio.Math;

using MivaNia.Messages;

namespace MivaNia.Dungeon
{
    public class Hero : Actor
    {
        public Hero(
            IGameConfig gameConfig,
            IHeroConfig heroConfig, 
            string name, 
            IHeroProgress progress, 
            int hp, 
            int gems, 
            int gold,
            int energy,
            int maxEnergy,
            int completedTutorials) :
            base("hero", 
                 IntVec2.zero,
                 Shape.tile,
                 progress.id,
                 heroConfig.skill,
                 progress.strength,
                 progress.agility,
                 progress.brains,
                 hp,
                 energy,
                 maxEnergy)
        {
            Name = name;
            Level = progress.level;
            XP = progress.xp;
            Gold = gold;
            Gems = gems;
            CompletedTutorials = completedTutorials;

            // Sized before the equip loop, since backpack placement below is bounded by
            // Items.Size.
            Items.SetSize(progress.backpack_size);

            foreach (IEquippedItemConfig e in progress.Iequipped_items)
            {
                EquippedItem equippedItem = new EquippedItem(e.Iitem);

                if (GameConfigHelper.IsRangedWeapon(e.Iitem))
                {
                    // Keeps the smaller of this weapon's ammo and the running total, so the result
                    // never exceeds this weapon's ammo; starting from 0 with ammo 10 it becomes
                    // 10.
                    RangedAmmo = Math.Min(e.Iitem.ammo, RangedAmmo + e.Iitem.ammo);
                }

                if (GameConfigHelper.IsBurningTorch(e.Iitem))
                {
                    // A burning torch starts with the full tick count from config rather than a
                    // saved value.
                    equippedItem.Ticks = gameConfig.Ivariables.torch_ticks;
                }

                // An entry is placed only if its item class matches the slot and its index lies
                // inside the bag; other entries are skipped without error, so a hero can load with
                // fewer items than progress lists.
                switch (e.slot_type)
                {
                case EquipSlotType.weapon:
                    if (e.Iitem.itemclass == ItemClass.weapon && e.slot_index < Weapons.Size)
                    {
                        Weapons.Insert(e.slot_index, equippedItem);
                    }
                    break;
                case EquipSlotType.armor:
                    if (e.Iitem.itemclass == ItemClass.clothing && e.slot_index < Clothing.Size)
                    {
                        Clothing.Insert(e.slot_index, equippedItem);
                    }
                    break;
                case EquipSlotType.backpack:
                    if (e.Iitem.itemclass == ItemClass.item && e.slot_index < Items.Size)
                    {
                        Items.Insert(e.slot_index, equippedItem);
                    }
                    break;
                case EquipSlotType.magic:
                    if (e.Iitem.itemclass == ItemClass.magic && e.slot_index < Spells.Size)
                    {
                        Spells.Insert(e.slot_index, equippedItem);
                    }
                    break;
                }
            }

            nextAction = null;
            // An empty revive cost list gives 0 from FirstOrDefault, which Max lifts to 1, so the
            // first revive costs at least 1.
            NextReviveCost = Math.Max(1, gameConfig.Ivariables.Irevive_costs.FirstOrDefault());
        }

        /// <summary>
        /// Called only by Restore, which fills the fields through RestoreBase.
        /// </summary>
        private Hero()
        {
        }

        private static ILogger log
        {
            get {
                // Created lazily on first use; the declaring type of this getter is Hero, so the
                // logger takes that name.
                if (s_log == null)
                {
                    var moduleName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name;
                
                    s_log = Dbg.GetLogger (moduleName);
                }
                return s_log;
            }
        }
        private static ILogger s_log; 

        public static Hero Restore(IGameConfig gameConfig, ISerializableActor src)
        {
            Hero result = new Hero();
            RestoreBase(result, gameConfig, src);

            // A restored hero starts with no queued action, so NeedsInput asks for one unless the
            // hero is frozen.
            result.nextAction = null;

            return result;
        }

        /// <summary>
        /// Walks every bag and emits one config per filled slot, keeping the slot index so the
        /// constructor can put each item back in the same place; the cast requires each Config to
        /// be an ItemConfig.
        /// </summary>
        public List<EquippedItemConfig> GetEquippedItems()
        {
            List<EquippedItemConfig> result = new List<EquippedItemConfig>();

            foreach (var bag in ItemBags)
            {
                EquippedItemBag equippedBag = bag.Value;
                for (int i = 0; i < equippedBag.Size; ++i)
                {
                if (equippedBag.IsSlotEmpty(i))
                {
                    continue;
                }

                EquippedItem equippedItem = equippedBag.Get(i);
                result.Add(new EquippedItemConfig { item = (ItemConfig)equippedItem.Config, slot_type = SlotType(bag.Key), slot_index = i });
                }
            }

            return result;
        }

        #region Input

        public void SetNextAction(ActionBase action)
        {
            nextAction = action;
        }

        public override bool IsHero {
            get {
                return true;
            }
        }

        public override bool NeedsInput {
            get {
                // A frozen hero does not need input because GetNextAction supplies a skip for it.
                return ! IsFrozen() && nextAction == null;
            }
        }

        public override ActionBase GetNextAction() {
            ActionBase action;
            if (IsFrozen())
            {
                action = new SkipTurnAction();
            }
            else 
            {
                action = nextAction;
            }
            // Cleared in both branches, so an action queued while frozen is dropped and each
            // action is handed out at most once.
            nextAction = null;
            return action;
        }

        #endregion
        /// <summary>
        /// Inverse of the slot mapping used in the constructor; any other bag type throws, which
        /// aborts GetEquippedItems.
        /// </summary>
        private EquipSlotType SlotType(ItemBagType bagType)
        {
            switch (bagType)
            {
                case ItemBagType.Weapons: return EquipSlotType.weapon;
                case ItemBagType.Items: return EquipSlotType.backpack;
                case ItemBagType.Clothing: return EquipSlotType.armor;
                case ItemBagType.Spells: return EquipSlotType.magic;
                default: 
                    throw new Exception("Dont know how to convert ItemBagType " + bagType + " to EquipSlotType!");
            }
        }

        /// <summary>
        /// Determines whether the Hero can perform the given action. 
        /// This catches hero states such as fainted or used up.
        /// </summary>
        /// <returns><c>true</c> if the action may be carried out; otherwise, <c>false</c>.</returns>
        /// <param name="action">Action.</param>
        public override bool CanPerformAction(ActionBase action)
        {
            // The action argument is not examined; a sacrifice item allows any action even at zero
            // energy, and otherwise energy must be positive.
            if (HasSacrificeItem()) { return true; }

            return Energy > 0;
        }

        public void SetTutorialCompleted(Tutorial tutorial)
        {
            // Each tutorial owns one bit, so tutorial value 3 sets the bit worth 8. Shift counts
            // on int are taken modulo 32, so only values 0 to 31 get distinct bits.
            CompletedTutorials |= 1 << (int)tutorial;
        }

        public bool HasCompletedTutorial(Tutorial tutorial)
        {
            return (CompletedTutorials & (1 << (int)tutorial)) != 0;
        }
        /// <summary>
        /// Set by SetNextAction and consumed by GetNextAction; null means the hero is waiting for
        /// input.
        /// </summary>
        private ActionBase nextAction;
    }
}
