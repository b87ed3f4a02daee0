/*
 * Represents one key/value string pair, such as a single localisation entry, in Protocol Buffers
 * wire format. Serialize writes each string that is not null under its one-byte key. The
 * Deserialize overloads wrap a buffer or read a stream, either to its end or up to a limit checked
 * in ReadUntil, and pass each key byte to ReadField. When an instance is supplied it is filled in
 * place, so a string the input lacks keeps its previous value.
 */
namespace MivaNia.Messages 
{
  [global::System.Serializable]
  public class L10NEntry : IL10NEntry
  {
    public const int keyFieldID = 1;
    public const int valueFieldID = 2;

    public L10NEntry()
    {
    }

    private string _key;
    public string key
    {
      get { return _key; }
      set { _key = value; }
    }

    private string _value;
    public string value
    {
      get { return _value; }
      set { _value = value; }
    }

    public static void Serialize(global::System.IO.Stream stream, IL10NEntry instance)
    {
      // Both fields are optional, so a null key or value is simply not written. Key 10 is field 1
      // and key 18 is field 2, each with length-delimited wire type 2.
      if (instance.key != null)
      {
        stream.WriteByte(10);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.key);
      }
      if (instance.value != null)
      {
        stream.WriteByte(18);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.value);
      }
    }

    public static L10NEntry Deserialize(global::System.IO.Stream stream)
    {
      return Deserialize(stream, new L10NEntry());
    }

    public static L10NEntry DeserializeLengthDelimited(global::System.IO.Stream stream)
    {
      return DeserializeLengthDelimited(stream, new L10NEntry());
    }

    public static L10NEntry DeserializeLength(global::System.IO.Stream stream, int length)
    {
      return DeserializeLength(stream, length, new L10NEntry());
    }

    public static L10NEntry Deserialize(byte[] buffer)
    {
      return Deserialize(buffer, new L10NEntry());
    }

    public static L10NEntry Deserialize(byte[] buffer, L10NEntry instance)
    {
      // Reads the whole buffer as one message and disposes the wrapping stream afterwards.
      using (var memory = new global::System.IO.MemoryStream(buffer))
      {
        Deserialize(memory, instance);
      }
      return instance;
    }

    public static L10NEntry Deserialize(global::System.IO.Stream stream, L10NEntry instance)
    {
      int keyByte;
      // ReadByte returns -1 only at end of stream, which is the sole stop condition here.
      while ((keyByte = stream.ReadByte()) != -1)
        ReadField(stream, keyByte, instance);
      return instance;
    }

    public static L10NEntry DeserializeLengthDelimited(global::System.IO.Stream stream, L10NEntry instance)
    {
      // Converts the relative length prefix into an absolute end by adding the position reached
      // after the prefix.
      long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      return ReadUntil(stream, limit, instance);
    }

    public static L10NEntry DeserializeLength(global::System.IO.Stream stream, int length, L10NEntry instance)
    {
      return ReadUntil(stream, stream.Position + length, instance);
    }

    private static L10NEntry ReadUntil(global::System.IO.Stream stream, long limit, L10NEntry instance)
    {
      // Both exceptions guard the limit. A truncated stream throws inside the loop, and a field
      // that runs beyond the limit throws after it.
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

    private static void ReadField(global::System.IO.Stream stream, int keyByte, L10NEntry instance)
    {
      // If a key appears twice, the last string read is kept.
      switch (keyByte)
      {
        case 10:
          instance.key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
          return;
        case 18:
          instance.value = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
          return;
      }
      // Keys outside the switch, including multi-byte ones, are decoded and their data skipped.
      // Field 0 cannot occur in valid data, so it throws.
      var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
      if (key.Field == 0)
        throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
    }
  }
}
