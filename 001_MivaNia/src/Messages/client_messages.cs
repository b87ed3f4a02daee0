/*
 * Encodes and decodes two message types, an equipped-item bag and a door, in the protocol buffers
 * wire format using the ProtocolParser helpers. Each Serialize writes a key byte per field, then
 * its value. Nested messages go behind a length prefix that is patched in afterwards, so the
 * output stream must be seekable. All Deserialize overloads end in one of three loops that differ
 * only in where they stop: at end of stream, at a length read from a varint prefix, or at a length
 * the caller passes. Each loop handles known key bytes directly, skips unknown fields and rejects
 * field id 0.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SilentOrbit.ProtocolBuffers;
namespace MivaNia.Messages
{
  /// <summary>
  /// Bag of equipped items: a declared Size plus a repeated list of nested item messages. Serialize
  /// reads only the interface view, so any ISerializableEquippedItemBag can be written.
  /// </summary>
  [global::System.Serializable]
  public class SerializableEquippedItemBag : global::MivaNia.Messages.ISerializableEquippedItemBag
  {
    /// <summary>
    /// Field numbers from the schema; key bytes combine them with a wire type, e.g. field 2 with
    /// wire type 2 gives (2 &lt;&lt; 3) | 2 = 18, written as 0x12.
    /// </summary>
    public const int SizeFieldID = 1;
    public const int SlotsFieldID = 2;
    public SerializableEquippedItemBag () {
    }
    /// <summary>
    /// required int32 Size = 1;
    /// </summary>
    public int Size { get; set; }
    /// <summary>
    /// repeated SerializableEquippedItem Slots = 2;
    /// </summary>
    public List<global::MivaNia.Messages.SerializableEquippedItem> Slots { get; set; }
    /// <summary>
    /// Exposes Slots through the interface as a new array from List.ToArray; a null Slots stays
    /// null, and Serialize then writes no slot entries.
    /// </summary>
    public global::System.Collections.Generic.IEnumerable<global::MivaNia.Messages.ISerializableEquippedItem> ISlots
    {
      get { return Slots == null ? null : Slots.ToArray(); }
    }
    public static void Serialize(Stream stream, global::MivaNia.Messages.ISerializableEquippedItemBag instance)
    {
      // Key 0x8 is field 1 as a varint. Size is always written; a negative value cast to ulong
      // becomes a ten-byte varint, which Deserialize narrows back with the (int) cast.
      stream.WriteByte(0x8);
      ProtocolParser.WriteUInt64(stream, (ulong)instance.Size);
      if (instance.ISlots != null)
        foreach (var entry in instance.ISlots)
        {
          // Each slot is a separate field-2 entry (key 0x12, length-delimited); one byte is
          // reserved for the length before the item's size is known.
          stream.WriteByte(0x12);
          var pos = stream.Position;
          stream.WriteByte(0);
          global::MivaNia.Messages.SerializableEquippedItem.Serialize(stream, entry);
          var newPos = stream.Position;
          var size = (uint)(newPos - pos - 1);
          // A length of 128 or more needs a multi-byte varint, so the single reserved byte is too
          // small. The code rewinds, writes the full length and serializes the entry again so its
          // bytes follow the longer prefix; e.g. a 200-byte item needs the two-byte prefix C8 01,
          // shifting its body by one byte.
          if (size >= 128)
          {
            stream.Position = pos;
            ProtocolParser.WriteUInt32(stream, size);
            global::MivaNia.Messages.SerializableEquippedItem.Serialize(stream, entry);
          }
          else
          {
            // Short lengths fit the reserved byte: patch it in place and jump back to the end of
            // the item.
            stream.Position = pos;
            stream.WriteByte((byte)size);
            stream.Position = newPos;
          }
        }
    }
    /// <summary>
    /// These overloads create a fresh instance and delegate; the byte[] forms wrap the buffer in a
    /// MemoryStream and read all of it as one unprefixed message.
    /// </summary>
    public static global::MivaNia.Messages.SerializableEquippedItemBag Deserialize(Stream stream)
    {
      var instance = new global::MivaNia.Messages.SerializableEquippedItemBag();
      Deserialize(stream, instance);
      return instance;
    }
    public static global::MivaNia.Messages.SerializableEquippedItemBag DeserializeLengthDelimited(Stream stream)
    {
      var instance = new global::MivaNia.Messages.SerializableEquippedItemBag();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }
    public static global::MivaNia.Messages.SerializableEquippedItemBag DeserializeLength(Stream stream, int length)
    {
      var instance = new global::MivaNia.Messages.SerializableEquippedItemBag();
      DeserializeLength(stream, length, instance);
      return instance;
    }
    public static global::MivaNia.Messages.SerializableEquippedItemBag Deserialize(byte[] buffer)
    {
      var instance = new global::MivaNia.Messages.SerializableEquippedItemBag();
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    public static global::MivaNia.Messages.SerializableEquippedItemBag Deserialize(byte[] buffer, global::MivaNia.Messages.SerializableEquippedItemBag instance)
    {
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    /// <summary>
    /// Reads fields until ReadByte reports end of stream, so the message must fill the rest of the
    /// stream. Slots is created if missing and new entries are appended, so reading into an
    /// existing instance adds to its slots while Size is overwritten.
    /// </summary>
    public static global::MivaNia.Messages.SerializableEquippedItemBag Deserialize(Stream stream, global::MivaNia.Messages.SerializableEquippedItemBag instance)
    {
      if(instance.Slots == null)
        instance.Slots = new List<global::MivaNia.Messages.SerializableEquippedItem>();
      while (true)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          break;
        
        // Known single-byte keys: 8 is Size, 18 is one length-prefixed slot item.
        switch (keyByte)
        {
          case 8:
            instance.Size = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 18:
            instance.Slots.Add(global::MivaNia.Messages.SerializableEquippedItem.DeserializeLengthDelimited(stream));
            continue;
        }
        // Any other byte starts a key that may span several bytes; field 0 never occurs in valid
        // data, and other unknown fields are skipped according to their wire type.
        var key = ProtocolParser.ReadKey((byte)keyByte, stream);
        if (key.Field == 0)
          throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
        ProtocolParser.SkipKey(stream, key);
      }
      return instance;
    }
    public static global::MivaNia.Messages.SerializableEquippedItemBag DeserializeLengthDelimited(Stream stream, global::MivaNia.Messages.SerializableEquippedItemBag instance)
    {
      if(instance.Slots == null)
        instance.Slots = new List<global::MivaNia.Messages.SerializableEquippedItem>();
      // The varint prefix plus the current position gives the absolute end of this message, so
      // reading stops there rather than at end of stream and later data is left unread.
      long limit = ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      while (stream.Position < limit)
      {
        int keyByte = stream.ReadByte();
        // Inside a bounded message, running out of bytes is an error rather than a normal end.
        if (keyByte == -1)
          throw new EndOfStreamException();
        
        switch (keyByte)
        {
          case 8:
            instance.Size = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 18:
            instance.Slots.Add(global::MivaNia.Messages.SerializableEquippedItem.DeserializeLengthDelimited(stream));
            continue;
        }
        var key = ProtocolParser.ReadKey((byte)keyByte, stream);
        if (key.Field == 0)
          throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
        ProtocolParser.SkipKey(stream, key);
      }
      // A value that runs past the limit leaves Position beyond it; e.g. limit 10 with a last
      // varint ending at 12 throws here.
      if(stream.Position != limit)
        throw new InvalidOperationException("Read past max limit");
      return instance;
    }
    /// <summary>
    /// Same bounded loop, but the caller supplies the length and no prefix is read; e.g. Position 5
    /// and length 20 give limit 25.
    /// </summary>
    public static global::MivaNia.Messages.SerializableEquippedItemBag DeserializeLength(Stream stream, int length, global::MivaNia.Messages.SerializableEquippedItemBag instance)
    {      if(instance.Slots == null)
        instance.Slots = new List<global::MivaNia.Messages.SerializableEquippedItem>();
      long limit = stream.Position + length;
      while (stream.Position < limit)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new EndOfStreamException();
        
        switch (keyByte)
        {
          case 8:
            instance.Size = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 18:
            instance.Slots.Add(global::MivaNia.Messages.SerializableEquippedItem.DeserializeLengthDelimited(stream));
            continue;
        }
        var key = ProtocolParser.ReadKey((byte)keyByte, stream);
        if (key.Field == 0)
          throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
        ProtocolParser.SkipKey(stream, key);
      }
      if(stream.Position != limit)
        throw new InvalidOperationException("Read past max limit");
      return instance;
    }
  }

  /// <summary>
  /// Door message: a required nested position, a required DoorState sent as a varint, and an
  /// optional PickCount.
  /// </summary>
  [global::System.Serializable]
  public class SerializableDoor : global::MivaNia.Messages.ISerializableDoor
  {
    public const int PositionFieldID = 1;
    public const int StateFieldID = 2;
    public const int PickCountFieldID = 3;
    public SerializableDoor () {
    }
    
    /// <summary>
    /// required SerializablePosition Position = 1;
    /// </summary>
    public global::MivaNia.Messages.SerializablePosition Position { get; set; }
    
    /// <summary>
    /// required DoorState State = 2;
    /// </summary>
    public global::MivaNia.Messages.DoorState State { get; set; }
    
    /// <summary>
    /// optional int32 PickCount = 3;
    /// </summary>
    public int PickCount { get; set; }
    
    /// <summary>
    /// Returns the same Position object, not a copy, for Serialize to read through the interface.
    /// </summary>
    public global::MivaNia.Messages.ISerializablePosition IPosition
    {
      get { return Position; }
    }
    
  
    /// <summary>
    /// Position is checked before anything is written, so a missing one throws without writing any
    /// part of the door.
    /// </summary>
    public static void Serialize(Stream stream, global::MivaNia.Messages.ISerializableDoor instance)
    {
      if (instance.IPosition == null)
        throw new ArgumentNullException("IPosition", "Required by proto specification.");
      // Key 0xa is field 1, length-delimited; the position uses the same reserve-one-byte,
      // patch-or-rewrite length scheme as the bag's slots.
      stream.WriteByte(0xa);
      var pos_Position = stream.Position;
      stream.WriteByte(0);
      global::MivaNia.Messages.SerializablePosition.Serialize(stream, instance.IPosition);
      var newPos_Position = stream.Position;
      var size_Position = (uint)(newPos_Position - pos_Position - 1);
      if (size_Position >= 128)
      {
        stream.Position = pos_Position;
        ProtocolParser.WriteUInt32(stream, size_Position);
        global::MivaNia.Messages.SerializablePosition.Serialize(stream, instance.IPosition);
      }
      else
      {
        stream.Position = pos_Position;
        stream.WriteByte((byte)size_Position);
        stream.Position = newPos_Position;
      }
      
      // 0x10 and 0x18 are fields 2 and 3 as varints; PickCount is written even when zero, though
      // marked optional.
      stream.WriteByte(0x10);
      ProtocolParser.WriteUInt64(stream, (ulong)instance.State);
      stream.WriteByte(0x18);
      ProtocolParser.WriteUInt64(stream, (ulong)instance.PickCount);
    }
    
    public static global::MivaNia.Messages.SerializableDoor Deserialize(Stream stream)
    {
      var instance = new global::MivaNia.Messages.SerializableDoor();
      Deserialize(stream, instance);
      return instance;
    }
    
    public static global::MivaNia.Messages.SerializableDoor DeserializeLengthDelimited(Stream stream)
    {
      var instance = new global::MivaNia.Messages.SerializableDoor();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }
    
    public static global::MivaNia.Messages.SerializableDoor DeserializeLength(Stream stream, int length)
    {
      var instance = new global::MivaNia.Messages.SerializableDoor();
      DeserializeLength(stream, length, instance);
      return instance;
    }
    
    public static global::MivaNia.Messages.SerializableDoor Deserialize(byte[] buffer)
    {
      var instance = new global::MivaNia.Messages.SerializableDoor();
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    public static global::MivaNia.Messages.SerializableDoor Deserialize(byte[] buffer, global::MivaNia.Messages.SerializableDoor instance)
    {
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    /// <summary>
    /// Reads until end of stream without checking required fields, so data lacking field 1 leaves
    /// Position as it was, null for a fresh instance.
    /// </summary>
    public static global::MivaNia.Messages.SerializableDoor Deserialize(Stream stream, global::MivaNia.Messages.SerializableDoor instance)
    {
      while (true)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          break;
        
        switch (keyByte)
        {
          // A repeated field 1 is merged into the existing Position rather than replacing it,
          // following protobuf's merge rule for embedded messages.
          case 10:
            if(instance.Position == null)
              instance.Position = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.Position);
            continue;
          case 16:
            // The enum is cast straight from the varint, so an unlisted number yields an undefined
            // DoorState value rather than an error.
            instance.State = (global::MivaNia.Messages.DoorState)ProtocolParser.ReadUInt64(stream);
            continue;
          case 24:
            instance.PickCount = (int)ProtocolParser.ReadUInt64(stream);
            continue;
        }
        var key = ProtocolParser.ReadKey((byte)keyByte, stream);
        if (key.Field == 0)
          throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
        ProtocolParser.SkipKey(stream, key);
      }
      return instance;
    }
    
    /// <summary>
    /// Bounded by the varint prefix; otherwise the same field handling as the unbounded reader.
    /// </summary>
    public static global::MivaNia.Messages.SerializableDoor DeserializeLengthDelimited(Stream stream, global::MivaNia.Messages.SerializableDoor instance)
    {
      long limit = ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      while (stream.Position < limit)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new EndOfStreamException();
        
        switch (keyByte)
        {
          case 10:
            if(instance.Position == null)
              instance.Position = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.Position);
            continue;
          case 16:
            instance.State = (global::MivaNia.Messages.DoorState)ProtocolParser.ReadUInt64(stream);
            continue;
          case 24:
            instance.PickCount = (int)ProtocolParser.ReadUInt64(stream);
            continue;
        }
        var key = ProtocolParser.ReadKey((byte)keyByte, stream);
        if (key.Field == 0)
          throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
        ProtocolParser.SkipKey(stream, key);
      }
      // Overshooting the prefixed length throws.
      if(stream.Position != limit)
        throw new InvalidOperationException("Read past max limit");
      return instance;
    }
    
    /// <summary>
    /// Variant with a length the caller passes; no prefix is consumed.
    /// </summary>
    public static global::MivaNia.Messages.SerializableDoor DeserializeLength(Stream stream, int length, global::MivaNia.Messages.SerializableDoor instance)
    {
      long limit = stream.Position + length;
      while (stream.Position < limit)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new EndOfStreamException();
        
        switch (keyByte)
        {
          case 10:
            if(instance.Position == null)
              instance.Position = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.Position);
            continue;
          case 16:
            instance.State = (global::MivaNia.Messages.DoorState)ProtocolParser.ReadUInt64(stream);
            continue;
          case 24:
            instance.PickCount = (int)ProtocolParser.ReadUInt64(stream);
            continue;
        }
        var key = ProtocolParser.ReadKey((byte)keyByte, stream);
        if (key.Field == 0)
          throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
        ProtocolParser.SkipKey(stream, key);
      }
      if(stream.Position != limit)
        throw new InvalidOperationException("Read past max limit");
      return instance;
    }
  }

}
