/*
 * Encodes a soul circle as an area number plus a repeated list of SoulCounter messages and decodes
 * it back. Serialize writes area as a varint under key 8 and each counter as its own
 * length-delimited entry under key 18, patching the length prefix in place. Every Deserialize
 * entry point makes sure counters is a list before ReadField appends to it.
 */
using System;using System.Collections.Generic;using System.Text;using System.IO;
using SilentOrbit.ProtocolBuffers;
namespace MivaNia.Messages
{
    [global::System.Serializable]
    public class SoulCircleData : ISoulCircleData
    {
        public const int areaFieldID = 1;
        public const int countersFieldID = 2;

        public SoulCircleData() { }

        public static void Serialize(Stream stream, ISoulCircleData instance)
        {
            // area is always written, even when zero; a negative int is sign-extended to ulong,
            // e.g. -1 becomes a ten-byte varint of all ones, and the (int) cast on read truncates
            // it back to -1.
            stream.WriteByte(8);
            ProtocolParser.WriteUInt64(stream, (ulong)instance.area);
            if (instance.Icounters != null) {
                // Repeated entries are written unpacked, one key byte 18 per counter, so an empty
                // list writes nothing and decodes into a fresh instance as an empty list.
                foreach (ISoulCounter counter in instance.Icounters) {
                    stream.WriteByte(18);
                    long lengthPosition = stream.Position;
                    stream.WriteByte(0);
                    SoulCounter.Serialize(stream, counter);
                    long endPosition = stream.Position;
                    uint length = (uint)(endPosition - lengthPosition - 1);
                    if (length < 128) {
                        stream.Position = lengthPosition;
                        stream.WriteByte((byte)length);
                        stream.Position = endPosition;
                    } else {
                        // Over 127 bytes the length needs more than one varint byte, so it is
                        // written at the placeholder and the counter is serialized a second time
                        // right after it, overwriting the first copy.
                        stream.Position = lengthPosition;
                        ProtocolParser.WriteUInt32(stream, length);
                        SoulCounter.Serialize(stream, counter);
                    }
                }
            }
        }

        public int area {get;set;}

        public List<SoulCounter> counters {get;set;}

        /// <summary>
        /// Returns a new array built from counters at each call, so changes to counters after the
        /// call do not show up in that array.
        /// </summary>
        public IEnumerable<ISoulCounter> Icounters
        { get { return counters == null ? null : counters.ToArray(); } }

        public static SoulCircleData Deserialize(Stream stream)
        {
            SoulCircleData result = new SoulCircleData();
            Deserialize(stream, result);
            return result;
        }

        public static SoulCircleData DeserializeLengthDelimited(Stream stream)
        {
            SoulCircleData result = new SoulCircleData();
            DeserializeLengthDelimited(stream, result);
            return result;
        }

        public static SoulCircleData DeserializeLength(Stream stream, int length)
        {
            SoulCircleData result = new SoulCircleData();
            DeserializeLength(stream, length, result);
            return result;
        }

        public static SoulCircleData Deserialize(byte[] buffer)
        {
            SoulCircleData result = new SoulCircleData();
            using (MemoryStream memory = new MemoryStream(buffer)) {
                Deserialize(memory, result);
            }
            return result;
        }

        public static SoulCircleData Deserialize(byte[] buffer, SoulCircleData instance)
        {
            using (MemoryStream memory = new MemoryStream(buffer)) {
                Deserialize(memory, instance);
            }
            return instance;
        }

        public static SoulCircleData Deserialize(Stream stream, SoulCircleData instance)
        {
            // ReadField adds to counters without a null check, so each entry point creates the
            // list first; an instance that already has counters keeps them and gets the decoded
            // ones appended.
            if (instance.counters == null)
                instance.counters = new List<SoulCounter>();
            while (true) {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    break;
                ReadField(stream, keyByte, instance);
            }
            return instance;
        }

        public static SoulCircleData DeserializeLengthDelimited(Stream stream, SoulCircleData instance)
        {
            if (instance.counters == null)
                instance.counters = new List<SoulCounter>();
            long limit = ProtocolParser.ReadUInt32(stream);
            limit += stream.Position;
            return ReadUntil(stream, limit, instance);
        }

        public static SoulCircleData DeserializeLength(Stream stream, int length, SoulCircleData instance)
        {
            if (instance.counters == null)
                instance.counters = new List<SoulCounter>();
            long limit = stream.Position + length;
            return ReadUntil(stream, limit, instance);
        }

        static SoulCircleData ReadUntil(Stream stream, long limit, SoulCircleData instance)
        {
            while (true) {
                // Ending exactly on limit is success; overshooting means a field ran past the
                // declared length, and end of stream before limit throws EndOfStreamException.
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

        static void ReadField(Stream stream, int keyByte, SoulCircleData instance)
        {
            switch (keyByte) {
                case 8:
                    instance.area = (int)ProtocolParser.ReadUInt64(stream);
                    return;
                case 18:
                    // Each key 18 occurrence decodes one length-delimited counter and appends it,
                    // keeping stream order.
                    instance.counters.Add(SoulCounter.DeserializeLengthDelimited(stream));
                    return;
            }

            // Unknown keys are decoded fully and skipped by wire type; field 0 never occurs in
            // valid data and marks a misaligned read.
            Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
            if (key.Field == 0)
                throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
            ProtocolParser.SkipKey(stream, key);
        }
    }
}
