/*
 * Converts an actor record to and from the protocol-buffers wire format, using the SilentOrbit
 * ProtocolParser helpers, and holds every field as a settable property. Serialize reads the record
 * only through the ISerializableActor view. It writes each present field as a key followed by its
 * value, in ascending field-number order, and back-patches the byte length of each nested message,
 * so it needs a stream whose Position can be set. Every Deserialize variant fills a new or
 * caller-supplied instance by reading keys until a stopping point: the end of the stream, or a
 * byte limit taken from a length prefix or from the caller. Nested positions, shapes, bags, buffs
 * and monster state are handed to their own types' Serialize and DeserializeLengthDelimited
 * methods, and reading merges into objects that already exist rather than replacing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
    /// <summary>
    /// The properties are plain auto-properties or read-only interface views of them, and assigning
    /// them checks nothing. Required fields are checked only when Serialize runs. The I-prefixed
    /// properties expose the concrete Position, Shape, bags and monster state through the
    /// ISerializableActor interface, and the two collection views return array copies.
    /// </summary>
    [System.Serializable]
    public class SerializableActor : ISerializableActor
    {
        /// <summary>
        /// Protobuf field numbers. The second switch in each Deserialize method matches the fields
        /// from 20 up by these names. Serialize and the first single-byte switch use literal key
        /// bytes computed from these numbers, so changing a number here means recomputing those
        /// bytes in every place that uses them. Fields 1 to 15 are decoded straight from their
        /// one-byte keys, which is why their constants do not appear in the switches.
        /// </summary>
        public const int IdFieldID = 1;
        public const int PositionFieldID = 2;
        public const int PrevPositionFieldID = 3;
        public const int ShapeFieldID = 4;
        public const int HeadingFieldID = 5;
        public const int RaceIdFieldID = 10;
        public const int NameFieldID = 11;
        /// <summary>
        /// 15 is the largest field number whose key fits in a single byte: (15 &lt;&lt; 3) | 0 =
        /// 120, which is below 128. Field 20 already needs a two-byte key.
        /// </summary>
        public const int SkillFieldID = 15;
        public const int LevelFieldID = 20;
        public const int XPFieldID = 21;
        public const int GoldFieldID = 22;
        public const int HPFieldID = 23;
        public const int EnergyFieldID = 25;
        public const int RangedAmmoFieldID = 26;
        public const int MaxHPFieldID = 28;
        public const int MaxEnergyFieldID = 29;
        public const int StrengthFieldID = 30;
        public const int AgilityFieldID = 31;
        public const int BrainsFieldID = 32;
        public const int SpellCooldownFieldID = 35;
        public const int SpellCooldownMaxFieldID = 36;
        public const int WeaponsFieldID = 40;
        public const int ClothingFieldID = 41;
        public const int ItemsFieldID = 42;
        public const int SpellsFieldID = 43;
        public const int LootFieldID = 44;
        public const int DropWeaponsAfterDeathFieldID = 48;
        public const int BuffsFieldID = 50;
        public const int MonsterStateFieldID = 60;
        public const int CompletedTutorialsFieldID = 70;
        public const int HoldToMoveTutorialCounterFieldID = 71;
        public const int ActorsKilledFieldID = 80;
        public const int GoldCollectedFieldID = 81;
        public const int LastActionPerformedAtFieldID = 90;
        public const int CampingStartedAtFieldID = 91;
        public const int LastEnergyReplenishedAtFieldID = 92;
        public const int RefillCountFieldID = 93;
        public const int TotalRefillCountFieldID = 94;
        public const int NextReviveCostFieldID = 100;
        public const int ReviveCountFieldID = 101;
        public const int GemsFieldID = 110;
        public const int TicksSinceDamagedByPoisonFieldID = 120;
        public const int HasChestFieldID = 130;

        /// <summary>
        /// Writes the actor as a bare message with no length prefix of its own; a caller that nests
        /// it inside another message must add the key and length. A null required field throws
        /// ArgumentNullException partway through, after the earlier fields are already in the
        /// stream, so the stream then holds a partial message. Scalar fields are written even when
        /// they are zero or false, and the only ones left out are null optional fields and empty or
        /// null repeated ones.
        /// </summary>
        public static void Serialize(Stream stream, ISerializableActor instance)
        {
            // Id is required. Checking it before the key byte is written means a failure here
            // leaves nothing in the stream for this field.
            if(instance.Id == null)
                throw new ArgumentNullException("Id", "Required by proto specification.");
            // Key 10 is field 1 with wire type 2 (length-delimited): (1 << 3) | 2 = 10. The string
            // value follows it.
            stream.WriteByte((byte)10);
            ProtocolParser.WriteStringX(stream, instance.Id);

            // IPosition simply returns Position, so an actor with no Position set fails here.
            if(instance.IPosition == null)
                throw new ArgumentNullException("IPosition", "Required by proto specification.");
            // Key 18 = (2 << 3) | 2: field 2, length-delimited.
            stream.WriteByte(18);
            // Remembers where the one-byte length slot sits, so it can be filled once the nested
            // size is known. The nested message is written straight into the stream, not into a
            // separate buffer, so its size is only known afterwards.
            var IPosition_tail_pos = stream.Position;
            stream.WriteByte(0); //length prefix placeholder
            SerializablePosition.Serialize(stream, instance.IPosition);
            var IPosition_head_pos = stream.Position;
            // Writing the length prefix with padding, handles when length prefix > 1 byte.
            uint IPosition_length = (uint)(IPosition_head_pos - IPosition_tail_pos - 1);
            // A varint below 128 takes exactly one byte, the size of the placeholder, so only that
            // byte needs patching. Example: slot at 40 and nested bytes ending at 58 give a length
            // of 58 - 40 - 1 = 17, and byte 17 is written at 40.
            if(IPosition_length < 128)
            {
                // After patching the slot, the position is moved back to the end of the nested
                // bytes. Without that step the next field would overwrite the nested message.
                stream.Position = IPosition_tail_pos;
                stream.WriteByte((byte)IPosition_length);
                stream.Position = IPosition_head_pos;
            }
            else
            {
                // A length of 128 or more needs more varint bytes than the slot holds. So the full
                // length is written starting at the slot, and the nested message is serialized a
                // second time right after it, overwriting the first copy a byte or more further
                // on. Example: 200 encodes as the two bytes 200 and 1, so the body shifts by one
                // byte. This relies on the second pass writing the same bytes as the first.
                stream.Position = IPosition_tail_pos;
                ProtocolParser.WriteUInt32(stream, IPosition_length);
                SerializablePosition.Serialize(stream, instance.IPosition);
            }
            // PrevPosition uses the same required check and the same slot-and-patch layout as
            // Position.
            if(instance.IPrevPosition == null)
                throw new ArgumentNullException("IPrevPosition", "Required by proto specification.");
            // Key 26 = (3 << 3) | 2: field 3, length-delimited.
            stream.WriteByte(26);
            var IPrevPosition_tail_pos = stream.Position;
            stream.WriteByte(0); //length prefix placeholder
            SerializablePosition.Serialize(stream, instance.IPrevPosition);
            var IPrevPosition_head_pos = stream.Position;
            // Writing the length prefix with padding, handles when length prefix > 1 byte.
            uint IPrevPosition_length = (uint)(IPrevPosition_head_pos - IPrevPosition_tail_pos - 1);
            if(IPrevPosition_length < 128)
            {
                stream.Position = IPrevPosition_tail_pos;
                stream.WriteByte((byte)IPrevPosition_length);
                stream.Position = IPrevPosition_head_pos;
            }
            else
            {
                stream.Position = IPrevPosition_tail_pos;
                ProtocolParser.WriteUInt32(stream, IPrevPosition_length);
                SerializablePosition.Serialize(stream, instance.IPrevPosition);
            }
            // The shape is required and is nested with the same length back-patching.
            if(instance.IShape == null)
                throw new ArgumentNullException("IShape", "Required by proto specification.");
            // Key 34 = (4 << 3) | 2: field 4, length-delimited.
            stream.WriteByte(34);
            var IShape_tail_pos = stream.Position;
            stream.WriteByte(0); //length prefix placeholder
            SerializableShape.Serialize(stream, instance.IShape);
            var IShape_head_pos = stream.Position;
            // Writing the length prefix with padding, handles when length prefix > 1 byte.
            uint IShape_length = (uint)(IShape_head_pos - IShape_tail_pos - 1);
            if(IShape_length < 128)
            {
                stream.Position = IShape_tail_pos;
                stream.WriteByte((byte)IShape_length);
                stream.Position = IShape_head_pos;
            }
            else
            {
                stream.Position = IShape_tail_pos;
                ProtocolParser.WriteUInt32(stream, IShape_length);
                SerializableShape.Serialize(stream, instance.IShape);
            }
            // Key 40 = (5 << 3) | 0: field 5 as a varint. The int is cast to ulong, so a negative
            // heading is sign-extended and takes ten varint bytes. For example, -1 becomes
            // 18446744073709551615, and the (int) cast in Deserialize turns it back into -1.
            stream.WriteByte(40);
            ProtocolParser.WriteUInt64(stream, (ulong)instance.Heading);

            // RaceId is required, like Id, and is checked before its key is written.
            if(instance.RaceId == null)
                throw new ArgumentNullException("RaceId", "Required by proto specification.");
            // Key 82 = (10 << 3) | 2: field 10, length-delimited.
            stream.WriteByte((byte)82);
            ProtocolParser.WriteStringX(stream, instance.RaceId);

            // Name is the only optional string among the single fields. When it is null, field 11
            // is left out entirely, and a reader keeps whatever Name its instance already had.
            if(instance.Name != null)
            {
                // Key 90 = (11 << 3) | 2: field 11, length-delimited.
                stream.WriteByte((byte)90);
                ProtocolParser.WriteStringX(stream, instance.Name);
            }
            // Key 120 = (15 << 3) | 0: field 15. The enum is written as its underlying number
            // through the ulong cast.
            stream.WriteByte((byte)120);
            ProtocolParser.WriteUInt64(stream, (ulong)instance.Skill);
            // From field 20 on, the key is above 127 and takes two varint bytes. For field 20: (20
            // << 3) | 0 = 160. Its low seven bits, 32, plus the continuation bit 128 give 160, and
            // 160 >> 7 = 1 gives the second byte.
            stream.WriteByte(160); stream.WriteByte(1); //20
            ProtocolParser.WriteUInt64(stream, (ulong)instance.Level);
            stream.WriteByte(168); stream.WriteByte(1); //21
            // XP, Gold, HP and the stats below follow the same pattern: a two-byte key, then the
            // int cast to ulong and written as a varint, even when the value is zero.
            ProtocolParser.WriteUInt64(stream, (ulong)instance.XP);
            stream.WriteByte(176); stream.WriteByte(1); //22
            ProtocolParser.WriteUInt64(stream, (ulong)instance.Gold);
            stream.WriteByte(184); stream.WriteByte(1); //23
            ProtocolParser.WriteUInt64(stream, (ulong)instance.HP);
            stream.WriteByte(200); stream.WriteByte(1); //25
            ProtocolParser.WriteUInt64(stream, (ulong)instance.Energy);
            stream.WriteByte(208); stream.WriteByte(1); //26
            ProtocolParser.WriteUInt64(stream, (ulong)instance.RangedAmmo);
            stream.WriteByte(224); stream.WriteByte(1); //28
            ProtocolParser.WriteUInt64(stream, (ulong)instance.MaxHP);
            stream.WriteByte(232); stream.WriteByte(1); //29
            ProtocolParser.WriteUInt64(stream, (ulong)instance.MaxEnergy);
            stream.WriteByte(240); stream.WriteByte(1); //30
            ProtocolParser.WriteUInt64(stream, (ulong)instance.Strength);
            stream.WriteByte(248); stream.WriteByte(1); //31
            ProtocolParser.WriteUInt64(stream, (ulong)instance.Agility);
            // Field 32: 32 << 3 = 256. Its low seven bits are 0, so the first byte is just the
            // continuation bit, 128, and the second byte is 256 >> 7 = 2.
            stream.WriteByte(128); stream.WriteByte(2); //32
            ProtocolParser.WriteUInt64(stream, (ulong)instance.Brains);
            stream.WriteByte(152); stream.WriteByte(2); //35
            ProtocolParser.WriteUInt64(stream, (ulong)instance.SpellCooldown);
            stream.WriteByte(160); stream.WriteByte(2); //36
            ProtocolParser.WriteUInt64(stream, (ulong)instance.SpellCooldownMax);

            // All five item bags are required. A null Weapons throws before any bag bytes are
            // written.
            if(instance.IWeapons == null)
                throw new ArgumentNullException("IWeapons", "Required by proto specification.");
            // Field 40 with wire type 2: (40 << 3) | 2 = 322. 322 & 127 = 66, plus 128 gives 194,
            // and 322 >> 7 = 2. The length slot follows these two key bytes.
            stream.WriteByte(194); stream.WriteByte(2); //40
            var IWeapons_tail_pos = stream.Position;
            stream.WriteByte(0); //length prefix placeholder
            // The slot position was taken after both key bytes, so the length computed below
            // counts only the bag's own bytes.
            SerializableEquippedItemBag.Serialize(stream, instance.IWeapons);
            var IWeapons_head_pos = stream.Position;
            // Writing the length prefix with padding, handles when length prefix > 1 byte.
            uint IWeapons_length = (uint)(IWeapons_head_pos - IWeapons_tail_pos - 1);
            if(IWeapons_length < 128)
            {
                stream.Position = IWeapons_tail_pos;
                stream.WriteByte((byte)IWeapons_length);
                stream.Position = IWeapons_head_pos;
            }
            else
            {
                stream.Position = IWeapons_tail_pos;
                ProtocolParser.WriteUInt32(stream, IWeapons_length);
                SerializableEquippedItemBag.Serialize(stream, instance.IWeapons);
            }
            // Clothing, Items, Spells and Loot reuse the same bag type and the same slot-and-patch
            // steps. Only the key bytes differ: fields 41 to 44 step the first key byte by 8 each
            // time.
            if(instance.IClothing == null)
                throw new ArgumentNullException("IClothing", "Required by proto specification.");
            stream.WriteByte(202); stream.WriteByte(2); //41
            var IClothing_tail_pos = stream.Position;
            stream.WriteByte(0); //length prefix placeholder
            SerializableEquippedItemBag.Serialize(stream, instance.IClothing);
            var IClothing_head_pos = stream.Position;
            // Writing the length prefix with padding, handles when length prefix > 1 byte.
            uint IClothing_length = (uint)(IClothing_head_pos - IClothing_tail_pos - 1);
            if(IClothing_length < 128)
            {
                stream.Position = IClothing_tail_pos;
                stream.WriteByte((byte)IClothing_length);
                stream.Position = IClothing_head_pos;
            }
            else
            {
                stream.Position = IClothing_tail_pos;
                ProtocolParser.WriteUInt32(stream, IClothing_length);
                SerializableEquippedItemBag.Serialize(stream, instance.IClothing);
            }
            if(instance.IItems == null)
                throw new ArgumentNullException("IItems", "Required by proto specification.");
            stream.WriteByte(210); stream.WriteByte(2); //42
            var IItems_tail_pos = stream.Position;
            stream.WriteByte(0); //length prefix placeholder
            SerializableEquippedItemBag.Serialize(stream, instance.IItems);
            var IItems_head_pos = stream.Position;
            // Writing the length prefix with padding, handles when length prefix > 1 byte.
            uint IItems_length = (uint)(IItems_head_pos - IItems_tail_pos - 1);
            if(IItems_length < 128)
            {
                stream.Position = IItems_tail_pos;
                stream.WriteByte((byte)IItems_length);
                stream.Position = IItems_head_pos;
            }
            else
            {
                stream.Position = IItems_tail_pos;
                ProtocolParser.WriteUInt32(stream, IItems_length);
                SerializableEquippedItemBag.Serialize(stream, instance.IItems);
            }
            if(instance.ISpells == null)
                throw new ArgumentNullException("ISpells", "Required by proto specification.");
            stream.WriteByte(218); stream.WriteByte(2); //43
            var ISpells_tail_pos = stream.Position;
            stream.WriteByte(0); //length prefix placeholder
            SerializableEquippedItemBag.Serialize(stream, instance.ISpells);
            var ISpells_head_pos = stream.Position;
            // Writing the length prefix with padding, handles when length prefix > 1 byte.
            uint ISpells_length = (uint)(ISpells_head_pos - ISpells_tail_pos - 1);
            if(ISpells_length < 128)
            {
                stream.Position = ISpells_tail_pos;
                stream.WriteByte((byte)ISpells_length);
                stream.Position = ISpells_head_pos;
            }
            else
            {
                stream.Position = ISpells_tail_pos;
                ProtocolParser.WriteUInt32(stream, ISpells_length);
                SerializableEquippedItemBag.Serialize(stream, instance.ISpells);
            }
            if(instance.ILoot == null)
                throw new ArgumentNullException("ILoot", "Required by proto specification.");
            // Field 44: (44 << 3) | 2 = 354. 354 - 256 = 98, plus 128 gives 226, and 354 >> 7 = 2.
            stream.WriteByte(226); stream.WriteByte(2); //44
            var ILoot_tail_pos = stream.Position;
            stream.WriteByte(0); //length prefix placeholder
            SerializableEquippedItemBag.Serialize(stream, instance.ILoot);
            var ILoot_head_pos = stream.Position;
            // Writing the length prefix with padding, handles when length prefix > 1 byte.
            uint ILoot_length = (uint)(ILoot_head_pos - ILoot_tail_pos - 1);
            if(ILoot_length < 128)
            {
                stream.Position = ILoot_tail_pos;
                stream.WriteByte((byte)ILoot_length);
                stream.Position = ILoot_head_pos;
            }
            else
            {
                stream.Position = ILoot_tail_pos;
                ProtocolParser.WriteUInt32(stream, ILoot_length);
                SerializableEquippedItemBag.Serialize(stream, instance.ILoot);
            }
            // Field 48 as a varint: 48 << 3 = 384, whose low seven bits are 0, giving 128, then
            // 384 >> 7 = 3. WriteBool writes the flag even when it is false.
            stream.WriteByte(128); stream.WriteByte(3); //48
            ProtocolParser.WriteBool(stream, instance.DropWeaponsAfterDeath);
            // Buffs is a repeated field. Each element gets its own key and its own length prefix,
            // and no count is written. A null list writes nothing, and so does an empty one.
            if(instance.IBuffs != null)
            {
                foreach(ISerializableBuff i in instance.IBuffs)
                {
                    // Field 50: (50 << 3) | 2 = 402. 402 - 384 = 18, plus 128 gives 146, and 402
                    // >> 7 = 3.
                    stream.WriteByte(146); stream.WriteByte(3); //50
                    // The slot variables are declared inside the loop, so each buff gets its own
                    // placeholder, patched before the next buff starts.
                    var IBuffs_tail_pos = stream.Position;
                    stream.WriteByte(0); //length prefix placeholder
                    SerializableBuff.Serialize(stream, i);
                    var IBuffs_head_pos = stream.Position;
                    // Writing the length prefix with padding, handles when length prefix > 1 byte.
                    uint IBuffs_length = (uint)(IBuffs_head_pos - IBuffs_tail_pos - 1);
                    if(IBuffs_length < 128)
                    {
                        stream.Position = IBuffs_tail_pos;
                        stream.WriteByte((byte)IBuffs_length);
                        stream.Position = IBuffs_head_pos;
                    }
                    else
                    {
                        stream.Position = IBuffs_tail_pos;
                        ProtocolParser.WriteUInt32(stream, IBuffs_length);
                        SerializableBuff.Serialize(stream, i);
                    }
                }
            }
            // MonsterState is optional. When it is null, field 60 is left out, and a reader's
            // existing MonsterState stays as it was.
            if(instance.IMonsterState != null)
            {
                // Field 60: (60 << 3) | 2 = 482. 482 - 384 = 98, plus 128 gives 226, and 482 >> 7
                // = 3.
                stream.WriteByte(226); stream.WriteByte(3); //60
                var IMonsterState_tail_pos = stream.Position;
                stream.WriteByte(0); //length prefix placeholder
                SerializableMonsterState.Serialize(stream, instance.IMonsterState);
                var IMonsterState_head_pos = stream.Position;
                // Writing the length prefix with padding, handles when length prefix > 1 byte.
                uint IMonsterState_length = (uint)(IMonsterState_head_pos - IMonsterState_tail_pos - 1);
                if(IMonsterState_length < 128)
                {
                    stream.Position = IMonsterState_tail_pos;
                    stream.WriteByte((byte)IMonsterState_length);
                    stream.Position = IMonsterState_head_pos;
                }
                else
                {
                    stream.Position = IMonsterState_tail_pos;
                    ProtocolParser.WriteUInt32(stream, IMonsterState_length);
                    SerializableMonsterState.Serialize(stream, instance.IMonsterState);
                }
            }
            // Field 70: 70 << 3 = 560. 560 - 512 = 48, plus 128 gives 176, and 560 >> 7 = 4.
            stream.WriteByte(176); stream.WriteByte(4); //70
            ProtocolParser.WriteUInt64(stream, (ulong)instance.CompletedTutorials);
            stream.WriteByte(184); stream.WriteByte(4); //71
            ProtocolParser.WriteUInt64(stream, (ulong)instance.HoldToMoveTutorialCounter);
            // Each name is written as a separate field-80 entry, in list order. A null list writes
            // none, and the reader appends them in the same order.
            if(instance.IActorsKilled != null)
            {
                foreach(string i in instance.IActorsKilled)
                {
                    // Field 80: (80 << 3) | 2 = 642. 642 - 640 = 2, plus 128 gives 130, and 642 >>
                    // 7 = 5.
                    stream.WriteByte(130); stream.WriteByte(5); //80
                    ProtocolParser.WriteStringX(stream, i);
                }
            }
            stream.WriteByte(136); stream.WriteByte(5); //81
            ProtocolParser.WriteUInt64(stream, (ulong)instance.GoldCollected);
            // The three timestamps are longs. The ulong cast keeps all 64 bits, so any value
            // round-trips through the (long) cast on reading.
            stream.WriteByte(208); stream.WriteByte(5); //90
            ProtocolParser.WriteUInt64(stream, (ulong)instance.LastActionPerformedAt);
            stream.WriteByte(216); stream.WriteByte(5); //91
            ProtocolParser.WriteUInt64(stream, (ulong)instance.CampingStartedAt);
            stream.WriteByte(224); stream.WriteByte(5); //92
            ProtocolParser.WriteUInt64(stream, (ulong)instance.LastEnergyReplenishedAt);
            stream.WriteByte(232); stream.WriteByte(5); //93
            ProtocolParser.WriteUInt64(stream, (ulong)instance.RefillCount);
            stream.WriteByte(240); stream.WriteByte(5); //94
            ProtocolParser.WriteUInt64(stream, (ulong)instance.TotalRefillCount);
            stream.WriteByte(160); stream.WriteByte(6); //100
            ProtocolParser.WriteUInt64(stream, (ulong)instance.NextReviveCost);
            stream.WriteByte(168); stream.WriteByte(6); //101
            ProtocolParser.WriteUInt64(stream, (ulong)instance.ReviveCount);
            // Field 110: 110 << 3 = 880. 880 - 768 = 112, plus 128 gives 240, and 880 >> 7 = 6.
            stream.WriteByte(240); stream.WriteByte(6); //110
            ProtocolParser.WriteUInt64(stream, (ulong)instance.Gems);
            // Field 120: 120 << 3 = 960. 960 - 896 = 64, plus 128 gives 192, and 960 >> 7 = 7.
            stream.WriteByte(192); stream.WriteByte(7); //120
            ProtocolParser.WriteUInt64(stream, (ulong)instance.TicksSinceDamagedByPoison);
            // Field 130: 130 << 3 = 1040. 1040 - 1024 = 16, plus 128 gives 144, and 1040 >> 7 = 8.
            // No end marker follows, so a reader needs the end of the stream or a length to know
            // where the message stops.
            stream.WriteByte(144); stream.WriteByte(8); //130
            ProtocolParser.WriteBool(stream, instance.HasChest);
        }
        /// <summary>
        /// Required by Serialize. Deserialize sets it from field 1 and leaves it unchanged when the
        /// field is absent.
        /// </summary>
        public string Id
        {
            get;
            set;
        }

        /// <summary>
        /// Backing object for field 2. When it is already set, Deserialize merges into it instead
        /// of replacing it, so a reused instance keeps the same object reference.
        /// </summary>
        public SerializablePosition Position
        {
            get;
            set;
        }

        /// <summary>
        /// Interface view read by Serialize. It is null whenever Position is null, which makes
        /// Serialize throw.
        /// </summary>
        public ISerializablePosition IPosition
        {
            get { return Position; }
        }
        /// <summary>
        /// Field 3. It merges on read the same way Position does.
        /// </summary>
        public SerializablePosition PrevPosition
        {
            get;
            set;
        }

        public ISerializablePosition IPrevPosition
        {
            get { return PrevPosition; }
        }
        /// <summary>
        /// Field 4. It is required on write and merged into on read when already set.
        /// </summary>
        public SerializableShape Shape
        {
            get;
            set;
        }

        public ISerializableShape IShape
        {
            get { return Shape; }
        }

        /// <summary>
        /// Stored as int but sent as a 64-bit varint. Negative values take ten bytes on the wire
        /// and still come back unchanged.
        /// </summary>
        public int Heading
        {
            get;
            set;
        }
        public string RaceId
        {
            get;
            set;
        }

        /// <summary>
        /// Optional. A null Name is not written, so null survives a round trip only into a fresh
        /// instance.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// The only property Deserialize resets before reading. Every Deserialize entry point sets
        /// it to HeroSkill.none first, so a message without field 15 yields none even on a reused
        /// instance.
        /// </summary>
        public HeroSkill Skill
        {
            get;
            set;
        }
        /// <summary>
        /// Level and the other int stats are read as an (int) cast of a 64-bit varint. In the
        /// default unchecked context a value beyond int range keeps only its low 32 bits, so
        /// 4294967297 reads back as 1.
        /// </summary>
        public int Level
        {
            get;
            set;
        }

        public int XP
        {
            get;
            set;
        }

        public int Gold
        {
            get;
            set;
        }

        public int HP
        {
            get;
            set;
        }

        public int Energy
        {
            get;
            set;
        }

        public int RangedAmmo
        {
            get;
            set;
        }

        public int MaxHP
        {
            get;
            set;
        }

        public int MaxEnergy
        {
            get;
            set;
        }

        public int Strength
        {
            get;
            set;
        }

        public int Agility
        {
            get;
            set;
        }

        public int Brains
        {
            get;
            set;
        }

        public int SpellCooldown
        {
            get;
            set;
        }

        public int SpellCooldownMax
        {
            get;
            set;
        }

        /// <summary>
        /// Required on write, like Clothing, Items, Spells and Loot. All five share
        /// SerializableEquippedItemBag and are merged into on read when already set.
        /// </summary>
        public SerializableEquippedItemBag Weapons
        {
            get;
            set;
        }

        public ISerializableEquippedItemBag IWeapons
        {
            get { return Weapons; }
        }
        public SerializableEquippedItemBag Clothing
        {
            get;
            set;
        }

        public ISerializableEquippedItemBag IClothing
        {
            get { return Clothing; }
        }
        public SerializableEquippedItemBag Items
        {
            get;
            set;
        }

        public ISerializableEquippedItemBag IItems
        {
            get { return Items; }
        }
        public SerializableEquippedItemBag Spells
        {
            get;
            set;
        }

        public ISerializableEquippedItemBag ISpells
        {
            get { return Spells; }
        }
        public SerializableEquippedItemBag Loot
        {
            get;
            set;
        }

        public ISerializableEquippedItemBag ILoot
        {
            get { return Loot; }
        }

        /// <summary>
        /// Written on every Serialize call, so a false value is sent explicitly rather than left
        /// out.
        /// </summary>
        public bool DropWeaponsAfterDeath
        {
            get;
            set;
        }

        /// <summary>
        /// Deserialize creates this list when it is null and then only appends. Reading into an
        /// instance that already has buffs therefore adds to them instead of replacing them.
        /// </summary>
        public List<SerializableBuff> Buffs
        {
            get;
            set;
        }

        // The `.ToArray()` prevents odd errors when nothing is in the colleciton
        public System.Collections.Generic.IEnumerable<ISerializableBuff> IBuffs { get { return Buffs == null ? null : Buffs.ToArray(); } }

        /// <summary>
        /// Optional nested state. It stays null after reading a message that lacks field 60, unless
        /// it was already set.
        /// </summary>
        public SerializableMonsterState MonsterState
        {
            get;
            set;
        }

        public ISerializableMonsterState IMonsterState
        {
            get { return MonsterState; }
        }

        public int CompletedTutorials
        {
            get;
            set;
        }

        public int HoldToMoveTutorialCounter
        {
            get;
            set;
        }

        /// <summary>
        /// Like Buffs, this list is created when missing and appended to on each read, never
        /// cleared, so names from several reads accumulate.
        /// </summary>
        public List<string> ActorsKilled
        {
            get;
            set;
        }

        /// <summary>
        /// Gives an array copy of ActorsKilled, like IBuffs, or null when it is unset.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> IActorsKilled { get { return ActorsKilled == null ? null : ActorsKilled.ToArray(); } }

        public int GoldCollected
        {
            get;
            set;
        }

        /// <summary>
        /// A 64-bit value. Unlike the int fields, it loses nothing in the cast from the varint.
        /// </summary>
        public long LastActionPerformedAt
        {
            get;
            set;
        }

        public long CampingStartedAt
        {
            get;
            set;
        }

        public long LastEnergyReplenishedAt
        {
            get;
            set;
        }

        public int RefillCount
        {
            get;
            set;
        }

        public int TotalRefillCount
        {
            get;
            set;
        }

        public int NextReviveCost
        {
            get;
            set;
        }

        public int ReviveCount
        {
            get;
            set;
        }

        public int Gems
        {
            get;
            set;
        }

        public int TicksSinceDamagedByPoison
        {
            get;
            set;
        }

        /// <summary>
        /// The highest field number in the message and the last one Serialize writes.
        /// </summary>
        public bool HasChest
        {
            get;
            set;
        }

        /// <summary>
        /// Reads from the current position to the end of the stream and looks for no length prefix,
        /// so the stream should hold exactly one actor.
        /// </summary>
        public static SerializableActor Deserialize(Stream stream)
        {
            SerializableActor instance = new SerializableActor();
            Deserialize(stream, instance);
            return instance;
        }

        /// <summary>
        /// Expects a varint byte count before the message, the same layout Serialize produces for
        /// the nested messages it writes. It stops at that count and leaves the rest of the stream
        /// unread.
        /// </summary>
        public static SerializableActor DeserializeLengthDelimited(Stream stream)
        {
            SerializableActor instance = new SerializableActor();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }

        /// <summary>
        /// For when the caller already knows the message size. The length counts bytes from the
        /// current position, and no prefix is read.
        /// </summary>
        public static SerializableActor DeserializeLength(Stream stream, int length)
        {
            SerializableActor instance = new SerializableActor();
            DeserializeLength(stream, length, instance);
            return instance;
        }

        /// <summary>
        /// Wraps the buffer in a MemoryStream that is disposed after reading. The whole buffer is
        /// taken as one message.
        /// </summary>
        public static SerializableActor Deserialize(byte[] buffer)
        {
            SerializableActor instance = new SerializableActor();
            using(var ms = new MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Merges the buffer into an existing instance and returns that same object, following the
        /// merge and append rules of the stream overload.
        /// </summary>
        public static SerializableActor Deserialize(byte[] buffer, SerializableActor instance)
        {
            using(var ms = new MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Reads one key byte per loop. Bytes that exactly match a key Serialize writes for fields
        /// 1 to 15 are handled at once. Any other byte is decoded into a full key and dispatched by
        /// field number, and fields this type does not know are skipped, so a message with extra
        /// fields still reads.
        /// </summary>
        public static SerializableActor Deserialize(Stream stream, SerializableActor instance)
        {
            // Only Skill is reset. Every other scalar keeps its old value on a reused instance
            // when its field is absent from the message.
            instance.Skill = HeroSkill.none;
            // The two repeated-field lists are created only when missing, so later Add calls never
            // hit null. They are not cleared.
            if(instance.Buffs == null)
                instance.Buffs = new List<SerializableBuff>();
            if(instance.ActorsKilled == null)
                instance.ActorsKilled = new List<string>();
            while(true)
            {
                // -1 means the stream has ended. With no length limit, running out between fields
                // is how this overload finishes.
                int keyByte = stream.ReadByte();
                if(keyByte == -1)
                    break;
                // Handles each one-byte key whose field and wire type match what Serialize writes:
                // a match reads the value and continues the loop. Any other byte falls through to
                // the full key decode below. For example, 45 is field 5 with wire type 5; it
                // misses here and is skipped by the default branch of the second switch.
                switch(keyByte)
                {
                    case 10:
                        instance.Id = ProtocolParser.ReadString(stream);
                        continue;
                    // If Position already exists it is filled in place. The nested call reads its
                    // own length prefix and stops at its end.
                    case 18:
                        if(instance.Position == null)
                            instance.Position = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
                        else
                            global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.Position);
                        continue;
                    case 26:
                        if(instance.PrevPosition == null)
                            instance.PrevPosition = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
                        else
                            global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.PrevPosition);
                        continue;
                    case 34:
                        if(instance.Shape == null)
                            instance.Shape = global::MivaNia.Messages.SerializableShape.DeserializeLengthDelimited(stream);
                        else
                            global::MivaNia.Messages.SerializableShape.DeserializeLengthDelimited(stream, instance.Shape);
                        continue;
                    case 40:
                        // The (int) cast turns a ten-byte sign-extended varint back into the
                        // negative heading it came from.
                        instance.Heading = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 82:
                        instance.RaceId = ProtocolParser.ReadString(stream);
                        continue;
                    case 90:
                        instance.Name = ProtocolParser.ReadString(stream);
                        continue;
                    case 120:
                        // The number is cast to HeroSkill without a range check, so a value with
                        // no named member is stored as it is.
                        instance.Skill = (HeroSkill)ProtocolParser.ReadUInt64(stream);
                        continue;
                }

                // ReadKey treats keyByte as the first byte of a varint key and reads any
                // continuation bytes. For example, byte 160 followed by 1 decodes to field 20,
                // wire type varint.
                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                switch(key.Field)
                {
                    // Field number 0 is not valid in protobuf, so seeing it means the reader is
                    // not at a key boundary or the data is corrupt.
                    case 0:
                        throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                    // Level is accepted only as a varint, the form Serialize writes under key
                    // bytes 160 and 1.
                    case LevelFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.Level = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case XPFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.XP = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case GoldFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.Gold = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case HPFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.HP = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case EnergyFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.Energy = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case RangedAmmoFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.RangedAmmo = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case MaxHPFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.MaxHP = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case MaxEnergyFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.MaxEnergy = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case StrengthFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.Strength = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case AgilityFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.Agility = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case BrainsFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.Brains = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case SpellCooldownFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.SpellCooldown = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case SpellCooldownMaxFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.SpellCooldownMax = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    // The bags are merged into when already present, so a reused instance keeps
                    // its bag objects and the nested reader updates them.
                    case WeaponsFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        if(instance.Weapons == null)
                            instance.Weapons = SerializableEquippedItemBag.DeserializeLengthDelimited(stream);
                        else
                            SerializableEquippedItemBag.DeserializeLengthDelimited(stream, instance.Weapons);
                        continue;
                    case ClothingFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        if(instance.Clothing == null)
                            instance.Clothing = SerializableEquippedItemBag.DeserializeLengthDelimited(stream);
                        else
                            SerializableEquippedItemBag.DeserializeLengthDelimited(stream, instance.Clothing);
                        continue;
                    case ItemsFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        if(instance.Items == null)
                            instance.Items = SerializableEquippedItemBag.DeserializeLengthDelimited(stream);
                        else
                            SerializableEquippedItemBag.DeserializeLengthDelimited(stream, instance.Items);
                        continue;
                    case SpellsFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        if(instance.Spells == null)
                            instance.Spells = SerializableEquippedItemBag.DeserializeLengthDelimited(stream);
                        else
                            SerializableEquippedItemBag.DeserializeLengthDelimited(stream, instance.Spells);
                        continue;
                    case LootFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        if(instance.Loot == null)
                            instance.Loot = SerializableEquippedItemBag.DeserializeLengthDelimited(stream);
                        else
                            SerializableEquippedItemBag.DeserializeLengthDelimited(stream, instance.Loot);
                        continue;
                    // Read as a varint; ReadBool turns it back into the flag Serialize wrote.
                    case DropWeaponsAfterDeathFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.DropWeaponsAfterDeath = ProtocolParser.ReadBool(stream);
                        continue;
                    // Each field-50 entry adds one new buff. Duplicates are kept in the order they
                    // appear, and nothing is merged, unlike the single nested messages.
                    case BuffsFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        instance.Buffs.Add(global::MivaNia.Messages.SerializableBuff.DeserializeLengthDelimited(stream));
                        continue;
                    // Merges into an existing MonsterState in the same way as the bags.
                    case MonsterStateFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        if(instance.MonsterState == null)
                            instance.MonsterState = global::MivaNia.Messages.SerializableMonsterState.DeserializeLengthDelimited(stream);
                        else
                            global::MivaNia.Messages.SerializableMonsterState.DeserializeLengthDelimited(stream, instance.MonsterState);
                        continue;
                    case CompletedTutorialsFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.CompletedTutorials = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case HoldToMoveTutorialCounterFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.HoldToMoveTutorialCounter = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    // Each field-80 entry appends one string. An empty list written by Serialize
                    // produces no entries, so the list stays as it was before reading.
                    case ActorsKilledFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        instance.ActorsKilled.Add(ProtocolParser.ReadString(stream));
                        continue;
                    case GoldCollectedFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.GoldCollected = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    // The 64-bit timestamps are read whole through the (long) cast.
                    case LastActionPerformedAtFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.LastActionPerformedAt = (long)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case CampingStartedAtFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.CampingStartedAt = (long)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case LastEnergyReplenishedAtFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.LastEnergyReplenishedAt = (long)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case RefillCountFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.RefillCount = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case TotalRefillCountFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.TotalRefillCount = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case NextReviveCostFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.NextReviveCost = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case ReviveCountFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.ReviveCount = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case GemsFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.Gems = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case TicksSinceDamagedByPoisonFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.TicksSinceDamagedByPoison = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    // The last known field, read as a varint flag.
                    case HasChestFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.HasChest = ProtocolParser.ReadBool(stream);
                        continue;
                    // Unknown field numbers, and fields 1 to 15 seen with a wire type other than
                    // the one Serialize uses, are skipped according to their wire type. The loop
                    // then goes on with the next key.
                    default:
                        ProtocolParser.SkipKey(stream, key);
                        break;
                }
            }
            // Returns the same instance it was given, so callers can chain or ignore the result.
            return instance;
        }

        /// <summary>
        /// Field handling matches the unbounded reader, but this one first reads a varint byte
        /// count and stops exactly at the end of that many bytes. The stream is left right after
        /// this message, so a caller can keep reading what follows.
        /// </summary>
        public static SerializableActor DeserializeLengthDelimited(Stream stream, SerializableActor instance)
        {
            // Same resets as the unbounded reader: Skill goes back to none and missing lists are
            // created before any field is read.
            instance.Skill = HeroSkill.none;
            if(instance.Buffs == null)
                instance.Buffs = new List<SerializableBuff>();
            if(instance.ActorsKilled == null)
                instance.ActorsKilled = new List<string>();
            // The length has to be read before Position is taken, because reading the prefix moves
            // the position. The limit is then an absolute stream position. Example: a prefix of 30
            // that leaves Position at 100 makes reading stop at 130.
            long limit = ProtocolParser.ReadUInt32(stream);
            limit += stream.Position;
            while(true)
            {
                // Checked before every key. Landing exactly on the limit ends the message; being
                // past it means the last field ran over the boundary, reported as
                // InvalidOperationException.
                if(stream.Position >= limit)
                {
                    if(stream.Position == limit)
                        break;
                    else
                        throw new InvalidOperationException("Read past max limit");
                }
                int keyByte = stream.ReadByte();
                // Unlike the unbounded reader, running out of stream before the limit throws here,
                // since the prefix promised more bytes.
                if(keyByte == -1)
                    throw new EndOfStreamException();
                // The same one-byte dispatch as in the unbounded reader. The two copies have to
                // match the key bytes Serialize writes.
                switch(keyByte)
                {
                    case 10:
                        instance.Id = ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        if(instance.Position == null)
                            instance.Position = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
                        else
                            global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.Position);
                        continue;
                    case 26:
                        if(instance.PrevPosition == null)
                            instance.PrevPosition = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
                        else
                            global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.PrevPosition);
                        continue;
                    case 34:
                        if(instance.Shape == null)
                            instance.Shape = global::MivaNia.Messages.SerializableShape.DeserializeLengthDelimited(stream);
                        else
                            global::MivaNia.Messages.SerializableShape.DeserializeLengthDelimited(stream, instance.Shape);
                        continue;
                    case 40:
                        instance.Heading = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 82:
                        instance.RaceId = ProtocolParser.ReadString(stream);
                        continue;
                    case 90:
                        instance.Name = ProtocolParser.ReadString(stream);
                        continue;
                    case 120:
                        instance.Skill = (HeroSkill)ProtocolParser.ReadUInt64(stream);
                        continue;
                }

                // Multi-byte keys and one-byte keys not matched above are decoded here. Nested
                // readers called from this loop read their own prefixes, so the position can only
                // pass the limit if the data is inconsistent.
                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                switch(key.Field)
                {
                    case 0:
                        throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                    case LevelFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.Level = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case XPFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.XP = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case GoldFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.Gold = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case HPFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.HP = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case EnergyFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.Energy = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case RangedAmmoFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.RangedAmmo = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case MaxHPFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.MaxHP = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case MaxEnergyFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.MaxEnergy = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case StrengthFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.Strength = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case AgilityFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.Agility = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case BrainsFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.Brains = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case SpellCooldownFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.SpellCooldown = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case SpellCooldownMaxFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.SpellCooldownMax = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case WeaponsFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        if(instance.Weapons == null)
                            instance.Weapons = SerializableEquippedItemBag.DeserializeLengthDelimited(stream);
                        else
                            SerializableEquippedItemBag.DeserializeLengthDelimited(stream, instance.Weapons);
                        continue;
                    case ClothingFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        if(instance.Clothing == null)
                            instance.Clothing = SerializableEquippedItemBag.DeserializeLengthDelimited(stream);
                        else
                            SerializableEquippedItemBag.DeserializeLengthDelimited(stream, instance.Clothing);
                        continue;
                    case ItemsFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        if(instance.Items == null)
                            instance.Items = SerializableEquippedItemBag.DeserializeLengthDelimited(stream);
                        else
                            SerializableEquippedItemBag.DeserializeLengthDelimited(stream, instance.Items);
                        continue;
                    case SpellsFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        if(instance.Spells == null)
                            instance.Spells = SerializableEquippedItemBag.DeserializeLengthDelimited(stream);
                        else
                            SerializableEquippedItemBag.DeserializeLengthDelimited(stream, instance.Spells);
                        continue;
                    case LootFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        if(instance.Loot == null)
                            instance.Loot = SerializableEquippedItemBag.DeserializeLengthDelimited(stream);
                        else
                            SerializableEquippedItemBag.DeserializeLengthDelimited(stream, instance.Loot);
                        continue;
                    case DropWeaponsAfterDeathFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.DropWeaponsAfterDeath = ProtocolParser.ReadBool(stream);
                        continue;
                    // Buffs are appended one per entry, exactly as in the unbounded reader.
                    case BuffsFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        instance.Buffs.Add(global::MivaNia.Messages.SerializableBuff.DeserializeLengthDelimited(stream));
                        continue;
                    case MonsterStateFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        if(instance.MonsterState == null)
                            instance.MonsterState = global::MivaNia.Messages.SerializableMonsterState.DeserializeLengthDelimited(stream);
                        else
                            global::MivaNia.Messages.SerializableMonsterState.DeserializeLengthDelimited(stream, instance.MonsterState);
                        continue;
                    case CompletedTutorialsFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.CompletedTutorials = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case HoldToMoveTutorialCounterFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.HoldToMoveTutorialCounter = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    // Names are appended in stream order to the list created or kept at the top of
                    // the method.
                    case ActorsKilledFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        instance.ActorsKilled.Add(ProtocolParser.ReadString(stream));
                        continue;
                    case GoldCollectedFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.GoldCollected = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case LastActionPerformedAtFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.LastActionPerformedAt = (long)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case CampingStartedAtFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.CampingStartedAt = (long)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case LastEnergyReplenishedAtFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.LastEnergyReplenishedAt = (long)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case RefillCountFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.RefillCount = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case TotalRefillCountFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.TotalRefillCount = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case NextReviveCostFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.NextReviveCost = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case ReviveCountFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.ReviveCount = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case GemsFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.Gems = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case TicksSinceDamagedByPoisonFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.TicksSinceDamagedByPoison = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case HasChestFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.HasChest = ProtocolParser.ReadBool(stream);
                        continue;
                    default:
                        ProtocolParser.SkipKey(stream, key);
                        break;
                }
            }
            // Returns the caller's instance, with the stream positioned at the limit.
            return instance;
        }

        /// <summary>
        /// Bounded like DeserializeLengthDelimited, but the byte count comes from the caller
        /// instead of a prefix in the stream.
        /// </summary>
        public static SerializableActor DeserializeLength(Stream stream, int length, SerializableActor instance)
        {
            // Applies the same resets as the other readers before the limit is set.
            instance.Skill = HeroSkill.none;
            if(instance.Buffs == null)
                instance.Buffs = new List<SerializableBuff>();
            if(instance.ActorsKilled == null)
                instance.ActorsKilled = new List<string>();
            // Example: Position 0 with length 50 gives limit 50. A length of 0 ends at once, with
            // only the Skill reset and the list creation applied.
            long limit = stream.Position + length;
            while(true)
            {
                // Reaching the limit exactly stops the loop. Overshooting it throws, as in the
                // prefixed reader.
                if(stream.Position >= limit)
                {
                    if(stream.Position == limit)
                        break;
                    else
                        throw new InvalidOperationException("Read past max limit");
                }
                int keyByte = stream.ReadByte();
                // End of stream before the caller's length is used up throws EndOfStreamException.
                if(keyByte == -1)
                    throw new EndOfStreamException();
                // Same single-byte key table as the other two readers.
                switch(keyByte)
                {
                    case 10:
                        instance.Id = ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        if(instance.Position == null)
                            instance.Position = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
                        else
                            global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.Position);
                        continue;
                    case 26:
                        if(instance.PrevPosition == null)
                            instance.PrevPosition = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
                        else
                            global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.PrevPosition);
                        continue;
                    case 34:
                        if(instance.Shape == null)
                            instance.Shape = global::MivaNia.Messages.SerializableShape.DeserializeLengthDelimited(stream);
                        else
                            global::MivaNia.Messages.SerializableShape.DeserializeLengthDelimited(stream, instance.Shape);
                        continue;
                    case 40:
                        instance.Heading = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 82:
                        instance.RaceId = ProtocolParser.ReadString(stream);
                        continue;
                    case 90:
                        instance.Name = ProtocolParser.ReadString(stream);
                        continue;
                    case 120:
                        instance.Skill = (HeroSkill)ProtocolParser.ReadUInt64(stream);
                        continue;
                }

                // Full key decode for every other key, with the same field-number cases that
                // follow.
                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                switch(key.Field)
                {
                    case 0:
                        throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
                    case LevelFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.Level = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case XPFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.XP = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case GoldFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.Gold = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case HPFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.HP = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case EnergyFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.Energy = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case RangedAmmoFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.RangedAmmo = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case MaxHPFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.MaxHP = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case MaxEnergyFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.MaxEnergy = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case StrengthFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.Strength = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case AgilityFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.Agility = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case BrainsFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.Brains = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case SpellCooldownFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.SpellCooldown = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case SpellCooldownMaxFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.SpellCooldownMax = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case WeaponsFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        if(instance.Weapons == null)
                            instance.Weapons = SerializableEquippedItemBag.DeserializeLengthDelimited(stream);
                        else
                            SerializableEquippedItemBag.DeserializeLengthDelimited(stream, instance.Weapons);
                        continue;
                    case ClothingFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        if(instance.Clothing == null)
                            instance.Clothing = SerializableEquippedItemBag.DeserializeLengthDelimited(stream);
                        else
                            SerializableEquippedItemBag.DeserializeLengthDelimited(stream, instance.Clothing);
                        continue;
                    case ItemsFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        if(instance.Items == null)
                            instance.Items = SerializableEquippedItemBag.DeserializeLengthDelimited(stream);
                        else
                            SerializableEquippedItemBag.DeserializeLengthDelimited(stream, instance.Items);
                        continue;
                    case SpellsFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        if(instance.Spells == null)
                            instance.Spells = SerializableEquippedItemBag.DeserializeLengthDelimited(stream);
                        else
                            SerializableEquippedItemBag.DeserializeLengthDelimited(stream, instance.Spells);
                        continue;
                    case LootFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        if(instance.Loot == null)
                            instance.Loot = SerializableEquippedItemBag.DeserializeLengthDelimited(stream);
                        else
                            SerializableEquippedItemBag.DeserializeLengthDelimited(stream, instance.Loot);
                        continue;
                    case DropWeaponsAfterDeathFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.DropWeaponsAfterDeath = ProtocolParser.ReadBool(stream);
                        continue;
                    // Each entry appends a new buff, and existing buffs on the instance are kept.
                    case BuffsFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        instance.Buffs.Add(global::MivaNia.Messages.SerializableBuff.DeserializeLengthDelimited(stream));
                        continue;
                    case MonsterStateFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        if(instance.MonsterState == null)
                            instance.MonsterState = global::MivaNia.Messages.SerializableMonsterState.DeserializeLengthDelimited(stream);
                        else
                            global::MivaNia.Messages.SerializableMonsterState.DeserializeLengthDelimited(stream, instance.MonsterState);
                        continue;
                    case CompletedTutorialsFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.CompletedTutorials = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case HoldToMoveTutorialCounterFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.HoldToMoveTutorialCounter = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case ActorsKilledFieldID:
                        if(key.WireType != Wire.LengthDelimited)
                            break;
                        instance.ActorsKilled.Add(ProtocolParser.ReadString(stream));
                        continue;
                    case GoldCollectedFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.GoldCollected = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case LastActionPerformedAtFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.LastActionPerformedAt = (long)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case CampingStartedAtFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.CampingStartedAt = (long)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case LastEnergyReplenishedAtFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.LastEnergyReplenishedAt = (long)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case RefillCountFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.RefillCount = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case TotalRefillCountFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.TotalRefillCount = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case NextReviveCostFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.NextReviveCost = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case ReviveCountFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.ReviveCount = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case GemsFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.Gems = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case TicksSinceDamagedByPoisonFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.TicksSinceDamagedByPoison = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case HasChestFieldID:
                        if(key.WireType != Wire.Varint)
                            break;
                        instance.HasChest = ProtocolParser.ReadBool(stream);
                        continue;
                    default:
                        // Skips the unknown field by its wire type, then the loop checks the limit
                        // again.
                        ProtocolParser.SkipKey(stream, key);
                        break;
                }
            }
            // Returns the caller's instance, with the stream positioned at the limit.
            return instance;
        }
    }
}
