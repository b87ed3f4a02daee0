/*
 * Holds a flat set of game tuning values and converts them to and from the protocol buffers wire
 * format using the SilentOrbit ProtocolParser helpers. Serialize walks an IVariableConfig and
 * writes each value as a precomputed key followed by one of three things: a varint, a
 * little-endian four-byte float or a length-prefixed string. The six int and float lists come out
 * as one tagged entry per element. The Deserialize overloads differ only in how they find the end
 * of the message: the end of the stream, a varint length prefix or a given length. Each calls
 * EnsureLists first and then hands every key byte to ReadField, which either sets a scalar or
 * appends to a list. Reading into an instance that already holds data merges into it rather than
 * clearing it.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

namespace MivaNia.Messages {
  #region Messages
  /// <summary>
  /// Marks the type for .NET runtime serialization; the protocol buffers path in this class does
  /// not use the attribute.
  /// </summary>
  [global::System.SerializableAttribute]
  public class VariableConfig : IVariableConfig {
    /// <summary>
    /// These are the field numbers used on the wire. The same numbers appear as literals in
    /// ReadField's second switch and, shifted left by three and combined with a wire type, inside
    /// the key bytes Serialize writes. Renumbering a field therefore means changing all three
    /// places. The numbering has gaps: 4, 6, 9 to 19 and others are absent.
    /// </summary>
    public const int max_livesFieldID = 1;
    public const int resale_valueFieldID = 2;
    public const int life_regen_time_secondsFieldID = 3;
    public const int random_default_variance_pctFieldID = 5;
    public const int max_trait_valueFieldID = 7;
    public const int dungeon_first_complete_xp_multiplierFieldID = 8;
    /// <summary>
    /// From field 20 on, keys take two bytes. A one-byte varint key holds at most (15 &lt;&lt; 3) |
    /// 7 = 127, so only fields up to 15 fit in one byte.
    /// </summary>
    public const int initial_goldFieldID = 20;
    public const int initial_gemsFieldID = 21;
    public const int initial_livesFieldID = 22;
    public const int initial_nameFieldID = 23;
    public const int initial_backpackFieldID = 24;
    public const int initial_energyFieldID = 25;
    /// <summary>
    /// Fields 30 to 32 are repeated. Serialize writes each element under its own key, with no
    /// packed block and no count.
    /// </summary>
    public const int prop_healthFieldID = 30;
    public const int prop_strengthFieldID = 31;
    public const int prop_strength_monsterFieldID = 32;
    public const int energy_cost_movementFieldID = 40;
    public const int energy_cost_attackFieldID = 41;
    public const int energy_cost_ranged_attackFieldID = 42;
    public const int energy_cost_skip_turnFieldID = 43;
    public const int energy_cost_use_itemFieldID = 44;
    public const int energy_cost_use_spellFieldID = 45;
    public const int energy_cost_pick_up_itemFieldID = 46;
    public const int energy_cost_throw_itemFieldID = 47;
    public const int energy_cost_push_itemFieldID = 48;
    public const int energy_cost_unlock_doorFieldID = 49;
    public const int energy_cost_pick_doorFieldID = 50;
    public const int energy_cost_open_doorFieldID = 51;
    public const int energy_cost_grab_torchFieldID = 52;
    public const int energy_cost_return_torchFieldID = 53;
    public const int energy_replenishment_seconds_per_unitFieldID = 55;
    public const int energy_replenishment_initial_delay_secondsFieldID = 56;
    public const int out_of_energy_damage_factorFieldID = 57;
    public const int energy_fill_up_cost_seconds_per_gemFieldID = 58;
    public const int energy_donate_delayFieldID = 59;
    public const int gold_sack_amount_minFieldID = 60;
    public const int gold_sack_amount_maxFieldID = 61;
    public const int clutter_minFieldID = 64;
    public const int clutter_maxFieldID = 65;
    public const int prop_reward_item_chanceFieldID = 66;
    public const int prop_reward_gold_chanceFieldID = 67;
    public const int prop_reward_gold_amount_relativeFieldID = 68;
    public const int monster_defensive_keep_attack_ticksFieldID = 70;
    public const int monster_forget_attack_when_cannot_see_target_if_brains_less_thanFieldID = 71;
    public const int monster_flee_focus_multiplierFieldID = 72;
    public const int monster_random_roam_rangeFieldID = 73;
    public const int monster_tank_turn_at_corner_probabilityFieldID = 74;
    public const int monster_tank_turn_at_door_probabilityFieldID = 75;
    public const int monster_switch_attack_to_hero_if_brains_greater_thanFieldID = 76;
    public const int monster_hero_can_induce_monster_attack_if_brains_less_thanFieldID = 77;
    public const int monster_aggressive_attack_another_monster_chance_pctFieldID = 78;
    public const int monster_neutral_attack_another_monster_chance_pctFieldID = 79;
    public const int monster_flee_duration_after_courage_checkFieldID = 80;
    public const int monster_ranged_flee_probability_per_distanceFieldID = 81;
    /// <summary>
    /// Another repeated field; its elements are read back by appending, one per key.
    /// </summary>
    public const int monster_loot_amount_chancesFieldID = 82;
    public const int monster_loot_max_level_belowFieldID = 83;
    public const int monster_speech_chanceFieldID = 84;
    public const int monster_weapon_drop_chanceFieldID = 85;
    public const int monster_focus_skip_turn_probabilityFieldID = 86;
    public const int monster_keep_attacking_invisible_if_brains_greater_thanFieldID = 87;
    public const int critical_hit_chance_pctFieldID = 90;
    public const int monster_attack_damage_random_pctFieldID = 91;
    public const int hero_attack_damage_random_pctFieldID = 92;
    public const int two_weapons_damage_multiplierFieldID = 93;
    public const int weapon_throw_damage_multiplierFieldID = 94;
    public const int battle_xp_base_amountFieldID = 100;
    public const int battle_xp_mlevel_multiplierFieldID = 101;
    public const int battle_xp_random_pctFieldID = 102;
    public const int battle_gold_base_amountFieldID = 103;
    public const int battle_gold_mlevel_multiplierFieldID = 104;
    public const int battle_gold_random_pctFieldID = 105;
    public const int stage_completion_base_xpFieldID = 110;
    public const int all_monsters_killed_base_xpFieldID = 111;
    public const int stage_completely_explored_base_xpFieldID = 112;
    public const int all_gold_collected_base_xpFieldID = 113;
    public const int dungeon_completion_base_xpFieldID = 120;
    public const int all_dungeon_monsters_killed_base_xpFieldID = 121;
    public const int dungeon_completely_explored_base_xpFieldID = 122;
    public const int all_dungeon_gold_collected_base_xpFieldID = 123;
    public const int all_secrets_found_base_xpFieldID = 124;
    public const int non_friend_ghost_chanceFieldID = 130;
    public const int ghost_max_level_differenceFieldID = 131;
    public const int num_dungeons_with_ghosts_disabledFieldID = 132;
    public const int purchase_lives_price_gemsFieldID = 141;
    /// <summary>
    /// Repeated like the prop_ lists. The next gap runs from 143 to 160.
    /// </summary>
    public const int revive_costsFieldID = 143;
    public const int door_monster_brains_requirementFieldID = 160;
    public const int door_pick_target_valueFieldID = 161;
    public const int door_pick_base_incrementFieldID = 162;
    public const int door_pick_lockpick_item_factorFieldID = 163;
    /// <summary>
    /// The only repeated float field, so each element is a fixed32 entry rather than a varint.
    /// </summary>
    public const int door_pick_brains_factorFieldID = 164;
    public const int door_pick_lockpick_skill_factorFieldID = 165;
    public const int torch_ticksFieldID = 170;
    public const int move_by_holding_tutorial_min_usesFieldID = 180;
    public const int move_by_holding_tutorial_use_threshold_tilesFieldID = 181;
    public const int display_low_hp_warning_atFieldID = 240;
    public const int display_low_energy_warning_atFieldID = 241;
    /// <summary>
    /// Field numbers pass 255 here. A two-byte key still covers them, since two varint bytes hold
    /// up to 16383, which is enough for any field up to 2047.
    /// </summary>
    public const int gold_drop_ttl_hoursFieldID = 300;
    public const int gold_drop_multiplierFieldID = 302;
    public const int gold_drop_base_valueFieldID = 303;
    public const int prevent_dialog_closing_delayFieldID = 310;
    public const int popup_auto_close_delayFieldID = 311;
    public const int loot_preview_popup_close_delayFieldID = 312;
    public const int magic_cooldown_addition_per_magic_pointFieldID = 320;
    public const int magic_duration_addition_per_caster_magic_pointFieldID = 321;
    public const int magic_duration_addition_per_target_magic_pointFieldID = 322;
    public const int magic_casting_fail_probability_baseFieldID = 323;
    public const int magic_casting_fail_probability_per_magic_pointFieldID = 324;
    public const int magic_deflect_probability_baseFieldID = 325;
    public const int magic_deflect_probability_per_magic_pointFieldID = 326;
    public const int magic_range_addition_per_magic_pointFieldID = 327;
    public const int skill_thieving_probabilityFieldID = 340;
    public const int skill_thieving_amountFieldID = 341;
    public const int skill_thieving_amount_variance_pctFieldID = 342;
    public const int skill_melee_bonus_accuracyFieldID = 343;
    public const int skill_melee_bonus_hurtFieldID = 344;
    public const int skill_ranged_bonus_accuracyFieldID = 345;
    public const int skill_ranged_bonus_hurtFieldID = 346;
    public const int poison_damage_tick_intervalFieldID = 360;
    public const int poison_damage_amount_per_tickFieldID = 361;
    public const int num_free_trait_upgradesFieldID = 380;
    public const int chest_every_n_dungeonsFieldID = 390;
    public const int chest_every_n_dungeons_varianceFieldID = 391;
    public const int trap_avoindance_probability_per_agility_pointFieldID = 400;
    public const int revival_rage_durationFieldID = 410;
    public const int revival_rage_damage_multiplierFieldID = 411;
    /// <summary>
    /// The highest field number in the class, and the last value Serialize writes.
    /// </summary>
    public const int revival_rage_damage_additionFieldID = 412;

    /// <summary>
    /// Writes no length prefix and no end marker. The output can be read back by
    /// Deserialize(stream) only when nothing follows it, or by DeserializeLength when the caller
    /// records the byte count. DeserializeLengthDelimited expects a varint byte count in front,
    /// which this method does not write. Every scalar is written even when it is zero. A null
    /// instance fails with a NullReferenceException, but only after the first key byte has already
    /// reached the stream.
    /// </summary>
    public static void Serialize(global::System.IO.Stream stream, IVariableConfig instance) {
      // The writer serves only for four-byte little-endian float writes. It is never disposed,
      // because disposing a BinaryWriter would also close the caller's stream. Its writes and the
      // direct WriteByte calls must land in call order for each key to sit before its value.
      global::System.IO.BinaryWriter writer = new global::System.IO.BinaryWriter(stream);
                // Each key is the varint of (field << 3) | wire type. For example, 8 is field 1
                // with wire type 0, a varint. The int value is widened to ulong before writing, so
                // a negative int such as -1 becomes 0xFFFFFFFFFFFFFFFF and takes ten bytes.
                stream.WriteByte(8);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.max_lives);
        // 21 is field 2 with wire type 5, fixed32: 2 << 3 = 16, plus 5 is 21. In a one-byte key, a
        // multiple of 8 marks a varint and an odd value ending in binary 101 marks a float.
        stream.WriteByte(21);
        // Exactly four bytes follow, which ReadSingle in ReadField consumes.
        writer.Write(instance.resale_value);
        stream.WriteByte(24);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.life_regen_time_seconds);
        stream.WriteByte(45);
        writer.Write(instance.random_default_variance_pct);
        stream.WriteByte(56);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.max_trait_value);
        stream.WriteByte(64);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.dungeon_first_complete_xp_multiplier);
        // Field 20 as a varint key: 20 << 3 = 160. The low seven bits are 32, sent with the
        // continuation bit as 32 | 0x80 = 160, and then 160 >> 7 = 1.
        stream.WriteByte(160);
        stream.WriteByte(1);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.initial_gold);
        stream.WriteByte(168);
        stream.WriteByte(1);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.initial_gems);
        stream.WriteByte(176);
        stream.WriteByte(1);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.initial_lives);
        // initial_name, like a null list, can be left out entirely. When it is null nothing is
        // written, and a reader then keeps whatever initial_name its target instance already had,
        // which is null for a fresh one.
        if (instance.initial_name != null) {
          // 186, 1 is field 23 with wire type 2, length-delimited: 23 << 3 = 184, plus 2 is 186.
          // Its low seven bits are 58, sent as 58 | 0x80 = 186, followed by 186 >> 7 = 1.
          // WriteStringX then puts the string's length before its bytes.
          stream.WriteByte(186);
          stream.WriteByte(1);
          global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.initial_name);
        }
        stream.WriteByte(192);
        stream.WriteByte(1);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.initial_backpack);
        stream.WriteByte(200);
        stream.WriteByte(1);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.initial_energy);
        // An empty list writes nothing, just like a null one. A reader cannot tell them apart, and
        // EnsureLists gives both back as an empty list.
        if(instance.Iprop_health != null) {
          // For a VariableConfig, Iprop_health is a fresh array copy, so the loop walks a snapshot
          // of the list.
          foreach(var item in instance.Iprop_health) {
            stream.WriteByte(240);
            stream.WriteByte(1);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)item);
          }
        }
        if(instance.Iprop_strength != null) {
          foreach(var item in instance.Iprop_strength) {
            stream.WriteByte(248);
            stream.WriteByte(1);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)item);
          }
        }
        // Field 32 gives 32 << 3 = 256, which is exactly 2 * 128. The first byte therefore carries
        // only the continuation bit (128) and the second byte is 2.
        if(instance.Iprop_strength_monster != null) {
          foreach(var item in instance.Iprop_strength_monster) {
            stream.WriteByte(128);
            stream.WriteByte(2);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)item);
          }
        }
        // Field 40 as a varint: 320 & 0x7F = 64, sent as 64 | 0x80 = 192, then 320 >> 7 = 2.
        stream.WriteByte(192);
        stream.WriteByte(2);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.energy_cost_movement);
        stream.WriteByte(200);
        stream.WriteByte(2);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.energy_cost_attack);
        stream.WriteByte(208);
        stream.WriteByte(2);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.energy_cost_ranged_attack);
        stream.WriteByte(216);
        stream.WriteByte(2);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.energy_cost_skip_turn);
        stream.WriteByte(224);
        stream.WriteByte(2);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.energy_cost_use_item);
        stream.WriteByte(232);
        stream.WriteByte(2);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.energy_cost_use_spell);
        stream.WriteByte(240);
        stream.WriteByte(2);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.energy_cost_pick_up_item);
        stream.WriteByte(248);
        stream.WriteByte(2);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.energy_cost_throw_item);
        stream.WriteByte(128);
        stream.WriteByte(3);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.energy_cost_push_item);
        stream.WriteByte(136);
        stream.WriteByte(3);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.energy_cost_unlock_door);
        stream.WriteByte(144);
        stream.WriteByte(3);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.energy_cost_pick_door);
        stream.WriteByte(152);
        stream.WriteByte(3);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.energy_cost_open_door);
        stream.WriteByte(160);
        stream.WriteByte(3);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.energy_cost_grab_torch);
        stream.WriteByte(168);
        stream.WriteByte(3);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.energy_cost_return_torch);
        // Field 54 does not exist, so the key jumps from field 53 (168, 3) to field 55 (184, 3).
        // Each field step adds 8 to the key, and two steps add 16.
        stream.WriteByte(184);
        stream.WriteByte(3);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.energy_replenishment_seconds_per_unit);
        stream.WriteByte(192);
        stream.WriteByte(3);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.energy_replenishment_initial_delay_seconds);
        stream.WriteByte(200);
        stream.WriteByte(3);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.out_of_energy_damage_factor);
        stream.WriteByte(208);
        stream.WriteByte(3);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.energy_fill_up_cost_seconds_per_gem);
        stream.WriteByte(216);
        stream.WriteByte(3);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.energy_donate_delay);
        stream.WriteByte(224);
        stream.WriteByte(3);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.gold_sack_amount_min);
        stream.WriteByte(232);
        stream.WriteByte(3);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.gold_sack_amount_max);
        // Fields 62 and 63 are skipped: field 64 is 512 = 4 * 128, giving 128 and 4.
        stream.WriteByte(128);
        stream.WriteByte(4);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.clutter_min);
        stream.WriteByte(136);
        stream.WriteByte(4);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.clutter_max);
        // 149, 4 is field 66 as fixed32: 66 << 3 = 528, plus 5 is 533. Its low seven bits are 21,
        // sent as 149, then 533 >> 7 = 4.
        stream.WriteByte(149);
        stream.WriteByte(4);
        writer.Write(instance.prop_reward_item_chance);
        stream.WriteByte(157);
        stream.WriteByte(4);
        writer.Write(instance.prop_reward_gold_chance);
        stream.WriteByte(165);
        stream.WriteByte(4);
        writer.Write(instance.prop_reward_gold_amount_relative);
        stream.WriteByte(176);
        stream.WriteByte(4);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.monster_defensive_keep_attack_ticks);
        stream.WriteByte(184);
        stream.WriteByte(4);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.monster_forget_attack_when_cannot_see_target_if_brains_less_than);
        stream.WriteByte(197);
        stream.WriteByte(4);
        writer.Write(instance.monster_flee_focus_multiplier);
        stream.WriteByte(200);
        stream.WriteByte(4);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.monster_random_roam_range);
        stream.WriteByte(213);
        stream.WriteByte(4);
        writer.Write(instance.monster_tank_turn_at_corner_probability);
        stream.WriteByte(221);
        stream.WriteByte(4);
        writer.Write(instance.monster_tank_turn_at_door_probability);
        stream.WriteByte(224);
        stream.WriteByte(4);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.monster_switch_attack_to_hero_if_brains_greater_than);
        stream.WriteByte(232);
        stream.WriteByte(4);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.monster_hero_can_induce_monster_attack_if_brains_less_than);
        stream.WriteByte(245);
        stream.WriteByte(4);
        writer.Write(instance.monster_aggressive_attack_another_monster_chance_pct);
        stream.WriteByte(253);
        stream.WriteByte(4);
        writer.Write(instance.monster_neutral_attack_another_monster_chance_pct);
        stream.WriteByte(128);
        stream.WriteByte(5);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.monster_flee_duration_after_courage_check);
        stream.WriteByte(141);
        stream.WriteByte(5);
        writer.Write(instance.monster_ranged_flee_probability_per_distance);
        // This list is written between fields 81 and 83, so the stream stays in field order.
        // Reading does not depend on that order, since ReadField handles each key on its own.
        if(instance.Imonster_loot_amount_chances != null) {
          foreach(var item in instance.Imonster_loot_amount_chances) {
            stream.WriteByte(144);
            stream.WriteByte(5);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)item);
          }
        }
        stream.WriteByte(152);
        stream.WriteByte(5);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.monster_loot_max_level_below);
        stream.WriteByte(165);
        stream.WriteByte(5);
        writer.Write(instance.monster_speech_chance);
        stream.WriteByte(173);
        stream.WriteByte(5);
        writer.Write(instance.monster_weapon_drop_chance);
        stream.WriteByte(181);
        stream.WriteByte(5);
        writer.Write(instance.monster_focus_skip_turn_probability);
        stream.WriteByte(184);
        stream.WriteByte(5);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.monster_keep_attacking_invisible_if_brains_greater_than);
        // Fields 88 and 89 are absent: field 90 as fixed32 is 725 = 5 * 128 + 85, and 85 | 0x80 =
        // 213.
        stream.WriteByte(213);
        stream.WriteByte(5);
        writer.Write(instance.critical_hit_chance_pct);
        stream.WriteByte(221);
        stream.WriteByte(5);
        writer.Write(instance.monster_attack_damage_random_pct);
        stream.WriteByte(229);
        stream.WriteByte(5);
        writer.Write(instance.hero_attack_damage_random_pct);
        stream.WriteByte(237);
        stream.WriteByte(5);
        writer.Write(instance.two_weapons_damage_multiplier);
        stream.WriteByte(245);
        stream.WriteByte(5);
        writer.Write(instance.weapon_throw_damage_multiplier);
        // These battle values are floats, so their keys carry wire type 5: (100 << 3) | 5 = 805 =
        // 6 * 128 + 37, which gives 165 and 6.
        stream.WriteByte(165);
        stream.WriteByte(6);
        writer.Write(instance.battle_xp_base_amount);
        stream.WriteByte(173);
        stream.WriteByte(6);
        writer.Write(instance.battle_xp_mlevel_multiplier);
        stream.WriteByte(181);
        stream.WriteByte(6);
        writer.Write(instance.battle_xp_random_pct);
        stream.WriteByte(189);
        stream.WriteByte(6);
        writer.Write(instance.battle_gold_base_amount);
        stream.WriteByte(197);
        stream.WriteByte(6);
        writer.Write(instance.battle_gold_mlevel_multiplier);
        stream.WriteByte(205);
        stream.WriteByte(6);
        writer.Write(instance.battle_gold_random_pct);
        // The stage and dungeon xp values go back to varints: field 110 is 880 = 6 * 128 + 112,
        // which gives 240 and 6.
        stream.WriteByte(240);
        stream.WriteByte(6);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.stage_completion_base_xp);
        stream.WriteByte(248);
        stream.WriteByte(6);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.all_monsters_killed_base_xp);
        stream.WriteByte(128);
        stream.WriteByte(7);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.stage_completely_explored_base_xp);
        stream.WriteByte(136);
        stream.WriteByte(7);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.all_gold_collected_base_xp);
        stream.WriteByte(192);
        stream.WriteByte(7);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.dungeon_completion_base_xp);
        stream.WriteByte(200);
        stream.WriteByte(7);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.all_dungeon_monsters_killed_base_xp);
        stream.WriteByte(208);
        stream.WriteByte(7);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.dungeon_completely_explored_base_xp);
        stream.WriteByte(216);
        stream.WriteByte(7);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.all_dungeon_gold_collected_base_xp);
        stream.WriteByte(224);
        stream.WriteByte(7);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.all_secrets_found_base_xp);
        stream.WriteByte(149);
        stream.WriteByte(8);
        writer.Write(instance.non_friend_ghost_chance);
        stream.WriteByte(152);
        stream.WriteByte(8);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.ghost_max_level_difference);
        stream.WriteByte(160);
        stream.WriteByte(8);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.num_dungeons_with_ghosts_disabled);
        stream.WriteByte(232);
        stream.WriteByte(8);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.purchase_lives_price_gems);
        // Field 143 as a varint: 1144 = 8 * 128 + 120, which gives 248 (120 | 0x80) and then 8.
        if(instance.Irevive_costs != null) {
          foreach(var item in instance.Irevive_costs) {
            stream.WriteByte(248);
            stream.WriteByte(8);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)item);
          }
        }
        // Field 160 is 1280 = 10 * 128, so the first byte is the bare continuation bit.
        stream.WriteByte(128);
        stream.WriteByte(10);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.door_monster_brains_requirement);
        stream.WriteByte(136);
        stream.WriteByte(10);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.door_pick_target_value);
        stream.WriteByte(144);
        stream.WriteByte(10);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.door_pick_base_increment);
        stream.WriteByte(157);
        stream.WriteByte(10);
        writer.Write(instance.door_pick_lockpick_item_factor);
        // The float list: each element is written as key 165, 10 followed by four raw bytes, with
        // no count. The reader rebuilds the list by appending one float per key.
        if(instance.Idoor_pick_brains_factor != null) {
          foreach(var item in instance.Idoor_pick_brains_factor) {
            stream.WriteByte(165);
            stream.WriteByte(10);
            writer.Write(item);
          }
        }
        stream.WriteByte(173);
        stream.WriteByte(10);
        writer.Write(instance.door_pick_lockpick_skill_factor);
        stream.WriteByte(208);
        stream.WriteByte(10);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.torch_ticks);
        stream.WriteByte(160);
        stream.WriteByte(11);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.move_by_holding_tutorial_min_uses);
        stream.WriteByte(168);
        stream.WriteByte(11);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.move_by_holding_tutorial_use_threshold_tiles);
        // Field 240: 1920 = 15 * 128, so the key is 128, 15.
        stream.WriteByte(128);
        stream.WriteByte(15);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.display_low_hp_warning_at);
        stream.WriteByte(136);
        stream.WriteByte(15);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.display_low_energy_warning_at);
        // Field 300: 2400 = 18 * 128 + 96, which gives 224 (96 | 0x80) and 18.
        stream.WriteByte(224);
        stream.WriteByte(18);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.gold_drop_ttl_hours);
        stream.WriteByte(245);
        stream.WriteByte(18);
        writer.Write(instance.gold_drop_multiplier);
        stream.WriteByte(248);
        stream.WriteByte(18);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.gold_drop_base_value);
        stream.WriteByte(181);
        stream.WriteByte(19);
        writer.Write(instance.prevent_dialog_closing_delay);
        stream.WriteByte(189);
        stream.WriteByte(19);
        writer.Write(instance.popup_auto_close_delay);
        stream.WriteByte(197);
        stream.WriteByte(19);
        writer.Write(instance.loot_preview_popup_close_delay);
        // Field 320 as fixed32: 2565 = 20 * 128 + 5, which gives 133 and 20.
        stream.WriteByte(133);
        stream.WriteByte(20);
        writer.Write(instance.magic_cooldown_addition_per_magic_point);
        stream.WriteByte(141);
        stream.WriteByte(20);
        writer.Write(instance.magic_duration_addition_per_caster_magic_point);
        stream.WriteByte(149);
        stream.WriteByte(20);
        writer.Write(instance.magic_duration_addition_per_target_magic_point);
        stream.WriteByte(157);
        stream.WriteByte(20);
        writer.Write(instance.magic_casting_fail_probability_base);
        stream.WriteByte(165);
        stream.WriteByte(20);
        writer.Write(instance.magic_casting_fail_probability_per_magic_point);
        stream.WriteByte(173);
        stream.WriteByte(20);
        writer.Write(instance.magic_deflect_probability_base);
        stream.WriteByte(181);
        stream.WriteByte(20);
        writer.Write(instance.magic_deflect_probability_per_magic_point);
        stream.WriteByte(189);
        stream.WriteByte(20);
        writer.Write(instance.magic_range_addition_per_magic_point);
        // Field 340 as fixed32: 2725 = 21 * 128 + 37, which gives 165 and 21.
        stream.WriteByte(165);
        stream.WriteByte(21);
        writer.Write(instance.skill_thieving_probability);
        stream.WriteByte(168);
        stream.WriteByte(21);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.skill_thieving_amount);
        stream.WriteByte(181);
        stream.WriteByte(21);
        writer.Write(instance.skill_thieving_amount_variance_pct);
        stream.WriteByte(184);
        stream.WriteByte(21);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.skill_melee_bonus_accuracy);
        stream.WriteByte(192);
        stream.WriteByte(21);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.skill_melee_bonus_hurt);
        stream.WriteByte(200);
        stream.WriteByte(21);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.skill_ranged_bonus_accuracy);
        stream.WriteByte(208);
        stream.WriteByte(21);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.skill_ranged_bonus_hurt);
        stream.WriteByte(192);
        stream.WriteByte(22);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.poison_damage_tick_interval);
        stream.WriteByte(200);
        stream.WriteByte(22);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.poison_damage_amount_per_tick);
        stream.WriteByte(224);
        stream.WriteByte(23);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.num_free_trait_upgrades);
        stream.WriteByte(176);
        stream.WriteByte(24);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.chest_every_n_dungeons);
        stream.WriteByte(184);
        stream.WriteByte(24);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.chest_every_n_dungeons_variance);
        // Field 400 as fixed32: 3205 = 25 * 128 + 5, which gives 133 and 25.
        stream.WriteByte(133);
        stream.WriteByte(25);
        writer.Write(instance.trap_avoindance_probability_per_agility_point);
        stream.WriteByte(208);
        stream.WriteByte(25);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.revival_rage_duration);
        stream.WriteByte(221);
        stream.WriteByte(25);
        writer.Write(instance.revival_rage_damage_multiplier);
        // Field 412 as fixed32: 3301 = 25 * 128 + 101, which gives 229 and 25. Nothing is written
        // after this value to mark the end of the message.
        stream.WriteByte(229);
        stream.WriteByte(25);
        writer.Write(instance.revival_rage_damage_addition);
    }
    
    /// <summary>
    /// The constructor leaves all six lists null; only the Deserialize methods create them. A list
    /// left null is not written by Serialize.
    /// </summary>
    public VariableConfig() {}

    /// <summary>
    /// Int properties travel as varints through a cast to ulong, and ReadInt casts them back. Any
    /// int value round-trips, negatives included.
    /// </summary>
    public int max_lives { get; set; }
    /// <summary>
    /// Float properties travel as four little-endian bytes, written by BinaryWriter and read back
    /// by BinaryReader.ReadSingle.
    /// </summary>
    public float resale_value { get; set; }
    public int life_regen_time_seconds { get; set; }
    public float random_default_variance_pct { get; set; }
    public int max_trait_value { get; set; }
    public int dungeon_first_complete_xp_multiplier { get; set; }
    public int initial_gold { get; set; }
    public int initial_gems { get; set; }
    public int initial_lives { get; set; }
    /// <summary>
    /// The only reference-typed scalar. Serialize leaves it out when it is null, and ReadField sets
    /// it only for a length-delimited key.
    /// </summary>
    public string initial_name { get; set; }
    public int initial_backpack { get; set; }
    public int initial_energy { get; set; }
    /// <summary>
    /// Starts null on a new instance. Assigning null is allowed and simply leaves the field out of
    /// Serialize's output.
    /// </summary>
    public global::System.Collections.Generic.List<int> prop_health { get; set; }
    /// <summary>
    /// Serialize reads this instead of the list. It returns null for a null list; otherwise it
    /// returns a new array on every access, so writes to that array never reach prop_health.
    /// </summary>
    public global::System.Collections.Generic.IEnumerable<int> Iprop_health {
      get { return prop_health == null ? null : prop_health.ToArray(); }
    }
    /// <summary>
    /// Same snapshot pattern; its elements go out under key 248, 1.
    /// </summary>
    public global::System.Collections.Generic.List<int> prop_strength { get; set; }
    public global::System.Collections.Generic.IEnumerable<int> Iprop_strength {
      get { return prop_strength == null ? null : prop_strength.ToArray(); }
    }
    /// <summary>
    /// Same snapshot pattern; its elements go out under key 128, 2.
    /// </summary>
    public global::System.Collections.Generic.List<int> prop_strength_monster { get; set; }
    public global::System.Collections.Generic.IEnumerable<int> Iprop_strength_monster {
      get { return prop_strength_monster == null ? null : prop_strength_monster.ToArray(); }
    }
    public int energy_cost_movement { get; set; }
    public int energy_cost_attack { get; set; }
    public int energy_cost_ranged_attack { get; set; }
    public int energy_cost_skip_turn { get; set; }
    public int energy_cost_use_item { get; set; }
    public int energy_cost_use_spell { get; set; }
    public int energy_cost_pick_up_item { get; set; }
    public int energy_cost_throw_item { get; set; }
    public int energy_cost_push_item { get; set; }
    public int energy_cost_unlock_door { get; set; }
    public int energy_cost_pick_door { get; set; }
    public int energy_cost_open_door { get; set; }
    public int energy_cost_grab_torch { get; set; }
    public int energy_cost_return_torch { get; set; }
    public int energy_replenishment_seconds_per_unit { get; set; }
    public int energy_replenishment_initial_delay_seconds { get; set; }
    public int out_of_energy_damage_factor { get; set; }
    public int energy_fill_up_cost_seconds_per_gem { get; set; }
    public int energy_donate_delay { get; set; }
    public int gold_sack_amount_min { get; set; }
    public int gold_sack_amount_max { get; set; }
    public int clutter_min { get; set; }
    public int clutter_max { get; set; }
    public float prop_reward_item_chance { get; set; }
    public float prop_reward_gold_chance { get; set; }
    public float prop_reward_gold_amount_relative { get; set; }
    public int monster_defensive_keep_attack_ticks { get; set; }
    public int monster_forget_attack_when_cannot_see_target_if_brains_less_than { get; set; }
    public float monster_flee_focus_multiplier { get; set; }
    public int monster_random_roam_range { get; set; }
    public float monster_tank_turn_at_corner_probability { get; set; }
    public float monster_tank_turn_at_door_probability { get; set; }
    public int monster_switch_attack_to_hero_if_brains_greater_than { get; set; }
    public int monster_hero_can_induce_monster_attack_if_brains_less_than { get; set; }
    public float monster_aggressive_attack_another_monster_chance_pct { get; set; }
    public float monster_neutral_attack_another_monster_chance_pct { get; set; }
    public int monster_flee_duration_after_courage_check { get; set; }
    public float monster_ranged_flee_probability_per_distance { get; set; }
    /// <summary>
    /// Repeated varint field 82, filled by appending during reads.
    /// </summary>
    public global::System.Collections.Generic.List<int> monster_loot_amount_chances { get; set; }
    public global::System.Collections.Generic.IEnumerable<int> Imonster_loot_amount_chances {
      get { return monster_loot_amount_chances == null ? null : monster_loot_amount_chances.ToArray(); }
    }
    public int monster_loot_max_level_below { get; set; }
    public float monster_speech_chance { get; set; }
    public float monster_weapon_drop_chance { get; set; }
    public float monster_focus_skip_turn_probability { get; set; }
    public int monster_keep_attacking_invisible_if_brains_greater_than { get; set; }
    public float critical_hit_chance_pct { get; set; }
    public float monster_attack_damage_random_pct { get; set; }
    public float hero_attack_damage_random_pct { get; set; }
    public float two_weapons_damage_multiplier { get; set; }
    public float weapon_throw_damage_multiplier { get; set; }
    public float battle_xp_base_amount { get; set; }
    public float battle_xp_mlevel_multiplier { get; set; }
    public float battle_xp_random_pct { get; set; }
    public float battle_gold_base_amount { get; set; }
    public float battle_gold_mlevel_multiplier { get; set; }
    public float battle_gold_random_pct { get; set; }
    public int stage_completion_base_xp { get; set; }
    public int all_monsters_killed_base_xp { get; set; }
    public int stage_completely_explored_base_xp { get; set; }
    public int all_gold_collected_base_xp { get; set; }
    public int dungeon_completion_base_xp { get; set; }
    public int all_dungeon_monsters_killed_base_xp { get; set; }
    public int dungeon_completely_explored_base_xp { get; set; }
    public int all_dungeon_gold_collected_base_xp { get; set; }
    public int all_secrets_found_base_xp { get; set; }
    public float non_friend_ghost_chance { get; set; }
    public int ghost_max_level_difference { get; set; }
    public int num_dungeons_with_ghosts_disabled { get; set; }
    public int purchase_lives_price_gems { get; set; }
    /// <summary>
    /// Repeated varint field 143, filled by appending during reads.
    /// </summary>
    public global::System.Collections.Generic.List<int> revive_costs { get; set; }
    public global::System.Collections.Generic.IEnumerable<int> Irevive_costs {
      get { return revive_costs == null ? null : revive_costs.ToArray(); }
    }
    public int door_monster_brains_requirement { get; set; }
    public int door_pick_target_value { get; set; }
    public int door_pick_base_increment { get; set; }
    public float door_pick_lockpick_item_factor { get; set; }
    /// <summary>
    /// The one List&lt;float&gt;. Its snapshot property yields floats, which Serialize writes with
    /// the BinaryWriter rather than as varints.
    /// </summary>
    public global::System.Collections.Generic.List<float> door_pick_brains_factor { get; set; }
    public global::System.Collections.Generic.IEnumerable<float> Idoor_pick_brains_factor {
      get { return door_pick_brains_factor == null ? null : door_pick_brains_factor.ToArray(); }
    }
    public float door_pick_lockpick_skill_factor { get; set; }
    public int torch_ticks { get; set; }
    public int move_by_holding_tutorial_min_uses { get; set; }
    public int move_by_holding_tutorial_use_threshold_tiles { get; set; }
    public int display_low_hp_warning_at { get; set; }
    public int display_low_energy_warning_at { get; set; }
    public int gold_drop_ttl_hours { get; set; }
    public float gold_drop_multiplier { get; set; }
    public int gold_drop_base_value { get; set; }
    public float prevent_dialog_closing_delay { get; set; }
    public float popup_auto_close_delay { get; set; }
    public float loot_preview_popup_close_delay { get; set; }
    public float magic_cooldown_addition_per_magic_point { get; set; }
    public float magic_duration_addition_per_caster_magic_point { get; set; }
    public float magic_duration_addition_per_target_magic_point { get; set; }
    public float magic_casting_fail_probability_base { get; set; }
    public float magic_casting_fail_probability_per_magic_point { get; set; }
    public float magic_deflect_probability_base { get; set; }
    public float magic_deflect_probability_per_magic_point { get; set; }
    public float magic_range_addition_per_magic_point { get; set; }
    public float skill_thieving_probability { get; set; }
    public int skill_thieving_amount { get; set; }
    public float skill_thieving_amount_variance_pct { get; set; }
    public int skill_melee_bonus_accuracy { get; set; }
    public int skill_melee_bonus_hurt { get; set; }
    public int skill_ranged_bonus_accuracy { get; set; }
    public int skill_ranged_bonus_hurt { get; set; }
    public int poison_damage_tick_interval { get; set; }
    public int poison_damage_amount_per_tick { get; set; }
    public int num_free_trait_upgrades { get; set; }
    public int chest_every_n_dungeons { get; set; }
    public int chest_every_n_dungeons_variance { get; set; }
    public float trap_avoindance_probability_per_agility_point { get; set; }
    public int revival_rage_duration { get; set; }
    public float revival_rage_damage_multiplier { get; set; }
    /// <summary>
    /// Last property; it pairs with field 412, the final value Serialize writes.
    /// </summary>
    public float revival_rage_damage_addition { get; set; }

    /// <summary>
    /// Reads from the current position to the end of the stream into a new instance. The
    /// two-argument overload shows how fields are applied.
    /// </summary>
    public static VariableConfig Deserialize(global::System.IO.Stream stream) {
      VariableConfig instance = new VariableConfig();
      Deserialize(stream, instance);
      return instance;
    }

    /// <summary>
    /// Expects a varint byte count before the message. Serialize does not produce that count, so
    /// the writer of the stream must add it.
    /// </summary>
    public static VariableConfig DeserializeLengthDelimited(global::System.IO.Stream stream) {
      VariableConfig instance = new VariableConfig();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    /// <summary>
    /// For a message whose byte count is known from elsewhere. Reading stops exactly length bytes
    /// past the current position.
    /// </summary>
    public static VariableConfig DeserializeLength(global::System.IO.Stream stream, int length) {
      VariableConfig instance = new VariableConfig();
      DeserializeLength(stream, length, instance);
      return instance;
    }

    /// <summary>
    /// Wraps buffer in a MemoryStream and reads to its end, so the whole array must be one message.
    /// A trailing zero byte, for example, decodes as field 0 and throws InvalidDataException.
    /// </summary>
    public static VariableConfig Deserialize(byte[] buffer) {
      VariableConfig instance = new VariableConfig();
      using (global::System.IO.MemoryStream ms = new global::System.IO.MemoryStream(buffer)) {
        Deserialize(ms, instance);
      }
      return instance;
    }

    /// <summary>
    /// Merges into an existing instance. Scalars present in buffer overwrite the old values, lists
    /// get the new elements appended after their current contents, and absent fields keep their old
    /// values. Returns the same instance it was given.
    /// </summary>
    public static VariableConfig Deserialize(byte[] buffer, VariableConfig instance) {
      using (global::System.IO.MemoryStream ms = new global::System.IO.MemoryStream(buffer)) {
        Deserialize(ms, instance);
      }
      return instance;
    }

    /// <summary>
    /// Every byte up to the end of the stream is taken as part of this message. An empty stream
    /// leaves every scalar untouched and returns the instance with its lists ensured.
    /// </summary>
    public static VariableConfig Deserialize(global::System.IO.Stream stream, VariableConfig instance) {
      // Used only for ReadSingle. It is not disposed, because disposing it would close the
      // caller's stream.
      global::System.IO.BinaryReader reader = new global::System.IO.BinaryReader(stream);
      // Lists must exist before ReadField runs, because repeated fields call Add on them directly.
      EnsureLists(instance);
      while (true) {
        // End of stream before a key is the normal finish here. Running out of bytes inside a
        // value is not handled in this loop.
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          break;
        // ReadField consumes the rest of this field, so the next ReadByte starts at the following
        // key.
        ReadField(stream, reader, keyByte, instance);
      }
      return instance;
    }

    /// <summary>
    /// The stream must report Position, because both the limit and the loop check are computed from
    /// it.
    /// </summary>
    public static VariableConfig DeserializeLengthDelimited(global::System.IO.Stream stream, VariableConfig instance) {
      global::System.IO.BinaryReader reader = new global::System.IO.BinaryReader(stream);
      EnsureLists(instance);
      // The prefix counts the bytes after itself, so the limit is taken after reading it. For
      // example, a prefix byte of 10 read at position 0 leaves Position at 1, giving a limit of
      // 11.
      long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      while (true) {
        // Landing exactly on the limit ends the message. Overshooting means the last value ran
        // across the boundary, and this is reported only after that value has already been applied
        // to the instance.
        if (stream.Position >= limit) {
          if (stream.Position == limit)
            break;
          throw new global::System.InvalidOperationException("Read past max limit");
        }
        int keyByte = stream.ReadByte();
        // Unlike the stream-to-end overload, running out of stream before the limit is an error
        // here.
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();
        ReadField(stream, reader, keyByte, instance);
      }
      return instance;
    }

    /// <summary>
    /// Same loop as the length-delimited overload, but the limit comes from the argument. A length
    /// of 0 reads nothing. A negative length puts the limit behind Position, so the first check
    /// throws.
    /// </summary>
    public static VariableConfig DeserializeLength(global::System.IO.Stream stream, int length, VariableConfig instance) {
      global::System.IO.BinaryReader reader = new global::System.IO.BinaryReader(stream);
      EnsureLists(instance);
      // Position is taken before any byte is consumed, so length counts from the first key byte.
      long limit = stream.Position + length;
      while (true) {
        if (stream.Position >= limit) {
          if (stream.Position == limit)
            break;
          throw new global::System.InvalidOperationException("Read past max limit");
        }
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();
        ReadField(stream, reader, keyByte, instance);
      }
      return instance;
    }

    /// <summary>
    /// Creates only the lists that are null and keeps existing ones with their contents. This is
    /// why reading into a used instance appends rather than replaces.
    /// </summary>
    private static void EnsureLists(VariableConfig instance) {
      if (instance.prop_health == null)
        instance.prop_health = new global::System.Collections.Generic.List<int>();
      if (instance.prop_strength == null)
        instance.prop_strength = new global::System.Collections.Generic.List<int>();
      if (instance.prop_strength_monster == null)
        instance.prop_strength_monster = new global::System.Collections.Generic.List<int>();
      if (instance.monster_loot_amount_chances == null)
        instance.monster_loot_amount_chances = new global::System.Collections.Generic.List<int>();
      if (instance.revive_costs == null)
        instance.revive_costs = new global::System.Collections.Generic.List<int>();
      if (instance.door_pick_brains_factor == null)
        instance.door_pick_brains_factor = new global::System.Collections.Generic.List<float>();
    }

    /// <summary>
    /// Reads a varint as a ulong and keeps only its low 32 bits. For example, -5 written as
    /// 0xFFFFFFFFFFFFFFFB comes back as 0xFFFFFFFB, which is -5 again.
    /// </summary>
    private static int ReadInt(global::System.IO.Stream stream) {
      return (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
    }

    /// <summary>
    /// Handles one field whose key begins with keyByte. The first switch matches whole one-byte
    /// keys for fields 1 to 8, so each case fixes both the field and the wire type. Every other key
    /// goes through ReadKey and the second switch, which matches on field number.
    /// </summary>
    private static void ReadField(global::System.IO.Stream stream, global::System.IO.BinaryReader reader, int keyByte, VariableConfig instance) {
      // These cases are raw key bytes, not field numbers. Case 21 here is field 2 as fixed32
      // (resale_value), while case 21 below is field 21 (initial_gems). A byte such as 13, field 1
      // with wire type 5, matches nothing here and falls through.
      switch (keyByte) {
        case 8:
          // ReadInt is used rather than the BinaryReader because a varint has no fixed length.
          instance.max_lives = ReadInt(stream);
          return;
        case 21:
          // Consumes exactly the four bytes Serialize wrote after key 21.
          instance.resale_value = reader.ReadSingle();
          return;
        case 24:
          instance.life_regen_time_seconds = ReadInt(stream);
          return;
        case 45:
          instance.random_default_variance_pct = reader.ReadSingle();
          return;
        case 56:
          instance.max_trait_value = ReadInt(stream);
          return;
        case 64:
          instance.dungeon_first_complete_xp_multiplier = ReadInt(stream);
          return;
      }

      // ReadKey is given the byte already consumed and reads any further key bytes. For 160
      // followed by 1, it yields field 20 with wire type varint.
      global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
      // These flags gate the cases below: a value is applied only when the key's wire type is the
      // one Serialize uses for that field.
      bool varint = key.WireType == global::SilentOrbit.ProtocolBuffers.Wire.Varint;
      bool fixed32 = key.WireType == global::SilentOrbit.ProtocolBuffers.Wire.Fixed32;
      switch (key.Field) {
        // Field 0 cannot appear in a valid key, so meeting it means the read position is not at a
        // key, for example a stray zero byte.
        case 0:
          throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
        // Scalar cases overwrite, so when a field appears twice the later value wins.
        case 20: if (varint) instance.initial_gold = ReadInt(stream); return;
        case 21: if (varint) instance.initial_gems = ReadInt(stream); return;
        case 22: if (varint) instance.initial_lives = ReadInt(stream); return;
        // The only length-delimited case; ReadString takes the length prefix and then the
        // characters.
        case 23:
          if (key.WireType == global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
            instance.initial_name = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
          return;
        case 24: if (varint) instance.initial_backpack = ReadInt(stream); return;
        case 25: if (varint) instance.initial_energy = ReadInt(stream); return;
        // Repeated fields append one element per occurrence. Three keys for field 30 give a
        // three-element list in stream order.
        case 30: if (varint) instance.prop_health.Add(ReadInt(stream)); return;
        case 31: if (varint) instance.prop_strength.Add(ReadInt(stream)); return;
        case 32: if (varint) instance.prop_strength_monster.Add(ReadInt(stream)); return;
        case 40: if (varint) instance.energy_cost_movement = ReadInt(stream); return;
        case 41: if (varint) instance.energy_cost_attack = ReadInt(stream); return;
        case 42: if (varint) instance.energy_cost_ranged_attack = ReadInt(stream); return;
        case 43: if (varint) instance.energy_cost_skip_turn = ReadInt(stream); return;
        case 44: if (varint) instance.energy_cost_use_item = ReadInt(stream); return;
        case 45: if (varint) instance.energy_cost_use_spell = ReadInt(stream); return;
        case 46: if (varint) instance.energy_cost_pick_up_item = ReadInt(stream); return;
        case 47: if (varint) instance.energy_cost_throw_item = ReadInt(stream); return;
        case 48: if (varint) instance.energy_cost_push_item = ReadInt(stream); return;
        case 49: if (varint) instance.energy_cost_unlock_door = ReadInt(stream); return;
        case 50: if (varint) instance.energy_cost_pick_door = ReadInt(stream); return;
        case 51: if (varint) instance.energy_cost_open_door = ReadInt(stream); return;
        case 52: if (varint) instance.energy_cost_grab_torch = ReadInt(stream); return;
        case 53: if (varint) instance.energy_cost_return_torch = ReadInt(stream); return;
        case 55: if (varint) instance.energy_replenishment_seconds_per_unit = ReadInt(stream); return;
        case 56: if (varint) instance.energy_replenishment_initial_delay_seconds = ReadInt(stream); return;
        case 57: if (varint) instance.out_of_energy_damage_factor = ReadInt(stream); return;
        case 58: if (varint) instance.energy_fill_up_cost_seconds_per_gem = ReadInt(stream); return;
        case 59: if (varint) instance.energy_donate_delay = ReadInt(stream); return;
        case 60: if (varint) instance.gold_sack_amount_min = ReadInt(stream); return;
        case 61: if (varint) instance.gold_sack_amount_max = ReadInt(stream); return;
        case 64: if (varint) instance.clutter_min = ReadInt(stream); return;
        case 65: if (varint) instance.clutter_max = ReadInt(stream); return;
        // Floats are read as four little-endian bytes, matching the writer.Write calls in
        // Serialize.
        case 66: if (fixed32) instance.prop_reward_item_chance = reader.ReadSingle(); return;
        case 67: if (fixed32) instance.prop_reward_gold_chance = reader.ReadSingle(); return;
        case 68: if (fixed32) instance.prop_reward_gold_amount_relative = reader.ReadSingle(); return;
        case 70: if (varint) instance.monster_defensive_keep_attack_ticks = ReadInt(stream); return;
        case 71: if (varint) instance.monster_forget_attack_when_cannot_see_target_if_brains_less_than = ReadInt(stream); return;
        case 72: if (fixed32) instance.monster_flee_focus_multiplier = reader.ReadSingle(); return;
        case 73: if (varint) instance.monster_random_roam_range = ReadInt(stream); return;
        case 74: if (fixed32) instance.monster_tank_turn_at_corner_probability = reader.ReadSingle(); return;
        case 75: if (fixed32) instance.monster_tank_turn_at_door_probability = reader.ReadSingle(); return;
        case 76: if (varint) instance.monster_switch_attack_to_hero_if_brains_greater_than = ReadInt(stream); return;
        case 77: if (varint) instance.monster_hero_can_induce_monster_attack_if_brains_less_than = ReadInt(stream); return;
        case 78: if (fixed32) instance.monster_aggressive_attack_another_monster_chance_pct = reader.ReadSingle(); return;
        case 79: if (fixed32) instance.monster_neutral_attack_another_monster_chance_pct = reader.ReadSingle(); return;
        case 80: if (varint) instance.monster_flee_duration_after_courage_check = ReadInt(stream); return;
        case 81: if (fixed32) instance.monster_ranged_flee_probability_per_distance = reader.ReadSingle(); return;
        // Appends, like the prop_ lists, so elements already in the list stay in front.
        case 82: if (varint) instance.monster_loot_amount_chances.Add(ReadInt(stream)); return;
        case 83: if (varint) instance.monster_loot_max_level_below = ReadInt(stream); return;
        case 84: if (fixed32) instance.monster_speech_chance = reader.ReadSingle(); return;
        case 85: if (fixed32) instance.monster_weapon_drop_chance = reader.ReadSingle(); return;
        case 86: if (fixed32) instance.monster_focus_skip_turn_probability = reader.ReadSingle(); return;
        case 87: if (varint) instance.monster_keep_attacking_invisible_if_brains_greater_than = ReadInt(stream); return;
        case 90: if (fixed32) instance.critical_hit_chance_pct = reader.ReadSingle(); return;
        case 91: if (fixed32) instance.monster_attack_damage_random_pct = reader.ReadSingle(); return;
        case 92: if (fixed32) instance.hero_attack_damage_random_pct = reader.ReadSingle(); return;
        case 93: if (fixed32) instance.two_weapons_damage_multiplier = reader.ReadSingle(); return;
        case 94: if (fixed32) instance.weapon_throw_damage_multiplier = reader.ReadSingle(); return;
        // Fields 100 to 105 are floats, while their neighbours 110 to 124 are varints; both follow
        // the wire types Serialize uses.
        case 100: if (fixed32) instance.battle_xp_base_amount = reader.ReadSingle(); return;
        case 101: if (fixed32) instance.battle_xp_mlevel_multiplier = reader.ReadSingle(); return;
        case 102: if (fixed32) instance.battle_xp_random_pct = reader.ReadSingle(); return;
        case 103: if (fixed32) instance.battle_gold_base_amount = reader.ReadSingle(); return;
        case 104: if (fixed32) instance.battle_gold_mlevel_multiplier = reader.ReadSingle(); return;
        case 105: if (fixed32) instance.battle_gold_random_pct = reader.ReadSingle(); return;
        case 110: if (varint) instance.stage_completion_base_xp = ReadInt(stream); return;
        case 111: if (varint) instance.all_monsters_killed_base_xp = ReadInt(stream); return;
        case 112: if (varint) instance.stage_completely_explored_base_xp = ReadInt(stream); return;
        case 113: if (varint) instance.all_gold_collected_base_xp = ReadInt(stream); return;
        case 120: if (varint) instance.dungeon_completion_base_xp = ReadInt(stream); return;
        case 121: if (varint) instance.all_dungeon_monsters_killed_base_xp = ReadInt(stream); return;
        case 122: if (varint) instance.dungeon_completely_explored_base_xp = ReadInt(stream); return;
        case 123: if (varint) instance.all_dungeon_gold_collected_base_xp = ReadInt(stream); return;
        case 124: if (varint) instance.all_secrets_found_base_xp = ReadInt(stream); return;
        case 130: if (fixed32) instance.non_friend_ghost_chance = reader.ReadSingle(); return;
        case 131: if (varint) instance.ghost_max_level_difference = ReadInt(stream); return;
        case 132: if (varint) instance.num_dungeons_with_ghosts_disabled = ReadInt(stream); return;
        case 141: if (varint) instance.purchase_lives_price_gems = ReadInt(stream); return;
        // Appends each cost in stream order after any already present.
        case 143: if (varint) instance.revive_costs.Add(ReadInt(stream)); return;
        case 160: if (varint) instance.door_monster_brains_requirement = ReadInt(stream); return;
        case 161: if (varint) instance.door_pick_target_value = ReadInt(stream); return;
        case 162: if (varint) instance.door_pick_base_increment = ReadInt(stream); return;
        case 163: if (fixed32) instance.door_pick_lockpick_item_factor = reader.ReadSingle(); return;
        // The float list's elements are appended one four-byte value at a time.
        case 164: if (fixed32) instance.door_pick_brains_factor.Add(reader.ReadSingle()); return;
        case 165: if (fixed32) instance.door_pick_lockpick_skill_factor = reader.ReadSingle(); return;
        case 170: if (varint) instance.torch_ticks = ReadInt(stream); return;
        case 180: if (varint) instance.move_by_holding_tutorial_min_uses = ReadInt(stream); return;
        case 181: if (varint) instance.move_by_holding_tutorial_use_threshold_tiles = ReadInt(stream); return;
        case 240: if (varint) instance.display_low_hp_warning_at = ReadInt(stream); return;
        case 241: if (varint) instance.display_low_energy_warning_at = ReadInt(stream); return;
        case 300: if (varint) instance.gold_drop_ttl_hours = ReadInt(stream); return;
        case 302: if (fixed32) instance.gold_drop_multiplier = reader.ReadSingle(); return;
        case 303: if (varint) instance.gold_drop_base_value = ReadInt(stream); return;
        case 310: if (fixed32) instance.prevent_dialog_closing_delay = reader.ReadSingle(); return;
        case 311: if (fixed32) instance.popup_auto_close_delay = reader.ReadSingle(); return;
        case 312: if (fixed32) instance.loot_preview_popup_close_delay = reader.ReadSingle(); return;
        case 320: if (fixed32) instance.magic_cooldown_addition_per_magic_point = reader.ReadSingle(); return;
        case 321: if (fixed32) instance.magic_duration_addition_per_caster_magic_point = reader.ReadSingle(); return;
        case 322: if (fixed32) instance.magic_duration_addition_per_target_magic_point = reader.ReadSingle(); return;
        case 323: if (fixed32) instance.magic_casting_fail_probability_base = reader.ReadSingle(); return;
        case 324: if (fixed32) instance.magic_casting_fail_probability_per_magic_point = reader.ReadSingle(); return;
        case 325: if (fixed32) instance.magic_deflect_probability_base = reader.ReadSingle(); return;
        case 326: if (fixed32) instance.magic_deflect_probability_per_magic_point = reader.ReadSingle(); return;
        case 327: if (fixed32) instance.magic_range_addition_per_magic_point = reader.ReadSingle(); return;
        case 340: if (fixed32) instance.skill_thieving_probability = reader.ReadSingle(); return;
        case 341: if (varint) instance.skill_thieving_amount = ReadInt(stream); return;
        case 342: if (fixed32) instance.skill_thieving_amount_variance_pct = reader.ReadSingle(); return;
        case 343: if (varint) instance.skill_melee_bonus_accuracy = ReadInt(stream); return;
        case 344: if (varint) instance.skill_melee_bonus_hurt = ReadInt(stream); return;
        case 345: if (varint) instance.skill_ranged_bonus_accuracy = ReadInt(stream); return;
        case 346: if (varint) instance.skill_ranged_bonus_hurt = ReadInt(stream); return;
        case 360: if (varint) instance.poison_damage_tick_interval = ReadInt(stream); return;
        case 361: if (varint) instance.poison_damage_amount_per_tick = ReadInt(stream); return;
        case 380: if (varint) instance.num_free_trait_upgrades = ReadInt(stream); return;
        case 390: if (varint) instance.chest_every_n_dungeons = ReadInt(stream); return;
        case 391: if (varint) instance.chest_every_n_dungeons_variance = ReadInt(stream); return;
        case 400: if (fixed32) instance.trap_avoindance_probability_per_agility_point = reader.ReadSingle(); return;
        case 410: if (varint) instance.revival_rage_duration = ReadInt(stream); return;
        case 411: if (fixed32) instance.revival_rage_damage_multiplier = reader.ReadSingle(); return;
        case 412: if (fixed32) instance.revival_rage_damage_addition = reader.ReadSingle(); return;
        // Numbers with no case, such as 4 or 54, go to SkipKey, which moves past their value so
        // reading continues with the next key.
        default:
          // The key has already been read, so SkipKey receives it rather than the raw byte.
          global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
          return;
      }
    }
  }
  #endregion
  
}

#endregion Designer generated code
