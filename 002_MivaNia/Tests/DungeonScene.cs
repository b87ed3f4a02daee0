using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using NUnit.Framework;
using TorvaRio.Debug;
using TorvaRio.Math;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MivaNia.Dungeon;
using MivaNia.Engine;
using MivaNia.Messages;
using MivaNia.MetaGame;
using MivaNia.Network;
using MivaNia.Util;
using StandInServer = MivaNia.GameServer.GameServer;

namespace MivaNia.Client.Tests
{
	/// <summary>
	/// The dungeon screens on the Unity stand-in, talking to the game server stand-in, with this
	/// class standing in for Main's event loop: it authenticates, leaves the garage for the world map,
	/// enters dungeon 1-1 and pumps the engine's events to the dispatcher DungeonView set up. The
	/// server's data is its own with dungeon 1-1 drawn by the test (see WriteData).
	/// </summary>
	class DungeonScene : IGameEventHandler, IServerConnectionObserver
	{
		public StandInServer Server;
		public IGameEngine Engine;
		public Main Main;
		public StageView View;
		public DungeonView DungeonView;
		public S2C_Auth Auth;
		public S2C_ExitDungeon ExitResponse;
		public readonly List<IGameEvent> Events = new List<IGameEvent>();
		public readonly List<string> Errors = new List<string>();
		/// <summary>
		/// The server's log: one line per request it read and per reply it sent.
		/// </summary>
		public readonly List<string> Log = new List<string>();
		TextWriter consoleOut;
		Dispatcher dispatcher;
		string dataDir;

		public Dungeon.Dungeon Dungeon { get { return (Dungeon.Dungeon)typeof(StageView).GetField("dungeon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(View); } }
		public Stage Stage { get { return View.CurrentStage; } }
		public Hero Hero { get { return Stage.Hero; } }
		public Monster Monster(string race) { return Stage.Actors.OfType<Monster>().First(m => m.RaceId == race && m.HP > 0); }

		static readonly Dictionary<char, string> races = new Dictionary<char, string> { { 'r', "rat" }, { 'o', "orc" }, { 'b', "brute" } };

		/// <summary>
		/// Rows run from north to south. '#' wall, 'T' torch lighting the tile south of it, '+'
		/// closed door, 'L' locked door, ',' pathway; any other character is room floor, where 'h' is
		/// the start, 'x' the exit, 'r' a rat, 'o' an orc, 'b' a brute that kills with a blow, and a
		/// letter in items an item of that id.
		/// </summary>
		public static JsonObject Map(Dictionary<char, string> items, params string[] rows)
		{
			int w = rows[0].Length, h = rows.Length;
			var map = new JsonArray();
			var monsters = new JsonArray();
			var stageItems = new JsonArray();
			JsonObject start = null, end = null;
			for (int y = 0; y < h; y++) {
				var row = new JsonArray();
				for (int x = 0; x < w; x++) {
					char c = rows[h - 1 - y][x];
					Func<JsonObject> pos = () => new JsonObject { ["x"] = x, ["y"] = y };
					row.Add(c == '#' ? 0 : c == 'T' ? Tile.TorchS : c == '+' ? Tile.DOOR_CLOSED : c == 'L' ? Tile.DOOR_LOCKED : c == ',' ? 20 : 10);
					if (c == 'h') start = pos();
					else if (c == 'x') end = pos();
					else if (races.ContainsKey(c)) monsters.Add(new JsonObject { ["position"] = pos(), ["race_id"] = races[c], ["loot_items"] = new JsonArray() });
					else if (items != null && items.ContainsKey(c)) stageItems.Add(new JsonObject { ["position"] = pos(), ["item_id"] = items[c], ["gold"] = 5 });
				}
				map.Add(row);
			}
			return new JsonObject { ["width"] = w, ["height"] = h, ["map"] = map, ["start_pos"] = start, ["end_pos"] = end, ["monsters"] = monsters, ["items"] = stageItems };
		}

		public static JsonObject Map(params string[] rows) { return Map(null, rows); }

		/// <summary>
		/// Starts the server with dungeon 1-1 made of the stages, builds the scene and enters the
		/// dungeon from the world map; returns once the first stage is on screen.
		/// </summary>
		public static DungeonScene Enter(Action<JsonObject> editPlayer, params JsonObject[] stages)
		{
			return Enter(editPlayer, null, stages);
		}

		/// <summary>
		/// As Enter, with a ghost (another player's dead hero) haunting the dungeon, as the world
		/// map data of a real server would carry it.
		/// </summary>
		public static DungeonScene Enter(Action<JsonObject> editPlayer, GhostData ghost, params JsonObject[] stages)
		{
			var scene = new DungeonScene { ghost = ghost };
			scene.Start(editPlayer, stages);
			return scene;
		}

		/// <summary>
		/// The next start of the game after a run was saved: the same server, a new scene, and Main
		/// told of the authentication, which restores the saved run.
		/// </summary>
		public DungeonScene Restart()
		{
			Application.logMessageReceived -= OnLog;
			System.Console.SetOut(consoleOut);
			var next = new DungeonScene { Server = Server, dataDir = dataDir, deviceId = deviceId };
			next.Errors.AddRange(Errors);
			next.Restore();
			return next;
		}

		/// <summary>
		/// The first hero of the player in new_player.json.
		/// </summary>
		public static JsonObject HeroOf(JsonObject player)
		{
			return player["hero_progress"][0].AsObject();
		}

		GhostData ghost;
		string deviceId;

		void Start(Action<JsonObject> editPlayer, JsonObject[] stages)
		{
			PlayerPrefs.DeleteKey(MivaNia.Main.SaveGameKey);
			WriteData(editPlayer, stages);
			Server = StandInServer.Start(FreePort(), StandInServer.DefaultPath, dataDir);
			Open();
			SetMain("gameConfig", Auth.config);
			Engine.UpdateConfig(Auth.config);
			Engine.UpdatePlayer(Auth.player);
			Engine.UpdateWorldMapData(Auth.world_map);
			Run();
		}

		void Restore()
		{
			Open();
			((IServerConnectionObserver)Main).OnAuthComplete(Auth);
			Run();
		}

		void Open()
		{
			UnityHost.Reset();
			ForgetSingletons();
			Application.logMessageReceived += OnLog;
			consoleOut = System.Console.Out;
			System.Console.SetOut(new LogWriter(this));
			BuildScene();
			Connect();
			Engine = new GameEngine();
			SetMain("gameEngine", Engine);
		}

		void Run()
		{
			Engine.SetTitleScreenFinished();
			Engine.SetStoryAnimationFinished();
			dispatcher = new Dispatcher();
			dispatcher.Register(this);
			DungeonView.Setup(Main, Engine, dispatcher);
			Engine.Start();
			Main.StartCoroutine(Pump());
			Assert.IsTrue(RunUntil(() => Stage != null && Events.OfType<StageEnteredEvent>().Any(), 10), "The first stage was not entered.");
			Frames(2);
		}

		/// <summary>
		/// Main's loop: every event the engine has is dispatched at once, then a frame passes.
		/// </summary>
		IEnumerator Pump()
		{
			while (true) {
				IGameEvent ev;
				while ((ev = Engine.PollEvent()) != null) {
					Events.Add(ev);
					try {
						dispatcher.TryDispatch(ev);
					} catch (TargetInvocationException e) {
						// Main's loop would end here; the test fails on it instead.
						lock (Errors) Errors.Add(ev.GetType().Name + ": " + e.InnerException);
					}
				}
				yield return null;
			}
		}

		// The garage is left for the world map, where dungeon 1-1 is chosen.
		public void HandleEvent(HeroGarageStartEvent ev)
		{
			if (ev.DungeonExitObject == null)
				ev.Engine.Exit();
		}

		public void HandleEvent(WorldMapStartEvent ev)
		{
			var dungeon = (WorldMapDungeon)ev.MapData.Iareas.First().Idungeons.First(d => d.dungeon == 1);
			if (ghost != null)
				dungeon.ghosts.Add(ghost);
			ev.Engine.EnterDungeon(dungeon);
		}

		void IServerConnectionObserver.OnAuthComplete(S2C_Auth authResponse)
		{
			Auth = authResponse;
		}

		void OnLog(string condition, string stackTrace, LogType type)
		{
			if (type == LogType.Error || type == LogType.Exception)
				lock (Errors) Errors.Add(condition + "\n" + stackTrace);
		}

		public void Dispose()
		{
			Application.logMessageReceived -= OnLog;
			System.Console.SetOut(consoleOut);
			UnityHost.Reset();
			Dbg.Output = null;
			Server.Dispose();
			try {
				Directory.Delete(dataDir, true);
			} catch (IOException) {
			}
		}

		/// <summary>
		/// The stand-in's data with the test's dungeon 1-1, monsters and items, and a hero whose
		/// blows always land, carrying a bow, a potion, a bomb, poison and a fireball.
		/// </summary>
		void WriteData(Action<JsonObject> editPlayer, JsonObject[] stages)
		{
			string source = Path.Combine(AppContext.BaseDirectory, "Data");
			dataDir = Path.Combine(Path.GetTempPath(), "dungeon-scene-" + Guid.NewGuid());
			foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories)) {
				string to = Path.Combine(dataDir, Path.GetRelativePath(source, file));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(file, to);
			}
			var options = new System.Text.Json.JsonDocumentOptions { CommentHandling = System.Text.Json.JsonCommentHandling.Skip, AllowTrailingCommas = true };
			Func<string, JsonNode> read = name => JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, name)), null, options);
			Action<string, JsonNode> write = (name, node) => File.WriteAllText(Path.Combine(dataDir, name), node.ToJsonString());

			JsonNode config = read("config.json");
			config["monsters"] = JsonNode.Parse(@"[
				{ ""id"": ""rat"", ""mlevel"": 1, ""hp"": 1, ""courage"": 100, ""focus"": 100, ""roam"": ""sitroom"", ""weapon1"": ""unarmed1"" },
				{ ""id"": ""orc"", ""mlevel"": 2, ""hp"": 1000, ""strength"": 3, ""courage"": 100, ""focus"": 100, ""roam"": ""sitroom"", ""temperament"": ""aggressive"", ""weapon1"": ""unarmed1"" },
				{ ""id"": ""brute"", ""mlevel"": 3, ""hp"": 1000, ""strength"": 500, ""agility"": 50, ""courage"": 100, ""focus"": 100, ""roam"": ""sitroom"", ""temperament"": ""aggressive"", ""weapon1"": ""unarmed1"" },
				{ ""id"": ""ghost"", ""mlevel"": 1, ""hp"": 10, ""courage"": 100, ""focus"": 100, ""roam"": ""sitroom"", ""weapon1"": ""unarmed1"" }]");
			foreach (string item in new[] {
				@"{ ""id"": ""bomb1"", ""itemclass"": ""item"", ""level"": 1, ""damage"": 5, ""range"": 1, ""target"": ""area"", ""speciality"": ""bomb"" }",
				@"{ ""id"": ""compass1"", ""itemclass"": ""item"", ""level"": 1, ""speciality"": ""compass"" }",
				@"{ ""id"": ""map1"", ""itemclass"": ""item"", ""level"": 1, ""speciality"": ""map"" }",
				@"{ ""id"": ""poison1"", ""itemclass"": ""item"", ""level"": 1, ""target"": ""actor"", ""speciality"": ""poison"", ""duration"": 5 }" })
				config["items"].AsArray().Add(JsonNode.Parse(item));
			// The soul circle names monsters of the stand-in's own.
			config["soul_circles"] = new JsonArray();
			// The library reads these spreads as fractions (0.1 is 10 %).
			foreach (string spread in new[] { "random_default_variance_pct", "battle_xp_random_pct", "battle_gold_random_pct" })
				config["variables"][spread] = 0.1;
			config["variables"]["hero_attack_damage_random_pct"] = 0.2;
			config["variables"]["monster_attack_damage_random_pct"] = 0.2;
			write("config.json", config);

			var dungeons = new JsonArray { new JsonObject { ["area"] = 1, ["dungeon"] = 1, ["stages"] = new JsonArray(stages.Select(st => st.DeepClone()).ToArray()) } };
			write("dungeons.json", dungeons);
			write("world_map.json", JsonNode.Parse(@"{ ""areas"": [ { ""area"": 1, ""dungeons"": [ { ""area"": 1, ""dungeon"": 1 } ], ""crown_requirements"": [] } ] }"));

			JsonObject player = read("new_player.json").AsObject();
			// Every tutorial is done, so no tutorial dialog waits on the way.
			player["completed_tutorials"] = (1 << 17) - 1;
			JsonObject hero = HeroOf(player);
			hero["strength"] = 50;
			hero["agility"] = 20;
			hero["energy"] = 50;
			hero["equipped_items"] = JsonNode.Parse(@"[
				{ ""item"": { ""id"": ""bow1"" }, ""slot_type"": ""weapon"", ""slot_index"": 0 },
				{ ""item"": { ""id"": ""potion1"" }, ""slot_type"": ""backpack"", ""slot_index"": 0 },
				{ ""item"": { ""id"": ""bomb1"" }, ""slot_type"": ""backpack"", ""slot_index"": 1 },
				{ ""item"": { ""id"": ""poison1"" }, ""slot_type"": ""backpack"", ""slot_index"": 3 },
				{ ""item"": { ""id"": ""fireball1"" }, ""slot_type"": ""magic"", ""slot_index"": 0 }]");
			if (editPlayer != null)
				editPlayer(player);
			write("new_player.json", player);
		}

		/// <summary>
		/// The scene's objects, with what a scene file would hold beyond blank placeholders: the
		/// prefabs the stage instantiates, the slots of the dock's popups, the named children the
		/// screens look up.
		/// </summary>
		void BuildScene()
		{
			UnityHost.LoadScene<EventSystem>(1, e => e.gameObject.AddComponent<InputModule>());
			deviceId = deviceId ?? "device-" + Guid.NewGuid();
			UnityHost.LoadScene<DebugSettings>().CustomDeviceId = deviceId;
			var api = UnityHost.LoadScene<GameAPI>();
			api.Env = EnvType.Custom;
			api.customServerAddress = Server.Url;
			UnityHost.LoadScene<ObjectPool>();
			UnityHost.LoadScene<Icons>(8, icons => {
				var sheet = new Texture2D(1, 1);
				icons.areaGfx.sets = new[] { new AreaGraphicsSet { mist = icons.strengthIcon, mistDither0 = icons.agilityIcon, mistDither1 = icons.brainsIcon, tileSheet = sheet, tileMask = sheet } };
				icons.doorSheets = icons.doorMaskSheets = icons.doorShadowSheets = new[] { sheet };
				icons.lockPickMeterSprites = new[] { icons.strengthIcon, icons.agilityIcon, icons.brainsIcon };
			});
			UnityHost.LoadScene<L10N>();
			UnityHost.LoadScene<LoadingScreen>(1, l => Add<Animator, Animator>(l.decrunch.transform, l.shuffle.transform));
			UnityHost.LoadScene<Tracking>();
			UnityHost.LoadScene<RecapScreen>();
			UnityHost.LoadScene<GetEffects>(1, ArrangeGetEffects);
			UnityHost.LoadScene<ConnectingDialog>();
			UnityHost.LoadScene<PushNotification>();
			Main = UnityHost.LoadScene<Main>(1);
			Main.enabled = false;
			Main.enableDungeonStateSaving = true;
			Dbg.Output = (level, name, message) => { if (level == "ERROR") lock (Errors) Errors.Add(name + ": " + message); };
			View = UnityHost.LoadScene<StageView>(8, ArrangeStageView);
			// The screens in canvases of their own load with the scene too.
			foreach (Component screen in new Component[] { View.stageCompleteScreen, View.dungeonCompleteScreen, View.deathScreen }) {
				screen.gameObject.SetActive(false);
				screen.gameObject.SetActive(true);
			}
			DungeonView = Main.dungeonView;
			DungeonView.stageView = View;
			DungeonView.OnDungeonExited += (exitEvent, exitResponse) => ExitResponse = exitResponse;
		}

		/// <summary>
		/// What the scene file holds beyond the placeholders: the components beside the screens'
		/// own (canvas groups, animators), the named children they look up, the slots of the
		/// dock's popups, the prefabs, and the end and death screens in canvases of their own
		/// (the stage view goes inactive while they show).
		/// </summary>
		static void ArrangeStageView(StageView view)
		{
			Wire(view);
			var sprite = (Sprite)Activator.CreateInstance(typeof(Sprite), true);
			var material = view.tileMaterial;

			var stageComplete = view.stageCompleteScreen;
			Root(stageComplete, "StageCompleteScreen");
			for (int i = 0; i < 3; i++)
				Child(stageComplete, "Canvas/View/Row" + i).AddComponent<UiHider>();
			Child(stageComplete, "Canvas/Overlays");
			// The scene's rows rise into view within a second.
			stageComplete.heroDropSpeed = 10;
			Root(view.dungeonCompleteScreen, "DungeonCompleteScreen");
			Child(view.dungeonCompleteScreen, "Canvas/View").AddComponent<Animator>();
			var body = view.dungeonCompleteScreen.GetComponent<MonsterDropper>().monsterDropperBodyPrefab;
			body.AddComponent<SpriteRenderer>();
			body.AddComponent<Rigidbody2D>();
			body.AddComponent<BoxCollider2D>();
			Root(view.deathScreen, "DeathScreen");
			view.actorsRoot.name = "Actors";
			foreach (string wall in new[] { "Floor", "Ceiling", "Left", "Right" })
				Child(view, "CorpseColliders/" + wall).AddComponent<BoxCollider2D>();

			var dock = view.dock;
			Add<Animator, CanvasGroup>(dock);
			foreach (ItemIcon icon in new[] { dock.weapon1, dock.weapon2, dock.clothing })
				icon.gameObject.AddComponent<Animator>();
			dock.spellsToggle.offButton.gameObject.AddComponent<SetImageFillPercentage>();
			Slots(dock.inventory, 4, ItemClass.item);
			Slots(dock.spells, 2, ItemClass.magic);
			Slots(dock.weapons, 3, ItemClass.weapon);
			dock.weapons.items[1].acceptedItemClass = ItemClass.clothing;
			view.itemDragController.draggedItem = dock.draggedItem;
			dock.draggedItem.gameObject.AddComponent<ItemIcon>();
			dock.inventory.dragSource = ItemDragSource.Inventory;
			dock.spells.dragSource = ItemDragSource.Spells;
			dock.weapons.dragSource = ItemDragSource.Weapons;
			foreach (InventoryPopup popup in new[] { dock.inventory, dock.spells }) {
				popup.gameObject.AddComponent<VerticalLayoutGroup>();
				popup.getMoreSpace.gameObject.AddComponent<LayoutElement>();
			}
			foreach (Component c in new Component[] { dock.inventory, dock.spells, dock.weapons, dock.itemInfo, dock.notification, view.gameViewConsole })
				c.gameObject.AddComponent<CanvasGroup>();
			var info = dock.itemInfo;
			foreach (GameObject stat in new[] { info.statHealth, info.statStrength, info.statAgility, info.statBrains, info.statEnergy, info.statEffect,
					info.statCooldown, info.statRange, info.statArmor, info.statAmmo1, info.statAmmo2, info.statAmmo3 })
				Child(stat.transform, "Icon/Value").AddComponent<Text>();
			Add<Animator, CanvasGroup>(view.topHud);
			view.topHud.buffItemPrefab = Part<TopHUDBuffItem>(view.topHud, "buffItem").gameObject;
			view.gameViewConsole.itemPrefab = Part<ConsoleItem>(view.gameViewConsole, "item", 1).gameObject;
			view.gameViewConsole.itemPrefab.AddComponent<CanvasGroup>();
			view.dialogs.itemsFoundIndicator.gameObject.AddComponent<Animator>();
			view.dialogs.monsterKilledTutorialDialog.gameObject.AddComponent<Animator>();
			var found = view.dialogs.itemsFound;
			found.itemObj0 = Child(found, "Box/ScrollArea/Panel/Row");
			Child(found, "Box/ScrollArea/Panel").AddComponent<VerticalLayoutGroup>();
			var scrollArea = Child(found, "Box/ScrollArea");
			scrollArea.AddComponent<ScrollRect>();
			scrollArea.AddComponent<LayoutElement>();
			scrollArea.AddComponent<Mask>();
			scrollArea.AddComponent<Image>();
			Child(found.itemObj0.transform, "Text").AddComponent<Text>();
			var row = Part<ItemsFoundDialogItem>(found.itemObj0.transform, "Button", 1);
			row.itemsFoundDialog = found;
			Part<ItemIcon>(row, "Item");
			Part<ItemIcon>(view.dialogs.torchFound.item, "Item");
			view.dialogs.torchFound.item.itemsFoundDialog = view.dialogs.torchFound;
			Child(view.dialogs.modelessMessage, "Box/Texts/Caption").AddComponent<Text>();
			Child(view.dialogs.modelessMessage, "Box/Texts/Text").AddComponent<Text>();

			view.actorPrefab = view.bossPrefab = Prefab<ActorAnimator>(2);
			view.itemPrefab = Prefab<ItemAnimator>(2, item => item.ammoIcon.sharedMaterial = material);
			view.doorVerticalPrefab = view.doorLeftPrefab = Prefab<DoorAnimator>(2, door => {
				door.gameObject.AddComponent<Animator>();
				door.doorRenderer.sprite = sprite;
			});
			view.bombExplosionPrefab = Prefab<BombExplosion>(1);
			view.smokeBombPrefab = Prefab<SmokeBomb>(1, smoke => smoke.gameObject.AddComponent<Animator>());
			view.pixelEffectPrefab = Prefab<PixelEffect>(1);
			var projectile = Prefab<Projectile>(1, p => p.gameObject.AddComponent<SpriteRenderer>());
			view.projectilePrefab1 = view.projectilePrefab2 = view.projectilePrefab3 = projectile;
			view.harvestedSoulPrefab = view.projectileFireballPrefab = view.projectileSpellPrefab = view.projectileThrownItemPrefab = projectile;
			view.ammoDescriptions = Enum.GetValues(typeof(AmmoType)).Cast<AmmoType>()
				.Select(t => new AmmoDescription { ammoType = t, projectilePrefab = projectile, icon5x5 = sprite, icon7x7 = sprite }).ToArray();
			view.elevatorBeamPrefab = new GameObject("elevatorBeam");
			view.elevatorBeamPrefab.AddComponent<Animator>();
			Child(view.elevatorBeamPrefab.transform, "Effect").AddComponent<SpriteRenderer>();
			view.elevatorBeamPrefab.SetActive(false);
			view.tileSprites.sprites = TileNames(view.mapView).Select(name => { var s = (Sprite)Activator.CreateInstance(typeof(Sprite), true); s.name = name; return s; }).ToArray();
			foreach (GameObject tile in new[] { view.mapView.tilePrefab, view.visibilityLayer.tilePrefab, view.visibilityLayer2.tilePrefab })
				tile.AddComponent<SpriteRenderer>();
			UnityEngine.Object.Destroy(view.cam.gameObject);
			view.cam = view.camCtl.gameObject.AddComponent<Camera>();
			view.stageCompleteScreen.canvas.worldCamera = view.stageCompleteScreen.stageCam = view.cam;
			var flares = view.flares;
			flares.torchLeftPrefab = flares.torchRightPrefab = flares.torchUpPrefab = flares.torchDownPrefab = flares.lanternLeftPrefab = flares.lanternRightPrefab
				= flares.lanternUpPrefab = flares.lanternDownPrefab = flares.elevatorFlarePrefab = flares.torchFreePrefab = flares.harvestedSoulFlarePrefab = Prefab<Torch>(1);
		}

		/// <summary>
		/// A label layout of each size for every icon, each with its image and text.
		/// </summary>
		static void ArrangeGetEffects(GetEffects effects)
		{
			var fontMaterial = (Material)Activator.CreateInstance(typeof(Material), true);
			effects.effects = Enum.GetValues(typeof(GetIcon)).Cast<GetIcon>().Select(icon => new GetEffectDescription { id = icon }).ToArray();
			effects.getEffectPrefab = Prefab<GetEffect>(1, effect => {
				effect.gameObject.AddComponent<CanvasGroup>();
				effect.roots = Enumerable.Range(0, 3).Select(size => {
					GameObject root = Child(effect, "Size" + size);
					Child(root.transform, "Image").AddComponent<Image>();
					Child(root.transform, "Text").AddComponent<TMPro.TextMeshProUGUI>().fontSharedMaterial = fontMaterial;
					return root.AddComponent<RectTransform>();
				}).ToArray();
			});
		}

		/// <summary>
		/// Every tile sprite name the map view draws, with the hidden variants: the art's tile set
		/// has one sprite of each.
		/// </summary>
		static IEnumerable<string> TileNames(MapView mapView)
		{
			BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
			typeof(MapView).GetMethod("SetupLayers", flags).Invoke(mapView, null);
			var hidden = (Dictionary<string, string>)typeof(MapView).GetField("hiddenTiles", flags).GetValue(mapView);
			return hidden.SelectMany(h => new[] { h.Key, h.Value ?? h.Key + "_hidden" }).Where(n => n != "").Distinct();
		}

		/// <summary>
		/// Slots as the popup's prefab has them: the named children InventorySlot looks up.
		/// </summary>
		static void Slots(InventoryPopup popup, int count, ItemClass itemClass)
		{
			popup.items = new InventorySlot[count];
			for (int i = 0; i < count; i++) {
				InventorySlot slot = Part<InventorySlot>(popup, "Slot" + i, 1);
				slot.gameObject.AddComponent<Image>();
				slot.acceptedItemClass = itemClass;
				foreach (string child in new[] { "Target", "Inactive", "Highlight" })
					Child(slot, child);
				Part<ItemIcon>(slot, "Icon").gameObject.AddComponent<Animator>();
				popup.items[i] = slot;
			}
		}

		static void Add<A, B>(Component c) where A : Component where B : Component
		{
			Add<A, B>(c, c);
		}

		static void Add<A, B>(Component a, Component b) where A : Component where B : Component
		{
			a.gameObject.AddComponent<A>();
			b.gameObject.AddComponent<B>();
		}

		static void Root(Component c, string name)
		{
			c.transform.SetParent(null, false);
			c.name = name;
		}

		/// <summary>
		/// A T with its own placeholders, as a child of the parent (not awoken while a scene is
		/// being laid out).
		/// </summary>
		static T Part<T>(Component parent, string name, int depth = 2) where T : Component
		{
			T part = UnityHost.LoadScene<T>(depth);
			part.name = name;
			part.transform.SetParent(parent.transform, false);
			return part;
		}

		/// <summary>
		/// The object at the path of names under the parent, made where missing.
		/// </summary>
		static GameObject Child(Component parent, string path)
		{
			Transform t = parent.transform;
			foreach (string name in path.Split('/')) {
				Transform child = t.Find(name);
				if (child == null) {
					child = new GameObject(name).transform;
					child.SetParent(t, false);
				}
				t = child;
			}
			return t.gameObject;
		}

		/// <summary>
		/// A prefab asset: a T with its placeholders, inactive and outside the scene's tree.
		/// </summary>
		static GameObject Prefab<T>(int depth, Action<T> arrange = null) where T : Component
		{
			T prefab = UnityHost.LoadScene<T>(depth, arrange);
			prefab.gameObject.SetActive(false);
			return prefab.gameObject;
		}

		/// <summary>
		/// Blank placeholders give every reference its own new object, so one scene object (the
		/// dock, the drag controller, a popup) comes many times over. Each reference is pointed at
		/// one of them, as in a scene file: for a game component, the one the root holds if it
		/// holds one of that type, else the shallowest one held under the same field name by
		/// another kind of holder; the others go. Engine widgets (texts, buttons) are each their
		/// own.
		/// </summary>
		static void Wire(Component root)
		{
			Func<Component, int> depth = c => { int d = 0; for (Transform t = c.transform; t.parent != null; t = t.parent) d++; return d; };
			var refs = new List<Tuple<MonoBehaviour, FieldInfo, Component>>();
			foreach (MonoBehaviour m in root.GetComponentsInChildren<MonoBehaviour>(true))
				foreach (FieldInfo f in SerializedFields(m.GetType()))
					if (f.GetValue(m) is Component c && c != null && !(c is Transform))
						refs.Add(Tuple.Create(m, f, c));
			Func<Type, bool> game = t => t.Assembly == typeof(StageView).Assembly;
			var byRoot = refs.Where(r => r.Item1 == root && game(r.Item2.FieldType)).GroupBy(r => r.Item2.FieldType).Where(g => g.Count() == 1).ToDictionary(g => g.Key, g => g.Single().Item3);
			var byName = refs.GroupBy(r => Tuple.Create(r.Item2.FieldType, r.Item2.Name)).ToDictionary(g => g.Key, g => g.OrderBy(r => depth(r.Item3)).First());
			var keep = new HashSet<Component>(byRoot.Values.Concat(byName.Where(n => !byRoot.ContainsKey(n.Key.Item1)).Select(n => n.Value.Item3)));
			var replaced = new HashSet<Component>();
			foreach (var r in refs) {
				Component c;
				if (!byRoot.TryGetValue(r.Item2.FieldType, out c)) {
					// Holders of one type (two trajectories, three toggles) each have their own.
					var first = byName[Tuple.Create(r.Item2.FieldType, r.Item2.Name)];
					c = first.Item1.GetType() == r.Item1.GetType() || !game(r.Item2.FieldType) ? r.Item3 : first.Item3;
				}
				if (c != r.Item3) {
					r.Item2.SetValue(r.Item1, c);
					replaced.Add(r.Item3);
				}
			}
			foreach (Component c in replaced)
				if (c != null && !keep.Contains(c) && !c.GetComponentsInChildren<Component>(true).Any(keep.Contains))
					UnityEngine.Object.Destroy(c.gameObject);
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false))
						yield return f;
		}

		void Connect()
		{
			var api = GameAPI.Instance;
			((IServerConnection)api).SetObserver(this);
			((IServerConnection)api).StartConnect();
			Assert.IsTrue(RunUntil(() => Auth != null, 10), "no auth");
		}

		void SetMain(string field, object value)
		{
			typeof(Main).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Main, value);
		}

		/// <summary>
		/// UnitySingleton keeps even a destroyed instance; each scene has new ones.
		/// </summary>
		static void ForgetSingletons()
		{
			foreach (Type t in typeof(MivaNia.Main).Assembly.GetTypes()) {
				for (Type b = t.BaseType; b != null; b = b.BaseType)
					if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(UnitySingleton<>) && b.GetGenericArguments()[0] == t)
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

		public void Frames(int n)
		{
			for (int i = 0; i < n; i++) {
				UnityHost.RunFrame();
				Thread.Sleep(2);
			}
		}

		/// <summary>
		/// Runs frames until the condition holds or the real-time limit passes; the socket answers
		/// on its own threads, so each frame also gives it a moment.
		/// </summary>
		public bool RunUntil(Func<bool> condition, double seconds)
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
		/// A finger put down mid-screen and drawn one tile's worth in the direction: the input
		/// controller turns it into a move. Held for holdFrames, it repeats the move.
		/// </summary>
		public void Swipe(Direction dir, int holdFrames = 0)
		{
			var input = View.GetComponent<StageInputController>();
			Vector2 start = new Vector2(Screen.width / 2, Screen.height / 2);
			Vector2 d = 60 * (Vector2)dir.ToIntVec2();
			Call(input, "OnTouchBegan", 0, start);
			Call(input, "OnTouch", 0, start + d, d);
			Frames(holdFrames);
			Call(input, "OnTouchEnded", 0, start + d);
			Frames(12);
		}

		/// <summary>
		/// A finger put down and lifted on the tile.
		/// </summary>
		public void Tap(IntVec2 tile)
		{
			var input = View.GetComponent<StageInputController>();
			Vector2 p = ScreenPos(tile);
			Call(input, "OnTouchBegan", 0, p);
			Call(input, "OnTouchEnded", 0, p);
			Frames(2);
		}

		/// <summary>
		/// An item of a dock popup's slot dragged out onto the tile.
		/// </summary>
		public void DragFromSlot(InventoryPopup popup, int slot, IntVec2 tile)
		{
			InventorySlot s = popup.items[slot];
			PointerEventData data = Pointer(ScreenPos(tile), s.gameObject);
			((IPointerDownHandler)s).OnPointerDown(data);
			((IDragHandler)s).OnDrag(data);
			((IPointerUpHandler)s).OnPointerUp(data);
			Frames(12);
		}

		/// <summary>
		/// An item of the items-found (or torch-found) dialog dragged onto a dock slot; the slot's
		/// drop is what the drag controller calls for the slot under the finger.
		/// </summary>
		public void DragToSlot(ItemsFoundDialogItem item, InventorySlot slot)
		{
			PointerEventData data = Pointer(Vector2.zero, item.gameObject);
			((IPointerDownHandler)item).OnPointerDown(data);
			((IDragHandler)item).OnDrag(data);
			slot.DropToInventorySlot(data);
			((IPointerUpHandler)item).OnPointerUp(data);
			Frames(12);
		}

		/// <summary>
		/// The go-down button at the exit; the hero beams up and the stage-complete screen comes,
		/// which is tapped until it goes on.
		/// </summary>
		public void GoDown()
		{
			Assert.IsTrue(View.goDownButton.gameObject.activeSelf, "not at the exit");
			View.goDownButton.onClick.Invoke();
			Assert.IsTrue(RunUntil(() => View.stageCompleteScreen.gameObject.activeSelf, 5), "no stage-complete screen");
			Assert.IsTrue(RunUntil(() => { View.stageCompleteScreen.Esc(); return !View.stageCompleteScreen.gameObject.activeSelf; }, 5), "stage-complete screen stays");
		}

		public Vector2 ScreenPos(IntVec2 tile)
		{
			return View.cam.WorldToScreenPoint(new Vector3(tile.x + 0.5f, tile.y + 0.5f, 0));
		}

		static PointerEventData Pointer(Vector2 position, GameObject drag)
		{
			return new PointerEventData(EventSystem.current) { position = position, pointerDrag = drag };
		}

		static void Call(object target, string method, params object[] args)
		{
			target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
		}

		public ActorAnimator Anim(Actor actor)
		{
			var anims = (Dictionary<string, ActorAnimator>)typeof(StageView).GetField("actorObjects", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(View);
			return anims[actor.Id];
		}

		public int LoggedRequests(string name)
		{
			lock (Log) return Log.Count(line => line.Contains("<- " + name + " "));
		}

		class LogWriter : StringWriter
		{
			readonly DungeonScene scene;
			public LogWriter(DungeonScene scene) { this.scene = scene; }
			public override void WriteLine(string value)
			{
				lock (scene.Log) scene.Log.Add(value);
				scene.consoleOut.WriteLine(value);
			}
		}

		class InputModule : BaseInputModule { }
	}
}
