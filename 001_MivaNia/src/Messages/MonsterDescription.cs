/*
 * Encodes and decodes a monster's stage description in the protocol buffer wire format with the
 * SilentOrbit ProtocolBuffers helpers. The message holds an optional position, a race id, a
 * repeated list of loot item ids and a drop_weapons flag. Serialize writes them in field order and
 * patches the position's length prefix in place, so it needs a seekable stream. The three decode
 * loops differ only in where they stop: at the end of the stream, at a varint length prefix, or at
 * a caller-given length. Each loop first makes sure loot_items is a list, so after any decode that
 * list is non-null and read items are appended to it.
 */
#pragma warning disable 1591, 0612, 3021

#region Designer generated code

using pb = global::SilentOrbit.ProtocolBuffers;
using System.Collections.Generic;

namespace MivaNia.Messages {
  [global::System.Serializable]
  public class MonsterDescription : IMonsterDescription {
    public MonsterDescription() {}

    public static void Serialize(global::System.IO.Stream stream, IMonsterDescription instance) {
      if(instance.Iposition != null)
      {
        stream.WriteByte(0x0a);
        long pbLengthPosition_position = stream.Position;
        stream.WriteByte(0);
        global::MivaNia.Messages.StagePosition.Serialize(stream, instance.Iposition);
        long pbEndPosition_position = stream.Position;
        // This is the size of the nested position bytes without the placeholder. Under 128 it fits
        // the placeholder; otherwise the body is rewritten after a longer prefix.
        uint pbLength_position = (uint)(pbEndPosition_position - pbLengthPosition_position - 1);
        if (pbLength_position < 0x80)
        {
          // Length fits in the one-byte placeholder
          stream.Position = pbLengthPosition_position;
          stream.WriteByte((byte)pbLength_position);
          stream.Position = pbEndPosition_position;
        }
        else
        {
          // Write the full length and serialize the message again after it
          stream.Position = pbLengthPosition_position;
          // A length of 128 or more takes two or more varint bytes, so the earlier copy is shifted
          // and must be written again; e.g. 300 encodes as 0xAC 0x02.
          pb::ProtocolParser.WriteUInt32(stream, pbLength_position);
          global::MivaNia.Messages.StagePosition.Serialize(stream, instance.Iposition);
        }
      }
      if(instance.race_id != null)
      {
        stream.WriteByte(0x12);
        pb::ProtocolParser.WriteStringX(stream, instance.race_id);
      }
      // Each loot id is written as its own tagged string (0x1a is field 3, wire type 2), so three
      // ids give three 0x1a entries. A null list writes nothing, and so does an empty one.
      if(instance.Iloot_items != null)
      {
        foreach(var local_loot_items_item in instance.Iloot_items)
        {
          stream.WriteByte(0x1a);
          pb::ProtocolParser.WriteStringX(stream, local_loot_items_item);
        }
      }
      // The flag is always written, false included, as tag 0x20 (field 4, varint).
      stream.WriteByte(0x20);
      pb::ProtocolParser.WriteBool(stream, instance.drop_weapons);
    }

    #region Implement interface IMonsterDescription
    public StagePosition position { get; set; }
    public IStagePosition Iposition { get { return position; } }

    public string race_id { get; set; }

    public List<string> loot_items { get; set; }
    /// <summary>
    /// Returns a copy made by ToArray, so Serialize iterates a snapshot and callers cannot change
    /// loot_items through this view; a null list stays null.
    /// </summary>
    public IEnumerable<string> Iloot_items { get { return loot_items == null ? null : loot_items.ToArray(); } }

    public bool drop_weapons { get; set; }
    #endregion


    /// <summary>
    /// IDs relate to tags as id * 8 + wire type: loot_items gives 3 * 8 + 2 = 26, and drop_weapons
    /// gives 4 * 8 + 0 = 32.
    /// </summary>
    public const int positionFieldID = 1;
    public const int race_idFieldID = 2;
    public const int loot_itemsFieldID = 3;
    public const int drop_weaponsFieldID = 4;
    
    public static MonsterDescription Deserialize(global::System.IO.Stream stream)
    {
      var instance = new MonsterDescription();
      Deserialize(stream, instance);
      return instance;
    }

    public static MonsterDescription DeserializeLengthDelimited(global::System.IO.Stream stream)
    {
      MonsterDescription instance = new MonsterDescription();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    public static MonsterDescription DeserializeLength(global::System.IO.Stream stream, int length)
    {
      MonsterDescription instance = new MonsterDescription();
      DeserializeLength(stream, length, instance);
      return instance;
    }

    public static MonsterDescription Deserialize(byte[] buffer)
    {
      var instance = new MonsterDescription();
      using (var ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Decodes into an existing instance; loot ids in the buffer are appended to any ids already in
    /// the list instead of replacing them.
    /// </summary>
    public static MonsterDescription Deserialize(byte[] buffer, MonsterDescription instance)
    {
      using (var ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    public static MonsterDescription Deserialize(global::System.IO.Stream stream, MonsterDescription instance)
    {
      // Guarantees a list to append to. A message with no loot entries therefore decodes to an
      // empty list, not null, so a null list does not survive a round trip.
      if (instance.loot_items == null) {
        instance.loot_items = new List<string>();
      }
      while(true)
      {
        // Stops at the end of the stream; this overload assumes the message runs to the end.
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          break;
        switch (keyByte)
        {
          case 10:
            // A second position entry merges into the first object instead of replacing it.
            if(instance.position == null)
              instance.position = global::MivaNia.Messages.StagePosition.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.StagePosition.DeserializeLengthDelimited(stream, instance.position);
            continue;
          case 18:
            instance.race_id = pb::ProtocolParser.ReadString(stream);
            continue;
          case 26:
            // Repeated field: every occurrence is appended in stream order, so duplicates are
            // kept.
            instance.loot_items.Add(pb::ProtocolParser.ReadString(stream));
            continue;
          case 32:
            // The last value read wins for the flag, as it does for race_id.
            instance.drop_weapons = pb::ProtocolParser.ReadBool(stream);
            continue;
        }
        // Tags other than the four known single bytes are decoded in full and their values
        // skipped, so fields this class lacks do not stop decoding.
        var key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
        uint field = key.Field;
        // Field number 0 is never valid in the format, so the stream is treated as corrupt.
        if (field == 0)
          throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
        pb::ProtocolParser.SkipKey(stream, key);
      }
      return instance;
    }

    public static MonsterDescription DeserializeLengthDelimited(global::System.IO.Stream stream, MonsterDescription instance)
    {
      if (instance.loot_items == null) {
        instance.loot_items = new List<string>();
      }
      // Reads the body size and turns it into an absolute end position.
      long limit = pb::ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;

      while (true)
      {
        if (stream.Position >= limit)
        {
          // Stopping exactly on the limit ends the message; being past it means the last field
          // overran the stated length.
          if (stream.Position == limit)
            break;
          else
            throw new global::System.InvalidOperationException("Read past max limit");
        }
        int keyByte = stream.ReadByte();
        // Here, reaching the end of the stream before the limit is an error, not a normal end.
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();
        switch (keyByte)
        {
          case 10:
            if(instance.position == null)
              instance.position = global::MivaNia.Messages.StagePosition.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.StagePosition.DeserializeLengthDelimited(stream, instance.position);
            continue;
          case 18:
            instance.race_id = pb::ProtocolParser.ReadString(stream);
            continue;
          case 26:
            instance.loot_items.Add(pb::ProtocolParser.ReadString(stream));
            continue;
          case 32:
            instance.drop_weapons = pb::ProtocolParser.ReadBool(stream);
            continue;
        }
        var key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
        uint field = key.Field;
        if (field == 0)
          throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
        pb::ProtocolParser.SkipKey(stream, key);
      }
      return instance;
    }

    public static MonsterDescription DeserializeLength(global::System.IO.Stream stream, int length, MonsterDescription instance)
    {
      if (instance.loot_items == null) {
        instance.loot_items = new List<string>();
      }
      // The caller gives the length, so no prefix is read; otherwise this matches the
      // length-delimited loop.
      long limit = stream.Position + length;

      while (true)
      {
        if (stream.Position >= limit)
        {
          if (stream.Position == limit)
            break;
          else
            throw new global::System.InvalidOperationException("Read past max limit");
        }
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();
        switch (keyByte)
        {
          case 10:
            if(instance.position == null)
              instance.position = global::MivaNia.Messages.StagePosition.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.StagePosition.DeserializeLengthDelimited(stream, instance.position);
            continue;
          case 18:
            instance.race_id = pb::ProtocolParser.ReadString(stream);
            continue;
          case 26:
            instance.loot_items.Add(pb::ProtocolParser.ReadString(stream));
            continue;
          case 32:
            instance.drop_weapons = pb::ProtocolParser.ReadBool(stream);
            continue;
        }
        var key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
        uint field = key.Field;
        if (field == 0)
          throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
        pb::ProtocolParser.SkipKey(stream, key);
      }
      return instance;
    }
  }
}
#endregion
