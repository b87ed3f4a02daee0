/*
 * Defines four flat messages (social-network friend, Facebook friend, player counters, dungeon
 * position) that write and read themselves in the Protocol Buffers wire format through
 * SilentOrbit's ProtocolParser. Each class has one static Serialize, which writes a key byte
 * (field number × 8 plus wire type) before each value. Its Deserialize overloads all end in one of
 * three loops: read to end of stream, read up to a varint length prefix, or read up to a
 * caller-given length. The other overloads only create an instance or wrap a byte array in a
 * MemoryStream first. Nothing is shared between classes or calls.
 */
#pragma warning disable 1591, 0612, 3021

#region Designer generated code

using pb = global::SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
    /// <summary>
    /// Three optional string fields, all length-delimited (wire type 2). A null property is left
    /// out of the output and stays null after reading. An empty string is still written, since only
    /// null is tested.
    /// </summary>
    [global::System.Serializable]
    public class SocialNetworkFriend : ISocialNetworkFriend
    {
        /// <summary>
        /// Field numbers behind the literal key bytes below: 1→10, 2→18, 3→26 (number × 8 + 2).
        /// Serialize and the read loops use the literals, not these constants, so renumbering a
        /// field means changing both.
        /// </summary>
        public const int idFieldID = 1;
        public const int nameFieldID = 2;
        public const int player_idFieldID = 3;

        public SocialNetworkFriend() { }

        /// <summary>
        /// Writes the fields in ascending field order, each as its key byte followed by the string
        /// through WriteStringX. It takes the interface, so any implementation can be written. No
        /// length prefix is emitted, so a caller nesting this message must frame it itself before
        /// DeserializeLengthDelimited or DeserializeLength can read it back.
        /// </summary>
        public static void Serialize(global::System.IO.Stream stream, ISocialNetworkFriend instance)
        {
            // The null check is the only presence test: a null field produces no bytes at all.
            if (instance.id != null)
            {
                stream.WriteByte(10);
                pb::ProtocolParser.WriteStringX(stream, instance.id);
            }
            if (instance.name != null)
            {
                stream.WriteByte(18);
                pb::ProtocolParser.WriteStringX(stream, instance.name);
            }
            if (instance.player_id != null)
            {
                stream.WriteByte(26);
                pb::ProtocolParser.WriteStringX(stream, instance.player_id);
            }
        }

        public string id
        {
            get;
            set;
        }

        public string name
        {
            get;
            set;
        }

        public string player_id
        {
            get;
            set;
        }

        /// <summary>
        /// Reads until the stream ends, so it suits a stream holding exactly one message. Any bytes
        /// after the message would be parsed as more fields of this one.
        /// </summary>
        public static SocialNetworkFriend Deserialize(global::System.IO.Stream stream)
        {
            var instance = new SocialNetworkFriend();
            Deserialize(stream, instance);
            return instance;
        }

        /// <summary>
        /// Expects a varint byte count in front of the fields, the framing used for an embedded
        /// message.
        /// </summary>
        public static SocialNetworkFriend DeserializeLengthDelimited(global::System.IO.Stream stream)
        {
            var instance = new SocialNetworkFriend();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }

        /// <summary>
        /// For callers that already know the byte count, for example from an outer message's own
        /// length prefix.
        /// </summary>
        public static SocialNetworkFriend DeserializeLength(global::System.IO.Stream stream, int length)
        {
            var instance = new SocialNetworkFriend();
            DeserializeLength(stream, length, instance);
            return instance;
        }

        /// <summary>
        /// Wraps the whole array in a MemoryStream that is disposed as soon as parsing ends. The
        /// returned instance holds only the decoded strings.
        /// </summary>
        public static SocialNetworkFriend Deserialize(byte[] buffer)
        {
            var instance = new SocialNetworkFriend();
            using(var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Fills a caller-supplied instance, so fields absent from the buffer keep the values the
        /// instance already had rather than being reset to null.
        /// </summary>
        public static SocialNetworkFriend Deserialize(byte[] buffer, SocialNetworkFriend instance)
        {
            using(var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Each pass reads one key byte and dispatches on it. ReadByte returning -1 (end of stream)
        /// is the normal exit, so an empty stream returns the instance unchanged. A field repeated
        /// in the input is simply overwritten, so the last occurrence wins.
        /// </summary>
        public static SocialNetworkFriend Deserialize(global::System.IO.Stream stream, SocialNetworkFriend instance)
        {
            while (true)
            {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    break;

                switch (keyByte)
                {
                    // 10 is field 1 with wire type 2 (1 << 3 | 2). The string's own varint length
                    // follows, and ReadString consumes that prefix and the bytes it counts.
                    case 10:
                        instance.id = pb::ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.name = pb::ProtocolParser.ReadString(stream);
                        continue;
                    case 26:
                        instance.player_id = pb::ProtocolParser.ReadString(stream);
                        continue;
                    // Any other byte begins a key for an unknown field, or for a known field sent
                    // with another wire type (field 1 as a varint arrives as 8, not 10). ReadKey
                    // finishes decoding the varint key from this first byte.
                    default:
                        pb::Key key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
                        uint field = key.Field;
                        // Protobuf field numbers start at 1, so a decoded field of 0 means the
                        // bytes are not a valid key. Parsing stops with InvalidDataException
                        // rather than skipping a value of unknown size.
                        if (field == 0)
                            throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

                        // SkipKey discards the value according to its wire type, so data written
                        // with extra fields can still be read.
                        pb::ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }

            return instance;
        }

        /// <summary>
        /// The prefix counts bytes starting right after itself, and adding Stream.Position turns it
        /// into an absolute end offset. Example: at position 0 the prefix byte 7 is read, Position
        /// becomes 1, and the loop runs while Position &lt; 8. The stream must support Position for
        /// this to work.
        /// </summary>
        public static SocialNetworkFriend DeserializeLengthDelimited(global::System.IO.Stream stream, SocialNetworkFriend instance)
        {
            long length = pb::ProtocolParser.ReadUInt32(stream);
            length += stream.Position;
            while (stream.Position < length)
            {
                // Inside a framed message, running out of bytes before the limit means the input
                // is truncated. The method throws here instead of returning a partial object.
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    throw new global::System.IO.EndOfStreamException();

                switch (keyByte)
                {
                    case 10:
                        instance.id = pb::ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.name = pb::ProtocolParser.ReadString(stream);
                        continue;
                    case 26:
                        instance.player_id = pb::ProtocolParser.ReadString(stream);
                        continue;
                    default:
                        pb::Key key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
                        uint field = key.Field;
                        if (field == 0)
                            throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

                        pb::ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }

            // A field whose value ran past the limit leaves Position beyond it. The mismatch is
            // reported so that a wrong length does not silently consume bytes of the following
            // data.
            if(stream.Position != length)
                throw new global::System.InvalidOperationException("Read past max limit");
            return instance;
        }

        /// <summary>
        /// Same loop as DeserializeLengthDelimited, but the end is Position plus the given length.
        /// A length of 0 reads nothing and returns the instance as passed. A negative length puts
        /// the limit before Position, so the loop is skipped and the final check throws.
        /// </summary>
        public static SocialNetworkFriend DeserializeLength(global::System.IO.Stream stream, int length, SocialNetworkFriend instance)
        {
            long limit = stream.Position + length;
            while (stream.Position < limit)
            {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    throw new global::System.IO.EndOfStreamException();

                switch (keyByte)
                {
                    case 10:
                        instance.id = pb::ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.name = pb::ProtocolParser.ReadString(stream);
                        continue;
                    case 26:
                        instance.player_id = pb::ProtocolParser.ReadString(stream);
                        continue;
                    default:
                        pb::Key key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
                        uint field = key.Field;
                        if (field == 0)
                            throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

                        pb::ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }

            if(stream.Position != limit)
                throw new global::System.InvalidOperationException("Read past max limit");
            return instance;
        }

    }

    /// <summary>
    /// Same wire layout as SocialNetworkFriend, with fields 1, 2 and 3 mapped to id, first_name and
    /// last_name. Because the two types share key bytes, a buffer of one decodes into the other
    /// without error, pairing name with first_name and player_id with last_name.
    /// </summary>
    [global::System.Serializable]
    public class FacebookFriend : IFacebookFriend
    {
        /// <summary>
        /// Numbers encoded in the key bytes 10, 18 and 26 used below.
        /// </summary>
        public const int idFieldID = 1;
        public const int first_nameFieldID = 2;
        public const int last_nameFieldID = 3;

        public FacebookFriend() { }

        /// <summary>
        /// Emits id, first_name and last_name in that order, each only when it is not null.
        /// </summary>
        public static void Serialize(global::System.IO.Stream stream, IFacebookFriend instance)
        {
            if (instance.id != null)
            {
                stream.WriteByte(10);
                pb::ProtocolParser.WriteStringX(stream, instance.id);
            }
            if (instance.first_name != null)
            {
                stream.WriteByte(18);
                pb::ProtocolParser.WriteStringX(stream, instance.first_name);
            }
            if (instance.last_name != null)
            {
                stream.WriteByte(26);
                pb::ProtocolParser.WriteStringX(stream, instance.last_name);
            }
        }

        public string id
        {
            get;
            set;
        }

        public string first_name
        {
            get;
            set;
        }

        public string last_name
        {
            get;
            set;
        }

        public static FacebookFriend Deserialize(global::System.IO.Stream stream)
        {
            var instance = new FacebookFriend();
            Deserialize(stream, instance);
            return instance;
        }

        /// <summary>
        /// Needs a varint length prefix first, which Serialize does not write.
        /// </summary>
        public static FacebookFriend DeserializeLengthDelimited(global::System.IO.Stream stream)
        {
            var instance = new FacebookFriend();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }

        public static FacebookFriend DeserializeLength(global::System.IO.Stream stream, int length)
        {
            var instance = new FacebookFriend();
            DeserializeLength(stream, length, instance);
            return instance;
        }

        public static FacebookFriend Deserialize(byte[] buffer)
        {
            var instance = new FacebookFriend();
            using(var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Reuses the given instance, so fields missing from the buffer keep their earlier values.
        /// </summary>
        public static FacebookFriend Deserialize(byte[] buffer, FacebookFriend instance)
        {
            using(var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Reads to end of stream. A message with none of the three keys leaves all three strings
        /// as they were, which is null on a fresh instance.
        /// </summary>
        public static FacebookFriend Deserialize(global::System.IO.Stream stream, FacebookFriend instance)
        {
            while (true)
            {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    break;

                switch (keyByte)
                {
                    case 10:
                        instance.id = pb::ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.first_name = pb::ProtocolParser.ReadString(stream);
                        continue;
                    case 26:
                        instance.last_name = pb::ProtocolParser.ReadString(stream);
                        continue;
                    // Unknown keys, and known fields with an unexpected wire type, are skipped in
                    // the same way as in SocialNetworkFriend.
                    default:
                        pb::Key key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
                        uint field = key.Field;
                        if (field == 0)
                            throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

                        pb::ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }

            return instance;
        }

        /// <summary>
        /// The prefix is read with ReadUInt32 and held in a long before Position is added, so the
        /// end offset is computed in 64 bits.
        /// </summary>
        public static FacebookFriend DeserializeLengthDelimited(global::System.IO.Stream stream, FacebookFriend instance)
        {
            long length = pb::ProtocolParser.ReadUInt32(stream);
            length += stream.Position;
            while (stream.Position < length)
            {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    throw new global::System.IO.EndOfStreamException();

                switch (keyByte)
                {
                    case 10:
                        instance.id = pb::ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.first_name = pb::ProtocolParser.ReadString(stream);
                        continue;
                    case 26:
                        instance.last_name = pb::ProtocolParser.ReadString(stream);
                        continue;
                    default:
                        pb::Key key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
                        uint field = key.Field;
                        if (field == 0)
                            throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

                        pb::ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }

            if(stream.Position != length)
                throw new global::System.InvalidOperationException("Read past max limit");
            return instance;
        }

        /// <summary>
        /// Example: called at Position 20 with length 12, the loop reads fields until Position
        /// reaches 32, and it must land exactly on 32.
        /// </summary>
        public static FacebookFriend DeserializeLength(global::System.IO.Stream stream, int length, FacebookFriend instance)
        {
            long limit = stream.Position + length;
            while (stream.Position < limit)
            {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    throw new global::System.IO.EndOfStreamException();

                switch (keyByte)
                {
                    case 10:
                        instance.id = pb::ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.first_name = pb::ProtocolParser.ReadString(stream);
                        continue;
                    case 26:
                        instance.last_name = pb::ProtocolParser.ReadString(stream);
                        continue;
                    default:
                        pb::Key key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
                        uint field = key.Field;
                        if (field == 0)
                            throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

                        pb::ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }

            if(stream.Position != limit)
                throw new global::System.InvalidOperationException("Read past max limit");
            return instance;
        }

    }

    /// <summary>
    /// Seven int counters sent as varints (wire type 0). Unlike the string messages, every field is
    /// written even when it is zero. Fields 20 and 21 need two-byte keys because their key values
    /// exceed 127.
    /// </summary>
    [global::System.Serializable]
    public class PlayerStats : IPlayerStats
    {
        /// <summary>
        /// Fields 1–3 and 10–11 give the one-byte keys 8, 16, 24, 80 and 88 (number × 8). Fields 20
        /// and 21 give keys 160 and 168, which take two bytes each as varints.
        /// </summary>
        public const int entered_dungeonsFieldID = 1;
        public const int failed_dungeonsFieldID = 2;
        public const int completed_dungeonsFieldID = 3;
        public const int started_trait_upgradesFieldID = 10;
        public const int completed_trait_upgradesFieldID = 11;
        public const int revivesFieldID = 20;
        public const int energy_refillsFieldID = 21;

        public PlayerStats() { }

        /// <summary>
        /// Each int is cast to ulong before writing, so a negative count sign-extends to 64 bits
        /// and becomes a ten-byte varint. Reading casts the ulong back to int and keeps the low 32
        /// bits, so -1 round-trips: 0xFFFFFFFFFFFFFFFF → -1.
        /// </summary>
        public static void Serialize(global::System.IO.Stream stream, IPlayerStats instance)
        {
            // There is no presence test for ints, so 0 is written like any other value, costing
            // two bytes here.
            stream.WriteByte(8);
            pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.entered_dungeons);

            stream.WriteByte(16);
            pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.failed_dungeons);

            stream.WriteByte(24);
            pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.completed_dungeons);

            stream.WriteByte(80);
            pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.started_trait_upgrades);

            stream.WriteByte(88);
            pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.completed_trait_upgrades);

            // Key 160 (20 × 8 + 0) needs two varint bytes. The low seven bits 0x20 plus the
            // continuation bit give 0xA0 = 160, and the remaining 160 >> 7 = 1 forms the second
            // byte.
            stream.WriteByte(160);
            stream.WriteByte(1);
            pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.revives);

            // Key 168 for field 21 is split the same way: 0xA8, then 1.
            stream.WriteByte(168);
            stream.WriteByte(1);
            pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.energy_refills);
        }

        /// <summary>
        /// number of total entered dungeons
        /// </summary>
        public int entered_dungeons
        {
            get;
            set;
        }

        public int failed_dungeons
        {
            get;
            set;
        }

        /// <summary>
        /// number of successfull dungeon completions
        /// </summary>
        public int completed_dungeons
        {
            get;
            set;
        }

        /// <summary>
        /// number of started trait ups
        /// </summary>
        public int started_trait_upgrades
        {
            get;
            set;
        }

        /// <summary>
        /// number of finished trait ups
        /// </summary>
        public int completed_trait_upgrades
        {
            get;
            set;
        }

        /// <summary>
        /// number of revives
        /// </summary>
        public int revives
        {
            get;
            set;
        }

        /// <summary>
        /// number of times energy was refilled
        /// </summary>
        public int energy_refills
        {
            get;
            set;
        }

        public static PlayerStats Deserialize(global::System.IO.Stream stream)
        {
            var instance = new PlayerStats();
            Deserialize(stream, instance);
            return instance;
        }

        public static PlayerStats DeserializeLengthDelimited(global::System.IO.Stream stream)
        {
            var instance = new PlayerStats();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }

        public static PlayerStats DeserializeLength(global::System.IO.Stream stream, int length)
        {
            var instance = new PlayerStats();
            DeserializeLength(stream, length, instance);
            return instance;
        }

        public static PlayerStats Deserialize(byte[] buffer)
        {
            var instance = new PlayerStats();
            using(var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        public static PlayerStats Deserialize(byte[] buffer, PlayerStats instance)
        {
            using(var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// One-byte keys are matched directly in the outer switch. The two-byte keys of revives and
        /// energy_refills start with 160 or 168, which fall to default, where ReadKey reads the
        /// second byte and the inner switch picks them out by field number.
        /// </summary>
        public static PlayerStats Deserialize(global::System.IO.Stream stream, PlayerStats instance)
        {
            while (true)
            {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    break;

                switch (keyByte)
                {
                    case 8:
                        // ReadUInt64 decodes the varint. In the default unchecked context, the int
                        // cast keeps only the low 32 bits, so a value above int.MaxValue from
                        // another encoder wraps to a negative count.
                        instance.entered_dungeons = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 16:
                        instance.failed_dungeons = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 24:
                        instance.completed_dungeons = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 80:
                        instance.started_trait_upgrades = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 88:
                        instance.completed_trait_upgrades = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    default:
                        pb::Key key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
                        uint field = key.Field;
                        // This switch works on the decoded field number rather than the raw byte,
                        // since these keys cannot be matched by a single byte.
                        switch (field)
                        {
                            // The value is taken only when the key declares a varint.
                            // revivesFieldID is the same 20 that Serialize encodes as 160, 1.
                            case revivesFieldID:
                                if(key.WireType != pb::Wire.Varint)
                                    break;
                                instance.revives = (int)pb::ProtocolParser.ReadUInt64(stream);
                                continue;
                            case energy_refillsFieldID:
                                if(key.WireType != pb::Wire.Varint)
                                    break;
                                instance.energy_refills = (int)pb::ProtocolParser.ReadUInt64(stream);
                                continue;
                            default:
                                // Other fields, including any other multi-byte key, are skipped
                                // after the field-0 sanity check.
                                if (field == 0)
                                    throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

                                pb::ProtocolParser.SkipKey(stream, key);
                                continue;
                        }
                        continue;
                }
            }

            return instance;
        }

        /// <summary>
        /// Same dispatch as the unbounded Deserialize, limited by a varint length prefix. Example:
        /// an all-zero PlayerStats encodes as five two-byte pairs plus two three-byte groups, 16
        /// bytes in all, so its prefix is 16.
        /// </summary>
        public static PlayerStats DeserializeLengthDelimited(global::System.IO.Stream stream, PlayerStats instance)
        {
            long length = pb::ProtocolParser.ReadUInt32(stream);
            length += stream.Position;
            while (stream.Position < length)
            {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    throw new global::System.IO.EndOfStreamException();

                switch (keyByte)
                {
                    case 8:
                        instance.entered_dungeons = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 16:
                        instance.failed_dungeons = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 24:
                        instance.completed_dungeons = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 80:
                        instance.started_trait_upgrades = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 88:
                        instance.completed_trait_upgrades = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    default:
                        pb::Key key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
                        uint field = key.Field;
                        switch (field)
                        {
                            case revivesFieldID:
                                if(key.WireType != pb::Wire.Varint)
                                    break;
                                instance.revives = (int)pb::ProtocolParser.ReadUInt64(stream);
                                continue;
                            case energy_refillsFieldID:
                                if(key.WireType != pb::Wire.Varint)
                                    break;
                                instance.energy_refills = (int)pb::ProtocolParser.ReadUInt64(stream);
                                continue;
                            default:
                                if (field == 0)
                                    throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

                                pb::ProtocolParser.SkipKey(stream, key);
                                continue;
                        }
                        continue;
                }
            }

            if(stream.Position != length)
                throw new global::System.InvalidOperationException("Read past max limit");
            return instance;
        }

        /// <summary>
        /// Caller-bounded variant. With the 16-byte all-zero encoding, passing length 16 consumes
        /// it exactly. Passing 15 makes the last value's read cross the limit, leaving Position at
        /// 16, and the final check throws.
        /// </summary>
        public static PlayerStats DeserializeLength(global::System.IO.Stream stream, int length, PlayerStats instance)
        {
            long limit = stream.Position + length;
            while (stream.Position < limit)
            {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    throw new global::System.IO.EndOfStreamException();

                switch (keyByte)
                {
                    case 8:
                        instance.entered_dungeons = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 16:
                        instance.failed_dungeons = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 24:
                        instance.completed_dungeons = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 80:
                        instance.started_trait_upgrades = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 88:
                        instance.completed_trait_upgrades = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    default:
                        pb::Key key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
                        uint field = key.Field;
                        switch (field)
                        {
                            case revivesFieldID:
                                if(key.WireType != pb::Wire.Varint)
                                    break;
                                instance.revives = (int)pb::ProtocolParser.ReadUInt64(stream);
                                continue;
                            case energy_refillsFieldID:
                                if(key.WireType != pb::Wire.Varint)
                                    break;
                                instance.energy_refills = (int)pb::ProtocolParser.ReadUInt64(stream);
                                continue;
                            default:
                                if (field == 0)
                                    throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

                                pb::ProtocolParser.SkipKey(stream, key);
                                continue;
                        }
                        continue;
                }
            }

            // Position can pass the limit here because a key or value is read in full once
            // started, even across the boundary.
            if(stream.Position != limit)
                throw new global::System.InvalidOperationException("Read past max limit");
            return instance;
        }

    }

    /// <summary>
    /// Three int coordinates (area, dungeon, stage) sent as varint fields 1–3 with one-byte keys.
    /// Like PlayerStats, it writes every field, so a zeroed location still encodes as six bytes: 08
    /// 00 10 00 18 00.
    /// </summary>
    [global::System.Serializable]
    public class DungeonLocation : IDungeonLocation
    {
        /// <summary>
        /// Key byte = number × 8 with wire type 0: 1→8, 2→16, 3→24.
        /// </summary>
        public const int areaFieldID = 1;
        public const int dungeonFieldID = 2;
        public const int stageFieldID = 3;

        public DungeonLocation() { }

        /// <summary>
        /// All three values are written unconditionally, cast to ulong as in PlayerStats, so a
        /// negative coordinate takes ten bytes.
        /// </summary>
        public static void Serialize(global::System.IO.Stream stream, IDungeonLocation instance)
        {
            stream.WriteByte(8);
            pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.area);

            stream.WriteByte(16);
            pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.dungeon);

            stream.WriteByte(24);
            pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.stage);
        }

        public int area
        {
            get;
            set;
        }

        public int dungeon
        {
            get;
            set;
        }

        public int stage
        {
            get;
            set;
        }

        public static DungeonLocation Deserialize(global::System.IO.Stream stream)
        {
            var instance = new DungeonLocation();
            Deserialize(stream, instance);
            return instance;
        }

        public static DungeonLocation DeserializeLengthDelimited(global::System.IO.Stream stream)
        {
            var instance = new DungeonLocation();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }

        public static DungeonLocation DeserializeLength(global::System.IO.Stream stream, int length)
        {
            var instance = new DungeonLocation();
            DeserializeLength(stream, length, instance);
            return instance;
        }

        public static DungeonLocation Deserialize(byte[] buffer)
        {
            var instance = new DungeonLocation();
            using(var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        public static DungeonLocation Deserialize(byte[] buffer, DungeonLocation instance)
        {
            using(var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Fields missing from the stream keep their current values, 0 on a fresh instance. A
        /// stream holding only 18 05 yields area 0, dungeon 0 and stage 5.
        /// </summary>
        public static DungeonLocation Deserialize(global::System.IO.Stream stream, DungeonLocation instance)
        {
            while (true)
            {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    break;

                switch (keyByte)
                {
                    case 8:
                        instance.area = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 16:
                        instance.dungeon = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 24:
                        instance.stage = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    // Anything other than the three single-byte keys is decoded as a full key,
                    // rejected if its field is 0, and otherwise skipped.
                    default:
                        pb::Key key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
                        uint field = key.Field;
                        if (field == 0)
                            throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

                        pb::ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }

            return instance;
        }

        /// <summary>
        /// Example: bytes 06 08 01 10 02 18 03 read from position 0. The prefix 6 gives a limit of
        /// 7, the loop reads area 1, dungeon 2 and stage 3, and it stops with Position exactly at
        /// 7.
        /// </summary>
        public static DungeonLocation DeserializeLengthDelimited(global::System.IO.Stream stream, DungeonLocation instance)
        {
            long length = pb::ProtocolParser.ReadUInt32(stream);
            length += stream.Position;
            while (stream.Position < length)
            {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    throw new global::System.IO.EndOfStreamException();

                switch (keyByte)
                {
                    case 8:
                        instance.area = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 16:
                        instance.dungeon = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 24:
                        instance.stage = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    default:
                        pb::Key key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
                        uint field = key.Field;
                        if (field == 0)
                            throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

                        pb::ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }

            if(stream.Position != length)
                throw new global::System.InvalidOperationException("Read past max limit");
            return instance;
        }

        /// <summary>
        /// Same as the prefixed form without reading a prefix: the caller passes 6 for the six
        /// field bytes in the example above.
        /// </summary>
        public static DungeonLocation DeserializeLength(global::System.IO.Stream stream, int length, DungeonLocation instance)
        {
            long limit = stream.Position + length;
            while (stream.Position < limit)
            {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    throw new global::System.IO.EndOfStreamException();

                switch (keyByte)
                {
                    case 8:
                        instance.area = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 16:
                        instance.dungeon = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 24:
                        instance.stage = (int)pb::ProtocolParser.ReadUInt64(stream);
                        continue;
                    default:
                        pb::Key key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
                        uint field = key.Field;
                        if (field == 0)
                            throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

                        pb::ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }

            // As in the other classes, a varint spanning the limit leaves Position past it and
            // triggers this exception.
            if(stream.Position != limit)
                throw new global::System.InvalidOperationException("Read past max limit");
            return instance;
        }

    }
}

#endregion
