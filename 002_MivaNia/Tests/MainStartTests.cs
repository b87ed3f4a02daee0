using System;
using System.IO;
using System.Linq;
using NUnit.Framework;
using MivaNia.GameServer;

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
			GameData data = GameData.Load(Path.Combine(AppContext.BaseDirectory, "Data"));
			using (MetaGameScene scene = MetaGameScene.Start()) {
				Assert.AreEqual(data.Config.hash, scene.Main.GameConfig.hash);
				CollectionAssert.AreEqual(data.Config.heros.Select(h => h.id), scene.Main.GameConfig.Iheros.Select(h => h.id));
				CollectionAssert.AreEqual(data.NewPlayer("x").hero_progress.Select(h => h.id), scene.Player.Ihero_progress.Select(h => h.id));
				CollectionAssert.AreEqual(data.WorldMap.areas.SelectMany(a => a.dungeons).Select(d => d.area + "-" + d.dungeon),
					scene.Main.GameEngine.WorldMap.Iareas.SelectMany(a => a.Idungeons).Select(d => d.area + "-" + d.dungeon));
				Assert.AreSame(scene.Player, scene.Garage.GarageEngine.PlayerData);
				Assert.IsFalse(TitleScreen.Instance.Visible);
			}
		}
	}
}
