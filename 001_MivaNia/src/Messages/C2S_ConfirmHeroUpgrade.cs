/*
 * Holds one hero_id string and writes it as protobuf field 1. Reading it back is handled by the
 * other half of this partial class.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages {
  [global::System.Serializable]
  public partial class C2S_ConfirmHeroUpgrade : IC2S_ConfirmHeroUpgrade {
    public C2S_ConfirmHeroUpgrade() {}
    
        public string hero_id { get; set; }

    
    public const int hero_idFieldID = 1;
    #region Public static serializer methods
    
    public static void Serialize(global::System.IO.Stream stream, IC2S_ConfirmHeroUpgrade instance)
    {
      if(instance.hero_id != null)
      {
        // 0x0a is the key for field 1 with wire type 2 (length-delimited): (1 << 3) | 2 = 10. A
        // null hero_id writes no bytes.
        stream.WriteByte(0x0a);
        pb::ProtocolParser.WriteStringX(stream, instance.hero_id);
      }
    }

    #endregion
  }

}

#pragma warning restore 1591, 0612, 3021
#endregion
