/*
 * Encodes and decodes an item's stage description in the protocol buffer wire format through the
 * SilentOrbit ProtocolBuffers helpers. Serialize writes five fields in ID order and puts the
 * nested StagePosition behind a length prefix that it patches in place, so the target stream must
 * support seeking. The Deserialize family fills a new or caller-supplied instance. The plain
 * overloads read to the end of the stream, DeserializeLengthDelimited first reads a varint length,
 * and DeserializeLength takes the length from the caller. All three decode loops are the same
 * apart from where they stop; known one-byte tags are handled directly, and anything else is
 * skipped by key.
 */
#pragma warning disable 1591, 0612, 3021

#region Designer generated code

using pb = global::SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages {
  /// <summary>
  /// The class itself only holds data; every encode and decode step is in the static methods, and
  /// none of them check value ranges.
  /// </summary>
  [global::System.Serializable]
  public class ItemDescription : IItemDescription {
    public ItemDescription() {}

    public static void Serialize(global::System.IO.Stream stream, IItemDescription instance) {
      // Optional fields are emitted only when non-null; 0x0a is field 1 with wire type 2,
      // length-delimited.
      if(instance.Iposition != null)
      {
        stream.WriteByte(0x0a);
        long pbLengthPosition_position = stream.Position;
        // A single placeholder byte is written for the length, because the nested size is only
        // known after the nested message is written.
        stream.WriteByte(0);
        global::MivaNia.Messages.StagePosition.Serialize(stream, instance.Iposition);
        long pbEndPosition_position = stream.Position;
        // This counts the bytes written by the nested message without the placeholder; e.g. a
        // start at 10 and an end at 14 give 14 - 10 - 1 = 3.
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
          // A length of 128 or more needs at least two varint bytes, e.g. 200 is written as 0xC8
          // 0x01, so the first copy starts one byte too early and is overwritten by the second.
          pb::ProtocolParser.WriteUInt32(stream, pbLength_position);
          global::MivaNia.Messages.StagePosition.Serialize(stream, instance.Iposition);
        }
      }
      // A null string is omitted, but an empty string is still written with length zero.
      if(instance.item_id != null)
      {
        stream.WriteByte(0x12);
        pb::ProtocolParser.WriteStringX(stream, instance.item_id);
      }
      // ammo and gold are always written, even when zero.
      stream.WriteByte(0x18);
      // The int is widened to ulong, so -1 becomes 2^64-1 and takes ten varint bytes; reading it
      // back with (int) keeps the low 32 bits and restores -1.
      pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.ammo);
      stream.WriteByte(0x20);
      pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.gold);
      if(instance.prop_reward_item_id != null)
      {
        stream.WriteByte(0x2a);
        pb::ProtocolParser.WriteStringX(stream, instance.prop_reward_item_id);
      }
    }

    #region Implement interface IItemDescription
    public StagePosition position { get; set; }
    /// <summary>
    /// Read-only interface view of position; Serialize reads the position through it.
    /// </summary>
    public IStagePosition Iposition { get { return position; } }

    public string item_id { get; set; }

    public int ammo { get; set; }

    public int gold { get; set; }

    public string prop_reward_item_id { get; set; }
    #endregion


    /// <summary>
    /// Each tag byte is id * 8 + wire type, e.g. item_id gives 2 * 8 + 2 = 18 and gold gives 4 * 8
    /// + 0 = 32. Changing an ID means changing the tag bytes in the methods as well.
    /// </summary>
    public const int positionFieldID = 1;
    public const int item_idFieldID = 2;
    public const int ammoFieldID = 3;
    public const int goldFieldID = 4;
    public const int prop_reward_item_idFieldID = 5;
    
    public static ItemDescription Deserialize(global::System.IO.Stream stream)
    {
      var instance = new ItemDescription();
      Deserialize(stream, instance);
      return instance;
    }

    public static ItemDescription DeserializeLengthDelimited(global::System.IO.Stream stream)
    {
      ItemDescription instance = new ItemDescription();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    public static ItemDescription DeserializeLength(global::System.IO.Stream stream, int length)
    {
      ItemDescription instance = new ItemDescription();
      DeserializeLength(stream, length, instance);
      return instance;
    }

    public static ItemDescription Deserialize(byte[] buffer)
    {
      var instance = new ItemDescription();
      using (var ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Decodes into an existing instance, so fields absent from the buffer keep their previous
    /// values.
    /// </summary>
    public static ItemDescription Deserialize(byte[] buffer, ItemDescription instance)
    {
      using (var ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Reads key bytes until the stream ends; with no length limit, this overload suits a message
    /// that fills the rest of the stream.
    /// </summary>
    public static ItemDescription Deserialize(global::System.IO.Stream stream, ItemDescription instance)
    {
      while(true)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          break;
        switch (keyByte)
        {
          // A repeated position merges into the existing object rather than replacing it; scalar
          // and string fields take the last value read.
          case 10:
            if(instance.position == null)
              instance.position = global::MivaNia.Messages.StagePosition.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.StagePosition.DeserializeLengthDelimited(stream, instance.position);
            continue;
          case 18:
            instance.item_id = pb::ProtocolParser.ReadString(stream);
            continue;
          case 24:
            // Casting back to int keeps only the low 32 bits.
            instance.ammo = (int)pb::ProtocolParser.ReadUInt64(stream);
            continue;
          case 32:
            instance.gold = (int)pb::ProtocolParser.ReadUInt64(stream);
            continue;
          case 42:
            instance.prop_reward_item_id = pb::ProtocolParser.ReadString(stream);
            continue;
        }
        // Any other byte starts a key for an unknown field or a multi-byte tag. ReadKey decodes
        // the key from this byte onward, and SkipKey discards its value, so unknown fields do not
        // stop decoding.
        var key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
        uint field = key.Field;
        // Field 0 is not a valid protobuf field number, so it signals a corrupt stream.
        if (field == 0)
          throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
        pb::ProtocolParser.SkipKey(stream, key);
      }
      return instance;
    }

    public static ItemDescription DeserializeLengthDelimited(global::System.IO.Stream stream, ItemDescription instance)
    {
      // The varint prefix gives the body size; limit is the absolute stream position where the
      // body must end.
      long limit = pb::ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;

      while (true)
      {
        if (stream.Position >= limit)
        {
          // Landing exactly on the limit ends the message; going past it means a field ran over
          // the declared length.
          if (stream.Position == limit)
            break;
          else
            throw new global::System.InvalidOperationException("Read past max limit");
        }
        int keyByte = stream.ReadByte();
        // Unlike the unbounded loop, reaching the end of the stream before the limit is an error
        // here.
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
            instance.item_id = pb::ProtocolParser.ReadString(stream);
            continue;
          case 24:
            instance.ammo = (int)pb::ProtocolParser.ReadUInt64(stream);
            continue;
          case 32:
            instance.gold = (int)pb::ProtocolParser.ReadUInt64(stream);
            continue;
          case 42:
            instance.prop_reward_item_id = pb::ProtocolParser.ReadString(stream);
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

    public static ItemDescription DeserializeLength(global::System.IO.Stream stream, int length, ItemDescription instance)
    {
      // Same as the length-delimited loop, except that the caller supplies the length, so no
      // prefix is read.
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
            instance.item_id = pb::ProtocolParser.ReadString(stream);
            continue;
          case 24:
            instance.ammo = (int)pb::ProtocolParser.ReadUInt64(stream);
            continue;
          case 32:
            instance.gold = (int)pb::ProtocolParser.ReadUInt64(stream);
            continue;
          case 42:
            instance.prop_reward_item_id = pb::ProtocolParser.ReadString(stream);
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
