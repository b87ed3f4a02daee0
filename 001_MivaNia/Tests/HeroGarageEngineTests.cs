/*
 * Tests the hero garage as GameEngine hands it out. StartGarage builds a fresh config and player,
 * starts an engine, and takes the garage from the first HeroGarageStartEvent. The garage changes
 * the player object the test holds, so tests read gold, shop items and hero progress straight from
 * it. Next reads events in the order the garage raises them. Covered are hero selection, buying
 * and refunding equipment, stats, trait upgrade prices and refusals, and leaving for a dungeon
 * directly or through the world map.
 */
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using MivaNia.Engine;
using MivaNia.Messages;
using MivaNia.MetaGame;
using MivaNia.Dungeon;

namespace MivaNia.Test
{
	[TestFixture]
	public class HeroGarageEngineTests
	{
		IGameEngine engine;
		GameConfig config;
		PlayerData player;

		/// <summary>
		/// Runs GameEngine up to the garage. The garage works on this player object, so tests may
		/// change it afterwards.
		/// </summary>
		IHeroGarageEngine StartGarage(int gold)
		{
			config = TestGameConfig.Get();
			config.variables.revive_costs = new List<int>();
			// Caps traits at 3, so in the upgrade tests a trait already at 3 gets no price and a
			// hero with all three at 3 has nothing to upgrade.
			config.variables.max_trait_value = 3;
			player = TestHelpers.NewPlayer(config);
			player.gold = gold;
			engine = TestHelpers.StartNewEngine();
			engine.UpdateConfig(config);
			engine.UpdatePlayer(player);
			return Next<HeroGarageStartEvent>().Engine;
		}

		T Next<T>() where T : class, IGameEvent
		{
			// A direct cast, so an event of another type fails the test with an
			// InvalidCastException instead of turning into null.
			return (T)engine.WaitUntilEvent(typeof(T));
		}

		IItemConfig Item(string id)
		{
			return config.FindItem(id);
		}

		HeroProgress Progress(string heroId)
		{
			return player.hero_progress.Find(h => h.id == heroId);
		}

		[Test]
		public void SelectHero()
		{
			IHeroGarageEngine garage = StartGarage(0);
			IHeroConfig hero = config.heros[3];
			garage.SelectHero(3, hero);

			Assert.AreSame(hero, Next<HeroGarageSelectHeroEvent>().Hero);
			Assert.AreSame(hero, garage.SelectedHero);
			// Index 3 of config.heros pairs with the progress entry "hero4", and the garage hands
			// out that same object from the player.
			Assert.AreSame(Progress("hero4"), garage.HeroProgress);
		}

		[Test]
		public void BuyUsesFreeCopyBeforeGoldAndRecordsAction()
		{
			IHeroGarageEngine garage = StartGarage(10);
			player.shop_items.Add(new ShopItem { item_id = "sword1", count = 1 });
			garage.SelectEquipSlot(EquipSlotType.weapon, 1);
			garage.MarkItemAsSeen("sword1");

			garage.EquipItem(Item("sword1"));
			HeroGarageEquipEvent equipped = Next<HeroGarageEquipEvent>();
			Assert.AreEqual("sword1", equipped.Item.id);
			Assert.AreEqual(EquipSlotType.weapon, equipped.SlotType);
			Assert.AreEqual(1, equipped.SlotIndex);
			// The first sword takes the one free shop copy: gold stays at 10 and the shop count
			// drops to 0.
			Assert.AreEqual(10, player.gold);
			Assert.AreEqual(0, player.shop_items[0].count);

			// With the free copy used up, the second sword is paid for and takes all 10 gold; it
			// lands in slot 0, not in the slot selected earlier.
			garage.EquipItem(Item("sword1"));
			Assert.AreEqual(0, Next<HeroGarageEquipEvent>().SlotIndex);
			Assert.AreEqual(0, player.gold);

			// Both equips are gathered into one action for hero1, and the item marked as seen is
			// listed with them and added to the player's seen items.
			HeroEquipAction action = garage.GetEquipActions().Single();
			Assert.AreEqual("hero1", action.id);
			Assert.AreEqual(2, action.equip.Count);
			CollectionAssert.AreEqual(new[] { "sword1" }, action.seen);
			CollectionAssert.Contains(player.seen_items, "sword1");
		}

		[Test]
		public void ReturnRefundsPurchase()
		{
			IHeroGarageEngine garage = StartGarage(10);
			garage.SelectEquipSlot(EquipSlotType.weapon, 0);
			garage.EquipItem(Item("sword1"));
			Assert.AreEqual(0, player.gold);
			Assert.IsFalse(garage.CanSellItem(EquipSlotType.weapon, 0));

			// Unequipping the sword just bought gives back the full 10 gold and drops the pending
			// equip, so no action is left to report.
			garage.UnequipItem(Item("sword1"));
			HeroGarageUnequipEvent unequipped = Next<HeroGarageUnequipEvent>();
			Assert.AreEqual("sword1", unequipped.Item.id);
			Assert.AreEqual(0, unequipped.SlotIndex);
			Assert.AreEqual(10, player.gold);
			Assert.IsEmpty(garage.GetEquipActions());
		}

		[Test]
		public void StatsFromTraitsAndItems()
		{
			// hero4: strength 1, agility 3, brains 2
			IHeroGarageEngine garage = StartGarage(65);
			garage.SelectHero(3, config.heros[3]);
			garage.EquipItem(Item("sword1"));
			garage.EquipItem(Item("ranged1"));
			garage.EquipItem(Item("clothing1"));

			// The selection and each item bring the stats anew; the last have all three items.
			HeroGarageStatsChangeEvent stats = null;
			for (int i = 0; i < 4; i++)
				stats = Next<HeroGarageStatsChangeEvent>();
			Assert.AreEqual(1 + 1, stats.MeleeHurt);
			Assert.AreEqual(1 + 2, stats.RangedHurt);
			Assert.AreEqual(2, stats.Magic);
			Assert.AreEqual(1, stats.Armor);
			Assert.AreEqual(3, stats.Accuracy);
			Assert.AreEqual(1, stats.Evasion);
		}

		[Test]
		public void TraitUpgradeCosts()
		{
			IHeroGarageEngine garage = StartGarage(0);
			// Each upgrade step costs its level times 10 in gold and takes its level in minutes,
			// so prices can be traced from the trait values.
			config.trait_upgrades.ForEach(u => { u.gold = u.level * 10; u.minutes = u.level; });
			// hero2: strength 3 (the max), agility 1, brains 2; a level above its last upgrade.
			HeroProgress hero = Progress("hero2");
			hero.level = 2;
			garage.SelectHero(1, config.heros[1]);

			Assert.IsTrue(garage.CanUpgradeTrait());
			Assert.IsTrue(garage.CanUpgradeTraitOnLevel(2));
			// Prices follow each trait's next value: agility 1 to 2 costs 2 * 10 = 20 gold and 2
			// minutes, 120 s; brains 2 to 3 costs 30 gold and 180 s. Strength is already at 3 and
			// is missing from every dictionary.
			Assert.AreEqual(new Dictionary<LevelUpTrait, int> { { LevelUpTrait.agility, 120 }, { LevelUpTrait.brains, 180 } }, garage.GetUpgradeTimes(hero));
			Assert.AreEqual(new Dictionary<LevelUpTrait, int> { { LevelUpTrait.agility, 20 }, { LevelUpTrait.brains, 30 } }, garage.GetUpgradeGoldCosts(hero));
			Assert.AreEqual(new Dictionary<LevelUpTrait, int> { { LevelUpTrait.agility, 1 }, { LevelUpTrait.brains, 1 } }, garage.GetUpgradeGemCosts(hero));
		}

		[Test]
		public void TraitUpgradeNotAllowed()
		{
			IHeroGarageEngine garage = StartGarage(0);
			HeroProgress hero = Progress("hero1");
			Assert.IsFalse(garage.CanUpgradeTrait(), "no level gained since the last upgrade");

			hero.level = 2;
			// The running upgrade is set on the progress object itself, and the garage sees it on
			// the next check.
			hero.trait_upgrade = new TraitUpgrade { trait = LevelUpTrait.brains };
			Assert.IsFalse(garage.CanUpgradeTrait(), "an upgrade is running");

			hero.trait_upgrade = null;
			hero.strength = hero.agility = hero.brains = 3;
			Assert.IsFalse(garage.CanUpgradeTrait(), "every trait at the max");
			// With no trait below the cap, the cost dictionary is empty, not null.
			Assert.IsEmpty(garage.GetUpgradeGoldCosts(hero));
		}

		[Test]
		public void FailedPurchasesChangeNothing()
		{
			IHeroGarageEngine garage = StartGarage(5);
			garage.SelectEquipSlot(EquipSlotType.weapon, 0);
			garage.EquipItem(Item("sword1"));
			// The sword costs 10, so 5 gold buys nothing and no equip action is recorded.
			Assert.AreEqual(5, player.gold, "too little gold");
			Assert.IsEmpty(garage.GetEquipActions());

			player.gold = 30;
			garage.EquipItem(Item("sword1"));
			garage.EquipItem(Item("sword1"));
			garage.EquipItem(Item("sword1"));
			// From 30 gold, two swords cost 20. The third finds the weapon slots full and is
			// refused without charge.
			Assert.AreEqual(10, player.gold, "full slot");
			Assert.AreEqual(2, garage.GetEquippedItems().Count);

			garage.UnequipItem(Item("sword2"));
			Assert.AreEqual(2, garage.GetEquippedItems().Count, "not the item in the slot");

			ItemConfig unknown = new ItemConfig { id = "clothing99", itemclass = ItemClass.clothing };
			Assert.IsFalse(garage.CanEquipItem(unknown));
			// An id the config does not know, and gold, which is not equipment, are both refused
			// by CanEquipItem.
			Assert.IsFalse(garage.CanEquipItem(Item("gold1")));
			garage.EquipItem(unknown);
			Assert.AreEqual(10, player.gold);
			Assert.AreEqual(2, garage.GetEquippedItems().Count, "unknown item");
		}

		[Test]
		public void EnterDungeonFromGarage()
		{
			IHeroGarageEngine garage = StartGarage(0);
			garage.SelectHero(1, config.heros[1]);
			WorldMapDungeon dungeon = new WorldMapDungeon { area = 1, dungeon = 2 };
			garage.EnterDungeon(dungeon);

			HeroGarageExitEvent exit = Next<HeroGarageExitEvent>();
			Assert.AreSame(dungeon, exit.EnterDungeon);
			Assert.AreSame(config.heros[1], exit.SelectedHero);
			MivaNia.Dungeon.Dungeon entered = Next<DungeonEnteredEvent>().dungeon;
			// The dungeon takes its index from the world-map entry and its hero race from the hero
			// selected in the garage.
			Assert.AreEqual(2, entered.DungeonIndex);
			Assert.AreEqual("hero2", entered.Hero.RaceId);
		}

		[Test]
		public void RunGoesThroughWorldMapIntoDungeon()
		{
			IHeroGarageEngine garage = StartGarage(10);
			garage.SelectHero(2, config.heros[2]);
			garage.EquipItem(Item("sword1"));
			garage.Exit();

			// Leaving the garage without a dungeon gives a null target, and the world map starts
			// next.
			Assert.IsNull(Next<HeroGarageExitEvent>().EnterDungeon);
			Next<WorldMapStartEvent>().Engine.EnterDungeon(new WorldMapDungeon { area = 1, dungeon = 1 });
			Next<WorldMapExitEvent>();
			MivaNia.Dungeon.Dungeon entered = Next<DungeonEnteredEvent>().dungeon;
			Assert.AreEqual("hero3", entered.Hero.RaceId);
			// The sword bought in the garage shows up in the dungeon hero's first weapon slot.
			Assert.AreEqual("sword1", entered.Hero.Weapons.Get(0).Config.id);
		}
	}
}
