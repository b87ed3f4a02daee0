using System.Collections.Generic;

namespace MivaNia.Messages {
	/// <summary>
	/// Defines what mutable variables clients have access too. A config is created on the server that all
	/// clients can access as a flags data file. These can be changed depending on items owned by players
	/// or alia configuration string.
	/// </summary>
	public interface IVariableConfig{
		
		/// <summary>
		/// How many lives the hero can have
		/// </summary>
		int max_lives {get;}

		/// <summary>
		/// What percent of an item sells back for.
		/// </summary>
		float resale_value {get;}

		/// <summary>
		/// Time in seconds a hero takes the regenerate a life.
		/// </summary>
		int life_regen_time_seconds {get;}

		/// <summary>
		/// Randomness chance for how much variance a hero gets with levels.
		/// </summary>
		float random_default_variance_pct {get;}

		/// <summary>
		/// Max value for a trait (strength, agility, brains)
		/// </summary>
		int max_trait_value {get;}

		/// <summary>
		/// First time a player completes a dungeon, this is how much more xp they can earn.
		/// </summary>
		int dungeon_first_complete_xp_multiplier {get;}

		/// <summary>
		/// Amount of gold a hero starts with.
		/// </summary>
		int initial_gold {get;}

		/// <summary>
		/// Amount of gems a hero starts with
		/// </summary>
		int initial_gems {get;}

		/// <summary>
		/// Amount of lives a hero starts with
		/// </summary>
		int initial_lives {get;}

		/// <summary>
		/// Name of the players first hero.
		/// </summary>
		string initial_name {get;}

		/// <summary>
		/// How many backpack items a hero can have
		/// </summary>
		int initial_backpack {get;}

		/// <summary>
		/// Amount of energy a hero starts with.
		/// </summary>
		int initial_energy {get;}

		/// <summary>
		/// How much hp a hero gets by level
		/// </summary>
		IEnumerable<int> Iprop_health {get;}

		/// <summary>
		/// How much strength a player gets by level
		/// </summary>
		IEnumerable<int> Iprop_strength {get;}

		/// <summary>
		/// How much stronger a monster gets by level (heros use prop_strength)
		/// </summary>
		IEnumerable<int> Iprop_strength_monster {get;}

		/// <summary>
		/// Energy cost for moving 1 square
		/// </summary>
		int energy_cost_movement {get;}

		/// <summary>
		/// Energy cost for attacking
		/// </summary>
		int energy_cost_attack {get;}

		/// <summary>
		/// Energy cost for attacking with a bomb, knife, or weapon thrown
		/// </summary>
		int energy_cost_ranged_attack {get;}

		/// <summary>
		/// Energy cost for skipping a turn
		/// </summary>
		int energy_cost_skip_turn {get;}

		/// <summary>
		/// Energy cost for using an item from your backpack
		/// </summary>
		int energy_cost_use_item {get;}

		/// <summary>
		/// Energy cost for using a magical spell.
		/// </summary>
		int energy_cost_use_spell {get;}

		/// <summary>
		/// Energy cost for picking up a loot item in a dungeon.
		/// </summary>
		int energy_cost_pick_up_item {get;}

		/// <summary>
		/// Energy cost for throwing an item from your backpack
		/// </summary>
		int energy_cost_throw_item {get;}

		/// <summary>
		/// Energy cost for walking in the direction of a box to push it forward.
		/// </summary>
		int energy_cost_push_item {get;}

		/// <summary>
		/// Energy cost for using a key to unlock a door.
		/// </summary>
		int energy_cost_unlock_door {get;}

		/// <summary>
		/// Energy cost for using a lockpick to pick a lock.
		/// </summary>
		int energy_cost_pick_door {get;}

		/// <summary>
		/// Energy cost for opening an unlocked door.
		/// </summary>
		int energy_cost_open_door {get;}

		/// <summary>
		/// Energy cost for grabbing an unlit torch.
		/// </summary>
		int energy_cost_grab_torch {get;}

		/// <summary>
		/// Energy cost for putting back a lit torch.
		/// </summary>
		int energy_cost_return_torch {get;}

		/// <summary>
		/// Number of seconds a player must wait for each energy gained.
		/// </summary>
		int energy_replenishment_seconds_per_unit {get;}

		/// <summary>
		/// Number of seconds the player has to wait after their friends donate energy
		/// </summary>
		int energy_replenishment_initial_delay_seconds {get;}

		/// <summary>
		/// Percent damage multiplier if player goes below 0 energy
		/// </summary>
		int out_of_energy_damage_factor {get;}

		/// <summary>
		/// Number of seconds to wait for each gem that is used to fill up to max energy.
		/// </summary>
		int energy_fill_up_cost_seconds_per_gem {get;}

		/// <summary>
		/// Number of seconds to delay from the first time a hero can donate until the next donation.
		/// </summary>
		int energy_donate_delay {get;}

		/// <summary>
		/// Min amount of gold a gold sack provides.
		/// </summary>
		int gold_sack_amount_min {get;}

		/// <summary>
		/// Max amount of gold a gold sack provides.
		/// </summary>
		int gold_sack_amount_max {get;}

		/// <summary>
		/// Min random amount of clutter to throw around a dungeon stage.
		/// </summary>
		int clutter_min {get;}

		/// <summary>
		/// Max random amount of clutter to throw around a dungeon stage.
		/// </summary>
		int clutter_max {get;}

		/// <summary>
		/// Probability a prop (single loot item) drops an item.
		/// </summary>
		float prop_reward_item_chance {get;}

		/// <summary>
		/// Probability a prop (single loot item) drops gold instead of an item.
		/// </summary>
		float prop_reward_gold_chance {get;}

		/// <summary>
		/// If a prop doesn't provide a gold amount, how much will the loot gold be relative to the level of the prop. 1 = equal, &lt; = less, &gt; = more.
		/// </summary>
		float prop_reward_gold_amount_relative {get;}

		/// <summary>
		/// After a monster is attacked, how many ticks later will they return to roaming if the hero isn't already attacking them.
		/// </summary>
		int monster_defensive_keep_attack_ticks {get;}

		/// <summary>
		/// When hero cannot or is not attacking, when will monsters with a brain level less than this lose their attack focus and resume idle/roaming actions
		/// </summary>
		int monster_forget_attack_when_cannot_see_target_if_brains_less_than {get;}

		/// <summary>
		/// When a monster flees, if they spot a new target at this multiplier of distance, they will refocus on that new target.
		/// </summary>
		float monster_flee_focus_multiplier {get;}

		/// <summary>
		/// When monsters do random roaming, they will try to pick x time distance from last random roam.
		/// </summary>
		int monster_random_roam_range {get;}

		/// <summary>
		/// Probability a TANK will turn at a corner instead of continue forward.
		/// </summary>
		float monster_tank_turn_at_corner_probability {get;}

		/// <summary>
		/// Probability a TANK will turn at a doorway instead of continuing forward.
		/// </summary>
		float monster_tank_turn_at_door_probability {get;}

		/// <summary>
		/// If a monster is attacking another monster but not the hero for longer than x ticks and they have a brain level above this amount, they will start attacking the hero
		/// </summary>
		int monster_switch_attack_to_hero_if_brains_greater_than {get;}

		/// <summary>
		/// If a hero has brains above this number, players can attack monsters adjacent to a hero without that monster attacking the hero.
		/// </summary>
		int monster_hero_can_induce_monster_attack_if_brains_less_than {get;}

		/// <summary>
		/// A monster that is in an aggressive state will have x chance to stop focusing on the hero when they see another monster.
		/// </summary>
		float monster_aggressive_attack_another_monster_chance_pct {get;}

		/// <summary>
		/// A monster that is in a neutral state will have x chance to stop focusing on the hero when they see another monster.
		/// </summary>
		float monster_neutral_attack_another_monster_chance_pct {get;}

		/// <summary>
		/// If a monster fails courage check, how long will they flee.
		/// </summary>
		int monster_flee_duration_after_courage_check {get;}

		/// <summary>
		/// If a monster is fleeing from a ranged actor, these are the chances they are focused / refocus on that actor. Where 1.0 is next to them and 10.0 is 10 squares away. This helps ranged actors knock friends out of the way.
		/// </summary>
		float monster_ranged_flee_probability_per_distance {get;}

		/// <summary>
		/// Probability a monster drops loot by level. Ie monster level 1 has .5 chance to drop a level 3 item.
		/// </summary>
		IEnumerable<int> Imonster_loot_amount_chances {get;}

		/// <summary>
		/// The max number of levels below a monster value that they can drop.  This also the max level item away from the hero they level that is declared a monster killed quest item is dropped.
		/// </summary>
		int monster_loot_max_level_below {get;}

		/// <summary>
		/// Chance a monster speaks a phrase.
		/// </summary>
		float monster_speech_chance {get;}

		/// <summary>
		/// Chance a monster will drop a weapon they have.  This is tied to monster_loot_max_level_below and many quests require a monster kill to complete. So lots of quests will fail if this is set too low.
		/// </summary>
		float monster_weapon_drop_chance {get;}

		/// <summary>
		/// If a monster is focusing on a way to move towards the hero, if this chance occurs their will will skip their turn to reload, which makes moving towards the hero less effective.
		/// </summary>
		float monster_focus_skip_turn_probability {get;}

		/// <summary>
		/// Keep attacking a monster even when they are invisible if their brain level is greater than this number ie don't lose focus on the sprite.
		/// </summary>
		int monster_keep_attacking_invisible_if_brains_greater_than {get;}

		/// <summary>
		/// Chance a hero is triggered for a critical hit.
		/// </summary>
		float critical_hit_chance_pct {get;}

		/// <summary>
		/// This percent amount of damage a player receives is randomly selected between -0.5 to +0.5 of this amount.  ie 0.25 = 25%
		/// </summary>
		float monster_attack_damage_random_pct {get;}

		/// <summary>
		/// This percent amount of damage a player delivers is randomly selected between -0.5 to +0.5 of this amount.  ie 0.25 = 25%
		/// </summary>
		float hero_attack_damage_random_pct {get;}

		/// <summary>
		/// If a hero is fighting with a weapons in each hand, damage will be multiplied by this amount.
		/// </summary>
		float two_weapons_damage_multiplier {get;}

		/// <summary>
		/// If a hero throws a loot item in the backpack, the damage is multiplied by this value;
		/// </summary>
		float weapon_throw_damage_multiplier {get;}

		/// <summary>
		/// Base amount of XP fighting a monster earns a hero.
		/// </summary>
		float battle_xp_base_amount {get;}

		/// <summary>
		/// An additional amount of XP earned based on a monster's level above the base 
		/// </summary>
		float battle_xp_mlevel_multiplier {get;}

		/// <summary>
		/// Battle XP is random multiplied by +/- this % of amount
		/// </summary>
		float battle_xp_random_pct {get;}

		/// <summary>
		/// Base amount of gold fighting a monster earns a hero.
		/// </summary>
		float battle_gold_base_amount {get;}

		/// <summary>
		/// An additional amount of gold earned based on a monster's level above the base 
		/// </summary>
		float battle_gold_mlevel_multiplier {get;}

		/// <summary>
		/// Battle gold is random multiplied by +/- this % of amount
		/// </summary>
		float battle_gold_random_pct {get;}

		/// <summary>
		/// Base amount of XP completing a stage earns a hero. 
		/// </summary>
		int stage_completion_base_xp {get;}

		/// <summary>
		/// Base amount of XP killing all the monsters in a stage earns the hero.
		/// </summary>
		int all_monsters_killed_base_xp {get;}

		/// <summary>
		/// Base amount of XP searching the stage and finding all hidden powerups earns the hero.
		/// </summary>
		int stage_completely_explored_base_xp {get;}

		/// <summary>
		/// Base amount of XP collecting all the gold earns the hero.
		/// </summary>
		int all_gold_collected_base_xp {get;}

		/// <summary>
		/// Base amount of XP killing the dungeon master earns a hero – is multiplied by dungeon multiplier.
		/// </summary>
		int dungeon_completion_base_xp {get;}

		/// <summary>
		/// Base amount of XP killing all the dungeon monsters earns a hero – is multiplied by dungeon multiplier.
		/// </summary>
		int all_dungeon_monsters_killed_base_xp {get;}

		/// <summary>
		/// Base amount of XP searching the dungeon and finding all hidden powerups believed to exist in a dungeon earns a hero, is multiplied by dungeon multiplier.
		/// </summary>
		int dungeon_completely_explored_base_xp {get;}

		/// <summary>
		/// Base amount of XP collecting all the gold in a dungeon enters a hero – is multiplied by dungeon multiplier.
		/// </summary>
		int all_dungeon_gold_collected_base_xp {get;}

		/// <summary>
		/// XP amount to reward given to heroes when all secret locations are found in a stage.
		/// </summary>
		int all_secrets_found_base_xp {get;}

		/// <summary>
		/// Probability a monster won't recognize your friends as friends. Note, this chance is increased when difficulty level settings are increased (currently increases 25% per difficulty stage for non-stupid monsters).
		/// </summary>
		float non_friend_ghost_chance {get;}

		/// <summary>
		/// If a friend is lower level than the max level difference, the probability a monster is stupid and attacks you.
		/// </summary>
		int ghost_max_level_difference {get;}

		/// <summary>
		/// If the player has completed this number of dungeons, friends/ghosts won't appear.
		/// </summary>
		int num_dungeons_with_ghosts_disabled {get;}

		/// <summary>
		/// Cost in gems to buy 1 life after your last one was used.
		/// </summary>
		int purchase_lives_price_gems {get;}

		/// <summary>
		/// Cost in gems to revive a monster once you have no more lives left.
		/// </summary>
		IEnumerable<int> Irevive_costs {get;}

		/// <summary>
		/// If a player tries to unlock a door and say a speaking monster controls that door, their brains or brains * this number must be greater than the monster's brain.
		/// </summary>
		int door_monster_brains_requirement {get;}

		/// <summary>
		/// This is the skill target number or points that must be reached by a player to successfully pick a door, which lead to a secret or is blocking their progress in a dungeon.
		/// </summary>
		int door_pick_target_value {get;}

		/// <summary>
		/// This is the skill target number or points that must be reached by a player to successfully pick a door, which lead to a secret or is blocking their progress in a dungeon.
		/// </summary>
		int door_pick_base_increment {get;}

		/// <summary>
		/// If using a lockpick item, this creates a .10 modifier per lockpick item on their backpack.
		/// </summary>
		float door_pick_lockpick_item_factor {get;}

		/// <summary>
		/// If a player is dealing with a lock controlled by a speaking monster, brains of the player * this value is the number of points they get for each skill point they get for picking the lock.
		/// </summary>
		IEnumerable<float> Idoor_pick_brains_factor {get;}

		/// <summary>
		/// If using the lockpick skill, the multiplier to add to the skill modifier.
		/// </summary>
		float door_pick_lockpick_skill_factor {get;}

		/// <summary>
		/// How many ticks a torch item lasts.
		/// </summary>
		int torch_ticks {get;}

		/// <summary>
		/// How many tile moves must be done by holding until the hint disappears.
		/// </summary>
		int move_by_holding_tutorial_min_uses {get;}

		/// <summary>
		/// How many tile moves must be done by holding before before the hint appears.
		/// </summary>
		int move_by_holding_tutorial_use_threshold_tiles {get;}

		/// <summary>
		/// When hero hp is less than this, the player sees a warning.
		/// </summary>
		int display_low_hp_warning_at {get;}

		/// <summary>
		/// When a hero energy is less than this, the player sees a warning.
		/// </summary>
		int display_low_energy_warning_at {get;}

		/// <summary>
		/// How many hours before dropped gold is cleaned up.
		/// </summary>
		int gold_drop_ttl_hours {get;}

		/// <summary>
		/// Dropped gold is leveled * this multiplier to add a random value to create a little more randomness.
		/// </summary>
		float gold_drop_multiplier {get;}

		/// <summary>
		/// What should the base level gold ($) value be for dropped gold. If level is 0, then this is the amount of gold from a sack or monster.
		/// </summary>
		int gold_drop_base_value {get;}

		/// <summary>
		/// If a modal prevents touches from closing with click outside, a message pops up in the corner explained that clicking should be decreased after this delay..
		/// </summary>
		float prevent_dialog_closing_delay {get;}

		/// <summary>
		/// Seconds until a popup closes after opening in the garage and world map.
		/// </summary>
		float popup_auto_close_delay {get;}

		/// <summary>
		/// After an item is collected or opened in a preview popup, auto-close.
		/// </summary>
		float loot_preview_popup_close_delay {get;}

		/// <summary>
		/// How much an item adds to a heroes magic points adds to their magic cooldown addition.
		/// </summary>
		float magic_cooldown_addition_per_magic_point {get;}

		/// <summary>
		/// Caster's magic points add this much to the duration of the magic item.
		/// </summary>
		float magic_duration_addition_per_caster_magic_point {get;}

		/// <summary>
		/// Target's magic points add this much to the duration of the magic item.
		/// </summary>
		float magic_duration_addition_per_target_magic_point {get;}

		/// <summary>
		/// Probability the spell does not cast.
		/// </summary>
		float magic_casting_fail_probability_base {get;}

		/// <summary>
		/// Magic points reduces the probabity the spell doesn't cast by this amount.
		/// </summary>
		float magic_casting_fail_probability_per_magic_point {get;}

		/// <summary>
		/// Probability that the target, because of their magic aura, deflects the powerup.
		/// </summary>
		float magic_deflect_probability_base {get;}

		/// <summary>
		/// Magic points reduces the probabity the target deflects the powerup by this amount.
		/// </summary>
		float magic_deflect_probability_per_magic_point {get;}

		/// <summary>
		/// Magic items effect the area if their point + this number multipled by their area value based on powerup.
		/// </summary>
		float magic_range_addition_per_magic_point {get;}

		/// <summary>
		/// Probability that a stealing gloves will succeed once the gloves are perfected.
		/// </summary>
		float skill_thieving_probability {get;}

		/// <summary>
		/// How much the heroes gold is changed if the stealing gloves succeed.
		/// </summary>
		int skill_thieving_amount {get;}

		/// <summary>
		/// How much random amount of the skill_thieving_amount to take off.
		/// </summary>
		float skill_thieving_amount_variance_pct {get;}

		/// <summary>
		/// This is multipled by skill level when determining to hit. 9/4 + bonus_accuracy &lt; 9 (one below) (only one _attempt_ per enemy per game tick)
		/// </summary>
		int skill_melee_bonus_accuracy {get;}

		/// <summary>
		/// This is multipled by skill level to determine successful hits. strength + bonus_hurt is max hurt.
		/// </summary>
		int skill_melee_bonus_hurt {get;}

		/// <summary>
		/// This is multipled by skill level when determining to hit. 9/4 + bonus_accuracy &lt; 9 (one below) (only one _attempt_ per enemy per tick)
		/// </summary>
		int skill_ranged_bonus_accuracy {get;}

		/// <summary>
		/// This is multipled by skill level to determine successful hits. strength + bonus_hurt is max hurt.
		/// </summary>
		int skill_ranged_bonus_hurt {get;}

		/// <summary>
		/// How many ticks between damage from poison
		/// </summary>
		int poison_damage_tick_interval {get;}

		/// <summary>
		/// How much damage from each poison item recieved.
		/// </summary>
		int poison_damage_amount_per_tick {get;}

		/// <summary>
		/// Each hero gets this number of trait upgrades when they reach maximum level.
		/// </summary>
		int num_free_trait_upgrades {get;}

		/// <summary>
		/// Once a player's number of dungeon attempts is an increment of this value, they have earned a free chest.
		/// </summary>
		int chest_every_n_dungeons {get;}

		/// <summary>
		/// Randomly the number at which a player earns a free chest is this many attempts earlier. 
		/// </summary>
		int chest_every_n_dungeons_variance {get;}

		/// <summary>
		/// Each agility point a hero has multiplies this number by their agility to determine the probability they avoid a trap.
		/// </summary>
		float trap_avoindance_probability_per_agility_point {get;}

		/// <summary>
		/// How many ticks a rage lasts when reviving after you have lost your last live. If damaged while in a state (dead/alive) that loses the rage.
		/// </summary>
		int revival_rage_duration {get;}

		/// <summary>
		/// How much monsters and item damages done to the hero is multiplied by while in a rage status.
		/// </summary>
		float revival_rage_damage_multiplier {get;}

		/// <summary>
		/// How many hp points are added/subtracted from the hero while in a rage status.
		/// </summary>
		float revival_rage_damage_addition {get;}
	}
	
}
