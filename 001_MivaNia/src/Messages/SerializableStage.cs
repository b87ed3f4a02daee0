/*
 * Converts a dungeon stage to and from the protocol buffers wire format. A stage holds a depth, a
 * required map, repeated actors, items, smoke effects and doors, a required visibility byte array,
 * several counters and a finished flag. Serialize writes the fields in field-number order, nesting
 * the map and each list entry as a length-prefixed message whose length is patched after the
 * nested Serialize call, so the stream must allow setting Position. The three reader variants
 * share one key switch and differ only in how the message end is found. Each reader first makes
 * sure the four lists exist, then appends one entry per repeated key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
  /// <summary>
  /// Stores each field as a plain property. The I-prefixed getters present the map and lists as the
  /// interface types Serialize takes.
  /// </summary>
  [Serializable()]
  public class SerializableStage : ISerializableStage
  {
    public SerializableStage()
    {
    }
    #region  Serialization Code

    /// <summary>
    /// Fields are written in ascending field number, 0 through 20. The readers do not rely on that
    /// order, since they switch on each key as it arrives.
    /// </summary>
    public static void Serialize(Stream stream, ISerializableStage instance)
    {
      
      // Byte 0 is field 0 with varint wire type. The readers match byte 0 as DepthInDungeon before
      // their default branch is reached.
      stream.WriteByte((byte) 0);
      ProtocolParser.WriteUInt64(stream, (UInt64) instance.DepthInDungeon);
      
      // The map is required. When it is missing this throws after DepthInDungeon has already been
      // written.
      if(instance.IMap == null)
        throw new ArgumentNullException("IMap", "Required by proto specification.");
      
      // 10 is field 1, length-delimited; the map is framed with a one-byte length placeholder.
      stream.WriteByte((byte) 10);
      var __key_IMap_bytes = stream.Position;
      stream.WriteByte((byte)0);//Simulate a uint32, NOTE THAT SOMEONE ELSE MIGHT HAVE ALTERED THE STREAM POSITION!
      SerializableMap.Serialize(stream, instance.IMap);
      var __key_IMap_endpos = stream.Position;
      // The nested size excludes the placeholder byte. For example, a map ending at 141 with its
      // placeholder at 100 has size 141 - 100 - 1 = 40, which fits one byte.
      uint __key_IMap_size = (uint)(__key_IMap_endpos-__key_IMap_bytes-1L);
      if (__key_IMap_size < 128)
      {
        stream.Position = __key_IMap_bytes;
        stream.WriteByte(((byte)__key_IMap_size));
        stream.Position = __key_IMap_endpos;
      }
      else
      {
        // For a size of 128 or more the multi-byte varint length runs past the placeholder, so the
        // map is written once more right after the length, replacing the first copy.
        stream.Position = __key_IMap_bytes;
        ProtocolParser.WriteUInt32(stream, __key_IMap_size);
        SerializableMap.Serialize(stream, instance.IMap);
      }

      // A null list and an empty list both write nothing. Each entry becomes its own field-2
      // record, which is how protocol buffers encodes a repeated message, and the readers append
      // them back in the same order.
      if (instance.IActors != null)
      {
            // IActors returns a freshly copied array, so this loop walks a snapshot of Actors.
            foreach (var __itm in instance.IActors)
            {
        
              stream.WriteByte((byte) 18);
              var __key__IActors_bytes = stream.Position;
              stream.WriteByte((byte)0);//Simulate a uint32, NOTE THAT SOMEONE ELSE MIGHT HAVE ALTERED THE STREAM POSITION!
              SerializableActor.Serialize(stream, __itm);
              var __key__IActors_endpos = stream.Position;
              // Same size rule as the map: only the bytes SerializableActor.Serialize wrote after
              // the one-byte placeholder are counted.
              uint __key__IActors_size = (uint)(__key__IActors_endpos-__key__IActors_bytes-1L);
              if (__key__IActors_size < 128)
              {
                stream.Position = __key__IActors_bytes;
                stream.WriteByte(((byte)__key__IActors_size));
                stream.Position = __key__IActors_endpos;
              }
              else
              {
                // A large actor gets the same rewind, multi-byte length and second write as the
                // map.
                stream.Position = __key__IActors_bytes;
                ProtocolParser.WriteUInt32(stream, __key__IActors_size);
                SerializableActor.Serialize(stream, __itm);
              }

            }
      }

      if (instance.IItems != null)
      {
            foreach (var __itm in instance.IItems)
            {
        
              // 26 is field 3, length-delimited. Each item is framed with the same
              // placeholder-and-patch steps.
              stream.WriteByte((byte) 26);
              var __key__IItems_bytes = stream.Position;
              stream.WriteByte((byte)0);//Simulate a uint32, NOTE THAT SOMEONE ELSE MIGHT HAVE ALTERED THE STREAM POSITION!
              SerializableItem.Serialize(stream, __itm);
              var __key__IItems_endpos = stream.Position;
              uint __key__IItems_size = (uint)(__key__IItems_endpos-__key__IItems_bytes-1L);
              if (__key__IItems_size < 128)
              {
                stream.Position = __key__IItems_bytes;
                stream.WriteByte(((byte)__key__IItems_size));
                stream.Position = __key__IItems_endpos;
              }
              else
              {
                stream.Position = __key__IItems_bytes;
                ProtocolParser.WriteUInt32(stream, __key__IItems_size);
                SerializableItem.Serialize(stream, __itm);
              }

            }
      }

      
      // Visibility is required but only null is rejected, so an empty array passes. It is then
      // written as one length-prefixed byte run under key 34.
      if(instance.Visibility == null)
        throw new ArgumentNullException("Visibility", "Required by proto specification.");
      
      
      stream.WriteByte((byte) 34);
      ProtocolParser.WriteBytes(stream, instance.Visibility);

      if (instance.ISmokeEffects != null)
      {
            foreach (var __itm in instance.ISmokeEffects)
            {
        
              // 42 is field 5. Each smoke effect becomes one length-delimited record.
              stream.WriteByte((byte) 42);
              var __key__ISmokeEffects_bytes = stream.Position;
              stream.WriteByte((byte)0);//Simulate a uint32, NOTE THAT SOMEONE ELSE MIGHT HAVE ALTERED THE STREAM POSITION!
              SerializableSmokeEffect.Serialize(stream, __itm);
              var __key__ISmokeEffects_endpos = stream.Position;
              uint __key__ISmokeEffects_size = (uint)(__key__ISmokeEffects_endpos-__key__ISmokeEffects_bytes-1L);
              if (__key__ISmokeEffects_size < 128)
              {
                stream.Position = __key__ISmokeEffects_bytes;
                stream.WriteByte(((byte)__key__ISmokeEffects_size));
                stream.Position = __key__ISmokeEffects_endpos;
              }
              else
              {
                stream.Position = __key__ISmokeEffects_bytes;
                ProtocolParser.WriteUInt32(stream, __key__ISmokeEffects_size);
                SerializableSmokeEffect.Serialize(stream, __itm);
              }

            }
      }

      // 48 is field 6 as a varint. ItemIdCounter is written unconditionally, even when it is zero.
      stream.WriteByte((byte) 48);
      ProtocolParser.WriteUInt64(stream, (UInt64) instance.ItemIdCounter);

      if (instance.IDoors != null)
      {
            foreach (var __itm in instance.IDoors)
            {
        
              // 58 is field 7, length-delimited. Doors are framed like the other repeated
              // messages.
              stream.WriteByte((byte) 58);
              var __key__IDoors_bytes = stream.Position;
              stream.WriteByte((byte)0);//Simulate a uint32, NOTE THAT SOMEONE ELSE MIGHT HAVE ALTERED THE STREAM POSITION!
              SerializableDoor.Serialize(stream, __itm);
              var __key__IDoors_endpos = stream.Position;
              uint __key__IDoors_size = (uint)(__key__IDoors_endpos-__key__IDoors_bytes-1L);
              if (__key__IDoors_size < 128)
              {
                stream.Position = __key__IDoors_bytes;
                stream.WriteByte(((byte)__key__IDoors_size));
                stream.Position = __key__IDoors_endpos;
              }
              else
              {
                stream.Position = __key__IDoors_bytes;
                ProtocolParser.WriteUInt32(stream, __key__IDoors_size);
                SerializableDoor.Serialize(stream, __itm);
              }

            }
      }

      // Field numbers jump from 7 to 10 here: 80, 88 and 96 are fields 10, 11 and 12 as varints,
      // each written unconditionally.
      stream.WriteByte((byte) 80);
      ProtocolParser.WriteUInt64(stream, (UInt64) instance.TotalMonsterCount);
      stream.WriteByte((byte) 88);
      ProtocolParser.WriteUInt64(stream, (UInt64) instance.ExplorableTileCount);
      stream.WriteByte((byte) 96);
      ProtocolParser.WriteUInt64(stream, (UInt64) instance.TotalGoldCount);
      // Field 20 needs a two-byte key. (20 << 3) | 0 = 160, whose low seven bits are 32; 32 | 0x80
      // gives the first byte 160, and 160 >> 7 gives the second byte 1.
      stream.WriteByte((byte) 160);
      stream.WriteByte((byte) 1);
      ProtocolParser.WriteBool(stream, instance.IsFinished);
    }

    /// <summary>
    /// The constants below are the field numbers behind the key bytes. Only IsFinishedFieldID is
    /// referenced in code, in the default branch of each reader.
    /// </summary>
    private int _DepthInDungeon;
    public const int DepthInDungeonFieldID = 0;
    public int DepthInDungeon
    {
      get { return _DepthInDungeon; }
      set { _DepthInDungeon = value; }
    }

    private SerializableMap _Map;
    public const int MapFieldID = 1;
    public SerializableMap Map
    {
      get { return _Map; }
      set { _Map = value; }
    }
    /// <summary>
    /// Returns the same Map object typed as the interface Serialize reads.
    /// </summary>
    public ISerializableMap IMap { get { return Map; } }

    private List<SerializableActor> _Actors;
    public const int ActorsFieldID = 2;
    public List<SerializableActor> Actors
    {
      get { return _Actors; }
      set { _Actors = value; }
    }
    /// <summary>
    /// Returns null when Actors is null, otherwise a new array copied from the list, so later
    /// changes to the list do not affect what the caller holds.
    /// </summary>
    public System.Collections.Generic.IEnumerable<ISerializableActor> IActors { get { return Actors == null ? null : Actors.ToArray();} }

    private List<SerializableItem> _Items;
    public const int ItemsFieldID = 3;
    public List<SerializableItem> Items
    {
      get { return _Items; }
      set { _Items = value; }
    }
    /// <summary>
    /// Like IActors: null stays null, otherwise a copied array of Items.
    /// </summary>
    public System.Collections.Generic.IEnumerable<ISerializableItem> IItems { get { return Items == null ? null : Items.ToArray();} }

    private byte[] _Visibility;
    public const int VisibilityFieldID = 4;
    public byte[] Visibility
    {
      get { return _Visibility; }
      set { _Visibility = value; }
    }

    private List<SerializableSmokeEffect> _SmokeEffects;
    public const int SmokeEffectsFieldID = 5;
    public List<SerializableSmokeEffect> SmokeEffects
    {
      get { return _SmokeEffects; }
      set { _SmokeEffects = value; }
    }
    /// <summary>
    /// Like IActors: null stays null, otherwise a copied array of SmokeEffects.
    /// </summary>
    public System.Collections.Generic.IEnumerable<ISerializableSmokeEffect> ISmokeEffects { get { return SmokeEffects == null ? null : SmokeEffects.ToArray();} }

    private int _ItemIdCounter;
    public const int ItemIdCounterFieldID = 6;
    public int ItemIdCounter
    {
      get { return _ItemIdCounter; }
      set { _ItemIdCounter = value; }
    }

    private List<SerializableDoor> _Doors;
    public const int DoorsFieldID = 7;
    public List<SerializableDoor> Doors
    {
      get { return _Doors; }
      set { _Doors = value; }
    }
    /// <summary>
    /// Like IActors: null stays null, otherwise a copied array of Doors.
    /// </summary>
    public System.Collections.Generic.IEnumerable<ISerializableDoor> IDoors { get { return Doors == null ? null : Doors.ToArray();} }

    private int _TotalMonsterCount;
    public const int TotalMonsterCountFieldID = 10;
    public int TotalMonsterCount
    {
      get { return _TotalMonsterCount; }
      set { _TotalMonsterCount = value; }
    }

    private int _ExplorableTileCount;
    public const int ExplorableTileCountFieldID = 11;
    public int ExplorableTileCount
    {
      get { return _ExplorableTileCount; }
      set { _ExplorableTileCount = value; }
    }

    private int _TotalGoldCount;
    public const int TotalGoldCountFieldID = 12;
    public int TotalGoldCount
    {
      get { return _TotalGoldCount; }
      set { _TotalGoldCount = value; }
    }

    private bool _IsFinished;
    public const int IsFinishedFieldID = 20;
    public bool IsFinished
    {
      get { return _IsFinished; }
      set { _IsFinished = value; }
    }
    #endregion

    #region  Deserialization Code

    /// <summary>
    /// Reads one stage from the current position to the end of the stream.
    /// </summary>
    public static SerializableStage Deserialize(Stream stream)
    {
      var instance = new SerializableStage();
      Deserialize(stream, instance);
      return instance;
    }

    #region Length delimited deserialization
    /// <summary>
    /// For a stage preceded by a varint byte count, the framing used when it is nested in another
    /// message.
    /// </summary>
    public static SerializableStage DeserializeLengthDelimited(Stream stream)
    {
      var instance = new SerializableStage();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    /// <summary>
    /// Reads exactly length bytes, with the count supplied by the caller.
    /// </summary>
    public static SerializableStage DeserializeLength(Stream stream, int length)
    {
      var instance = new SerializableStage();
      DeserializeLength(stream, length, instance);
      return instance;
    }
    #endregion

    /// <summary>
    /// Wraps the buffer in a MemoryStream that is disposed after reading, so the buffer must
    /// contain exactly one stage.
    /// </summary>
    public static SerializableStage Deserialize(byte[] buffer)
    {
      var instance = new SerializableStage();
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Fills an existing instance. Repeated fields are appended to its current lists rather than
    /// replacing them.
    /// </summary>
    public static SerializableStage Deserialize(byte[] buffer, SerializableStage instance)
    {
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// The lists are created first so each repeated key can Add without a null check. Reading stops
    /// when ReadByte returns -1. A scalar seen twice keeps the last value, while a second map
    /// record is merged into the existing Map.
    /// </summary>
    public static SerializableStage Deserialize(Stream stream, SerializableStage instance)
    {
      if(instance.Actors == null)
        instance.Actors = new List<SerializableActor>();
      if(instance.Items == null)
        instance.Items = new List<SerializableItem>();
      if(instance.SmokeEffects == null)
        instance.SmokeEffects = new List<SerializableSmokeEffect>();
      if(instance.Doors == null)
        instance.Doors = new List<SerializableDoor>();
      while(true)
      {
        int key = stream.ReadByte();
        if(key == -1)
          break;
        switch(key)
        {
          // Byte 0 (field 0 as a varint) is taken as DepthInDungeon. Field 0 with any other wire
          // type reaches the default branch and is rejected there.
          case 0:
            instance.DepthInDungeon = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 10:
            // A map record is read with its own length prefix, and a repeat merges into the Map
            // already present.
            if(instance.Map==null)
              instance.Map = SerializableMap.DeserializeLengthDelimited(stream);
            else
              SerializableMap.DeserializeLengthDelimited(stream, instance.Map);
            continue;
          case 18:
            // Each actor record is appended, so n field-2 records give n entries in stream order.
            instance.Actors.Add(SerializableActor.DeserializeLengthDelimited(stream));
            continue;
          case 26:
            instance.Items.Add(SerializableItem.DeserializeLengthDelimited(stream));
            continue;
          case 34:
            // A later Visibility record replaces an earlier one.
            instance.Visibility = ProtocolParser.ReadBytes(stream);
            continue;
          case 42:
            instance.SmokeEffects.Add(SerializableSmokeEffect.DeserializeLengthDelimited(stream));
            continue;
          case 48:
            instance.ItemIdCounter = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 58:
            instance.Doors.Add(SerializableDoor.DeserializeLengthDelimited(stream));
            continue;
          case 80:
            instance.TotalMonsterCount = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 88:
            instance.ExplorableTileCount = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 96:
            instance.TotalGoldCount = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          // Bytes not listed above begin a key that ReadKey completes. Field 20 always arrives
          // here because its key spans two bytes (160, 1).
          default:
            Key k = ProtocolParser.ReadKey((byte)key, stream);
            switch (k.Field)
            {
              case 0:
                throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
              // IsFinished is read only when the key has varint wire type.
              case IsFinishedFieldID:
                if(k.WireType != Wire.Varint)
                  break;
                instance.IsFinished = ProtocolParser.ReadBool(stream);
                continue;
              // Unknown fields are skipped by wire type so the next key is read from the right
              // position.
              default:
                ProtocolParser.SkipKey(stream, k);
                break;
            }
            break;
        }
      }
      
      return instance;
    }

    public static SerializableStage DeserializeLengthDelimited(Stream stream, SerializableStage instance)
    {
      // The lists are readied as in the end-of-stream reader, before the length prefix is read.
      if(instance.Actors == null)
        instance.Actors = new List<SerializableActor>();
      if(instance.Items == null)
        instance.Items = new List<SerializableItem>();
      if(instance.SmokeEffects == null)
        instance.SmokeEffects = new List<SerializableSmokeEffect>();
      if(instance.Doors == null)
        instance.Doors = new List<SerializableDoor>();
      long endPos = ProtocolParser.ReadUInt32(stream);
      // endPos becomes an absolute end offset. For example, a length of 30 read when the position is
      // 100 gives 130.
      endPos += stream.Position;
      // Reaching end of stream before the declared end throws instead of stopping.
      while(stream.Position < endPos)
      {
        int key = stream.ReadByte();
        switch(key)
        {
          case -1:
            throw new EndOfStreamException();
          case 0:
            instance.DepthInDungeon = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 10:
            if(instance.Map==null)
              instance.Map = SerializableMap.DeserializeLengthDelimited(stream);
            else
              SerializableMap.DeserializeLengthDelimited(stream, instance.Map);
            continue;
          case 18:
            // Actors are appended exactly as in the end-of-stream reader; each record carries its
            // own nested length.
            instance.Actors.Add(SerializableActor.DeserializeLengthDelimited(stream));
            continue;
          case 26:
            instance.Items.Add(SerializableItem.DeserializeLengthDelimited(stream));
            continue;
          case 34:
            instance.Visibility = ProtocolParser.ReadBytes(stream);
            continue;
          case 42:
            instance.SmokeEffects.Add(SerializableSmokeEffect.DeserializeLengthDelimited(stream));
            continue;
          case 48:
            instance.ItemIdCounter = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 58:
            instance.Doors.Add(SerializableDoor.DeserializeLengthDelimited(stream));
            continue;
          case 80:
            instance.TotalMonsterCount = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 88:
            instance.ExplorableTileCount = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 96:
            instance.TotalGoldCount = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          default:
            Key k = ProtocolParser.ReadKey((byte)key, stream);
            switch (k.Field)
            {
              case 0:
                throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
              // Same rule as the other readers: only a varint field 20 sets IsFinished.
              case IsFinishedFieldID:
                if(k.WireType != Wire.Varint)
                  break;
                instance.IsFinished = ProtocolParser.ReadBool(stream);
                continue;
              default:
                ProtocolParser.SkipKey(stream, k);
                break;
            }
            break;
        }
      }
      // A nested read that ran beyond the declared length leaves the position past endPos, and that
      // is rejected here.
      if (stream.Position != endPos)
        throw new InvalidOperationException("Read past max limit");

      return instance;
    }

    public static SerializableStage DeserializeLength(Stream stream, int length, SerializableStage instance)
    {
      // The lists are readied before any key is read, as in the other readers.
      if(instance.Actors == null)
        instance.Actors = new List<SerializableActor>();
      if(instance.Items == null)
        instance.Items = new List<SerializableItem>();
      if(instance.SmokeEffects == null)
        instance.SmokeEffects = new List<SerializableSmokeEffect>();
      if(instance.Doors == null)
        instance.Doors = new List<SerializableDoor>();
      // The end is taken from the caller's length; no prefix is read from the stream. For example,
      // position 50 and length 20 give an end of 70.
      long endPos = stream.Position+length;
      while(stream.Position < endPos)
      {
        int key = stream.ReadByte();
        switch(key)
        {
          case -1:
            // Running out of data before the given length has been read throws.
            throw new EndOfStreamException();
          case 0:
            instance.DepthInDungeon = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 10:
            if(instance.Map==null)
              instance.Map = SerializableMap.DeserializeLengthDelimited(stream);
            else
              SerializableMap.DeserializeLengthDelimited(stream, instance.Map);
            continue;
          case 18:
            instance.Actors.Add(SerializableActor.DeserializeLengthDelimited(stream));
            continue;
          case 26:
            instance.Items.Add(SerializableItem.DeserializeLengthDelimited(stream));
            continue;
          case 34:
            instance.Visibility = ProtocolParser.ReadBytes(stream);
            continue;
          case 42:
            instance.SmokeEffects.Add(SerializableSmokeEffect.DeserializeLengthDelimited(stream));
            continue;
          case 48:
            instance.ItemIdCounter = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 58:
            instance.Doors.Add(SerializableDoor.DeserializeLengthDelimited(stream));
            continue;
          case 80:
            instance.TotalMonsterCount = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 88:
            instance.ExplorableTileCount = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 96:
            instance.TotalGoldCount = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          default:
            Key k = ProtocolParser.ReadKey((byte)key, stream);
            switch (k.Field)
            {
              case 0:
                throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
              // Field 20 is handled here as in the other readers, varint only.
              case IsFinishedFieldID:
                if(k.WireType != Wire.Varint)
                  break;
                instance.IsFinished = ProtocolParser.ReadBool(stream);
                continue;
              default:
                ProtocolParser.SkipKey(stream, k);
                break;
            }
            break;
        }
      }
      // The final position must land exactly on the computed end; ending beyond it, after a nested
      // read overran, throws.
      if (stream.Position != endPos)
        throw new InvalidOperationException("Read past max limit");

      return instance;
    }
    #endregion
  }
}
