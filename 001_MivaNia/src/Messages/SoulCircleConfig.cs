/*
 * Converts a soul circle configuration record between object form and the protocol buffers wire
 * format. The record holds an area, two hero strings, seven monster race and count pairs, a boss
 * string and an unlock price. Serialize writes fields in ascending field number, leaving out null
 * strings but always writing every integer. Fields 1 to 15 have one-byte keys and are matched
 * directly on that byte, while fields 16 and above need two-byte keys and are matched only after
 * ReadKey decodes the full key. The readers bound the input by end of stream, by a varint length
 * prefix or by a caller-supplied length, and each allocating overload delegates to the one that
 * fills a supplied instance.
 */
namespace MivaNia.Messages {

  [global::System.Serializable]
  public class SoulCircleConfig : ISoulCircleConfig {

    /// <summary>
    /// The field numbers leave gaps at 4 to 9, 24 to 29 and 31 to 39. Numbers from 16 up no longer
    /// fit in a one-byte key, because a one-byte varint holds at most 127 and 16 &lt;&lt; 3 is
    /// already 128.
    /// </summary>
    public const int areaFieldID = 1;
    public const int hero_leftFieldID = 2;
    public const int hero_rightFieldID = 3;
    public const int monster1_raceFieldID = 10;
    public const int monster1_countFieldID = 11;
    public const int monster2_raceFieldID = 12;
    public const int monster2_countFieldID = 13;
    public const int monster3_raceFieldID = 14;
    public const int monster3_countFieldID = 15;
    public const int monster4_raceFieldID = 16;
    public const int monster4_countFieldID = 17;
    public const int monster5_raceFieldID = 18;
    public const int monster5_countFieldID = 19;
    public const int monster6_raceFieldID = 20;
    public const int monster6_countFieldID = 21;
    public const int monster7_raceFieldID = 22;
    public const int monster7_countFieldID = 23;
    public const int bossFieldID = 30;
    public const int unlock_priceFieldID = 40;

    /// <summary>
    /// On a new instance the integer properties start at 0 and the string properties at null.
    /// Serialize writes the integers regardless, but leaves out null strings.
    /// </summary>
    public int area { get; set; }
    public string hero_left { get; set; }
    public string hero_right { get; set; }
    public string monster1_race { get; set; }
    public int monster1_count { get; set; }
    public string monster2_race { get; set; }
    public int monster2_count { get; set; }
    public string monster3_race { get; set; }
    public int monster3_count { get; set; }
    public string monster4_race { get; set; }
    public int monster4_count { get; set; }
    public string monster5_race { get; set; }
    public int monster5_count { get; set; }
    public string monster6_race { get; set; }
    public int monster6_count { get; set; }
    public string monster7_race { get; set; }
    public int monster7_count { get; set; }
    public string boss { get; set; }
    public int unlock_price { get; set; }
  
  
    /// <summary>
    /// Each key is (field &lt;&lt; 3) | wire type, with wire type 0 for varints and 2 for
    /// length-delimited strings. Keys of 128 or more are written as two varint bytes.
    /// </summary>
    public static void Serialize(global::System.IO.Stream stream, ISoulCircleConfig instance)
    {
      // Key 8 is field 1 as a varint. area is written even when zero, so every serialized record
      // carries it.
      stream.WriteByte(8);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.area));
        
      // A null string is skipped, so a reader leaves the matching property at whatever value the
      // target instance already held.
      if(instance.hero_left != null)
      {
        stream.WriteByte(18);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.hero_left);
      }
        
      if(instance.hero_right != null)
      {
        stream.WriteByte(26);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.hero_right);
      }
        
      // Field 10 as length-delimited gives (10 << 3) | 2 = 82.
      if(instance.monster1_race != null)
      {
        stream.WriteByte(82);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.monster1_race);
      }
      // Key 88 is field 11 as a varint. Each count is written even when zero, while the race
      // before it may be absent.
      stream.WriteByte(88);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.monster1_count));
        
      if(instance.monster2_race != null)
      {
        stream.WriteByte(98);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.monster2_race);
      }
      stream.WriteByte(104);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.monster2_count));
        
      if(instance.monster3_race != null)
      {
        stream.WriteByte(114);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.monster3_race);
      }
      stream.WriteByte(120);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.monster3_count));
        
      // Field 16 as length-delimited is 130, which is above 127, so the key takes two varint
      // bytes. The low seven bits, 2, with the continuation bit set give 130, and 130 >> 7 gives
      // the second byte 1.
      if(instance.monster4_race != null)
      {
        stream.WriteByte(130);
        stream.WriteByte(1);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.monster4_race);
      }
      // Field 17 as a varint is 136. It is written as 136 (low bits 8 plus the continuation bit)
      // followed by 1.
      stream.WriteByte(136);
      stream.WriteByte(1);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.monster4_count));
        
      if(instance.monster5_race != null)
      {
        stream.WriteByte(146);
        stream.WriteByte(1);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.monster5_race);
      }
      // Fields 19, 21 and 23 follow the same pattern: 152, 168 and 184 are each below 256, so each
      // first byte carries its own low bits and the second byte is 1.
      stream.WriteByte(152);
      stream.WriteByte(1);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.monster5_count));
        
      if(instance.monster6_race != null)
      {
        stream.WriteByte(162);
        stream.WriteByte(1);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.monster6_race);
      }
      stream.WriteByte(168);
      stream.WriteByte(1);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.monster6_count));
        
      if(instance.monster7_race != null)
      {
        stream.WriteByte(178);
        stream.WriteByte(1);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.monster7_race);
      }
      stream.WriteByte(184);
      stream.WriteByte(1);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.monster7_count));
        
      // Field 30 as length-delimited is 242, written as 242 and then 1 by the same two-byte rule.
      if(instance.boss != null)
      {
        stream.WriteByte(242);
        stream.WriteByte(1);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.boss);
      }
      // Field 40 as a varint is 320. Its low seven bits, 64, with the continuation bit set give
      // 192, and 320 >> 7 gives 2.
      stream.WriteByte(192);
      stream.WriteByte(2);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.unlock_price));
    }

    
    /// <summary>
    /// Allocates a fresh instance and reads until the stream ends. The instance-filling overload
    /// below describes how keys are handled.
    /// </summary>
    public static global::MivaNia.Messages.SoulCircleConfig Deserialize(global::System.IO.Stream stream)
    {
      global::MivaNia.Messages.SoulCircleConfig instance = new global::MivaNia.Messages.SoulCircleConfig();
      Deserialize(stream, instance);
      return instance;
    }
    
    public static global::MivaNia.Messages.SoulCircleConfig DeserializeLengthDelimited(global::System.IO.Stream stream)
    {
      global::MivaNia.Messages.SoulCircleConfig instance = new global::MivaNia.Messages.SoulCircleConfig();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }
    
    public static global::MivaNia.Messages.SoulCircleConfig DeserializeLength(global::System.IO.Stream stream, int length)
    {
      global::MivaNia.Messages.SoulCircleConfig instance = new global::MivaNia.Messages.SoulCircleConfig();
      DeserializeLength(stream, length, instance);
      return instance;
    }
    

    /// <summary>
    /// Parses the whole buffer as one message, and the MemoryStream is disposed when parsing
    /// finishes.
    /// </summary>
    public static global::MivaNia.Messages.SoulCircleConfig Deserialize(byte[] buffer)
    {
      global::MivaNia.Messages.SoulCircleConfig instance = new global::MivaNia.Messages.SoulCircleConfig();
      using (var ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    /// <summary>
    /// Fills the caller's instance from the buffer, so any property absent from the buffer keeps
    /// its current value.
    /// </summary>
    public static global::MivaNia.Messages.SoulCircleConfig Deserialize(byte[] buffer, global::MivaNia.Messages.SoulCircleConfig instance)
    {
      using (var ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    /// <summary>
    /// Consumes keys until ReadByte returns -1, so the message must fill the rest of the stream.
    /// Absent fields keep the instance's existing values, and a field seen twice keeps the later
    /// value.
    /// </summary>
    public static global::MivaNia.Messages.SoulCircleConfig Deserialize(global::System.IO.Stream stream, global::MivaNia.Messages.SoulCircleConfig instance)
    {
      for(int key = stream.ReadByte(); key != -1; key = stream.ReadByte())
      {
        // Only keys that fit in one byte can match these cases. The first byte of any two-byte key
        // has its high bit set, so it falls through to default.
        switch (key)
        {
          case 8:
            // The int cast keeps the low 32 bits of the varint, which is how a negative int
            // written by Serialize comes back intact.
            instance.area = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 18:
            instance.hero_left = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 26:
            instance.hero_right = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 82:
            instance.monster1_race = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 88:
            instance.monster1_count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 98:
            instance.monster2_race = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 104:
            instance.monster2_count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 114:
            instance.monster3_race = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 120:
            instance.monster3_count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          // ReadKey receives the byte already read and pulls in any continuation bytes. keyKey
          // then holds the field number and wire type for fields 16 to 40 and for any unknown
          // field.
          default:
            
            global::SilentOrbit.ProtocolBuffers.Key keyKey = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)key, stream);
            switch (keyKey.Field)
            {
              // Each of these cases checks the wire type before reading. A string field is read
              // with ReadString when its key is marked length-delimited, and a count with
              // ReadUInt64 when its key is marked varint.
              case monster4_raceFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                  instance.monster4_race = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                continue;
              case monster4_countFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                  instance.monster4_count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                continue;
              case monster5_raceFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                  instance.monster5_race = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                continue;
              case monster5_countFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                  instance.monster5_count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                continue;
              case monster6_raceFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                  instance.monster6_race = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                continue;
              case monster6_countFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                  instance.monster6_count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                continue;
              case monster7_raceFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                  instance.monster7_race = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                continue;
              case monster7_countFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                  instance.monster7_count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                continue;
              case bossFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                  instance.boss = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                continue;
              case unlock_priceFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                  instance.unlock_price = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                continue;
              // Field number 0 is not valid in protocol buffers, and seeing it means parsing has
              // lost its place in the stream.
              case 0:
                throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
              // Unrecognized field numbers, including those in the gaps between declared numbers,
              // are skipped according to their wire type.
              default:
                global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, keyKey);
                continue;
            }
          
        }
      }
      
      return instance;
    }
    
    /// <summary>
    /// Reads a varint length prefix and stops once Position reaches the end it marks. A prefix of
    /// 40 read at position 10 leaves Position at 11 and sets limit to 51. The stream must support
    /// Position.
    /// </summary>
    public static global::MivaNia.Messages.SoulCircleConfig DeserializeLengthDelimited(global::System.IO.Stream stream, global::MivaNia.Messages.SoulCircleConfig instance)
    {
      long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      while(stream.Position < limit)
      {
        // If the bytes run out before limit, the prefix promised more than the stream holds, so
        // this throws instead of returning a partial record.
        int key = stream.ReadByte();
        if (key == -1)
          throw new global::System.IO.EndOfStreamException();
        switch (key)
        {
          case 8:
            instance.area = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 18:
            instance.hero_left = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 26:
            instance.hero_right = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 82:
            instance.monster1_race = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 88:
            instance.monster1_count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 98:
            instance.monster2_race = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 104:
            instance.monster2_count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 114:
            instance.monster3_race = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 120:
            instance.monster3_count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          default:
            
            // Two-byte keys are handled exactly as in the unbounded Deserialize above. When a
            // field is added, all three copies of this switch must be kept in step.
            global::SilentOrbit.ProtocolBuffers.Key keyKey = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)key, stream);
            switch (keyKey.Field)
            {
              case monster4_raceFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                  instance.monster4_race = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                continue;
              case monster4_countFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                  instance.monster4_count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                continue;
              case monster5_raceFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                  instance.monster5_race = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                continue;
              case monster5_countFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                  instance.monster5_count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                continue;
              case monster6_raceFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                  instance.monster6_race = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                continue;
              case monster6_countFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                  instance.monster6_count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                continue;
              case monster7_raceFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                  instance.monster7_race = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                continue;
              case monster7_countFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                  instance.monster7_count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                continue;
              case bossFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                  instance.boss = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                continue;
              case unlock_priceFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                  instance.unlock_price = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                continue;
              // Field number 0 aborts the read with InvalidDataException, as in the other two
              // readers.
              case 0:
                throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
              default:
                global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, keyKey);
                continue;
            }
          
        }
      }
      
      // Position lands past limit when a value straddles the declared end, and that case throws
      // InvalidOperationException rather than returning.
      if (stream.Position != limit)
        throw new global::System.InvalidOperationException("Read past max limit");
      
      return instance;
    }
    
    /// <summary>
    /// Works like DeserializeLengthDelimited, but the byte count is the caller's length and no
    /// prefix is read. With Position at 100 and length 20, the loop stops at 120.
    /// </summary>
    public static global::MivaNia.Messages.SoulCircleConfig DeserializeLength(global::System.IO.Stream stream, int length, global::MivaNia.Messages.SoulCircleConfig instance)
    {
      long limit = stream.Position + length;
      while(stream.Position < limit)
      {
        // A stream that ends before limit is reached throws EndOfStreamException.
        int key = stream.ReadByte();
        if (key == -1)
          throw new global::System.IO.EndOfStreamException();
        switch (key)
        {
          case 8:
            instance.area = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 18:
            instance.hero_left = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 26:
            instance.hero_right = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 82:
            instance.monster1_race = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 88:
            instance.monster1_count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 98:
            instance.monster2_race = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 104:
            instance.monster2_count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 114:
            instance.monster3_race = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 120:
            instance.monster3_count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          default:
            
            // Fields 16 and above, and any unknown fields, go through the decoded key here, as in
            // the other two readers.
            global::SilentOrbit.ProtocolBuffers.Key keyKey = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)key, stream);
            switch (keyKey.Field)
            {
              case monster4_raceFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                  instance.monster4_race = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                continue;
              case monster4_countFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                  instance.monster4_count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                continue;
              case monster5_raceFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                  instance.monster5_race = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                continue;
              case monster5_countFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                  instance.monster5_count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                continue;
              case monster6_raceFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                  instance.monster6_race = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                continue;
              case monster6_countFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                  instance.monster6_count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                continue;
              case monster7_raceFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                  instance.monster7_race = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                continue;
              case monster7_countFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                  instance.monster7_count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                continue;
              case bossFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                  instance.boss = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                continue;
              case unlock_priceFieldID:
                if(keyKey.WireType == global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                  instance.unlock_price = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                continue;
              // A zero field number aborts the read with InvalidDataException.
              case 0:
                throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
              default:
                global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, keyKey);
                continue;
            }
          
        }
      }
      
      // Overshooting limit throws, so a successful return means exactly length bytes were
      // consumed.
      if (stream.Position != limit)
        throw new global::System.InvalidOperationException("Read past max limit");
      
      return instance;
    }
    
  }
    
}
