/*
 * Carries a locale string and a hash string and moves them to and from Protocol Buffers wire
 * format. Serialize emits only the strings that are not null. The Deserialize overloads read keys
 * either to end of stream or, via ReadUntil, up to a computed limit, and ReadField assigns each
 * recognised field. Reading into an existing instance leaves fields missing from the input
 * unchanged.
 */
namespace MivaNia.Messages 
{
  [global::System.Serializable]
  public class L10NConfig : IL10NConfig
  {
    public const int localeFieldID = 1;
    public const int hashFieldID = 2;

    public L10NConfig()
    {
    }

    private string _locale;
    public string locale
    {
      get { return _locale; }
      set { _locale = value; }
    }

    private string _hash;
    public string hash
    {
      get { return _hash; }
      set { _hash = value; }
    }

    public static void Serialize(global::System.IO.Stream stream, IL10NConfig instance)
    {
      // A null string is left out entirely, and on a fresh instance it reads back as null. Key 10
      // is field 1 and key 18 is field 2, both with wire type 2 (length-delimited).
      if (instance.locale != null)
      {
        stream.WriteByte(10);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.locale);
      }
      if (instance.hash != null)
      {
        stream.WriteByte(18);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.hash);
      }
    }

    public static L10NConfig Deserialize(global::System.IO.Stream stream)
    {
      return Deserialize(stream, new L10NConfig());
    }

    public static L10NConfig DeserializeLengthDelimited(global::System.IO.Stream stream)
    {
      return DeserializeLengthDelimited(stream, new L10NConfig());
    }

    public static L10NConfig DeserializeLength(global::System.IO.Stream stream, int length)
    {
      return DeserializeLength(stream, length, new L10NConfig());
    }

    public static L10NConfig Deserialize(byte[] buffer)
    {
      return Deserialize(buffer, new L10NConfig());
    }

    public static L10NConfig Deserialize(byte[] buffer, L10NConfig instance)
    {
      // The buffer is wrapped in a MemoryStream that is disposed after the read finishes.
      using (var memory = new global::System.IO.MemoryStream(buffer))
      {
        Deserialize(memory, instance);
      }
      return instance;
    }

    public static L10NConfig Deserialize(global::System.IO.Stream stream, L10NConfig instance)
    {
      int keyByte;
      // Stops only when ReadByte returns -1, so any bytes after this message would be parsed as
      // more fields.
      while ((keyByte = stream.ReadByte()) != -1)
        ReadField(stream, keyByte, instance);
      return instance;
    }

    public static L10NConfig DeserializeLengthDelimited(global::System.IO.Stream stream, L10NConfig instance)
    {
      // The length prefix plus the current Position gives the absolute position where this message
      // must end.
      long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      return ReadUntil(stream, limit, instance);
    }

    public static L10NConfig DeserializeLength(global::System.IO.Stream stream, int length, L10NConfig instance)
    {
      return ReadUntil(stream, stream.Position + length, instance);
    }

    private static L10NConfig ReadUntil(global::System.IO.Stream stream, long limit, L10NConfig instance)
    {
      // Too few bytes before the limit throws EndOfStreamException. Reading past the limit throws
      // after the loop, so parsing has to land exactly on it.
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

    private static void ReadField(global::System.IO.Stream stream, int keyByte, L10NConfig instance)
    {
      // A later occurrence of the same key replaces the earlier string.
      switch (keyByte)
      {
        case 10:
          instance.locale = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
          return;
        case 18:
          instance.hash = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
          return;
      }
      // An unrecognised key is decoded starting from this byte and its value is skipped. A key
      // with field 0 is treated as corrupt data.
      var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
      if (key.Field == 0)
        throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
    }
  }
}
