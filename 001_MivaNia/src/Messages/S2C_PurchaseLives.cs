/*
 * Encodes and decodes a message whose only content is a nested PlayerData, carried as
 * length-prefixed protocol buffers field 1 through the SilentOrbit parser. Serialize reads the
 * player through the Iplayer view and reserves one byte for its length. It then writes the player
 * and goes back to fill in the real size, writing the player again when the size needs more than
 * one byte. On reading, key byte 10 hands the stream to PlayerData.DeserializeLengthDelimited,
 * which builds a new player or fills the one already on the instance. Serialize sets
 * stream.Position, so it needs a seekable stream.
 */
using System;

namespace MivaNia.Messages {
    [global::System.Serializable]
    public class S2C_PurchaseLives : IS2C_PurchaseLives {
        public S2C_PurchaseLives() {
        }
        
        public static void Serialize(global::System.IO.Stream stream, IS2C_PurchaseLives instance) {
            // A null player writes nothing, so the message encodes as zero bytes and decodes with
            // player left null.
            if (instance.Iplayer != null) {
                //Key
                stream.WriteByte(10);
                // Remembers where the placeholder length byte sits, so it can be overwritten once
                // the player's size is known.
                global::System.Int64 writePlayerLengthPos = stream.Position;
                stream.WriteByte(0);
                //LEN
                PlayerData.Serialize(stream, instance.Iplayer);
                global::System.Int64 writePlayerEndPos = stream.Position;
                // The payload size is everything written after the placeholder; a placeholder at 1
                // and an end at 42 give 42 - 1 - 1 = 40.
                global::System.UInt32 writePlayerLength = ((global::System.UInt32)(writePlayerEndPos - writePlayerLengthPos - 1));
                // Sizes up to 127 fit in one varint byte, exactly the space reserved, so only that
                // byte is patched and the position is restored to the end.
                if ((writePlayerLength) < 128) {
                    stream.Position = writePlayerLengthPos;
                    //Write length
                    stream.WriteByte(((global::System.Byte)(writePlayerLength)));
                    stream.Position = writePlayerEndPos;
                }  else {
                    //Inserts the length of the packet into the stream.
                    stream.Position = writePlayerLengthPos;
                    // Larger sizes need two or more varint bytes (200 becomes C8 01), which
                    // overwrite the first player bytes already written. Serializing the player
                    // again right after the prefix lays it down shifted later, and the stream ends
                    // after that copy.
                    SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, writePlayerLength);
                    PlayerData.Serialize(stream, instance.Iplayer);
                }
            }
        }
        
        public PlayerData player {
            get;
            set;
        }
        /// <summary>
        /// Serialize takes the interface type, so it reads the player through this read-only view
        /// of the same property.
        /// </summary>
        public IPlayerData Iplayer {
            get {
                return player;
            }
        }
        
        public const global::System.Int32 playerFieldID = 1;
        
        public static S2C_PurchaseLives Deserialize(global::System.IO.Stream stream) {
            S2C_PurchaseLives instance = new S2C_PurchaseLives();
            Deserialize(stream, instance);
            return instance;
        }
        
        public static S2C_PurchaseLives DeserializeLengthDelimited(global::System.IO.Stream stream) {
            S2C_PurchaseLives instance = new S2C_PurchaseLives();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }
        
        public static S2C_PurchaseLives DeserializeLength(global::System.IO.Stream stream, global::System.Int32 length) {
            S2C_PurchaseLives instance = new S2C_PurchaseLives();
            DeserializeLength(stream, length, instance);
            return instance;
        }
        
        public static S2C_PurchaseLives Deserialize(byte[] buffer) {
            S2C_PurchaseLives instance = new S2C_PurchaseLives();
            using (global::System.IO.MemoryStream ms = new global::System.IO.MemoryStream(buffer)) {
                Deserialize(ms, instance);
            }
            return instance;
        }
        
        public static S2C_PurchaseLives Deserialize(byte[] buffer, S2C_PurchaseLives instance) {
            using (global::System.IO.MemoryStream ms = new global::System.IO.MemoryStream(buffer)) {
                Deserialize(ms, instance);
            }
            return instance;
        }
        
        public static S2C_PurchaseLives Deserialize(global::System.IO.Stream stream, S2C_PurchaseLives instance) {
            while (true)
            {
                global::System.Int32 b = stream.ReadByte();
                if (b == -1) {
                    break;
                }
                switch (b) {
                    case 10:
                        // When the instance already holds a player, the nested bytes go to the
                        // overload that fills that existing object instead of creating a new one.
                        if (instance.player == null) {
                            instance.player = PlayerData.DeserializeLengthDelimited(stream);
                        } else {
                            PlayerData.DeserializeLengthDelimited(stream, instance.player);
                        }
                        continue;
                    default:
                        // Every key byte other than 10, for example 8 (field 1 as a varint), is
                        // skipped by wire type instead of being read as the player.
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

public static S2C_PurchaseLives DeserializeLengthDelimited(global::System.IO.Stream stream, S2C_PurchaseLives instance) {
    // The outer prefix bounds this message; the nested player carries its own prefix, which is
    // read inside PlayerData.DeserializeLengthDelimited.
    global::System.Int64 length = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
    length += stream.Position;
    while (stream.Position < length) {
        global::System.Int32 key = stream.ReadByte();
        if (key == -1) {
            throw new global::System.IO.EndOfStreamException();
        }
        switch (key) {
            case 10:
                if (instance.player == null) {
                    instance.player = PlayerData.DeserializeLengthDelimited(stream);
                } else {
                    PlayerData.DeserializeLengthDelimited(stream, instance.player);
                }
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
    // Thrown when the nested player or a skipped field consumed bytes beyond the outer length.
    if (stream.Position != length) {
        throw new global::System.InvalidOperationException("Read past max limit");
    }
    return instance;
}

public static S2C_PurchaseLives DeserializeLength(global::System.IO.Stream stream, global::System.Int32 length, S2C_PurchaseLives instance) {
    // With length 0 the loop never runs, and any existing player is left untouched.
    global::System.Int64 endPosition = stream.Position + length;
    while (stream.Position < endPosition) {
        global::System.Int32 key = stream.ReadByte();
        if (key == -1) {
            throw new global::System.IO.EndOfStreamException();
        }
        switch (key) {
            case 10:
                if (instance.player == null) {
                    instance.player = PlayerData.DeserializeLengthDelimited(stream);
                } else {
                    PlayerData.DeserializeLengthDelimited(stream, instance.player);
                }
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
