/*
 * Converts a stat-upgrade request for a hero to and from the protocol buffer wire format: a
 * required id string and a LevelUpTrait value encoded as a varint. Serialize always writes both
 * fields, with id first under key byte 10 and trait under key byte 16. Each Deserialize variant
 * first sets trait to LevelUpTrait.strength, so a message without field 2 ends up with that value.
 * The variants differ only in where the message ends: at end of stream, at a varint length prefix,
 * or at a length given by the caller.
 */
namespace MivaNia.Messages
{
    [global::System.Serializable]
    public class HeroStatsUpgradeAction : global::MivaNia.Messages.IHeroStatsUpgradeAction
    {
        /// <summary>Field number for the "id" field.</summary>
        public const int idFieldID = 1;
        
        /// <summary>Field number for the "trait" field.</summary>
        public const int traitFieldID = 2;
        
        public HeroStatsUpgradeAction()
        {
        }
        
        /// <summary>
        /// Writes both fields without any outer length prefix, so a caller that needs framing must
        /// add it.
        /// </summary>
        public static void Serialize(global::System.IO.Stream stream, global::MivaNia.Messages.IHeroStatsUpgradeAction instance)
        {
            // Throws before writing anything when id is null, so a partial message is never
            // emitted.
            if (instance.id == null)
                throw new global::System.ArgumentNullException("id", "Required by proto specification.");
            stream.WriteByte(10);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.id);
            // Key byte 16 is (field 2 << 3) | wire type 0, the varint type.
            stream.WriteByte(16);
            // The enum's numeric value is written as a varint, so the number is what goes on the
            // wire, not the member name.
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)(instance.trait)));
        }
        
        /// <summary>Field number: 1</summary>
        public string id { get; set; }
        
        /// <summary>Field number: 2</summary>
        public global::MivaNia.Messages.LevelUpTrait trait { get; set; }
        
        public static global::MivaNia.Messages.HeroStatsUpgradeAction Deserialize(global::System.IO.Stream stream)
        {
            global::MivaNia.Messages.HeroStatsUpgradeAction instance = new global::MivaNia.Messages.HeroStatsUpgradeAction();
            global::MivaNia.Messages.HeroStatsUpgradeAction.Deserialize(stream, instance);
            return instance;
        }
        
        public static global::MivaNia.Messages.HeroStatsUpgradeAction DeserializeLengthDelimited(global::System.IO.Stream stream)
        {
            global::MivaNia.Messages.HeroStatsUpgradeAction instance = new global::MivaNia.Messages.HeroStatsUpgradeAction();
            global::MivaNia.Messages.HeroStatsUpgradeAction.DeserializeLengthDelimited(stream, instance);
            return instance;
        }
        
        public static global::MivaNia.Messages.HeroStatsUpgradeAction DeserializeLength(global::System.IO.Stream stream, int length)
        {
            global::MivaNia.Messages.HeroStatsUpgradeAction instance = new global::MivaNia.Messages.HeroStatsUpgradeAction();
            global::MivaNia.Messages.HeroStatsUpgradeAction.DeserializeLength(stream, length, instance);
            return instance;
        }
        
        /// <summary>
        /// Reads the whole buffer as one message through a MemoryStream that is disposed
        /// afterwards.
        /// </summary>
        public static global::MivaNia.Messages.HeroStatsUpgradeAction Deserialize(byte[] buffer)
        {
            global::MivaNia.Messages.HeroStatsUpgradeAction instance = new global::MivaNia.Messages.HeroStatsUpgradeAction();
            using (global::System.IO.MemoryStream ms = new global::System.IO.MemoryStream(buffer))
                global::MivaNia.Messages.HeroStatsUpgradeAction.Deserialize(ms, instance);
            return instance;
        }
        
        public static global::MivaNia.Messages.HeroStatsUpgradeAction Deserialize(byte[] buffer, global::MivaNia.Messages.HeroStatsUpgradeAction instance)
        {
            using (global::System.IO.MemoryStream ms = new global::System.IO.MemoryStream(buffer))
                global::MivaNia.Messages.HeroStatsUpgradeAction.Deserialize(ms, instance);
            return instance;
        }
        
        /// <summary>
        /// Resets trait to the default before reading, but leaves id alone. On a reused instance, a
        /// message without field 1 keeps the old id.
        /// </summary>
        public static global::MivaNia.Messages.HeroStatsUpgradeAction Deserialize(global::System.IO.Stream stream, global::MivaNia.Messages.HeroStatsUpgradeAction instance)
        {
            instance.trait = global::MivaNia.Messages.LevelUpTrait.strength;
            // The loop ends only at end of stream, so trailing bytes would be read as further
            // fields.
            while (true)
            {
                int keyByte = stream.ReadByte();
                if(keyByte == -1)
                    break;
                switch (keyByte)
                {
                    case 10:
                        instance.id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 16:
                        // The cast to LevelUpTrait does not check the value, so a number with no
                        // matching member is stored as is.
                        instance.trait = ((global::MivaNia.Messages.LevelUpTrait)(((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)))));
                        continue;
                    default:
                        // A byte that is not key 10 or 16 is decoded as a full varint key and then
                        // checked.
                        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey(((byte)(keyByte)), stream);
                        switch (key.Field)
                        {
                            case 0:
                                throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                            default:
                                // Fields other than 1 and 2 are skipped by their wire type.
                                global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                                continue;
                        }
                }
            }
            return instance;
        }
        
        /// <summary>
        /// The same reading as Deserialize, bounded by a varint length prefix read from the stream
        /// before the first key.
        /// </summary>
        public static global::MivaNia.Messages.HeroStatsUpgradeAction DeserializeLengthDelimited(global::System.IO.Stream stream, global::MivaNia.Messages.HeroStatsUpgradeAction instance)
        {
            instance.trait = global::MivaNia.Messages.LevelUpTrait.strength;
            long length = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
            // Example: a prefix of 8 read at Position 20 gives a limit of 28.
            long limit = stream.Position + length;
            while (stream.Position < limit)
            {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    throw new global::System.IO.EndOfStreamException();
                switch (keyByte)
                {
                    case 10:
                        instance.id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 16:
                        instance.trait = ((global::MivaNia.Messages.LevelUpTrait)(((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)))));
                        continue;
                    default:
                        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey(((byte)(keyByte)), stream);
                        switch (key.Field)
                        {
                            case 0:
                                throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                            default:
                                global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                                continue;
                        }
                }
            }
            // Fails when a field's payload ran past the prefixed length.
            if (stream.Position != limit)
                throw new global::System.InvalidOperationException("Read past max limit");
            return instance;
        }
        
        /// <summary>
        /// Reads exactly length bytes from the current Position, with no prefix. A length of 0
        /// leaves trait at strength and id unchanged.
        /// </summary>
        public static global::MivaNia.Messages.HeroStatsUpgradeAction DeserializeLength(global::System.IO.Stream stream, int length, global::MivaNia.Messages.HeroStatsUpgradeAction instance)
        {
            instance.trait = global::MivaNia.Messages.LevelUpTrait.strength;
            long limit = stream.Position + length;
            while (stream.Position < limit)
            {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    throw new global::System.IO.EndOfStreamException();
                switch (keyByte)
                {
                    case 10:
                        instance.id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 16:
                        instance.trait = ((global::MivaNia.Messages.LevelUpTrait)(((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)))));
                        continue;
                    default:
                        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey(((byte)(keyByte)), stream);
                        switch (key.Field)
                        {
                            case 0:
                                throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                            default:
                                global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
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
