/*
 * NUnit tests that start a full game engine, feed it a test config and a fresh player, wait for
 * the hero garage to open, and then drive the garage engine taken from that start event. They
 * check the startup event order, player data updates, and the gold and slot rules for equipping,
 * unequipping and reselling items. Each test builds its own engine and player, so nothing carries
 * over between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using MivaNia.Util;
using MivaNia.Messages;
using MivaNia.Engine;
using MivaNia.MetaGame;

namespace MivaNia.Test
{
    [TestFixture]
    public class HeroGarageTests
    {
        [SetUp]
        public void Setup()
        {
            // Sends debug logging to the console before each test so engine output shows in the
            // test run.
            TorvaRio.Debug.Dbg.InitConsoleOutputLogger();
        }

        [Test]
        public void EngineStartup()
        {
            IGameEngine engine = TestHelpers.StartNewEngine();

            // Loading is the first event the engine emits after Start, before any config or player
            // data is supplied.
            Assert.IsInstanceOf<GameLoadingEvent>(TestHelpers.WaitNextEvent(engine));

            GameConfig config = TestGameConfig.Get();
            engine.UpdateConfig(config);
            engine.UpdatePlayer(TestHelpers.NewPlayer(config));

            // Both updates are acknowledged in call order, and only then does the game start and
            // open the hero garage.
            Assert.IsInstanceOf<GameConfigUpdatedEvent>(TestHelpers.WaitNextEvent(engine));
            Assert.IsInstanceOf<GamePlayerDataUpdatedEvent>(TestHelpers.WaitNextEvent(engine));
            Assert.IsInstanceOf<GameStartEvent>(TestHelpers.WaitNextEvent(engine));
            Assert.IsInstanceOf<HeroGarageStartEvent>(TestHelpers.WaitNextEvent(engine));
        }

        [Test]
        public void LevelUp()
        {
            IGameEngine engine = TestHelpers.StartNewEngine();

            Assert.IsInstanceOf<GameLoadingEvent>(TestHelpers.WaitNextEvent(engine));

            GameConfig config = TestGameConfig.Get();
            PlayerData playerData = TestHelpers.NewPlayer(config);

            engine.UpdateConfig(config);
            engine.UpdatePlayer(playerData);

            TestHelpers.WaitUntilEvent(engine, typeof(HeroGarageStartEvent));

            HeroProgress currentHero = playerData.hero_progress.First();
            HeroProgress newHero = playerData.hero_progress.Where(h => h.id == currentHero.id).First();

            // Setup new hero config
            newHero.xp = 110;
            newHero.level = 2;

            // Setup new player data
            List<HeroProgress> heroProgress = playerData.hero_progress
                .TakeWhile(h => h.id != currentHero.id)
                .ToList();

            // TakeWhile stops at the first hero with currentHero's id; since currentHero is the
            // first entry, the list starts empty and ends up holding only newHero.
            heroProgress.Add(newHero);

            playerData.hero_progress = heroProgress;


            HeroProgress levelTestHero = playerData.hero_progress.Find(h => h.id == currentHero.id);

            // Check the hero data and verify it is sane
            Assert.AreNotSame(levelTestHero.xp, currentHero.xp);
            // Confirms the replacement list holds the edited xp of 110 before it is sent.
            Assert.AreEqual(levelTestHero.xp, 110);

            // Send the new data and wait for an update
            engine.UpdatePlayer(playerData);

            Assert.IsInstanceOf<GamePlayerDataUpdatedEvent>(TestHelpers.WaitNextEvent(engine));
        }

        [Test]
        public void Equip()
        {
            IGameEngine engine = TestHelpers.StartNewEngine();

            GameConfig config = TestGameConfig.Get();
            engine.UpdateConfig(config);

            PlayerData playerData = TestHelpers.NewPlayer(config);
            // In this config sword1 costs 10 gold, so 100 gold covers both purchases below (100 to
            // 90, then 80).
            playerData.gold = 100;

            engine.UpdatePlayer(playerData);

            var startEvent = TestHelpers.WaitUntilEvent(engine, typeof(HeroGarageStartEvent)) as HeroGarageStartEvent;
            Assert.NotNull(startEvent);

            // The garage engine comes from the start event; all equipping goes through it rather
            // than the game engine.
            var garageEngine = startEvent.Engine;
            Assert.NotNull(garageEngine);

            var sword = FindItem(config, "sword1");
            var clothing = FindItem(config, "clothing1");
            Assert.NotNull(sword);

            // Selects the first configured hero at index 0; the slot and equip queries below apply
            // to this hero.
            garageEngine.SelectHero(0, config.Iheros.First());

            Assert.AreEqual(0, garageEngine.GetEquippedItems().Count);

            // CanEquipItem and EquipItem are checked against this selected weapon slot.
            garageEngine.SelectEquipSlot(EquipSlotType.weapon, 0);

            Assert.IsTrue(garageEngine.CanEquipItem(sword));

            garageEngine.EquipItem(sword);

            var equippedItems = garageEngine.GetEquippedItems();

            Assert.AreEqual(1, equippedItems.Count);

            // Equipping buys the item: gold falls from 100 to 90, and the item lands in the
            // selected slot type and index.
            Assert.AreEqual(90, garageEngine.PlayerData.gold);
            Assert.AreEqual("sword1", equippedItems.First().Iitem.id);
            Assert.AreEqual(0, equippedItems.First().slot_index);
            Assert.AreEqual(EquipSlotType.weapon, equippedItems.First().slot_type);

            // A second sword is still allowed; selecting weapon slot 1 targets the free slot for
            // it.
            Assert.IsTrue(garageEngine.CanEquipItem(sword));
            garageEngine.SelectEquipSlot(EquipSlotType.weapon, 1);
            Assert.IsTrue(garageEngine.CanEquipItem(sword));

            garageEngine.EquipItem(sword);

            Assert.AreEqual(80, garageEngine.PlayerData.gold);

            equippedItems = garageEngine.GetEquippedItems();

            Assert.AreEqual(2, equippedItems.Count);

            garageEngine.SelectEquipSlot(EquipSlotType.weapon, 1);
            // With weapon slots 0 and 1 both filled, a further sword is refused whichever of them
            // is selected, while clothing can still be equipped.
            Assert.IsFalse(garageEngine.CanEquipItem(sword));

            garageEngine.SelectEquipSlot(EquipSlotType.weapon, 0);
            Assert.IsFalse(garageEngine.CanEquipItem(sword));

            Assert.IsTrue(garageEngine.CanEquipItem(clothing));
        }

        [Test]
        public void Unequip()
        {
            IGameEngine engine = TestHelpers.StartNewEngine();

            GameConfig config = TestGameConfig.Get();
            engine.UpdateConfig(config);

            PlayerData playerData = TestHelpers.NewPlayer(config);

            engine.UpdatePlayer(playerData);

            var startEvent = TestHelpers.WaitUntilEvent(engine, typeof(HeroGarageStartEvent)) as HeroGarageStartEvent;
            Assert.NotNull(startEvent);

            var garageEngine = startEvent.Engine;
            Assert.NotNull(garageEngine);

            var sword = FindItem(config, "sword1");
            Assert.NotNull(sword);

            garageEngine.SelectHero(0, config.Iheros.First());

            Assert.AreEqual(0, garageEngine.GetEquippedItems().Count);

            garageEngine.SelectEquipSlot(EquipSlotType.weapon, 0);

            Assert.IsTrue(garageEngine.CanEquipItem(sword));

            garageEngine.EquipItem(sword);

            // The player starts with 0 gold, so the first purchase fails and the slot stays empty.
            Assert.IsNull(garageEngine.GetItemAt(EquipSlotType.weapon, 0));

            // My attempting to buy sword. Will succeed.
            playerData.gold = 20;
            // Raising gold to 20 and resending player data lets the same EquipItem call succeed.
            engine.UpdatePlayer(playerData);

            garageEngine.EquipItem(sword);

            Assert.IsNotNull(garageEngine.GetItemAt(EquipSlotType.weapon, 0));

            garageEngine.SelectEquipSlot(EquipSlotType.weapon, 0);
            // Unequip acts on the selected slot 0, after which GetItemAt returns null again.
            garageEngine.UnequipItem(sword);

            Assert.IsNull(garageEngine.GetItemAt(EquipSlotType.weapon, 0));
        }

        [Test]
        public void UnequipPreviouslyEarned()
        {
            IGameEngine engine = TestHelpers.StartNewEngine();

            GameConfig config = TestGameConfig.Get();
            engine.UpdateConfig(config);

            var sword = FindItem(config, "sword1");
            var potion = FindItem(config, "potion1");
            var armor = FindItem(config, "clothing4");

            PlayerData playerData = TestHelpers.NewPlayer(config);

            IHeroConfig heroConfig = config.Iheros.First();
            HeroProgress hero = playerData.hero_progress.Where(p => p.id == heroConfig.id).First();

            // Items written into the hero's progress before UpdatePlayer count as already owned:
            // the garage reports their slots in use and sellable.
            hero.equipped_items.Add(new EquippedItemConfig{ item = sword,  slot_index = 0, slot_type = EquipSlotType.weapon });
            hero.equipped_items.Add(new EquippedItemConfig{ item = potion, slot_index = 0, slot_type = EquipSlotType.backpack });
            hero.equipped_items.Add(new EquippedItemConfig{ item = armor,  slot_index = 0, slot_type = EquipSlotType.armor });

            engine.UpdatePlayer(playerData);

            var startEvent = TestHelpers.WaitUntilEvent(engine, typeof(HeroGarageStartEvent)) as HeroGarageStartEvent;
            Assert.NotNull(startEvent);

            var garageEngine = startEvent.Engine;
            Assert.NotNull(garageEngine);

            garageEngine.SelectHero(0, heroConfig);

            Assert.True(garageEngine.IsSlotInUse(EquipSlotType.weapon, 0));
            Assert.True(garageEngine.IsSlotInUse(EquipSlotType.backpack, 0));
            Assert.True(garageEngine.IsSlotInUse(EquipSlotType.armor, 0));

            Assert.IsTrue(garageEngine.CanSellItem(EquipSlotType.weapon, 0));
            Assert.IsTrue(garageEngine.CanSellItem(EquipSlotType.backpack, 0));
            Assert.IsTrue(garageEngine.CanSellItem(EquipSlotType.armor, 0));
            // The sword is still equippable even though one already sits in weapon slot 0.
            Assert.IsTrue(garageEngine.CanEquipItem(sword));

            // Unequip armor. Goes back to store at resale value.
            Assert.IsFalse(garageEngine.CanEquipItem(armor));
            garageEngine.SelectEquipSlot(EquipSlotType.armor, 0);
            garageEngine.UnequipItem(armor);
            Assert.IsFalse(garageEngine.IsSlotInUse(EquipSlotType.armor, 0));
            Assert.IsFalse(garageEngine.CanSellItem(EquipSlotType.armor, 0));
            // The player had 0 gold, so gold now equals just the refund, armor.gold times
            // resale_value rounded. For example, a 50 gold item at 0.5 resale would give 25.
            Assert.AreEqual(Math.Round((armor.gold * config.Ivariables.resale_value)), garageEngine.PlayerData.gold);

            Assert.IsTrue(garageEngine.CanEquipItem(armor));
            // Adds the full price back so the player can afford to rebuy it.
            playerData.gold += armor.gold;
            engine.UpdatePlayer(playerData);

            // Equip it right back with proper funds
            garageEngine.EquipItem(armor);
            // Once re-equipped, the armor is no longer sellable, unlike when it was held from the
            // start, and it cannot be equipped again.
            Assert.IsFalse(garageEngine.CanSellItem(EquipSlotType.armor, 0));
            Assert.IsFalse(garageEngine.CanEquipItem(armor));

            HeroEquipAction action;
            var actions = garageEngine.GetEquipActions();
            // The unequip and re-equip of the same armor are recorded together as one action
            // holding one unequip and one equip entry.
            Assert.AreEqual(1, actions.Count);

            action = actions[0];
            Assert.IsNotNull(action.unequip);
            Assert.AreEqual(1, action.unequip.Count);

            var unequip = action.unequip.First();
            Assert.AreEqual(armor.id, unequip.Iitem.id);

            Assert.IsNotNull(action.equip);
            Assert.AreEqual(1, action.equip.Count);

            var equip = action.equip.First();
            Assert.AreEqual(armor.id, equip.Iitem.id);
        }

        private ItemConfig FindItem(IGameConfig config, string id)
        {
            // First throws if no item has this id, and the as cast gives null for an item that
            // isn't an ItemConfig.
            return config.Iitems.Where(item => item.id == id).First() as ItemConfig;
        }
    }
}
