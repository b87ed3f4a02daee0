/*
 * Holds hero_id and gems and writes them as protobuf fields 1 and 2. Reading them back is handled
 * by the other half of this partial class.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages {
  [global::System.Serializable]
  public partial class C2S_SpeedUpHeroUpgrade : IC2S_SpeedUpHeroUpgrade {
    public C2S_SpeedUpHeroUpgrade() {}
    
        public string hero_id { get; set; }

        public int gems { get; set; }

    
    public const int hero_idFieldID = 1;
    public const int gemsFieldID = 2;
    #region Public static serializer methods
    
    public static void Serialize(global::System.IO.Stream stream, IC2S_SpeedUpHeroUpgrade instance)
    {
      if(instance.hero_id != null)
      {
        stream.WriteByte(0x0a);
        pb::ProtocolParser.WriteStringX(stream, instance.hero_id);
      }
      
      // gems is written on every call, even when it is 0. 0x10 is field 2 with wire type 0
      // (varint). A negative int is sign-extended to ulong, so -1 is written as a 10-byte varint.
      stream.WriteByte(0x10);
      pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.gems);
    }

    #endregion
  }

}

#pragma warning restore 1591, 0612, 3021
#endregion
