/*
 * Converts a ghost record to and from the protocol buffer wire format: a required string id plus
 * four optional nested messages (location, player info, hero progress, tombstone). Each nested
 * message is handed to its own type's Serialize or DeserializeLengthDelimited. Serialize writes
 * key bytes by hand and sends every nested message through WriteMessage, which back-patches a
 * length prefix and so needs a seekable stream. Every Deserialize overload passes each key byte to
 * ReadField, reading either until the stream ends or, in ReadUntil, until an exact byte limit.
 */
using System;using System.Collections.Generic;using System.Text;using System.IO;
using SilentOrbit.ProtocolBuffers;
namespace MivaNia.Messages
{
    [global::System.Serializable]
    public class GhostData : IGhostData {
        /// <summary>
        /// Each key byte below is (field id &lt;&lt; 3) | wire type; with wire type 2 for strings
        /// and messages, id's 1 gives 10 and location's 4 gives 4*8+2 = 34.
        /// </summary>
        public const int idFieldID = 1;
        public const int locationFieldID = 4;
        public const int player_infoFieldID = 3;
        public const int heroFieldID = 2;
        public const int tombstoneFieldID = 5;

        public GhostData() {}

        /// <summary>
        /// Fields go out in the order id, location, player_info, hero, tombstone; ReadField matches
        /// on key bytes, so this order does not affect decoding.
        /// </summary>
        public static void Serialize(Stream stream, IGhostData instance) {
            // The check runs before any byte is written, so a missing id leaves the stream
            // untouched.
            if (instance.id == null)
                throw new ArgumentNullException("id", "Required by proto specification.");
            stream.WriteByte(10);
            ProtocolParser.WriteStringX(stream, instance.id);

            // A null nested message is left out entirely, and after decoding an absent one stays
            // null.
            if (instance.Ilocation != null) {
                stream.WriteByte(34);
                WriteMessage(stream, s => DungeonLocation.Serialize(s, instance.Ilocation));
            }
            if (instance.Iplayer_info != null) {
                stream.WriteByte(26);
                WriteMessage(stream, s => PublicPlayerInfo.Serialize(s, instance.Iplayer_info));
            }
            if (instance.Ihero != null) {
                stream.WriteByte(18);
                WriteMessage(stream, s => HeroProgress.Serialize(s, instance.Ihero));
            }
            if (instance.Itombstone != null) {
                stream.WriteByte(42);
                WriteMessage(stream, s => TombstoneData.Serialize(s, instance.Itombstone));
            }
        }

        public string id {
            get;
            set;
        }

        public DungeonLocation location {
            get;
            set;
        }

        public IDungeonLocation Ilocation {
            get { return location; }
        }

        public PublicPlayerInfo player_info {
            get;
            set;
        }

        public IPublicPlayerInfo Iplayer_info {
            get { return player_info; }
        }

        public HeroProgress hero {
            get;
            set;
        }

        public IHeroProgress Ihero {
            get { return hero; }
        }

        public TombstoneData tombstone {
            get;
            set;
        }

        public ITombstoneData Itombstone {
            get { return tombstone; }
        }

        /// <summary>
        /// Reads fields until the stream reports end of data, so the stream must hold exactly one
        /// GhostData with no length prefix.
        /// </summary>
        public static GhostData Deserialize(Stream stream) {
            GhostData result = new GhostData();
            Deserialize(stream, result);
            return result;
        }

        public static GhostData DeserializeLengthDelimited(Stream stream) {
            GhostData result = new GhostData();
            DeserializeLengthDelimited(stream, result);
            return result;
        }

        public static GhostData DeserializeLength(Stream stream, int length) {
            GhostData result = new GhostData();
            DeserializeLength(stream, length, result);
            return result;
        }

        public static GhostData Deserialize(byte[] buffer) {
            GhostData result = new GhostData();
            using (MemoryStream memory = new MemoryStream(buffer)) {
                Deserialize(memory, result);
            }
            return result;
        }

        /// <summary>
        /// Fields found in the buffer overwrite or merge into the given instance; fields absent
        /// from it keep their current values.
        /// </summary>
        public static GhostData Deserialize(byte[] buffer, GhostData instance) {
            using (MemoryStream memory = new MemoryStream(buffer)) {
                Deserialize(memory, instance);
            }
            return instance;
        }

        public static GhostData Deserialize(Stream stream, GhostData instance) {
            while (true) {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    break;
                ReadField(stream, keyByte, instance);
            }
            return instance;
        }

        /// <summary>
        /// The varint prefix counts the bytes after itself, so it is added to Position after
        /// reading; e.g. prefix 20 with Position then at 5 gives limit 25.
        /// </summary>
        public static GhostData DeserializeLengthDelimited(Stream stream, GhostData instance) {
            long limit = ProtocolParser.ReadUInt32(stream);
            limit += stream.Position;
            return ReadUntil(stream, limit, instance);
        }

        public static GhostData DeserializeLength(Stream stream, int length, GhostData instance) {
            long limit = stream.Position + length;
            return ReadUntil(stream, limit, instance);
        }

        static GhostData ReadUntil(Stream stream, long limit, GhostData instance) {
            while (true) {
                // Stopping exactly on limit is the normal exit; passing it means a field ran over
                // the declared length, and end of stream before it means the data was cut short.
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

        static void ReadField(Stream stream, int keyByte, GhostData instance) {
            switch (keyByte) {
                case 10:
                    instance.id = ProtocolParser.ReadString(stream);
                    return;
                // When a location already exists, the new bytes merge into it instead of replacing
                // it, so a field repeated in the stream combines with the earlier occurrence.
                case 34:
                    if (instance.location == null)
                        instance.location = DungeonLocation.DeserializeLengthDelimited(stream);
                    else
                        DungeonLocation.DeserializeLengthDelimited(stream, instance.location);
                    return;
                case 26:
                    if (instance.player_info == null)
                        instance.player_info = PublicPlayerInfo.DeserializeLengthDelimited(stream);
                    else
                        PublicPlayerInfo.DeserializeLengthDelimited(stream, instance.player_info);
                    return;
                case 18:
                    if (instance.hero == null)
                        instance.hero = HeroProgress.DeserializeLengthDelimited(stream);
                    else
                        HeroProgress.DeserializeLengthDelimited(stream, instance.hero);
                    return;
                case 42:
                    if (instance.tombstone == null)
                        instance.tombstone = TombstoneData.DeserializeLengthDelimited(stream);
                    else
                        TombstoneData.DeserializeLengthDelimited(stream, instance.tombstone);
                    return;
            }

            // Any other key byte is decoded as a full key, which may take more bytes when the
            // field id exceeds 15, and its value is skipped by wire type so unknown fields keep
            // the stream aligned; field 0 never occurs in valid data.
            Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
            if (key.Field == 0)
                throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
            ProtocolParser.SkipKey(stream, key);
        }

        /// <summary>
        /// Writes a length-prefixed nested message: one placeholder byte is reserved, the body is
        /// written and measured, and a body under 128 bytes has its length patched into that single
        /// varint byte.
        /// </summary>
        static void WriteMessage(Stream stream, Action<Stream> write) {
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
                // A longer body needs a multi-byte varint that won't fit the placeholder, so the
                // length is written from the placeholder and write runs again after it,
                // overwriting the first copy; e.g. a 200-byte body gets a 2-byte prefix. The
                // delegate must produce the same bytes both times.
                stream.Position = lengthPosition;
                ProtocolParser.WriteUInt32(stream, length);
                write(stream);
            }
        }
    }
}
