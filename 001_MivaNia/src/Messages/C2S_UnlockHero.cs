/*
 * Encodes and decodes a message holding a string hero_id as field 1 and an int gem_price as field
 * 2 in the protocol buffers wire format, using the SilentOrbit parser. Serialize leaves out
 * hero_id when it is null but writes gem_price unconditionally, so decoding into a new instance
 * keeps hero_id null when it was never sent. Every Deserialize overload ends in one of three
 * loops. Each loop matches the single key bytes 10 and 16 directly and passes any other key to
 * ReadKey and SkipKey. The loops differ only in whether they stop at end of stream, at a varint
 * length prefix, or at a byte count the caller gives.
 */
using System;

namespace MivaNia.Messages {
    [global::System.Serializable]
    public class C2S_UnlockHero : IC2S_UnlockHero {
        public C2S_UnlockHero() {
        }
        
        public static void Serialize(global::System.IO.Stream stream, IC2S_UnlockHero instance) {
            // A null hero_id is left out entirely; any non-null value, including an empty string,
            // is written under key 10.
            if (instance.hero_id != null) {
                //Key
                stream.WriteByte(10);
                SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.hero_id);
            }
            //Key
            stream.WriteByte(16);
            // Key 16 is field 2 with the varint wire type; a price of 100 becomes the bytes 0x10
            // 0x64, and a negative price is widened to a ten-byte varint.
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((global::System.UInt64)(instance.gem_price)));
        }
        
        public string hero_id {
            get;
            set;
        }
        
        public int gem_price {
            get;
            set;
        }
        
        /// <summary>
        /// Field numbers behind the key bytes: field 1 with the length-delimited type gives (1
        /// &lt;&lt; 3) | 2 = 10, and field 2 with the varint type gives (2 &lt;&lt; 3) | 0 = 16.
        /// </summary>
        public const int hero_idFieldID = 1;
        
        public const int gem_priceFieldID = 2;
        
        public static C2S_UnlockHero Deserialize(global::System.IO.Stream stream) {
            C2S_UnlockHero instance = new C2S_UnlockHero();
            Deserialize(stream, instance);
            return instance;
        }
        
        public static C2S_UnlockHero DeserializeLengthDelimited(global::System.IO.Stream stream) {
            C2S_UnlockHero instance = new C2S_UnlockHero();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }
        
        public static C2S_UnlockHero DeserializeLength(global::System.IO.Stream stream, global::System.Int32 length) {
            C2S_UnlockHero instance = new C2S_UnlockHero();
            DeserializeLength(stream, length, instance);
            return instance;
        }
        
        public static C2S_UnlockHero Deserialize(byte[] buffer) {
            C2S_UnlockHero instance = new C2S_UnlockHero();
            using (global::System.IO.MemoryStream ms = new global::System.IO.MemoryStream(buffer)) {
                Deserialize(ms, instance);
            }
            return instance;
        }
        
        /// <summary>
        /// Merges into an existing instance, so properties whose keys are absent from the buffer
        /// keep their earlier values.
        /// </summary>
        public static C2S_UnlockHero Deserialize(byte[] buffer, C2S_UnlockHero instance) {
            using (global::System.IO.MemoryStream ms = new global::System.IO.MemoryStream(buffer)) {
                Deserialize(ms, instance);
            }
            return instance;
        }
        
        public static C2S_UnlockHero Deserialize(global::System.IO.Stream stream, C2S_UnlockHero instance) {
            while (true)
            {
                global::System.Int32 b = stream.ReadByte();
                if (b == -1) {
                    break;
                }
                switch (b) {
                    // A repeated key overwrites the earlier value, so the last hero_id or
                    // gem_price in the stream wins.
                    case 10:
                        instance.hero_id = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 16:
                        instance.gem_price = ((global::System.Int32)(SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                        continue;
                    default:
                        // Keys for field numbers above 15, or with an unexpected wire type, take
                        // this path; ReadKey may consume further bytes to finish a multi-byte key
                        // before SkipKey discards the value. For example, byte 8 (field 1 as a
                        // varint) is skipped rather than read as hero_id.
                        SilentOrbit.ProtocolBuffers.Key key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey(((global::System.Byte)(b)), stream);
                        if (key.Field == 0) {
                            throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                        }
                        SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        break;
        }
    }
    return instance;
}

public static C2S_UnlockHero DeserializeLengthDelimited(global::System.IO.Stream stream, C2S_UnlockHero instance) {
    // Held as a long so that a prefix near the uint maximum, plus the current position, does not
    // wrap as it would in int arithmetic.
    global::System.Int64 length = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
    length += stream.Position;
    while (stream.Position < length) {
        global::System.Int32 key = stream.ReadByte();
        if (key == -1) {
            throw new global::System.IO.EndOfStreamException();
        }
        switch (key) {
            case 10:
                instance.hero_id = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                continue;
            case 16:
                instance.gem_price = ((global::System.Int32)(SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                continue;
            default:
                SilentOrbit.ProtocolBuffers.Key key1 = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey(((global::System.Byte)(key)), stream);
                if (key1.Field == 0) {
                    throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                }
                SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key1);
                break;
        }
    }
    // Reached when a string or a skipped value ends past the prefixed length, meaning the prefix
    // and its contents disagree.
    if (stream.Position != length) {
        throw new global::System.InvalidOperationException("Read past max limit");
    }
    return instance;
}

public static C2S_UnlockHero DeserializeLength(global::System.IO.Stream stream, global::System.Int32 length, C2S_UnlockHero instance) {
    // The caller supplies the byte count; nothing is read from the stream to learn it.
    global::System.Int64 endPosition = stream.Position + length;
    while (stream.Position < endPosition) {
        global::System.Int32 key = stream.ReadByte();
        if (key == -1) {
            throw new global::System.IO.EndOfStreamException();
        }
        switch (key) {
            case 10:
                instance.hero_id = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                continue;
            case 16:
                instance.gem_price = ((global::System.Int32)(SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream)));
                continue;
            default:
                SilentOrbit.ProtocolBuffers.Key key1 = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey(((global::System.Byte)(key)), stream);
                if (key1.Field == 0) {
                    throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                }
                SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key1);
                break;
        }
    }
    if (stream.Position != endPosition) {
        throw new global::System.InvalidOperationException("Read past max limit");
    }
    return instance;
}
}
}
