/*
 * Turns protobuf bytes back into C2S_ConfirmHeroUpgrade. The convenience overloads create or
 * accept an instance and pass it to one of three stream readers. One reads to end of stream, one
 * reads a varint length prefix first, and one takes the length from the caller. Each reader loops
 * over keys, stores field 1 in hero_id and skips every other field. A repeated field 1 overwrites
 * the earlier value.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::SilentOrbit.ProtocolBuffers;
using System;
using System.IO;

namespace MivaNia.Messages {
  public partial class C2S_ConfirmHeroUpgrade {
    #region Public static Deserialize methods
    
    public static C2S_ConfirmHeroUpgrade Deserialize(Stream stream)
    {
        C2S_ConfirmHeroUpgrade instance = new C2S_ConfirmHeroUpgrade();
        Deserialize(stream, instance);
        return instance;
    }
    
    public static C2S_ConfirmHeroUpgrade DeserializeLengthDelimited(Stream stream)
    {
      C2S_ConfirmHeroUpgrade instance = new C2S_ConfirmHeroUpgrade();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }
    
    public static C2S_ConfirmHeroUpgrade DeserializeLength(Stream stream, int length)
    {
      C2S_ConfirmHeroUpgrade instance = new C2S_ConfirmHeroUpgrade();
      DeserializeLength(stream, length, instance);
      return instance;
    }
    
    public static C2S_ConfirmHeroUpgrade Deserialize(byte[] buffer)
    {
      C2S_ConfirmHeroUpgrade instance = new C2S_ConfirmHeroUpgrade();
      using(var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    /// <summary>
    /// Fills the caller's instance instead of a new one, so a field absent from buffer keeps its
    /// old value. The MemoryStream is disposed when reading ends.
    /// </summary>
    public static C2S_ConfirmHeroUpgrade Deserialize(byte[] buffer, C2S_ConfirmHeroUpgrade instance)
    {
      using(var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    #endregion

    #region Stream Deserialize methods
    public static C2S_ConfirmHeroUpgrade Deserialize(Stream stream, C2S_ConfirmHeroUpgrade instance)
    {
      while(true)
      {
        // ReadByte returns -1 at end of stream, and here that is the normal end of the message.
        // The break leaves the switch, and the break after the switch leaves the loop.
        int key = stream.ReadByte();
        switch(key)
        {
          case -1:
            break;
            
          case 10:
            instance.hero_id = pb::ProtocolParser.ReadString(stream);
            continue;
          default:
          {
            // Any other byte is the first byte of a varint key. ReadKey decodes the rest of the
            // key, and SkipKey passes over that field's payload.
            pb::Key key1 = pb::ProtocolParser.ReadKey((byte)key, stream);
            // Field number 0 is never valid in protobuf, so the reader has lost its place in the
            // data.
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
    
    public static C2S_ConfirmHeroUpgrade DeserializeLengthDelimited(Stream stream, C2S_ConfirmHeroUpgrade instance)
    {
      // The prefix is the body's byte count, and the stream must support Position. Example: prefix
      // 5, read so that Position becomes 10, gives limit 15.
      long length = pb::ProtocolParser.ReadUInt32(stream);
      
      long limit = stream.Position + length;
      while(true)
      {
        if(stream.Position >= limit)
        {
          // Landing exactly on the limit is the normal end. Going past it means the last field ran
          // over the declared length.
          if(stream.Position == limit)
            break;
          else
            throw new InvalidOperationException("Read past max limit");
            
        }
      
        int key = stream.ReadByte();
        // Inside a declared length, end of stream is an error, unlike in Deserialize(Stream,
        // instance).
        if(key == -1)
          throw new EndOfStreamException();
        switch(key)
        {
          case 10:
            instance.hero_id = pb::ProtocolParser.ReadString(stream);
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
    
    public static C2S_ConfirmHeroUpgrade DeserializeLength(Stream stream, int length, C2S_ConfirmHeroUpgrade instance)
    {
      // Same loop as the length-delimited reader, except the caller supplies the body length and
      // no prefix is read.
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
