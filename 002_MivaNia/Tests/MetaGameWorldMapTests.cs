/*
 * Tests the world map from a fresh scene that has left the garage for the map. Some tests write
 * into the client's world map data or a private field, then call Refresh to show friends, gold
 * drops and campers the server has none of. Others start a request and wait for the server's reply
 * through Settle, RunUntil or Send. Icon and MapText find a dungeon's icon in area 1, or a text
 * under the map by its path.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;
using MivaNia.Messages;
using MivaNia.MetaGame;

namespace MivaNia.Client.Tests
{
	/// <summary>
	/// The world map as a player uses it, through the world map engine and the stand-in server. The
	/// server's map has area 1 with dungeon 1-1 and boss dungeon 1-2, which needs a crown. The stand-in
	/// has no other players' friends, campers or gold drops, so those are put on the map here.
	/// </summary>
	[TestFixture]
	public class MetaGameWorldMapTests
	{
		MetaGameScene scene;
		WorldMapUI map;

		[SetUp]
		public void SetUp()
		{
			scene = MetaGameScene.Start();
			scene.GoToWorldMap();
			map = scene.WorldMap;
		}

		[TearDown]
		public void TearDown() { scene.Dispose(); }

		[Test]
		public void ShowsTheAreasDungeonsLocksAndCrowns()
		{
			// Dungeons 1-1 and 1-2 use different sprites, and the area has no crowns yet.
			Assert.AreEqual("dungeon0", Icon(1).GetComponent<Image>().sprite.name);
			Assert.AreEqual("dungeon1", Icon(2).GetComponent<Image>().sprite.name);
			Assert.AreEqual("0", MapText("Content/Area-1-Crowns/Amount"));
			Assert.AreEqual("1", MapText("Content/Counter-1-0/Bg/Amount"));
			Assert.IsFalse(LoadingScreen.Instance.decrunch.activeSelf, "the loading screen stays");

			// 1-2 needs a crown, so its popup shows the locked button; tapping it leaves the
			// player on the map.
			scene.Click(Icon(2).GetComponent<Button>());
			Assert.IsTrue(scene.Popup.locked.gameObject.activeSelf);
			scene.Click(scene.Popup.locked);
			scene.Settle();
			Assert.IsTrue(map.IsVisible);
		}

		[Test]
		public void TheOpenMapFollowsAPlayerUpdate()
		{
			// Meanwhile dungeon 1-1 was finished with its three crowns on the server; the client gets
			// the player anew when its lost connection comes back.
			scene.Send(scene.Api.Cheat(new C2S_Cheat { crown_area = 1, crown_dungeon = 1 }).Start());
			scene.Server.Silent = true;
			scene.Api.RequestTimeoutSeconds = 0.5f;
			// With the server silent the ping times out after half a second; once the server
			// answers again the client gets the player anew and the map shows 1-1's three crowns.
			scene.Send(scene.Api.Ping(new C2S_Ping()).Start());
			scene.Server.Silent = false;
			Assert.IsTrue(scene.RunUntil(() => MapText("Content/Area-1-Crowns/Amount") == "3"));
		}

		[Test]
		public void EntersTheSelectedDungeon()
		{
			scene.Click(Icon(1).GetComponent<Button>());
			Assert.IsTrue(scene.Popup.IsVisible);
			Assert.AreEqual("Enter", scene.Popup.enter.GetComponentInChildren<Text>().text);
			scene.Click(scene.Popup.enter);
			scene.Settle();

			Assert.IsFalse(map.IsVisible);
			Assert.IsTrue(LoadingScreen.Instance.decrunch.activeSelf);
			// The entered area is kept in PlayerPrefs under a key that starts with the device id.
			Assert.AreEqual(1, PlayerPrefs.GetInt(scene.Api.DeviceId + "last.dungeon.area"));
		}

		[Test]
		public void GoesBackToTheGarage()
		{
			scene.Click(map.backButton);
			Assert.IsTrue(scene.RunUntil(() => scene.Garage.gameObject.activeSelf));
			Assert.IsFalse(map.IsVisible);
		}

		[Test]
		public void ShowsADungeonsLeaderboardInItsPopup()
		{
			// This device finishes dungeon 1-1 from the garage; another device's map lists its result.
			scene.Click(map.backButton);
			// PlayedADungeon runs from the garage, so the map is left first.
			Assert.IsTrue(scene.RunUntil(() => scene.Garage.gameObject.activeSelf && !map.IsVisible));
			// Surviving with all of 1-1 done gives a 100% result; the second device, on the same
			// server, sees it at the top of 1-1's leaderboard.
			scene.PlayedADungeon("hero1", 100, true);
			scene.StartAnotherDevice();
			scene.GoToWorldMap();
			map = scene.WorldMap;
			scene.Click(Icon(1).GetComponent<Button>());

			// Takes the first active sibling of the template that has a Position child: the
			// leaderboard's top row.
			Transform row = scene.Popup.highscoresTemplate.transform.parent.Cast<Transform>().First(t => t.gameObject.activeSelf && t.Find("Position") != null);
			Assert.AreEqual("1.", row.Find("Position").GetComponent<Text>().text);
			Assert.AreEqual("100%", row.Find("Portrait/Score").GetComponent<Text>().text);
		}

		[Test]
		public void ShowsFriendsAndTheirGoldDropsWhichCanBeClaimed()
		{
			// The map has already asked for friends' progress; the reply's private field is
			// replaced with one friend, and the world data is given a 25-gold drop from that
			// friend.
			StringAssert.Contains("S2C_FriendProgress", scene.ServerLog);
			typeof(WorldMapUI).GetField("friendProgress", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(map, new S2C_FriendProgress { friends = new List<PublicPlayerInfo> { Friend() } });
			var world = (WorldMapData)scene.Main.GameEngine.WorldMap;
			world.gold_drops = new List<GoldDropData> { new GoldDropData { id = "drop-1", gold = 25, player_info = Friend() } };
			// Refresh redraws from the world data, placing the friend and the drop on dungeon
			// 1-1's icon.
			map.Refresh(world);

			DungeonIconSocial social = Icon(1).Social;
			Assert.IsTrue(social.friendPortrait.gameObject.activeSelf);
			Assert.IsTrue(social.goldDrop.gameObject.activeSelf);
			// Claiming sends a request, hides the drop and shows the claimed amount in a cloned
			// goldDropAmount.
			scene.Click(social.goldDropButton);
			scene.Settle();

			StringAssert.Contains("S2C_ClaimGoldDrop", scene.ServerLog);
			Assert.IsFalse(social.goldDrop.gameObject.activeSelf);
			Assert.IsTrue(map.goldDropInfo.activeSelf);
			Assert.AreEqual("25", map.GetComponentsInChildren<Transform>().First(t => t.name == "Amount" && t.parent.name.StartsWith("goldDropAmount(Clone")).GetComponent<Text>().text);
		}

		[Test]
		public void DonatesEnergyToAFriendCampingInADungeon()
		{
			var world = (WorldMapData)scene.Main.GameEngine.WorldMap;
			// areas[0].dungeons[0] is dungeon 1-1; a friend camping there puts a tent on its icon.
			world.areas[0].dungeons[0].inhabitants = new List<GhostData> {
				new GhostData { id = "camper-1", player_info = Friend(), hero = new HeroProgress { id = "hero1", equipped_items = new List<EquippedItemConfig>() } }
			};
			map.Refresh(world);
			Assert.IsTrue(Icon(1).Social.tent.gameObject.activeSelf);

			scene.Click(Icon(1).GetComponent<Button>());
			Assert.IsTrue(scene.Popup.camping.activeSelf);
			// Tapping ally donates energy: the request goes out, a thank-you shows and the tent is
			// removed from the icon.
			scene.Click(scene.Popup.allyButton);
			scene.Settle();

			StringAssert.Contains("S2C_DonateEnergy", scene.ServerLog);
			Assert.IsTrue(scene.Popup.energyThankYou.activeSelf);
			Assert.IsFalse(Icon(1).Social.tent.gameObject.activeSelf);
		}

		static PublicPlayerInfo Friend()
		{
			// The friend is in 1-1 and last finished 1-1, which places them on icon 1.
			return new PublicPlayerInfo { id = "friend-1", name = "A friend", fb_id = "fb-1",
				location = new PlayerLocationData { current_dungeon = new DungeonLocation { area = 1, dungeon = 1 }, last_dungeon_finished = new DungeonLocation { area = 1, dungeon = 1 } } };
		}

		DungeonIcon Icon(int dungeon)
		{
			DungeonIcon icon;
			// Fails the test if area 1 has no icon for that dungeon.
			Assert.IsTrue(map.TryGetIcon(1, dungeon, out icon));
			return icon;
		}

		string MapText(string path)
		{
			return map.transform.Find(path).GetComponent<Text>().text;
		}
	}
}
