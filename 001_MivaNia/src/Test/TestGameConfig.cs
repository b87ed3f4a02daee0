/*
 * Builds a fixed, hand-written GameConfig for tests. Get creates an empty GameConfig and fills its
 * variables, heroes, player levels, items and trait upgrades by calling one static builder for
 * each. Every builder allocates new lists and entries on each call, so two calls to Get share no
 * objects and a test may change its copy without touching later ones. The builders hold no state
 * and can be called in any order or on their own. The values are kept simple to reason about:
 * every hero's stats total 6, and every trait upgrade has the same cost.
 */
using Crutils;
using System.Collections.Generic;

using MivaNia.Util;
using MivaNia.Messages;

namespace MivaNia.Test
{
	/// <summary>
	/// Holds only static builders; the empty constructor exists, but no member reads instance
	/// state.
	/// </summary>
	public class TestGameConfig
	{
		public TestGameConfig ()
		{
		}

		/// <summary>
		/// The test configuration data is more like a hand-tuned test suite than like
		/// production data. For now at least, we find that real-world scenarios can be
		/// tested better using unrealistic configurations, for a smaller set of
		/// testcases.
		/// </summary>
		public static GameConfig Get ()
		{
			// A new GameConfig for each call. The assignments below replace only these five
			// members, so any other GameConfig members keep their constructor values.
			GameConfig config = new GameConfig();
			config.variables = vars();
			config.heros = heros();
			config.levels = levels();
			config.items = items();
			config.trait_upgrades = traits();

			return config;
		}

		public static VariableConfig vars()
		{
			// initial_lives of 1 sits well below max_lives of 5, which leaves room for four more
			// lives before the cap is reached.
			VariableConfig config = new VariableConfig();
			config.initial_lives = 1;
			config.life_regen_time_seconds = 100;
			config.max_lives = 5;
			config.resale_value = .5f;
			config.dungeon_first_complete_xp_multiplier = 5;
			// None set: the hero the garage builds for its stats reads them, and a revive costs 1 gem.
			config.revive_costs = new List<int>();

			return config;
		}

		/// <summary>
		/// Builds 16 upgrade entries with levels 1 to 16. Each costs 1 minute and 1 gem, so the
		/// level field is the only thing that tells the entries apart.
		/// </summary>
		public static List<TraitUpgradeConfig> traits ()
		{
			List<TraitUpgradeConfig> arr = new List<TraitUpgradeConfig> ();

			// i runs from 1 to 16 inclusive because the loop stops before 17, so no entry has
			// level 0.
			for (int i = 1 ; i < 17; i++) {
				arr.Add( new TraitUpgradeConfig () { 
					level = i,
					minutes = 1,
					gems = 1
				} );
			}

			// Index i of the returned list holds level i+1, from level 1 at index 0 to level 16 at
			// index 15.
			return arr;
		}

		/// <summary>
		/// Builds five player levels with xp thresholds 0, 100, 300, 600 and 1100. The gaps between
		/// levels grow as 100, 200, 300 and 500, while hp rises by a steady 5, from 20 to 40.
		/// </summary>
		public static List<PlayerLevelConfig> levels()
		{
			List<PlayerLevelConfig> arr = new List<PlayerLevelConfig>();
			// Level 1 needs 0 xp, so any xp of 0 or more reaches at least this entry.
			arr.Add( new PlayerLevelConfig() {
				level = 1,
				xp = 0,
				hp = 20
			});

			arr.Add( new PlayerLevelConfig() {
				level = 2,
				xp = 100,
				hp = 25
			});

			arr.Add( new PlayerLevelConfig() {
				level = 3,
				xp = 300,
				hp = 30
			});

			arr.Add( new PlayerLevelConfig() {
				level = 4,
				xp = 600,
				hp = 35
			});

			arr.Add( new PlayerLevelConfig() {
				level = 5,
				xp = 1100,
				hp = 40
			});

			// Entries were added in ascending level order, so xp thresholds only increase along
			// the list and index i holds level i+1.
			return arr;
		}

		/// <summary>
		/// Builds seven heroes whose agility, brains and strength always total 6. hero1 has 2 in
		/// each stat, and hero2 to hero7 together cover all six orderings of the values 1, 2 and 3.
		/// As a result, each stat is the highest (3) for exactly two heroes, e.g. strength for
		/// hero2 and hero3.
		/// </summary>
		public static List<HeroConfig> heros ()
		{
			List<HeroConfig> arr = new List<HeroConfig>();

			arr.Add ( new HeroConfig () { 
				agility = 2,
				id = "hero1",
				brains = 2,
				strength = 2
			});

			arr.Add ( new HeroConfig () { 
				agility = 1,
				id = "hero2",
				brains = 2,
				strength = 3
			});

			arr.Add ( new HeroConfig () { 
				agility = 2,
				id = "hero3",
				brains = 1,
				strength = 3
			});

			arr.Add ( new HeroConfig () { 
				agility = 3,
				id = "hero4",
				brains = 2,
				strength = 1
			});

			arr.Add ( new HeroConfig () { 
				agility = 3,
				id = "hero5",
				brains = 1,
				strength = 2
			});

			arr.Add ( new HeroConfig () { 
				agility = 2,
				id = "hero6",
				brains = 3,
				strength = 1
			});

			arr.Add ( new HeroConfig () { 
				agility = 1,
				id = "hero7",
				brains = 3,
				strength = 2
			});

			// Returned in id order, so hero1 sits at index 0 and hero7 at index 6.
			return arr;
		}

		/// <summary>
		/// Builds the item list in a fixed order: swords, ranged weapons, unarmed attacks, shields,
		/// clothing, magic, potions, light and torch items, gold, food and props. Each entry sets
		/// only the fields it needs, and omitted fields such as gold, shop, slots, loot or level
		/// keep whatever ItemConfig gives them by default. No id is repeated.
		/// </summary>
		public static List<ItemConfig> items ()
		{
			List<ItemConfig> arr = new List<ItemConfig>();

			// typical weapons for picking up or buying in a store
			arr.Add( new ItemConfig () {
				damage = 1,
				energy = 0,
				gold = 10,
				id = "sword1",
				itemclass = ItemClass.weapon,
				level = 1,
				shop = true,
				slots = 1
			});

			// sword1 to sword3 differ only in damage 1, 2, 3 and gold 10, 20, 30, so the price
			// stays 10 gold per damage point.
			arr.Add( new ItemConfig () {
				damage = 2,
				energy = 0,
				gold = 20,
				id = "sword2",
				itemclass = ItemClass.weapon,
				level = 1,
				shop = true,
				slots = 1
			});

			arr.Add( new ItemConfig () {
				damage = 3,
				energy = 0,
				gold = 30,
				id = "sword3",
				itemclass = ItemClass.weapon,
				level = 1,
				shop = true,
				slots = 1
			});

			// item that can only be given by an external actor
			arr.Add( new ItemConfig () {
				damage = 3,
				energy = 0,
				id = "sword4",
				itemclass = ItemClass.weapon,
				level = 1,
				slots = 1
			});

			// item that can only be looted
			arr.Add( new ItemConfig () {
				clutter = true,
				damage = 4,
				energy = 0,
				id = "sword5",
				itemclass = ItemClass.weapon,
				level = 2,
				slots = 1
			});

			// item that can only be looted and shops
			arr.Add( new ItemConfig () {
				damage = 4,
				energy = 0,
				gold = 60,
				id = "sword6",
				itemclass = ItemClass.weapon,
				level = 2,
				shop = true,
				slots = 1
			});

			// item that can only be given from external sources
			arr.Add( new ItemConfig () {
				damage = 4,
				energy = 0,
				id = "sword7",
				itemclass = ItemClass.weapon,
				level = 2,
				slots = 1
			});

			// item that can only be looted and shops
			arr.Add( new ItemConfig () {
				clutter = true,
				damage = 5,
				energy = 0,
				gold = 100,
				id = "sword8",
				itemclass = ItemClass.weapon,
				level = 3,
				shop = true,
				slots = 1
			});

			// item that can only be in shops
			arr.Add( new ItemConfig () {
				damage = 6,
				energy = 0,
				gold = 200,
				id = "sword9",
				itemclass = ItemClass.weapon,
				level = 6,
				shop = true,
				slots = 2
			});

			// item that can only be in shops
			arr.Add( new ItemConfig () {
				damage = 7,
				energy = 0,
				gold = 400,
				id = "sword10",
				itemclass = ItemClass.weapon,
				level = 8,
				shop = true,
				slots = 2
			});


			// item that can only be in shops
			arr.Add( new ItemConfig () {
				damage = 8,
				energy = 0,
				gold = 600,
				id = "sword11",
				itemclass = ItemClass.weapon,
				level = 10,
				shop = true,
				slots = 2
			});

			// item that can only be in shops
			arr.Add( new ItemConfig () {
				ammo = 20,
				damage = 2,
				energy = 0,
				gold = 50,
				id = "ranged1",
				itemclass = ItemClass.weapon,
				level = 1,
				range = 999,
				shop = true,
				slots = 1
			});

			// item that can only be in shops
			arr.Add( new ItemConfig () {
				ammo = 40,
				damage = 4,
				energy = 0,
				gold = 300,
				id = "ranged2",
				itemclass = ItemClass.weapon,
				level = 4,
				range = 999,
				shop = true,
				slots = 1
			});

			// item that can only be in shops
			arr.Add( new ItemConfig () {
				ammo = 60,
				damage = 6,
				energy = 0,
				gold = 600,
				id = "ranged3",
				itemclass = ItemClass.weapon,
				level = 11,
				range = 999,
				shop = true,
				slots = 2
			});

			// light unarmed damage level 1
			arr.Add( new ItemConfig () {
				damage = 2,
				energy = 0,
				id = "unarmed1",
				itemclass = ItemClass.weapon,
				level = 0
			});

			// Unarmed damage does not grow with the number in the id: unarmed5 deals 8, unarmed7
			// 6, unarmed10 3 and unarmed11 14, so find these entries by id rather than by
			// position. None of the unarmed entries sets gold, shop or slots, and all of them use
			// level 0.
			arr.Add( new ItemConfig () {
				damage = 4,
				energy = 0,
				id = "unarmed2",
				itemclass = ItemClass.weapon,
				level = 0
			});

			arr.Add( new ItemConfig () {
				damage = 5,
				energy = 0,
				id = "unarmed3",
				itemclass = ItemClass.weapon,
				level = 0
			});

			arr.Add( new ItemConfig () {
				damage = 7,
				energy = 0,
				id = "unarmed4",
				itemclass = ItemClass.weapon,
				level = 0
			});

			arr.Add( new ItemConfig () {
				damage = 8,
				energy = 0,
				id = "unarmed5",
				itemclass = ItemClass.weapon,
				level = 0
			});

			arr.Add( new ItemConfig () {
				damage = 7,
				energy = 0,
				id = "unarmed6",
				itemclass = ItemClass.weapon,
				level = 0
			});

			arr.Add( new ItemConfig () {
				damage = 6,
				energy = 0,
				id = "unarmed7",
				itemclass = ItemClass.weapon,
				level = 0
			});

			arr.Add( new ItemConfig () {
				damage = 7,
				energy = 0,
				id = "unarmed8",
				itemclass = ItemClass.weapon,
				level = 0
			});

			arr.Add( new ItemConfig () {
				damage = 7,
				energy = 0,
				id = "unarmed9",
				itemclass = ItemClass.weapon,
				level = 0
			});

			arr.Add( new ItemConfig () {
				damage = 3,
				energy = 0,
				id = "unarmed10",
				itemclass = ItemClass.weapon,
				level = 0
			});

			// unarmed11 to unarmed13 step up to 14, 15 and 16 damage, roughly double the earlier
			// unarmed entries.
			arr.Add( new ItemConfig () {
				damage = 14,
				energy = 0,
				id = "unarmed11",
				itemclass = ItemClass.weapon,
				level = 0
			});


			arr.Add( new ItemConfig () {
				damage = 15,
				energy = 0,
				id = "unarmed12",
				itemclass = ItemClass.weapon,
				level = 0
			});

			arr.Add( new ItemConfig () {
				damage = 16,
				energy = 0,
				id = "unarmed13",
				itemclass = ItemClass.weapon,
				level = 0
			});


			// typical armor for picking up or buying in a store
			arr.Add( new ItemConfig () {
				armor = 1,
				damage = 0,
				energy = 0,
				gold = 20,
				id = "shield1",
				itemclass = ItemClass.weapon,
				level = 1,
				shop = true,
				slots = 1
			});

			// Shields use ItemClass.weapon with damage 0, so the armor field is what sets them
			// apart from swords. Clothing with the same armor values uses ItemClass.clothing
			// instead.
			arr.Add( new ItemConfig () {
				armor = 2,
				damage = 0,
				energy = 0,
				gold = 30,
				id = "shield2",
				itemclass = ItemClass.weapon,
				level = 2,
				shop = true,
				slots = 1
			});

			arr.Add( new ItemConfig () {
				armor = 3,
				damage = 0,
				energy = 0,
				gold = 60,
				id = "shield3",
				itemclass = ItemClass.weapon,
				level = 4,
				shop = true,
				slots = 1
			});

			arr.Add( new ItemConfig () {
				armor = 4,
				damage = 0,
				energy = 0,
				gold = 100,
				id = "shield4",
				itemclass = ItemClass.weapon,
				level = 6,
				shop = true,
				slots = 1
			});

			// shield5 and shield6 leave shop unset and take 2 slots, while shield1 to shield4 set
			// shop and take 1 slot.
			arr.Add( new ItemConfig () {
				armor = 5,
				damage = 0,
				energy = 0,
				gold = 200,
				id = "shield5",
				itemclass = ItemClass.weapon,
				level = 8,
				slots = 2
			});

			arr.Add( new ItemConfig () {
				armor = 6,
				damage = 0,
				energy = 0,
				gold = 400,
				id = "shield6",
				itemclass = ItemClass.weapon,
				level = 9,
				slots = 2
			});

			// typical armor for picking up or buying in a store
			arr.Add( new ItemConfig () {
				armor = 1,
				damage = 0,
				energy = 0,
				gold = 5,
				id = "clothing1",
				itemclass = ItemClass.clothing,
				level = 1,
				shop = true
			});

			// No clothing entry sets slots. Armor rises from 1 to 5 across clothing1 to clothing5
			// while gold climbs 5, 10, 20, 50 and 100.
			arr.Add( new ItemConfig () {
				armor = 2,
				damage = 0,
				energy = 0,
				gold = 10,
				id = "clothing2",
				itemclass = ItemClass.clothing,
				level = 1,
				shop = true
			});

			arr.Add( new ItemConfig () {
				armor = 3,
				damage = 0,
				energy = 0,
				gold = 20,
				id = "clothing3",
				itemclass = ItemClass.clothing,
				level = 3,
				shop = true
			});

			arr.Add( new ItemConfig () {
				armor = 4,
				damage = 0,
				energy = 0,
				gold = 50,
				id = "clothing4",
				itemclass = ItemClass.clothing,
				level = 4,
				shop = true
			});

			arr.Add( new ItemConfig () {
				armor = 5,
				damage = 0,
				energy = 0,
				gold = 100,
				id = "clothing5",
				itemclass = ItemClass.clothing,
				level = 5,
				shop = true
			});

			// not sold in shops
			arr.Add( new ItemConfig () {
				armor = 6,
				damage = 0,
				energy = 0,
				gold = 300,
				id = "clothing6",
				itemclass = ItemClass.clothing
			});

			// not sold in shops
			arr.Add( new ItemConfig () {
				armor = 7,
				damage = 0,
				energy = 0,
				gold = 600,
				id = "clothing7",
				itemclass = ItemClass.clothing
			});

			// All three magic items share cooldown 100 and duration 40. They differ only in gold
			// (100, 150, 400) and level (1, 3, 5).
			arr.Add( new ItemConfig () {
				cooldown = 100,
				damage = 0,
				duration = 40,
				energy = 0,
				gold = 100,
				id = "magic1",
				itemclass = ItemClass.magic,
				level = 1,
				shop = true
			});

			arr.Add( new ItemConfig () {
				cooldown = 100,
				damage = 0,
				duration = 40,
				energy = 0,
				gold = 150,
				id = "magic2",
				itemclass = ItemClass.magic,
				level = 3,
				shop = true
			});

			arr.Add( new ItemConfig () {
				cooldown = 100,
				damage = 0,
				duration = 40,
				energy = 0,
				gold = 400,
				id = "magic3",
				itemclass = ItemClass.magic,
				level = 5,
				shop = true
			});

			// potion helps character regain health, basic form
			arr.Add( new ItemConfig () {
				damage = 0,
				energy = 0,
				gold = 30,
				hp = 10,
				id = "potion1",
				itemclass = ItemClass.item,
				level = 1,
				shop = true
			});

			// potion helps character regain health, level 2
			arr.Add( new ItemConfig () {
				damage = 0,
				energy = 0,
				gold = 60,
				hp = 20,
				id = "potion2",
				itemclass = ItemClass.item,
				level = 3,
				shop = true
			});

			// potion helps character regain health, level 3
			arr.Add( new ItemConfig () {
				damage = 0,
				energy = 0,
				gold = 100,
				hp = 40,
				id = "potion3",
				itemclass = ItemClass.item,
				level = 5,
				shop = true
			});

			// potion4 to potion6 set a duration of 40 but no hp, agility, brains or energy, unlike
			// the healing potions before them. They differ only in gold, level and the clutter and
			// loot flags.
			arr.Add( new ItemConfig () {
				clutter = true,
				damage = 0,
				duration = 40,
				energy = 0,
				gold = 30,
				id = "potion4",
				itemclass = ItemClass.item,
				level = 2,
				loot = true,
				shop = true
			});

			arr.Add( new ItemConfig () {
				damage = 0,
				duration = 40,
				energy = 0,
				gold = 60,
				id = "potion5",
				itemclass = ItemClass.item,
				level = 5,
				loot = true,
				shop = true
			});

			arr.Add( new ItemConfig () {
				damage = 0,
				duration = 40,
				energy = 0,
				gold = 100,
				id = "potion6",
				itemclass = ItemClass.item,
				level = 8,
				shop = true
			});

			// potion7 to potion9 raise agility by 2, 4 and 6, and potion10 to potion12 raise
			// brains the same way. In both sets only the two lower tiers set loot, so the top tier
			// is shop-only.
			arr.Add( new ItemConfig () {
				agility = 2,
				clutter = true,
				damage = 0,
				duration = 40,
				energy = 0,
				gold = 30,
				id = "potion7",
				itemclass = ItemClass.item,
				level = 3,
				loot = true,
				shop = true
			});

			arr.Add( new ItemConfig () {
				agility = 4,
				damage = 0,
				duration = 40,
				energy = 0,
				gold = 60,
				id = "potion8",
				itemclass = ItemClass.item,
				level = 6,
				loot = true,
				shop = true
			});

			arr.Add( new ItemConfig () {
				agility = 6,
				damage = 0,
				duration = 40,
				energy = 0,
				gold = 100,
				id = "potion9",
				itemclass = ItemClass.item,
				level = 8,
				shop = true
			});

			arr.Add( new ItemConfig () {
				brains = 2,
				clutter = true,
				damage = 0,
				duration = 40,
				energy = 0,
				gold = 30,
				id = "potion10",
				itemclass = ItemClass.item,
				level = 4,
				loot = true,
				shop = true
			});

			arr.Add( new ItemConfig () {
				brains = 4,
				damage = 0,
				duration = 40,
				energy = 0,
				gold = 60,
				id = "potion11",
				itemclass = ItemClass.item,
				level = 5,
				loot = true,
				shop = true
			});

			arr.Add( new ItemConfig () {
				brains = 6,
				damage = 0,
				duration = 40,
				energy = 0,
				gold = 100,
				id = "potion12",
				itemclass = ItemClass.item,
				level = 8,
				shop = true
			});

			// potion13 combines agility 4 and brains 4 at level 14, the highest item level in this
			// list.
			arr.Add( new ItemConfig () {
				agility = 4,
				brains = 4,
				damage = 0,
				duration = 40,
				energy = 0,
				gold = 200,
				id = "potion13",
				itemclass = ItemClass.item,
				level = 14,
				shop = true
			});

			// fully heals energy
			arr.Add( new ItemConfig () {
				damage = 0,
				energy = 500,
				gold = 120,
				id = "potion14",
				itemclass = ItemClass.item,
				level = 7,
				shop = true
			});

			// light item
			arr.Add( new ItemConfig () {
				clutter = true,
				damage = 0,
				duration = 20,
				energy = 0,
				id = "item1",
				itemclass = ItemClass.item,
				level = 4,
				loot = true,
				range = 3,
				shop = true
			});

			// item2 widens item1's range from 3 to 7 and adds damage 1. Neither entry sets gold,
			// although both set shop.
			arr.Add( new ItemConfig () {
				clutter = true,
				damage = 1,
				duration = 20,
				energy = 0,
				id = "item2",
				itemclass = ItemClass.item,
				level = 7,
				loot = true,
				range = 7,
				shop = true
			});

			// torch useful in a given dungeon level level
			arr.Add( new ItemConfig () {
				clutter = true,
				damage = 0,
				energy = 0,
				id = "item3",
				itemclass = ItemClass.item,
				level = 4,
				loot = true,
				shop = true
			});

			// gold1 sets only its id, its class, zero damage and energy, and level 0.
			arr.Add( new ItemConfig () {
				damage = 0,
				energy = 0,
				id = "gold1",
				itemclass = ItemClass.gold,
				level = 0
			});

			// Food entries restore energy only, doubling at each step: 25, 50 and 100.
			arr.Add( new ItemConfig () {
				damage = 0,
				energy = 25,
				id = "food1",
				itemclass = ItemClass.food,
				level = 0
			});

			arr.Add( new ItemConfig () {
				damage = 0,
				energy = 50,
				id = "food2",
				itemclass = ItemClass.food,
				level = 0
			});

			arr.Add( new ItemConfig () {
				damage = 0,
				energy = 100,
				id = "food3",
				itemclass = ItemClass.food,
				level = 0
			});

			// debris, doesn't hurt you.
			arr.Add( new ItemConfig () {
				damage = 0,
				energy = 0,
				height = ItemHeightClass.half,
				id = "prop1",
				itemclass = ItemClass.prop,
				level = 1
			});

			// debris, doesn't hurt you.
			arr.Add( new ItemConfig () {
				damage = 0,
				energy = 0,
				height = ItemHeightClass.half,
				id = "prop2",
				itemclass = ItemClass.prop,
				level = 1
			});

			return arr;
		}
	}
}
