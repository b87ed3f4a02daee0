/*
 * Classifies item configs through extension methods by item class, target, speciality, range,
 * armour and id prefix, and finds item and monster configs by id. Several predicates overlap:
 * every weapon-class item is a weapon-or-shield, and one with both range and armour is both ranged
 * and a shield.
 */
using System;
using System.Linq;

namespace MivaNia
{
	public static class GameConfigHelper
	{
		public static MivaNia.Messages.IItemConfig FindItem(this MivaNia.Messages.IGameConfig gameConfig, string itemId)
		{
			// Returns null when no item has the id, unlike the First lookup used when restoring
			// equipped items.
			return gameConfig.Iitems.FirstOrDefault(item => item.id == itemId);
		}

		public static MivaNia.Messages.IMonsterConfig FindMonster(this MivaNia.Messages.IGameConfig gameConfig, string monsterId)
		{
			return gameConfig.Imonsters.FirstOrDefault(monster => monster.id == monsterId);
		}

		public static bool IsItemEquippable(this Messages.IItemConfig cfg)
		{
			return
				cfg.itemclass == Messages.ItemClass.item ||
				cfg.itemclass == Messages.ItemClass.magic ||
				cfg.itemclass == Messages.ItemClass.weapon||
				cfg.itemclass == Messages.ItemClass.clothing;
		}

		public static bool CanBeUsedByDraggingToUseItemAreaFromInventory(this Messages.IItemConfig cfg)
		{
			// From the inventory, any item with a target or any magic item qualifies; from the
			// stage, only non-magic items aimed at an actor do.
			return cfg.target != Messages.ItemTarget.none || cfg.itemclass == Messages.ItemClass.magic;
		}

		public static bool CanBeUsedByDraggingToUseItemAreaFromStage(this Messages.IItemConfig cfg)
		{
			return cfg.target == Messages.ItemTarget.actor && cfg.itemclass != Messages.ItemClass.magic;
		}

		public static bool IsArmor(this Messages.IItemConfig cfg)
		{
			return cfg.itemclass == Messages.ItemClass.clothing;
		}

		public static bool IsRangedWeapon(this Messages.IItemConfig cfg)
		{
			// Ranged is any weapon-class item with positive range. Melee needs range 0, positive
			// damage and no armour, and a weapon-class item with armor > 0 counts as a shield.
			return cfg.itemclass == Messages.ItemClass.weapon && cfg.range > 0;
		}

		public static bool IsUnarmedWeapon(this Messages.IItemConfig cfg)
		{
			// The prefix tests are case-sensitive, so an id starting with "Unarmed" does not
			// match.
			return
				cfg.itemclass == Messages.ItemClass.weapon&&
				(cfg.id.StartsWith("unarmed") || cfg.id.StartsWith("ranged_unarmed"))
			;
		}

		public static bool IsPotion(this Messages.IItemConfig cfg)
		{
			return cfg.itemclass == Messages.ItemClass.item && cfg.id.StartsWith("potion");
		}

		public static bool IsHealthPotion(this Messages.IItemConfig cfg)
		{
			// An item counts as a health potion only if it has item class item, the "potion" id
			// prefix and positive hp.
			return IsPotion(cfg) && cfg.hp > 0;
		}

		public static bool IsBurningTorch(this Messages.IItemConfig cfg)
		{
			// Torch and key are decided by speciality alone, whatever the item class.
			return cfg.speciality == Messages.ItemSpeciality.torch;
		}

		public static bool IsKey(this Messages.IItemConfig cfg)
		{
			return cfg.speciality == Messages.ItemSpeciality.key;
		}

		public static bool IsWeaponOrShield(this Messages.IItemConfig cfg)
		{
			return cfg.itemclass == Messages.ItemClass.weapon;
		}

		public static bool IsTwoHandedWeapon(this Messages.IItemConfig cfg)
		{
			// Two-handed means exactly two slots; any other slot count is not two-handed.
			return cfg.itemclass == Messages.ItemClass.weapon && cfg.slots == 2;
		}

		public static bool IsMeleeWeapon(this Messages.IItemConfig cfg)
		{
			return cfg.itemclass == Messages.ItemClass.weapon && cfg.range == 0 && cfg.damage > 0 && cfg.armor <= 0;
		}

		public static bool IsShield(this Messages.IItemConfig cfg)
		{
			return cfg.itemclass == Messages.ItemClass.weapon && cfg.armor > 0;
		}

		public static bool IsUsedByThrowing(this Messages.IItemConfig cfg)
		{
			// Area-targeted items are the ones thrown.
			return cfg.target == Messages.ItemTarget.area;
		}

		public static bool IsProp(this Messages.IItemConfig cfg)
		{
			return cfg.itemclass == Messages.ItemClass.prop;
		}

		public static bool IsTrap(this Messages.IItemConfig cfg)
		{
			return cfg.itemclass == Messages.ItemClass.trap;
		}
	}
}
