/*
 * Encodes and decodes a client-to-server dungeon-exit report in the protocol buffers wire format,
 * using the SilentOrbit ProtocolParser helpers. Serialize writes the fields in ascending field
 * order. Each field is a precomputed key byte, or two bytes for field numbers 16 and up, followed
 * by its value. Each equipped item and soul counter is nested as a length-prefixed submessage. The
 * byte-array overloads and the overloads that take no instance delegate to three instance readers.
 * Those readers share one key-dispatch loop and differ only in where they stop: end of stream, a
 * length prefix read from the stream, or a length given by the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
	/// <summary>
	/// Holds one exit report. Each property has a matching FieldID constant giving its protocol
	/// buffers field number, and no property uses field number 11, so killed_by sits at 12.
	/// </summary>
	[Serializable]
	public class C2S_ExitDungeon : IC2S_ExitDungeon
	{
		public C2S_ExitDungeon()
		{
		}
		
		public int area { get; set; }
		
		public const int areaFieldID = 1;
		
		public int dungeon { get; set; }
		
		public const int dungeonFieldID = 2;
		
		public int stage { get; set; }
		
		public const int stageFieldID = 3;
		
		public bool survived { get; set; }
		
		public const int survivedFieldID = 4;
		
		public string hero { get; set; }
		
		public const int heroFieldID = 5;
		
		public int xp { get; set; }
		
		public const int xpFieldID = 6;
		
		public int gold { get; set; }
		
		public const int goldFieldID = 7;
		
		/// <summary>
		/// Null is accepted by Serialize and sends no items; an empty list sends nothing either, so
		/// the two look the same to a reader.
		/// </summary>
		public List<EquippedItemConfig> equipped_items { get; set; }
		
		/// <summary>
		/// Hands the interface a new array made by ToArray rather than the list itself, or null
		/// when the list is null, which Serialize treats as no items.
		/// </summary>
		public IEnumerable<IEquippedItemConfig> Iequipped_items{ get { return equipped_items == null ? null : equipped_items.ToArray(); } }
		
		public const int equipped_itemsFieldID = 8;
		
		public int completed_tutorials { get; set; }
		
		public const int completed_tutorialsFieldID = 9;
		
		public string death_reason { get; set; }
		
		public const int death_reasonFieldID = 10;
		
		public string killed_by { get; set; }
		
		public const int killed_byFieldID = 12;
		
		public int gems { get; set; }
		
		public const int gemsFieldID = 13;
		
		public int completion_percentage { get; set; }
		
		public const int completion_percentageFieldID = 14;
		
		public int energy { get; set; }
		
		public const int energyFieldID = 15;
		
		public List<SoulCounter> soul_counters { get; set; }
		
		/// <summary>
		/// Same array-or-null view as Iequipped_items, read by Serialize when writing field 16.
		/// </summary>
		public IEnumerable<ISoulCounter> Isoul_counters{ get { return soul_counters == null ? null : soul_counters.ToArray(); } }
		
		public const int soul_countersFieldID = 16;
		
		public bool has_chest { get; set; }
		
		public const int has_chestFieldID = 17;
		
		public int crowns { get; set; }
		
		public const int crownsFieldID = 18;
		
		public int revives_used { get; set; }
		
		public const int revives_usedFieldID = 19;
		
		public int refills_used { get; set; }
		
		public const int refills_usedFieldID = 20;
		
		
		/// <summary>
		/// Writes every scalar field unconditionally, including zeros and false, while null strings
		/// and null lists are left out. Each key byte is the field number shifted left three bits
		/// plus the wire type, e.g. hero is (5 &lt;&lt; 3) | 2 = 42 and xp is (6 &lt;&lt; 3) | 0 =
		/// 48. The stream must support seeking, because nested items are back-patched through
		/// stream.Position.
		/// </summary>
		public static void Serialize(Stream stream, IC2S_ExitDungeon instance)
		{
			stream.WriteByte(8);
			// Ints go out as varints through a cast to ulong, so a negative value such as -1
			// sign-extends to 0xFFFFFFFFFFFFFFFF and takes ten bytes; the (int) cast on read
			// truncates it back to -1.
			ProtocolParser.WriteUInt64(stream, (ulong)instance.area);
			// The constant's value 16 is also the key byte for field 2 as a varint, (2 << 3) | 0 =
			// 16, which is what case 16 in the readers expects for dungeon.
			stream.WriteByte(soul_countersFieldID);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.dungeon);
			stream.WriteByte(24);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.stage);
			stream.WriteByte(32);
			ProtocolParser.WriteBool(stream, instance.survived);
			if(instance.hero != null)
			{
				stream.WriteByte(42);
				ProtocolParser.WriteStringX(stream, instance.hero);
			}
			stream.WriteByte(48);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.xp);
			stream.WriteByte(56);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.gold);
			if(instance.Iequipped_items != null)
			{
				foreach(IEquippedItemConfig equipped_itemsItem in instance.Iequipped_items)
				{
					stream.WriteByte(66);
					// Remembers where the one-byte length placeholder goes, so it can be
					// overwritten once the item's size is known.
					long length_equipped_itemsItem = stream.Position;
					stream.WriteByte(0); //Jump past length bytes by making the stream seek back from the initial position
					EquippedItemConfig.Serialize(stream, equipped_itemsItem);
					long headerLength_equipped_itemsItem = stream.Position;
					// The size is the number of bytes the item wrote after the placeholder; e.g.
					// placeholder at position 20 and stream end at 31 gives 31 - 20 - 1 = 10.
					uint size_equipped_itemsItem = (uint)(headerLength_equipped_itemsItem - length_equipped_itemsItem - 1);
					// A varint below 128 fits in the single reserved byte, so it is patched in
					// place and the stream returns to the end of the item.
					if(size_equipped_itemsItem < 128)
					{
						stream.Position = length_equipped_itemsItem;
						stream.WriteByte((byte)size_equipped_itemsItem);
						stream.Position = headerLength_equipped_itemsItem;
					}
					else // The created message is larger than intially assumed and therefore forced to plan b, which is copying the content (slower!), because the length byte could not be set.
					{
						// A size of 128 or more needs two or more varint bytes, e.g. 300 becomes
						// 0xAC 0x02. So the length is rewritten starting at the placeholder and
						// the item is serialized again right after it, overwriting the first copy,
						// which now starts too early.
						stream.Position = length_equipped_itemsItem;
						ProtocolParser.WriteUInt32(stream, size_equipped_itemsItem);
						EquippedItemConfig.Serialize(stream, equipped_itemsItem);
					}
				}
			}
			stream.WriteByte(72);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.completed_tutorials);
			if(instance.death_reason != null)
			{
				stream.WriteByte(82);
				ProtocolParser.WriteStringX(stream, instance.death_reason);
			}
			if(instance.killed_by != null)
			{
				stream.WriteByte(98);
				ProtocolParser.WriteStringX(stream, instance.killed_by);
			}
			stream.WriteByte(104);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.gems);
			stream.WriteByte(112);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.completion_percentage);
			stream.WriteByte(120);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.energy);
			if(instance.Isoul_counters != null)
			{
				foreach(ISoulCounter soul_countersItem in instance.Isoul_counters)
				{
					// Field 16 with wire type 2 gives key 130; as a varint that is 0x82, the low
					// seven bits with the continuation bit set, then 0x01.
					stream.WriteByte(130);
					stream.WriteByte(1);
					long length_soul_countersItem = stream.Position;
					stream.WriteByte(0); //Jump past length bytes by making the stream seek back from the initial position
					SoulCounter.Serialize(stream, soul_countersItem);
					long headerLength_soul_countersItem = stream.Position;
					uint size_soul_countersItem = (uint)(headerLength_soul_countersItem - length_soul_countersItem - 1);
					if(size_soul_countersItem < 128)
					{
						stream.Position = length_soul_countersItem;
						stream.WriteByte((byte)size_soul_countersItem);
						stream.Position = headerLength_soul_countersItem;
					}
					else // The created message is larger than intially assumed and therefore forced to plan b, which is copying the content (slower!), because the length byte could not be set.
					{
						stream.Position = length_soul_countersItem;
						ProtocolParser.WriteUInt32(stream, size_soul_countersItem);
						SoulCounter.Serialize(stream, soul_countersItem);
					}
				}
			}
			// Fields 17 to 20 also need two-byte keys: has_chest is (17 << 3) | 0 = 136, sent as
			// 0x88 0x01, and crowns, revives_used and refills_used follow as 136 plus 8, 16 and
			// 24, each with second byte 1.
			stream.WriteByte(136);
			stream.WriteByte(1);
			ProtocolParser.WriteBool(stream, instance.has_chest);
			stream.WriteByte(144);
			stream.WriteByte(1);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.crowns);
			stream.WriteByte(152);
			stream.WriteByte(1);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.revives_used);
			stream.WriteByte(160);
			stream.WriteByte(1);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.refills_used);
		}
		
		/// <summary>
		/// Consumes everything from the current position to the end of the stream as one message;
		/// when more data follows, the length-bounded readers are needed instead.
		/// </summary>
		public static C2S_ExitDungeon Deserialize(Stream stream)
		{
			C2S_ExitDungeon instance = new C2S_ExitDungeon();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static C2S_ExitDungeon DeserializeLengthDelimited(Stream stream)
		{
			C2S_ExitDungeon instance = new C2S_ExitDungeon();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static C2S_ExitDungeon DeserializeLength(Stream stream, int length)
		{
			C2S_ExitDungeon instance = new C2S_ExitDungeon();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		/// <summary>
		/// Wraps the whole array, from index 0, in a MemoryStream that is disposed once decoding
		/// ends.
		/// </summary>
		public static C2S_ExitDungeon Deserialize(byte[] buffer)
		{
			C2S_ExitDungeon instance = new C2S_ExitDungeon();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Fills the given instance, so any field absent from the buffer keeps its previous value.
		/// </summary>
		public static C2S_ExitDungeon Deserialize(byte[] buffer, C2S_ExitDungeon instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Reads key bytes until ReadByte returns -1, so an empty stream leaves defaults and two
		/// empty lists. A scalar or string seen more than once keeps the last value.
		/// </summary>
		public static C2S_ExitDungeon Deserialize(Stream stream, C2S_ExitDungeon instance)
		{
			// Lists are created only when null, so decoding into a reused instance appends new
			// items to the ones already there.
			if(instance.equipped_items == null)
				instance.equipped_items = new List<EquippedItemConfig>();
			if(instance.soul_counters == null)
				instance.soul_counters = new List<SoulCounter>();
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				// Fast path on whole single-byte keys. Every key for fields 1 to 15 fits in one
				// byte, so anything unmatched here is a multi-byte key, an unlisted field or an
				// unexpected wire type.
				switch(keyByte)
				{
					case 8:
						instance.area = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.dungeon = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.stage = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.survived = ProtocolParser.ReadBool(stream);
						continue;
					case 42:
						instance.hero = ProtocolParser.ReadString(stream);
						continue;
					case 48:
						instance.xp = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 56:
						instance.gold = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 66:
						instance.equipped_items.Add(EquippedItemConfig.DeserializeLengthDelimited(stream));
						continue;
					case 72:
						instance.completed_tutorials = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 82:
						instance.death_reason = ProtocolParser.ReadString(stream);
						continue;
					case 98:
						instance.killed_by = ProtocolParser.ReadString(stream);
						continue;
					case 104:
						instance.gems = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 112:
						instance.completion_percentage = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 120:
						instance.energy = (int)ProtocolParser.ReadUInt64(stream);
						continue;
				}
				
				
				// Rebuilds the full key from the byte already read plus any continuation bytes,
				// then dispatches on the field number; fields 16 to 20 are read only when the wire
				// type is the one Serialize uses.
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				switch (key.Field)
				{
					case soul_countersFieldID:
						if(key.WireType == Wire.LengthDelimited)
							instance.soul_counters.Add(SoulCounter.DeserializeLengthDelimited(stream));
						continue;
					case has_chestFieldID:
						if(key.WireType == Wire.Varint)
							instance.has_chest = ProtocolParser.ReadBool(stream);
						continue;
					case crownsFieldID:
						if(key.WireType == Wire.Varint)
							instance.crowns = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case revives_usedFieldID:
						if(key.WireType == Wire.Varint)
							instance.revives_used = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case refills_usedFieldID:
						if(key.WireType == Wire.Varint)
							instance.refills_used = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					// Field number 0 is never valid in the format, so it is reported as corrupt
					// input rather than skipped.
					case 0:
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					default:
						// Any field without a case here, such as field 11, a field above 20, or a
						// low field with an unlisted wire type, is consumed by SkipKey so the next
						// key starts at the right byte.
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}

		
			
			return instance;
		}
		
		/// <summary>
		/// Expects a varint byte count in front of the message and stops exactly at its end; e.g. a
		/// prefix of 5 read starting at position 10 leaves the stream at 11, giving a limit of 16.
		/// </summary>
		public static C2S_ExitDungeon DeserializeLengthDelimited(Stream stream, C2S_ExitDungeon instance)
		{
			if(instance.equipped_items == null)
				instance.equipped_items = new List<EquippedItemConfig>();
			if(instance.soul_counters == null)
				instance.soul_counters = new List<SoulCounter>();
			long limit = ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// Ending exactly on the limit finishes the message; being past it means a value
				// ran over the declared size, which throws.
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						break;
					else
						throw new InvalidOperationException("Read past max limit");
				}
				//Inlining ReadKey
				int keyByte = stream.ReadByte();
				// Unlike the unbounded reader, end of stream before the limit is an error, because
				// the prefix promised more bytes.
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				switch(keyByte)
				{
					case 8:
						instance.area = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.dungeon = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.stage = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.survived = ProtocolParser.ReadBool(stream);
						continue;
					case 42:
						instance.hero = ProtocolParser.ReadString(stream);
						continue;
					case 48:
						instance.xp = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 56:
						instance.gold = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 66:
						instance.equipped_items.Add(EquippedItemConfig.DeserializeLengthDelimited(stream));
						continue;
					case 72:
						instance.completed_tutorials = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 82:
						instance.death_reason = ProtocolParser.ReadString(stream);
						continue;
					case 98:
						instance.killed_by = ProtocolParser.ReadString(stream);
						continue;
					case 104:
						instance.gems = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 112:
						instance.completion_percentage = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 120:
						instance.energy = (int)ProtocolParser.ReadUInt64(stream);
						continue;
				}
				
				
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				switch (key.Field)
				{
					case soul_countersFieldID:
						if(key.WireType == Wire.LengthDelimited)
							instance.soul_counters.Add(SoulCounter.DeserializeLengthDelimited(stream));
						continue;
					case has_chestFieldID:
						if(key.WireType == Wire.Varint)
							instance.has_chest = ProtocolParser.ReadBool(stream);
						continue;
					case crownsFieldID:
						if(key.WireType == Wire.Varint)
							instance.crowns = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case revives_usedFieldID:
						if(key.WireType == Wire.Varint)
							instance.revives_used = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case refills_usedFieldID:
						if(key.WireType == Wire.Varint)
							instance.refills_used = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 0:
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					default:
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}

		
			
			return instance;
		}
		
		/// <summary>
		/// Same loop as DeserializeLengthDelimited, but the caller supplies the byte count and no
		/// prefix is read. A length of 0 returns at once with only the lists initialized.
		/// </summary>
		public static C2S_ExitDungeon DeserializeLength(Stream stream, int length, C2S_ExitDungeon instance)
		{
			if(instance.equipped_items == null)
				instance.equipped_items = new List<EquippedItemConfig>();
			if(instance.soul_counters == null)
				instance.soul_counters = new List<SoulCounter>();
			long limit = stream.Position + length;
			while (true)
			{
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						break;
					else
						throw new InvalidOperationException("Read past max limit");
				}
				//Inlining ReadKey
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				switch(keyByte)
				{
					case 8:
						instance.area = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.dungeon = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.stage = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.survived = ProtocolParser.ReadBool(stream);
						continue;
					case 42:
						instance.hero = ProtocolParser.ReadString(stream);
						continue;
					case 48:
						instance.xp = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 56:
						instance.gold = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 66:
						instance.equipped_items.Add(EquippedItemConfig.DeserializeLengthDelimited(stream));
						continue;
					case 72:
						instance.completed_tutorials = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 82:
						instance.death_reason = ProtocolParser.ReadString(stream);
						continue;
					case 98:
						instance.killed_by = ProtocolParser.ReadString(stream);
						continue;
					case 104:
						instance.gems = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 112:
						instance.completion_percentage = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 120:
						instance.energy = (int)ProtocolParser.ReadUInt64(stream);
						continue;
				}
				
				
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				switch (key.Field)
				{
					case soul_countersFieldID:
						if(key.WireType == Wire.LengthDelimited)
							instance.soul_counters.Add(SoulCounter.DeserializeLengthDelimited(stream));
						continue;
					case has_chestFieldID:
						if(key.WireType == Wire.Varint)
							instance.has_chest = ProtocolParser.ReadBool(stream);
						continue;
					case crownsFieldID:
						if(key.WireType == Wire.Varint)
							instance.crowns = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case revives_usedFieldID:
						if(key.WireType == Wire.Varint)
							instance.revives_used = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case refills_usedFieldID:
						if(key.WireType == Wire.Varint)
							instance.refills_used = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 0:
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					default:
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}

		
			
			return instance;
		}
		
	}
	
}
