/*
 * Checks shop purchases for a player who has played one dungeon and is no longer a first-timer.
 * SetUp plays that dungeon and reopens the garage, and each test opens the shop from the status
 * bar and buys through scene.BuyInShop. It then checks the player data and the garage the shop
 * returns to.
 */
using System.Linq;
using NUnit.Framework;
using UnityEngine.UI;
using MivaNia.Messages;
using MivaNia.MetaGame;

namespace MivaNia.Client.Tests
{
	/// <summary>
	/// The shop's purchases as a player makes them, through the garage engine and the stand-in server.
	/// </summary>
	[TestFixture]
	public class MetaGameShopTests
	{
		MetaGameScene scene;

		[SetUp]
		public void SetUp()
		{
			scene = MetaGameScene.Start();
			scene.PlayedADungeon("hero1", 100);
			scene.ReopenGarage();
		}

		[TearDown]
		public void TearDown() { scene.Dispose(); }

		[Test]
		public void BuysCoinsWithGemsFromTheStatusBar()
		{
			scene.Click(scene.UI.statusBar.goldButton);
			Assert.IsTrue(scene.Shop.gameObject.activeSelf);
			scene.BuyInShop("coins_small");

			// coins_small gives 100 gold for 5 gems: gold goes from 50 to 150 and gems from 20 to
			// 15, and the status bar shows both.
			Assert.AreEqual(150, scene.Player.gold);
			Assert.AreEqual(15, scene.Player.gems);
			Assert.IsTrue(scene.Garage.gameObject.activeSelf);
			Assert.AreEqual("150", StatusBarText("Gold/Amount"));
			Assert.AreEqual("15", StatusBarText("Gems/Amount"));
		}

		[Test]
		public void CoinsThePlayerCantAffordAreNotBought()
		{
			// 20 - 17 = 3 gems is below the price, so the purchase stops in the client and no
			// request reaches the server.
			scene.Cheat(new C2S_Cheat { gems = -17 });
			scene.Click(scene.UI.statusBar.gemButton);
			scene.BuyInShop("coins_small");

			Assert.AreEqual(3, scene.Player.gems);
			Assert.AreEqual(50, scene.Player.gold);
			StringAssert.DoesNotContain("C2S_BuyCoinsWithGems", scene.ServerLog);
		}

		[Test]
		public void AFailedCoinPurchaseLeavesThePlayerAsItWas()
		{
			// A half-second timeout against a server that never answers makes the purchase fail;
			// gold and gems must stay 50 and 20.
			scene.Api.RequestTimeoutSeconds = 0.5f;
			scene.Server.Silent = true;
			scene.Click(scene.UI.statusBar.goldButton);
			scene.BuyInShop("coins_small");

			Assert.IsTrue(scene.RunUntil(() => scene.ClientLogHas("Failed to purchase coin item coins_small")));
			Assert.AreEqual(50, scene.Player.gold);
			Assert.AreEqual(20, scene.Player.gems);
			Assert.IsTrue(scene.Garage.gameObject.activeSelf);
		}

		[Test]
		public void ChestItemsNotFoundAreLockedAndFullHandsAreShown()
		{
			scene.Click(scene.UI.statusBar.goldButton);
			scene.Click(Tab(ShopTab.Weapon));
			scene.Click(ShopItem("sword2").icon.GetComponent<Button>());
			ShopPurchaseUI purchase = scene.Shop.shopPurchaseUI;
			// sword2 can't be bought, so the dialog shows a locked button in place of the buy
			// button.
			Assert.IsTrue(purchase.lockedButton.gameObject.activeSelf);
			Assert.IsFalse(purchase.buyButton.gameObject.activeSelf);
			Assert.AreEqual("Found only in chests", purchase.lockedButtonText.text);
			scene.Click(purchase.lockedButton);

			scene.BuyInShop("shield1");
			Assert.AreEqual(35, scene.Player.gold);
			scene.Click(scene.UI.statusBar.goldButton);
			scene.Click(Tab(ShopTab.Weapon));
			// With sword1 and shield1 the hands are full, so bow1 isn't bought: gold stays 35 and
			// the garage shows the full-hands notice.
			scene.BuyInShop("bow1");

			Assert.AreEqual(35, scene.Player.gold);
			Assert.IsTrue(scene.Garage.gameObject.activeSelf);
			Assert.IsTrue(scene.Garage.slotsFullOverlay.gameObject.activeSelf);
			Assert.IsTrue(scene.Garage.slotsFullOverlay.modeNotices[(int)SlotsFullOverlay.Mode.Hands].activeSelf);
		}

		MetaGame.ShopItem ShopItem(string itemId)
		{
			return scene.Shop.GetComponentsInChildren<MetaGame.ShopItem>().First(i => i.icon.itemId == itemId);
		}

		Button Tab(ShopTab tab)
		{
			// Tabs are found by the enum value's name under Panel/Tabs.
			return scene.Shop.transform.Find("Panel/Tabs/" + tab).GetComponent<Button>();
		}

		string StatusBarText(string path)
		{
			return scene.UI.statusBar.transform.Find(path).GetComponent<Text>().text;
		}
	}
}
