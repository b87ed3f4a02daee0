using System;
using System.Collections.Generic;
using MivaNia.Engine;
using MivaNia.Messages;

namespace MivaNia.MetaGame
{
	/// <summary>
	/// The garage screen's contract. Most calls act on the currently selected hero and the selected
	/// equip slot, so SelectHero and SelectEquipSlot must run before EquipItem, UnequipItem or
	/// CanEquipItem for those calls to reach the intended hero and slot.
	/// </summary>
	public interface IHeroGarageEngine : IGameEventLoop
	{
		/// <summary>
		/// General information about the entire player account, do not modify this.
		/// </summary>
		IPlayerData PlayerData { get; }

		/// <summary>
		/// Currently selected hero in the rotation syle carousel.
		/// </summary>
		IHeroConfig SelectedHero { get; }

		/// <summary>
		/// Progress for the currently selected hero.
		/// </summary>
		IHeroProgress HeroProgress { get; }

		/// <summary>
		/// Use the currently selected hero to access all of their equipped items currently.
		/// </summary>
		/// <returns>A list of equipped items.</returns>
		List<IEquippedItemConfig> GetEquippedItems();

		/// <summary>
		/// Selects the hero at the given index of the carousel.
		/// </summary>
		/// <param name="index">Position of the hero in the carousel.</param>
		/// <param name="heroConfig">The hero to select.</param>
		void SelectHero(int index, IHeroConfig heroConfig);

		/// <summary>
		/// The active equip slot that is available to buy or view the options for. (note, the two slots are the offhand for without a weapon, with a shield, or if they have a two handed weapon the spot they can swap between two handed weapons) To switch between them do not call EquipItem, and instead call SelectEquipSlot.
		/// </summary>
		/// <param name="slotType">For a hero, feet, torso, head</param>
		/// <param name="index">Depends to the hero configuration of the slots. For a troll you may have two hand slots where the second is smaller (at configuration) and not used to wield a weapon.</param>
		void SelectEquipSlot(EquipSlotType slotType, int index);

		/// <summary>
		/// Using the currently selected slot of the currently equipped item, try and move this item to their action bar.
		/// </summary>
		/// <param name="item">The item to equip</param>
		void EquipItem(IItemConfig item);

		/// <summary>
		/// Using the currently selected slot of the currently equipped item, try and remove this item to their action bar.
		/// </summary>
		/// <param name="item">The item to unequip</param>
		void UnequipItem(IItemConfig item);

		/// <summary>
		/// If an item is already equipped in a slot, check to see if this item will replace it and if this player should even have the item added to this slot.
		/// </summary>
		/// <param name="item">Item to check</param>
		/// <returns>Can an item be equipped.</returns>
		bool CanEquipItem(IItemConfig item);

		/// <summary>
		/// Once an item is seen it loses its will_be_used flag to indicate to the player it is new.
		/// </summary>
		/// <param name="itemId">Item ID to remove the flag.</param>
		void MarkItemAsSeen(string itemId);

		/// <summary>
		/// Check to see is a slot (for example, leg slot 1) is being used by an item currently.
		/// </summary>
		/// <param name="slotType">What equip slot where you are checking, for example a hero would open up leg</param>
		/// <param name="index">at a variance of 0-1.</param>
		/// <returns>Is the slot in use.</returns>
		bool IsSlotInUse(EquipSlotType slotType, int index);

		/// <summary>
		/// For a given slot, check to see if this item can be sold.
		/// </summary>
		/// <param name="slotType">What equip slot where you are checking, for example a hero would open up leg</param>
		/// <param name="index">at a variance of 0-1.</param>
		/// <returns>Can this currently equipped slot be soldd.</returns>
		bool CanSellItem(EquipSlotType slotType, int index);

		/// <summary>
		/// Get the current amount of gold a user is economically worth. This will be converted to a GLD amount.
		/// </summary>
		/// <param name="item">Item type with their .GoldValue amounts.</param>
		/// <returns>the amount of a user is economically worth.</returns>
		int GetItemResaleValue(IItemConfig item);

		/// <summary>
		/// For the currently selected hero, go thru all equippped slots both free and gaining bonuses from the situation.
		/// </summary>
		void CalculateHeroStats();

		/// <summary>
		/// Starts a run with the given world-map dungeon, taken from world-map data.
		/// </summary>
		void EnterDungeon(IWorldMapDungeon dungeon);
		/// <summary>
		/// Lists the equip actions available for the currently selected hero.
		/// </summary>
		List<HeroEquipAction> GetEquipActions();
		/// <summary>
		/// The slot is identified by type plus index, in the same way as IsSlotInUse and
		/// CanSellItem.
		/// </summary>
		IItemConfig GetItemAt(EquipSlotType slotType, int index);
		bool CanUpgradeTrait();
		/// <summary>
		/// Takes an explicit level, so a caller can test a level other than the hero's current one.
		/// </summary>
		bool CanUpgradeTraitOnLevel(int level);
		/// <summary>
		/// These three methods take a hero progress argument rather than using HeroProgress, so
		/// they can price upgrades for any hero, with the result keyed by trait.
		/// </summary>
		Dictionary<LevelUpTrait, int> GetUpgradeTimes(IHeroProgress hero);
		Dictionary<LevelUpTrait, int> GetUpgradeGemCosts(IHeroProgress hero);
		Dictionary<LevelUpTrait, int> GetUpgradeGoldCosts(IHeroProgress hero);
		/// <summary>
		/// Leaves the garage screen.
		/// </summary>
		void Exit();
	}
}
