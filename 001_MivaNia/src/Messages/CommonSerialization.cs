/*
 * Encodes and decodes three small messages (an equipped entry, an item and a two-integer position)
 * in the protocol buffer wire format, writing key bytes by hand and using SilentOrbit's
 * ProtocolParser for varints, strings and unknown-field skipping. SerializableItem embeds a
 * SerializablePosition as a length-delimited nested message: its Serialize backpatches the length,
 * and its readers hand off to SerializablePosition.DeserializeLengthDelimited. Each class exposes
 * several Deserialize entry points that differ only in where the message ends: at end of stream,
 * at a varint length prefix, or at a length the caller passes. The overloads that take an existing
 * instance merge into it, so fields missing from the input keep their earlier values.
 */
namespace MivaNia.Messages
{
  using TorvaRio.Math;
  using SilentOrbit.ProtocolBuffers;
  using System;
  using System.IO;


  /// <summary>
  /// Two fields: Id as field 1, length-delimited, and Ticks as field 2, varint.
  /// </summary>
  [Serializable]
  public class SerializableEquippedItem : ISerializableEquippedItem
  {
    public const int IdFieldID = 1;
    public const int TicksFieldID = 2;
    public SerializableEquippedItem()
    {
    }

    /// <summary>
    /// Id is written only when non-null, with key byte 10 (field 1 shifted left by 3, OR wire type
    /// 2). Ticks is always written with key 16 (field 2, varint), even when it is 0, so the output
    /// is never empty. A negative Ticks is sign-extended by the UInt64 cast and takes a ten-byte
    /// varint.
    /// </summary>
    public static void Serialize(Stream stream, ISerializableEquippedItem instance)
    {
      if(instance.Id != null)
      {
        stream.WriteByte(10);
        ProtocolParser.WriteStringX(stream, instance.Id);
      }
      stream.WriteByte(16);
      ProtocolParser.WriteUInt64(stream, (UInt64)instance.Ticks);
    }

    public string Id { get; set; }

    public int Ticks { get; set; }

    /// <summary>
    /// Consumes the stream up to its end, so the stream must hold exactly this one message.
    /// </summary>
    public static SerializableEquippedItem Deserialize(Stream stream)
    {
      var instance = new SerializableEquippedItem();
      Deserialize(stream, instance);
      return instance;
    }

    public static SerializableEquippedItem DeserializeLengthDelimited(Stream stream)
    {
      SerializableEquippedItem instance = new SerializableEquippedItem();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    public static SerializableEquippedItem DeserializeLength(Stream stream, int length)
    {
      SerializableEquippedItem instance = new SerializableEquippedItem();
      DeserializeLength(stream, length, instance);
      return instance;
    }

    /// <summary>
    /// The whole buffer is treated as one message, and the MemoryStream is disposed once decoding
    /// returns.
    /// </summary>
    public static SerializableEquippedItem Deserialize(byte[] buffer)
    {
      SerializableEquippedItem instance = new SerializableEquippedItem();
      using(var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Decodes into the caller's instance, so any field absent from the buffer keeps the value it
    /// already had.
    /// </summary>
    public static SerializableEquippedItem Deserialize(byte[] buffer, SerializableEquippedItem instance)
    {
      using(var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Known single-byte keys are matched directly. Any other byte starts a key that ReadKey
    /// decodes, possibly over several bytes. Field number 0 is rejected, and other unknown fields
    /// are skipped according to their wire type. The only exit is end of stream, reported as -1.
    /// </summary>
    public static SerializableEquippedItem Deserialize(Stream stream, SerializableEquippedItem instance)
    {
      while (true)
      {
        int keyByte = stream.ReadByte();
        switch (keyByte)
        {
          case -1: //End of stream
            return instance;

          case 10:
            instance.Id = ProtocolParser.ReadString(stream);
            continue;
          case 16:
            // Casting the varint back to int restores negatives: -1 written as 0xFFFFFFFFFFFFFFFF
            // keeps only its low 32 bits in the default unchecked context and reads back as -1.
            instance.Ticks = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          default:
            Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
            switch (key.Field)
            {
              case 0:
                throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
            }
            ProtocolParser.SkipKey(stream, key);
            continue;
        }
      }
    }

    /// <summary>
    /// The varint prefix holds the body length, and adding the current Position turns it into an
    /// absolute end offset. Example: a prefix of 4 read when Position becomes 1 gives an end of 5.
    /// The stream must support Position.
    /// </summary>
    public static SerializableEquippedItem DeserializeLengthDelimited(Stream stream, SerializableEquippedItem instance)
    {
      long length = ProtocolParser.ReadUInt32(stream);
      length += stream.Position;
      while(stream.Position < length)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1) //stream ended without reaching length
          throw new EndOfStreamException();
        switch (keyByte)
        {
          case 10:
            instance.Id = ProtocolParser.ReadString(stream);
            continue;
          case 16:
            instance.Ticks = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          default:
            Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
            switch (key.Field)
            {
              case 0:
                throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
            }
            ProtocolParser.SkipKey(stream, key);
            continue;
        }
      }
      // The loop stops as soon as Position reaches or passes the end. A field whose payload
      // crosses the boundary leaves Position beyond the end, and that case is caught here.
      if(stream.Position != length) //Read passed the message size!
        throw new InvalidOperationException("Read past max limit");
      return instance;
    }

    /// <summary>
    /// Same as the length-delimited reader, but the length comes from the caller and no prefix is
    /// read. A length of 0 returns the instance unchanged.
    /// </summary>
    public static SerializableEquippedItem DeserializeLength(Stream stream, int length, SerializableEquippedItem instance)
    {
      long limit = stream.Position + length;
      while(stream.Position < limit)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1) //stream ended without reaching length
          throw new EndOfStreamException();
        switch (keyByte)
        {
          case 10:
            instance.Id = ProtocolParser.ReadString(stream);
            continue;
          case 16:
            instance.Ticks = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          default:
            Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
            switch (key.Field)
            {
              case 0:
                throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
            }
            ProtocolParser.SkipKey(stream, key);
            continue;
        }
      }
      if(stream.Position != limit) //Read passed the message size!
        throw new InvalidOperationException("Read past max limit");
      return instance;
    }
  }


  /// <summary>
  /// Three string fields: Id (1) and ItemId (10) are required, PropRewardItemId (30) is optional.
  /// There is one nested position (2), six integer varints (20–25) and a bool (26).
  /// </summary>
  [Serializable]
  public class SerializableItem : ISerializableItem
  {
    public const int IdFieldID = 1;
    public const int PositionFieldID = 2;
    public const int ItemIdFieldID = 10;
    public const int AmmoFieldID = 20;
    public const int HPFieldID = 21;
    public const int WeightFieldID = 22;
    public const int WeightForMonsterFieldID = 23;
    public const int GoldFieldID = 24;
    public const int TicksFieldID = 25;
    public const int HasGoneOffFieldID = 26;
    public const int PropRewardItemIdFieldID = 30;
    public SerializableItem()
    {
    }

    /// <summary>
    /// Fields are written in ascending field number. Each required field is checked just before its
    /// own bytes, so when a later check throws, the bytes of earlier fields are already in the
    /// stream.
    /// </summary>
    public static void Serialize(Stream stream, ISerializableItem instance)
    {
      if(instance.Id == null)
        throw new ArgumentNullException("Id", "Required by proto specification.");
      stream.WriteByte(10);
      ProtocolParser.WriteStringX(stream, instance.Id);
      if(instance.IPosition == null)
        throw new ArgumentNullException("IPosition", "Required by proto specification.");
      // Key 18 is field 2, length-delimited. The nested body's size is unknown until it is
      // written, so one placeholder byte is reserved, the body is written, and the length is then
      // patched in. This needs a seekable stream.
      stream.WriteByte(18);
      var pos = stream.Position;
      // Make room for 1 byte length
      stream.WriteByte(0);
      SerializablePosition.Serialize(stream, instance.IPosition);
      var endPos = stream.Position;
      // Size counts the bytes after the placeholder. Example: X=3, Y=4 serializes as 8,3,16,4, so
      // the size is 4 and the placeholder becomes 4.
      var size = (UInt32)(endPos - pos - 1);
      // A varint below 128 fits in one byte, so it overwrites the placeholder in place and writing
      // resumes at the saved end.
      if (size < 128)
      {
        stream.Position = pos;
        stream.WriteByte((byte)size);
        stream.Position = endPos;
      }
      else
      {
        // A longer length varint would overwrite the start of the body, so the body is written
        // again right after the new prefix. With the shown position encoder, a body is at most 22
        // bytes: two key bytes plus two ten-byte varints.
        stream.Position = pos;
        ProtocolParser.WriteUInt32(stream, size);
        SerializablePosition.Serialize(stream, instance.IPosition);
      }
      if(instance.ItemId == null)
        throw new ArgumentNullException("ItemId", "Required by proto specification.");
      // 82 is field 10 shifted left by 3 (80), OR wire type 2.
      stream.WriteByte(82);
      ProtocolParser.WriteStringX(stream, instance.ItemId);
      // From field 20 on, the key needs two varint bytes: 20 shifted left by 3 is 160, which is
      // written as 0xA0 with the continuation bit set, followed by 1. These six integers and the
      // bool are written whatever their value.
      stream.WriteByte(160);
      stream.WriteByte(1);
      ProtocolParser.WriteUInt64(stream, (UInt64)instance.Ammo);
      stream.WriteByte(168);
      stream.WriteByte(1);
      ProtocolParser.WriteUInt64(stream, (UInt64)instance.HP);
      stream.WriteByte(176);
      stream.WriteByte(1);
      ProtocolParser.WriteUInt64(stream, (UInt64)instance.Weight);
      stream.WriteByte(184);
      stream.WriteByte(1);
      ProtocolParser.WriteUInt64(stream, (UInt64)instance.WeightForMonster);
      stream.WriteByte(192);
      stream.WriteByte(1);
      ProtocolParser.WriteUInt64(stream, (UInt64)instance.Gold);
      stream.WriteByte(200);
      stream.WriteByte(1);
      ProtocolParser.WriteUInt64(stream, (UInt64)instance.Ticks);
      stream.WriteByte(208);
      stream.WriteByte(1);
      ProtocolParser.WriteBool(stream, instance.HasGoneOff);
      // 30 shifted left by 3, OR 2, is 242, giving bytes 242,1. This field is left out entirely
      // when null.
      if(instance.PropRewardItemId != null)
      {
        stream.WriteByte(242);
        stream.WriteByte(1);
        ProtocolParser.WriteStringX(stream, instance.PropRewardItemId);
      }
    }

    public string Id { get; set; }

    public SerializablePosition Position { get; set; }

    /// <summary>
    /// The interface view that Serialize reads. It is null while Position is unset, and Serialize
    /// throws in that case.
    /// </summary>
    public ISerializablePosition IPosition { get { return Position; } }

    public string ItemId { get; set; }

    public int Ammo { get; set; }

    public int HP { get; set; }

    public int Weight { get; set; }

    public int WeightForMonster { get; set; }

    public int Gold { get; set; }

    public int Ticks { get; set; }

    public bool HasGoneOff { get; set; }

    public string PropRewardItemId { get; set; }

    public static SerializableItem Deserialize(Stream stream)
    {
      var instance = new SerializableItem();
      Deserialize(stream, instance);
      return instance;
    }

    public static SerializableItem DeserializeLengthDelimited(Stream stream)
    {
      SerializableItem instance = new SerializableItem();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    public static SerializableItem DeserializeLength(Stream stream, int length)
    {
      SerializableItem instance = new SerializableItem();
      DeserializeLength(stream, length, instance);
      return instance;
    }

    public static SerializableItem Deserialize(byte[] buffer)
    {
      SerializableItem instance = new SerializableItem();
      using(var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    public static SerializableItem Deserialize(byte[] buffer, SerializableItem instance)
    {
      using(var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Only fields 1, 2 and 10 have single-byte keys, so they are matched on the raw byte. Fields
    /// 20–30 need two-byte keys and are matched on the Field number that ReadKey returns, which is
    /// where the FieldID constants are used.
    /// </summary>
    public static SerializableItem Deserialize(Stream stream, SerializableItem instance)
    {
      while (true)
      {
        int keyByte = stream.ReadByte();
        switch (keyByte)
        {
          case -1: //End of stream
            return instance;

          case 10:
            instance.Id = ProtocolParser.ReadString(stream);
            continue;
          // An existing Position object is filled in place rather than replaced, so other holders
          // of that object see the decoded values. The nested reader stops at its own length
          // prefix.
          case 18:
            if(instance.Position == null)
              instance.Position = SerializablePosition.DeserializeLengthDelimited(stream);
            else
              SerializablePosition.DeserializeLengthDelimited(stream, instance.Position);
            continue;
          case 82:
            instance.ItemId = ProtocolParser.ReadString(stream);
            continue;
          default:
            Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
            switch (key.Field)
            {
              case AmmoFieldID:
                if (key.WireType != Wire.Varint)
                  continue;
                instance.Ammo = (int)ProtocolParser.ReadUInt64(stream);
                continue;
              case HPFieldID:
                if (key.WireType != Wire.Varint)
                  continue;
                instance.HP = (int)ProtocolParser.ReadUInt64(stream);
                continue;
              case WeightFieldID:
                if (key.WireType != Wire.Varint)
                  continue;
                instance.Weight = (int)ProtocolParser.ReadUInt64(stream);
                continue;
              case WeightForMonsterFieldID:
                if (key.WireType != Wire.Varint)
                  continue;
                instance.WeightForMonster = (int)ProtocolParser.ReadUInt64(stream);
                continue;
              case GoldFieldID:
                if (key.WireType != Wire.Varint)
                  continue;
                instance.Gold = (int)ProtocolParser.ReadUInt64(stream);
                continue;
              case TicksFieldID:
                if (key.WireType != Wire.Varint)
                  continue;
                instance.Ticks = (int)ProtocolParser.ReadUInt64(stream);
                continue;
              case HasGoneOffFieldID:
                if (key.WireType != Wire.Varint)
                  continue;
                // Reads the varint as a bool.
                instance.HasGoneOff = ProtocolParser.ReadBool(stream);
                continue;
              case PropRewardItemIdFieldID:
                if (key.WireType != Wire.LengthDelimited)
                  continue;
                instance.PropRewardItemId = ProtocolParser.ReadString(stream);
                continue;
              case 0:
                throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
            }
            ProtocolParser.SkipKey(stream, key);
            continue;
        }
      }
    }

    /// <summary>
    /// Field handling is the same as in Deserialize(Stream, instance), but bounded by the prefix.
    /// The nested Position checks its own end separately from this outer end.
    /// </summary>
    public static SerializableItem DeserializeLengthDelimited(Stream stream, SerializableItem instance)
    {
      long length = ProtocolParser.ReadUInt32(stream);
      length += stream.Position;
      while(stream.Position < length)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1) //stream ended without reaching length
          throw new EndOfStreamException();
        switch (keyByte)
        {
          case 10:
            instance.Id = ProtocolParser.ReadString(stream);
            continue;
          case 18:
            if(instance.Position == null)
              instance.Position = SerializablePosition.DeserializeLengthDelimited(stream);
            else
              SerializablePosition.DeserializeLengthDelimited(stream, instance.Position);
            continue;
          case 82:
            instance.ItemId = ProtocolParser.ReadString(stream);
            continue;
          default:
            Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
            switch (key.Field)
            {
              case AmmoFieldID:
                if (key.WireType != Wire.Varint)
                  continue;
                instance.Ammo = (int)ProtocolParser.ReadUInt64(stream);
                continue;
              case HPFieldID:
                if (key.WireType != Wire.Varint)
                  continue;
                instance.HP = (int)ProtocolParser.ReadUInt64(stream);
                continue;
              case WeightFieldID:
                if (key.WireType != Wire.Varint)
                  continue;
                instance.Weight = (int)ProtocolParser.ReadUInt64(stream);
                continue;
              case WeightForMonsterFieldID:
                if (key.WireType != Wire.Varint)
                  continue;
                instance.WeightForMonster = (int)ProtocolParser.ReadUInt64(stream);
                continue;
              case GoldFieldID:
                if (key.WireType != Wire.Varint)
                  continue;
                instance.Gold = (int)ProtocolParser.ReadUInt64(stream);
                continue;
              case TicksFieldID:
                if (key.WireType != Wire.Varint)
                  continue;
                instance.Ticks = (int)ProtocolParser.ReadUInt64(stream);
                continue;
              case HasGoneOffFieldID:
                if (key.WireType != Wire.Varint)
                  continue;
                instance.HasGoneOff = ProtocolParser.ReadBool(stream);
                continue;
              case PropRewardItemIdFieldID:
                if (key.WireType != Wire.LengthDelimited)
                  continue;
                instance.PropRewardItemId = ProtocolParser.ReadString(stream);
                continue;
              case 0:
                throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
            }
            ProtocolParser.SkipKey(stream, key);
            continue;
        }
      }
      // Catches a field that ran past the prefix length.
      if(stream.Position != length) //Read passed the message size!
        throw new InvalidOperationException("Read past max limit");
      return instance;
    }

    /// <summary>
    /// The caller supplies the byte count, and no prefix is read from the stream.
    /// </summary>
    public static SerializableItem DeserializeLength(Stream stream, int length, SerializableItem instance)
    {
      long limit = stream.Position + length;
      while(stream.Position < limit)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1) //stream ended without reaching length
          throw new EndOfStreamException();
        switch (keyByte)
        {
          case 10:
            instance.Id = ProtocolParser.ReadString(stream);
            continue;
          case 18:
            if(instance.Position == null)
              instance.Position = SerializablePosition.DeserializeLengthDelimited(stream);
            else
              SerializablePosition.DeserializeLengthDelimited(stream, instance.Position);
            continue;
          case 82:
            instance.ItemId = ProtocolParser.ReadString(stream);
            continue;
          default:
            Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
            switch (key.Field)
            {
              case AmmoFieldID:
                if (key.WireType != Wire.Varint)
                  continue;
                instance.Ammo = (int)ProtocolParser.ReadUInt64(stream);
                continue;
              case HPFieldID:
                if (key.WireType != Wire.Varint)
                  continue;
                instance.HP = (int)ProtocolParser.ReadUInt64(stream);
                continue;
              case WeightFieldID:
                if (key.WireType != Wire.Varint)
                  continue;
                instance.Weight = (int)ProtocolParser.ReadUInt64(stream);
                continue;
              case WeightForMonsterFieldID:
                if (key.WireType != Wire.Varint)
                  continue;
                instance.WeightForMonster = (int)ProtocolParser.ReadUInt64(stream);
                continue;
              case GoldFieldID:
                if (key.WireType != Wire.Varint)
                  continue;
                instance.Gold = (int)ProtocolParser.ReadUInt64(stream);
                continue;
              case TicksFieldID:
                if (key.WireType != Wire.Varint)
                  continue;
                instance.Ticks = (int)ProtocolParser.ReadUInt64(stream);
                continue;
              case HasGoneOffFieldID:
                if (key.WireType != Wire.Varint)
                  continue;
                instance.HasGoneOff = ProtocolParser.ReadBool(stream);
                continue;
              case PropRewardItemIdFieldID:
                if (key.WireType != Wire.LengthDelimited)
                  continue;
                instance.PropRewardItemId = ProtocolParser.ReadString(stream);
                continue;
              case 0:
                throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
            }
            ProtocolParser.SkipKey(stream, key);
            continue;
        }
      }
      if(stream.Position != limit) //Read passed the message size!
        throw new InvalidOperationException("Read past max limit");
      return instance;
    }
  }


  /// <summary>
  /// Two integer varints: X as field 1 and Y as field 2. Both are always written.
  /// </summary>
  [Serializable]
  public class SerializablePosition : ISerializablePosition
  {
    public const int XFieldID = 1;
    public const int YFieldID = 2;
    public SerializablePosition()
    {
    }

    /// <summary>
    /// Key 8 is field 1, varint, and key 16 is field 2, varint. X = -2 is sign-extended and takes
    /// ten bytes.
    /// </summary>
    public static void Serialize(Stream stream, ISerializablePosition instance)
    {
      stream.WriteByte(8);
      ProtocolParser.WriteUInt64(stream, (UInt64)instance.X);
      stream.WriteByte(16);
      ProtocolParser.WriteUInt64(stream, (UInt64)instance.Y);
    }

    public int X { get; set; }

    public int Y { get; set; }

    /// <summary>
    /// Copies x and y into a new object, so later changes to either side do not affect the other.
    /// </summary>
    public static explicit operator SerializablePosition(IntVec2 v)
    {
      var pos = new SerializablePosition();
      pos.X = v.x;
      pos.Y = v.y;
      return pos;
    }

    /// <summary>
    /// Builds a new vector from X and Y. A null pos throws NullReferenceException when X is read.
    /// </summary>
    public static explicit operator IntVec2(SerializablePosition pos)
    {
      return new IntVec2(pos.X, pos.Y);
    }

    public static SerializablePosition Deserialize(Stream stream)
    {
      var instance = new SerializablePosition();
      Deserialize(stream, instance);
      return instance;
    }

    public static SerializablePosition DeserializeLengthDelimited(Stream stream)
    {
      SerializablePosition instance = new SerializablePosition();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    public static SerializablePosition DeserializeLength(Stream stream, int length)
    {
      SerializablePosition instance = new SerializablePosition();
      DeserializeLength(stream, length, instance);
      return instance;
    }

    public static SerializablePosition Deserialize(byte[] buffer)
    {
      SerializablePosition instance = new SerializablePosition();
      using(var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    public static SerializablePosition Deserialize(byte[] buffer, SerializablePosition instance)
    {
      using(var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Reads to end of stream. Keys 8 and 16 are matched directly, and other fields are skipped
    /// except field 0, which throws.
    /// </summary>
    public static SerializablePosition Deserialize(Stream stream, SerializablePosition instance)
    {
      while (true)
      {
        int keyByte = stream.ReadByte();
        switch (keyByte)
        {
          case -1: //End of stream
            return instance;

          case 8:
            instance.X = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 16:
            instance.Y = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          default:
            Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
            switch (key.Field)
            {
              case 0:
                throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
            }
            ProtocolParser.SkipKey(stream, key);
            continue;
        }
      }
    }

    /// <summary>
    /// SerializableItem's readers call this for field 2. The prefix is read first, so the end is
    /// absolute, and overshooting it throws.
    /// </summary>
    public static SerializablePosition DeserializeLengthDelimited(Stream stream, SerializablePosition instance)
    {
      long length = ProtocolParser.ReadUInt32(stream);
      length += stream.Position;
      while(stream.Position < length)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1) //stream ended without reaching length
          throw new EndOfStreamException();
        switch (keyByte)
        {
          case 8:
            instance.X = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 16:
            instance.Y = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          default:
            Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
            switch (key.Field)
            {
              case 0:
                throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
            }
            ProtocolParser.SkipKey(stream, key);
            continue;
        }
      }
      if(stream.Position != length) //Read passed the message size!
        throw new InvalidOperationException("Read past max limit");
      return instance;
    }

    /// <summary>
    /// Bounded by a length the caller gives. Fields absent within that range keep the instance's
    /// earlier values.
    /// </summary>
    public static SerializablePosition DeserializeLength(Stream stream, int length, SerializablePosition instance)
    {
      long limit = stream.Position + length;
      while(stream.Position < limit)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1) //stream ended without reaching length
          throw new EndOfStreamException();
        switch (keyByte)
        {
          case 8:
            instance.X = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 16:
            instance.Y = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          default:
            Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
            switch (key.Field)
            {
              case 0:
                throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
            }
            ProtocolParser.SkipKey(stream, key);
            continue;
        }
      }
      if(stream.Position != limit) //Read passed the message size!
        throw new InvalidOperationException("Read past max limit");
      return instance;
    }
  }
}
