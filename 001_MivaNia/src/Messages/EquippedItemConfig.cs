/*
 * Reads and writes one equipped item as a Protocol Buffers message: a nested item config (field
 * 1), a slot type (field 2) and a slot index (field 3). Serialize writes the fields in ascending
 * field order and requires the nested item to be set. The Deserialize family all share one loop:
 * read a key byte, dispatch on it, and skip any field it does not recognise. The loop stops at the
 * end of the stream, at a length prefix read from the stream, or at a length the caller gives.
 */
namespace MivaNia.Messages {
  [System.Serializable]
  public class EquippedItemConfig : IEquippedItemConfig {
    /// <summary>
    /// Each key byte on the wire is (field id &lt;&lt; 3) | wire type: field 1 length-delimited
    /// gives 10, field 2 varint gives 16, field 3 varint gives 24. These are the literal bytes
    /// written and matched below.
    /// </summary>
    public const int itemFieldID = 1;
    public const int slot_typeFieldID = 2;
    public const int slot_indexFieldID = 3;
    
    public EquippedItemConfig() {
    }
    
    public static void Serialize(System.IO.Stream stream, IEquippedItemConfig instance) {
      // Field 1 is required. A null item is rejected before any byte is written, so the stream is
      // not left holding a partial message.
      if (instance.Iitem == null) {
        throw new System.ArgumentNullException("Iitem", "Required by proto specification.");
      }
      stream.WriteByte(10);
      // The body length is unknown until the item is written, so one placeholder byte is reserved
      // and patched afterwards. Example: placeholder at P, a 5-byte body ends at P+6, so the
      // length is P+6-P-1 = 5. That single byte is written at P and the position returns to P+6.
      long length_ptr_item = stream.Position;
      stream.WriteByte(0);//Length
      ItemConfig.Serialize(stream, instance.Iitem);
      long length_item = stream.Position - length_ptr_item - 1;
      if (length_item < 128) {
        stream.Position = length_ptr_item;
        stream.WriteByte((byte)length_item);
        stream.Position = length_ptr_item + length_item + 1;//Interlude into next field
      } else {
        // A length of 128 or more needs a varint of at least two bytes, which would overlap the
        // body's first byte. The prefix is written at P and the item is serialized again right
        // after it. Example: 200 is written as bytes 0xC8 0x01, and the body then starts at P+2.
        stream.Position = length_ptr_item;
        SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)length_item);
        ItemConfig.Serialize(stream, instance.Iitem);
      }
      stream.WriteByte(16);
      // The enum is written as a varint of its underlying value, converted to ulong.
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.slot_type);
      stream.WriteByte(24);
      // A negative index is sign-extended to ulong and becomes a 10-byte varint. Example: -1 is
      // written as 2^64-1, and the (int) cast on read turns it back into -1.
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.slot_index);
    }
    
    public ItemConfig item { get; set; }
    /// <summary>
    /// Returns the same object as item, typed through its interface so that Serialize can accept
    /// any IEquippedItemConfig.
    /// </summary>
    public IItemConfig Iitem {
      get { return item; }
    }
    
    public EquipSlotType slot_type { get; set; }
    
    public int slot_index { get; set; }
    
    /// <summary>
    /// Reads fields until the stream ends, so the message must be the last data in the stream.
    /// </summary>
    public static EquippedItemConfig Deserialize(System.IO.Stream stream) {
      EquippedItemConfig instance = new EquippedItemConfig();
      Deserialize(stream, instance);
      return instance;
    }
    
    public static EquippedItemConfig DeserializeLengthDelimited(System.IO.Stream stream) {
      EquippedItemConfig instance = new EquippedItemConfig();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }
    
    public static EquippedItemConfig DeserializeLength(System.IO.Stream stream, int length) {
      EquippedItemConfig instance = new EquippedItemConfig();
      DeserializeLength(stream, length, instance);
      return instance;
    }
    
    /// <summary>
    /// The MemoryStream covers the whole buffer, and the using statement disposes it after the
    /// single Deserialize call.
    /// </summary>
    public static EquippedItemConfig Deserialize(byte[] buffer) {
      EquippedItemConfig instance = new EquippedItemConfig();
      using (System.IO.MemoryStream ms = new System.IO.MemoryStream(buffer))
      Deserialize(ms, instance);
      return instance;
    }
    
    public static EquippedItemConfig Deserialize(byte[] buffer, EquippedItemConfig instance) {
      using (System.IO.MemoryStream ms = new System.IO.MemoryStream(buffer))
      Deserialize(ms, instance);
      return instance;
    }
    
    /// <summary>
    /// Fills an existing instance. If a field appears more than once, the last slot_type and
    /// slot_index win, while repeated item entries are merged into one object. If field 1 never
    /// appears, item stays null, and Serialize throws on that instance.
    /// </summary>
    public static EquippedItemConfig Deserialize(System.IO.Stream stream, EquippedItemConfig instance) {
      while (true) {
        int keyByte = stream.ReadByte();
        if (keyByte == -1) {
          break;
        }
        switch (keyByte) {
          
          case 10:
            // A second occurrence of field 1 is merged into the existing item rather than
            // replacing it.
            if (instance.item == null) {
              instance.item = ItemConfig.DeserializeLengthDelimited(stream);
            } else {
              ItemConfig.DeserializeLengthDelimited(stream, instance.item);
            }
            continue;
            
          case 16:
            instance.slot_type = (EquipSlotType)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
            
          case 24:
            instance.slot_index = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
        }
        
        // Reached for any key byte not handled above: a multi-byte key or an unknown field.
        // ReadKey finishes decoding the key, field 0 is invalid in the format, and SkipKey moves
        // past the value according to its wire type.
        var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
        uint field = key.Field;
        if (field == 0)
          throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
        SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
      }
      return instance;
    }
    
    /// <summary>
    /// Reads a varint length prefix first, then parses fields only up to startPos + length, so
    /// following data in the stream is left unread.
    /// </summary>
    public static EquippedItemConfig DeserializeLengthDelimited(System.IO.Stream stream, EquippedItemConfig instance) {
      long length = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
      long startPos = stream.Position;
      while (stream.Position < startPos + length) {
        int keyByte = stream.ReadByte();
        if (keyByte == -1) {
          throw new System.IO.EndOfStreamException();
        }
        switch (keyByte) {
          
          case 10:
            if (instance.item == null) {
              instance.item = ItemConfig.DeserializeLengthDelimited(stream);
            } else {
              ItemConfig.DeserializeLengthDelimited(stream, instance.item);
            }
            continue;
            
          case 16:
            instance.slot_type = (EquipSlotType)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
            
          case 24:
            instance.slot_index = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
        }
        
        var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
        uint field = key.Field;
        if (field == 0)
          throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
        SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
      }
      
      // A nested read that crosses the declared end leaves the position past the limit. That is
      // reported here instead of being accepted.
      if (stream.Position != startPos + length) {
        throw new System.InvalidOperationException("Read past max limit");
      }
      
      return instance;
    }
    
    /// <summary>
    /// Same as the length-delimited variant, but the caller supplies the byte count and no prefix
    /// is read.
    /// </summary>
    public static EquippedItemConfig DeserializeLength(System.IO.Stream stream, int length, EquippedItemConfig instance) {
      long startPos = stream.Position;
      while (stream.Position < startPos + length) {
        int keyByte = stream.ReadByte();
        if (keyByte == -1) {
          throw new System.IO.EndOfStreamException();
        }
        switch (keyByte) {
          
          case 10:
            if (instance.item == null) {
              instance.item = ItemConfig.DeserializeLengthDelimited(stream);
            } else {
              ItemConfig.DeserializeLengthDelimited(stream, instance.item);
            }
            continue;
            
          case 16:
            instance.slot_type = (EquipSlotType)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
            
          case 24:
            instance.slot_index = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
        }
        
        var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
        uint field = key.Field;
        if (field == 0)
          throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
        SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
      }
      
      if (stream.Position != startPos + length) {
        throw new System.InvalidOperationException("Read past max limit");
      }
      
      return instance;
    }
  }
  
}
