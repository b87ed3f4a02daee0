/*
 * Encodes one tally as an optional race_id string under key 10 and a souls_collected count under
 * key 16, and decodes the same keys back. Serialize writes both fields inline, with no nested
 * messages. The Deserialize overloads differ only in where reading stops (end of stream, a varint
 * length prefix, or a caller-given length), and each passes every key byte to ReadField.
 */
using System;using System.Collections.Generic;using System.Text;using System.IO;
using SilentOrbit.ProtocolBuffers;
namespace MivaNia.Messages
{
    [global::System.Serializable]
    public class SoulCounter : ISoulCounter
    {
        public const int race_idFieldID = 1;
        public const int souls_collectedFieldID = 2;

        public SoulCounter() { }

        public static void Serialize(Stream stream, ISoulCounter instance)
        {
            // A null race_id is left out of the output, and a decoded counter without key 10 keeps
            // race_id null.
            if (instance.race_id != null) {
                stream.WriteByte(10);
                ProtocolParser.WriteStringX(stream, instance.race_id);
            }
            // souls_collected is always written, so a zero still costs two bytes: key 16 then
            // varint 0.
            stream.WriteByte(16);
            ProtocolParser.WriteUInt64(stream, (ulong)instance.souls_collected);
        }

        public string race_id {get;set;}

        public int souls_collected {get;set;}

        public static SoulCounter Deserialize(Stream stream)
        {
            SoulCounter result = new SoulCounter();
            Deserialize(stream, result);
            return result;
        }

        public static SoulCounter DeserializeLengthDelimited(Stream stream)
        {
            SoulCounter result = new SoulCounter();
            DeserializeLengthDelimited(stream, result);
            return result;
        }

        public static SoulCounter DeserializeLength(Stream stream, int length)
        {
            SoulCounter result = new SoulCounter();
            DeserializeLength(stream, length, result);
            return result;
        }

        public static SoulCounter Deserialize(byte[] buffer)
        {
            SoulCounter result = new SoulCounter();
            using (MemoryStream memory = new MemoryStream(buffer)) {
                Deserialize(memory, result);
            }
            return result;
        }

        public static SoulCounter Deserialize(byte[] buffer, SoulCounter instance)
        {
            using (MemoryStream memory = new MemoryStream(buffer)) {
                Deserialize(memory, instance);
            }
            return instance;
        }

        /// <summary>
        /// Suits a standalone buffer only; inside a SoulCircleData stream the length-delimited
        /// overload is needed, or this loop would read on into the following fields.
        /// </summary>
        public static SoulCounter Deserialize(Stream stream, SoulCounter instance)
        {
            while (true) {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    break;
                ReadField(stream, keyByte, instance);
            }
            return instance;
        }

        public static SoulCounter DeserializeLengthDelimited(Stream stream, SoulCounter instance)
        {
            // The varint prefix counts bytes after itself, so the limit is measured from Position
            // after reading it; e.g. prefix 6 with Position then at 1 gives limit 7.
            long limit = ProtocolParser.ReadUInt32(stream);
            limit += stream.Position;
            return ReadUntil(stream, limit, instance);
        }

        public static SoulCounter DeserializeLength(Stream stream, int length, SoulCounter instance)
        {
            long limit = stream.Position + length;
            return ReadUntil(stream, limit, instance);
        }

        static SoulCounter ReadUntil(Stream stream, long limit, SoulCounter instance)
        {
            while (true) {
                // Stopping exactly at limit ends the message; passing it or reaching end of stream
                // first throws.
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

        static void ReadField(Stream stream, int keyByte, SoulCounter instance)
        {
            switch (keyByte) {
                case 10:
                    instance.race_id = ProtocolParser.ReadString(stream);
                    return;
                case 16:
                    // The value arrives as a 64-bit varint and the cast keeps its low 32 bits,
                    // which restores any int that Serialize widened, including negatives.
                    instance.souls_collected = (int)ProtocolParser.ReadUInt64(stream);
                    return;
            }

            // Unrecognised keys are decoded and skipped by wire type so the stream stays aligned;
            // field 0 is rejected as corrupt data.
            Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
            if (key.Field == 0)
                throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
            ProtocolParser.SkipKey(stream, key);
        }
    }
}
