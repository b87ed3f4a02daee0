// Stand-in for the game server's game logic: one in-memory player per device id, answered from the files in Data/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MivaNia.Messages;
using MivaNia.Util;

namespace MivaNia.GameServer
{
	/// <summary>
	/// One connection: its log name and, once authenticated, its device id.
	/// </summary>
	public class Session
	{
		public string Name;
		public string DeviceId;
	}

	/// <summary>
	/// One Answer overload per request type, each answering from the player of the session's device.
	/// Prices come from the config and are paid in the game's own gems and gold; a purchase the
	/// player cannot pay leaves the player unchanged. No request buys gems: they come only from the
	/// new player's data and cheats.
	/// </summary>
	public class Game
	{
		readonly GameData data;
		readonly Dictionary<string, PlayerData> players = new Dictionary<string, PlayerData>();
		readonly List<GhostData> ghosts = new List<GhostData>();
		// Each player's push token, by player id; PlayerData has no field for it.
		readonly Dictionary<string, C2S_PushTokens> pushTokens = new Dictionary<string, C2S_PushTokens>();
		readonly Random random = new Random();

		public Game(GameData data)
		{
			this.data = data;
		}

		GameConfig Config { get { return data.Config; } }
		VariableConfig Vars { get { return data.Config.variables; } }
		static long Now { get { return TimeUtils.CurrentSecondsSinceEpoch; } }

		public S2C_Auth Answer(Session session, C2S_Auth request)
		{
			if (string.IsNullOrEmpty(request.device_id)) {
				return new S2C_Auth { success = false };
			}
			PlayerData player;
			if (!players.TryGetValue(request.device_id, out player)) {
				player = data.NewPlayer("player-" + (players.Count + 1));
				players.Add(request.device_id, player);
			}
			session.DeviceId = request.device_id;
			player.last_login_at = Now;
			player.last_device_id = request.device_id;
			player.last_device_model = request.device_model;
			Regenerate(player);
			return new S2C_Auth {
				success = true,
				player = player,
				// A client that already holds this config sends its hash and gets none.
				config = request.config_hash == Config.hash ? null : Config,
				server_time = Now,
				world_map = WorldMap(player),
				recap_events = request.fake_recap_events ? FakeRecapEvents() : null
			};
		}

		public S2C_Ping Answer(Session session, C2S_Ping request)
		{
			return new S2C_Ping { time = request.time, server_time = Now };
		}

		public S2C_UnitySocialAuth Answer(Session session, C2S_UnitySocialAuth request)
		{
			PlayerData player = Player(session);
			player.social.gc_id = request.id;
			player.social.gc_name = request.user_name;
			player.social.gc_friends = request.friends.Select(id => new SocialNetworkFriend { id = id }).ToList();
			return new S2C_UnitySocialAuth { player = player };
		}

		public S2C_FacebookLogin Answer(Session session, C2S_FacebookLogin request)
		{
			PlayerData player = Player(session);
			player.social.fb_id = request.id;
			player.social.fb_first_name = request.first_name;
			player.social.fb_last_name = request.last_name;
			return new S2C_FacebookLogin { player = player };
		}

		public S2C_FacebookFriends Answer(Session session, C2S_FacebookFriends request)
		{
			PlayerData player = Player(session);
			player.social.fb_friends = request.friends.Select(f => new SocialNetworkFriend { id = f.id, name = (f.first_name + " " + f.last_name).Trim() }).ToList();
			return new S2C_FacebookFriends { player = player };
		}

		public S2C_LocaleSelected Answer(Session session, C2S_LocaleSelected request)
		{
			return new S2C_LocaleSelected();
		}

		/// <summary>
		/// An unknown locale gets the first locale's texts.
		/// </summary>
		public S2C_L10N Answer(Session session, C2S_L10N request)
		{
			S2C_L10N texts;
			return data.Texts.TryGetValue(request.locale ?? "", out texts) ? texts : data.Texts.Values.First();
		}

		public S2C_UnlockAchievement Answer(Session session, C2S_UnlockAchievement request)
		{
			PlayerData player = Player(session);
			if (!string.IsNullOrEmpty(request.id) && !player.unlocked_achievements.Contains(request.id)) {
				player.unlocked_achievements.Add(request.id);
			}
			return new S2C_UnlockAchievement { player = player };
		}

		public S2C_PushTokens Answer(Session session, C2S_PushTokens request)
		{
			PlayerData player = Player(session);
			pushTokens[player.id] = request;
			GameServer.Log(session.Name + " push token of " + player.id + " (" + request.token_type + "): " + request.token);
			return new S2C_PushTokens();
		}

		public S2C_Error Answer(Session session, C2S_Error request)
		{
			GameServer.Log(session.Name + " client error: " + request.error + Environment.NewLine + request.stack_trace);
			return new S2C_Error { reported = true };
		}

		/// <summary>
		/// Commits the garage visit: per hero, the earned items sold (at the resale value), then the
		/// items equipped (from a free shop copy, else for their gold price), then the items seen.
		/// All or nothing: if any step fails, success is false and the player is left as it was.
		/// </summary>
		public S2C_ExitHeroGarage Answer(Session session, C2S_ExitHeroGarage request)
		{
			PlayerData player = Player(session);
			PlayerData changed = Clone(player);
			bool success = request.actions.All(action => Apply(changed, action));
			if (success) {
				if (Hero(changed, request.selected_hero) != null) {
					changed.last_selected_hero = request.selected_hero;
				}
				player = players[session.DeviceId] = changed;
			}
			return new S2C_ExitHeroGarage { success = success, player = player, world_map = WorldMap(player) };
		}

		public S2C_UpdatePlayer Answer(Session session, C2S_UpdatePlayer request)
		{
			return new S2C_UpdatePlayer { player = Player(session), server_time = (int)Now };
		}

		/// <summary>
		/// Fills the hero's energy for one gem per started energy_fill_up_cost_seconds_per_gem of
		/// the time left to full, as Stage.GetEnergyFillUpPrice prices it.
		/// </summary>
		public S2C_RefillEnergy Answer(Session session, C2S_RefillEnergy request)
		{
			PlayerData player = Player(session);
			HeroProgress hero = Hero(player, request.hero_id);
			if (hero != null && hero.energy < Vars.initial_energy) {
				long secondsLeft = hero.last_energy_replenished_at + (long)(Vars.initial_energy - hero.energy) * SecondsPerEnergy - Now;
				int secondsPerGem = Math.Max(1, Vars.energy_fill_up_cost_seconds_per_gem);
				int price = (int)Math.Max(0, (secondsLeft + secondsPerGem - 1) / secondsPerGem);
				if (player.gems >= price) {
					player.gems -= price;
					hero.energy = Vars.initial_energy;
					hero.last_energy_replenished_at = (int)Now;
					player.stats.energy_refills++;
				}
			}
			return new S2C_RefillEnergy { player = player };
		}

		/// <summary>
		/// Fills the lives for purchase_lives_price_gems gems.
		/// </summary>
		public S2C_PurchaseLives Answer(Session session, C2S_PurchaseLives request)
		{
			PlayerData player = Player(session);
			if (player.lives < Vars.max_lives && player.gems >= Vars.purchase_lives_price_gems) {
				player.gems -= Vars.purchase_lives_price_gems;
				player.lives = Vars.max_lives;
			}
			return new S2C_PurchaseLives { player = player };
		}

		/// <summary>
		/// Starts the player over from the new player's data, keeping id, name and social logins.
		/// </summary>
		public S2C_ResetProgress Answer(Session session, C2S_ResetProgress request)
		{
			PlayerData old = Player(session);
			PlayerData player = data.NewPlayer(old.id);
			player.name = old.name;
			player.social = old.social;
			player.created_at = old.created_at;
			player.last_login_at = old.last_login_at;
			player.last_device_id = old.last_device_id;
			player.last_device_model = old.last_device_model;
			players[session.DeviceId] = player;
			return new S2C_ResetProgress { success = true, player = player };
		}

		public S2C_Cheat Answer(Session session, C2S_Cheat request)
		{
			PlayerData player = Player(session);
			player.gold += request.gold;
			player.gems += request.gems;
			player.lives = Math.Min(Vars.max_lives, player.lives + request.lives);
			HeroProgress hero = Hero(player, request.hero_id);
			if (hero != null) {
				hero.xp += request.xp;
				hero.level = LevelOf(hero.xp);
			}
			AddSouls(player, request.soul_counters);
			if (request.crown_area > 0 && request.crown_dungeon > 0) {
				WorldMapDungeon progress = Progress(player, request.crown_area, request.crown_dungeon);
				progress.state = WorldMapDungeonState.finished;
				progress.crowns = 3;
				progress.completion_percentage = 100;
				player.crowns = player.world_progress.Sum(d => d.crowns);
			}
			return new S2C_Cheat { player = player };
		}

		/// <summary>
		/// Starts a trait upgrade as HeroGarageEngine offers it: one per level gained since the last
		/// one, one at a time, priced by the trait_upgrades row of the value the trait reaches. The
		/// gold is paid now; ConfirmHeroUpgrade or SpeedUpHeroUpgrade completes it.
		/// </summary>
		public S2C_UpgradeHero Answer(Session session, C2S_UpgradeHero request)
		{
			PlayerData player = Player(session);
			HeroProgress hero = request.action == null ? null : Hero(player, request.action.id);
			if (hero != null && !hero.locked && hero.trait_upgrade == null && hero.level > hero.last_stat_upgrade) {
				int value = Trait(hero, request.action.trait);
				TraitUpgradeConfig upgrade = Config.trait_upgrades.Find(u => u.level == value + 1);
				if (upgrade != null && value < Vars.max_trait_value && player.gold >= upgrade.gold) {
					player.gold -= upgrade.gold;
					hero.last_stat_upgrade++;
					hero.trait_upgrade = new TraitUpgrade {
						trait = request.action.trait,
						complete_at = (int)(Now + upgrade.minutes * 60),
						gem_cost = upgrade.gems,
						gold_cost = upgrade.gold
					};
					player.stats.started_trait_upgrades++;
				}
			}
			return new S2C_UpgradeHero { player = player, server_time = Now };
		}

		public S2C_ConfirmHeroUpgrade Answer(Session session, C2S_ConfirmHeroUpgrade request)
		{
			PlayerData player = Player(session);
			HeroProgress hero = Hero(player, request.hero_id);
			bool completed = hero != null && hero.trait_upgrade != null && Now >= hero.trait_upgrade.complete_at;
			if (completed) {
				CompleteTraitUpgrade(player, hero);
			}
			return new S2C_ConfirmHeroUpgrade { player = player, completed = completed, server_time = Now };
		}

		/// <summary>
		/// Completes the running trait upgrade now for its gem_cost.
		/// </summary>
		public S2C_SpeedUpHeroUpgrade Answer(Session session, C2S_SpeedUpHeroUpgrade request)
		{
			PlayerData player = Player(session);
			HeroProgress hero = Hero(player, request.hero_id);
			int price = hero == null || hero.trait_upgrade == null ? 0 : hero.trait_upgrade.gem_cost;
			bool success = hero != null && hero.trait_upgrade != null && player.gems >= price;
			if (success) {
				player.gems -= price;
				CompleteTraitUpgrade(player, hero);
			}
			return new S2C_SpeedUpHeroUpgrade { player = player, success = success, gems_spent = success ? price : 0, server_time = Now };
		}

		/// <summary>
		/// Unlocks a hero of a soul circle for unlock_price gems per soul still missing (free once
		/// all are collected), as SoulCirclePopup prices it.
		/// </summary>
		public S2C_UnlockHero Answer(Session session, C2S_UnlockHero request)
		{
			PlayerData player = Player(session);
			HeroProgress hero = Hero(player, request.hero_id);
			SoulCircleConfig circle = Config.soul_circles.Find(c => c.hero_left == request.hero_id || c.hero_right == request.hero_id);
			if (hero != null && hero.locked && circle != null) {
				int price = SoulsMissing(player, circle) * circle.unlock_price;
				if (player.gems >= price) {
					player.gems -= price;
					hero.locked = false;
				}
			}
			return new S2C_UnlockHero { player = player };
		}

		public S2C_BuyCoinsWithGems Answer(Session session, C2S_BuyCoinsWithGems request)
		{
			PlayerData player = Player(session);
			ShopCoinItemConfig coins = Config.shop_coin_items.Find(c => c.id == request.item_id);
			if (coins != null && player.gems >= coins.gem_price) {
				player.gems -= coins.gem_price;
				player.gold += coins.coins;
			}
			return new S2C_BuyCoinsWithGems { player = player };
		}

		public S2C_ClearRecapEvents Answer(Session session, C2S_ClearRecapEvents request)
		{
			return new S2C_ClearRecapEvents();
		}

		/// <summary>
		/// The stand-in lists no campers on the map, so there is no camper to give energy to.
		/// </summary>
		public S2C_DonateEnergy Answer(Session session, C2S_DonateEnergy request)
		{
			PlayerData player = Player(session);
			return new S2C_DonateEnergy { player = player, world_map = WorldMap(player) };
		}

		/// <summary>
		/// Each asked dungeon's entries: the players that finished it, best completion first.
		/// </summary>
		public S2C_DungeonLeaderboards Answer(Session session, C2S_DungeonLeaderboards request)
		{
			return new S2C_DungeonLeaderboards { leaderboards = request.locations.Select(l => new DungeonLeaderboard {
				location = l,
				entries = players.Values.SelectMany(p => p.world_progress.Where(d => d.area == l.area && d.dungeon == l.dungeon && d.state == WorldMapDungeonState.finished)
					.Select(d => new DungeonLeaderboardEntry { player_info = Info(p), completion_percentage = d.completion_percentage }))
					.OrderByDescending(e => e.completion_percentage).ToList()
			}).ToList() };
		}

		public S2C_FriendProgress Answer(Session session, C2S_FriendProgress request)
		{
			return new S2C_FriendProgress { friends = new List<PublicPlayerInfo>() };
		}

		/// <summary>
		/// Gold drops come from other players, and the world map lists none, so there is nothing to
		/// claim.
		/// </summary>
		public S2C_ClaimGoldDrop Answer(Session session, C2S_ClaimGoldDrop request)
		{
			return new S2C_ClaimGoldDrop { player = Player(session) };
		}

		/// <summary>
		/// Gives the description of an unlocked dungeon and takes one life (given back when the hero
		/// comes out alive); with no lives left, or for a locked or unknown dungeon, no description.
		/// </summary>
		public S2C_EnterDungeon Answer(Session session, C2S_EnterDungeon request)
		{
			PlayerData player = Player(session);
			DungeonDescription dungeon = data.Dungeons.Find(d => d.area == request.area_index && d.dungeon == request.dungeon_index);
			if (dungeon == null || player.lives <= 0 || State(player, request.area_index, request.dungeon_index) == WorldMapDungeonState.locked) {
				return new S2C_EnterDungeon { player = player };
			}
			if (player.lives >= Vars.max_lives) {
				player.next_life_at = (int)(Now + Vars.life_regen_time_seconds);
			}
			player.lives--;
			player.stats.entered_dungeons++;
			Progress(player, dungeon.area, dungeon.dungeon).attempts++;
			DungeonLocation location = new DungeonLocation { area = dungeon.area, dungeon = dungeon.dungeon, stage = 1 };
			player.location.current_dungeon = location;
			player.location.last_dungeon_visited = location;
			return new S2C_EnterDungeon { dungeon = dungeon, player = player };
		}

		/// <summary>
		/// Takes the run's result into the player: the hero's xp (and level), energy and items, the
		/// gold, the souls and tutorials; gems only as far as the run spent them. A hero that came out
		/// alive gets the life back, finishes the dungeon (crowns, completion) and opens a carried
		/// chest: a random chest item of the hero's level, added to the free shop copies. A hero that
		/// died leaves the player's ghost in the dungeon (one per player and dungeon).
		/// </summary>
		public S2C_ExitDungeon Answer(Session session, C2S_ExitDungeon request)
		{
			PlayerData player = Player(session);
			S2C_ExitDungeon reply = new S2C_ExitDungeon { player = player };
			HeroProgress hero = Hero(player, request.hero);
			if (hero == null) {
				return reply;
			}
			player.gold = Math.Max(0, request.gold);
			player.gems = Math.Min(player.gems, Math.Max(0, request.gems));
			player.completed_tutorials |= request.completed_tutorials;
			player.stats.energy_refills += request.refills_used;
			hero.xp = Math.Max(hero.xp, request.xp);
			hero.level = LevelOf(hero.xp);
			hero.energy = Math.Clamp(request.energy, 0, Vars.initial_energy);
			hero.last_energy_replenished_at = (int)Now;
			hero.last_dungeon_finished_at = (int)Now;
			hero.equipped_items = request.equipped_items.Where(e => e.item != null && Item(e.item.id) != null)
				.Select(e => new EquippedItemConfig { item = Item(e.item.id), slot_type = e.slot_type, slot_index = e.slot_index }).ToList();
			AddSouls(player, request.soul_counters);
			player.location.current_dungeon = null;
			player.location.camping = false;
			if (!request.survived) {
				player.stats.failed_dungeons++;
				ghosts.RemoveAll(g => g.id == player.id && g.location.area == request.area && g.location.dungeon == request.dungeon);
				ghosts.Add(new GhostData { id = player.id, hero = Hero(Clone(player), hero.id), player_info = Info(player),
					location = new DungeonLocation { area = request.area, dungeon = request.dungeon, stage = request.stage } });
				return reply;
			}
			player.stats.completed_dungeons++;
			player.lives = Math.Min(Vars.max_lives, player.lives + 1);
			WorldMapDungeon progress = Progress(player, request.area, request.dungeon);
			progress.state = WorldMapDungeonState.finished;
			progress.crowns = Math.Max(progress.crowns, request.crowns);
			progress.completion_percentage = Math.Max(progress.completion_percentage, request.completion_percentage);
			player.crowns = player.world_progress.Sum(d => d.crowns);
			player.location.last_dungeon_finished = new DungeonLocation { area = request.area, dungeon = request.dungeon, stage = request.stage };
			if (request.has_chest) {
				ItemConfig[] chestItems = Config.items.Where(i => i.chest && i.level <= hero.level).ToArray();
				if (chestItems.Length > 0) {
					ItemConfig item = chestItems[random.Next(chestItems.Length)];
					ShopItem copies = player.shop_items.Find(s => s.item_id == item.id);
					if (copies == null) {
						player.shop_items.Add(copies = new ShopItem { item_id = item.id });
					}
					copies.count++;
					reply.received_chest_item = item.id;
					reply.received_chest_item_is_new = !player.seen_items.Contains(item.id);
				}
			}
			return reply;
		}

		/// <summary>
		/// The revive's gems are spent inside the run and settled by ExitDungeon; this counts it.
		/// </summary>
		public S2C_Revive Answer(Session session, C2S_Revive request)
		{
			PlayerData player = Player(session);
			player.stats.revives++;
			return new S2C_Revive { player = player };
		}

		public S2C_StartCamping Answer(Session session, C2S_StartCamping request)
		{
			Player(session).location.camping = true;
			return new S2C_StartCamping { result = "ok" };
		}

		public S2C_StopCamping Answer(Session session, C2S_StopCamping request)
		{
			Player(session).location.camping = false;
			return new S2C_StopCamping { result = "ok" };
		}

		/// <summary>
		/// Energy is only gifted by other players, so none ever arrives.
		/// </summary>
		public S2C_CheckEnergyRefill Answer(Session session, C2S_CheckEnergyRefill request)
		{
			return new S2C_CheckEnergyRefill { energy_refilled = false };
		}

		/// <summary>
		/// Removes the ghost of that player from the dungeon the killer is in.
		/// </summary>
		public S2C_GhostKilled Answer(Session session, C2S_GhostKilled request)
		{
			DungeonLocation at = Player(session).location.current_dungeon;
			ghosts.RemoveAll(g => g.id == request.ghost_id && g.location.area == at.area && g.location.dungeon == at.dungeon);
			return new S2C_GhostKilled();
		}

		public S2C_ChangeName Answer(Session session, C2S_ChangeName request)
		{
			PlayerData player = Player(session);
			if (!string.IsNullOrWhiteSpace(request.name)) {
				player.name = request.name.Trim();
			}
			return new S2C_ChangeName { player = player };
		}

		PlayerData Player(Session session)
		{
			PlayerData player = players[session.DeviceId];
			Regenerate(player);
			return player;
		}

		int SecondsPerEnergy { get { return Math.Max(1, Vars.energy_replenishment_seconds_per_unit); } }

		/// <summary>
		/// Lives come back one per life_regen_time_seconds up to max_lives; each hero's energy one
		/// unit per energy_replenishment_seconds_per_unit up to initial_energy.
		/// </summary>
		void Regenerate(PlayerData player)
		{
			long now = Now;
			if (player.lives < Vars.max_lives && player.next_life_at == 0) {
				player.next_life_at = (int)(now + Vars.life_regen_time_seconds);
			}
			while (player.lives < Vars.max_lives && now >= player.next_life_at) {
				player.lives++;
				player.next_life_at += Vars.life_regen_time_seconds;
			}
			foreach (HeroProgress hero in player.hero_progress) {
				int units = (int)((now - hero.last_energy_replenished_at) / SecondsPerEnergy);
				if (hero.energy < Vars.initial_energy && units > 0) {
					hero.energy = Math.Min(Vars.initial_energy, hero.energy + units);
					hero.last_energy_replenished_at += units * SecondsPerEnergy;
				}
			}
		}

		/// <summary>
		/// The world map with the player's progress and the other players' ghosts: a dungeon not yet
		/// entered is unlocked when the one before it is finished and the player has the crowns its
		/// area asks for.
		/// </summary>
		WorldMapData WorldMap(PlayerData player)
		{
			return new WorldMapData {
				areas = data.WorldMap.areas.Select(area => new WorldMapArea {
					area = area.area,
					crown_requirements = area.crown_requirements,
					dungeons = area.dungeons.Select(d => {
						WorldMapDungeon progress = player.world_progress.Find(p => p.area == d.area && p.dungeon == d.dungeon);
						return new WorldMapDungeon {
							area = d.area,
							dungeon = d.dungeon,
							state = State(player, d.area, d.dungeon),
							gate_dungeon = d.gate_dungeon,
							boss_dungeon = d.boss_dungeon,
							key_master = d.key_master,
							salesman = d.salesman,
							stages = d.stages,
							monsters = d.monsters,
							completion_percentage = progress == null ? 0 : progress.completion_percentage,
							attempts = progress == null ? 0 : progress.attempts,
							crowns = progress == null ? 0 : progress.crowns,
							ghosts = this.ghosts.Where(g => g.id != player.id && g.location.area == d.area && g.location.dungeon == d.dungeon).ToList(),
							inhabitants = new List<GhostData>()
						};
					}).ToList()
				}).ToList(),
				gold_drops = new List<GoldDropData>()
			};
		}

		WorldMapDungeonState State(PlayerData player, int area, int dungeon)
		{
			WorldMapDungeon progress = player.world_progress.Find(p => p.area == area && p.dungeon == dungeon);
			if (progress != null) {
				return progress.state;
			}
			List<WorldMapDungeon> all = data.WorldMap.areas.SelectMany(a => a.dungeons).ToList();
			int index = all.FindIndex(d => d.area == area && d.dungeon == dungeon);
			if (index < 0) {
				return WorldMapDungeonState.locked;
			}
			int crowns = data.WorldMap.areas.Where(a => a.area == area).SelectMany(a => a.crown_requirements)
				.Where(r => r.before_dungeon <= dungeon).Select(r => r.crowns).DefaultIfEmpty(0).Max();
			bool previousFinished = index == 0 || State(player, all[index - 1].area, all[index - 1].dungeon) == WorldMapDungeonState.finished;
			return previousFinished && player.crowns >= crowns ? WorldMapDungeonState.unlocked : WorldMapDungeonState.locked;
		}

		/// <summary>
		/// The player's own entry for a dungeon, added as visited the first time.
		/// </summary>
		WorldMapDungeon Progress(PlayerData player, int area, int dungeon)
		{
			WorldMapDungeon progress = player.world_progress.Find(p => p.area == area && p.dungeon == dungeon);
			if (progress == null) {
				progress = new WorldMapDungeon { area = area, dungeon = dungeon, state = WorldMapDungeonState.visited, ghosts = new List<GhostData>(), inhabitants = new List<GhostData>(), monsters = new List<string>() };
				player.world_progress.Add(progress);
			}
			return progress;
		}

		bool Apply(PlayerData player, HeroEquipAction action)
		{
			HeroProgress hero = Hero(player, action.id);
			if (hero == null || hero.locked) {
				return false;
			}
			foreach (EquippedItemConfig sold in action.unequip) {
				EquippedItemConfig equipped = hero.equipped_items.Find(e => sold.item != null && e.item.id == sold.item.id && e.slot_type == sold.slot_type && e.slot_index == sold.slot_index);
				if (equipped == null) {
					return false;
				}
				hero.equipped_items.Remove(equipped);
				player.gold += (int)Math.Round(equipped.item.gold * Vars.resale_value);
			}
			foreach (EquippedItemConfig bought in action.equip) {
				ItemConfig item = bought.item == null ? null : Item(bought.item.id);
				if (item == null || hero.equipped_items.Any(e => e.slot_type == bought.slot_type && e.slot_index == bought.slot_index)) {
					return false;
				}
				ShopItem freeCopy = player.shop_items.Find(s => s.item_id == item.id && s.count > 0);
				if (freeCopy != null) {
					freeCopy.count--;
				} else if (player.gold >= item.gold) {
					player.gold -= item.gold;
				} else {
					return false;
				}
				hero.equipped_items.Add(new EquippedItemConfig { item = item, slot_type = bought.slot_type, slot_index = bought.slot_index });
			}
			foreach (string itemId in action.seen.Where(id => !player.seen_items.Contains(id))) {
				player.seen_items.Add(itemId);
			}
			return true;
		}

		void CompleteTraitUpgrade(PlayerData player, HeroProgress hero)
		{
			switch (hero.trait_upgrade.trait) {
			case LevelUpTrait.strength: hero.strength++; break;
			case LevelUpTrait.agility: hero.agility++; break;
			case LevelUpTrait.brains: hero.brains++; break;
			}
			hero.trait_upgrade = null;
			player.stats.completed_trait_upgrades++;
		}

		static int Trait(HeroProgress hero, LevelUpTrait trait)
		{
			return trait == LevelUpTrait.strength ? hero.strength : trait == LevelUpTrait.agility ? hero.agility : hero.brains;
		}

		/// <summary>
		/// Each soul counts toward the soul circle whose races include it.
		/// </summary>
		void AddSouls(PlayerData player, List<SoulCounter> souls)
		{
			foreach (SoulCounter soul in souls) {
				SoulCircleConfig circle = Config.soul_circles.Find(c => SoulsRequired(c).Any(r => r.race == soul.race_id));
				if (circle == null) {
					continue;
				}
				SoulCircleData circleData = player.soul_circles.Find(c => c.area == circle.area);
				if (circleData == null) {
					player.soul_circles.Add(circleData = new SoulCircleData { area = circle.area, counters = new List<SoulCounter>() });
				}
				SoulCounter counter = circleData.counters.Find(c => c.race_id == soul.race_id);
				if (counter == null) {
					circleData.counters.Add(counter = new SoulCounter { race_id = soul.race_id });
				}
				counter.souls_collected += soul.souls_collected;
			}
		}

		/// <summary>
		/// Souls still missing in a circle, each race counted up to what it needs (the boss needs 1).
		/// </summary>
		int SoulsMissing(PlayerData player, SoulCircleConfig circle)
		{
			SoulCircleData circleData = player.soul_circles.Find(c => c.area == circle.area);
			return SoulsRequired(circle).Sum(r => Math.Max(0, r.count - (circleData == null ? 0 : circleData.counters.Where(c => c.race_id == r.race).Sum(c => c.souls_collected))));
		}

		static IEnumerable<(string race, int count)> SoulsRequired(SoulCircleConfig c)
		{
			return new (string race, int count)[] {
				(c.monster1_race, c.monster1_count), (c.monster2_race, c.monster2_count), (c.monster3_race, c.monster3_count),
				(c.monster4_race, c.monster4_count), (c.monster5_race, c.monster5_count), (c.monster6_race, c.monster6_count),
				(c.monster7_race, c.monster7_count), (c.boss, 1)
			}.Where(r => !string.IsNullOrEmpty(r.race));
		}

		int LevelOf(int xp)
		{
			return Config.levels.Where(l => l.xp <= xp).Select(l => l.level).DefaultIfEmpty(1).Max();
		}

		static HeroProgress Hero(PlayerData player, string heroId)
		{
			return player.hero_progress.Find(h => h.id == heroId);
		}

		ItemConfig Item(string itemId)
		{
			return Config.items.Find(i => i.id == itemId);
		}

		static PlayerData Clone(PlayerData player)
		{
			using (MemoryStream stream = new MemoryStream()) {
				PlayerData.Serialize(stream, player);
				stream.Position = 0;
				return PlayerData.Deserialize(stream);
			}
		}

		static PublicPlayerInfo Info(PlayerData player)
		{
			return new PublicPlayerInfo { id = player.id, name = player.name, gc_id = player.social.gc_id, gc_name = player.social.gc_name, fb_id = player.social.fb_id };
		}

		static List<RecapEvent> FakeRecapEvents()
		{
			PublicPlayerInfo friend = new PublicPlayerInfo { id = "friend-1", name = "A friend" };
			return Enum.GetValues<RecapEventType>().Select(t => new RecapEvent { created_at = Now, event_type = t, player_id = friend.id, player_info = friend }).ToList();
		}
	}
}
