/*
 * Converts a map record (two integer dimensions, two required positions and an optional tile byte
 * array) to and from the protocol buffers wire format using SilentOrbit's ProtocolParser.
 * Serialize writes the fields in ascending field order. It nests each position as a
 * length-prefixed message through SerializablePosition and fills in the length after the position
 * is written. The Deserialize overloads differ only in where a message ends: at end of stream,
 * after a leading varint length, or after a byte count the caller gives. Each one dispatches on
 * the key byte and skips fields it does not know.
 */
using System;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
  /// <summary>
  /// Holds the map fields as plain properties. The I-prefixed getters expose the two positions as
  /// the interface type that Serialize reads.
  /// </summary>
  [Serializable()]
  public class SerializableMap : ISerializableMap
  {
    public SerializableMap()
    {
    }
    #region  Serialization Code

    /// <summary>
    /// Takes the interface rather than the class, so any ISerializableMap can be written. The
    /// stream must allow reading and setting Position, because each nested position is written
    /// after a one-byte placeholder whose value is patched afterwards.
    /// </summary>
    public static void Serialize(Stream stream, ISerializableMap instance)
    {
      
      
      // Key bytes are (field number << 3) | wire type, so 8 is field 1 as a varint and 16 is field
      // 2 as a varint. The int is cast to UInt64 first, so in an unchecked context a width of -1
      // becomes 18446744073709551615 and takes ten varint bytes.
      stream.WriteByte((byte) 8);
      ProtocolParser.WriteUInt64(stream, (UInt64) instance.Width);
      stream.WriteByte((byte) 16);
      ProtocolParser.WriteUInt64(stream, (UInt64) instance.Height);
      
      // Start is required. When it is null this throws, but the Width and Height bytes are already
      // on the stream by then.
      if(instance.IStart == null)
        throw new ArgumentNullException("IStart", "Required by proto specification.");
      
      // 26 is field 3 with wire type 2, a length-delimited nested message.
      stream.WriteByte((byte) 26);
      // Remembers where the length byte sits so it can be overwritten once the nested size is
      // known.
      var __key_IStart_bytes = stream.Position;
      stream.WriteByte((byte)0);//Simulate a uint32, NOTE THAT SOMEONE ELSE MIGHT HAVE ALTERED THE STREAM POSITION!
      SerializablePosition.Serialize(stream, instance.IStart);
      var __key_IStart_endpos = stream.Position;
      // The size counts only the nested bytes: end position minus placeholder position minus the
      // placeholder itself. For example, a placeholder at 10 and an end at 21 gives 21 - 10 - 1 =
      // 10.
      uint __key_IStart_size = (uint)(__key_IStart_endpos-__key_IStart_bytes-1L);
      // Below 128 the varint length fits in the single placeholder byte, so it is overwritten in
      // place and the position returns to the end of the nested bytes.
      if (__key_IStart_size < 128)
      {
        stream.Position = __key_IStart_bytes;
        stream.WriteByte(((byte)__key_IStart_size));
        stream.Position = __key_IStart_endpos;
      }
      else
      {
        // At 128 or more the varint needs two or more bytes (200 becomes 0xC8 0x01). The length is
        // therefore written from the placeholder onward, and the position is serialized again
        // right after it, replacing the bytes written the first time.
        stream.Position = __key_IStart_bytes;
        ProtocolParser.WriteUInt32(stream, __key_IStart_size);
        SerializablePosition.Serialize(stream, instance.IStart);
      }
      
      if(instance.IEnd == null)
        throw new ArgumentNullException("IEnd", "Required by proto specification.");
      
      // 34 is field 4, length-delimited. End goes through the same placeholder-and-patch steps as
      // Start.
      stream.WriteByte((byte) 34);
      var __key_IEnd_bytes = stream.Position;
      stream.WriteByte((byte)0);//Simulate a uint32, NOTE THAT SOMEONE ELSE MIGHT HAVE ALTERED THE STREAM POSITION!
      SerializablePosition.Serialize(stream, instance.IEnd);
      var __key_IEnd_endpos = stream.Position;
      uint __key_IEnd_size = (uint)(__key_IEnd_endpos-__key_IEnd_bytes-1L);
      if (__key_IEnd_size < 128)
      {
        stream.Position = __key_IEnd_bytes;
        stream.WriteByte(((byte)__key_IEnd_size));
        stream.Position = __key_IEnd_endpos;
      }
      else
      {
        stream.Position = __key_IEnd_bytes;
        ProtocolParser.WriteUInt32(stream, __key_IEnd_size);
        SerializablePosition.Serialize(stream, instance.IEnd);
      }

      
      
      // Tiles is optional. A null array writes no field 5 at all, while any non-null array, even
      // an empty one, is written under key 42 as a length-prefixed byte run.
      if(instance.Tiles != null)
      {
        stream.WriteByte((byte) 42);
        ProtocolParser.WriteBytes(stream, instance.Tiles);
      }
    }

    /// <summary>
    /// Each FieldID constant is the protocol buffers field number. The key bytes in Serialize and
    /// in the Deserialize switches are this number shifted left by three plus the wire type.
    /// </summary>
    private int _Width;
    public const int WidthFieldID = 1;
    public int Width
    {
      get { return _Width; }
      set { _Width = value; }
    }

    private int _Height;
    public const int HeightFieldID = 2;
    public int Height
    {
      get { return _Height; }
      set { _Height = value; }
    }

    private SerializablePosition _Start;
    public const int StartFieldID = 3;
    public SerializablePosition Start
    {
      get { return _Start; }
      set { _Start = value; }
    }
    /// <summary>
    /// Returns the same Start object typed as the interface, not a copy.
    /// </summary>
    public ISerializablePosition IStart { get { return Start; } }

    private SerializablePosition _End;
    public const int EndFieldID = 4;
    public SerializablePosition End
    {
      get { return _End; }
      set { _End = value; }
    }
    public ISerializablePosition IEnd { get { return End; } }

    private byte[] _Tiles;
    public const int TilesFieldID = 5;
    public byte[] Tiles
    {
      get { return _Tiles; }
      set { _Tiles = value; }
    }
    #endregion

    #region  Deserialization Code

    /// <summary>
    /// Reads one map from the current position to the end of the stream, treating all remaining
    /// bytes as this message.
    /// </summary>
    public static SerializableMap Deserialize(Stream stream)
    {
      var instance = new SerializableMap();
      Deserialize(stream, instance);
      return instance;
    }

    #region Length delimited deserialization
    /// <summary>
    /// For a map preceded by a varint byte count, the form in which it appears when nested inside
    /// another message.
    /// </summary>
    public static SerializableMap DeserializeLengthDelimited(Stream stream)
    {
      var instance = new SerializableMap();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    /// <summary>
    /// Reads exactly length bytes from the current position. The count comes from the caller and is
    /// not read from the stream.
    /// </summary>
    public static SerializableMap DeserializeLength(Stream stream, int length)
    {
      var instance = new SerializableMap();
      DeserializeLength(stream, length, instance);
      return instance;
    }
    #endregion

    /// <summary>
    /// Wraps the buffer in a MemoryStream that is disposed after reading, so the whole buffer must
    /// hold one map.
    /// </summary>
    public static SerializableMap Deserialize(byte[] buffer)
    {
      var instance = new SerializableMap();
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Fills an existing instance, so fields absent from the buffer keep their previous values.
    /// </summary>
    public static SerializableMap Deserialize(byte[] buffer, SerializableMap instance)
    {
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Loops until ReadByte returns -1. A scalar or Tiles field that appears twice keeps the last
    /// value, while a repeated position is merged into the existing object.
    /// </summary>
    public static SerializableMap Deserialize(Stream stream, SerializableMap instance)
    {
      while(true)
      {
        int key = stream.ReadByte();
        if(key == -1)
          break;
        switch(key)
        {
          case 8:
            // The varint is read as UInt64 and narrowed to int, which keeps its low 32 bits in an
            // unchecked context.
            instance.Width = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 16:
            instance.Height = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 26:
            // When Start already exists, the nested message is merged into it instead of replacing
            // it.
            if(instance.Start==null)
              instance.Start = SerializablePosition.DeserializeLengthDelimited(stream);
            else
              SerializablePosition.DeserializeLengthDelimited(stream, instance.Start);
            continue;
          case 34:
            if(instance.End==null)
              instance.End = SerializablePosition.DeserializeLengthDelimited(stream);
            else
              SerializablePosition.DeserializeLengthDelimited(stream, instance.End);
            continue;
          case 42:
            instance.Tiles = ProtocolParser.ReadBytes(stream);
            continue;
          // Any other byte begins a possibly multi-byte key that ReadKey completes. Field 0 is
          // rejected, and every other unknown field is skipped by its wire type so the next key is
          // read from the right place.
          default:
            Key k = ProtocolParser.ReadKey((byte)key, stream);
            switch (k.Field)
            {
              case 0:
                throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
            }
            ProtocolParser.SkipKey(stream, k);
            break;
        }
      }
      
      return instance;
    }

    public static SerializableMap DeserializeLengthDelimited(Stream stream, SerializableMap instance)
    {
      // The prefix gives the byte count of the body. Adding the position after the prefix is read
      // turns it into an absolute end offset.
      long endPos = ProtocolParser.ReadUInt32(stream);
      endPos += stream.Position;
      // Unlike the end-of-stream reader, reaching end of stream before endPos throws rather than
      // ending quietly.
      while(stream.Position < endPos)
      {
        int key = stream.ReadByte();
        switch(key)
        {
          case -1:
            throw new EndOfStreamException();
          case 8:
            instance.Width = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 16:
            instance.Height = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 26:
            if(instance.Start==null)
              instance.Start = SerializablePosition.DeserializeLengthDelimited(stream);
            else
              SerializablePosition.DeserializeLengthDelimited(stream, instance.Start);
            continue;
          case 34:
            if(instance.End==null)
              instance.End = SerializablePosition.DeserializeLengthDelimited(stream);
            else
              SerializablePosition.DeserializeLengthDelimited(stream, instance.End);
            continue;
          case 42:
            instance.Tiles = ProtocolParser.ReadBytes(stream);
            continue;
          default:
            Key k = ProtocolParser.ReadKey((byte)key, stream);
            switch (k.Field)
            {
              case 0:
                throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
            }
            ProtocolParser.SkipKey(stream, k);
            break;
        }
      }
      // A nested field that read beyond endPos leaves the position past it, and that case is
      // reported here.
      if (stream.Position != endPos)
        throw new InvalidOperationException("Read past max limit");

      return instance;
    }

    public static SerializableMap DeserializeLength(Stream stream, int length, SerializableMap instance)
    {
      // The end comes from the caller's length, so a length of 0 reads nothing and returns the
      // instance unchanged.
      long endPos = stream.Position+length;
      while(stream.Position < endPos)
      {
        int key = stream.ReadByte();
        switch(key)
        {
          case -1:
            throw new EndOfStreamException();
          case 8:
            instance.Width = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 16:
            instance.Height = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 26:
            if(instance.Start==null)
              instance.Start = SerializablePosition.DeserializeLengthDelimited(stream);
            else
              SerializablePosition.DeserializeLengthDelimited(stream, instance.Start);
            continue;
          case 34:
            if(instance.End==null)
              instance.End = SerializablePosition.DeserializeLengthDelimited(stream);
            else
              SerializablePosition.DeserializeLengthDelimited(stream, instance.End);
            continue;
          case 42:
            instance.Tiles = ProtocolParser.ReadBytes(stream);
            continue;
          default:
            Key k = ProtocolParser.ReadKey((byte)key, stream);
            switch (k.Field)
            {
              case 0:
                throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
            }
            ProtocolParser.SkipKey(stream, k);
            break;
        }
      }
      if (stream.Position != endPos)
        throw new InvalidOperationException("Read past max limit");

      return instance;
    }
    #endregion
  }
}
