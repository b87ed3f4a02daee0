/*
 * Converts a hero equip request to and from the protocol buffer wire format using SilentOrbit's
 * ProtocolParser. The request holds a required id string, two lists of nested item configs and a
 * list of strings. Serialize writes each field as a one-byte key followed by its payload, and
 * patches each nested item's length prefix by seeking back, so the output stream must be seekable.
 * The Deserialize family fills an instance in three ways: the plain stream form reads to end of
 * stream, DeserializeLengthDelimited first reads its own varint length prefix, and
 * DeserializeLength takes a byte count from the caller. The overloads without an instance, or with
 * a byte array, only create the instance or wrap the buffer and then delegate.
 */
namespace MivaNia.Messages
{
    [global::System.Serializable]
    public class HeroEquipAction : global::MivaNia.Messages.IHeroEquipAction
    {
        /// <summary>Field number for the "id" field.</summary>
        public const int idFieldID = 1;
        
        /// <summary>Field number for the "unequip" field.</summary>
        public const int unequipFieldID = 2;
        
        /// <summary>Field number for the "equip" field.</summary>
        public const int equipFieldID = 3;
        
        /// <summary>Field number for the "seen" field.</summary>
        public const int seenFieldID = 4;
        
        public HeroEquipAction()
        {
        }
        
        /// <summary>
        /// Writes the fields in field-number order. The output has no outer length prefix, so a
        /// caller embedding this message elsewhere has to frame it.
        /// </summary>
        public static void Serialize(global::System.IO.Stream stream, global::MivaNia.Messages.IHeroEquipAction instance)
        {
            // The check runs before any byte is written, so a null id throws and leaves the stream
            // untouched.
            if (instance.id == null)
                throw new global::System.ArgumentNullException("id", "Required by proto specification.");
            // Key byte 10 is (field 1 << 3) | wire type 2, the length-delimited type used for
            // strings and nested messages.
            stream.WriteByte(10);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.id);
            // A null list and an empty list both write nothing for field 2. Each element gets its
            // own key and payload; the elements are not packed into one block.
            if (instance.Iunequip != null)
            {
                foreach (global::MivaNia.Messages.IEquippedItemConfig i in instance.Iunequip)
                {
                    // Key byte 18 is field 2 with wire type 2.
                    stream.WriteByte(18);
                    // Remembers where the length byte goes, then reserves one zero byte for it,
                    // because the nested size is unknown until the item has been written.
                    long pos = stream.Position;
                    stream.WriteByte(0);
                    global::MivaNia.Messages.EquippedItemConfig.Serialize(stream, i);
                    long endPos = stream.Position;
                    // The size counts only the bytes after the placeholder. For example, pos 5 and
                    // endPos 46 give 40.
                    uint size = ((uint)(endPos - pos - 1));
                    // One varint byte carries 7 bits, so any size up to 127 fits the reserved byte
                    // exactly and can be patched in place.
                    if (size < 128)
                    {
                        stream.Position = pos;
                        stream.WriteByte(((byte)(size)));
                        // Returns to the end of the nested item so the next key is appended after
                        // it.
                        stream.Position = endPos;
                    }
                    else
                    {
                        // This should be extremely unlikely
                        // but just in case we do a slow persist and shift everything down 1 byte
                        // inner object is larger then 128 bytes
                        stream.Position = pos;
                        // A size of 200 becomes the two varint bytes 0xC8 0x01. The item is then
                        // written again, starting one byte later, over the first copy. This relies
                        // on EquippedItemConfig.Serialize producing the same bytes on both passes.
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, size);
                        global::MivaNia.Messages.EquippedItemConfig.Serialize(stream, i);
                    }
                }
            }
            // Field 3 is written the same way as field 2, with the same placeholder and patch
            // steps.
            if (instance.Iequip != null)
            {
                foreach (global::MivaNia.Messages.IEquippedItemConfig i in instance.Iequip)
                {
                    // Key byte 26 is field 3 with wire type 2.
                    stream.WriteByte(26);
                    long pos = stream.Position;
                    stream.WriteByte(0);
                    global::MivaNia.Messages.EquippedItemConfig.Serialize(stream, i);
                    long endPos = stream.Position;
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
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, size);
                        global::MivaNia.Messages.EquippedItemConfig.Serialize(stream, i);
                    }
                }
            }
            if (instance.Iseen != null)
            {
                foreach (string i in instance.Iseen)
                {
                    // Key byte 34 is field 4 with wire type 2. Each string gets its own key,
                    // followed by a varint length and its bytes.
                    stream.WriteByte(34);
                    global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, i);
                }
            }
        }
        
        /// <summary>Field number: 1</summary>
        public string id { get; set; }
        
        /// <summary>Field number: 2</summary>
        public System.Collections.Generic.List<global::MivaNia.Messages.EquippedItemConfig> unequip { get; set; }
        /// <summary>
        /// Hands Serialize an array copy of the list, or null when the list is null. Serialize
        /// treats null as "no entries".
        /// </summary>
        public System.Collections.Generic.IEnumerable<global::MivaNia.Messages.IEquippedItemConfig> Iunequip
        {
            get
            {
                if (this.unequip == null)
                    return null;
                return this.unequip.ToArray();
            }
        }
        
        /// <summary>Field number: 3</summary>
        public System.Collections.Generic.List<global::MivaNia.Messages.EquippedItemConfig> equip { get; set; }
        public System.Collections.Generic.IEnumerable<global::MivaNia.Messages.IEquippedItemConfig> Iequip
        {
            get
            {
                if (this.equip == null)
                    return null;
                return this.equip.ToArray();
            }
        }
        
        /// <summary>Field number: 4</summary>
        public System.Collections.Generic.List<string> seen { get; set; }
        /// <summary>
        /// Snapshot of the seen strings, built the same way as Iunequip and read only by Serialize.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> Iseen
        {
            get
            {
                if (this.seen == null)
                    return null;
                return this.seen.ToArray();
            }
        }
        
        /// <summary>
        /// Starts from a fresh instance, so its three lists begin empty and id begins null.
        /// </summary>
        public static global::MivaNia.Messages.HeroEquipAction Deserialize(global::System.IO.Stream stream)
        {
            global::MivaNia.Messages.HeroEquipAction instance = new global::MivaNia.Messages.HeroEquipAction();
            global::MivaNia.Messages.HeroEquipAction.Deserialize(stream, instance);
            return instance;
        }
        
        public static global::MivaNia.Messages.HeroEquipAction DeserializeLengthDelimited(global::System.IO.Stream stream)
        {
            global::MivaNia.Messages.HeroEquipAction instance = new global::MivaNia.Messages.HeroEquipAction();
            global::MivaNia.Messages.HeroEquipAction.DeserializeLengthDelimited(stream, instance);
            return instance;
        }
        
        public static global::MivaNia.Messages.HeroEquipAction DeserializeLength(global::System.IO.Stream stream, int length)
        {
            global::MivaNia.Messages.HeroEquipAction instance = new global::MivaNia.Messages.HeroEquipAction();
            global::MivaNia.Messages.HeroEquipAction.DeserializeLength(stream, length, instance);
            return instance;
        }
        
        /// <summary>
        /// Wraps the buffer in a MemoryStream, which is disposed once the read finishes. The whole
        /// buffer is taken as one message.
        /// </summary>
        public static global::MivaNia.Messages.HeroEquipAction Deserialize(byte[] buffer)
        {
            global::MivaNia.Messages.HeroEquipAction instance = new global::MivaNia.Messages.HeroEquipAction();
            using (global::System.IO.MemoryStream ms = new global::System.IO.MemoryStream(buffer))
                global::MivaNia.Messages.HeroEquipAction.Deserialize(ms, instance);
            return instance;
        }
        
        /// <summary>
        /// Fills the caller's instance instead of a new one. Any entries already in its lists are
        /// kept and added to.
        /// </summary>
        public static global::MivaNia.Messages.HeroEquipAction Deserialize(byte[] buffer, global::MivaNia.Messages.HeroEquipAction instance)
        {
            using (global::System.IO.MemoryStream ms = new global::System.IO.MemoryStream(buffer))
                global::MivaNia.Messages.HeroEquipAction.Deserialize(ms, instance);
            return instance;
        }
        
        /// <summary>
        /// Creates only the lists that are null. Existing lists are appended to, so reusing an
        /// instance adds to what it already holds.
        /// </summary>
        public static global::MivaNia.Messages.HeroEquipAction Deserialize(global::System.IO.Stream stream, global::MivaNia.Messages.HeroEquipAction instance)
        {
            if(instance.unequip == null)
                instance.unequip = new System.Collections.Generic.List<global::MivaNia.Messages.EquippedItemConfig>();
            if(instance.equip == null)
                instance.equip = new System.Collections.Generic.List<global::MivaNia.Messages.EquippedItemConfig>();
            if(instance.seen == null)
                instance.seen = new System.Collections.Generic.List<string>();
            // The loop stops only when ReadByte returns -1, so everything up to the end of the
            // stream is taken as this message.
            while (true)
            {
                int keyByte = stream.ReadByte();
                if(keyByte == -1)
                    break;
                switch (keyByte)
                {
                    case 10:
                        // If field 1 appears more than once, each occurrence overwrites the last,
                        // and the final value wins.
                        instance.id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        // Each nested item reads its own varint length prefix and stops at that
                        // boundary.
                        instance.unequip.Add(global::MivaNia.Messages.EquippedItemConfig.DeserializeLengthDelimited(stream));
                        continue;
                    case 26:
                        instance.equip.Add(global::MivaNia.Messages.EquippedItemConfig.DeserializeLengthDelimited(stream));
                        continue;
                    case 34:
                        instance.seen.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
                        continue;
                    default:
                        // Any byte that is not one of the four known keys is decoded as a full
                        // varint key starting from this byte. ReadKey reads any further key bytes
                        // from the stream.
                        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey(((byte)(keyByte)), stream);
                        switch (key.Field)
                        {
                            case 0:
                                // Field number 0 is not allowed in the protobuf format, so it
                                // signals corrupt or misaligned input.
                                throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                            default:
                                // A field with any other number is skipped according to its wire
                                // type, leaving the stream at the next key.
                                global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                                continue;
                        }
                }
            }
            return instance;
        }
        
        public static global::MivaNia.Messages.HeroEquipAction DeserializeLengthDelimited(global::System.IO.Stream stream, global::MivaNia.Messages.HeroEquipAction instance)
        {
            if(instance.unequip == null)
                instance.unequip = new System.Collections.Generic.List<global::MivaNia.Messages.EquippedItemConfig>();
            if(instance.equip == null)
                instance.equip = new System.Collections.Generic.List<global::MivaNia.Messages.EquippedItemConfig>();
            if(instance.seen == null)
                instance.seen = new System.Collections.Generic.List<string>();
            // Reads the varint byte count that a length-delimited writer puts before the message
            // body.
            long length = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
            // Example: a prefix of 12 read when Position is 30 gives a limit of 42, and the loop
            // stops there.
            long limit = stream.Position + length;
            while (stream.Position < limit)
            {
                int keyByte = stream.ReadByte();
                // Running out of data before reaching the limit means the prefix promised more
                // bytes than the stream holds.
                if (keyByte == -1)
                    throw new global::System.IO.EndOfStreamException();
                switch (keyByte)
                {
                    case 10:
                        instance.id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.unequip.Add(global::MivaNia.Messages.EquippedItemConfig.DeserializeLengthDelimited(stream));
                        continue;
                    case 26:
                        instance.equip.Add(global::MivaNia.Messages.EquippedItemConfig.DeserializeLengthDelimited(stream));
                        continue;
                    case 34:
                        instance.seen.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
                        continue;
                    default:
                        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey(((byte)(keyByte)), stream);
                        switch (key.Field)
                        {
                            case 0:
                                throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                            default:
                                global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                                continue;
                        }
                }
            }
            // Reached when the last field's payload crossed the limit, for example when a nested
            // item's length runs past the outer boundary.
            if (stream.Position != limit)
                throw new global::System.InvalidOperationException("Read past max limit");
            return instance;
        }
        
        /// <summary>
        /// Works like DeserializeLengthDelimited but reads no prefix. The length comes from the
        /// caller and is counted from the current Position.
        /// </summary>
        public static global::MivaNia.Messages.HeroEquipAction DeserializeLength(global::System.IO.Stream stream, int length, global::MivaNia.Messages.HeroEquipAction instance)
        {
            if(instance.unequip == null)
                instance.unequip = new System.Collections.Generic.List<global::MivaNia.Messages.EquippedItemConfig>();
            if(instance.equip == null)
                instance.equip = new System.Collections.Generic.List<global::MivaNia.Messages.EquippedItemConfig>();
            if(instance.seen == null)
                instance.seen = new System.Collections.Generic.List<string>();
            // A length of 0 sets the limit to the current position, so nothing is read and the
            // lists stay as they were.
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
                    case 18:
                        instance.unequip.Add(global::MivaNia.Messages.EquippedItemConfig.DeserializeLengthDelimited(stream));
                        continue;
                    case 26:
                        instance.equip.Add(global::MivaNia.Messages.EquippedItemConfig.DeserializeLengthDelimited(stream));
                        continue;
                    case 34:
                        instance.seen.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
                        continue;
                    default:
                        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey(((byte)(keyByte)), stream);
                        switch (key.Field)
                        {
                            case 0:
                                throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                            default:
                                global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                                continue;
                        }
                }
            }
            if (stream.Position != limit)
                throw new global::System.InvalidOperationException("Read past max limit");
            return instance;
        }
    }
}
