// Plays Unity's part for the client: loads Main's scene on the Unity stand-in, runs frames in real
// time and taps the title screen away as its button would, until the hero garage is open. By default
// it also starts the game server stand-in in this process on the client's EnvType.Local address.
using System;
using System.Linq;
using System.Threading;
using TorvaRio.Debug;
using UnityEngine;
using MivaNia.Util;
using StandInServer = MivaNia.GameServer.GameServer;

namespace MivaNia.Example
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			StandInServer server = args.Contains("--no-server") ? null : StandInServer.Start();
			try {
				MivaNia.Main main = MainScene.Load();
				// Main's Awake chose the dummy logger; here the game's own log goes to the console.
				Dbg.InitConsoleOutputLogger();
				StoryAnimationController.Instance.OnFinished += () => Console.WriteLine("example: the story animation played");

				if (!RunUntil(() => TitleScreen.Instance.Visible && L10N.Instance.LocalizationsAvailable, 30)) {
					Console.WriteLine("example: no connection to the game server");
					return 1;
				}
				Console.WriteLine("example: tapping the title screen");
				TitleScreen.Instance.bgButton.onClick.Invoke();

				MivaNia.MetaGame.HeroGarageUI garage = main.metagameUI.garage;
				if (!RunUntil(() => garage.gameObject.activeSelf && garage.GarageEngine != null, 30)) {
					Console.WriteLine("example: the hero garage did not open");
					return 1;
				}
				RunUntil(() => false, 1);
				var player = main.GameEngine.PlayerData;
				Console.WriteLine("example: in the hero garage with {0}: {1} gold, {2} gems, heroes {3}; world map of {4} areas",
					garage.GarageEngine.SelectedHero.id, player.gold, player.gems,
					string.Join(", ", player.Ihero_progress.Select(h => h.id)), main.GameEngine.WorldMap.Iareas.Count());
				return 0;
			} finally {
				if (server != null) server.Dispose();
			}
		}

		/// <summary>
		/// Runs frames of 1/60 s until the condition holds or the seconds pass in real time, pausing
		/// between frames so the socket can answer on its own threads.
		/// </summary>
		public static bool RunUntil(Func<bool> condition, double seconds, int pauseMs = 16)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(seconds);
			while (!condition()) {
				if (DateTime.UtcNow > end) return false;
				UnityHost.RunFrame();
				Thread.Sleep(pauseMs);
			}
			return true;
		}
	}
}
