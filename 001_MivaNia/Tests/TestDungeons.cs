using System.Collections.Generic;
using System.Linq;
using MivaNia.Messages;
using MivaNia.Dungeon;

namespace MivaNia.Test
{
	/// <summary>
	/// Hand-made dungeon data: TestGameConfig plus two monster races and the dungeon items, a player
	/// whose first hero lands every blow, and stages drawn as text.
	/// </summary>
	public static class TestDungeons
	{
		public static GameConfig Config()
		{
			GameConfig config = TestGameConfig.Get();
			VariableConfig v = config.variables;
			v.initial_energy = 100;
			v.energy_cost_movement = v.energy_cost_attack = v.energy_cost_ranged_attack = v.energy_cost_use_item = 1;
			v.energy_cost_pick_up_item = v.energy_cost_throw_item = v.energy_cost_open_door = v.energy_cost_unlock_door = 1;
			v.energy_cost_pick_door = v.energy_cost_grab_torch = v.energy_cost_return_torch = 1;
			// Camping starts only when asked for, and each unit of energy takes 10 s or 1/10 gem.
			v.energy_replenishment_initial_delay_seconds = 3600;
			v.energy_replenishment_seconds_per_unit = 10;
			v.energy_fill_up_cost_seconds_per_gem = 100;
			v.revive_costs = new List<int> { 0, 5, 10 };
			v.revival_rage_duration = 5;
			// Brains 1 picks 10 per try, so a lock opens on the second pick.
			v.door_pick_brains_factor = new List<float> { 1 };
			v.door_pick_base_increment = 10;
			v.door_pick_target_value = 20;
			v.torch_ticks = 100;
			v.poison_damage_tick_interval = 1;
			v.poison_damage_amount_per_tick = 1;
			v.battle_xp_base_amount = 10;
			v.stage_completion_base_xp = 10;
			v.dungeon_completion_base_xp = 20;
			v.weapon_throw_damage_multiplier = 1;

			// Both races stand still, never flee and never wander; the rat also never attacks.
			config.monsters = new List<MonsterConfig> {
				new MonsterConfig { id = "rat", hp = 1, courage = 100, focus = 100, roam = MonsterRoamType.sitroom },
				new MonsterConfig { id = "orc", hp = 100, courage = 100, focus = 100, roam = MonsterRoamType.sitroom, temperament = Temperament.aggressive }
			};
			config.items.AddRange(new[] {
				new ItemConfig { id = "key1", itemclass = ItemClass.item, speciality = ItemSpeciality.key },
				new ItemConfig { id = "torch1", itemclass = ItemClass.weapon, speciality = ItemSpeciality.torch },
				new ItemConfig { id = "torch2", itemclass = ItemClass.weapon, speciality = ItemSpeciality.burned_torch },
				new ItemConfig { id = "bomb1", itemclass = ItemClass.item, target = ItemTarget.area, damage = 5, range = 1 },
				new ItemConfig { id = "poison1", itemclass = ItemClass.item, target = ItemTarget.actor, speciality = ItemSpeciality.poison, duration = 5 },
				new ItemConfig { id = "bow1", itemclass = ItemClass.weapon, damage = 2, range = 5, ammo = 20, speciality = ItemSpeciality.poison, duration = 3 },
				new ItemConfig { id = "dagger1", itemclass = ItemClass.weapon, damage = 1, speciality = ItemSpeciality.poison, duration = 3 },
				new ItemConfig { id = "barrel1", itemclass = ItemClass.prop, hp = 100 },
				new ItemConfig { id = "fireball1", itemclass = ItemClass.magic, target = ItemTarget.actor, speciality = ItemSpeciality.fireball, damage = 5 }
			});
			return config;
		}

		/// <summary>
		/// The first hero carries a poisoned bow and dagger, a poison flask and a bomb, and has half
		/// its energy; strength 50 and agility 20 make a hit on a monster of agility 0 certain.
		/// </summary>
		public static PlayerData Player(GameConfig config)
		{
			PlayerData player = TestHelpers.NewPlayer(config);
			player.gems = 50;
			HeroProgress hero = player.hero_progress[0];
			hero.strength = 50;
			hero.agility = 20;
			hero.brains = 1;
			hero.energy = 50;
			hero.backpack_size = 3;
			hero.equipped_items = new List<EquippedItemConfig> {
				Equip(config, "bow1", EquipSlotType.weapon, 0),
				Equip(config, "dagger1", EquipSlotType.weapon, 1),
				Equip(config, "poison1", EquipSlotType.backpack, 0),
				Equip(config, "bomb1", EquipSlotType.backpack, 1)
			};
			return player;
		}

		static EquippedItemConfig Equip(GameConfig config, string id, EquipSlotType slot, int index)
		{
			return new EquippedItemConfig { item = config.items.Find(i => i.id == id), slot_type = slot, slot_index = index };
		}

		public static WorldMapDungeon WorldMapDungeon()
		{
			return new WorldMapDungeon { area = 1, dungeon = 1, stages = 1, ghosts = new List<GhostData>(), inhabitants = new List<GhostData>(), monsters = new List<string>() };
		}

		public static DungeonDescription Dungeon(params StageDescription[] stages)
		{
			return new DungeonDescription { area = 1, dungeon = 1, stages = stages.ToList() };
		}

		/// <summary>
		/// Rows run from north to south (y = 0 is the last row). '#' wall, 'T' torch lighting the tile
		/// south of it, '+' closed door, 'L' locked door; any other character is room floor, where 'h'
		/// is the start, 'x' the exit, 'r' a rat, 'o' an orc, 'k' a key, 'p' an energy potion and 'b' a barrel.
		/// </summary>
		public static StageDescription Stage(params string[] rows)
		{
			int w = rows[0].Length, h = rows.Length;
			var stage = new StageDescription { width = w, height = h, map = new byte[w * h], monsters = new List<MonsterDescription>(), items = new List<ItemDescription>() };
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					char c = rows[h - 1 - y][x];
					var pos = new StagePosition { x = x, y = y };
					stage.map[y * w + x] = c == '#' ? (byte)0 : c == 'T' ? Tile.TorchS : c == '+' ? Tile.DOOR_CLOSED : c == 'L' ? Tile.DOOR_LOCKED : (byte)10;
					if (c == 'h')
						stage.start_pos = pos;
					else if (c == 'x')
						stage.end_pos = pos;
					else if (c == 'r' || c == 'o')
						stage.monsters.Add(new MonsterDescription { position = pos, race_id = c == 'r' ? "rat" : "orc", loot_items = new List<string>() });
					else if (c == 'k' || c == 'p' || c == 'b')
						stage.items.Add(new ItemDescription { position = pos, item_id = c == 'k' ? "key1" : c == 'p' ? "potion14" : "barrel1" });
				}
			}
			return stage;
		}
	}
}
