using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NUnit.Framework;
using TorvaRio.Math;
using UnityEngine;
using MivaNia.Dungeon;
using MivaNia.GameServer;
using MivaNia.Messages;

namespace MivaNia.Client.Tests
{
	/// <summary>
	/// The program's start: Main on the stand-in frame loop against the stand-in server.
	/// </summary>
	[TestFixture]
	public class MainStartTests
	{
		[Test]
		public void StartReachesTheGarageWithWhatTheServerSent()
		{
			// Loaded independently so the client's copy, which came through the server, can be
			// compared with it.
			GameData data = GameData.Load(Path.Combine(AppContext.BaseDirectory, "Data"));
			using (MetaGameScene scene = MetaGameScene.Start()) {
				Assert.AreEqual(data.Config.hash, scene.Main.GameConfig.hash);
				CollectionAssert.AreEqual(data.Config.heros.Select(h => h.id), scene.Main.GameConfig.Iheros.Select(h => h.id));
				// NewPlayer serves only to list the heroes a new player starts with.
				CollectionAssert.AreEqual(data.NewPlayer("x").hero_progress.Select(h => h.id), scene.Player.Ihero_progress.Select(h => h.id));
				CollectionAssert.AreEqual(data.WorldMap.areas.SelectMany(a => a.dungeons).Select(d => d.area + "-" + d.dungeon),
					scene.Main.GameEngine.WorldMap.Iareas.SelectMany(a => a.Idungeons).Select(d => d.area + "-" + d.dungeon));
				Assert.AreSame(scene.Player, scene.Garage.GarageEngine.PlayerData);
				Assert.IsFalse(TitleScreen.Instance.Visible);
			}
		}

		[Test]
		public void StartSendsThisDevicesPushTokenOnce()
		{
			using (MetaGameScene scene = MetaGameScene.Start())
				Assert.AreEqual(1, Regex.Matches(scene.ServerLog, @"push token of player-\d+ \(google\): \w+").Count);
		}

		[Test]
		public void ASecondStartWithASavedDungeonResumesItInTheDungeon()
		{
			// Big stages further down: the save, which holds the whole dungeon, is well over
			// 100,000 bytes before compression.
			var big = Enumerable.Repeat(new string('#', 200), 200).ToArray();
			// Row 100 gives the hero a short corridor to the exit; every other tile is wall.
			big[100] = "#h..x" + new string('#', 195);
			using (DungeonScene scene = DungeonScene.Enter(null, DungeonScene.Map("######", "#h..x#", "######"), DungeonScene.Map(big), DungeonScene.Map(big), DungeonScene.Map(big))) {
				scene.Swipe(Direction.E);
				Assert.IsTrue(scene.RunUntil(() => PlayerPrefs.HasKey(Main.SaveGameKey), 5), "not saved");
				// Serialized here only to measure the save's size.
				var stream = new MemoryStream();
				SerializableDungeon.Serialize(stream, scene.Dungeon);
				Assert.Greater(stream.Length, 100000);

				scene.Restart();
				Assert.IsTrue(scene.ClientLogHas("Found a stored dungeon state."));
				// Still one enter request after the restart: the dungeon came from the save, with
				// the step taken before it.
				Assert.AreEqual(1, scene.LoggedRequests("C2S_EnterDungeon"), "entered again");
				Assert.IsTrue(scene.View.canvas.enabled);
				Assert.AreEqual(new IntVec2(2, 1), scene.Hero.Position);
				Assert.AreEqual(49, scene.Hero.Energy);
				scene.Swipe(Direction.E);
				Assert.AreEqual(new IntVec2(3, 1), scene.Hero.Position);
			}
		}
	}
}
