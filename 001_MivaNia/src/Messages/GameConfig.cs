/*
 * Reads and writes the top-level game configuration as a Protocol Buffers message: a hash string,
 * repeated lists of levels, heroes, items, monsters, localizations, trait upgrades, soul circles
 * and shop coin items, plus one nested variables message. Serialize walks the fields in ascending
 * field id and gives every list element its own key and length prefix. The Deserialize variants
 * first create any missing lists, then loop over keys and append one element per occurrence.
 * Fields 17–19 have two-byte keys, so they fall through the single-byte switch and are matched by
 * field id after ReadKey. Unknown fields are skipped.
 */
namespace MivaNia.Messages {
  [System.Serializable]
  public class GameConfig : IGameConfig {
    /// <summary>
    /// Key bytes are (id &lt;&lt; 3) | 2 for these length-delimited fields: 1→10, 10→82, 11→90,
    /// 12→98, 13→106, 14→114, 15→122. Ids 17 and above give values over 127, so their keys take two
    /// varint bytes.
    /// </summary>
    public const int hashFieldID = 1;
    public const int levelsFieldID = 10;
    public const int herosFieldID = 11;
    public const int itemsFieldID = 12;
    public const int monstersFieldID = 13;
    public const int localizationsFieldID = 14;
    public const int variablesFieldID = 15;
    public const int trait_upgradesFieldID = 17;
    public const int soul_circlesFieldID = 18;
    public const int shop_coin_itemsFieldID = 19;
    
    public GameConfig() {
    }
    
    /// <summary>
    /// Fields whose value is null are left out entirely. An empty list writes nothing, so after a
    /// round trip it comes back as an empty list, not null.
    /// </summary>
    public static void Serialize(System.IO.Stream stream, IGameConfig instance) {
      if (instance.hash != null) {
        // Key 10 is field 1 with wire type 2 (length-delimited).
        stream.WriteByte(10);
        SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.hash);
      }
      if (instance.Ilevels != null) {
        // The Ilevels getter returns null when levels is unset, so the field is then left out.
        // The same holds for every list field below.
        foreach (var element in instance.Ilevels) {
          // Key 82 = (10 << 3) | 2. It is written again before every element, so the list is
          // encoded as repeated entries, not as one block.
          stream.WriteByte(82);
          // Same reserve-then-patch length scheme as below: one placeholder byte, the body
          // written, then the real length. Example: a 40-byte body gives a single prefix byte of
          // 40 and no rewrite.
          long length_ptr_levels = stream.Position;
          stream.WriteByte(0);//Length
          PlayerLevelConfig.Serialize(stream, element);
          long length_levels = stream.Position - length_ptr_levels - 1;
          if (length_levels < 128) {
            stream.Position = length_ptr_levels;
            stream.WriteByte((byte)length_levels);
            stream.Position = length_ptr_levels + length_levels + 1;//Interlude into next field
          } else {
            // A body of 128 bytes or more needs a longer varint prefix, so the prefix is written
            // at the placeholder and the element is serialized again after it, overwriting the
            // earlier copy.
            stream.Position = length_ptr_levels;
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)length_levels);
            PlayerLevelConfig.Serialize(stream, element);
          }
        }
      }
      if (instance.Iheros != null) {
        foreach (var element in instance.Iheros) {
          // Key 90 = (11 << 3) | 2 for each hero.
          stream.WriteByte(90);
          long length_ptr_heros = stream.Position;
          stream.WriteByte(0);//Length
          HeroConfig.Serialize(stream, element);
          long length_heros = stream.Position - length_ptr_heros - 1;
          if (length_heros < 128) {
            stream.Position = length_ptr_heros;
            stream.WriteByte((byte)length_heros);
            stream.Position = length_ptr_heros + length_heros + 1;//Interlude into next field
          } else {
            stream.Position = length_ptr_heros;
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)length_heros);
            HeroConfig.Serialize(stream, element);
          }
        }
      }
      if (instance.Iitems != null) {
        foreach (var element in instance.Iitems) {
          // Key 98 = (12 << 3) | 2 for each item.
          stream.WriteByte(98);
          long length_ptr_items = stream.Position;
          stream.WriteByte(0);//Length
          ItemConfig.Serialize(stream, element);
          long length_items = stream.Position - length_ptr_items - 1;
          if (length_items < 128) {
            stream.Position = length_ptr_items;
            stream.WriteByte((byte)length_items);
            stream.Position = length_ptr_items + length_items + 1;//Interlude into next field
          } else {
            stream.Position = length_ptr_items;
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)length_items);
            ItemConfig.Serialize(stream, element);
          }
        }
      }
      if (instance.Imonsters != null) {
        foreach (var element in instance.Imonsters) {
          // Key 106 = (13 << 3) | 2 for each monster.
          stream.WriteByte(106);
          long length_ptr_monsters = stream.Position;
          stream.WriteByte(0);//Length
          MonsterConfig.Serialize(stream, element);
          long length_monsters = stream.Position - length_ptr_monsters - 1;
          if (length_monsters < 128) {
            stream.Position = length_ptr_monsters;
            stream.WriteByte((byte)length_monsters);
            stream.Position = length_ptr_monsters + length_monsters + 1;//Interlude into next field
          } else {
            stream.Position = length_ptr_monsters;
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)length_monsters);
            MonsterConfig.Serialize(stream, element);
          }
        }
      }
      if (instance.Ilocalizations != null) {
        foreach (var element in instance.Ilocalizations) {
          // Key 114 = (14 << 3) | 2 for each localization entry.
          stream.WriteByte(114);
          long length_ptr_localizations = stream.Position;
          stream.WriteByte(0);//Length
          L10NConfig.Serialize(stream, element);
          long length_localizations = stream.Position - length_ptr_localizations - 1;
          if (length_localizations < 128) {
            stream.Position = length_ptr_localizations;
            stream.WriteByte((byte)length_localizations);
            stream.Position = length_ptr_localizations + length_localizations + 1;//Interlude into next field
          } else {
            stream.Position = length_ptr_localizations;
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)length_localizations);
            L10NConfig.Serialize(stream, element);
          }
        }
      }
      if (instance.Ivariables != null) {
        // Key 122 = (15 << 3) | 2. Field 15 is the highest id whose key still fits in one byte,
        // and it holds a single message, not a list.
        stream.WriteByte(122);
        long length_ptr_variables = stream.Position;
        stream.WriteByte(0);//Length
        VariableConfig.Serialize(stream, instance.Ivariables);
        long length_variables = stream.Position - length_ptr_variables - 1;
        if (length_variables < 128) {
          stream.Position = length_ptr_variables;
          stream.WriteByte((byte)length_variables);
          stream.Position = length_ptr_variables + length_variables + 1;//Interlude into next field
        } else {
          stream.Position = length_ptr_variables;
          SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)length_variables);
          VariableConfig.Serialize(stream, instance.Ivariables);
        }
      }
      if (instance.Itrait_upgrades != null) {
        foreach (var element in instance.Itrait_upgrades) {
          // The key for field 17 is (17 << 3) | 2 = 138, written as a varint: the low seven bits
          // 10 with the continuation bit set give 138, then 138 >> 7 = 1.
          stream.WriteByte(138);
          stream.WriteByte(1);
          long length_ptr_trait_upgrades = stream.Position;
          stream.WriteByte(0);//Length
          TraitUpgradeConfig.Serialize(stream, element);
          long length_trait_upgrades = stream.Position - length_ptr_trait_upgrades - 1;
          if (length_trait_upgrades < 128) {
            stream.Position = length_ptr_trait_upgrades;
            stream.WriteByte((byte)length_trait_upgrades);
            stream.Position = length_ptr_trait_upgrades + length_trait_upgrades + 1;//Interlude into next field
          } else {
            stream.Position = length_ptr_trait_upgrades;
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)length_trait_upgrades);
            TraitUpgradeConfig.Serialize(stream, element);
          }
        }
      }
      if (instance.Isoul_circles != null) {
        foreach (var element in instance.Isoul_circles) {
          // Field 18: (18 << 3) | 2 = 146. The low seven bits are 18, plus the continuation bit
          // that gives 146, followed by 1.
          stream.WriteByte(146);
          stream.WriteByte(1);
          long length_ptr_soul_circles = stream.Position;
          stream.WriteByte(0);//Length
          SoulCircleConfig.Serialize(stream, element);
          long length_soul_circles = stream.Position - length_ptr_soul_circles - 1;
          if (length_soul_circles < 128) {
            stream.Position = length_ptr_soul_circles;
            stream.WriteByte((byte)length_soul_circles);
            stream.Position = length_ptr_soul_circles + length_soul_circles + 1;//Interlude into next field
          } else {
            stream.Position = length_ptr_soul_circles;
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)length_soul_circles);
            SoulCircleConfig.Serialize(stream, element);
          }
        }
      }
      if (instance.Ishop_coin_items != null) {
        foreach (var element in instance.Ishop_coin_items) {
          // Field 19: (19 << 3) | 2 = 154. The low seven bits are 26, plus the continuation bit
          // that gives 154, followed by 1.
          stream.WriteByte(154);
          stream.WriteByte(1);
          long length_ptr_shop_coin_items = stream.Position;
          stream.WriteByte(0);//Length
          ShopCoinItemConfig.Serialize(stream, element);
          long length_shop_coin_items = stream.Position - length_ptr_shop_coin_items - 1;
          if (length_shop_coin_items < 128) {
            stream.Position = length_ptr_shop_coin_items;
            stream.WriteByte((byte)length_shop_coin_items);
            stream.Position = length_ptr_shop_coin_items + length_shop_coin_items + 1;//Interlude into next field
          } else {
            stream.Position = length_ptr_shop_coin_items;
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)length_shop_coin_items);
            ShopCoinItemConfig.Serialize(stream, element);
          }
        }
      }
    }
    
    /// <summary>
    /// Written before all other fields because its id, 1, is the lowest.
    /// </summary>
    public string hash { get; set; }
    
    public System.Collections.Generic.List<PlayerLevelConfig> levels { get; set; }
    /// <summary>
    /// Returns a fresh array on each call. Changes to the list after the call do not show in the
    /// returned sequence, and the sequence cannot be used to change the list. The other I-prefixed
    /// list getters work the same way.
    /// </summary>
    public System.Collections.Generic.IEnumerable<IPlayerLevelConfig> Ilevels {
      get { return levels == null ? null : levels.ToArray(); }
    }
    
    public System.Collections.Generic.List<HeroConfig> heros { get; set; }
    public System.Collections.Generic.IEnumerable<IHeroConfig> Iheros {
      get { return heros == null ? null : heros.ToArray(); }
    }
    
    public System.Collections.Generic.List<ItemConfig> items { get; set; }
    public System.Collections.Generic.IEnumerable<IItemConfig> Iitems {
      get { return items == null ? null : items.ToArray(); }
    }
    
    public System.Collections.Generic.List<MonsterConfig> monsters { get; set; }
    public System.Collections.Generic.IEnumerable<IMonsterConfig> Imonsters {
      get { return monsters == null ? null : monsters.ToArray(); }
    }
    
    public System.Collections.Generic.List<L10NConfig> localizations { get; set; }
    public System.Collections.Generic.IEnumerable<IL10NConfig> Ilocalizations {
      get { return localizations == null ? null : localizations.ToArray(); }
    }
    
    public VariableConfig variables { get; set; }
    /// <summary>
    /// Returns the same object as variables, not a copy.
    /// </summary>
    public IVariableConfig Ivariables {
      get { return variables; }
    }
    
    public System.Collections.Generic.List<TraitUpgradeConfig> trait_upgrades { get; set; }
    public System.Collections.Generic.IEnumerable<ITraitUpgradeConfig> Itrait_upgrades {
      get { return trait_upgrades == null ? null : trait_upgrades.ToArray(); }
    }
    
    public System.Collections.Generic.List<SoulCircleConfig> soul_circles { get; set; }
    public System.Collections.Generic.IEnumerable<ISoulCircleConfig> Isoul_circles {
      get { return soul_circles == null ? null : soul_circles.ToArray(); }
    }
    
    public System.Collections.Generic.List<ShopCoinItemConfig> shop_coin_items { get; set; }
    public System.Collections.Generic.IEnumerable<IShopCoinItemConfig> Ishop_coin_items {
      get { return shop_coin_items == null ? null : shop_coin_items.ToArray(); }
    }
    
    /// <summary>
    /// These wrappers each create a new instance, so the lists start empty and every element read
    /// is the only content.
    /// </summary>
    public static GameConfig Deserialize(System.IO.Stream stream) {
      GameConfig instance = new GameConfig();
      Deserialize(stream, instance);
      return instance;
    }
    
    public static GameConfig DeserializeLengthDelimited(System.IO.Stream stream) {
      GameConfig instance = new GameConfig();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }
    
    public static GameConfig DeserializeLength(System.IO.Stream stream, int length) {
      GameConfig instance = new GameConfig();
      DeserializeLength(stream, length, instance);
      return instance;
    }
    
    /// <summary>
    /// The using statement without braces covers only the following Deserialize call, which
    /// disposes the MemoryStream after parsing the whole buffer.
    /// </summary>
    public static GameConfig Deserialize(byte[] buffer) {
      GameConfig instance = new GameConfig();
      using (System.IO.MemoryStream ms = new System.IO.MemoryStream(buffer))
      Deserialize(ms, instance);
      return instance;
    }
    
    public static GameConfig Deserialize(byte[] buffer, GameConfig instance) {
      using (System.IO.MemoryStream ms = new System.IO.MemoryStream(buffer))
      Deserialize(ms, instance);
      return instance;
    }
    
    /// <summary>
    /// Fills an existing instance, reading until the stream ends. Lists already present are kept
    /// and new elements are appended to them. Scalar and nested fields are overwritten or merged.
    /// </summary>
    public static GameConfig Deserialize(System.IO.Stream stream, GameConfig instance) {
      // Every list is created before the loop because the cases below call Add without a null
      // check.
      if (instance.levels == null)
        instance.levels = new System.Collections.Generic.List<PlayerLevelConfig>();
      if (instance.heros == null)
        instance.heros = new System.Collections.Generic.List<HeroConfig>();
      if (instance.items == null)
        instance.items = new System.Collections.Generic.List<ItemConfig>();
      if (instance.monsters == null)
        instance.monsters = new System.Collections.Generic.List<MonsterConfig>();
      if (instance.localizations == null)
        instance.localizations = new System.Collections.Generic.List<L10NConfig>();
      if (instance.trait_upgrades == null)
        instance.trait_upgrades = new System.Collections.Generic.List<TraitUpgradeConfig>();
      if (instance.soul_circles == null)
        instance.soul_circles = new System.Collections.Generic.List<SoulCircleConfig>();
      if (instance.shop_coin_items == null)
        instance.shop_coin_items = new System.Collections.Generic.List<ShopCoinItemConfig>();
      while (true) {
        int keyByte = stream.ReadByte();
        if (keyByte == -1) {
          break;
        }
        switch (keyByte) {
          
          case 10:
            // If field 1 appears more than once, the last hash read replaces earlier ones.
            instance.hash = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
            
          case 82:
            // Each key-82 entry is one length-prefixed level, appended in stream order.
            instance.levels.Add(PlayerLevelConfig.DeserializeLengthDelimited(stream));
            continue;
            
          case 90:
            instance.heros.Add(HeroConfig.DeserializeLengthDelimited(stream));
            continue;
            
          case 98:
            instance.items.Add(ItemConfig.DeserializeLengthDelimited(stream));
            continue;
            
          case 106:
            instance.monsters.Add(MonsterConfig.DeserializeLengthDelimited(stream));
            continue;
            
          case 114:
            instance.localizations.Add(L10NConfig.DeserializeLengthDelimited(stream));
            continue;
            
          case 122:
            // A repeated field 15 is merged into the existing variables object rather than
            // replacing it.
            if (instance.variables == null) {
              instance.variables = VariableConfig.DeserializeLengthDelimited(stream);
            } else {
              VariableConfig.DeserializeLengthDelimited(stream, instance.variables);
            }
            continue;
        }
        
        // Two-byte keys for fields 17–19 arrive here. ReadKey completes the varint from the first
        // byte already read. Example: bytes 138, 1 decode to 138, which is field 17 with wire type
        // 2.
        var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
        uint field = key.Field;
        if (field == 0)
          throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
        switch (field) {
          // An element is added only when the key's wire type is length-delimited, matching what
          // Serialize writes for this field.
          case trait_upgradesFieldID:
            if (key.WireType == SilentOrbit.ProtocolBuffers.Wire.LengthDelimited) {
              instance.trait_upgrades.Add(TraitUpgradeConfig.DeserializeLengthDelimited(stream));
            }
            continue;
          case soul_circlesFieldID:
            if (key.WireType == SilentOrbit.ProtocolBuffers.Wire.LengthDelimited) {
              instance.soul_circles.Add(SoulCircleConfig.DeserializeLengthDelimited(stream));
            }
            continue;
          case shop_coin_itemsFieldID:
            if (key.WireType == SilentOrbit.ProtocolBuffers.Wire.LengthDelimited) {
              instance.shop_coin_items.Add(ShopCoinItemConfig.DeserializeLengthDelimited(stream));
            }
            continue;
        }
        // Any other field id is skipped by its wire type, so data written with extra fields can
        // still be read.
        SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
      }
      return instance;
    }
    
    /// <summary>
    /// Same parsing as the whole-stream variant, limited to a varint length prefix read from the
    /// stream. It is used when a GameConfig is embedded in a larger stream.
    /// </summary>
    public static GameConfig DeserializeLengthDelimited(System.IO.Stream stream, GameConfig instance) {
      // The lists must exist before the loop, for the same reason as in the whole-stream variant.
      if (instance.levels == null)
        instance.levels = new System.Collections.Generic.List<PlayerLevelConfig>();
      if (instance.heros == null)
        instance.heros = new System.Collections.Generic.List<HeroConfig>();
      if (instance.items == null)
        instance.items = new System.Collections.Generic.List<ItemConfig>();
      if (instance.monsters == null)
        instance.monsters = new System.Collections.Generic.List<MonsterConfig>();
      if (instance.localizations == null)
        instance.localizations = new System.Collections.Generic.List<L10NConfig>();
      if (instance.trait_upgrades == null)
        instance.trait_upgrades = new System.Collections.Generic.List<TraitUpgradeConfig>();
      if (instance.soul_circles == null)
        instance.soul_circles = new System.Collections.Generic.List<SoulCircleConfig>();
      if (instance.shop_coin_items == null)
        instance.shop_coin_items = new System.Collections.Generic.List<ShopCoinItemConfig>();
      // The prefix is read only after the lists are prepared, so the loop bound starts right after
      // the prefix bytes.
      long length = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
      long startPos = stream.Position;
      // Nested elements read their own length prefixes, so a single element can move the position
      // well past startPos within one iteration.
      while (stream.Position < startPos + length) {
        int keyByte = stream.ReadByte();
        if (keyByte == -1) {
          // The stream ended before the declared length was consumed, which means the data is cut
          // short.
          throw new System.IO.EndOfStreamException();
        }
        switch (keyByte) {
          
          case 10:
            // Last occurrence wins, as in the whole-stream variant.
            instance.hash = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
            
          case 82:
            instance.levels.Add(PlayerLevelConfig.DeserializeLengthDelimited(stream));
            continue;
            
          case 90:
            instance.heros.Add(HeroConfig.DeserializeLengthDelimited(stream));
            continue;
            
          case 98:
            instance.items.Add(ItemConfig.DeserializeLengthDelimited(stream));
            continue;
            
          case 106:
            instance.monsters.Add(MonsterConfig.DeserializeLengthDelimited(stream));
            continue;
            
          case 114:
            instance.localizations.Add(L10NConfig.DeserializeLengthDelimited(stream));
            continue;
            
          case 122:
            if (instance.variables == null) {
              // A repeated variables entry is merged into the same object here too.
              instance.variables = VariableConfig.DeserializeLengthDelimited(stream);
            } else {
              VariableConfig.DeserializeLengthDelimited(stream, instance.variables);
            }
            continue;
        }
        
        // Decodes the multi-byte keys that the single-byte switch cannot match.
        var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
        uint field = key.Field;
        if (field == 0)
          throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
        switch (field) {
          // Fields 17–19 are matched by the id constants rather than by key bytes, because their
          // keys are two bytes long.
          case trait_upgradesFieldID:
            if (key.WireType == SilentOrbit.ProtocolBuffers.Wire.LengthDelimited) {
              instance.trait_upgrades.Add(TraitUpgradeConfig.DeserializeLengthDelimited(stream));
            }
            continue;
          case soul_circlesFieldID:
            if (key.WireType == SilentOrbit.ProtocolBuffers.Wire.LengthDelimited) {
              instance.soul_circles.Add(SoulCircleConfig.DeserializeLengthDelimited(stream));
            }
            continue;
          case shop_coin_itemsFieldID:
            if (key.WireType == SilentOrbit.ProtocolBuffers.Wire.LengthDelimited) {
              instance.shop_coin_items.Add(ShopCoinItemConfig.DeserializeLengthDelimited(stream));
            }
            continue;
        }
        // Unknown fields are skipped without leaving the declared range.
        SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
      }
      
      // Example: with length 50 starting at 100, the loop must end exactly at 150. A nested
      // element that ends at 153 raises this error instead of being accepted.
      if (stream.Position != startPos + length) {
        throw new System.InvalidOperationException("Read past max limit");
      }
      
      return instance;
    }
    
    /// <summary>
    /// Parses exactly length bytes from the current position, with no prefix read. The caller must
    /// already know the message size, for example from a prefix it has consumed itself.
    /// </summary>
    public static GameConfig DeserializeLength(System.IO.Stream stream, int length, GameConfig instance) {
      // Missing lists are created first, the same as in the other two variants.
      if (instance.levels == null)
        instance.levels = new System.Collections.Generic.List<PlayerLevelConfig>();
      if (instance.heros == null)
        instance.heros = new System.Collections.Generic.List<HeroConfig>();
      if (instance.items == null)
        instance.items = new System.Collections.Generic.List<ItemConfig>();
      if (instance.monsters == null)
        instance.monsters = new System.Collections.Generic.List<MonsterConfig>();
      if (instance.localizations == null)
        instance.localizations = new System.Collections.Generic.List<L10NConfig>();
      if (instance.trait_upgrades == null)
        instance.trait_upgrades = new System.Collections.Generic.List<TraitUpgradeConfig>();
      if (instance.soul_circles == null)
        instance.soul_circles = new System.Collections.Generic.List<SoulCircleConfig>();
      if (instance.shop_coin_items == null)
        instance.shop_coin_items = new System.Collections.Generic.List<ShopCoinItemConfig>();
      // The start position is taken after list setup, so the length counts only message bytes.
      long startPos = stream.Position;
      while (stream.Position < startPos + length) {
        int keyByte = stream.ReadByte();
        if (keyByte == -1) {
          // A stream ending inside the given length is treated as truncated data.
          throw new System.IO.EndOfStreamException();
        }
        switch (keyByte) {
          
          case 10:
            instance.hash = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
            
          case 82:
            instance.levels.Add(PlayerLevelConfig.DeserializeLengthDelimited(stream));
            continue;
            
          case 90:
            instance.heros.Add(HeroConfig.DeserializeLengthDelimited(stream));
            continue;
            
          case 98:
            instance.items.Add(ItemConfig.DeserializeLengthDelimited(stream));
            continue;
            
          case 106:
            instance.monsters.Add(MonsterConfig.DeserializeLengthDelimited(stream));
            continue;
            
          case 114:
            instance.localizations.Add(L10NConfig.DeserializeLengthDelimited(stream));
            continue;
            
          case 122:
            if (instance.variables == null) {
              instance.variables = VariableConfig.DeserializeLengthDelimited(stream);
            } else {
              VariableConfig.DeserializeLengthDelimited(stream, instance.variables);
            }
            continue;
        }
        
        // Keys for fields 17–19 and unknown fields are decoded here.
        var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
        uint field = key.Field;
        if (field == 0)
          throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
        switch (field) {
          case trait_upgradesFieldID:
            if (key.WireType == SilentOrbit.ProtocolBuffers.Wire.LengthDelimited) {
              instance.trait_upgrades.Add(TraitUpgradeConfig.DeserializeLengthDelimited(stream));
            }
            continue;
          case soul_circlesFieldID:
            if (key.WireType == SilentOrbit.ProtocolBuffers.Wire.LengthDelimited) {
              instance.soul_circles.Add(SoulCircleConfig.DeserializeLengthDelimited(stream));
            }
            continue;
          case shop_coin_itemsFieldID:
            if (key.WireType == SilentOrbit.ProtocolBuffers.Wire.LengthDelimited) {
              instance.shop_coin_items.Add(ShopCoinItemConfig.DeserializeLengthDelimited(stream));
            }
            continue;
        }
        // Unknown fields are skipped by their wire type, staying within the length.
        SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
      }
      
      // The parse must end exactly at startPos + length. Stopping past that point means an element
      // crossed the caller's boundary.
      if (stream.Position != startPos + length) {
        throw new System.InvalidOperationException("Read past max limit");
      }
      
      return instance;
    }
  }
  
}
