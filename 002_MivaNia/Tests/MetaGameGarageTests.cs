/*
 * Drives the hero garage end to end. Each test starts a fresh scene that has reached the garage
 * for a new player, then taps buttons or sends cheat requests. It lets client and server finish
 * their exchange with Settle or RunUntil, then checks both the garage's widgets and the player
 * data the client holds through scene.Player and scene.Hero. The helpers at the end read slot
 * icons and open the soul circle's unlock popup.
 */
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using MivaNia.Dungeon;
using MivaNia.Messages;
using MivaNia.MetaGame;
using MivaNia.Util;

namespace MivaNia.Client.Tests
{
	/// <summary>
	/// The hero garage as a player drives it, through the garage engine and the stand-in server.
	/// The new player has hero1 (sword1, potion1), locked hero2 and hero3, 50 gold and 20 gems.
	/// </summary>
	[TestFixture]
	public class MetaGameGarageTests
	{
		/// <summary>
		/// SetUp gives each test its own scene, and TearDown disposes it, which also fails the test
		/// if the frame loop logged an exception.
		/// </summary>
		MetaGameScene scene;
		HeroGarageUI garage;

		[SetUp]
		public void SetUp()
		{
			scene = MetaGameScene.Start();
			garage = scene.Garage;
		}

		[TearDown]
		public void TearDown() { scene.Dispose(); }

		[Test]
		public void ShowsTheLastSelectedHeroWithItsSlotsAndLives()
		{
			Assert.AreEqual("Hero Garage", garage.title.text);
			Assert.AreEqual("hero1", garage.GarageEngine.SelectedHero.id);
			// These are hero1's starting values: strength 3 and 20 hp, with its sword in the left
			// arm and its potion in backpack slot 0.
			Assert.AreEqual("3", garage.strenghtValue.text);
			Assert.AreEqual("20", garage.hpValue.text);
			Assert.AreEqual("sword1", Icon(garage.leftArm));
			Assert.AreEqual("potion1", Icon(Backpack(0)));
			Assert.AreEqual("Full", garage.livesValue.text);
		}

		[Test]
		public void DraggingTheScrollWheelSelectsTheNextHero()
		{
			// Dragging left by exactly one slot's width moves the wheel on by one hero; Settle
			// then lets the selection's requests and the redraw finish.
			garage.scrollWheel.GetComponent<HorizontalScrollRect>().Drag(new Vector2(-garage.scrollWheel.slotSize.x, 0));
			scene.Settle();

			Assert.AreEqual("hero2", garage.GarageEngine.SelectedHero.id);
			Assert.AreEqual("1", garage.strenghtValue.text);
			// The combat stats are hero2's, as the dungeon reckons them.
			Assert.AreEqual("3", garage.accuracyValue.text);
			Assert.AreEqual("1", garage.meleeHurtValue.text);
			// hero2 is still locked, so the locked overlay covers it.
			Assert.IsTrue(garage.heroLockedOverlay.gameObject.activeSelf);
		}

		[Test]
		public void BuysAnItemIntoAnEmptySlotAndCommitsItOnLeaving()
		{
			// Tapping the empty right arm opens the shop; buying there returns to the garage with
			// the item placed in that slot.
			scene.Click(garage.rightArm.GetComponent<UnityEngine.UI.Button>());
			Assert.IsTrue(scene.Shop.gameObject.activeSelf);
			scene.BuyInShop("shield1");

			Assert.IsTrue(garage.gameObject.activeSelf);
			Assert.AreEqual("shield1", Icon(garage.rightArm));
			Assert.AreEqual("2", garage.armorValue.text);
			// shield1 costs 15 gold: 50 - 15 = 35, and armor reads 2 with it.
			Assert.AreEqual(35, scene.Player.gold);

			// The purchase is committed only when the garage is left; the server then keeps 35
			// gold and records the shield in weapon slot 1, the right arm.
			scene.GoToWorldMap();
			Assert.AreEqual(35, scene.Player.gold);
			Assert.IsTrue(scene.Hero("hero1").Iequipped_items.Any(e => e.Iitem.id == "shield1" && e.slot_type == EquipSlotType.weapon && e.slot_index == 1));
		}

		[Test]
		public void ACommitTheServerRefusesKeepsThePlayerInTheGarage()
		{
			scene.Click(garage.rightArm.GetComponent<UnityEngine.UI.Button>());
			scene.BuyInShop("shield1");
			// Meanwhile the gold went on the server, so the shield can't be paid for there.
			scene.Cheat(new C2S_Cheat { gold = -45 });
			scene.Click(garage.gotoGameButton);
			// Waits for the server's reply to the exit, so the checks below see the client still
			// in the garage with the server's 5 gold and no shield.
			Assert.IsTrue(scene.RunUntil(() => scene.ServerLog.Contains("S2C_ExitHeroGarage")));
			scene.Settle();

			Assert.IsFalse(scene.WorldMap.IsVisible);
			Assert.IsTrue(garage.gameObject.activeSelf);
			Assert.AreEqual(5, scene.Player.gold);
			Assert.IsFalse(scene.Hero("hero1").Iequipped_items.Any(e => e.Iitem.id == "shield1"));
		}

		[Test]
		public void SellsAnOwnedItemAndAsksBeforeLeavingUnarmed()
		{
			// Playing a dungeon ends the first-timer state, which is what lets the unarmed warning
			// appear when leaving.
			scene.PlayedADungeon("hero1", 100);
			scene.Click(garage.leftArm.GetComponent<UnityEngine.UI.Button>());
			Assert.IsTrue(garage.sellItemUI.IsVisible);
			Assert.AreEqual("Sell", garage.sellItemUI.sellButton.GetComponentInChildren<UnityEngine.UI.Text>().text);
			scene.Click(garage.sellItemUI.sellButton);
			scene.Settle();

			Assert.IsNull(Icon(garage.leftArm));
			// sword1 sells for 5 gold: 50 + 5 = 55.
			Assert.AreEqual(55, scene.Player.gold);

			scene.Click(garage.gotoGameButton);
			// With the only weapon sold, leaving asks first; continuing goes on to the map and
			// keeps the sale on the server.
			Assert.IsTrue(UnarmedDialog.Instance.gameObject.activeSelf);
			scene.Click(UnarmedDialog.Instance.continueButton);
			Assert.IsTrue(scene.RunUntil(() => scene.WorldMap.IsVisible));
			Assert.AreEqual(55, scene.Player.gold);
			Assert.IsFalse(scene.Hero("hero1").Iequipped_items.Any(e => e.Iitem.id == "sword1"));
		}

		[Test]
		public void ShowsTheSelectedHerosCombatStatsOnAPlayerUpdate()
		{
			// Any cheat brings back a player update; gold goes from 50 to 51.
			scene.Cheat(new C2S_Cheat { gold = 1 });

			IGameConfig config = scene.Main.GameConfig;
			var progress = scene.Hero("hero1");
			// Builds hero1 the way the dungeon does, from the config and the updated progress, so
			// the garage's stats are checked against Abilities rather than fixed numbers.
			var hero = new Hero(config, config.Iheros.First(h => h.id == "hero1"), scene.Player.name, progress, 0, scene.Player.gems, scene.Player.gold, 0, 0, 0);
			var abilities = new Abilities(config, hero);
			Assert.AreEqual(abilities.CalcMeleeHurt().ToString(), garage.meleeHurtValue.text);
			Assert.AreEqual(abilities.CalcArmor().ToString(), garage.armorValue.text);
			Assert.AreEqual(abilities.CalcAccuracy().ToString(), garage.accuracyValue.text);
			Assert.AreEqual(51, scene.Player.gold);
		}

		[Test]
		public void APlayerWithACollectedSoulGoesToTheWorldMapAndBack()
		{
			scene.Cheat(new C2S_Cheat { soul_counters = new List<SoulCounter> { new SoulCounter { race_id = "rat", souls_collected = 1 } } });
			// Leaving and reopening the garage with a collected soul must not log any exception in
			// the frame loop.
			scene.ReopenGarage();
			Assert.IsEmpty(scene.Exceptions);
		}

		[Test]
		public void UpgradesATraitForGoldAndSpeedsItUpWithGems()
		{
			// 100 xp gives hero1 a trait upgrade to choose.
			scene.Cheat(new C2S_Cheat { hero_id = "hero1", xp = 100 });
			scene.Click(garage.upgradeTraitButton);
			scene.Click(garage.upgradeSelection.brainsButton);
			UpgradeTraitConfirmDialog confirm = garage.upgradeSelection.confirmDialog;
			Assert.AreEqual("1", confirm.fromValue.text);
			// Brains goes up from 1 for 10 gold: 50 - 10 = 40.
			Assert.AreEqual("10", confirm.upgradeCost.text);
			scene.Click(confirm.confirm);
			scene.Settle();

			Assert.AreEqual(40, scene.Player.gold);
			Assert.AreEqual(LevelUpTrait.brains, scene.Hero("hero1").Itrait_upgrade.trait);
			TraitUpgradeOverlay overlay = garage.traitUpgradeOverlay;
			Assert.IsTrue(overlay.gameObject.activeSelf);
			// Finishing the upgrade at once costs 1 gem: 20 - 1 = 19, and brains becomes 2, shown
			// as intelligence.
			Assert.AreEqual("1", overlay.speedupGems.text);

			scene.Click(overlay.speedup);
			scene.Settle();
			Assert.AreEqual(19, scene.Player.gems);
			Assert.AreEqual(2, scene.Hero("hero1").brains);
			Assert.IsNull(scene.Hero("hero1").Itrait_upgrade);
			Assert.IsFalse(overlay.gameObject.activeSelf);
			Assert.AreEqual("2", garage.intelligenceValue.text);
		}

		[Test]
		public void TraitUpgradeCantBeConfirmedWithoutGoldNorCompletedBeforeItsTime()
		{
			// Gold 50 - 45 = 5 is below the upgrade's cost, so the confirm button is disabled.
			scene.Cheat(new C2S_Cheat { hero_id = "hero1", xp = 100, gold = -45 });
			scene.Click(garage.upgradeTraitButton);
			scene.Click(garage.upgradeSelection.agilityButton);
			Assert.IsFalse(garage.upgradeSelection.confirmDialog.confirm.interactable);

			// Back at 50 gold, selecting agility again lets the upgrade be confirmed and started.
			scene.Cheat(new C2S_Cheat { gold = 45 });
			scene.Click(garage.upgradeSelection.agilityButton);
			scene.Click(garage.upgradeSelection.confirmDialog.confirm);
			scene.Settle();
			Assert.IsNotNull(scene.Hero("hero1").Itrait_upgrade);

			// With the client's clock past the end (the upgrade takes two minutes) the overlay asks
			// the server to confirm it; the server's clock says it is not done.
			typeof(ClientTimeUtils).GetField("serverTimeDifference", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, -121L);
			Assert.IsTrue(scene.RunUntil(() => scene.ServerLog.Contains("S2C_ConfirmHeroUpgrade")));
			scene.Settle();
			// The server's clock wins: agility stays 2 and the upgrade stays pending.
			Assert.AreEqual(2, scene.Hero("hero1").agility);
			Assert.IsNotNull(scene.Hero("hero1").Itrait_upgrade);
		}

		[Test]
		public void UnlocksAHeroOfTheSoulCircleWithGemsOnceThereAreEnough()
		{
			SoulCircleUI circles = scene.UI.soulCircle;
			SoulCirclePopup popup = OpenHeroUnlock();
			// Unlocking hero2 costs 30 gems and the player has 20, so the first try leaves it
			// locked and the gems untouched.
			Assert.AreEqual("30", popup.unlockPriceLeft.text);

			popup.SelectLeft();
			scene.Settle();
			Assert.IsTrue(scene.Hero("hero2").locked);
			Assert.AreEqual(20, scene.Player.gems);

			// 20 + 10 = 30 is exactly the price, so the unlock spends every gem, closes the circle
			// and selects hero2 in the garage.
			scene.Cheat(new C2S_Cheat { gems = 10 });
			OpenHeroUnlock().SelectLeft();
			scene.Settle();
			Assert.IsFalse(scene.Hero("hero2").locked);
			Assert.AreEqual(0, scene.Player.gems);
			Assert.IsFalse(circles.Visible);
			Assert.AreEqual("hero2", garage.GarageEngine.SelectedHero.id);
			Assert.IsFalse(garage.heroLockedOverlay.gameObject.activeSelf);
		}

		[Test]
		public void BuysLivesWithGemsWhenOutOfLives()
		{
			// Lives become 5 - 5 = 0 and gems 20 - 15 = 5; with no lives the garage offers lives
			// in place of play.
			scene.Cheat(new C2S_Cheat { lives = -5, gems = -15 });
			Assert.IsTrue(garage.getLivesButton.gameObject.activeSelf);
			Assert.IsFalse(garage.gotoGameButton.gameObject.activeSelf);

			scene.Click(garage.getLivesButton);
			scene.Settle();
			Assert.AreEqual(0, scene.Player.lives);

			// 5 gems were not enough; at 20 gems the purchase refills to 5 lives for 10 gems,
			// leaving 10, and play comes back.
			scene.Cheat(new C2S_Cheat { gems = 15 });
			scene.Click(garage.getLivesButton);
			scene.Settle();
			Assert.AreEqual(5, scene.Player.lives);
			Assert.AreEqual(10, scene.Player.gems);
			Assert.IsTrue(garage.gotoGameButton.gameObject.activeSelf);
			Assert.IsFalse(garage.getLivesButton.gameObject.activeSelf);
		}

		[Test]
		public void RefillsTheHerosEnergyWithGems()
		{
			// 45 energy take 2700 s to come back, 4.5 gems' worth: a started gem counts.
			scene.PlayedADungeon("hero1", 55);
			// At 55 of 100 energy the refill is offered for 5 gems.
			Assert.IsTrue(garage.energyRefill.gameObject.activeSelf);
			Assert.AreEqual("5", garage.energyRefillButtonCost.text);

			// 20 - 16 = 4 gems is one short, so energy stays 55; at 20 gems again the refill
			// spends 5 and leaves 15.
			scene.Cheat(new C2S_Cheat { gems = -16 });
			scene.Click(garage.energyRefillButton);
			scene.Settle();
			Assert.AreEqual(55, scene.Hero("hero1").energy);

			scene.Cheat(new C2S_Cheat { gems = 16 });
			scene.Click(garage.energyRefillButton);
			scene.Settle();
			Assert.AreEqual(100, scene.Hero("hero1").energy);
			Assert.AreEqual(15, scene.Player.gems);
			Assert.IsFalse(garage.energyRefill.gameObject.activeSelf);
		}

		/// <summary>
		/// Opens the soul circle from the garage's first locked-hero button, taps the hero of the
		/// octagram named SoulCircle-1 and returns the popup singleton once it is visible.
		/// </summary>
		SoulCirclePopup OpenHeroUnlock()
		{
			scene.Click(garage.heroLockedButton1);
			Assert.IsTrue(scene.UI.soulCircle.Visible);
			var octagram = scene.UI.soulCircle.GetComponentsInChildren<SoulCircleOctagram>().First(o => o.name == "SoulCircle-1");
			scene.Click(octagram.heroButton);
			Assert.IsTrue(SoulCirclePopup.Instance.IsVisible);
			return SoulCirclePopup.Instance;
		}

		/// <summary>
		/// Reads the item shown in a slot from its Icon child; an inactive icon means the slot is
		/// empty, so it reads as null.
		/// </summary>
		static string Icon(GarageSlotBehaviour slot)
		{
			ItemIcon icon = slot.transform.Find("Icon").GetComponent<ItemIcon>();
			return icon.gameObject.activeSelf ? icon.itemId : null;
		}

		/// <summary>
		/// Backpack slots are children of backpackSlots named slot- followed by the index.
		/// </summary>
		GarageSlotBehaviour Backpack(int index)
		{
			return garage.backpackSlots.Find("slot-" + index).GetComponent<GarageSlotBehaviour>();
		}
	}
}
