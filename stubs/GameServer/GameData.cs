// Stand-in for the game server's data: reads the JSON files in Data/ into the shared library's message classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using MivaNia.Messages;
using MivaNia.Util;

namespace MivaNia.GameServer
{
	/// <summary>
	/// config.json (GameConfig), dungeons.json (DungeonDescription list), world_map.json
	/// (WorldMapData), new_player.json (PlayerData) and l10n/LOCALE.json (key: text). Enums are
	/// written by name, maps as rows of tile codes, and equipped items name only their item id.
	/// The config's localizations and hash, and each world-map dungeon's stages and monsters, are
	/// filled in here.
	/// </summary>
	public class GameData
	{
		public GameConfig Config;
		public List<DungeonDescription> Dungeons;
		public WorldMapData WorldMap;
		public Dictionary<string, S2C_L10N> Texts = new Dictionary<string, S2C_L10N>();
		string newPlayer;
		JsonSerializerOptions options;

		public static GameData Load(string dir)
		{
			GameData data = new GameData();
			data.options = new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
			data.options.Converters.Add(new JsonStringEnumConverter());
			data.options.Converters.Add(new TileRowsConverter());

			data.Config = data.Read<GameConfig>(Path.Combine(dir, "config.json"));
			data.Dungeons = data.Read<List<DungeonDescription>>(Path.Combine(dir, "dungeons.json"));
			data.WorldMap = data.Read<WorldMapData>(Path.Combine(dir, "world_map.json"));
			data.newPlayer = File.ReadAllText(Path.Combine(dir, "new_player.json"));

			foreach (string file in Directory.GetFiles(Path.Combine(dir, "l10n"), "*.json").OrderBy(f => f)) {
				string locale = Path.GetFileNameWithoutExtension(file);
				Dictionary<string, string> texts = data.Read<Dictionary<string, string>>(file);
				data.Texts.Add(locale, new S2C_L10N {
					locale = locale,
					hash = Hash(File.ReadAllBytes(file)),
					data = texts.Select(t => new L10NEntry { key = t.Key, value = t.Value }).ToList()
				});
			}
			data.Config.localizations = data.Texts.Values.Select(t => new L10NConfig { locale = t.locale, hash = t.hash }).ToList();

			foreach (DungeonDescription dungeon in data.Dungeons) {
				data.Check(dungeon);
			}
			foreach (WorldMapArea area in data.WorldMap.areas) {
				area.crown_requirements = area.crown_requirements ?? new List<WorldMapCrownRequirement>();
			}
			foreach (WorldMapDungeon d in data.WorldMap.areas.SelectMany(a => a.dungeons)) {
				DungeonDescription dungeon = data.Dungeons.Single(x => x.area == d.area && x.dungeon == d.dungeon);
				d.stages = dungeon.stages.Count;
				d.monsters = dungeon.stages.SelectMany(s => s.monsters).Select(m => m.race_id).Distinct().ToList();
			}
			data.NewPlayer("check");

			using (MemoryStream stream = new MemoryStream()) {
				GameConfig.Serialize(stream, data.Config);
				data.Config.hash = Hash(stream.ToArray());
			}
			return data;
		}

		/// <summary>
		/// A fresh copy of new_player.json.
		/// </summary>
		public PlayerData NewPlayer(string id)
		{
			PlayerData player = JsonSerializer.Deserialize<PlayerData>(newPlayer, options);
			player.id = id;
			player.created_at = TimeUtils.CurrentSecondsSinceEpoch;
			foreach (HeroProgress hero in player.hero_progress) {
				hero.last_energy_replenished_at = (int)TimeUtils.CurrentSecondsSinceEpoch;
				foreach (EquippedItemConfig e in hero.equipped_items) {
					e.item = Item("new_player.json", e.item.id);
				}
			}
			return player;
		}

		T Read<T>(string file)
		{
			return JsonSerializer.Deserialize<T>(File.ReadAllText(file), options);
		}

		/// <summary>
		/// Each map must be width x height tiles, and every monster and item must be in the config.
		/// </summary>
		void Check(DungeonDescription dungeon)
		{
			string name = "dungeons.json: dungeon " + dungeon.area + "-" + dungeon.dungeon;
			foreach (StageDescription stage in dungeon.stages) {
				if (stage.map.Length != stage.width * stage.height) {
					throw new InvalidDataException(name + ": a map is not " + stage.width + "x" + stage.height + " tiles");
				}
				foreach (MonsterDescription monster in stage.monsters) {
					if (Config.monsters.Find(m => m.id == monster.race_id) == null) {
						throw new InvalidDataException(name + ": no monster " + monster.race_id + " in config.json");
					}
					foreach (string loot in monster.loot_items ?? new List<string>()) {
						Item(name, loot);
					}
				}
				foreach (ItemDescription item in stage.items) {
					Item(name, item.item_id);
				}
			}
		}

		ItemConfig Item(string where, string itemId)
		{
			ItemConfig item = Config.items.Find(i => i.id == itemId);
			if (item == null) {
				throw new InvalidDataException(where + ": no item " + itemId + " in config.json");
			}
			return item;
		}

		static string Hash(byte[] bytes)
		{
			return Convert.ToHexString(SHA1.HashData(bytes)).ToLowerInvariant();
		}

		/// <summary>
		/// Reads a map written as rows of tile codes (row y = 0 first) into the row-major byte array
		/// StageDescription.map holds.
		/// </summary>
		class TileRowsConverter : JsonConverter<byte[]>
		{
			public override byte[] Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
			{
				List<byte> tiles = new List<byte>();
				int depth = reader.CurrentDepth;
				while (reader.Read() && reader.CurrentDepth > depth) {
					if (reader.TokenType == JsonTokenType.Number) {
						tiles.Add(reader.GetByte());
					}
				}
				return tiles.ToArray();
			}

			public override void Write(Utf8JsonWriter writer, byte[] value, JsonSerializerOptions options)
			{
				throw new NotSupportedException();
			}
		}
	}
}
