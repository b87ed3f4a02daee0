/*
 * Stores four integers for a trait upgrade (level, minutes, gems, gold) and converts them to and
 * from Protocol Buffers wire format. Serialize always writes all four as varints. The Deserialize
 * overloads either read a buffer or stream to its end or stop at a limit enforced by ReadUntil,
 * and ReadField assigns each value by its key byte. Nothing is reset before reading, so an
 * instance passed in keeps any field the input omits, while a new instance starts every field at
 * 0.
 */
namespace MivaNia.Messages 
{
  [global::System.Serializable]
  public class TraitUpgradeConfig : ITraitUpgradeConfig
  {
    /// <summary>
    /// With varint wire type 0, each key byte equals the field number times eight: level 1 gives 8,
    /// minutes 2 gives 16, gems 3 gives 24, and gold 4 gives 32.
    /// </summary>
    public const int levelFieldID = 1;
    public const int minutesFieldID = 2;
    public const int gemsFieldID = 3;
    public const int goldFieldID = 4;

    public TraitUpgradeConfig()
    {
    }

    private int _level;
    public int level
    {
      get { return _level; }
      set { _level = value; }
    }

    private int _minutes;
    public int minutes
    {
      get { return _minutes; }
      set { _minutes = value; }
    }

    private int _gems;
    public int gems
    {
      get { return _gems; }
      set { _gems = value; }
    }

    private int _gold;
    public int gold
    {
      get { return _gold; }
      set { _gold = value; }
    }

    /// <summary>
    /// All four fields are written unconditionally. A default instance therefore produces 8 bytes,
    /// each key followed by a single zero varint byte. A negative value is sign-extended by the
    /// ulong cast and takes ten bytes.
    /// </summary>
    public static void Serialize(global::System.IO.Stream stream, ITraitUpgradeConfig instance)
    {
      stream.WriteByte(8);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.level);
      stream.WriteByte(16);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.minutes);
      stream.WriteByte(24);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.gems);
      stream.WriteByte(32);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.gold);
    }

    public static TraitUpgradeConfig Deserialize(global::System.IO.Stream stream)
    {
      return Deserialize(stream, new TraitUpgradeConfig());
    }

    public static TraitUpgradeConfig DeserializeLengthDelimited(global::System.IO.Stream stream)
    {
      return DeserializeLengthDelimited(stream, new TraitUpgradeConfig());
    }

    public static TraitUpgradeConfig DeserializeLength(global::System.IO.Stream stream, int length)
    {
      return DeserializeLength(stream, length, new TraitUpgradeConfig());
    }

    public static TraitUpgradeConfig Deserialize(byte[] buffer)
    {
      return Deserialize(buffer, new TraitUpgradeConfig());
    }

    public static TraitUpgradeConfig Deserialize(byte[] buffer, TraitUpgradeConfig instance)
    {
      // The temporary MemoryStream over the buffer is disposed once the message has been read.
      using (var memory = new global::System.IO.MemoryStream(buffer))
      {
        Deserialize(memory, instance);
      }
      return instance;
    }

    public static TraitUpgradeConfig Deserialize(global::System.IO.Stream stream, TraitUpgradeConfig instance)
    {
      int keyByte;
      // Consumes keys until ReadByte signals end of stream with -1.
      while ((keyByte = stream.ReadByte()) != -1)
        ReadField(stream, keyByte, instance);
      return instance;
    }

    public static TraitUpgradeConfig DeserializeLengthDelimited(global::System.IO.Stream stream, TraitUpgradeConfig instance)
    {
      // For example, if ReadUInt32 reads a prefix of 8 and leaves the stream at position 1, the
      // limit is 9, which is enough for a full message of all-zero values.
      long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      return ReadUntil(stream, limit, instance);
    }

    public static TraitUpgradeConfig DeserializeLength(global::System.IO.Stream stream, int length, TraitUpgradeConfig instance)
    {
      return ReadUntil(stream, stream.Position + length, instance);
    }

    private static TraitUpgradeConfig ReadUntil(global::System.IO.Stream stream, long limit, TraitUpgradeConfig instance)
    {
      // Parsing must stop exactly at the limit: a missing byte throws EndOfStreamException, and an
      // overrun is caught after the loop.
      while (stream.Position < limit)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();
        ReadField(stream, keyByte, instance);
      }
      if (stream.Position != limit)
        throw new global::System.InvalidOperationException("Read past max limit");
      return instance;
    }

    private static void ReadField(global::System.IO.Stream stream, int keyByte, TraitUpgradeConfig instance)
    {
      // Casting ReadUInt64 to int keeps the low 32 bits, so a gold of -1, written as
      // 0xFFFFFFFFFFFFFFFF, reads back as -1. A repeated key overwrites the earlier value.
      switch (keyByte)
      {
        case 8:
          instance.level = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          return;
        case 16:
          instance.minutes = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          return;
        case 24:
          instance.gems = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          return;
        case 32:
          instance.gold = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          return;
      }
      // Keys outside the switch are decoded fully and their values skipped. A key whose field
      // number is 0 means the stream is misaligned, so it throws.
      var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
      if (key.Field == 0)
        throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
    }
  }
}
