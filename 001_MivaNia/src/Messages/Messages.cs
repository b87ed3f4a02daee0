/*
 * Encodes and decodes five message types in the protocol buffer wire format using the SilentOrbit
 * ProtocolBuffers ProtocolParser helpers. Each class pairs auto-properties with static Serialize
 * and Deserialize methods. Serialize takes the class's interface and writes each field as a tag
 * byte plus value. Nested PlayerData, WorldMapData and HeroEquipAction messages go behind a length
 * prefix that is patched after the body is written, so the output stream must support seeking.
 * Deserialize has three reading modes built on the same loop: read to end of stream, read up to a
 * varint length prefix, or read up to a length the caller gives, with byte-array overloads
 * wrapping a MemoryStream. Each loop matches known tag bytes directly, merges into the instance it
 * is given, and skips other fields through ProtocolParser.ReadKey and SkipKey.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
    /// <summary>
    /// S2C_Cheat carries one optional embedded PlayerData as field 1; the tag byte 10 used
    /// throughout is (1 &lt;&lt; 3) | 2, meaning field 1 with the length-delimited wire type.
    /// </summary>
    [Serializable]
    public class S2C_Cheat : IS2C_Cheat
    {
        /// <summary>
        /// Holds the field number only: the methods below write and compare the encoded tag byte 10
        /// directly, so editing this constant alone leaves the wire layout unchanged.
        /// </summary>
        public const int playerFieldID = 1;

        public S2C_Cheat()
        {
        }

        /// <summary>
        /// When Iplayer is null nothing is written, so an empty S2C_Cheat serializes to zero bytes
        /// and decodes back with player still null.
        /// </summary>
        public static void Serialize(Stream stream, IS2C_Cheat instance)
        {
            if (instance.Iplayer != null)
            {
                stream.WriteByte(10);
                // The body length is unknown until PlayerData has been written, so one byte is
                // reserved here and filled in afterwards; setting Position needs a seekable
                // stream, and a non-seekable Stream throws NotSupportedException.
                long lengthPosition = stream.Position;
                stream.WriteByte(0);
                PlayerData.Serialize(stream, instance.Iplayer);
                long endPosition = stream.Position;
                // The reserved byte is not counted: with lengthPosition 1 and endPosition 42 the
                // body is 42 - 1 - 1 = 40 bytes.
                uint length = (uint)(endPosition - lengthPosition - 1);
                // A varint below 128 fits in one byte, so the placeholder is overwritten in place
                // and the position returned to the end of the body.
                if (length < 128)
                {
                    stream.Position = lengthPosition;
                    stream.WriteByte((byte)length);
                    stream.Position = endPosition;
                }
                else
                {
                    // From 128 up the varint needs two or more bytes (300 encodes as two), which
                    // would run into the body. So the length is written at the reserved spot, and
                    // PlayerData is serialized a second time just after it, overwriting the first
                    // copy. Both passes must give identical bytes for the prefix to match the
                    // body.
                    stream.Position = lengthPosition;
                    ProtocolParser.WriteUInt32(stream, length);
                    PlayerData.Serialize(stream, instance.Iplayer);
                }
            }
        }

        /// <summary>
        /// Settable concrete value; Serialize reads it back through Iplayer, which returns this
        /// same reference.
        /// </summary>
        public PlayerData player { get; set; }

        public IPlayerData Iplayer
        {
            get { return player; }
        }

        /// <summary>
        /// Unbounded mode: fields are read until the stream ends, so the stream must hold this one
        /// message and nothing after it.
        /// </summary>
        public static S2C_Cheat Deserialize(Stream stream)
        {
            S2C_Cheat instance = new S2C_Cheat();
            Deserialize(stream, instance);
            return instance;
        }

        /// <summary>
        /// Reads a varint byte count first and stops after that many bytes, which lets messages sit
        /// back to back in one stream.
        /// </summary>
        public static S2C_Cheat DeserializeLengthDelimited(Stream stream)
        {
            S2C_Cheat instance = new S2C_Cheat();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }

        /// <summary>
        /// Works like DeserializeLengthDelimited, but the byte count comes from the caller instead
        /// of a prefix in the stream.
        /// </summary>
        public static S2C_Cheat DeserializeLength(Stream stream, int length)
        {
            S2C_Cheat instance = new S2C_Cheat();
            DeserializeLength(stream, length, instance);
            return instance;
        }

        /// <summary>
        /// The whole array is treated as one unbounded message; the using block disposes the
        /// MemoryStream once decoding ends, including when it throws.
        /// </summary>
        public static S2C_Cheat Deserialize(byte[] buffer)
        {
            S2C_Cheat instance = new S2C_Cheat();
            using (MemoryStream memory = new MemoryStream(buffer))
            {
                Deserialize(memory, instance);
            }
            return instance;
        }

        /// <summary>
        /// Decodes into the given instance instead of a new one, so fields missing from the buffer
        /// keep their prior values and a present player is merged into the existing one.
        /// </summary>
        public static S2C_Cheat Deserialize(byte[] buffer, S2C_Cheat instance)
        {
            using (MemoryStream memory = new MemoryStream(buffer))
            {
                Deserialize(memory, instance);
            }
            return instance;
        }

        public static S2C_Cheat Deserialize(Stream stream, S2C_Cheat instance)
        {
            while (true)
            {
                // ReadByte returns -1 at end of stream, the only normal exit of this loop; an
                // empty stream leaves the instance untouched.
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                {
                    break;
                }
                // Field numbers 1 to 15 encode as a single key byte with any wire type, so the
                // known field is recognised by comparing one byte before any general key parsing.
                if (keyByte == 10)
                {
                    // A second field 1 in the stream is merged into the PlayerData already decoded
                    // instead of replacing it.
                    if (instance.player == null)
                    {
                        instance.player = PlayerData.DeserializeLengthDelimited(stream);
                    }
                    else
                    {
                        PlayerData.DeserializeLengthDelimited(stream, instance.player);
                    }
                    continue;
                }
                // Any other byte starts a key this class does not handle, for example field 1 sent
                // as a varint (byte 8). ReadKey finishes decoding it, possibly reading more bytes,
                // and SkipKey moves past its value by wire type so decoding continues.
                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                // Field number 0 never occurs in valid data, so it signals that the reader has
                // lost its place in the stream.
                if (key.Field == 0)
                {
                    throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                }
                ProtocolParser.SkipKey(stream, key);
            }
            return instance;
        }

        public static S2C_Cheat DeserializeLengthDelimited(Stream stream, S2C_Cheat instance)
        {
            // The prefix becomes an absolute end position: a prefix of 5, read when the stream is
            // then at position 10, gives limit 15.
            long limit = ProtocolParser.ReadUInt32(stream);
            limit += stream.Position;
            while (true)
            {
                // Reaching the limit exactly ends the message; being beyond it means a value ran
                // past the declared length, which throws InvalidOperationException.
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                    {
                        break;
                    }
                    throw new InvalidOperationException("Read past max limit");
                }
                // Unlike the unbounded loop, running out of bytes before the limit throws, since
                // the prefix promised more data.
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                {
                    throw new EndOfStreamException();
                }
                // The nested call consumes its own prefix and body, and the limit check on the
                // next pass catches any overrun.
                if (keyByte == 10)
                {
                    if (instance.player == null)
                    {
                        instance.player = PlayerData.DeserializeLengthDelimited(stream);
                    }
                    else
                    {
                        PlayerData.DeserializeLengthDelimited(stream, instance.player);
                    }
                    continue;
                }
                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                if (key.Field == 0)
                {
                    throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                }
                ProtocolParser.SkipKey(stream, key);
            }
            return instance;
        }

        public static S2C_Cheat DeserializeLength(Stream stream, int length, S2C_Cheat instance)
        {
            // A length of 0 returns the instance unchanged; a negative length puts the limit
            // behind the current position, so the first check throws InvalidOperationException.
            long limit = stream.Position + length;
            while (true)
            {
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                    {
                        break;
                    }
                    throw new InvalidOperationException("Read past max limit");
                }
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                {
                    throw new EndOfStreamException();
                }
                // Field handling from here on matches DeserializeLengthDelimited; only the source
                // of the limit differs.
                if (keyByte == 10)
                {
                    if (instance.player == null)
                    {
                        instance.player = PlayerData.DeserializeLengthDelimited(stream);
                    }
                    else
                    {
                        PlayerData.DeserializeLengthDelimited(stream, instance.player);
                    }
                    continue;
                }
                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                if (key.Field == 0)
                {
                    throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                }
                ProtocolParser.SkipKey(stream, key);
            }
            return instance;
        }
    }

    /// <summary>
    /// Carries a string selected_hero in field 1 (tag 10) and a list of HeroEquipAction messages in
    /// repeated field 2 (tag 18, that is (2 &lt;&lt; 3) | 2).
    /// </summary>
    [Serializable]
    public class C2S_ExitHeroGarage : IC2S_ExitHeroGarage
    {
        public const int selected_heroFieldID = 1;
        /// <summary>
        /// Field 2 is repeated: it appears once per action on the wire, not as a single list value.
        /// </summary>
        public const int actionsFieldID = 2;

        public C2S_ExitHeroGarage()
        {
        }

        /// <summary>
        /// A null selected_hero is left out entirely, and a null or empty actions list writes no
        /// field 2 entries, so these decode as a null string and an empty list.
        /// </summary>
        public static void Serialize(Stream stream, IC2S_ExitHeroGarage instance)
        {
            if (instance.selected_hero != null)
            {
                stream.WriteByte(10);
                // The bytes written by WriteStringX are what ReadString consumes in the
                // Deserialize methods below.
                ProtocolParser.WriteStringX(stream, instance.selected_hero);
            }
            if (instance.Iactions != null)
            {
                // Enumerates the array snapshot from Iactions; each action gets its own tag byte
                // and length prefix.
                foreach (IHeroEquipAction action in instance.Iactions)
                {
                    stream.WriteByte(18);
                    // Each action gets its own patched length, the same scheme as PlayerData in
                    // S2C_Cheat: one placeholder byte, kept when the body is under 128 bytes.
                    long lengthPosition = stream.Position;
                    stream.WriteByte(0);
                    HeroEquipAction.Serialize(stream, action);
                    long endPosition = stream.Position;
                    uint length = (uint)(endPosition - lengthPosition - 1);
                    if (length < 128)
                    {
                        stream.Position = lengthPosition;
                        stream.WriteByte((byte)length);
                        stream.Position = endPosition;
                    }
                    else
                    {
                        // An action body of 128 bytes or more is written a second time after the
                        // wider prefix, overwriting the first copy before the loop moves to the
                        // next action.
                        stream.Position = lengthPosition;
                        ProtocolParser.WriteUInt32(stream, length);
                        HeroEquipAction.Serialize(stream, action);
                    }
                }
            }
        }

        public string selected_hero { get; set; }

        /// <summary>
        /// Null and empty serialize the same way; after any Deserialize call on an instance this
        /// list is non-null.
        /// </summary>
        public List<HeroEquipAction> actions { get; set; }

        public IEnumerable<IHeroEquipAction> Iactions
        {
            // List<T>.ToArray copies the elements into a new array on each access, so Serialize
            // iterates a snapshot, not the live list.
            get { return actions == null ? null : actions.ToArray(); }
        }

        public static C2S_ExitHeroGarage Deserialize(Stream stream)
        {
            C2S_ExitHeroGarage instance = new C2S_ExitHeroGarage();
            Deserialize(stream, instance);
            return instance;
        }

        public static C2S_ExitHeroGarage DeserializeLengthDelimited(Stream stream)
        {
            C2S_ExitHeroGarage instance = new C2S_ExitHeroGarage();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }

        public static C2S_ExitHeroGarage DeserializeLength(Stream stream, int length)
        {
            C2S_ExitHeroGarage instance = new C2S_ExitHeroGarage();
            DeserializeLength(stream, length, instance);
            return instance;
        }

        public static C2S_ExitHeroGarage Deserialize(byte[] buffer)
        {
            C2S_ExitHeroGarage instance = new C2S_ExitHeroGarage();
            using (MemoryStream memory = new MemoryStream(buffer))
            {
                Deserialize(memory, instance);
            }
            return instance;
        }

        public static C2S_ExitHeroGarage Deserialize(byte[] buffer, C2S_ExitHeroGarage instance)
        {
            using (MemoryStream memory = new MemoryStream(buffer))
            {
                Deserialize(memory, instance);
            }
            return instance;
        }

        public static C2S_ExitHeroGarage Deserialize(Stream stream, C2S_ExitHeroGarage instance)
        {
            // The list is created before reading, so the Add below always has a target and a
            // message without actions decodes to an empty list. An existing list is kept, so
            // decoding into a reused instance appends to its actions instead of replacing them.
            if (instance.actions == null)
            {
                instance.actions = new List<HeroEquipAction>();
            }
            while (true)
            {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                {
                    break;
                }
                switch (keyByte)
                {
                    case 10:
                        // A repeated field 1 overwrites the earlier string, so the last occurrence
                        // wins.
                        instance.selected_hero = ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        // Each tag 18 entry adds one action in stream order;
                        // HeroEquipAction.DeserializeLengthDelimited reads that entry's length
                        // prefix itself.
                        instance.actions.Add(HeroEquipAction.DeserializeLengthDelimited(stream));
                        continue;
                }
                // Unmatched keys, such as field 2 sent with the varint wire type (byte 16), are
                // decoded and skipped without touching actions.
                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                if (key.Field == 0)
                {
                    throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                }
                ProtocolParser.SkipKey(stream, key);
            }
            return instance;
        }

        public static C2S_ExitHeroGarage DeserializeLengthDelimited(Stream stream, C2S_ExitHeroGarage instance)
        {
            // Done before the prefix is read, so even a zero-length message leaves a non-null
            // list.
            if (instance.actions == null)
            {
                instance.actions = new List<HeroEquipAction>();
            }
            // The limit is the prefix plus the position after it: a two-byte prefix for 200 read
            // from position 0 gives 200 + 2 = 202.
            long limit = ProtocolParser.ReadUInt32(stream);
            limit += stream.Position;
            while (true)
            {
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                    {
                        break;
                    }
                    // Reading past the limit throws, for example when a string or action whose own
                    // length runs beyond the declared end has been read.
                    throw new InvalidOperationException("Read past max limit");
                }
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                {
                    throw new EndOfStreamException();
                }
                switch (keyByte)
                {
                    case 10:
                        instance.selected_hero = ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.actions.Add(HeroEquipAction.DeserializeLengthDelimited(stream));
                        continue;
                }
                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                if (key.Field == 0)
                {
                    throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                }
                ProtocolParser.SkipKey(stream, key);
            }
            return instance;
        }

        public static C2S_ExitHeroGarage DeserializeLength(Stream stream, int length, C2S_ExitHeroGarage instance)
        {
            // As in the other two modes, the list is made non-null before the loop.
            if (instance.actions == null)
            {
                instance.actions = new List<HeroEquipAction>();
            }
            // With an explicit length the limit is the current position plus length; position 40
            // and length 12 give 52.
            long limit = stream.Position + length;
            while (true)
            {
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                    {
                        break;
                    }
                    throw new InvalidOperationException("Read past max limit");
                }
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                {
                    throw new EndOfStreamException();
                }
                switch (keyByte)
                {
                    // Per-field handling is the same in all three modes; only the way the loop
                    // ends differs.
                    case 10:
                        instance.selected_hero = ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.actions.Add(HeroEquipAction.DeserializeLengthDelimited(stream));
                        continue;
                }
                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                if (key.Field == 0)
                {
                    throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                }
                ProtocolParser.SkipKey(stream, key);
            }
            return instance;
        }
    }

    /// <summary>
    /// Carries a bool success in field 1 (tag 8), an optional embedded PlayerData in field 2 (tag
    /// 18) and an optional embedded WorldMapData in field 3 (tag 26, that is (3 &lt;&lt; 3) | 2).
    /// </summary>
    [Serializable]
    public class S2C_ExitHeroGarage : IS2C_ExitHeroGarage
    {
        public const int successFieldID = 1;
        public const int playerFieldID = 2;
        public const int world_mapFieldID = 3;

        public S2C_ExitHeroGarage()
        {
        }

        /// <summary>
        /// success is written every time, even when false, while player and world_map are written
        /// only when non-null; fields go out in number order 1, 2, 3.
        /// </summary>
        public static void Serialize(Stream stream, IS2C_ExitHeroGarage instance)
        {
            // Tag 8 is (1 << 3) | 0: field 1 with the varint wire type, under which the bool is
            // stored.
            stream.WriteByte(8);
            ProtocolParser.WriteBool(stream, instance.success);
            if (instance.Iplayer != null)
            {
                stream.WriteByte(18);
                // Each nested block has its own position variables, and the PlayerData block
                // finishes, including any second pass, before the WorldMapData block starts, so
                // their patches cannot overlap.
                long playerLengthPosition = stream.Position;
                stream.WriteByte(0);
                PlayerData.Serialize(stream, instance.Iplayer);
                long playerEndPosition = stream.Position;
                uint playerLength = (uint)(playerEndPosition - playerLengthPosition - 1);
                if (playerLength < 128)
                {
                    stream.Position = playerLengthPosition;
                    stream.WriteByte((byte)playerLength);
                    stream.Position = playerEndPosition;
                }
                else
                {
                    // A PlayerData body of 128 bytes or more is written again after the wider
                    // prefix; the world_map block then starts where that second copy ends.
                    stream.Position = playerLengthPosition;
                    ProtocolParser.WriteUInt32(stream, playerLength);
                    PlayerData.Serialize(stream, instance.Iplayer);
                }
            }
            if (instance.Iworld_map != null)
            {
                // Tag 26 marks field 3 with the length-delimited wire type.
                stream.WriteByte(26);
                long mapLengthPosition = stream.Position;
                stream.WriteByte(0);
                WorldMapData.Serialize(stream, instance.Iworld_map);
                long mapEndPosition = stream.Position;
                uint mapLength = (uint)(mapEndPosition - mapLengthPosition - 1);
                // This is the same patch-or-rewrite choice as for player: a 100-byte map keeps the
                // single placeholder byte, while a 200-byte map is serialized again after a
                // two-byte prefix.
                if (mapLength < 128)
                {
                    stream.Position = mapLengthPosition;
                    stream.WriteByte((byte)mapLength);
                    stream.Position = mapEndPosition;
                }
                else
                {
                    stream.Position = mapLengthPosition;
                    ProtocolParser.WriteUInt32(stream, mapLength);
                    WorldMapData.Serialize(stream, instance.Iworld_map);
                }
            }
        }

        /// <summary>
        /// A new instance starts at false, which is also its value after decoding a message that
        /// lacks field 1.
        /// </summary>
        public bool success { get; set; }

        public PlayerData player { get; set; }

        public IPlayerData Iplayer
        {
            get { return player; }
        }

        /// <summary>
        /// Serialize reaches it through Iworld_map, which returns this same reference.
        /// </summary>
        public WorldMapData world_map { get; set; }

        public IWorldMapData Iworld_map
        {
            get { return world_map; }
        }

        public static S2C_ExitHeroGarage Deserialize(Stream stream)
        {
            S2C_ExitHeroGarage instance = new S2C_ExitHeroGarage();
            Deserialize(stream, instance);
            return instance;
        }

        public static S2C_ExitHeroGarage DeserializeLengthDelimited(Stream stream)
        {
            S2C_ExitHeroGarage instance = new S2C_ExitHeroGarage();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }

        public static S2C_ExitHeroGarage DeserializeLength(Stream stream, int length)
        {
            S2C_ExitHeroGarage instance = new S2C_ExitHeroGarage();
            DeserializeLength(stream, length, instance);
            return instance;
        }

        public static S2C_ExitHeroGarage Deserialize(byte[] buffer)
        {
            S2C_ExitHeroGarage instance = new S2C_ExitHeroGarage();
            using (MemoryStream memory = new MemoryStream(buffer))
            {
                Deserialize(memory, instance);
            }
            return instance;
        }

        public static S2C_ExitHeroGarage Deserialize(byte[] buffer, S2C_ExitHeroGarage instance)
        {
            using (MemoryStream memory = new MemoryStream(buffer))
            {
                Deserialize(memory, instance);
            }
            return instance;
        }

        /// <summary>
        /// Fields may arrive in any order or repeat. Each case updates only its own property, so a
        /// later success overwrites an earlier one and repeated embedded messages are merged.
        /// </summary>
        public static S2C_ExitHeroGarage Deserialize(Stream stream, S2C_ExitHeroGarage instance)
        {
            while (true)
            {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                {
                    break;
                }
                switch (keyByte)
                {
                    case 8:
                        // Case 8 matches only field 1 with the varint wire type; field 1 sent any
                        // other way is skipped as unknown.
                        instance.success = ProtocolParser.ReadBool(stream);
                        continue;
                    case 18:
                        if (instance.player == null)
                        {
                            instance.player = PlayerData.DeserializeLengthDelimited(stream);
                        }
                        else
                        {
                            PlayerData.DeserializeLengthDelimited(stream, instance.player);
                        }
                        continue;
                    case 26:
                        // An existing WorldMapData is passed to
                        // WorldMapData.DeserializeLengthDelimited to be filled in place, not
                        // replaced.
                        if (instance.world_map == null)
                        {
                            instance.world_map = WorldMapData.DeserializeLengthDelimited(stream);
                        }
                        else
                        {
                            WorldMapData.DeserializeLengthDelimited(stream, instance.world_map);
                        }
                        continue;
                }
                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                if (key.Field == 0)
                {
                    throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                }
                ProtocolParser.SkipKey(stream, key);
            }
            return instance;
        }

        public static S2C_ExitHeroGarage DeserializeLengthDelimited(Stream stream, S2C_ExitHeroGarage instance)
        {
            // As in the other classes, the prefix plus the current position gives the absolute end
            // of this message.
            long limit = ProtocolParser.ReadUInt32(stream);
            limit += stream.Position;
            while (true)
            {
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                    {
                        break;
                    }
                    // Any read that crosses the declared end is caught here on the following pass.
                    throw new InvalidOperationException("Read past max limit");
                }
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                {
                    // The stream ended before the declared end was reached.
                    throw new EndOfStreamException();
                }
                switch (keyByte)
                {
                    case 8:
                        instance.success = ProtocolParser.ReadBool(stream);
                        continue;
                    case 18:
                        if (instance.player == null)
                        {
                            instance.player = PlayerData.DeserializeLengthDelimited(stream);
                        }
                        else
                        {
                            PlayerData.DeserializeLengthDelimited(stream, instance.player);
                        }
                        continue;
                    case 26:
                        if (instance.world_map == null)
                        {
                            instance.world_map = WorldMapData.DeserializeLengthDelimited(stream);
                        }
                        else
                        {
                            WorldMapData.DeserializeLengthDelimited(stream, instance.world_map);
                        }
                        continue;
                }
                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                if (key.Field == 0)
                {
                    throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                }
                ProtocolParser.SkipKey(stream, key);
            }
            return instance;
        }

        public static S2C_ExitHeroGarage DeserializeLength(Stream stream, int length, S2C_ExitHeroGarage instance)
        {
            // Explicit-length form: no prefix is read, so the caller must already know the message
            // size.
            long limit = stream.Position + length;
            while (true)
            {
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                    {
                        break;
                    }
                    throw new InvalidOperationException("Read past max limit");
                }
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                {
                    throw new EndOfStreamException();
                }
                // Same three cases as the other modes; any byte other than 8, 18 or 26 goes to the
                // generic skip.
                switch (keyByte)
                {
                    case 8:
                        instance.success = ProtocolParser.ReadBool(stream);
                        continue;
                    case 18:
                        if (instance.player == null)
                        {
                            instance.player = PlayerData.DeserializeLengthDelimited(stream);
                        }
                        else
                        {
                            PlayerData.DeserializeLengthDelimited(stream, instance.player);
                        }
                        continue;
                    case 26:
                        if (instance.world_map == null)
                        {
                            instance.world_map = WorldMapData.DeserializeLengthDelimited(stream);
                        }
                        else
                        {
                            WorldMapData.DeserializeLengthDelimited(stream, instance.world_map);
                        }
                        continue;
                }
                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                if (key.Field == 0)
                {
                    throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                }
                ProtocolParser.SkipKey(stream, key);
            }
            return instance;
        }
    }

    /// <summary>
    /// Carries one bool, reset_all_heros, as field 1 under tag 8.
    /// </summary>
    [Serializable]
    public class C2S_ResetProgress : IC2S_ResetProgress
    {
        public const int reset_all_herosFieldID = 1;

        public C2S_ResetProgress()
        {
        }

        /// <summary>
        /// The field is always written, so a serialized message is never empty, even when the flag
        /// is false.
        /// </summary>
        public static void Serialize(Stream stream, IC2S_ResetProgress instance)
        {
            stream.WriteByte(8);
            ProtocolParser.WriteBool(stream, instance.reset_all_heros);
        }

        /// <summary>
        /// Stays false when a decoded message lacks field 1.
        /// </summary>
        public bool reset_all_heros { get; set; }

        public static C2S_ResetProgress Deserialize(Stream stream)
        {
            C2S_ResetProgress instance = new C2S_ResetProgress();
            Deserialize(stream, instance);
            return instance;
        }

        public static C2S_ResetProgress DeserializeLengthDelimited(Stream stream)
        {
            C2S_ResetProgress instance = new C2S_ResetProgress();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }

        public static C2S_ResetProgress DeserializeLength(Stream stream, int length)
        {
            C2S_ResetProgress instance = new C2S_ResetProgress();
            DeserializeLength(stream, length, instance);
            return instance;
        }

        public static C2S_ResetProgress Deserialize(byte[] buffer)
        {
            C2S_ResetProgress instance = new C2S_ResetProgress();
            using (MemoryStream memory = new MemoryStream(buffer))
            {
                Deserialize(memory, instance);
            }
            return instance;
        }

        public static C2S_ResetProgress Deserialize(byte[] buffer, C2S_ResetProgress instance)
        {
            using (MemoryStream memory = new MemoryStream(buffer))
            {
                Deserialize(memory, instance);
            }
            return instance;
        }

        /// <summary>
        /// With only one known field, a plain if takes the place of the switch used by the classes
        /// with more fields.
        /// </summary>
        public static C2S_ResetProgress Deserialize(Stream stream, C2S_ResetProgress instance)
        {
            while (true)
            {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                {
                    break;
                }
                // Only byte 8 is recognised; field 1 with another wire type, such as byte 10,
                // falls through to ReadKey and is skipped, leaving reset_all_heros unchanged.
                if (keyByte == 8)
                {
                    instance.reset_all_heros = ProtocolParser.ReadBool(stream);
                    continue;
                }
                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                if (key.Field == 0)
                {
                    throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                }
                ProtocolParser.SkipKey(stream, key);
            }
            return instance;
        }

        public static C2S_ResetProgress DeserializeLengthDelimited(Stream stream, C2S_ResetProgress instance)
        {
            // The absolute end position comes from the varint prefix, as in the other classes.
            long limit = ProtocolParser.ReadUInt32(stream);
            limit += stream.Position;
            while (true)
            {
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                    {
                        break;
                    }
                    // A read that crosses the declared end throws here.
                    throw new InvalidOperationException("Read past max limit");
                }
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                {
                    throw new EndOfStreamException();
                }
                if (keyByte == 8)
                {
                    instance.reset_all_heros = ProtocolParser.ReadBool(stream);
                    continue;
                }
                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                if (key.Field == 0)
                {
                    throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                }
                ProtocolParser.SkipKey(stream, key);
            }
            return instance;
        }

        public static C2S_ResetProgress DeserializeLength(Stream stream, int length, C2S_ResetProgress instance)
        {
            // A length of 0 returns without reading, so reset_all_heros keeps its current value.
            long limit = stream.Position + length;
            while (true)
            {
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                    {
                        break;
                    }
                    throw new InvalidOperationException("Read past max limit");
                }
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                {
                    throw new EndOfStreamException();
                }
                if (keyByte == 8)
                {
                    instance.reset_all_heros = ProtocolParser.ReadBool(stream);
                    continue;
                }
                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                if (key.Field == 0)
                {
                    throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                }
                ProtocolParser.SkipKey(stream, key);
            }
            return instance;
        }
    }

    /// <summary>
    /// Same layout as the first two fields of S2C_ExitHeroGarage: bool success in field 1 (tag 8)
    /// and an optional embedded PlayerData in field 2 (tag 18).
    /// </summary>
    [Serializable]
    public class S2C_ResetProgress : IS2C_ResetProgress
    {
        public const int successFieldID = 1;
        public const int playerFieldID = 2;

        public S2C_ResetProgress()
        {
        }

        /// <summary>
        /// Writes success unconditionally and player only when it is non-null.
        /// </summary>
        public static void Serialize(Stream stream, IS2C_ResetProgress instance)
        {
            stream.WriteByte(8);
            ProtocolParser.WriteBool(stream, instance.success);
            if (instance.Iplayer != null)
            {
                stream.WriteByte(18);
                long lengthPosition = stream.Position;
                stream.WriteByte(0);
                // The one-byte placeholder is patched once the PlayerData body length is known.
                PlayerData.Serialize(stream, instance.Iplayer);
                long endPosition = stream.Position;
                uint length = (uint)(endPosition - lengthPosition - 1);
                if (length < 128)
                {
                    stream.Position = lengthPosition;
                    stream.WriteByte((byte)length);
                    stream.Position = endPosition;
                }
                else
                {
                    // For a player body of 128 bytes or more, the wider prefix is written and
                    // PlayerData is serialized again over the first copy.
                    stream.Position = lengthPosition;
                    ProtocolParser.WriteUInt32(stream, length);
                    PlayerData.Serialize(stream, instance.Iplayer);
                }
            }
        }

        public bool success { get; set; }

        /// <summary>
        /// Serialize reads this through Iplayer, which returns the same reference.
        /// </summary>
        public PlayerData player { get; set; }

        public IPlayerData Iplayer
        {
            get { return player; }
        }

        public static S2C_ResetProgress Deserialize(Stream stream)
        {
            S2C_ResetProgress instance = new S2C_ResetProgress();
            Deserialize(stream, instance);
            return instance;
        }

        public static S2C_ResetProgress DeserializeLengthDelimited(Stream stream)
        {
            S2C_ResetProgress instance = new S2C_ResetProgress();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }

        public static S2C_ResetProgress DeserializeLength(Stream stream, int length)
        {
            S2C_ResetProgress instance = new S2C_ResetProgress();
            DeserializeLength(stream, length, instance);
            return instance;
        }

        public static S2C_ResetProgress Deserialize(byte[] buffer)
        {
            S2C_ResetProgress instance = new S2C_ResetProgress();
            using (MemoryStream memory = new MemoryStream(buffer))
            {
                Deserialize(memory, instance);
            }
            return instance;
        }

        public static S2C_ResetProgress Deserialize(byte[] buffer, S2C_ResetProgress instance)
        {
            using (MemoryStream memory = new MemoryStream(buffer))
            {
                Deserialize(memory, instance);
            }
            return instance;
        }

        /// <summary>
        /// Unbounded decode with the same per-field rules as S2C_ExitHeroGarage, except that a tag
        /// 26 field here is unknown and skipped.
        /// </summary>
        public static S2C_ResetProgress Deserialize(Stream stream, S2C_ResetProgress instance)
        {
            while (true)
            {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                {
                    break;
                }
                switch (keyByte)
                {
                    case 8:
                        instance.success = ProtocolParser.ReadBool(stream);
                        continue;
                    // A second field 2 is merged into the PlayerData already present.
                    case 18:
                        if (instance.player == null)
                        {
                            instance.player = PlayerData.DeserializeLengthDelimited(stream);
                        }
                        else
                        {
                            PlayerData.DeserializeLengthDelimited(stream, instance.player);
                        }
                        continue;
                }
                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                if (key.Field == 0)
                {
                    throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                }
                ProtocolParser.SkipKey(stream, key);
            }
            return instance;
        }

        public static S2C_ResetProgress DeserializeLengthDelimited(Stream stream, S2C_ResetProgress instance)
        {
            // Limit from the varint prefix; for example a prefix of 30 read ending at position 4
            // gives 34.
            long limit = ProtocolParser.ReadUInt32(stream);
            limit += stream.Position;
            while (true)
            {
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                    {
                        break;
                    }
                    // Reading past the declared end throws.
                    throw new InvalidOperationException("Read past max limit");
                }
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                {
                    throw new EndOfStreamException();
                }
                switch (keyByte)
                {
                    case 8:
                        instance.success = ProtocolParser.ReadBool(stream);
                        continue;
                    case 18:
                        if (instance.player == null)
                        {
                            instance.player = PlayerData.DeserializeLengthDelimited(stream);
                        }
                        else
                        {
                            PlayerData.DeserializeLengthDelimited(stream, instance.player);
                        }
                        continue;
                }
                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                if (key.Field == 0)
                {
                    throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                }
                ProtocolParser.SkipKey(stream, key);
            }
            return instance;
        }

        public static S2C_ResetProgress DeserializeLength(Stream stream, int length, S2C_ResetProgress instance)
        {
            // Explicit length from the caller; zero returns the instance unchanged, and a negative
            // value throws on the first check.
            long limit = stream.Position + length;
            while (true)
            {
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                    {
                        break;
                    }
                    throw new InvalidOperationException("Read past max limit");
                }
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                {
                    throw new EndOfStreamException();
                }
                switch (keyByte)
                {
                    case 8:
                        instance.success = ProtocolParser.ReadBool(stream);
                        continue;
                    // A present player is filled in place by
                    // PlayerData.DeserializeLengthDelimited, and a missing one is created.
                    case 18:
                        if (instance.player == null)
                        {
                            instance.player = PlayerData.DeserializeLengthDelimited(stream);
                        }
                        else
                        {
                            PlayerData.DeserializeLengthDelimited(stream, instance.player);
                        }
                        continue;
                }
                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                if (key.Field == 0)
                {
                    throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                }
                ProtocolParser.SkipKey(stream, key);
            }
            return instance;
        }
    }
}
