#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages {
  [global::System.Serializable]
  public partial class S2C_UpgradeHero : IS2C_UpgradeHero {
    /// <summary>
    /// Reply to a hero upgrade: the player's state (field 1) and the server time (field 2), both
    /// written as protobuf fields.
    /// </summary>
    public S2C_UpgradeHero() {}
    
        public PlayerData player { get; set; }

    public IPlayerData Iplayer { get { return player; } }
    
        public long server_time { get; set; }

    
    public const int playerFieldID = 1;
    public const int server_timeFieldID = 2;
    #region Public static serializer methods
    
    /// <summary>
    /// Player is written only when not null; server_time is always written, even when zero.
    /// </summary>
    public static void Serialize(global::System.IO.Stream stream, IS2C_UpgradeHero instance)
    {
      if(instance.Iplayer != null)
      {
        stream.WriteByte(0x0a);
        long pos=stream.Position;
        // One byte is reserved for the length, since the nested size is unknown until PlayerData
        // has been written.
        stream.WriteByte(0);//Dummy length value
        PlayerData.Serialize(stream, instance.Iplayer);
        long endPos=stream.Position;
        // The minus one skips the reserved byte; e.g. pos 1 and endPos 41 give a body length of
        // 39.
        uint length=(uint)(endPos-pos-1);
        
        // 2<<6 is 128, the largest value plus one that fits a single varint byte.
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
          // A length of 128 or more takes two or more varint bytes, so the player is written a
          // second time after it, over the first copy.
          pb::ProtocolParser.WriteUInt32(stream, length);
          PlayerData.Serialize(stream, instance.Iplayer);
        }
      }
      
      stream.WriteByte(0x10);
      // A negative time is cast to ulong and takes ten varint bytes.
      pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.server_time);
    }

    #endregion
  }

}

#pragma warning restore 1591, 0612, 3021
#endregion
