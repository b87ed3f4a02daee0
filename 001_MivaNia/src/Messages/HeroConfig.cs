/*
 * Holds a hero's id, three integer stats, a HeroSkill value and a base level, and converts them to
 * and from Protocol Buffers wire format. Serialize writes every field in field-number order, each
 * behind a one-byte key. Every Deserialize overload ends in ReadField, which assigns one field per
 * key. Reading runs either to the end of the stream or, through ReadUntil, to an absolute position
 * taken from a length prefix or a caller-given length. Overloads that take an instance fill it in
 * place, so fields absent from the input keep their old values, except skill, which is reset
 * first.
 */
namespace MivaNia.Messages 
{
  [global::System.Serializable]
  public class HeroConfig : IHeroConfig
  {
    /// <summary>
    /// A key byte is the field number shifted left three bits, ORed with the wire type. So id
    /// (field 1, length-delimited type 2) gives key 10, and strength (field 2, varint type 0) gives
    /// key 16.
    /// </summary>
    public const int idFieldID = 1;
    public const int strengthFieldID = 2;
    public const int agilityFieldID = 3;
    public const int brainsFieldID = 4;
    public const int skillFieldID = 5;
    public const int base_levelFieldID = 6;

    public HeroConfig()
    {
    }

    private string _id;
    public string id
    {
      get { return _id; }
      set { _id = value; }
    }

    private int _strength;
    public int strength
    {
      get { return _strength; }
      set { _strength = value; }
    }

    private int _agility;
    public int agility
    {
      get { return _agility; }
      set { _agility = value; }
    }

    private int _brains;
    public int brains
    {
      get { return _brains; }
      set { _brains = value; }
    }

    private HeroSkill _skill;
    public HeroSkill skill
    {
      get { return _skill; }
      set { _skill = value; }
    }

    private int _base_level;
    public int base_level
    {
      get { return _base_level; }
      set { _base_level = value; }
    }

    /// <summary>
    /// id is required, and a null id throws before any byte is written. The integers are written
    /// even when zero. The ulong cast sign-extends a negative value, so -1 takes ten varint bytes.
    /// </summary>
    public static void Serialize(global::System.IO.Stream stream, IHeroConfig instance)
    {
      if (instance.id == null)
        throw new global::System.ArgumentNullException("id", "Required by proto specification.");
      stream.WriteByte(10);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.id);
      stream.WriteByte(16);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.strength);
      stream.WriteByte(24);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.agility);
      stream.WriteByte(32);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.brains);
      stream.WriteByte(40);
      // The enum passes through int first, so its underlying number is what goes on the wire.
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)(int)instance.skill);
      stream.WriteByte(48);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.base_level);
    }

    public static HeroConfig Deserialize(global::System.IO.Stream stream)
    {
      return Deserialize(stream, new HeroConfig());
    }

    public static HeroConfig DeserializeLengthDelimited(global::System.IO.Stream stream)
    {
      return DeserializeLengthDelimited(stream, new HeroConfig());
    }

    public static HeroConfig DeserializeLength(global::System.IO.Stream stream, int length)
    {
      return DeserializeLength(stream, length, new HeroConfig());
    }

    public static HeroConfig Deserialize(byte[] buffer)
    {
      return Deserialize(buffer, new HeroConfig());
    }

    /// <summary>
    /// The MemoryStream wraps the caller's buffer and is disposed once reading reaches the buffer's
    /// end.
    /// </summary>
    public static HeroConfig Deserialize(byte[] buffer, HeroConfig instance)
    {
      using (var memory = new global::System.IO.MemoryStream(buffer))
      {
        Deserialize(memory, instance);
      }
      return instance;
    }

    public static HeroConfig Deserialize(global::System.IO.Stream stream, HeroConfig instance)
    {
      // Only skill is reset here; other fields of a reused instance keep their values unless the
      // input carries them.
      instance.skill = HeroSkill.none;
      int keyByte;
      // Reads keys until ReadByte returns -1, so the message must occupy the whole rest of the
      // stream.
      while ((keyByte = stream.ReadByte()) != -1)
        ReadField(stream, keyByte, instance);
      return instance;
    }

    public static HeroConfig DeserializeLengthDelimited(global::System.IO.Stream stream, HeroConfig instance)
    {
      instance.skill = HeroSkill.none;
      // The prefix is relative, and adding Position turns it into an absolute end. For example, a
      // prefix of 5 that leaves the stream at position 1 gives a limit of 6. The stream must
      // report Position.
      long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      return ReadUntil(stream, limit, instance);
    }

    public static HeroConfig DeserializeLength(global::System.IO.Stream stream, int length, HeroConfig instance)
    {
      instance.skill = HeroSkill.none;
      return ReadUntil(stream, stream.Position + length, instance);
    }

    private static HeroConfig ReadUntil(global::System.IO.Stream stream, long limit, HeroConfig instance)
    {
      // Running out of bytes before the limit throws EndOfStreamException. A field whose value
      // overruns the limit leaves Position past it, and the check after the loop catches that.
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

    private static void ReadField(global::System.IO.Stream stream, int keyByte, HeroConfig instance)
    {
      // Each known key fits in one byte, and a repeated key overwrites the earlier value. Casting
      // the 64-bit varint to int keeps the low 32 bits, which restores negative values that
      // Serialize wrote.
      switch (keyByte)
      {
        case 10:
          instance.id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
          return;
        case 16:
          instance.strength = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          return;
        case 24:
          instance.agility = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          return;
        case 32:
          instance.brains = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          return;
        case 40:
          instance.skill = (HeroSkill)(int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          return;
        case 48:
          instance.base_level = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          return;
      }
      // Any other byte is decoded as a full key and its value is skipped, so unknown fields are
      // tolerated. Field number 0 is never valid and aborts the read.
      var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
      if (key.Field == 0)
        throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
    }
  }
}
