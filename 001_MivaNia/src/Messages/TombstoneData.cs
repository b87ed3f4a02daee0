/*
 * Encodes a tombstone record: four optional strings (id, hero_id, death_reason, killed_by), two
 * int varints that are always written (hero_level, timestamp) and an optional nested
 * DungeonLocation, and decodes them back. Serialize writes keys by hand in field-id order and
 * wraps the location through WriteMessage, which back-patches its length prefix and so needs a
 * seekable stream. Deserialize reads to end of stream, while the length-based overloads stop at a
 * computed limit in ReadUntil; both hand each key byte to ReadField.
 */
using System;using System.Collections.Generic;using System.Text;using System.IO;
using SilentOrbit.ProtocolBuffers;
namespace MivaNia.Messages
{
    [global::System.Serializable]
    public class TombstoneData : ITombstoneData
    {
        /// <summary>
        /// Key bytes are (field id &lt;&lt; 3) | wire type: timestamp's 6 with varint type 0 gives
        /// 48, and location's 7 with type 2 gives 58.
        /// </summary>
        public const int idFieldID = 1;
        public const int hero_idFieldID = 2;
        public const int hero_levelFieldID = 3;
        public const int death_reasonFieldID = 4;
        public const int killed_byFieldID = 5;
        public const int timestampFieldID = 6;
        public const int locationFieldID = 7;

        public TombstoneData() {}

        public static void Serialize(Stream stream, ITombstoneData instance)
        {
            // Each string is written only when non-null; after decoding, a missing one stays null.
            if (instance.id != null) {
                stream.WriteByte(10);
                ProtocolParser.WriteStringX(stream, instance.id);
            }
            if (instance.hero_id != null) {
                stream.WriteByte(18);
                ProtocolParser.WriteStringX(stream, instance.hero_id);
            }
            // hero_level and timestamp are written even when zero; a negative value is
            // sign-extended to ulong and the (int) cast on read brings it back, so -5 round-trips
            // as -5.
            stream.WriteByte(24);
            ProtocolParser.WriteUInt64(stream, (ulong)instance.hero_level);
            if (instance.death_reason != null) {
                stream.WriteByte(34);
                ProtocolParser.WriteStringX(stream, instance.death_reason);
            }
            if (instance.killed_by != null) {
                stream.WriteByte(42);
                ProtocolParser.WriteStringX(stream, instance.killed_by);
            }
            stream.WriteByte(48);
            ProtocolParser.WriteUInt64(stream, (ulong)instance.timestamp);
            // The nested location goes through WriteMessage, so its prefix is a single byte when
            // the encoded location is under 128 bytes.
            if (instance.Ilocation != null) {
                stream.WriteByte(58);
                WriteMessage(stream, s => DungeonLocation.Serialize(s, instance.Ilocation));
            }
        }

        public string id {get;set;}

        public string hero_id {get;set;}

        public int hero_level {get;set;}

        public string death_reason {get;set;}

        public string killed_by {get;set;}

        public int timestamp {get;set;}

        public DungeonLocation location {get;set;}

        public IDungeonLocation Ilocation
        { get { return location; } }

        public static TombstoneData Deserialize(Stream stream)
        {
            TombstoneData result = new TombstoneData();
            Deserialize(stream, result);
            return result;
        }

        public static TombstoneData DeserializeLengthDelimited(Stream stream)
        {
            TombstoneData result = new TombstoneData();
            DeserializeLengthDelimited(stream, result);
            return result;
        }

        public static TombstoneData DeserializeLength(Stream stream, int length)
        {
            TombstoneData result = new TombstoneData();
            DeserializeLength(stream, length, result);
            return result;
        }

        public static TombstoneData Deserialize(byte[] buffer)
        {
            TombstoneData result = new TombstoneData();
            using (MemoryStream memory = new MemoryStream(buffer)) {
                Deserialize(memory, result);
            }
            return result;
        }

        public static TombstoneData Deserialize(byte[] buffer, TombstoneData instance)
        {
            using (MemoryStream memory = new MemoryStream(buffer)) {
                Deserialize(memory, instance);
            }
            return instance;
        }

        /// <summary>
        /// Reads until the stream is exhausted, so any bytes after the tombstone would be decoded
        /// as more of its fields.
        /// </summary>
        public static TombstoneData Deserialize(Stream stream, TombstoneData instance)
        {
            while (true) {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    break;
                ReadField(stream, keyByte, instance);
            }
            return instance;
        }

        public static TombstoneData DeserializeLengthDelimited(Stream stream, TombstoneData instance)
        {
            // Example: a prefix of 40 read with Position then at 2 sets limit 42, and fields are
            // read until Position reaches exactly 42.
            long limit = ProtocolParser.ReadUInt32(stream);
            limit += stream.Position;
            return ReadUntil(stream, limit, instance);
        }

        public static TombstoneData DeserializeLength(Stream stream, int length, TombstoneData instance)
        {
            long limit = stream.Position + length;
            return ReadUntil(stream, limit, instance);
        }

        static TombstoneData ReadUntil(Stream stream, long limit, TombstoneData instance)
        {
            while (true) {
                // Landing past limit means a field overran the declared length and throws, while
                // end of stream before limit throws EndOfStreamException.
                if (stream.Position >= limit) {
                    if (stream.Position == limit)
                        break;
                    throw new InvalidOperationException("Read past max limit");
                }
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    throw new EndOfStreamException();
                ReadField(stream, keyByte, instance);
            }
            return instance;
        }

        static void ReadField(Stream stream, int keyByte, TombstoneData instance)
        {
            switch (keyByte) {
                case 10:
                    instance.id = ProtocolParser.ReadString(stream);
                    return;
                case 18:
                    instance.hero_id = ProtocolParser.ReadString(stream);
                    return;
                case 24:
                    // hero_level and timestamp are read as 64-bit varints and cut to their low 32
                    // bits, matching how Serialize widened them.
                    instance.hero_level = (int)ProtocolParser.ReadUInt64(stream);
                    return;
                case 34:
                    instance.death_reason = ProtocolParser.ReadString(stream);
                    return;
                case 42:
                    instance.killed_by = ProtocolParser.ReadString(stream);
                    return;
                case 48:
                    instance.timestamp = (int)ProtocolParser.ReadUInt64(stream);
                    return;
                case 58:
                    // A second location occurrence merges into the existing object instead of
                    // replacing it, as protocol buffer message fields do.
                    if (instance.location == null)
                        instance.location = DungeonLocation.DeserializeLengthDelimited(stream);
                    else
                        DungeonLocation.DeserializeLengthDelimited(stream, instance.location);
                    return;
            }

            // Other keys may span several bytes; ReadKey takes the rest from the stream and
            // SkipKey consumes the value by wire type. Field 0 never appears in valid data, so it
            // marks a misaligned read.
            Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
            if (key.Field == 0)
                throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
            ProtocolParser.SkipKey(stream, key);
        }

        /// <summary>
        /// Reserves one placeholder byte, writes the body, and for bodies under 128 bytes patches
        /// the length into that byte in place.
        /// </summary>
        static void WriteMessage(Stream stream, Action<Stream> write)
        {
            long lengthPosition = stream.Position;
            stream.WriteByte(0);
            write(stream);
            long endPosition = stream.Position;
            uint length = (uint)(endPosition - lengthPosition - 1);
            if (length < 128) {
                stream.Position = lengthPosition;
                stream.WriteByte((byte)length);
                stream.Position = endPosition;
            } else {
                // Longer bodies get a multi-byte varint written from the placeholder, and the
                // location is serialized again after it, overwriting the first copy; e.g. 300
                // bytes gives a 2-byte prefix, so the delegate must write identical bytes both
                // times.
                stream.Position = lengthPosition;
                ProtocolParser.WriteUInt32(stream, length);
                write(stream);
            }
        }
    }
}
