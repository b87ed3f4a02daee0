/*
 * Reads S2C_UpgradeHero from protobuf bytes into a new or given instance. Field 1 is an embedded
 * PlayerData and field 2 is server_time. Convenience overloads end in three stream loops, which
 * stop at end of stream, at a length prefix, or at a caller-given length. Unrecognised fields are
 * skipped, and field 0 is rejected. An existing player object is merged into instead of being
 * replaced.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::SilentOrbit.ProtocolBuffers;
using System;
using System.IO;

namespace MivaNia.Messages {
  public partial class S2C_UpgradeHero {
    #region Public static Deserialize methods
    
    public static S2C_UpgradeHero Deserialize(Stream stream)
    {
        S2C_UpgradeHero instance = new S2C_UpgradeHero();
        Deserialize(stream, instance);
        return instance;
    }
    
    public static S2C_UpgradeHero DeserializeLengthDelimited(Stream stream)
    {
      S2C_UpgradeHero instance = new S2C_UpgradeHero();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }
    
    public static S2C_UpgradeHero DeserializeLength(Stream stream, int length)
    {
      S2C_UpgradeHero instance = new S2C_UpgradeHero();
      DeserializeLength(stream, length, instance);
      return instance;
    }
    
    public static S2C_UpgradeHero Deserialize(byte[] buffer)
    {
      S2C_UpgradeHero instance = new S2C_UpgradeHero();
      using(var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    /// <summary>
    /// Fills the caller's instance. Fields missing from buffer keep their earlier values, and the
    /// MemoryStream is disposed afterwards.
    /// </summary>
    public static S2C_UpgradeHero Deserialize(byte[] buffer, S2C_UpgradeHero instance)
    {
      using(var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    #endregion

    #region Stream Deserialize methods
    public static S2C_UpgradeHero Deserialize(Stream stream, S2C_UpgradeHero instance)
    {
      while(true)
      {
        // In this reader, -1 from ReadByte marks a normal end. The break leaves the switch and the
        // following break leaves the loop.
        int key = stream.ReadByte();
        switch(key)
        {
          case -1:
            break;
            
          case 10:
            // The first field 1 allocates player. Later ones are read into the same object, so
            // their contents are merged.
            if(instance.player == null)
              instance.player = PlayerData.DeserializeLengthDelimited(stream);
            else
              PlayerData.DeserializeLengthDelimited(stream, instance.player);
            continue;
          // Here key 16 is server_time, field 2 with wire type 0. server_time is field 2 in this
          // message, not field 3.
          case 16:
            // The ulong read is cast back to long, so a negative server_time written as its
            // two's-complement ulong comes back unchanged.
            instance.server_time = (long)pb::ProtocolParser.ReadUInt64(stream);
            continue;
          default:
          {
            // ReadKey completes a key that may span several bytes. SkipKey then consumes that
            // field's payload by wire type.
            pb::Key key1 = pb::ProtocolParser.ReadKey((byte)key, stream);
            // Field number 0 cannot appear in valid protobuf, so decoding stops with an exception.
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
    
    public static S2C_UpgradeHero DeserializeLengthDelimited(Stream stream, S2C_UpgradeHero instance)
    {
      // The length prefix bounds the body, and the stream must support Position to compute the
      // limit.
      long length = pb::ProtocolParser.ReadUInt32(stream);
      
      long limit = stream.Position + length;
      while(true)
      {
        if(stream.Position >= limit)
        {
          // Exactly at the limit is the normal exit. Beyond it, the last field crossed the
          // declared boundary.
          if(stream.Position == limit)
            break;
          else
            throw new InvalidOperationException("Read past max limit");
            
        }
      
        int key = stream.ReadByte();
        // End of stream before the limit is an error, because the declared body is incomplete.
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
    
    public static S2C_UpgradeHero DeserializeLength(Stream stream, int length, S2C_UpgradeHero instance)
    {
      // Caller-given length. Example: Position 100 and length 30 give limit 130. If the stream
      // stops before 130, EndOfStreamException is thrown.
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
