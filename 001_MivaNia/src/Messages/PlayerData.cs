/*
 * Converts player records to and from the protocol buffers wire format with the
 * SilentOrbit.ProtocolBuffers ProtocolParser helpers. Serialize reads an IPlayerData and writes
 * each field's key bytes and value in ascending field-number order. Nested messages go through
 * WriteLengthDelimited, which writes a length prefix in front of the body after the body is
 * written. Every Deserialize overload creates or takes a PlayerData, makes sure its six lists
 * exist, then passes each key byte to ReadField until the stream ends or a byte limit is reached.
 * ReadField assigns scalars and strings, appends repeated entries and merges nested messages into
 * objects already present.
 */
namespace MivaNia.Messages
{
  [global::System.Serializable]
  public class PlayerData : IPlayerData
  {
    /// <summary>
    /// These are the schema's field numbers. ReadField matches fields 16 and up against these
    /// constants after decoding the full key; fields 1 to 15 are matched by their single key byte
    /// instead.
    /// </summary>
    public const int idFieldID = 1;
    public const int nameFieldID = 2;
    public const int created_atFieldID = 3;
    public const int last_login_atFieldID = 4;
    public const int goldFieldID = 8;
    public const int gemsFieldID = 9;
    public const int livesFieldID = 10;
    public const int next_life_atFieldID = 11;
    public const int hero_progressFieldID = 12;
    public const int world_progressFieldID = 13;
    public const int ghost_atFieldID = 14;
    public const int last_selected_heroFieldID = 15;
    public const int crownsFieldID = 16;
    public const int statsFieldID = 20;
    public const int completed_tutorialsFieldID = 30;
    public const int socialFieldID = 40;
    public const int locationFieldID = 50;
    public const int last_energy_donation_atFieldID = 60;
    public const int dungeons_before_next_chestFieldID = 61;
    public const int soul_circlesFieldID = 70;
    public const int unlocked_achievementsFieldID = 80;
    public const int shop_itemsFieldID = 90;
    public const int seen_itemsFieldID = 91;
    public const int last_device_idFieldID = 200;
    public const int last_device_modelFieldID = 201;

    /// <summary>
    /// Leaves every list and nested message null. The Deserialize overloads create the lists
    /// through InitializeLists, and Serialize skips any that are null.
    /// </summary>
    public PlayerData() {
      
    }

    /// <summary>
    /// The stream must support reading and setting Position, because WriteLengthDelimited moves
    /// back to write each nested length prefix.
    /// </summary>
    public static void Serialize(global::System.IO.Stream stream, IPlayerData instance) {
      // id is the only field that must be set. The check runs before any byte is written, so a
      // null id throws with nothing yet added to the stream.
      if (instance.id == null) {
        throw new global::System.ArgumentNullException("id", "Required by proto specification.");
      }
      // A key byte is (field number << 3) | wire type. So 10 is field 1 with wire type 2
      // (length-delimited), and 24 further down is field 3 with wire type 0 (varint).
      stream.WriteByte(10);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.id);
      if (instance.name != null) {
        stream.WriteByte(18);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.name);
      }
      stream.WriteByte(24);
      // Numeric fields are written every time, even when zero. Signed values are cast to ulong, so
      // a negative number sign-extends into a ten-byte varint; the (long) and (int) casts in
      // ReadField turn it back into the same value.
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.created_at);
      stream.WriteByte(32);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.last_login_at);
      stream.WriteByte(64);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.gold);
      stream.WriteByte(72);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.gems);
      stream.WriteByte(80);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.lives);
      stream.WriteByte(88);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.next_life_at);
      // The I-prefixed getter returns an array copy or null. A null or empty list writes nothing,
      // and each element gets its own key and length prefix rather than being packed.
      if (instance.Ihero_progress != null) {
        foreach (IHeroProgress hero in instance.Ihero_progress) {
          // 98 is 12 * 8 + 2, which is field 12, length-delimited.
          stream.WriteByte(98);
          // For bodies of 128 bytes or more, WriteLengthDelimited invokes this lambda twice, so
          // HeroProgress.Serialize has to emit identical bytes on both calls.
          WriteLengthDelimited(stream, () => HeroProgress.Serialize(stream, hero));
        }
      }
      if (instance.Iworld_progress != null) {
        foreach (IWorldMapDungeon dungeon in instance.Iworld_progress) {
          stream.WriteByte(106);
          WriteLengthDelimited(stream, () => WorldMapDungeon.Serialize(stream, dungeon));
        }
      }
      stream.WriteByte(112);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.ghost_at);
      if (instance.last_selected_hero != null) {
        stream.WriteByte(122);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.last_selected_hero);
      }
      // Fields above 15 need a two-byte varint key: 128 then 1 decodes as 0 + 1 * 128 = 128, which
      // is field 16, wire type 0.
      stream.WriteByte(128);
      stream.WriteByte(1);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.crowns);
      if (instance.Istats != null) {
        // 162 then 1 decodes as 34 + 128 = 162, which is field 20, length-delimited.
        stream.WriteByte(162);
        stream.WriteByte(1);
        WriteLengthDelimited(stream, () => PlayerStats.Serialize(stream, instance.Istats));
      }
      stream.WriteByte(240);
      stream.WriteByte(1);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.completed_tutorials);
      if (instance.Isocial != null) {
        // 194 then 2 decodes as 66 + 2 * 128 = 322, which is field 40, length-delimited.
        stream.WriteByte(194);
        stream.WriteByte(2);
        WriteLengthDelimited(stream, () => SocialNetworkInfo.Serialize(stream, instance.Isocial));
      }
      if (instance.Ilocation != null) {
        stream.WriteByte(146);
        stream.WriteByte(3);
        WriteLengthDelimited(stream, () => PlayerLocationData.Serialize(stream, instance.Ilocation));
      }
      stream.WriteByte(224);
      stream.WriteByte(3);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.last_energy_donation_at);
      stream.WriteByte(232);
      stream.WriteByte(3);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.dungeons_before_next_chest);
      if (instance.Isoul_circles != null) {
        foreach (ISoulCircleData circle in instance.Isoul_circles) {
          // Every soul circle repeats the full two-byte key before its own length-prefixed body.
          stream.WriteByte(178);
          stream.WriteByte(4);
          WriteLengthDelimited(stream, () => SoulCircleData.Serialize(stream, circle));
        }
      }
      if (instance.Iunlocked_achievements != null) {
        foreach (string achievement in instance.Iunlocked_achievements) {
          stream.WriteByte(130);
          stream.WriteByte(5);
          global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, achievement);
        }
      }
      if (instance.Ishop_items != null) {
        foreach (IShopItem item in instance.Ishop_items) {
          stream.WriteByte(210);
          stream.WriteByte(5);
          WriteLengthDelimited(stream, () => ShopItem.Serialize(stream, item));
        }
      }
      if (instance.Iseen_items != null) {
        foreach (string seenItem in instance.Iseen_items) {
          stream.WriteByte(218);
          stream.WriteByte(5);
          global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, seenItem);
        }
      }
      if (instance.last_device_id != null) {
        // 194 then 12 decodes as 66 + 12 * 128 = 1602, which is field 200, length-delimited.
        stream.WriteByte(194);
        stream.WriteByte(12);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.last_device_id);
      }
      if (instance.last_device_model != null) {
        stream.WriteByte(202);
        stream.WriteByte(12);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.last_device_model);
      }
    }
    
    public string id { get;set; }
    
    public string name { get;set; }
    
    public long created_at { get;set; }
    
    public long last_login_at { get;set; }
    
    public int gold { get;set; }
    
    public int gems { get;set; }
    
    public int lives { get;set; }
    
    public int next_life_at { get;set; }
    
    public global::System.Collections.Generic.List<HeroProgress> hero_progress {get; set;}
    /// <summary>
    /// List.ToArray gives Serialize a snapshot of the list, so changes to hero_progress after the
    /// call do not alter what is iterated. Null stays null so that Serialize can skip the field.
    /// </summary>
    public global::System.Collections.Generic.IEnumerable<IHeroProgress> Ihero_progress { get {return hero_progress == null ? null : hero_progress.ToArray();} }
            
    public global::System.Collections.Generic.List<WorldMapDungeon> world_progress {get; set;}
    public global::System.Collections.Generic.IEnumerable<IWorldMapDungeon> Iworld_progress { get {return world_progress == null ? null : world_progress.ToArray();} }
            
    public int ghost_at { get;set; }
    
    public string last_selected_hero { get;set; }
    
    public int crowns { get;set; }
    
    public PlayerStats stats { get; set; }
    /// <summary>
    /// Returns the stats object itself, typed as the interface that Serialize reads.
    /// </summary>
    public IPlayerStats Istats { get { return stats; } }
            
    public int completed_tutorials { get;set; }
    
    public SocialNetworkInfo social { get; set; }
    public ISocialNetworkInfo Isocial { get { return social; } }
            
    public PlayerLocationData location { get; set; }
    public IPlayerLocationData Ilocation { get { return location; } }
            
    public long last_energy_donation_at { get;set; }
    
    public int dungeons_before_next_chest { get;set; }
    
    public global::System.Collections.Generic.List<SoulCircleData> soul_circles {get; set;}
    public global::System.Collections.Generic.IEnumerable<ISoulCircleData> Isoul_circles { get {return soul_circles == null ? null : soul_circles.ToArray();} }
            
    public global::System.Collections.Generic.List<string> unlocked_achievements {get; set;}
    /// <summary>
    /// Strings need no wrapper type, but the array copy still separates Serialize's iteration from
    /// the live list.
    /// </summary>
    public global::System.Collections.Generic.IEnumerable<string> Iunlocked_achievements { get {return unlocked_achievements == null ? null : unlocked_achievements.ToArray();} }
            
    public global::System.Collections.Generic.List<ShopItem> shop_items {get; set;}
    public global::System.Collections.Generic.IEnumerable<IShopItem> Ishop_items { get {return shop_items == null ? null : shop_items.ToArray();} }
            
    public global::System.Collections.Generic.List<string> seen_items {get; set;}
    public global::System.Collections.Generic.IEnumerable<string> Iseen_items { get {return seen_items == null ? null : seen_items.ToArray();} }
            
    public string last_device_id { get;set; }
    
    public string last_device_model { get;set; }

    /// <summary>
    /// Reads until the stream ends, so any bytes after this message are parsed as more fields of
    /// the same record.
    /// </summary>
    public static PlayerData Deserialize(global::System.IO.Stream stream) {
      PlayerData result = new PlayerData();
      Deserialize(stream, result);
      return result;
    }

    /// <summary>
    /// Expects a varint length prefix and stops exactly at the end of the message. This lets
    /// several messages sit back to back in one stream.
    /// </summary>
    public static PlayerData DeserializeLengthDelimited(global::System.IO.Stream stream) {
      PlayerData result = new PlayerData();
      DeserializeLengthDelimited(stream, result);
      return result;
    }

    /// <summary>
    /// For callers that have already read the length themselves. length counts bytes from the
    /// current Position.
    /// </summary>
    public static PlayerData DeserializeLength(global::System.IO.Stream stream, int length) {
      PlayerData result = new PlayerData();
      DeserializeLength(stream, length, result);
      return result;
    }

    /// <summary>
    /// Treats the whole buffer as one message.
    /// </summary>
    public static PlayerData Deserialize(byte[] buffer) {
      PlayerData result = new PlayerData();
      using (global::System.IO.MemoryStream memory = new global::System.IO.MemoryStream(buffer)) {
        Deserialize(memory, result);
      }
      return result;
    }

    /// <summary>
    /// Fields found in buffer replace or append to the ones in instance. Fields not found keep the
    /// values they already had.
    /// </summary>
    public static PlayerData Deserialize(byte[] buffer, PlayerData instance) {
      using (global::System.IO.MemoryStream memory = new global::System.IO.MemoryStream(buffer)) {
        Deserialize(memory, instance);
      }
      return instance;
    }

    /// <summary>
    /// This merges rather than resets. Scalars and strings are replaced, repeated entries are
    /// appended to lists already there, and stats, social and location are merged into existing
    /// objects.
    /// </summary>
    public static PlayerData Deserialize(global::System.IO.Stream stream, PlayerData instance) {
      InitializeLists(instance);
      while (true) {
        int keyByte = stream.ReadByte();
        // An end of stream that comes before a key byte is the normal end of an undelimited
        // message.
        if (keyByte == -1) {
          break;
        }
        ReadField(stream, keyByte, instance);
      }
      return instance;
    }

    public static PlayerData DeserializeLengthDelimited(global::System.IO.Stream stream, PlayerData instance) {
      InitializeLists(instance);
      // Example: a two-byte prefix encoding 300, read from Position 0, leaves Position at 2 and
      // gives a limit of 302.
      long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      ReadUntil(stream, limit, instance);
      return instance;
    }

    public static PlayerData DeserializeLength(global::System.IO.Stream stream, int length, PlayerData instance) {
      InitializeLists(instance);
      long limit = stream.Position + length;
      ReadUntil(stream, limit, instance);
      return instance;
    }

    private static void WriteLengthDelimited(global::System.IO.Stream stream, global::System.Action writeBody) {
      long lengthPosition = stream.Position;
      // Reserves one byte for the length, which is enough for any body shorter than 128 bytes.
      stream.WriteByte(0);
      writeBody();
      long endPosition = stream.Position;
      // The minus 1 leaves out the reserved byte. Example: reserved byte at 40 and body ending at
      // 46 gives a length of 5.
      uint length = (uint)(endPosition - lengthPosition - 1L);
      // A length under 128 fits in one varint byte. It is patched into the reserved byte, and
      // Position is put back at the end of the body.
      if (length < 128u) {
        stream.Position = lengthPosition;
        stream.WriteByte((byte)length);
        stream.Position = endPosition;
      } else {
        // A longer length needs two or more prefix bytes, which overwrite the start of the body.
        // The body is then written again right after the prefix. The second copy ends at least one
        // byte past the first, so none of the first copy's bytes remain.
        stream.Position = lengthPosition;
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, length);
        writeBody();
      }
    }

    /// <summary>
    /// Only null lists are replaced. Deserializing into an instance that already has lists
    /// therefore appends to their current contents, and the Add calls in ReadField never see a null
    /// list.
    /// </summary>
    private static void InitializeLists(PlayerData instance) {
      if (instance.hero_progress == null) {
        instance.hero_progress = new global::System.Collections.Generic.List<HeroProgress>();
      }
      if (instance.world_progress == null) {
        instance.world_progress = new global::System.Collections.Generic.List<WorldMapDungeon>();
      }
      if (instance.soul_circles == null) {
        instance.soul_circles = new global::System.Collections.Generic.List<SoulCircleData>();
      }
      if (instance.unlocked_achievements == null) {
        instance.unlocked_achievements = new global::System.Collections.Generic.List<string>();
      }
      if (instance.shop_items == null) {
        instance.shop_items = new global::System.Collections.Generic.List<ShopItem>();
      }
      if (instance.seen_items == null) {
        instance.seen_items = new global::System.Collections.Generic.List<string>();
      }
    }

    /// <summary>
    /// Stops only when Position equals limit exactly. Overshooting means a field ran past the
    /// declared length and throws InvalidOperationException; reaching end of stream first throws
    /// EndOfStreamException.
    /// </summary>
    private static void ReadUntil(global::System.IO.Stream stream, long limit, PlayerData instance) {
      while (true) {
        if (stream.Position >= limit) {
          if (stream.Position == limit) {
            break;
          }
          throw new global::System.InvalidOperationException("Read past max limit");
        }
        int keyByte = stream.ReadByte();
        if (keyByte == -1) {
          throw new global::System.IO.EndOfStreamException();
        }
        ReadField(stream, keyByte, instance);
      }
    }

    /// <summary>
    /// The first switch is a fast path. A key for fields 1 to 15 fits in one byte that carries both
    /// the field and the wire type, so matching the byte also confirms the wire type.
    /// </summary>
    private static void ReadField(global::System.IO.Stream stream, int keyByte, PlayerData instance) {
      switch (keyByte) {
        case 10:
          instance.id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
          return;
        case 18:
          instance.name = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
          return;
        case 24:
          // Varints are read as ulong and cast back, which reverses the cast in Serialize.
          instance.created_at = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          return;
        case 32:
          instance.last_login_at = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          return;
        case 64:
          instance.gold = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          return;
        case 72:
          instance.gems = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          return;
        case 80:
          instance.lives = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          return;
        case 88:
          instance.next_life_at = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          return;
        case 98:
          // Each key 98 adds one element, matching Serialize's one key per list entry.
          instance.hero_progress.Add(HeroProgress.DeserializeLengthDelimited(stream));
          return;
        case 106:
          instance.world_progress.Add(WorldMapDungeon.DeserializeLengthDelimited(stream));
          return;
        case 112:
          instance.ghost_at = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          return;
        case 122:
          instance.last_selected_hero = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
          return;
      }

      // Reached for keys longer than one byte and for fields 1 to 15 with an unexpected wire type.
      // ReadKey combines keyByte with any continuation bytes; for example, 240 then 1 gives 112 +
      // 128 = 240, which is field 30 as a varint.
      global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
      bool isVarint = key.WireType == global::SilentOrbit.ProtocolBuffers.Wire.Varint;
      bool isLengthDelimited = key.WireType == global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited;
      switch (key.Field) {
        // Field number 0 is never valid in protocol buffers, so reaching it means the reader is
        // misaligned or the data is corrupt.
        case 0:
          throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
        case crownsFieldID:
          if (isVarint) {
            instance.crowns = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          }
          break;
        case statsFieldID:
          if (isLengthDelimited) {
            // A repeated stats field is merged into the object already present instead of
            // replacing it, so later occurrences add to or overwrite parts of the earlier one.
            if (instance.stats == null) {
              instance.stats = PlayerStats.DeserializeLengthDelimited(stream);
            } else {
              PlayerStats.DeserializeLengthDelimited(stream, instance.stats);
            }
          }
          break;
        case completed_tutorialsFieldID:
          if (isVarint) {
            instance.completed_tutorials = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          }
          break;
        case socialFieldID:
          if (isLengthDelimited) {
            if (instance.social == null) {
              instance.social = SocialNetworkInfo.DeserializeLengthDelimited(stream);
            } else {
              SocialNetworkInfo.DeserializeLengthDelimited(stream, instance.social);
            }
          }
          break;
        case locationFieldID:
          if (isLengthDelimited) {
            if (instance.location == null) {
              instance.location = PlayerLocationData.DeserializeLengthDelimited(stream);
            } else {
              PlayerLocationData.DeserializeLengthDelimited(stream, instance.location);
            }
          }
          break;
        case last_energy_donation_atFieldID:
          if (isVarint) {
            instance.last_energy_donation_at = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          }
          break;
        case dungeons_before_next_chestFieldID:
          if (isVarint) {
            instance.dungeons_before_next_chest = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          }
          break;
        // Soul circles, achievements, shop items and seen items are repeated fields; each
        // occurrence appends exactly one entry.
        case soul_circlesFieldID:
          if (isLengthDelimited) {
            instance.soul_circles.Add(SoulCircleData.DeserializeLengthDelimited(stream));
          }
          break;
        case unlocked_achievementsFieldID:
          if (isLengthDelimited) {
            instance.unlocked_achievements.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
          }
          break;
        case shop_itemsFieldID:
          if (isLengthDelimited) {
            instance.shop_items.Add(ShopItem.DeserializeLengthDelimited(stream));
          }
          break;
        case seen_itemsFieldID:
          if (isLengthDelimited) {
            instance.seen_items.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
          }
          break;
        case last_device_idFieldID:
          if (isLengthDelimited) {
            instance.last_device_id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
          }
          break;
        case last_device_modelFieldID:
          if (isLengthDelimited) {
            instance.last_device_model = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
          }
          break;
        default:
          // Unknown fields are skipped according to their wire type so that the next key is read
          // from the right position. This includes fields 1 to 15 arriving with a wire type the
          // first switch did not match.
          global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
          break;
      }
    }
    
  }
  
}
