using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using NUnit.Framework;
using TorvaRio.Debug;
using UnityEngine;
using MivaNia.Messages;
using MivaNia.MetaGame;
using MivaNia.Network;
using MivaNia.Util;
using MivaNia.Example;
using StandInServer = MivaNia.GameServer.GameServer;

namespace MivaNia.Client.Tests
{
	/// <summary>
	/// GameAPI on the Unity stand-in's frame loop against the game server stand-in, on a free port.
	/// </summary>
	[TestFixture]
	public class GameAPITests
	{
		/// <summary>
		/// Keeps every auth answer in arrival order, so the tests count reconnects by the list's
		/// length.
		/// </summary>
		class Observer : IServerConnectionObserver
		{
			public List<S2C_Auth> Auths = new List<S2C_Auth>();

			void IServerConnectionObserver.OnAuthComplete(S2C_Auth authResponse)
			{
				Auths.Add(authResponse);
			}
		}

		StandInServer server;
		int port;
		GameAPI api;
		Observer observer;
		List<string> log;

		[SetUp]
		public void SetUp()
		{
			UnityHost.Reset();
			// Cleared before the scenes load, so each Instance lookup finds this test's components
			// rather than the last test's destroyed ones.
			ForgetInstance<GameAPI>();
			ForgetInstance<DebugSettings>();
			ForgetInstance<ConnectingDialog>();
			log = new List<string>();
			// Locked because LogHas reads the same list.
			Dbg.Output = (level, name, message) => {
				lock (log) log.Add(level + " " + name + ": " + message);
			};

			// Kept in a field so the reconnect test can start a second server on the same port.
			port = MetaGameScene.FreePort();
			server = StandInServer.Start(port);
			UnityHost.LoadScene<DebugSettings>().CustomDeviceId = "device-" + Guid.NewGuid();
			UnityHost.LoadScene<ConnectingDialog>();
			api = UnityHost.LoadScene<GameAPI>();
			api.Env = EnvType.Custom;
			api.customServerAddress = server.Url;
			observer = new Observer();
			((IServerConnection)api).SetObserver(observer);
		}

		[TearDown]
		public void TearDown()
		{
			UnityHost.Reset();
			server.Dispose();
			Dbg.Output = null;
		}

		[Test]
		public void AuthenticatesThenBuysCoinsWithGems()
		{
			Connect();
			S2C_Auth auth = observer.Auths[0];
			Assert.IsNotNull(auth.config);
			Assert.IsNotNull(auth.world_map);
			int gold = auth.player.gold, gems = auth.player.gems;

			var request = api.BuyCoinsWithGems(new C2S_BuyCoinsWithGems { item_id = "coins_small" });
			Assert.IsTrue(RunUntilDone(request.Start(), 5));

			Assert.IsTrue(request.Response.Ok);
			Assert.AreEqual(gold + 100, request.Response.Value.player.gold);
			Assert.AreEqual(gems - 5, request.Response.Value.player.gems);
		}

		[Test]
		public void RequestWithNoReplyFailsAndClosesTheConnection()
		{
			Connect();
			// With the server never answering, the half-second timeout fails the request well
			// inside the 5 s wait.
			server.Silent = true;
			api.RequestTimeoutSeconds = 0.5f;

			var request = api.Ping(new C2S_Ping { time = 1 });
			Assert.IsTrue(RunUntilDone(request.Start(), 5));

			Assert.IsFalse(request.Response.Ok);
			Assert.IsTrue(RunUntil(() => !((IServerConnection)api).IsConnected, 5));
		}

		[Test]
		public void RequestQueuedWhileDisconnectedFailsAndReconnects()
		{
			Connect();
			server.Dispose();
			Assert.IsTrue(RunUntil(() => !((IServerConnection)api).IsConnected, 5));
			// One more frame runs after the disconnect is seen, before a server is back on the
			// same port.
			UnityHost.RunFrame();
			server = StandInServer.Start(port);

			var request = api.Ping(new C2S_Ping { time = 1 });
			Assert.IsTrue(RunUntilDone(request.Start(), 5));

			Assert.IsFalse(request.Response.Ok);
			// The request fails, and the reconnect to the new server shows up as a second auth
			// answer.
			Assert.IsTrue(RunUntil(() => observer.Auths.Count == 2, 10));
		}

		[Test]
		public void FailedAuthIsTriedAgain()
		{
			// The stand-in turns down an auth with no device id.
			UnitySingleton<DebugSettings>.Instance.CustomDeviceId = "";
			((IServerConnection)api).StartConnect();
			Assert.IsTrue(RunUntil(() => LogHas("Auth request failed"), 10));

			UnitySingleton<DebugSettings>.Instance.CustomDeviceId = "device-" + Guid.NewGuid();
			// The failed attempt never reaches the observer, so the first recorded answer is the
			// successful retry.
			Assert.IsTrue(RunUntil(() => observer.Auths.Count == 1, 10));
			Assert.IsTrue(observer.Auths[0].success);
		}

		void Connect()
		{
			((IServerConnection)api).StartConnect();
			Assert.IsTrue(RunUntil(() => observer.Auths.Count == 1, 10), "no auth");
			Assert.IsTrue(((IServerConnection)api).IsConnected);
		}

		bool LogHas(string text)
		{
			lock (log) return log.Exists(line => line.Contains(text));
		}

		static bool RunUntil(Func<bool> condition, double seconds)
		{
			return Program.RunUntil(condition, seconds, 5);
		}

		bool RunUntilDone(Coroutine request, double seconds)
		{
			bool done = false;
			api.StartCoroutine(After(request, () => done = true));
			return RunUntil(() => done, seconds);
		}

		static IEnumerator After(Coroutine routine, Action then)
		{
			yield return routine;
			then();
		}

		/// <summary>
		/// UnitySingleton keeps even a destroyed instance; each test's scene has new ones.
		/// </summary>
		static void ForgetInstance<T>() where T : Component
		{
			// Sets the private static field by reflection.
			typeof(UnitySingleton<T>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}
	}
}
