/*
 * Rebuilds S2C_ConfirmHeroUpgrade from protobuf bytes. Wrapper overloads create or accept an
 * instance and use one of three stream loops. These loops end at end of stream, at a varint length
 * prefix, or at a caller-given length. Key 10 reads an embedded PlayerData, key 16 reads
 * completed, key 24 reads server_time, and other fields are skipped. Embedded player data is
 * merged, while the scalar fields are overwritten by their last occurrence.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::SilentOrbit.ProtocolBuffers;
using System;
using System.IO;

namespace MivaNia.Messages {
  public partial class S2C_ConfirmHeroUpgrade {
    #region Public static Deserialize methods
    
    public static S2C_ConfirmHeroUpgrade Deserialize(Stream stream)
    {
        S2C_ConfirmHeroUpgrade instance = new S2C_ConfirmHeroUpgrade();
        Deserialize(stream, instance);
        return instance;
    }
    
    public static S2C_ConfirmHeroUpgrade DeserializeLengthDelimited(Stream stream)
    {
      S2C_ConfirmHeroUpgrade instance = new S2C_ConfirmHeroUpgrade();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }
    
    public static S2C_ConfirmHeroUpgrade DeserializeLength(Stream stream, int length)
    {
      S2C_ConfirmHeroUpgrade instance = new S2C_ConfirmHeroUpgrade();
      DeserializeLength(stream, length, instance);
      return instance;
    }
    
    public static S2C_ConfirmHeroUpgrade Deserialize(byte[] buffer)
    {
      S2C_ConfirmHeroUpgrade instance = new S2C_ConfirmHeroUpgrade();
      using(var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    /// <summary>
    /// Reuses the given instance, so an existing player object is merged into, not replaced.
    /// </summary>
    public static S2C_ConfirmHeroUpgrade Deserialize(byte[] buffer, S2C_ConfirmHeroUpgrade instance)
    {
      using(var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    #endregion

    #region Stream Deserialize methods
    public static S2C_ConfirmHeroUpgrade Deserialize(Stream stream, S2C_ConfirmHeroUpgrade instance)
    {
      while(true)
      {
        // End of stream (-1) is the normal end here. The switch break falls through to the loop
        // break below it.
        int key = stream.ReadByte();
        switch(key)
        {
          case -1:
            break;
            
          case 10:
            // A null player gets a new PlayerData. Otherwise the bytes are read into the existing
            // object, so repeated field 1 entries merge rather than replace. The embedded reader
            // consumes its own length prefix, which matches the prefix Serialize writes.
            if(instance.player == null)
              instance.player = PlayerData.DeserializeLengthDelimited(stream);
            else
              PlayerData.DeserializeLengthDelimited(stream, instance.player);
            continue;
          case 16:
            instance.completed = pb::ProtocolParser.ReadBool(stream);
            continue;
          // Key 24 is field 3 with wire type 0: (3 << 3) | 0.
          case 24:
            // server_time is read as a ulong and cast back to long, undoing the ulong cast in
            // Serialize.
            instance.server_time = (long)pb::ProtocolParser.ReadUInt64(stream);
            continue;
          default:
          {
            // Any other key byte starts a varint key. That field's payload is skipped, so fields
            // the class does not know are passed over.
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
    
    public static S2C_ConfirmHeroUpgrade DeserializeLengthDelimited(Stream stream, S2C_ConfirmHeroUpgrade instance)
    {
      // The varint prefix sets the body's byte count. Example: prefix 12, read so that Position
      // becomes 4, gives limit 16.
      long length = pb::ProtocolParser.ReadUInt32(stream);
      
      long limit = stream.Position + length;
      while(true)
      {
        if(stream.Position >= limit)
        {
          // Reaching the limit exactly ends the body. Going past it throws, because a field ran
          // over the declared length.
          if(stream.Position == limit)
            break;
          else
            throw new InvalidOperationException("Read past max limit");
            
        }
      
        int key = stream.ReadByte();
        // End of stream inside the declared body means the data was truncated.
        if(key == -1)
          throw new EndOfStreamException();
        switch(key)
        {
          case 10:
            if(instance.player == null)
              instance.player = PlayerData.DeserializeLengthDelimited(stream);
            else
              PlayerData.DeserializeLengthDelimited(stream, instance.player);
            continue;
          case 16:
            instance.completed = pb::ProtocolParser.ReadBool(stream);
            continue;
          case 24:
            instance.server_time = (long)pb::ProtocolParser.ReadUInt64(stream);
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
    
    public static S2C_ConfirmHeroUpgrade DeserializeLength(Stream stream, int length, S2C_ConfirmHeroUpgrade instance)
    {
      // Same as the length-delimited loop, with the length passed in instead of read from a
      // prefix.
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
            if(instance.player == null)
              instance.player = PlayerData.DeserializeLengthDelimited(stream);
            else
              PlayerData.DeserializeLengthDelimited(stream, instance.player);
            continue;
          case 16:
            instance.completed = pb::ProtocolParser.ReadBool(stream);
            continue;
          case 24:
            instance.server_time = (long)pb::ProtocolParser.ReadUInt64(stream);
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
