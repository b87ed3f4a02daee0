/*
 * Carries a PlayerData, a completed flag and server_time as protobuf fields 1, 2 and 3. The player
 * length prefix is only known after the data is written, so Serialize seeks back, and the stream
 * must be seekable.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages {
  [global::System.Serializable]
  public partial class S2C_ConfirmHeroUpgrade : IS2C_ConfirmHeroUpgrade {
    public S2C_ConfirmHeroUpgrade() {}
    
        public PlayerData player { get; set; }

    public IPlayerData Iplayer { get { return player; } }
    
        public bool completed { get; set; }

        public long server_time { get; set; }

    
    public const int playerFieldID = 1;
    public const int completedFieldID = 2;
    public const int server_timeFieldID = 3;
    #region Public static serializer methods
    
    public static void Serialize(global::System.IO.Stream stream, IS2C_ConfirmHeroUpgrade instance)
    {
      if(instance.Iplayer != null)
      {
        stream.WriteByte(0x0a);
        long pos=stream.Position;
        stream.WriteByte(0);//Dummy length value
        PlayerData.Serialize(stream, instance.Iplayer);
        long endPos=stream.Position;
        uint length=(uint)(endPos-pos-1);
        
        // 2<<6 is 128, the first length that needs a two-byte varint. Below it, the one-byte
        // placeholder is patched in place. Example: 40 bytes of player data give endPos - pos - 1
        // = 40.
        if(length < (2<<6)) //Below 128
        {
          //Rewrite the dummy value with protobuf varint
          stream.Position=pos;
          stream.WriteByte((byte)length);//New length value, correct
          stream.Position=endPos;
        }
        else
        {
          //Default layout for larger chunks of data
          //Move the data to make room for a larger length value
          stream.Position=pos;
          pb::ProtocolParser.WriteUInt32(stream, length);
          // A longer prefix moves the body's start, so PlayerData is written a second time after
          // it. Example: length 300 takes two varint bytes.
          PlayerData.Serialize(stream, instance.Iplayer);
        }
      }
      
      // completed and server_time are written on every call.
      stream.WriteByte(0x10);
      pb::ProtocolParser.WriteBool(stream, instance.completed);
      stream.WriteByte(0x18);
      pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.server_time);
    }

    #endregion
  }

}

#pragma warning restore 1591, 0612, 3021
#endregion
