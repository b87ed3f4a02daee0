/*
 * Converts a shop coin item record between object form and the protocol buffers wire format, using
 * the SilentOrbit ProtocolParser helpers for varints, strings and keys. Serialize writes the id
 * string as field 1 when it is not null, and always writes gem_price and coins as varints under
 * fields 2 and 3. The readers bound the input in one of three ways: until the stream ends, by a
 * varint length prefix, or by a caller-supplied length. Unknown fields are skipped, and field
 * number 0 aborts with InvalidDataException.
 */
namespace MivaNia.Messages {

  [global::System.Serializable]
  public class ShopCoinItemConfig : IShopCoinItemConfig {

    /// <summary>
    /// Protocol buffers field numbers. Each key byte below is the field number shifted left by
    /// three and ORed with the wire type, so field 1 as a length-delimited string gives (1 &lt;&lt;
    /// 3) | 2 = 10.
    /// </summary>
    public const int idFieldID = 1;
    public const int gem_priceFieldID = 2;
    public const int coinsFieldID = 3;

    public string id { get; set; }
    public int gem_price { get; set; }
    public int coins { get; set; }
  
  
    public static void Serialize(global::System.IO.Stream stream, IShopCoinItemConfig instance)
    {
        
      // A null id is left out entirely, so a reader sees no field 1 and keeps whatever id its
      // instance already had.
      if(instance.id != null)
      {
        stream.WriteByte(10);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.id);
      }
      // Key 16 is field 2 with varint wire type 0, and it is written even when the value is zero.
      // The ulong cast sign-extends a negative int, so the value takes ten bytes, and the (int)
      // cast on read truncates it back to the same number.
      stream.WriteByte(16);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.gem_price));
        
      stream.WriteByte(24);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.coins));
    }

    
    public static global::MivaNia.Messages.ShopCoinItemConfig Deserialize(global::System.IO.Stream stream)
    {
      global::MivaNia.Messages.ShopCoinItemConfig instance = new global::MivaNia.Messages.ShopCoinItemConfig();
      Deserialize(stream, instance);
      return instance;
    }
    
    public static global::MivaNia.Messages.ShopCoinItemConfig DeserializeLengthDelimited(global::System.IO.Stream stream)
    {
      global::MivaNia.Messages.ShopCoinItemConfig instance = new global::MivaNia.Messages.ShopCoinItemConfig();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }
    
    public static global::MivaNia.Messages.ShopCoinItemConfig DeserializeLength(global::System.IO.Stream stream, int length)
    {
      global::MivaNia.Messages.ShopCoinItemConfig instance = new global::MivaNia.Messages.ShopCoinItemConfig();
      DeserializeLength(stream, length, instance);
      return instance;
    }
    

    /// <summary>
    /// Reads the whole buffer as one message with no length prefix, and the MemoryStream is
    /// disposed once parsing ends.
    /// </summary>
    public static global::MivaNia.Messages.ShopCoinItemConfig Deserialize(byte[] buffer)
    {
      global::MivaNia.Messages.ShopCoinItemConfig instance = new global::MivaNia.Messages.ShopCoinItemConfig();
      using (var ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    public static global::MivaNia.Messages.ShopCoinItemConfig Deserialize(byte[] buffer, global::MivaNia.Messages.ShopCoinItemConfig instance)
    {
      using (var ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    /// <summary>
    /// Reads keys until ReadByte reports end of stream, so the message must fill the rest of the
    /// stream. Fields missing from the input keep their current values on instance, and a field
    /// that appears twice keeps the later value.
    /// </summary>
    public static global::MivaNia.Messages.ShopCoinItemConfig Deserialize(global::System.IO.Stream stream, global::MivaNia.Messages.ShopCoinItemConfig instance)
    {
      for(int key = stream.ReadByte(); key != -1; key = stream.ReadByte())
      {
        switch (key)
        {
          case 10:
            instance.id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 16:
            instance.gem_price = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 24:
            instance.coins = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          // Any other first byte goes to ReadKey, which decodes the full key, and SkipKey then
          // skips its value. This includes a known field number sent with a different wire type,
          // for example field 1 as a varint (byte 8).
          default:
            
            global::SilentOrbit.ProtocolBuffers.Key keyKey = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)key, stream);
            switch (keyKey.Field)
            {
              case 0:
                throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
              default:
                global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, keyKey);
                continue;
            }
          
        }
      }
      
      return instance;
    }
    
    public static global::MivaNia.Messages.ShopCoinItemConfig DeserializeLengthDelimited(global::System.IO.Stream stream, global::MivaNia.Messages.ShopCoinItemConfig instance)
    {
      // The varint prefix counts bytes from just after itself. A prefix of 5 read at position 0
      // leaves Position at 1, which gives limit 6.
      long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      while(stream.Position < limit)
      {
        int key = stream.ReadByte();
        if (key == -1)
          throw new global::System.IO.EndOfStreamException();
        switch (key)
        {
          case 10:
            instance.id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 16:
            instance.gem_price = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 24:
            instance.coins = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          default:
            
            global::SilentOrbit.ProtocolBuffers.Key keyKey = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)key, stream);
            switch (keyKey.Field)
            {
              case 0:
                throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
              default:
                global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, keyKey);
                continue;
            }
          
        }
      }
      
      // Position ends beyond limit when the last field's value runs past the declared length, and
      // that case throws instead of returning.
      if (stream.Position != limit)
        throw new global::System.InvalidOperationException("Read past max limit");
      
      return instance;
    }
    
    public static global::MivaNia.Messages.ShopCoinItemConfig DeserializeLength(global::System.IO.Stream stream, int length, global::MivaNia.Messages.ShopCoinItemConfig instance)
    {
      // Works the same way as DeserializeLengthDelimited, but the caller supplies the byte count
      // and no prefix is read. The stream must support Position.
      long limit = stream.Position + length;
      while(stream.Position < limit)
      {
        int key = stream.ReadByte();
        if (key == -1)
          throw new global::System.IO.EndOfStreamException();
        switch (key)
        {
          case 10:
            instance.id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 16:
            instance.gem_price = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 24:
            instance.coins = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          default:
            
            global::SilentOrbit.ProtocolBuffers.Key keyKey = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)key, stream);
            switch (keyKey.Field)
            {
              case 0:
                throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
              default:
                global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, keyKey);
                continue;
            }
          
        }
      }
      
      if (stream.Position != limit)
        throw new global::System.InvalidOperationException("Read past max limit");
      
      return instance;
    }
    
  }
    
}
