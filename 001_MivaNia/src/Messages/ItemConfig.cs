/*
 * Converts item configuration records to and from the Protocol Buffers wire format by hand.
 * Serialize writes each property as a key followed by its value, and the Deserialize family reads
 * keys back until end of stream or a byte limit, assigning the matching property. The field ID
 * constants beside the properties tie each property to its wire key, and the readers switch on
 * them for fields 16 and above. All three stream readers first reset the enum properties to fixed
 * starting values, then overwrite whatever fields appear. The other overloads only create an
 * instance or wrap a byte array in a MemoryStream, then forward to those three readers.
 */
using System;
using SilentOrbit.ProtocolBuffers;
using System.IO;

namespace MivaNia.Messages
{
    /// <summary>
    /// Implements IItemConfig with plain auto-properties and keeps all the encoding logic in static
    /// methods, so a new instance holds zero, false and null until a reader fills it.
    /// </summary>
    [global::System.Serializable]
    public class ItemConfig : IItemConfig
    {
        public ItemConfig() {}
        /// <summary>
        /// Writes one message with no length prefix, so a reader needs Deserialize(Stream) reading
        /// to end of stream, or a length known some other way. Every field except id is written
        /// even when zero or false. Fields go out in ascending field ID order, each as its key
        /// bytes followed by the value.
        /// </summary>
        public static void Serialize(Stream stream, IItemConfig instance)
        {
            // The BinaryWriter is used only for the float field; it is not disposed, because
            // disposing it would also close the caller's stream.
            BinaryWriter bw = new BinaryWriter(stream);
            // Each key is the field ID shifted left three bits, combined with the wire type:
            // itemclass is field 1 with wire type 0 (varint), so 1 << 3 | 0 = 8.
            stream.WriteByte((byte)(8));
            ProtocolParser.WriteUInt64(stream, (ulong)instance.itemclass);
            // id is the only field that may be left out; a reader then keeps whatever id the
            // instance already had, which is null on a fresh one.
            if (instance.id != null)
            {
                // 18 is field 2 with wire type 2, the length-delimited type used for strings: 2 <<
                // 3 | 2 = 18.
                stream.WriteByte((byte)(18));
                ProtocolParser.WriteStringX(stream, instance.id);
            }
            // Field IDs 3 and 4 are not used, so the keys jump from 18 to 40, which is 5 << 3 with
            // wire type 0.
            stream.WriteByte((byte)(40));
            ProtocolParser.WriteBool(stream, instance.loot);
            stream.WriteByte((byte)(48));
            // Int values are cast to ulong, and under C#'s default unchecked conversion a negative
            // int sign-extends, so -1 goes out as a ten-byte varint.
            ProtocolParser.WriteUInt64(stream, (ulong)instance.damage);
            stream.WriteByte((byte)(56));
            ProtocolParser.WriteUInt64(stream, (ulong)instance.armor);
            stream.WriteByte((byte)(64));
            ProtocolParser.WriteUInt64(stream, (ulong)instance.slots);
            stream.WriteByte((byte)(72));
            ProtocolParser.WriteUInt64(stream, (ulong)instance.level);
            stream.WriteByte((byte)(80));
            ProtocolParser.WriteUInt64(stream, (ulong)instance.gold);
            stream.WriteByte((byte)(88));
            ProtocolParser.WriteUInt64(stream, (ulong)instance.range);
            stream.WriteByte((byte)(96));
            ProtocolParser.WriteUInt64(stream, (ulong)instance.ammo);
            stream.WriteByte((byte)(104));
            ProtocolParser.WriteBool(stream, instance.clutter);
            stream.WriteByte((byte)(112));
            ProtocolParser.WriteUInt64(stream, (ulong)instance.hp);
            stream.WriteByte((byte)(120));
            ProtocolParser.WriteUInt64(stream, (ulong)instance.strength);
            // From field 16 on, the key no longer fits in seven bits and becomes a two-byte
            // varint: 16 << 3 = 128 goes out as 128 (low seven bits 0, continuation bit set), then
            // 1 (128 >> 7).
            stream.WriteByte((byte)(128));
            stream.WriteByte((byte)(1));
            ProtocolParser.WriteUInt64(stream, (ulong)instance.agility);
            stream.WriteByte((byte)(136));
            stream.WriteByte((byte)(1));
            ProtocolParser.WriteUInt64(stream, (ulong)instance.brains);
            stream.WriteByte((byte)(144));
            stream.WriteByte((byte)(1));
            ProtocolParser.WriteUInt64(stream, (ulong)instance.duration);
            stream.WriteByte((byte)(152));
            stream.WriteByte((byte)(1));
            ProtocolParser.WriteUInt64(stream, (ulong)instance.energy);
            stream.WriteByte((byte)(160));
            stream.WriteByte((byte)(1));
            ProtocolParser.WriteUInt64(stream, (ulong)instance.cooldown);
            // Field 21 is unused, so smoke, field 22, gets key 22 << 3 = 176, followed by 1.
            stream.WriteByte((byte)(176));
            stream.WriteByte((byte)(1));
            ProtocolParser.WriteUInt64(stream, (ulong)instance.smoke);
            // Field 23 is unused; weight is field 24, so 24 << 3 = 192 is sent as 192 and then 1.
            stream.WriteByte((byte)(192));
            stream.WriteByte((byte)(1));
            ProtocolParser.WriteUInt64(stream, (ulong)instance.weight);
            stream.WriteByte((byte)(200));
            stream.WriteByte((byte)(1));
            ProtocolParser.WriteUInt64(stream, (ulong)instance.height);
            stream.WriteByte((byte)(208));
            stream.WriteByte((byte)(1));
            ProtocolParser.WriteBool(stream, instance.salesman);
            stream.WriteByte((byte)(216));
            stream.WriteByte((byte)(1));
            ProtocolParser.WriteBool(stream, instance.shop);
            stream.WriteByte((byte)(224));
            stream.WriteByte((byte)(1));
            ProtocolParser.WriteUInt64(stream, (ulong)instance.speciality);
            // prevalence uses wire type 5 (fixed 32-bit): 29 << 3 | 5 = 237, whose low seven bits
            // are 109; with the continuation bit set that gives 237, followed by 237 >> 7 = 1.
            stream.WriteByte((byte)(237));
            stream.WriteByte((byte)(1));
            // BinaryWriter writes a float as four little-endian bytes, the layout the Fixed32 wire
            // type carries; the readers decode it with BinaryReader.ReadSingle.
            bw.Write((float)instance.prevalence);
            stream.WriteByte((byte)(240));
            stream.WriteByte((byte)(1));
            ProtocolParser.WriteUInt64(stream, (ulong)instance.effect_range);
            stream.WriteByte((byte)(248));
            stream.WriteByte((byte)(1));
            ProtocolParser.WriteUInt64(stream, (ulong)instance.target);
            // Field 32 gives 32 << 3 = 256, whose low seven bits are 0, so the key bytes are 128
            // and 2 (256 >> 7).
            stream.WriteByte((byte)(128));
            stream.WriteByte((byte)(2));
            ProtocolParser.WriteBool(stream, instance.prop_reward);
            stream.WriteByte((byte)(136));
            stream.WriteByte((byte)(2));
            ProtocolParser.WriteBool(stream, instance.chest);
            stream.WriteByte((byte)(144));
            stream.WriteByte((byte)(2));
            // ammo_type is the last field. The message has no end marker, so a reader must rely on
            // end of stream or on a known length to stop.
            ProtocolParser.WriteUInt64(stream, (ulong)instance.ammo_type);
        }
        #region Properties

        public ItemClass itemclass
        {
            get;
            set;
        }
        /// <summary>
        /// Fields 1 to 15 are matched in the readers by literal key bytes and written with literal
        /// bytes in Serialize, not through these constants. Changing a constant alone therefore
        /// does not change how those fields are read or written.
        /// </summary>
        public const int itemclassFieldID = 1;

        public string id
        {
            get;
            set;
        }
        public const int idFieldID = 2;

        public bool loot
        {
            get;
            set;
        }
        public const int lootFieldID = 5;

        public int damage
        {
            get;
            set;
        }
        public const int damageFieldID = 6;

        public int armor
        {
            get;
            set;
        }
        public const int armorFieldID = 7;

        public int slots
        {
            get;
            set;
        }
        public const int slotsFieldID = 8;

        public int level
        {
            get;
            set;
        }
        public const int levelFieldID = 9;

        public int gold
        {
            get;
            set;
        }
        public const int goldFieldID = 10;

        public int range
        {
            get;
            set;
        }
        public const int rangeFieldID = 11;

        public int ammo
        {
            get;
            set;
        }
        public const int ammoFieldID = 12;

        public bool clutter
        {
            get;
            set;
        }
        public const int clutterFieldID = 13;

        public int hp
        {
            get;
            set;
        }
        public const int hpFieldID = 14;

        public int strength
        {
            get;
            set;
        }
        public const int strengthFieldID = 15;

        public int agility
        {
            get;
            set;
        }
        /// <summary>
        /// Field 16 is the first whose key takes two bytes. From here on, agility and every later
        /// field are matched through ReadKey and the second switch in the readers, not by a literal
        /// key byte.
        /// </summary>
        public const int agilityFieldID = 16;

        public int brains
        {
            get;
            set;
        }
        public const int brainsFieldID = 17;

        public int duration
        {
            get;
            set;
        }
        public const int durationFieldID = 18;

        public int energy
        {
            get;
            set;
        }
        public const int energyFieldID = 19;

        public int cooldown
        {
            get;
            set;
        }
        public const int cooldownFieldID = 20;

        public int smoke
        {
            get;
            set;
        }
        public const int smokeFieldID = 22;

        public ItemWeightClass weight
        {
            get;
            set;
        }
        public const int weightFieldID = 24;

        public ItemHeightClass height
        {
            get;
            set;
        }
        public const int heightFieldID = 25;

        public bool salesman
        {
            get;
            set;
        }
        public const int salesmanFieldID = 26;

        public bool shop
        {
            get;
            set;
        }
        public const int shopFieldID = 27;

        public ItemSpeciality speciality
        {
            get;
            set;
        }
        public const int specialityFieldID = 28;

        /// <summary>
        /// The only fixed-width field; the other values are varints, except id, which is
        /// length-delimited.
        /// </summary>
        public float prevalence
        {
            get;
            set;
        }
        public const int prevalenceFieldID = 29;

        public int effect_range
        {
            get;
            set;
        }
        public const int effect_rangeFieldID = 30;

        public ItemTarget target
        {
            get;
            set;
        }
        public const int targetFieldID = 31;

        public bool prop_reward
        {
            get;
            set;
        }
        public const int prop_rewardFieldID = 32;

        public bool chest
        {
            get;
            set;
        }
        public const int chestFieldID = 33;

        public AmmoType ammo_type
        {
            get;
            set;
        }
        public const int ammo_typeFieldID = 34;

        #endregion

        /// <summary>
        /// Reads a message that runs to the end of the stream; any bytes after it are parsed as
        /// more fields of the same item.
        /// </summary>
        public static ItemConfig Deserialize(Stream stream)
        {
            ItemConfig instance = new ItemConfig();
            ItemConfig.Deserialize(stream, instance);
            return instance;
        }

        /// <summary>
        /// Reads a varint length prefix and then exactly that many bytes, so several items can
        /// follow one another in a single stream.
        /// </summary>
        public static ItemConfig DeserializeLengthDelimited(Stream stream)
        {
            ItemConfig instance = new ItemConfig();
            ItemConfig.DeserializeLengthDelimited(stream, instance);
            return instance;
        }

        /// <summary>
        /// For a caller that already knows the message's byte length, such as one taken from an
        /// enclosing length-delimited field.
        /// </summary>
        public static ItemConfig DeserializeLength(Stream stream, int length)
        {
            ItemConfig instance = new ItemConfig();
            ItemConfig.DeserializeLength(stream, length, instance);
            return instance;
        }

        /// <summary>
        /// Wraps the whole array in a MemoryStream, so the array must hold exactly one unprefixed
        /// message; the stream is disposed once reading ends.
        /// </summary>
        public static ItemConfig Deserialize(byte[] buffer)
        {
            ItemConfig instance = new ItemConfig();
            using (var ms = new MemoryStream(buffer))
                ItemConfig.Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Fills a caller-supplied instance. Properties whose fields are absent keep their earlier
        /// values, except the six enum properties the reader resets.
        /// </summary>
        public static ItemConfig Deserialize(byte[] buffer, ItemConfig instance)
        {
            using (var ms = new MemoryStream(buffer))
                ItemConfig.Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Core reader for unprefixed data. It loops key by key until ReadByte reports end of
        /// stream, so the stream must end exactly where the message does. One-byte keys for fields
        /// 1 to 15 are matched directly, and any other byte is handed to ReadKey to decode a full
        /// key.
        /// </summary>
        public static ItemConfig Deserialize(Stream stream, ItemConfig instance)
        {
            // Kept only for the float field and not disposed, since disposing it would close the
            // caller's stream.
            BinaryReader br = new BinaryReader(stream);
            // After these six resets, an enum field missing from the data yields the value set
            // here rather than a reused instance's old value. The int, bool, float and string
            // properties are not reset, so they keep old values when their field is absent.
            instance.itemclass = ItemClass.weapon;
            instance.weight = ItemWeightClass.none;
            instance.height = ItemHeightClass.none;
            instance.speciality = ItemSpeciality.none;
            instance.target = ItemTarget.none;
            instance.ammo_type = AmmoType.ammo1;
            while (true)
            {
                // End of stream where a key would start is the normal finish for this reader.
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    break;
                // Fast path where a single byte equals field << 3 | wire type. A byte that names a
                // known field with a different wire type matches no case here. It falls through to
                // the general decoder below, where fields 1 to 15 land in default and are skipped.
                switch (keyByte)
                {
                    case 8:
                        // Enum values are cast straight from the varint with no range check, so an
                        // unknown number is stored as an undefined ItemClass value.
                        instance.itemclass = (ItemClass)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 18:
                        instance.id = ProtocolParser.ReadString(stream);
                        continue;
                    case 40:
                        instance.loot = ProtocolParser.ReadBool(stream);
                        continue;
                    case 48:
                        // The (int) cast keeps the low 32 bits of the varint, so the ten-byte
                        // encoding of -1 that Serialize produces reads back as -1.
                        instance.damage = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 56:
                        instance.armor = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 64:
                        instance.slots = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 72:
                        instance.level = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 80:
                        instance.gold = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 88:
                        instance.range = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 96:
                        instance.ammo = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 104:
                        instance.clutter = ProtocolParser.ReadBool(stream);
                        continue;
                    case 112:
                        instance.hp = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 120:
                        instance.strength = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                }

                // Decodes the full key from the byte already read plus any continuation bytes: 128
                // followed by 1 gives the value 128, which is field 16 with wire type 0.
                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                switch (key.Field)
                {
                    default:
                        // Field 0 cannot be a real field, so it points to misaligned or corrupt
                        // input; reading on would only misinterpret later bytes.
                        if (key.Field == 0)
                            throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                        // Unknown field IDs, such as 3, 4, 21 and 23, are skipped according to
                        // their wire type, so data with extra fields can still be read.
                        ProtocolParser.SkipKey(stream, key);
                        continue;
                    case agilityFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.agility = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case brainsFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.brains = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case durationFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.duration = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case energyFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.energy = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case cooldownFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.cooldown = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case smokeFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.smoke = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case weightFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.weight = (ItemWeightClass)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case heightFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.height = (ItemHeightClass)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case salesmanFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.salesman = ProtocolParser.ReadBool(stream);
                        continue;
                    case shopFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.shop = ProtocolParser.ReadBool(stream);
                        continue;
                    case specialityFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.speciality = (ItemSpeciality)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case prevalenceFieldID:
                        if (key.WireType != Wire.Fixed32)
                            continue;
                        // ReadSingle takes four little-endian bytes straight from the stream,
                        // matching the Fixed32 value Serialize writes with BinaryWriter.
                        instance.prevalence = br.ReadSingle();
                        continue;
                    case effect_rangeFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.effect_range = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case targetFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.target = (ItemTarget)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case prop_rewardFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.prop_reward = ProtocolParser.ReadBool(stream);
                        continue;
                    case chestFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.chest = ProtocolParser.ReadBool(stream);
                        continue;
                    case ammo_typeFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.ammo_type = (AmmoType)ProtocolParser.ReadUInt64(stream);
                        continue;
                }
            }
            return instance;
        }

        /// <summary>
        /// Same field handling as Deserialize(Stream, ItemConfig), but bounded: a varint length
        /// prefix fixes where the message ends, so the stream may carry more data afterwards. It
        /// reads stream.Position, so the stream must support that property.
        /// </summary>
        public static ItemConfig DeserializeLengthDelimited(Stream stream, ItemConfig instance)
        {
            BinaryReader br = new BinaryReader(stream);
            // The defaults are set before the prefix is read, so they hold even for a zero-length
            // message.
            instance.itemclass = ItemClass.weapon;
            instance.weight = ItemWeightClass.none;
            instance.height = ItemHeightClass.none;
            instance.speciality = ItemSpeciality.none;
            instance.target = ItemTarget.none;
            instance.ammo_type = AmmoType.ammo1;
            // The prefix counts the bytes after itself; it is read as 32 bits and widened to long
            // before Position is added.
            long limit = ProtocolParser.ReadUInt32(stream);
            // Example: the prefix 20 takes one byte, so for a stream starting at position 0,
            // Position is now 1 and limit becomes 21.
            limit += stream.Position;
            while (true)
            {
                // Landing exactly on the limit ends the message. Passing it means the last value
                // ran over the boundary, and that is reported as an exception rather than
                // accepted.
                if (stream.Position >= limit)
                    if (stream.Position == limit)
                        break;
                    else
                        throw new System.InvalidOperationException("Read past max limit");
                int keyByte = stream.ReadByte();
                // Unlike the unbounded reader, end of stream before the limit is an error, because
                // the prefix promised more bytes.
                if (keyByte == -1)
                    throw new EndOfStreamException();
                // Same fast path as the unbounded reader. The limit is checked only before each
                // key, never inside a value.
                switch (keyByte)
                {
                    case 8:
                        instance.itemclass = (ItemClass)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 18:
                        instance.id = ProtocolParser.ReadString(stream);
                        continue;
                    case 40:
                        instance.loot = ProtocolParser.ReadBool(stream);
                        continue;
                    case 48:
                        instance.damage = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 56:
                        instance.armor = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 64:
                        instance.slots = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 72:
                        instance.level = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 80:
                        instance.gold = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 88:
                        instance.range = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 96:
                        instance.ammo = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 104:
                        instance.clutter = ProtocolParser.ReadBool(stream);
                        continue;
                    case 112:
                        instance.hp = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 120:
                        instance.strength = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                }

                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                switch (key.Field)
                {
                    default:
                        if (key.Field == 0)
                            throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                        // Skipping a field also advances Position, so skipped bytes count toward
                        // the limit.
                        ProtocolParser.SkipKey(stream, key);
                        continue;
                    case agilityFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.agility = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case brainsFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.brains = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case durationFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.duration = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case energyFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.energy = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case cooldownFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.cooldown = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case smokeFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.smoke = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case weightFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.weight = (ItemWeightClass)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case heightFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.height = (ItemHeightClass)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case salesmanFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.salesman = ProtocolParser.ReadBool(stream);
                        continue;
                    case shopFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.shop = ProtocolParser.ReadBool(stream);
                        continue;
                    case specialityFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.speciality = (ItemSpeciality)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case prevalenceFieldID:
                        if (key.WireType != Wire.Fixed32)
                            continue;
                        instance.prevalence = br.ReadSingle();
                        continue;
                    case effect_rangeFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.effect_range = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case targetFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.target = (ItemTarget)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case prop_rewardFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.prop_reward = ProtocolParser.ReadBool(stream);
                        continue;
                    case chestFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.chest = ProtocolParser.ReadBool(stream);
                        continue;
                    case ammo_typeFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.ammo_type = (AmmoType)ProtocolParser.ReadUInt64(stream);
                        continue;
                }
            }
            return instance;
        }

        /// <summary>
        /// Like DeserializeLengthDelimited, but the caller supplies the byte count instead of it
        /// being read from the stream. A length of 0 returns at once with only the defaults set.
        /// </summary>
        public static ItemConfig DeserializeLength(Stream stream, int length, ItemConfig instance)
        {
            BinaryReader br = new BinaryReader(stream);
            instance.itemclass = ItemClass.weapon;
            instance.weight = ItemWeightClass.none;
            instance.height = ItemHeightClass.none;
            instance.speciality = ItemSpeciality.none;
            instance.target = ItemTarget.none;
            instance.ammo_type = AmmoType.ammo1;
            // Example: Position 40 and length 12 give limit 52; reading stops there, or throws if
            // a value ends past 52.
            long limit = stream.Position + length;
            while (true)
            {
                // Same limit rule as above: arriving exactly at the limit ends the loop, and
                // overshooting it throws.
                if (stream.Position >= limit)
                    if (stream.Position == limit)
                        break;
                    else
                        throw new System.InvalidOperationException("Read past max limit");
                int keyByte = stream.ReadByte();
                // A stream shorter than the given length fails here instead of returning a partly
                // filled item.
                if (keyByte == -1)
                    throw new EndOfStreamException();
                switch (keyByte)
                {
                    case 8:
                        instance.itemclass = (ItemClass)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 18:
                        instance.id = ProtocolParser.ReadString(stream);
                        continue;
                    case 40:
                        instance.loot = ProtocolParser.ReadBool(stream);
                        continue;
                    case 48:
                        instance.damage = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 56:
                        instance.armor = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 64:
                        instance.slots = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 72:
                        instance.level = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 80:
                        instance.gold = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 88:
                        instance.range = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 96:
                        instance.ammo = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 104:
                        instance.clutter = ProtocolParser.ReadBool(stream);
                        continue;
                    case 112:
                        instance.hp = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 120:
                        instance.strength = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                }

                // Keys for field 16 and above, and one-byte keys with an unexpected wire type,
                // reach this general decoder, as in the other readers.
                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                switch (key.Field)
                {
                    default:
                        if (key.Field == 0)
                            throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                        ProtocolParser.SkipKey(stream, key);
                        continue;
                    case agilityFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.agility = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case brainsFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.brains = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case durationFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.duration = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case energyFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.energy = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case cooldownFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.cooldown = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case smokeFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.smoke = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case weightFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.weight = (ItemWeightClass)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case heightFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.height = (ItemHeightClass)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case salesmanFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.salesman = ProtocolParser.ReadBool(stream);
                        continue;
                    case shopFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.shop = ProtocolParser.ReadBool(stream);
                        continue;
                    case specialityFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.speciality = (ItemSpeciality)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case prevalenceFieldID:
                        if (key.WireType != Wire.Fixed32)
                            continue;
                        instance.prevalence = br.ReadSingle();
                        continue;
                    case effect_rangeFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.effect_range = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case targetFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.target = (ItemTarget)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case prop_rewardFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.prop_reward = ProtocolParser.ReadBool(stream);
                        continue;
                    case chestFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.chest = ProtocolParser.ReadBool(stream);
                        continue;
                    case ammo_typeFieldID:
                        if (key.WireType != Wire.Varint)
                            continue;
                        instance.ammo_type = (AmmoType)ProtocolParser.ReadUInt64(stream);
                        continue;
                }
            }
            return instance;
        }
    }

}
