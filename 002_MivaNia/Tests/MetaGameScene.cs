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
using StandInServer = MivaNia.GameServer.GameServer;

namespace MivaNia.Client.Tests
{
	/// <summary>
	/// The meta-game scene on the Unity stand-in, driven by Main against the stand-in server on a free
	/// port: the scene's objects are blank placeholders, plus the named children, extra components and
	/// prefabs the screens look up (what the scene file would hold). Start ends in the garage, after the
	/// title screen is tapped away.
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
			scene.Load(fakeRecapEvents);
			return scene;
		}

		void Load(bool fakeRecapEvents)
		{
			UnityHost.Reset();
			ForgetSingletons();
			PlayerPrefs.DeleteAll();
			PlayerPrefs.SetInt(Main.CreatePlayerPrefsKey("story"), 1);
			consoleOut = Console.Out;
			onLog = (message, stack, type) => {
				if (type == LogType.Exception) Exceptions.Add(message + " @ " + stack.Trim().Split('\n')[0]);
			};
			Application.logMessageReceived += onLog;
			Console.SetOut(syncLog = TextWriter.Synchronized(serverLog));
			Server = StandInServer.Start(FreePort());

			var debug = UnityHost.LoadScene<DebugSettings>();
			debug.CustomDeviceId = "device-" + Guid.NewGuid();
			debug.FakeRecapEvents = fakeRecapEvents;
			Api = UnityHost.LoadScene<GameAPI>();
			Api.Env = EnvType.Custom;
			Api.customServerAddress = Server.Url;
			UnityHost.LoadScene<EventSystem>();
			foreach (Type t in new[] { typeof(ConnectingDialog), typeof(TitleScreen), typeof(StoryAnimationController), typeof(Achievements),
				typeof(L10N), typeof(LocalNotifications), typeof(PushNotification), typeof(VersionUpgradeDialog), typeof(Icons),
				typeof(SoulCircleInfo), typeof(ClientSettings), typeof(UnarmedDialog), typeof(FacebookDialog) })
				typeof(UnityHost).GetMethod("LoadScene").MakeGenericMethod(t).Invoke(null, new object[] { 8, null });
			UnityHost.LoadScene<SoulCirclePopup>(arrange: p => {
				// The unlock buttons sit two levels down in their group.
				foreach (RectTransform unlock in new[] { p.unlockLeft, p.unlockRight }) {
					Transform group = Child<RectTransform>(p.transform, unlock.name + "Group/Buttons");
					unlock.SetParent(group);
				}
			});
			UnityHost.LoadScene<LoadingScreen>(arrange: l => { Add<Animator>(l.decrunch); Add<Animator>(l.shuffle); });
			UnityHost.LoadScene<SoulCircleDialog>(arrange: d => { Add<Canvas>(d.gameObject); Child<Button>(d.transform, "Tutorial/BgButton"); });
			UnityHost.LoadScene<RecapScreen>(arrange: r => {
				r.dismiss = new[] { Child<Button>(r.transform, "Dismiss") };
				Add<LayoutElement>(r.entryTemplate);
				Add<LayoutElement>(r.scrollView);
				Child<SocialPortrait>(r.entryTemplate.transform, "Portrait");
				Child<Text>(r.entryTemplate.transform, "Text");
			});
			Popup = UnityHost.LoadScene<WorldMapPopup>(arrange: p => {
				Child<Text>(p.enter.transform, "Text");
				Child<Text>(p.locked.transform, "Text");
				Child<Text>(p.highscoresTemplate.transform, "Position");
				Child<Text>(Child<SocialPortrait>(p.highscoresTemplate.transform, "Portrait").transform, "Score");
			});
			Main = UnityHost.LoadScene<Main>(arrange: m => {
				ArrangeMetaGame(m.metagameUI);
				// The dungeon screens are the dungeon's tests' business.
				m.dungeonView.gameObject.SetActive(false);
			});
			UI = Main.metagameUI;
			Dbg.Output = (level, name, message) => { lock (clientLog) clientLog.Add(level + " " + name + ": " + message); };

			Assert.IsTrue(RunUntil(() => TitleScreen.Instance.gameObject.activeSelf && L10N.Instance.LocalizationsAvailable), "no connection");
			TitleScreen.Instance.bgButton.onClick.Invoke();
			Assert.IsTrue(RunUntil(() => Garage.gameObject.activeSelf && Garage.GarageEngine != null && !Paused), "no garage");
			// The hero wheel's opening nudge takes a second.
			UnityHost.RunFrames(90);
			Settle();
		}

		/// <summary>
		/// What the meta-game screens find under their own objects in the scene.
		/// </summary>
		static void ArrangeMetaGame(MetaGameUI ui)
		{
			HeroGarageUI g = ui.garage;
			Add<Canvas>(g.gameObject);
			Add<ScrollRect>(g.gameObject);
			Add<Animator>(g.gameObject);
			Add<Animator>(g.herostatsSection.gameObject);
			Add<Button>(g.skillInfo);
			Add<CanvasGroup>(ui.garageOpenDialog.gameObject);
			Add<Animator>(ui.dungeonRewardsDialog.gameObject);
			foreach (string path in new[] { "Box1/XPBag/Amount", "Box1/GoldBag/Amount", "Box2/Text" })
				Child<Text>(ui.dungeonRewardsDialog.transform, path);
			ui.newItems.dismissButtons = new[] { Child<Button>(ui.newItems.transform, "Dismiss") };
			Child<Text>(g.upgradeTraitButton.transform, "Text");
			Child<Text>(g.sellItemUI.sellButton.transform, "Text");
			foreach (GarageSlotBehaviour slot in new[] { g.body, g.leftArm, g.rightArm })
				ArrangeSlot(slot);
			g.magicButtons = new[] { Clone(g.body, g.body.transform.parent), Clone(g.body, g.body.transform.parent) };
			g.slotPrefab = Clone(g.body, null).transform;
			ArrangeSoulIcon(g.soulIcon);
			g.slotsFullOverlay.modeNotices = Enum.GetNames(typeof(SlotsFullOverlay.Mode)).Select(mode => Child<RectTransform>(g.slotsFullOverlay.transform, mode).gameObject).ToArray();
			foreach (GameObject trait in new[] { g.traitUpgradeOverlay.strength, g.traitUpgradeOverlay.agility, g.traitUpgradeOverlay.brains }) {
				Child<Text>(Child<Text>(trait.transform, "ToValue").transform, "Arrow/FromValue");
				Child<Slider>(trait.transform, "Slider");
				Child<Image>(Child<Slider>(trait.transform, "SliderW").transform, "Fill Area/Fill");
			}

			HeroScroll scroll = g.scrollWheel;
			scroll.GetComponent<HorizontalScrollRect>().content = scroll.scrollContent;
			GameObject heroSlot = new GameObject("HeroSlot");
			Add<Animator>(heroSlot);
			Child<HeroIcon>(heroSlot.transform, "ImageContainer/Icon");
			Child<Image>(heroSlot.transform, "ImageContainer/Gradient");
			Child<HeroEnergyBar>(heroSlot.transform, "EnergyBar", bar => {
				bar.slider = Child<Slider>(bar.transform, "Slider");
				bar.symbol = Child<Image>(bar.transform, "Symbol");
				bar.number = Child<Text>(bar.transform, "Number");
			});
			scroll.slotPrefab = heroSlot;

			StatusBar bar = ui.statusBar;
			Child<Text>(bar.transform, "Gold/Amount");
			Child<Text>(bar.transform, "Gems/Amount");
			for (int i = 0; i < 5; i++)
				Child<Image>(bar.transform, "Lives/Life" + i);

			Shop shop = ui.shop;
			Add<Button>(shop.shopPurchaseUI.gameObject);
			for (int i = 0; i < 5; i++)
				Child<ShopTabButton>(shop.transform, "Panel/Tabs/" + (ShopTab)i);
			Child<HeroIcon>(shop.transform, "Panel/Tabs/Hero");
			Child<Button>(shop.transform, "BackButton");
			foreach (string text in new[] { "Title", "banner1/Text", "banner2/Text" })
				Child<Text>(shop.transform, "Panel/Shopkeeper/" + text);
			Child<Image>(shop.transform, "Panel/T/border");
			shop.ShelvePrefab = UnityHost.LoadScene<ShopShelve>(arrange: shelf => {
				Add<Image>(shelf.gameObject);
				Add<LayoutElement>(shelf.gameObject);
				Add<LayoutElement>(Child<Image>(shelf.transform, "ShelfUp").gameObject);
				Add<LayoutElement>(Child<Image>(shelf.transform, "ShelfDown").gameObject);
				for (int i = 0; i < 4; i++)
					Child<MetaGame.ShopItem>(shelf.transform, "Items/Item" + i, item => Add<Button>(item.icon.gameObject));
			}).gameObject;

			SoulCircleUI circles = ui.soulCircle;
			Add<LayoutElement>(circles.octagramTemplate.gameObject);
			Add<Canvas>(circles.octagramTemplate.gameObject);
			circles.octagramTemplate.enemySlots = Enumerable.Range(0, 7).Select(i => Child<SoulCircleEnemy>(circles.octagramTemplate.transform, "Enemy" + i)).ToArray();
			circles.pageNaviIcons = new[] { Child<Image>(circles.transform, "Page1") };
			circles.pageNaviButtons = new[] { Child<Button>(circles.transform, "Page1Button") };

			WorldMapUI map = ui.worldMap;
			Add<ScrollRect>(map.gameObject).content = Child<RectTransform>(map.transform, "Content/Bg").parent as RectTransform;
			Sprite[] sprites = Enumerable.Range(0, 6).Select(i => new Sprite { name = "dungeon" + i }).ToArray();
			map.IconSets = new[] { new DungeonIconSet { normal = sprites, gate = sprites, boss = sprites } };
			GameObject social = UnityHost.LoadScene<DungeonIconSocial>().gameObject;
			for (int d = 1; d <= 2; d++)
				Child<DungeonIcon>(map.transform, "Content/Dungeon-1-" + d, icon => icon.socialIconsPrefab = social);
			ArrangeSoulIcon(Child<SoulIcon>(map.transform, "Content/Area-1-SoulIcon"));
			Child<Text>(map.transform, "Content/Area-1-Crowns/Amount");
			Child<Text>(map.transform, "Content/Counter-1-0/Bg/Amount");
			Child<Text>(map.goldDropAmount.transform, "Amount");
			Child<SocialPortrait>(map.goldDropAmount.transform, "Portrait");
		}

		static void ArrangeSlot(GarageSlotBehaviour slot)
		{
			slot.GetComponent<Button>().targetGraphic = Add<Image>(slot.gameObject);
			Child<ItemIcon>(slot.transform, "Icon");
		}

		static void ArrangeSoulIcon(SoulIcon icon)
		{
			icon.slots = Enumerable.Range(0, 8).Select(i => new SoulIconSlot {
				slot = Child<Image>(icon.transform, "Slot" + i),
				slotOpen = Child<Image>(icon.transform, "SlotOpen" + i),
				slotFull = Child<Image>(icon.transform, "SlotFull" + i)
			}).ToArray();
		}

		static GarageSlotBehaviour Clone(GarageSlotBehaviour slot, Transform parent)
		{
			GarageSlotBehaviour copy = UnityEngine.Object.Instantiate(slot);
			if (parent != null) copy.transform.SetParent(parent);
			return copy;
		}

		static T Add<T>(GameObject go) where T : Component
		{
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		/// <summary>
		/// A child at the path (missing objects on the way are made), with a T filled with placeholders.
		/// </summary>
		static T Child<T>(Transform parent, string path, Action<T> arrange = null) where T : Component
		{
			string[] names = path.Split('/');
			for (int i = 0; i < names.Length - 1; i++) {
				Transform next = parent.Find(names[i]);
				if (next == null) {
					next = new GameObject(names[i]).AddComponent<RectTransform>();
					next.SetParent(parent);
				}
				parent = next;
			}
			T part = UnityHost.LoadScene<T>(arrange: arrange);
			part.gameObject.name = names[names.Length - 1];
			part.transform.SetParent(parent);
			return part;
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
		/// Runs frames until the condition holds or the real-time limit passes; the socket answers on
		/// its own threads, so each frame also gives it a moment.
		/// </summary>
		public bool RunUntil(Func<bool> condition, double seconds = 10)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(seconds);
			while (!condition()) {
				if (DateTime.UtcNow > end) return false;
				UnityHost.RunFrame();
				Thread.Sleep(2);
			}
			return true;
		}

		/// <summary>
		/// Runs frames until the server has answered every request it got and nothing new came for a
		/// while, so the replies' events are handled too.
		/// </summary>
		public void Settle()
		{
			string seen = null;
			DateTime end = DateTime.UtcNow.AddSeconds(10);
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
		/// Plays a dungeon run's end as the dungeon screens report it: the hero came out (dead) with
		/// this energy, so the player is no longer a first-timer.
		/// </summary>
		public void PlayedADungeon(string heroId, int energy)
		{
			var request = Api.ExitDungeon(new C2S_ExitDungeon { hero = heroId, energy = energy, gold = Player.gold, gems = Player.gems, xp = Hero(heroId).xp,
				equipped_items = Hero(heroId).Iequipped_items.Cast<EquippedItemConfig>().ToList(), soul_counters = new List<SoulCounter>() });
			Send(request.Start());
			Main.GameEngine.UpdatePlayer(request.Response.Value.player);
			Settle();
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
			foreach (Type t in typeof(Main).Assembly.GetTypes()) {
				Type b = t.BaseType;
				if (b != null && b.IsGenericType && b.GetGenericTypeDefinition() == typeof(UnitySingleton<>))
					b.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			}
		}

		static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}
}
