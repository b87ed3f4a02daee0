/*
 * Rebuilds C2S_SpeedUpHeroUpgrade from protobuf bytes. The byte[] and creating overloads all end
 * in three stream loops. Those loops differ only in how the end is found: end of stream, a varint
 * length prefix, or a caller-given length. In every loop, key 10 fills hero_id, key 16 fills gems,
 * and any other field is skipped. The last occurrence of a field wins.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::SilentOrbit.ProtocolBuffers;
using System;
using System.IO;

namespace MivaNia.Messages {
  public partial class C2S_SpeedUpHeroUpgrade {
    #region Public static Deserialize methods
    
    public static C2S_SpeedUpHeroUpgrade Deserialize(Stream stream)
    {
        C2S_SpeedUpHeroUpgrade instance = new C2S_SpeedUpHeroUpgrade();
        Deserialize(stream, instance);
        return instance;
    }
    
    public static C2S_SpeedUpHeroUpgrade DeserializeLengthDelimited(Stream stream)
    {
      C2S_SpeedUpHeroUpgrade instance = new C2S_SpeedUpHeroUpgrade();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }
    
    public static C2S_SpeedUpHeroUpgrade DeserializeLength(Stream stream, int length)
    {
      C2S_SpeedUpHeroUpgrade instance = new C2S_SpeedUpHeroUpgrade();
      DeserializeLength(stream, length, instance);
      return instance;
    }
    
    /// <summary>
    /// Wraps buffer in a MemoryStream and reads until the buffer runs out. A zero-length buffer
    /// returns an instance with hero_id null and gems 0.
    /// </summary>
    public static C2S_SpeedUpHeroUpgrade Deserialize(byte[] buffer)
    {
      C2S_SpeedUpHeroUpgrade instance = new C2S_SpeedUpHeroUpgrade();
      using(var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    public static C2S_SpeedUpHeroUpgrade Deserialize(byte[] buffer, C2S_SpeedUpHeroUpgrade instance)
    {
      using(var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    #endregion

    #region Stream Deserialize methods
    public static C2S_SpeedUpHeroUpgrade Deserialize(Stream stream, C2S_SpeedUpHeroUpgrade instance)
    {
      while(true)
      {
        // -1 from ReadByte ends the message normally. Breaking out of the switch falls through to
        // the break that ends the loop.
        int key = stream.ReadByte();
        switch(key)
        {
          case -1:
            break;
            
          case 10:
            instance.hero_id = pb::ProtocolParser.ReadString(stream);
            continue;
          // Key 16 is field 2 with wire type 0, the same byte Serialize writes before gems.
          case 16:
            // The cast keeps the low 32 bits of the varint. So the sign-extended -1 written by
            // Serialize (0xFFFFFFFFFFFFFFFF) reads back as -1.
            instance.gems = (int)pb::ProtocolParser.ReadUInt64(stream);
            continue;
          default:
          {
            // Bytes that are not 10 or 16 start a key that ReadKey completes, including multi-byte
            // keys for field numbers 16 and above. SkipKey then discards the field's payload
            // according to its wire type.
            pb::Key key1 = pb::ProtocolParser.ReadKey((byte)key, stream);
            if (key1.Field == 0U)
              throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
            pb::ProtocolParser.SkipKey(stream, key1);
            continue;
          }
        }
    
        break;
      }
      
      return instance;
    }
    
    public static C2S_SpeedUpHeroUpgrade DeserializeLengthDelimited(Stream stream, C2S_SpeedUpHeroUpgrade instance)
    {
      // A varint prefix gives the body length. The limit is an absolute stream position, so the
      // stream must report Position.
      long length = pb::ProtocolParser.ReadUInt32(stream);
      
      long limit = stream.Position + length;
      while(true)
      {
        if(stream.Position >= limit)
        {
          // Equal means the body was consumed exactly. Past the limit means a field read crossed
          // the declared boundary, which is an error.
          if(stream.Position == limit)
            break;
          else
            throw new InvalidOperationException("Read past max limit");
            
        }
      
        int key = stream.ReadByte();
        // Running out of data before the limit means the input was cut short.
        if(key == -1)
          throw new EndOfStreamException();
        switch(key)
        {
          case 10:
            instance.hero_id = pb::ProtocolParser.ReadString(stream);
            continue;
          case 16:
            instance.gems = (int)pb::ProtocolParser.ReadUInt64(stream);
            continue;
          default:
          {
            pb::Key key1 = pb::ProtocolParser.ReadKey((byte)key, stream);
            if (key1.Field == 0U)
              throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
            pb::ProtocolParser.SkipKey(stream, key1);
            continue;
          }
        }
      }
      
      return instance;
    }
    
    public static C2S_SpeedUpHeroUpgrade DeserializeLength(Stream stream, int length, C2S_SpeedUpHeroUpgrade instance)
    {
      // Same as the length-delimited reader, with length supplied by the caller. Example: Position
      // 20 and length 8 give limit 28.
      long limit = stream.Position + length;
      while(true)
      {
        if(stream.Position >= limit)
        {
          if(stream.Position == limit)
            break;
          else
            throw new InvalidOperationException("Read past max limit");
            
        }
      
        int key = stream.ReadByte();
        if(key == -1)
          throw new EndOfStreamException();
        switch(key)
        {
          case 10:
            instance.hero_id = pb::ProtocolParser.ReadString(stream);
            continue;
          case 16:
            instance.gems = (int)pb::ProtocolParser.ReadUInt64(stream);
            continue;
          default:
          {
            pb::Key key1 = pb::ProtocolParser.ReadKey((byte)key, stream);
            if (key1.Field == 0U)
              throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
            pb::ProtocolParser.SkipKey(stream, key1);
            continue;
          }
        }
      }
      
      return instance;
    }
    #endregion
  }

}

#pragma warning restore 1591, 0612, 3021
#endregion
