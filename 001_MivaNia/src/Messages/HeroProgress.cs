/*
 * Converts a hero's saved progress to and from the protocol buffer wire format: an id, a set of
 * int counters and stats, a list of equipped items, one nested trait upgrade and a locked flag.
 * Serialize always writes every scalar field. It omits only a null id and a null trait upgrade,
 * and it length-prefixes nested messages by writing them and then patching the size. Fields 16 to
 * 18 need two-byte keys. Serialize writes those keys as literal byte pairs, and the readers decode
 * them in their default branch because they cannot match a single byte. The three instance-filling
 * readers share one switch and differ only in where a message ends: at end of stream, at a varint
 * length prefix read from the stream, or at a length given by the caller.
 */
namespace MivaNia.Messages
{
    [System.Serializable]
    public class HeroProgress : global::MivaNia.Messages.IHeroProgress
    {
        /// <summary>Field number for the "id" field.</summary>
        public const int idFieldID = 1;
        
        /// <summary>Field number for the "level" field.</summary>
        public const int levelFieldID = 2;
        
        /// <summary>Field number for the "xp" field.</summary>
        public const int xpFieldID = 3;
        
        /// <summary>Field number for the "last_stat_upgrade" field.</summary>
        public const int last_stat_upgradeFieldID = 5;
        
        /// <summary>Field number for the "strength" field.</summary>
        public const int strengthFieldID = 6;
        
        /// <summary>Field number for the "agility" field.</summary>
        public const int agilityFieldID = 7;
        
        /// <summary>Field number for the "brains" field.</summary>
        public const int brainsFieldID = 8;
        
        /// <summary>Field number for the "backpack_size" field.</summary>
        public const int backpack_sizeFieldID = 9;
        
        /// <summary>Field number for the "equipped_items" field.</summary>
        public const int equipped_itemsFieldID = 10;
        
        /// <summary>Field number for the "trait_upgrade" field.</summary>
        public const int trait_upgradeFieldID = 13;
        
        /// <summary>Field number for the "energy" field.</summary>
        public const int energyFieldID = 15;
        
        /// <summary>Field number for the "last_dungeon_finished_at" field.</summary>
        public const int last_dungeon_finished_atFieldID = 16;
        
        /// <summary>Field number for the "last_energy_replenished_at" field.</summary>
        public const int last_energy_replenished_atFieldID = 17;
        
        /// <summary>Field number for the "locked" field.</summary>
        public const int lockedFieldID = 18;
        
        public HeroProgress()
        {
        }
        
        /// <summary>
        /// Fields are written in ascending field-number order. A scalar is written even when it is
        /// zero, so the output always contains keys for fields 2, 3, 5 to 9 and 15 to 18.
        /// </summary>
        public static void Serialize(global::System.IO.Stream stream, global::MivaNia.Messages.IHeroProgress instance)
        {
            // Unlike the action messages, id is optional here, and a null id simply leaves out
            // field 1.
            if (instance.id != null)
            {
                stream.WriteByte(10);
                global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.id);
            }
            // Key byte 16 is (field 2 << 3) | wire type 0, the varint type.
            stream.WriteByte(16);
            // The int is cast to ulong with sign extension. A level of 300 becomes the two bytes
            // 0xAC 0x02, while -1 becomes the all-ones 64-bit value and takes ten varint bytes.
            // The readers cast back to int and so recover -1.
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)(instance.level)));
            stream.WriteByte(24);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)(instance.xp)));
            // Key byte 40 is field 5 as a varint. Field 4 is not written by this class.
            stream.WriteByte(40);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)(instance.last_stat_upgrade)));
            // Keys 48, 56, 64 and 72 are fields 6, 7, 8 and 9, all varints.
            stream.WriteByte(48);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)(instance.strength)));
            stream.WriteByte(56);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)(instance.agility)));
            stream.WriteByte(64);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)(instance.brains)));
            stream.WriteByte(72);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)(instance.backpack_size)));
            // Each equipped item gets its own key 82 (field 10, wire type 2), and a null or empty
            // list writes nothing.
            if (instance.Iequipped_items != null)
            {
                foreach (global::MivaNia.Messages.IEquippedItemConfig i in instance.Iequipped_items)
                {
                    stream.WriteByte(82);
                    // Reserves one byte for the nested length and fills it in once the item's size
                    // is known.
                    long pos = stream.Position;
                    stream.WriteByte(0);
                    global::MivaNia.Messages.EquippedItemConfig.Serialize(stream, i);
                    long endPos = stream.Position;
                    uint size = ((uint)(endPos - pos - 1));
                    // Sizes from 0 to 127 fit the single reserved varint byte.
                    if (size < 128)
                    {
                        stream.Position = pos;
                        stream.WriteByte(((byte)(size)));
                        stream.Position = endPos;
                    }
                    else
                    {
                        // This should be extremely unlikely
                        // but just in case we do a slow persist and shift everything down 1 byte
                        // inner object is larger then 128 bytes
                        stream.Position = pos;
                        // Larger items need at least two length bytes, so the item is written
                        // again one byte further on, over the first copy.
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, size);
                        global::MivaNia.Messages.EquippedItemConfig.Serialize(stream, i);
                    }
                }
            }
            // The trait upgrade is a single optional nested message, written once when present and
            // left out when null.
            if (instance.Itrait_upgrade != null)
            {
                // Key byte 106 is (13 << 3) | 2.
                stream.WriteByte(106);
                long pos = stream.Position;
                stream.WriteByte(0);
                global::MivaNia.Messages.TraitUpgrade.Serialize(stream, instance.Itrait_upgrade);
                long endPos = stream.Position;
                // For example, a trait upgrade taking 9 bytes leaves endPos 10 past pos, so size
                // is 9 and the zero placeholder is replaced by 9.
                uint size = ((uint)(endPos - pos - 1));
                if (size < 128)
                {
                    stream.Position = pos;
                    stream.WriteByte(((byte)(size)));
                    stream.Position = endPos;
                }
                else
                {
                    // This should be extremely unlikely
                    // but just in case we do a slow persist and shift everything down 1 byte
                    // inner object is larger then 128 bytes
                    stream.Position = pos;
                    // The larger varint pushes the body forward, so TraitUpgrade.Serialize runs
                    // again and must write the same bytes as the first time.
                    global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, size);
                    global::MivaNia.Messages.TraitUpgrade.Serialize(stream, instance.Itrait_upgrade);
                }
            }
            // Key byte 120 is (15 << 3) | 0. It is the highest varint key that still fits in one
            // byte.
            stream.WriteByte(120);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)(instance.energy)));
            // Field 16 shifted left by 3 gives 128, which needs two varint bytes: 0x80 with its
            // continuation bit, then 0x01.
            stream.WriteByte(128);
            stream.WriteByte(1);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)(instance.last_dungeon_finished_at)));
            // Field 17 gives 136, encoded as 0x88 0x01.
            stream.WriteByte(136);
            stream.WriteByte(1);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)(instance.last_energy_replenished_at)));
            // Field 18 gives 144, encoded as 0x90 0x01.
            stream.WriteByte(144);
            stream.WriteByte(1);
            // The bool is written as a varint under field 18.
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.locked);
        }
        
        /// <summary>Field number: 1</summary>
        public string id { get; set; }
        
        /// <summary>Field number: 2</summary>
        public int level { get; set; }
        
        /// <summary>Field number: 3</summary>
        public int xp { get; set; }
        
        /// <summary>Field number: 5</summary>
        public int last_stat_upgrade { get; set; }
        
        /// <summary>Field number: 6</summary>
        public int strength { get; set; }
        
        /// <summary>Field number: 7</summary>
        public int agility { get; set; }
        
        /// <summary>Field number: 8</summary>
        public int brains { get; set; }
        
        /// <summary>Field number: 9</summary>
        public int backpack_size { get; set; }
        
        /// <summary>Field number: 10</summary>
        public System.Collections.Generic.List<global::MivaNia.Messages.EquippedItemConfig> equipped_items { get; set; }
        /// <summary>
        /// Gives Serialize an array copy of the equipped items, or null when the list is null.
        /// </summary>
        public System.Collections.Generic.IEnumerable<global::MivaNia.Messages.IEquippedItemConfig> Iequipped_items
        {
            get
            {
                if (this.equipped_items == null)
                    return null;
                return this.equipped_items.ToArray();
            }
        }
        
        /// <summary>Field number: 13</summary>
        public global::MivaNia.Messages.TraitUpgrade trait_upgrade { get; set; }
        /// <summary>
        /// Exposes trait_upgrade through its interface type for Serialize. It is null when no
        /// upgrade is set.
        /// </summary>
        public global::MivaNia.Messages.ITraitUpgrade Itrait_upgrade
        {
            get
            {
                return this.trait_upgrade;
            }
        }
        
        /// <summary>Field number: 15</summary>
        public int energy { get; set; }
        
        /// <summary>Field number: 16</summary>
        public int last_dungeon_finished_at { get; set; }
        
        /// <summary>Field number: 17</summary>
        public int last_energy_replenished_at { get; set; }
        
        /// <summary>Field number: 18</summary>
        public bool locked { get; set; }
        
        /// <summary>
        /// A fresh instance starts with null id and trait_upgrade, zero scalars and no list.
        /// </summary>
        public static global::MivaNia.Messages.HeroProgress Deserialize(global::System.IO.Stream stream)
        {
            global::MivaNia.Messages.HeroProgress instance = new global::MivaNia.Messages.HeroProgress();
            global::MivaNia.Messages.HeroProgress.Deserialize(stream, instance);
            return instance;
        }
        
        public static global::MivaNia.Messages.HeroProgress DeserializeLengthDelimited(global::System.IO.Stream stream)
        {
            global::MivaNia.Messages.HeroProgress instance = new global::MivaNia.Messages.HeroProgress();
            global::MivaNia.Messages.HeroProgress.DeserializeLengthDelimited(stream, instance);
            return instance;
        }
        
        public static global::MivaNia.Messages.HeroProgress DeserializeLength(global::System.IO.Stream stream, int length)
        {
            global::MivaNia.Messages.HeroProgress instance = new global::MivaNia.Messages.HeroProgress();
            global::MivaNia.Messages.HeroProgress.DeserializeLength(stream, length, instance);
            return instance;
        }
        
        /// <summary>
        /// The whole buffer is read as one message through a MemoryStream that is disposed
        /// afterwards.
        /// </summary>
        public static global::MivaNia.Messages.HeroProgress Deserialize(byte[] buffer)
        {
            global::MivaNia.Messages.HeroProgress instance = new global::MivaNia.Messages.HeroProgress();
            using (global::System.IO.MemoryStream ms = new global::System.IO.MemoryStream(buffer))
                global::MivaNia.Messages.HeroProgress.Deserialize(ms, instance);
            return instance;
        }
        
        /// <summary>
        /// Fills the caller's instance. Fields that are missing from the buffer keep the values the
        /// instance already had.
        /// </summary>
        public static global::MivaNia.Messages.HeroProgress Deserialize(byte[] buffer, global::MivaNia.Messages.HeroProgress instance)
        {
            using (global::System.IO.MemoryStream ms = new global::System.IO.MemoryStream(buffer))
                global::MivaNia.Messages.HeroProgress.Deserialize(ms, instance);
            return instance;
        }
        
        /// <summary>
        /// Creates only the equipped_items list. Scalars, id and trait_upgrade are not reset, so on
        /// a reused instance any field absent from the data keeps its old value.
        /// </summary>
        public static global::MivaNia.Messages.HeroProgress Deserialize(global::System.IO.Stream stream, global::MivaNia.Messages.HeroProgress instance)
        {
            if(instance.equipped_items == null)
                instance.equipped_items = new System.Collections.Generic.List<global::MivaNia.Messages.EquippedItemConfig>();
            // Reads until ReadByte returns -1, so the message must take up the rest of the stream.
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
                        // ReadUInt64 returns the full varint, and the cast to int keeps its low 32
                        // bits.
                        instance.level = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    case 24:
                        instance.xp = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    case 40:
                        instance.last_stat_upgrade = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    case 48:
                        instance.strength = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    case 56:
                        instance.agility = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    case 64:
                        instance.brains = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    case 72:
                        instance.backpack_size = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    case 82:
                        // Each occurrence of key 82 adds one more item, which reads its own length
                        // prefix.
                        instance.equipped_items.Add(global::MivaNia.Messages.EquippedItemConfig.DeserializeLengthDelimited(stream));
                        continue;
                    case 106:
                        // A second field 13 is merged into the trait upgrade already read, rather
                        // than replacing it.
                        if (instance.trait_upgrade == null)
                            instance.trait_upgrade = global::MivaNia.Messages.TraitUpgrade.DeserializeLengthDelimited(stream);
                        else
                            global::MivaNia.Messages.TraitUpgrade.DeserializeLengthDelimited(stream, instance.trait_upgrade);
                        continue;
                    case 120:
                        instance.energy = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    default:
                        // Keys of two or more bytes, including those for fields 16, 17 and 18,
                        // start here. ReadKey combines this first byte with the rest of the
                        // varint.
                        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey(((byte)(keyByte)), stream);
                        switch (key.Field)
                        {
                            // A matching field number is read into the property only when it
                            // arrives with the varint wire type.
                            case last_dungeon_finished_atFieldID:
                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                                    break;
                                instance.last_dungeon_finished_at = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                                continue;
                            case last_energy_replenished_atFieldID:
                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                                    break;
                                instance.last_energy_replenished_at = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                                continue;
                            case lockedFieldID:
                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                                    break;
                                // Reads the varint and converts it to bool.
                                instance.locked = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                                continue;
                            case 0:
                                // Field number 0 is never valid, so reading it means the stream is
                                // misaligned or damaged.
                                throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                            default:
                                // Other field numbers are skipped by their wire type, so data
                                // carrying additional fields can still be read.
                                global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                                continue;
                        }
                        continue;
                }
            }
            return instance;
        }
        
        /// <summary>
        /// The same field handling as Deserialize, bounded by a varint length prefix read first.
        /// </summary>
        public static global::MivaNia.Messages.HeroProgress DeserializeLengthDelimited(global::System.IO.Stream stream, global::MivaNia.Messages.HeroProgress instance)
        {
            if(instance.equipped_items == null)
                instance.equipped_items = new System.Collections.Generic.List<global::MivaNia.Messages.EquippedItemConfig>();
            long length = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
            // Example: a prefix of 50 read at Position 100 makes the loop stop at 150.
            long limit = stream.Position + length;
            while (stream.Position < limit)
            {
                int keyByte = stream.ReadByte();
                // End of stream before the limit is reached means the message is truncated.
                if (keyByte == -1)
                    throw new global::System.IO.EndOfStreamException();
                switch (keyByte)
                {
                    case 10:
                        instance.id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 16:
                        instance.level = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    case 24:
                        instance.xp = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    case 40:
                        instance.last_stat_upgrade = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    case 48:
                        instance.strength = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    case 56:
                        instance.agility = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    case 64:
                        instance.brains = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    case 72:
                        instance.backpack_size = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    case 82:
                        instance.equipped_items.Add(global::MivaNia.Messages.EquippedItemConfig.DeserializeLengthDelimited(stream));
                        continue;
                    case 106:
                        // Merges a repeated field 13 into the existing trait upgrade, as the
                        // unbounded reader does.
                        if (instance.trait_upgrade == null)
                            instance.trait_upgrade = global::MivaNia.Messages.TraitUpgrade.DeserializeLengthDelimited(stream);
                        else
                            global::MivaNia.Messages.TraitUpgrade.DeserializeLengthDelimited(stream, instance.trait_upgrade);
                        continue;
                    case 120:
                        instance.energy = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    default:
                        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey(((byte)(keyByte)), stream);
                        // Field numbers 16 to 18 are reached only through this branch, because
                        // their keys need two bytes.
                        switch (key.Field)
                        {
                            case last_dungeon_finished_atFieldID:
                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                                    break;
                                instance.last_dungeon_finished_at = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                                continue;
                            case last_energy_replenished_atFieldID:
                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                                    break;
                                instance.last_energy_replenished_at = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                                continue;
                            case lockedFieldID:
                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                                    break;
                                instance.locked = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                                continue;
                            case 0:
                                throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                            default:
                                global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                                continue;
                        }
                        continue;
                }
            }
            // A payload that runs past the limit leaves Position beyond it, and the read fails
            // here instead of returning silently.
            if (stream.Position != limit)
                throw new global::System.InvalidOperationException("Read past max limit");
            return instance;
        }
        
        /// <summary>
        /// The same field handling bounded by a caller-given length that is counted from the
        /// current Position. No prefix is read.
        /// </summary>
        public static global::MivaNia.Messages.HeroProgress DeserializeLength(global::System.IO.Stream stream, int length, global::MivaNia.Messages.HeroProgress instance)
        {
            if(instance.equipped_items == null)
                instance.equipped_items = new System.Collections.Generic.List<global::MivaNia.Messages.EquippedItemConfig>();
            // With a length of 0 the loop does not run, and only the equipped_items list is
            // created.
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
                        instance.level = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    case 24:
                        instance.xp = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    case 40:
                        instance.last_stat_upgrade = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    case 48:
                        instance.strength = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    case 56:
                        instance.agility = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    case 64:
                        instance.brains = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    case 72:
                        instance.backpack_size = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    case 82:
                        instance.equipped_items.Add(global::MivaNia.Messages.EquippedItemConfig.DeserializeLengthDelimited(stream));
                        continue;
                    case 106:
                        // A repeated field 13 is merged into the trait upgrade already read,
                        // exactly as the other two readers do.
                        if (instance.trait_upgrade == null)
                            instance.trait_upgrade = global::MivaNia.Messages.TraitUpgrade.DeserializeLengthDelimited(stream);
                        else
                            global::MivaNia.Messages.TraitUpgrade.DeserializeLengthDelimited(stream, instance.trait_upgrade);
                        continue;
                    case 120:
                        instance.energy = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    default:
                        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey(((byte)(keyByte)), stream);
                        // Two-byte keys for fields 16 to 18 are decoded here by ReadKey before the
                        // field number is compared.
                        switch (key.Field)
                        {
                            case last_dungeon_finished_atFieldID:
                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                                    break;
                                instance.last_dungeon_finished_at = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                                continue;
                            case last_energy_replenished_atFieldID:
                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                                    break;
                                instance.last_energy_replenished_at = ((int)(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                                continue;
                            case lockedFieldID:
                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                                    break;
                                instance.locked = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                                continue;
                            case 0:
                                throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                            default:
                                global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                                continue;
                        }
                        continue;
                }
            }
            // Overshooting the caller's length is reported instead of returning a partially
            // bounded read.
            if (stream.Position != limit)
                throw new global::System.InvalidOperationException("Read past max limit");
            return instance;
        }
    }
}
