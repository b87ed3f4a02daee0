/*
 * Encodes a shape (width, height and a 64-bit mask) as a Protocol Buffers message using the
 * SilentOrbit ProtocolParser helpers, and decodes it from a stream or byte array. Serialize writes
 * the three fields as varints in field order. Every Deserialize overload feeds one of three read
 * loops, which differ only in where reading stops: at end of stream, at a varint length prefix, or
 * at a length the caller gives.
 */
namespace MivaNia.Messages
{
  [global::System.Serializable]
  public class SerializableShape : ISerializableShape
  {
    /// <summary>
    /// Each field number shows up in its key byte as (field &lt;&lt; 3) | wire type 0, so field 1
    /// becomes 8, field 2 becomes 16 and field 3 becomes 24.
    /// </summary>
    public const int WidthFieldID = 1;
    public const int HeightFieldID = 2;
    public const int MaskFieldID = 3;
    
    public SerializableShape() {
    }
    
    /// <summary>
    /// All three fields are written, even when they are zero. For Width 3, Height 2 and Mask 5 the
    /// output is 08 03 10 02 18 05. No length prefix is written.
    /// </summary>
    public static void Serialize(global::System.IO.Stream stream, ISerializableShape instance) {
      stream.WriteByte((byte)8);
      // A negative int cast to ulong is sign-extended, so it is written as a ten-byte varint. The
      // (int) cast on read turns it back into the original value.
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Width);
      stream.WriteByte((byte)16);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Height);
      stream.WriteByte((byte)24);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Mask);
    }
    
    public int Width { get; set; }
    public int Height { get; set; }
    public long Mask { get; set; }

    public static SerializableShape Deserialize(global::System.IO.Stream stream) {
      var instance = new SerializableShape();
      Deserialize(stream, instance);
      return instance;
    }

    public static SerializableShape DeserializeLengthDelimited(global::System.IO.Stream stream) {
      var instance = new SerializableShape();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    public static SerializableShape DeserializeLength(global::System.IO.Stream stream, int length) {
      var instance = new SerializableShape();
      DeserializeLength(stream, length, instance);
      return instance;
    }
    
    public static SerializableShape Deserialize(byte[] buffer) {
      var instance = new SerializableShape();
      using (var ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Fields missing from the buffer keep the values already on the instance, so this call merges
    /// into the instance rather than resetting it.
    /// </summary>
    public static SerializableShape Deserialize(byte[] buffer, SerializableShape instance) {
      using (var ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    public static SerializableShape Deserialize(global::System.IO.Stream stream, SerializableShape instance) {
      while (true) {
        // Reading stops only at end of stream, so all remaining bytes count as one message.
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          break;
        switch (keyByte) {
            case 8:
              instance.Width = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
              continue;
            case 16:
              instance.Height = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
              continue;
            case 24:
              instance.Mask = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
              continue;
            default:
              // ReadKey finishes decoding a multi-byte key from the byte already read. SkipKey
              // then moves past the value according to its wire type, so unknown fields are
              // ignored.
              var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
              uint field = key.Field;
              // Field number 0 is never valid and usually means the reader has lost its place in
              // the data.
              if (field == 0)
                throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
              SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
              continue;
        }
      }
      return instance;
    }

    public static SerializableShape DeserializeLengthDelimited(global::System.IO.Stream stream, SerializableShape instance) {
      // The prefix counts bytes from just after itself, and adding Position needs a stream that
      // reports its position. For the example above the prefix is 06.
      long limit = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      while (stream.Position < limit) {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();
        switch (keyByte) {
            case 8:
              instance.Width = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
              continue;
            case 16:
              instance.Height = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
              continue;
            case 24:
              instance.Mask = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
              continue;
            default:
              var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
              uint field = key.Field;
              if (field == 0)
                throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
              SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
              continue;
        }
      }
      // A value that runs past the limit leaves Position beyond it. This check reports that case
      // instead of quietly taking bytes from the next message.
      if (stream.Position != limit)
        throw new global::System.InvalidOperationException("Read past max limit");
      return instance;
    }
    
    public static SerializableShape DeserializeLength(global::System.IO.Stream stream, int length, SerializableShape instance) {
      // This works like the length-delimited loop, except that the caller supplies the byte count.
      long limit = stream.Position + length;
      while (stream.Position < limit) {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();
        switch (keyByte) {
            case 8:
              instance.Width = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
              continue;
            case 16:
              instance.Height = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
              continue;
            case 24:
              instance.Mask = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
              continue;
            default:
              var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
              uint field = key.Field;
              if (field == 0)
                throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
              SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
              continue;
        }
      }
      if (stream.Position != limit)
        throw new global::System.InvalidOperationException("Read past max limit");
      return instance;
    }
  }
  
}
