using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using NUnit.Framework;
using TorvaRio.Math;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MivaNia.Dungeon;
using MivaNia.Engine;
using MivaNia.Messages;
using MivaNia.MetaGame;

namespace MivaNia.Client.Tests
{
	/// <summary>
	/// The dungeon screens of Main's scene on the Unity stand-in, driven by Main against the game
	/// server stand-in, whose data is its own with dungeon 1-1 (or another of area 1, alone on the
	/// map) drawn by the test (see WriteData): the player goes from the garage to the world map and
	/// enters it. The engine's events are recorded as Main's dispatcher hands them out.
	/// </summary>
	class DungeonScene : MetaGameScene, IGameEventHandler
	{
		public S2C_ExitDungeon ExitResponse;
		public readonly List<IGameEvent> Events = new List<IGameEvent>();

		public StageView View { get { return Main.dungeonView.stageView; } }
		public Dungeon.Dungeon Dungeon { get { return (Dungeon.Dungeon)typeof(StageView).GetField("dungeon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(View); } }
		public Stage Stage { get { return View.CurrentStage; } }
		public new Hero Hero { get { return Stage.Hero; } }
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
		/// Starts the server with dungeon 1-1 made of the stages and the game, and enters the dungeon
		/// from the world map; returns once the first stage is on screen.
		/// </summary>
		public static DungeonScene Enter(Action<JsonObject> editPlayer, params JsonObject[] stages)
		{
			return Enter(1, editPlayer, stages);
		}

		/// <summary>
		/// As Enter, with the stages as dungeon 1-N.
		/// </summary>
		public static DungeonScene Enter(int dungeon, Action<JsonObject> editPlayer, params JsonObject[] stages)
		{
			var scene = new DungeonScene();
			string dataDir = WriteData(dungeon, editPlayer, stages);
			scene.Open(dataDir);
			// The server has read its data.
			Directory.Delete(dataDir, true);
			scene.EnterDungeon(dungeon);
			return scene;
		}

		/// <summary>
		/// Another device's first start against the same server, which enters dungeon 1-1 as Enter does.
		/// </summary>
		public void AnotherDeviceEnters()
		{
			StartAnotherDevice();
			Events.Clear();
			ExitResponse = null;
			EnterDungeon();
		}

		void EnterDungeon(int dungeon = 1)
		{
			Watch();
			GoToWorldMap();
			DungeonIcon icon;
			Assert.IsTrue(WorldMap.TryGetIcon(1, dungeon, out icon));
			Click(icon.GetComponent<Button>());
			Click(Popup.enter);
			WaitForStage();
		}

		/// <summary>
		/// The next start of the game on this device after a run was saved: a new scene, where Main
		/// restores the saved run once the title is tapped away.
		/// </summary>
		public void Restart()
		{
			Load();
			Watch();
			WaitForStage();
		}

		/// <summary>
		/// Records the events Main dispatches and the server's answer to the run's end.
		/// </summary>
		void Watch()
		{
			((Dispatcher)typeof(Main).GetField("eventDispatcher", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Main)).Register(this);
			Main.dungeonView.OnDungeonExited += (exitEvent, exitResponse) => ExitResponse = exitResponse;
		}

		public void HandleEvent(IGameEvent ev)
		{
			Events.Add(ev);
		}

		void WaitForStage()
		{
			Assert.IsTrue(RunUntil(() => Stage != null && Events.OfType<StageEnteredEvent>().Any()), "The first stage was not entered.");
			Frames(2);
		}

		/// <summary>
		/// The first hero of the player in new_player.json.
		/// </summary>
		public static JsonObject HeroOf(JsonObject player)
		{
			return player["hero_progress"][0].AsObject();
		}

		/// <summary>
		/// The stand-in's data with the test's dungeon 1-N, monsters and items, and a hero whose
		/// blows always land, carrying a bow, a potion, a bomb, poison and a fireball.
		/// </summary>
		static string WriteData(int dungeon, Action<JsonObject> editPlayer, JsonObject[] stages)
		{
			string source = Path.Combine(AppContext.BaseDirectory, "Data");
			string dataDir = Path.Combine(Path.GetTempPath(), "dungeon-scene-" + Guid.NewGuid());
			foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories)) {
				string to = Path.Combine(dataDir, Path.GetRelativePath(source, file));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(file, to);
			}
			var options = new System.Text.Json.JsonDocumentOptions { CommentHandling = System.Text.Json.JsonCommentHandling.Skip, AllowTrailingCommas = true };
			Func<string, JsonNode> read = name => JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, name)), null, options);
			Action<string, JsonNode> write = (name, node) => File.WriteAllText(Path.Combine(dataDir, name), node.ToJsonString());

			JsonNode config = read("config.json");
			// The test's monsters take the place of the stand-in's of the same id; the others stay, as
			// the soul circle names them.
			JsonArray monsters = config["monsters"].AsArray();
			foreach (JsonNode monster in JsonNode.Parse(@"[
				{ ""id"": ""rat"", ""mlevel"": 1, ""hp"": 1, ""courage"": 100, ""focus"": 100, ""roam"": ""sitroom"", ""weapon1"": ""unarmed1"" },
				{ ""id"": ""orc"", ""mlevel"": 2, ""hp"": 1000, ""strength"": 3, ""courage"": 100, ""focus"": 100, ""roam"": ""sitroom"", ""temperament"": ""aggressive"", ""weapon1"": ""unarmed1"" },
				{ ""id"": ""brute"", ""mlevel"": 3, ""hp"": 1000, ""strength"": 500, ""agility"": 50, ""courage"": 100, ""focus"": 100, ""roam"": ""sitroom"", ""temperament"": ""aggressive"", ""weapon1"": ""unarmed1"" },
				{ ""id"": ""ghost"", ""mlevel"": 1, ""hp"": 10, ""courage"": 100, ""focus"": 100, ""roam"": ""sitroom"", ""weapon1"": ""unarmed1"" }]").AsArray()) {
				monsters.Remove(monsters.FirstOrDefault(m => (string)m["id"] == (string)monster["id"]));
				monsters.Add(monster.DeepClone());
			}
			foreach (string item in new[] {
				@"{ ""id"": ""bomb1"", ""itemclass"": ""item"", ""level"": 1, ""damage"": 5, ""range"": 1, ""target"": ""area"", ""speciality"": ""bomb"" }",
				@"{ ""id"": ""compass1"", ""itemclass"": ""item"", ""level"": 1, ""speciality"": ""compass"" }",
				@"{ ""id"": ""map1"", ""itemclass"": ""item"", ""level"": 1, ""speciality"": ""map"" }",
				@"{ ""id"": ""poison1"", ""itemclass"": ""item"", ""level"": 1, ""target"": ""actor"", ""speciality"": ""poison"", ""duration"": 5 }" })
				config["items"].AsArray().Add(JsonNode.Parse(item));
			write("config.json", config);

			var dungeons = new JsonArray { new JsonObject { ["area"] = 1, ["dungeon"] = dungeon, ["stages"] = new JsonArray(stages.Select(st => st.DeepClone()).ToArray()) } };
			write("dungeons.json", dungeons);
			write("world_map.json", JsonNode.Parse(@"{ ""areas"": [ { ""area"": 1, ""dungeons"": [ { ""area"": 1, ""dungeon"": " + dungeon + @" } ], ""crown_requirements"": [] } ] }"));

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
			return dataDir;
		}

		public void Frames(int n)
		{
			for (int i = 0; i < n; i++) {
				UnityHost.RunFrame();
				Thread.Sleep(2);
			}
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
			return Regex.Matches(ServerLog, "<- " + name + " ").Count;
		}
	}
}
