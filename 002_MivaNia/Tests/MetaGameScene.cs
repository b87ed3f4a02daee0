using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MivaNia.Engine;
using MivaNia.Messages;
using MivaNia.MetaGame;
using MivaNia.Network;
using MivaNia.Util;
using TorvaRio.Debug;
using MivaNia.Example;
using StandInServer = MivaNia.GameServer.GameServer;

namespace MivaNia.Client.Tests
{
	/// <summary>
	/// Main's scene (the example's MainScene) on the Unity stand-in, driven by Main against the
	/// stand-in server on a free port. Start ends in the garage, after the title screen is tapped away.
	/// </summary>
	public class MetaGameScene : IDisposable
	{
		public StandInServer Server;
		public Main Main;
		public MetaGameUI UI;
		public GameAPI Api;
		public WorldMapPopup Popup;
		readonly StringWriter serverLog = new StringWriter();
		TextWriter consoleOut, syncLog;
		readonly List<string> clientLog = new List<string>();
		string deviceId = "device-" + Guid.NewGuid();
		/// <summary>
		/// Exceptions the frame loop logged (message and first stack line), each once; Dispose fails
		/// the test if there are any.
		/// </summary>
		public readonly HashSet<string> Exceptions = new HashSet<string>();
		Application.LogCallback onLog;

		public HeroGarageUI Garage { get { return UI.garage; } }
		public Shop Shop { get { return UI.shop; } }
		public WorldMapUI WorldMap { get { return UI.worldMap; } }
		public IPlayerData Player { get { return Main.GameEngine.PlayerData; } }
		public IHeroProgress Hero(string id) { return Player.Ihero_progress.First(h => h.id == id); }

		public static MetaGameScene Start(bool fakeRecapEvents = false)
		{
			var scene = new MetaGameScene();
			scene.Open(null, fakeRecapEvents);
			return scene;
		}

		/// <summary>
		/// Starts the server on the data in dataDir (its own if null) and a new device's first start,
		/// up to the garage.
		/// </summary>
		protected void Open(string dataDir, bool fakeRecapEvents = false)
		{
			consoleOut = Console.Out;
			onLog = (message, stack, type) => {
				if (type == LogType.Exception) Exceptions.Add(message + " @ " + stack.Trim().Split('\n')[0]);
			};
			Application.logMessageReceived += onLog;
			Console.SetOut(syncLog = TextWriter.Synchronized(serverLog));
			Server = StandInServer.Start(FreePort(), StandInServer.DefaultPath, dataDir);
			FirstStart(fakeRecapEvents);
		}

		/// <summary>
		/// Another device's first start against the same server, in place of this device's scene.
		/// </summary>
		public void StartAnotherDevice()
		{
			deviceId = "device-" + Guid.NewGuid();
			FirstStart();
		}

		void FirstStart(bool fakeRecapEvents = false)
		{
			PlayerPrefs.DeleteAll();
			PlayerPrefs.SetInt(Main.CreatePlayerPrefsKey("story"), 1);
			Load(fakeRecapEvents);
			Assert.IsTrue(RunUntil(() => Garage.gameObject.activeSelf && Garage.GarageEngine != null && !Paused), "no garage");
			// The hero wheel's opening nudge takes a second.
			UnityHost.RunFrames(90);
			Settle();
		}

		/// <summary>
		/// A start of the game on this device (PlayerPrefs kept): a new scene, whose title is tapped
		/// away once Main has connected.
		/// </summary>
		protected void Load(bool fakeRecapEvents = false)
		{
			UnityHost.Reset();
			ForgetSingletons();
			Main = MainScene.Load(Server.Url, debug => {
				debug.CustomDeviceId = deviceId;
				debug.FakeRecapEvents = fakeRecapEvents;
			});
			Api = GameAPI.Instance;
			Popup = WorldMapPopup.Instance;
			UI = Main.metagameUI;
			Dbg.Output = (level, name, message) => { lock (clientLog) clientLog.Add(level + " " + name + ": " + message); };

			Assert.IsTrue(RunUntil(() => TitleScreen.Instance.gameObject.activeSelf && L10N.Instance.LocalizationsAvailable), "no connection");
			TitleScreen.Instance.bgButton.onClick.Invoke();
		}

		public void Dispose()
		{
			UnityHost.Reset();
			Server.Dispose();
			Console.SetOut(consoleOut);
			Dbg.Output = null;
			Application.logMessageReceived -= onLog;
			Assert.IsEmpty(Exceptions, "exceptions in the frame loop");
		}

		/// <summary>
		/// The server's log lines (requests in, replies out, client errors reported).
		/// </summary>
		public string ServerLog { get { lock (syncLog) return serverLog.ToString(); } }

		public bool ClientLogHas(string text)
		{
			lock (clientLog) return clientLog.Exists(line => line.Contains(text));
		}

		bool Paused { get { return (bool)typeof(Main).GetField("isPaused", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Main); } }

		/// <summary>
		/// Runs frames until the condition holds; gives up only once the seconds have passed both in real
		/// time and in game time (1/60 s a frame), so a loaded machine that runs fewer frames a second
		/// still gets them all.
		/// </summary>
		public bool RunUntil(Func<bool> condition, double seconds = 10)
		{
			bool met = false;
			int frames = 0;
			DateTime end = DateTime.UtcNow.AddSeconds(seconds);
			Program.RunUntil(() => (met = condition()) || ++frames > seconds * 60 && DateTime.UtcNow > end, seconds * 10, 2);
			return met;
		}

		/// <summary>
		/// Runs frames until the server has answered every request it got and nothing new came for a
		/// while, so the replies' events are handled too.
		/// </summary>
		public void Settle()
		{
			string seen = null;
			DateTime end = DateTime.UtcNow.AddSeconds(30);
			for (int quiet = 0; quiet < 30 && DateTime.UtcNow < end; ) {
				string log = ServerLog;
				bool answered = Regex.Matches(log, " <- ").Count == Regex.Matches(log, " -> ").Count + Regex.Matches(log, "not answered").Count;
				quiet = answered && log == seen ? quiet + 1 : 0;
				seen = log;
				UnityHost.RunFrame();
				Thread.Sleep(5);
			}
		}

		/// <summary>
		/// The garage's cheat request (gold, gems, lives, xp, souls, crowns).
		/// </summary>
		public void Cheat(C2S_Cheat cheat)
		{
			Garage.SendCheatRequest(cheat);
			Settle();
		}

		/// <summary>
		/// Taps the item on the shop's shelves, then the purchase dialog's buy button.
		/// </summary>
		public void BuyInShop(string itemId)
		{
			var item = Shop.GetComponentsInChildren<MetaGame.ShopItem>().First(i => i.icon.itemId == itemId);
			Click(item.icon.GetComponent<Button>());
			Assert.IsTrue(Shop.shopPurchaseUI.IsVisible);
			Click(Shop.shopPurchaseUI.buyButton);
			Settle();
		}

		/// <summary>
		/// Taps play (a first-timer goes straight on) and waits for the world map.
		/// </summary>
		public void GoToWorldMap()
		{
			Click(Garage.gotoGameButton);
			Assert.IsTrue(RunUntil(() => WorldMap.IsVisible), "no world map");
			Settle();
		}

		/// <summary>
		/// Goes to the world map and back, so the garage opens anew.
		/// </summary>
		public void ReopenGarage()
		{
			GoToWorldMap();
			Click(WorldMap.backButton);
			Assert.IsTrue(RunUntil(() => Garage.gameObject.activeSelf && !WorldMap.IsVisible), "no garage");
			Settle();
		}

		public void Click(Button button)
		{
			Assert.IsTrue(button.gameObject.activeInHierarchy && button.interactable, button.name + " can't be clicked");
			button.onClick.Invoke();
		}

		/// <summary>
		/// Plays a dungeon run's end as the dungeon screens report it: the hero came out of dungeon 1-1
		/// (dead, or alive having done all of it) with this energy, so the player is no longer a
		/// first-timer. The garage hears of it on leaving: it goes to the map and back.
		/// </summary>
		public void PlayedADungeon(string heroId, int energy, bool survived = false)
		{
			var request = Api.ExitDungeon(new C2S_ExitDungeon { area = 1, dungeon = 1, survived = survived, completion_percentage = 100,
				hero = heroId, energy = energy, gold = Player.gold, gems = Player.gems, xp = Hero(heroId).xp,
				equipped_items = Hero(heroId).Iequipped_items.Cast<EquippedItemConfig>().ToList(), soul_counters = new List<SoulCounter>() });
			Send(request.Start());
			ReopenGarage();
		}

		public void Send(Coroutine request)
		{
			Assert.IsTrue(RunUntil(() => request == null || IsDone(request)), "no answer");
		}

		static bool IsDone(Coroutine c)
		{
			return (bool)typeof(Coroutine).GetField("done", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c);
		}

		/// <summary>
		/// UnitySingleton keeps even a destroyed instance; each scene has new ones.
		/// </summary>
		static void ForgetSingletons()
		{
			foreach (Type t in typeof(Main).Assembly.GetTypes())
				for (Type b = t.BaseType; b != null; b = b.BaseType)
					if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(UnitySingleton<>))
						b.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		internal static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}
}
