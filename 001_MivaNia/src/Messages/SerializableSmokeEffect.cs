/*
 * Converts a smoke effect's tick counters, a list of tile positions, an effect bit set and a
 * damage value to and from the protocol buffers wire format. Serialize writes each tile as a
 * nested, length-prefixed SerializablePosition message and seeks back to fill in the length, so
 * the output stream must be seekable. The read methods stop at the end of the stream, at a varint
 * length prefix, or at a length the caller gives. Each read loop first makes sure Tiles is a list
 * and then appends every tile it finds, so reusing an instance adds to its tiles rather than
 * replacing them.
 */
namespace MivaNia.Messages {
  [global::System.Serializable]
  public class SerializableSmokeEffect : ISerializableSmokeEffect
  {
    /// <summary>
    /// Field 3 is length-delimited, giving key 3 &lt;&lt; 3 | 2 = 26. The others are varints,
    /// giving keys 8, 16, 32 and 40.
    /// </summary>
    public const int TicksLeftFieldID = 1;
    public const int TicksTotalFieldID = 2;
    public const int TilesFieldID = 3;
    public const int EffectBitsFieldID = 4;
    public const int DamageFieldID = 5;

    public SerializableSmokeEffect() {}

    /// <summary>
    /// Tiles are written through ITiles, which yields a copy of the list; a null list writes no
    /// tiles, while the other four fields are always written.
    /// </summary>
    public static void Serialize(global::System.IO.Stream stream, ISerializableSmokeEffect instance)
    {
      stream.WriteByte(8);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TicksLeft);
      stream.WriteByte(16);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TicksTotal);
      if (instance.ITiles != null)
      {
        foreach (ISerializablePosition tile in instance.ITiles)
        {
          stream.WriteByte(26);
          // One byte is reserved for the length before the length is known. A length under 128
          // fits in a single varint byte and is patched in place.
          long lengthPosition = stream.Position;
          stream.WriteByte(0);
          SerializablePosition.Serialize(stream, tile);
          long endPosition = stream.Position;
          // The length counts only the tile bytes and excludes the reserved byte. For example, if
          // lengthPosition is 50 and the tile ends at 57, length is 57 - 50 - 1 = 6.
          uint length = (uint)(endPosition - lengthPosition - 1L);
          if (length < 128u)
          {
            stream.Position = lengthPosition;
            stream.WriteByte((byte)length);
            stream.Position = endPosition;
          }
          else
          {
            // A length of 128 or more needs a longer varint, so the length is written at the
            // reserved spot and the tile is serialized a second time after it, overwriting the
            // first copy. For a 200-byte tile, the two length bytes sit at 50 and 51 and the tile
            // runs from 52 to 252.
            stream.Position = lengthPosition;
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, length);
            SerializablePosition.Serialize(stream, tile);
          }
        }
      }
      stream.WriteByte(32);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.EffectBits);
      stream.WriteByte(40);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Damage);
    }
    
    private int _TicksLeft;
    public int TicksLeft
    {
      get { return _TicksLeft; }
      set { _TicksLeft = value; }
    }
    private int _TicksTotal;
    public int TicksTotal
    {
      get { return _TicksTotal; }
      set { _TicksTotal = value; }
    }
    private global::System.Collections.Generic.List<SerializablePosition> _Tiles;
    public global::System.Collections.Generic.List<SerializablePosition> Tiles
    {
      get { return _Tiles; }
      set { _Tiles = value; }
    }
    /// <summary>
    /// Gives Serialize the tiles as a new array, so enumerating it is not affected by later changes
    /// to Tiles; it is null when Tiles is null.
    /// </summary>
    public global::System.Collections.Generic.IEnumerable<ISerializablePosition> ITiles
    {
      get { return _Tiles == null ? null : _Tiles.ToArray(); }
    }

    private int _EffectBits;
    public int EffectBits
    {
      get { return _EffectBits; }
      set { _EffectBits = value; }
    }
    private int _Damage;
    public int Damage
    {
      get { return _Damage; }
      set { _Damage = value; }
    }

    public static SerializableSmokeEffect Deserialize(global::System.IO.Stream stream)
    {
      SerializableSmokeEffect result = new SerializableSmokeEffect();
      Deserialize(stream, result);
      return result;
    }

    public static SerializableSmokeEffect DeserializeLengthDelimited(global::System.IO.Stream stream)
    {
      SerializableSmokeEffect result = new SerializableSmokeEffect();
      DeserializeLengthDelimited(stream, result);
      return result;
    }

    public static SerializableSmokeEffect DeserializeLength(global::System.IO.Stream stream, int length)
    {
      SerializableSmokeEffect result = new SerializableSmokeEffect();
      DeserializeLength(stream, length, result);
      return result;
    }

    public static SerializableSmokeEffect Deserialize(byte[] buffer)
    {
      SerializableSmokeEffect result = new SerializableSmokeEffect();
      using (global::System.IO.MemoryStream memoryStream = new global::System.IO.MemoryStream(buffer))
      {
        Deserialize(memoryStream, result);
      }
      return result;
    }

    public static SerializableSmokeEffect Deserialize(byte[] buffer, SerializableSmokeEffect instance)
    {
      using (global::System.IO.MemoryStream memoryStream = new global::System.IO.MemoryStream(buffer))
      {
        Deserialize(memoryStream, instance);
      }
      return instance;
    }

    /// <summary>
    /// Tiles is created only when it is null; an existing list is kept, and new tiles are appended
    /// to it.
    /// </summary>
    public static SerializableSmokeEffect Deserialize(global::System.IO.Stream stream, SerializableSmokeEffect instance)
    {
      if (instance.Tiles == null)
        instance.Tiles = new global::System.Collections.Generic.List<SerializablePosition>();

      while (true)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          break;

        switch (keyByte)
        {
          case 8:
            instance.TicksLeft = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 16:
            instance.TicksTotal = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 26:
            // Each tile is a nested message with its own varint length prefix and is read by
            // SerializablePosition's length-delimited reader.
            instance.Tiles.Add(SerializablePosition.DeserializeLengthDelimited(stream));
            continue;
          case 32:
            instance.EffectBits = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 40:
            instance.Damage = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
        }

        // Any key not matched above, including the multi-byte keys of field numbers 16 and up, is
        // checked for field 0 and then skipped, so only the five fields here are kept.
        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
        if (key.Field == 0)
          throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
      }
      return instance;
    }

    /// <summary>
    /// Reads a varint byte count and stops exactly at the position after the prefix plus that
    /// count. Passing that point throws, and reaching the end of the stream first throws
    /// EndOfStreamException.
    /// </summary>
    public static SerializableSmokeEffect DeserializeLengthDelimited(global::System.IO.Stream stream, SerializableSmokeEffect instance)
    {
      if (instance.Tiles == null)
        instance.Tiles = new global::System.Collections.Generic.List<SerializablePosition>();

      long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      while (true)
      {
        if (stream.Position >= limit)
        {
          if (stream.Position == limit)
            break;
          throw new global::System.InvalidOperationException("Read past max limit");
        }

        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();

        switch (keyByte)
        {
          case 8:
            instance.TicksLeft = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 16:
            instance.TicksTotal = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 26:
            instance.Tiles.Add(SerializablePosition.DeserializeLengthDelimited(stream));
            continue;
          case 32:
            instance.EffectBits = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 40:
            instance.Damage = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
        }

        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
        if (key.Field == 0)
          throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
      }
      return instance;
    }

    /// <summary>
    /// The caller supplies the byte count, measured from the current position; no prefix is read.
    /// </summary>
    public static SerializableSmokeEffect DeserializeLength(global::System.IO.Stream stream, int length, SerializableSmokeEffect instance)
    {
      if (instance.Tiles == null)
        instance.Tiles = new global::System.Collections.Generic.List<SerializablePosition>();

      long limit = stream.Position + length;
      while (true)
      {
        if (stream.Position >= limit)
        {
          if (stream.Position == limit)
            break;
          throw new global::System.InvalidOperationException("Read past max limit");
        }

        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();

        switch (keyByte)
        {
          case 8:
            instance.TicksLeft = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 16:
            instance.TicksTotal = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 26:
            instance.Tiles.Add(SerializablePosition.DeserializeLengthDelimited(stream));
            continue;
          case 32:
            instance.EffectBits = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 40:
            instance.Damage = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
        }

        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
        if (key.Field == 0)
          throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
      }
      return instance;
    }
  }
}
