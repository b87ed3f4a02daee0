/*
 * Converts a buff's tick counters, optional spell id, three stat values, five status flags, a
 * repulsiveness value and a revival-rage flag to and from the protocol buffers wire format, using
 * the SilentOrbit ProtocolParser helpers. Serialize writes the fields in ascending field order and
 * leaves out only a null SpellId. Each Deserialize entry point creates or takes an instance and
 * passes it to one of three read loops. The loops differ only in where they stop: at the end of
 * the stream, at a length read from a varint prefix, or at a length the caller gives. Each loop
 * overwrites only the fields it finds, so fields absent from the input keep their earlier values.
 */
namespace MivaNia.Messages {
  [global::System.Serializable]
  public class SerializableBuff : ISerializableBuff
  {
    /// <summary>
    /// Field numbers on the wire. Each single-byte key used below is the field number shifted left
    /// three bits, with the wire type in the low three bits. For example, Strength gives 10
    /// &lt;&lt; 3 | 0 (varint) = 80, and SpellId gives 5 &lt;&lt; 3 | 2 (length-delimited) = 42.
    /// Only the IDs from 20 up are referenced by name, in the second switch of each read loop.
    /// </summary>
    public const int TicksLeftFieldID = 1;
    public const int TicksTotalFieldID = 2;
    public const int SpellIdFieldID = 5;
    public const int StrengthFieldID = 10;
    public const int AgilityFieldID = 11;
    public const int BrainsFieldID = 12;
    public const int ConfusionFieldID = 20;
    public const int PoisonFieldID = 21;
    public const int InvisibilityFieldID = 22;
    public const int SupersizeFieldID = 23;
    public const int FreezeFieldID = 24;
    public const int RepulsivenessFieldID = 30;
    public const int RevivalRageFieldID = 40;

    /// <summary>
    /// Leaves every number at zero, every flag false and SpellId null, and a freshly created
    /// instance reports these values for any field missing from the input.
    /// </summary>
    public SerializableBuff() {}

    /// <summary>
    /// Writes the fields straight to the stream with no length prefix, so a reader must learn where
    /// the message ends from the end of the stream or from a separately written length. Zero values
    /// and false flags are still written; for example, TicksLeft = 0 becomes the two bytes 8, 0.
    /// </summary>
    public static void Serialize(global::System.IO.Stream stream, ISerializableBuff instance)
    {
      stream.WriteByte(8);
      // The int is cast to ulong, so a negative value sign-extends and takes the full ten-byte
      // varint. The (int) cast on reading keeps the low 32 bits and restores the value, so -1
      // round-trips.
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TicksLeft);
      stream.WriteByte(16);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TicksTotal);
      // A null SpellId is left out entirely, and the reader then keeps whatever SpellId the target
      // instance already had.
      if (instance.SpellId != null)
      {
        stream.WriteByte(42);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.SpellId);
      }
      stream.WriteByte(80);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Strength);
      stream.WriteByte(88);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Agility);
      stream.WriteByte(96);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Brains);
      // Field 20 gives key 20 << 3 = 160, which needs two varint bytes: 160 & 0x7F with the
      // continuation bit set is 160, then 160 >> 7 = 1. The flags that follow use the same
      // two-byte form.
      stream.WriteByte(160);
      stream.WriteByte(1);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.Confusion);
      stream.WriteByte(168);
      stream.WriteByte(1);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.Poison);
      stream.WriteByte(176);
      stream.WriteByte(1);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.Invisibility);
      stream.WriteByte(184);
      stream.WriteByte(1);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.Supersize);
      stream.WriteByte(192);
      stream.WriteByte(1);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.Freeze);
      stream.WriteByte(240);
      stream.WriteByte(1);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Repulsiveness);
      // RevivalRage is field 40, so its key 40 << 3 = 320 encodes as 320 & 0x7F | 0x80 = 192
      // followed by 320 >> 7 = 2.
      stream.WriteByte(192);
      stream.WriteByte(2);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.RevivalRage);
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
    private string _SpellId = null;
    public string SpellId
    {
      get { return _SpellId; }
      set { _SpellId = value; }
    }
    private int _Strength;
    public int Strength
    {
      get { return _Strength; }
      set { _Strength = value; }
    }
    private int _Agility;
    public int Agility
    {
      get { return _Agility; }
      set { _Agility = value; }
    }
    private int _Brains;
    public int Brains
    {
      get { return _Brains; }
      set { _Brains = value; }
    }
    private bool _Confusion;
    public bool Confusion
    {
      get { return _Confusion; }
      set { _Confusion = value; }
    }
    private bool _Poison;
    public bool Poison
    {
      get { return _Poison; }
      set { _Poison = value; }
    }
    private bool _Invisibility;
    public bool Invisibility
    {
      get { return _Invisibility; }
      set { _Invisibility = value; }
    }
    private bool _Supersize;
    public bool Supersize
    {
      get { return _Supersize; }
      set { _Supersize = value; }
    }
    private bool _Freeze;
    public bool Freeze
    {
      get { return _Freeze; }
      set { _Freeze = value; }
    }
    private int _Repulsiveness;
    public int Repulsiveness
    {
      get { return _Repulsiveness; }
      set { _Repulsiveness = value; }
    }
    private bool _RevivalRage;
    public bool RevivalRage
    {
      get { return _RevivalRage; }
      set { _RevivalRage = value; }
    }

    /// <summary>
    /// Reads until the stream reports end of data, so from its current position the stream must
    /// hold only this one message.
    /// </summary>
    public static SerializableBuff Deserialize(global::System.IO.Stream stream)
    {
      // The new instance starts from the constructor's defaults, so any field missing from the
      // stream comes back as zero, false or null.
      SerializableBuff result = new SerializableBuff();
      Deserialize(stream, result);
      return result;
    }

    /// <summary>
    /// Expects a varint byte count in front of the message itself, the form used for nested or
    /// back-to-back messages.
    /// </summary>
    public static SerializableBuff DeserializeLengthDelimited(global::System.IO.Stream stream)
    {
      SerializableBuff result = new SerializableBuff();
      DeserializeLengthDelimited(stream, result);
      return result;
    }

    /// <summary>
    /// Reads exactly length bytes from the current position; no prefix is read.
    /// </summary>
    public static SerializableBuff DeserializeLength(global::System.IO.Stream stream, int length)
    {
      SerializableBuff result = new SerializableBuff();
      DeserializeLength(stream, length, result);
      return result;
    }

    /// <summary>
    /// Wraps the buffer in a MemoryStream and reads it to its end, so the whole buffer must be one
    /// message.
    /// </summary>
    public static SerializableBuff Deserialize(byte[] buffer)
    {
      SerializableBuff result = new SerializableBuff();
      using (global::System.IO.MemoryStream memoryStream = new global::System.IO.MemoryStream(buffer))
      {
        Deserialize(memoryStream, result);
      }
      return result;
    }

    /// <summary>
    /// Fills the given instance instead of a new one, so fields missing from the buffer keep their
    /// current values; the same instance is returned.
    /// </summary>
    public static SerializableBuff Deserialize(byte[] buffer, SerializableBuff instance)
    {
      using (global::System.IO.MemoryStream memoryStream = new global::System.IO.MemoryStream(buffer))
      {
        Deserialize(memoryStream, instance);
      }
      return instance;
    }

    /// <summary>
    /// Core read loop for a message that runs to the end of the stream. Keys for fields 1 to 12 fit
    /// in one byte and are matched directly. Any other first byte goes to ReadKey, which completes
    /// a multi-byte varint key and splits it into field number and wire type. Running out of data
    /// between fields ends the read normally.
    /// </summary>
    public static SerializableBuff Deserialize(global::System.IO.Stream stream, SerializableBuff instance)
    {
      while (true)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          break;

        // Fast path: for these fields the first byte is already the whole key, so no key decoding
        // is done.
        switch (keyByte)
        {
          case 8:
            instance.TicksLeft = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 16:
            instance.TicksTotal = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 42:
            instance.SpellId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 80:
            instance.Strength = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 88:
            instance.Agility = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 96:
            instance.Brains = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
        }

        // ReadKey receives the byte already consumed so it can continue a key longer than one
        // byte, such as 160, 1 for Confusion.
        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
        switch (key.Field)
        {
          // Field number 0 is never valid in protocol buffers, so it points to a corrupt or
          // misaligned stream.
          case 0:
            throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
          case ConfusionFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.Confusion = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case PoisonFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.Poison = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case InvisibilityFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.Invisibility = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case SupersizeFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.Supersize = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case FreezeFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.Freeze = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case RepulsivenessFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.Repulsiveness = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case RevivalRageFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.RevivalRage = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          // Unknown fields are passed over according to their wire type, so data written with
          // extra fields can still be read.
          default:
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
            break;
        }
      }
      return instance;
    }

    /// <summary>
    /// The stream must support Position. The prefix is read first, and the limit is set relative to
    /// the position after it. For example, a prefix of 7 read at offset 20 leaves Position at 21
    /// and the limit at 28.
    /// </summary>
    public static SerializableBuff DeserializeLengthDelimited(global::System.IO.Stream stream, SerializableBuff instance)
    {
      long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      while (true)
      {
        // Reaching the limit exactly ends the message. Going past it means a field ran over the
        // declared length, and that throws.
        if (stream.Position >= limit)
        {
          if (stream.Position == limit)
            break;
          throw new global::System.InvalidOperationException("Read past max limit");
        }

        int keyByte = stream.ReadByte();
        // Unlike the unbounded loop, running out of data before the limit is an error here.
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
          case 42:
            instance.SpellId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 80:
            instance.Strength = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 88:
            instance.Agility = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 96:
            instance.Brains = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
        }

        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
        switch (key.Field)
        {
          case 0:
            throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
          case ConfusionFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.Confusion = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case PoisonFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.Poison = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case InvisibilityFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.Invisibility = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case SupersizeFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.Supersize = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case FreezeFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.Freeze = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case RepulsivenessFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.Repulsiveness = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case RevivalRageFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.RevivalRage = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          default:
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
            break;
        }
      }
      return instance;
    }

    /// <summary>
    /// Same loop as the length-delimited form, but the caller supplies the byte count and no prefix
    /// is consumed; a length of 0 returns the instance unchanged.
    /// </summary>
    public static SerializableBuff DeserializeLength(global::System.IO.Stream stream, int length, SerializableBuff instance)
    {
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
          case 42:
            instance.SpellId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 80:
            instance.Strength = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 88:
            instance.Agility = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 96:
            instance.Brains = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
        }

        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
        switch (key.Field)
        {
          case 0:
            throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
          case ConfusionFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.Confusion = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case PoisonFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.Poison = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case InvisibilityFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.Invisibility = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case SupersizeFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.Supersize = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case FreezeFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.Freeze = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case RepulsivenessFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.Repulsiveness = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case RevivalRageFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.RevivalRage = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          default:
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
            break;
        }
      }
      return instance;
    }
  }
}
