using System;
using System.Collections.Generic;
using System.Linq;
using MivaNia.Engine;
using MivaNia.Util;
using MivaNia.Messages;
using MivaNia.Dungeon;

namespace MivaNia.MetaGame
{
	/// <summary>
	/// The garage screen's game logic. It reads and changes the player data last handed to
	/// IGameEngine.UpdatePlayer (gold, free shop copies, seen items, the heroes' equipped items), and
	/// records the visit's changes per hero for GetEquipActions, which the client commits on leaving.
	/// </summary>
	public class HeroGarageEngine : EventLoop<IGameEvent>, IHeroGarageEngine
	{
		private readonly IGameEngine gameEngine;
		private readonly bool didReturnFromWorldMap;
		private readonly bool fadeIn;
		private readonly DungeonExitObject dungeonExitObject;

		private readonly List<HeroEquipAction> actions = new List<HeroEquipAction>();
		// Items of this visit taken from a free shop copy instead of bought with gold.
		private readonly List<EquippedItemConfig> freeCopies = new List<EquippedItemConfig>();

		private IHeroConfig selectedHero;
		private EquipSlotType selectedSlotType;
		private int selectedSlotIndex;

		private bool exit;
		private IWorldMapDungeon enterDungeon;

		public HeroGarageEngine(GameEngine gameEngine, bool didReturnFromWorldMap, bool fadeIn, DungeonExitObject dungeonExitObject)
		{
			this.gameEngine = gameEngine;
			this.didReturnFromWorldMap = didReturnFromWorldMap;
			this.fadeIn = fadeIn;
			this.dungeonExitObject = dungeonExitObject;

			// Until SelectHero runs, the last selected hero (or the first one) is the selection.
			IGameConfig config = this.gameEngine.Config;
			selectedHero = config.Iheros.FirstOrDefault(h => h.id == this.gameEngine.PlayerData.last_selected_hero) ?? config.Iheros.FirstOrDefault();

			StartEventLoop();
		}

		public IPlayerData PlayerData { get { return gameEngine.PlayerData; } }
		public IHeroConfig SelectedHero { get { return selectedHero; } }
		public IHeroProgress HeroProgress { get { return Progress; } }

		private PlayerData Player { get { return (PlayerData)gameEngine.PlayerData; } }
		private HeroProgress Progress { get { return Player.hero_progress.Find(h => h.id == selectedHero.id); } }

		public List<IEquippedItemConfig> GetEquippedItems()
		{
			return Progress.Iequipped_items.ToList();
		}

		public void SelectHero(int index, IHeroConfig heroConfig)
		{
			selectedHero = heroConfig;
			QueueEvent(new HeroGarageSelectHeroEvent { Hero = heroConfig });
			CalculateHeroStats();
		}

		public void SelectEquipSlot(EquipSlotType slotType, int index)
		{
			selectedSlotType = slotType;
			selectedSlotIndex = index;
		}

		/// <summary>
		/// Lands in the selected slot when it fits the item and is free, else in the first free slot
		/// of the item's type. A free shop copy is used before gold.
		/// </summary>
		public void EquipItem(IItemConfig item)
		{
			int index = FindFreeSlot(item);
			if (index < 0) {
				return;
			}
			PlayerData player = Player;
			ShopItem freeCopy = player.shop_items.Find(s => s.item_id == item.id && s.count > 0);
			if (freeCopy == null && player.gold < item.gold) {
				return;
			}

			EquippedItemConfig equipped = new EquippedItemConfig { item = (ItemConfig)gameEngine.Config.FindItem(item.id), slot_type = SlotTypeOf(item), slot_index = index };
			if (freeCopy != null) {
				freeCopy.count--;
				freeCopies.Add(equipped);
			} else {
				player.gold -= item.gold;
			}
			Progress.equipped_items.Add(equipped);
			GetAction().equip.Add(equipped);
			QueueEvent(new HeroGarageEquipEvent { Item = equipped.item, SlotType = equipped.slot_type, SlotIndex = index });
			CalculateHeroStats();
		}

		/// <summary>
		/// Removes the item from the selected slot. An item the hero had before this visit is sold at
		/// its resale value; one bought in this visit is returned for what it cost.
		/// </summary>
		public void UnequipItem(IItemConfig item)
		{
			EquippedItemConfig equipped = GetEquippedAt(selectedSlotType, selectedSlotIndex);
			if (equipped == null || item == null || equipped.item.id != item.id) {
				return;
			}
			PlayerData player = Player;
			HeroEquipAction action = GetAction();
			Progress.equipped_items.Remove(equipped);
			if (!action.equip.Remove(equipped)) {
				action.unequip.Add(equipped);
				player.gold += GetItemResaleValue(item);
			} else if (freeCopies.Remove(equipped)) {
				player.shop_items.Find(s => s.item_id == item.id).count++;
			} else {
				player.gold += item.gold;
			}
			QueueEvent(new HeroGarageUnequipEvent { Item = equipped.item, SlotType = equipped.slot_type, SlotIndex = equipped.slot_index });
			CalculateHeroStats();
		}

		/// <summary>
		/// True when the item is a configured, equippable item and a slot of its type has room for it.
		/// </summary>
		public bool CanEquipItem(IItemConfig item)
		{
			return FindFreeSlot(item) >= 0;
		}

		public void MarkItemAsSeen(string itemId)
		{
			if (!Player.seen_items.Contains(itemId)) {
				Player.seen_items.Add(itemId);
				GetAction().seen.Add(itemId);
			}
		}

		public bool IsSlotInUse(EquipSlotType slotType, int index)
		{
			return GetEquippedAt(slotType, index) != null;
		}

		/// <summary>
		/// Only items the hero had before this visit can be sold.
		/// </summary>
		public bool CanSellItem(EquipSlotType slotType, int index)
		{
			EquippedItemConfig equipped = GetEquippedAt(slotType, index);
			return equipped != null && !GetAction().equip.Contains(equipped);
		}

		public int GetItemResaleValue(IItemConfig item)
		{
			return (int)Math.Round(item.gold * gameEngine.Config.Ivariables.resale_value);
		}

		/// <summary>
		/// Builds the hero as a dungeon would from its progress and reads the dungeon's own stat
		/// formulas (Abilities).
		/// </summary>
		public void CalculateHeroStats()
		{
			IGameConfig config = gameEngine.Config;
			IPlayerData player = PlayerData;
			Hero hero = new Hero(config, selectedHero, player.name, Progress, 0, player.gems, player.gold, 0, 0, player.completed_tutorials);
			Abilities abilities = new Abilities(config, hero);
			QueueEvent(new HeroGarageStatsChangeEvent
			{
				RangedHurt = abilities.CalcRangedHurt(),
				Magic = abilities.CalcMagic(),
				Armor = abilities.CalcArmor(),
				Accuracy = abilities.CalcAccuracy(),
				Evasion = abilities.CalcEvasion(),
				MeleeHurt = abilities.CalcMeleeHurt()
			});
		}

		public void EnterDungeon(IWorldMapDungeon dungeon)
		{
			enterDungeon = dungeon;
			exit = true;
		}

		/// <summary>
		/// One action for each hero changed in this visit.
		/// </summary>
		public List<HeroEquipAction> GetEquipActions()
		{
			return actions.Where(a => a.equip.Count + a.unequip.Count + a.seen.Count > 0).ToList();
		}

		public IItemConfig GetItemAt(EquipSlotType slotType, int index)
		{
			EquippedItemConfig equipped = GetEquippedAt(slotType, index);
			return equipped == null ? null : equipped.item;
		}

		public bool CanUpgradeTrait()
		{
			return CanUpgradeTraitOnLevel(Progress.level);
		}

		/// <summary>
		/// A hero earns one trait upgrade for each level above the one of its last upgrade
		/// (last_stat_upgrade); only one upgrade runs at a time, and only on a trait below the max.
		/// </summary>
		public bool CanUpgradeTraitOnLevel(int level)
		{
			HeroProgress hero = Progress;
			return !hero.locked && hero.trait_upgrade == null && level > hero.last_stat_upgrade && GetUpgradeTimes(hero).Count > 0;
		}

		/// <summary>
		/// In seconds.
		/// </summary>
		public Dictionary<LevelUpTrait, int> GetUpgradeTimes(IHeroProgress hero)
		{
			return GetUpgradeCosts(hero, u => u.minutes * 60);
		}

		public Dictionary<LevelUpTrait, int> GetUpgradeGemCosts(IHeroProgress hero)
		{
			return GetUpgradeCosts(hero, u => u.gems);
		}

		public Dictionary<LevelUpTrait, int> GetUpgradeGoldCosts(IHeroProgress hero)
		{
			return GetUpgradeCosts(hero, u => u.gold);
		}

		public void Exit()
		{
			enterDungeon = null;
			exit = true;
		}

		protected override IEnumerator<IGameEvent> Loop()
		{
			yield return new HeroGarageStartEvent
			{
				Engine = this,
				Config = gameEngine.Config,
				DidReturnFromWorldMap = didReturnFromWorldMap,
				DungeonExitObject = dungeonExitObject,
				FadeIn = fadeIn
			};

			while (!exit) {
				yield return null;
			}

			yield return new HeroGarageExitEvent { EnterDungeon = enterDungeon, SelectedHero = selectedHero };
		}

		/// <summary>
		/// Traits at the max value, or with no config row for the value they would reach, are left
		/// out.
		/// </summary>
		private Dictionary<LevelUpTrait, int> GetUpgradeCosts(IHeroProgress hero, Func<ITraitUpgradeConfig, int> cost)
		{
			IGameConfig config = gameEngine.Config;
			Dictionary<LevelUpTrait, int> costs = new Dictionary<LevelUpTrait, int>();
			foreach (LevelUpTrait trait in Enum.GetValues(typeof(LevelUpTrait))) {
				int value = trait == LevelUpTrait.strength ? hero.strength : trait == LevelUpTrait.agility ? hero.agility : hero.brains;
				ITraitUpgradeConfig upgrade = config.Itrait_upgrades.FirstOrDefault(u => u.level == value + 1);
				if (value < config.Ivariables.max_trait_value && upgrade != null) {
					costs[trait] = cost(upgrade);
				}
			}
			return costs;
		}

		private HeroEquipAction GetAction()
		{
			HeroEquipAction action = actions.Find(a => a.id == selectedHero.id);
			if (action == null) {
				action = new HeroEquipAction { id = selectedHero.id, equip = new List<EquippedItemConfig>(), unequip = new List<EquippedItemConfig>(), seen = new List<string>() };
				actions.Add(action);
			}
			return action;
		}

		private EquippedItemConfig GetEquippedAt(EquipSlotType slotType, int index)
		{
			return Progress.equipped_items.Find(e => e.slot_type == slotType && e.slot_index == index);
		}

		private static EquipSlotType SlotTypeOf(IItemConfig item)
		{
			switch (item.itemclass) {
			case ItemClass.weapon: return EquipSlotType.weapon;
			case ItemClass.clothing: return EquipSlotType.armor;
			case ItemClass.magic: return EquipSlotType.magic;
			default: return EquipSlotType.backpack;
			}
		}

		/// <summary>
		/// The slot an item would land in, or -1 when it is unknown, not equippable or its slots
		/// are full. Slot counts are the dungeon hero's bag sizes (Actor, Hero); a two-handed
		/// weapon takes both weapon slots.
		/// </summary>
		private int FindFreeSlot(IItemConfig item)
		{
			if (item == null || gameEngine.Config.FindItem(item.id) == null || !item.IsItemEquippable()) {
				return -1;
			}
			EquipSlotType slotType = SlotTypeOf(item);
			int slots = slotType == EquipSlotType.armor ? 1 : slotType == EquipSlotType.backpack ? Progress.backpack_size : 2;
			int used = Progress.equipped_items.Where(e => e.slot_type == slotType).Sum(e => Math.Max(1, e.item.slots));
			if (used + Math.Max(1, item.slots) > slots) {
				return -1;
			}
			if (slotType == selectedSlotType && selectedSlotIndex < slots && !IsSlotInUse(slotType, selectedSlotIndex)) {
				return selectedSlotIndex;
			}
			for (int i = 0; i < slots; i++) {
				if (!IsSlotInUse(slotType, i)) {
					return i;
				}
			}
			return -1;
		}
	}
}
