/*
 * Holds the state of one dungeon run (its description, chosen map entry, current stage, hero and
 * run statistics) and converts it to and from the Protocol Buffers wire format. Serialize writes
 * each field in ascending field-number order. It writes each nested message to a scratch
 * MemoryStream first, so that the message's byte length can go in front of it. The three
 * deserializer families share one field-dispatch loop and differ only in where reading stops: at
 * the end of the stream, at a varint length prefix, or at a length the caller supplies. The
 * readers that take an instance merge into it: nested messages already present are updated in
 * place, and MonstersKilled entries are appended.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
#region Messages
[System.Serializable()]
public partial class SerializableDungeon : ISerializableDungeon
{
	/// <summary>
	/// Field numbers of the message. The readers' second switch matches against them, while the
	/// first switch matches fields 1, 2, 10 and 11 by their whole one-byte key. Changing a number
	/// here changes the wire format, and previously saved data would then be read into the wrong
	/// fields.
	/// </summary>
	public const int DescriptionFieldID = 1;
	public const int SelectedDungeonFieldID = 2;
	public const int CurrentStageIndexFieldID = 10;
	public const int CurrentStageFieldID = 11;
	public const int HeroFieldID = 20;
	public const int MonstersKilledFieldID = 30;
	public const int GoldCollectedFieldID = 31;
	public const int TilesExploredFieldID = 32;
	public const int TotalMonsterCountFieldID = 35;
	public const int TotalGoldCountFieldID = 36;
	public const int ExplorableTileCountFieldID = 37;
	public const int HeroGoldBeforeDungeonFieldID = 40;
	public const int HeroXPBeforeDungeonFieldID = 41;
	public const int HeroLevelBeforeDungeonFieldID = 42;

	private DungeonDescription description;
	private WorldMapDungeon selectedDungeon;
	private int currentStageIndex;
	private SerializableStage currentStage;
	private SerializableActor hero;
	/// <summary>
	/// Backing list for repeated field 30. Each deserializer replaces a null value with an empty
	/// list before reading, so after any read it is non-null even when the data held no entries.
	/// </summary>
	private List<string> _MonstersKilled;
	private int goldCollected;
	private int tilesExplored;
	private int totalMonsterCount;
	private int totalGoldCount;
	private int explorableTileCount;
	private int heroGoldBeforeDungeon;
	private int heroXPBeforeDungeon;
	private int heroLevelBeforeDungeon;

	public SerializableDungeon()
	{
	}

	/// <summary>
	/// Writes the message without an outer length prefix. A reader must therefore either consume to
	/// the end of the stream with Deserialize or be told the length through DeserializeLength.
	/// Because it takes the interface, any ISerializableDungeon can be written, read through its
	/// I-prefixed getters.
	/// </summary>
	public static void Serialize(Stream stream, ISerializableDungeon instance)
	{
		// Description is checked before any byte is written, so a missing one leaves the stream
		// untouched.
		if (instance.IDescription == null)
			throw new ArgumentNullException("IDescription", "Required by proto specification.");
		// Key byte 10 is (field 1 << 3) | wire type 2, which marks a length-delimited field.
		stream.WriteByte((byte)10);
		// The nested message goes to a scratch buffer first because its length must be emitted as
		// a varint before its bytes.
		using (var msD = new MemoryStream())
		{
			DungeonDescription.Serialize(msD, instance.IDescription);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)msD.Length);
			msD.WriteTo(stream);
		}
		// Optional field: when null, field 2 is left out entirely, and a reader leaves
		// SelectedDungeon as it was.
		if (instance.ISelectedDungeon != null)
		{
			stream.WriteByte((byte)18);
			using (var msD = new MemoryStream())
			{
				WorldMapDungeon.Serialize(msD, instance.ISelectedDungeon);
				SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)msD.Length);
				msD.WriteTo(stream);
			}
		}
		// Key 80 is (10 << 3) | 0, a varint field. Scalar fields are written even when their value
		// is zero.
		stream.WriteByte((byte)80);
		
		// In the default unchecked context, a negative int cast to ulong becomes a large value
		// written as a ten-byte varint, and the reader's cast back to int restores it. For
		// example, -1 becomes 0xFFFFFFFFFFFFFFFF and then -1 again.
		SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.CurrentStageIndex);
		if (instance.ICurrentStage != null)
		{
			stream.WriteByte((byte)90);
			using (var msD = new MemoryStream())
			{
				SerializableStage.Serialize(msD, instance.ICurrentStage);
				SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)msD.Length);
				msD.WriteTo(stream);
			}
		}
		// Hero is checked only here, after fields 1 to 11 have already been written. A null hero
		// therefore throws with those bytes left in the stream.
		if (instance.IHero == null)
			throw new ArgumentNullException("IHero", "Required by proto specification.");
		// Field 20 no longer fits in a one-byte key. (20 << 3) | 2 = 162, and 162 as a varint is
		// 0xA2 then 0x01: 162 & 0x7F = 0x22 plus the continuation bit gives 0xA2, and 162 >> 7 =
		// 1.
		stream.WriteByte((byte)162);
		stream.WriteByte((byte)1);
		using (var msD = new MemoryStream())
		{
			SerializableActor.Serialize(msD, instance.IHero);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)msD.Length);
			msD.WriteTo(stream);
		}
		// Each entry becomes its own field-30 record with key (30 << 3) | 2 = 242, encoded as 0xF2
		// 0x01. A null list and an empty list both write nothing, so both read back as an empty
		// list. The getter returns a copy, so this loop does not walk the live list.
		if (instance.IMonstersKilled != null)
			foreach (var elem in instance.IMonstersKilled)
			{
				stream.WriteByte((byte)242);
				stream.WriteByte((byte)1);
		
				SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, elem);
			}
		// The remaining scalars use two-byte varint keys with wire type 0. Field 31 gives 248
		// (0xF8 0x01), field 32 gives 256 (0x80 0x02), and so on up to field 42, which gives 336
		// (0xD0 0x02).
		stream.WriteByte((byte)248);
		stream.WriteByte((byte)1);
		
		SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.GoldCollected);
		stream.WriteByte((byte)128);
		stream.WriteByte((byte)2);
		
		SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TilesExplored);
		stream.WriteByte((byte)152);
		stream.WriteByte((byte)2);
		
		SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TotalMonsterCount);
		stream.WriteByte((byte)160);
		stream.WriteByte((byte)2);
		
		SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TotalGoldCount);
		stream.WriteByte((byte)168);
		stream.WriteByte((byte)2);
		
		SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.ExplorableTileCount);
		stream.WriteByte((byte)192);
		stream.WriteByte((byte)2);
		
		SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.HeroGoldBeforeDungeon);
		stream.WriteByte((byte)200);
		stream.WriteByte((byte)2);
		
		SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.HeroXPBeforeDungeon);
		stream.WriteByte((byte)208);
		stream.WriteByte((byte)2);
		
		SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.HeroLevelBeforeDungeon);
	}

	///<summary>
	/// Description of the dungeon (name, etc)
	/// </summary>
	public DungeonDescription Description
	{
		get { return description; }
		set { description = value; }
	}
	/// <summary>
	/// Interface-typed view used by Serialize; it returns the same object that Description holds.
	/// </summary>
	public IDungeonDescription IDescription { get { return Description; } }
	
	public WorldMapDungeon SelectedDungeon
	{
		get { return selectedDungeon; }
		set { selectedDungeon = value; }
	}
	public IWorldMapDungeon ISelectedDungeon { get { return SelectedDungeon; } }

	public int CurrentStageIndex
	{
		get { return currentStageIndex; }
		set { currentStageIndex = value; }
	}
	
	public SerializableStage CurrentStage
	{
		get { return currentStage; }
		set { currentStage = value; }
	}
	public ISerializableStage ICurrentStage { get { return CurrentStage; } }
	
	public SerializableActor Hero
	{
		get { return hero; }
		set { hero = value; }
	}
	public ISerializableActor IHero { get { return Hero; } }

	public List<string> MonstersKilled
	{
		get { return _MonstersKilled; }
		set { _MonstersKilled = value; }
	}
	/// <summary>
	/// Returns a snapshot array of the list, or null when the list is null. Callers enumerating it
	/// see the entries as they were at the call and cannot add to the list through it.
	/// </summary>
	public System.Collections.Generic.IEnumerable<string> IMonstersKilled { get { return MonstersKilled == null ? null : MonstersKilled.ToArray(); } }
	/// <summary>
	/// Statistics
	/// </summary>
	public int GoldCollected
	{
		get { return goldCollected; }
		set { goldCollected = value; }
	}
	
	public int TilesExplored
	{
		get { return tilesExplored; }
		set { tilesExplored = value; }
	}
	
	public int TotalMonsterCount
	{
		get { return totalMonsterCount; }
		set { totalMonsterCount = value; }
	}
	
	public int TotalGoldCount
	{
		get { return totalGoldCount; }
		set { totalGoldCount = value; }
	}
	
	public int ExplorableTileCount
	{
		get { return explorableTileCount; }
		set { explorableTileCount = value; }
	}
	
	public int HeroGoldBeforeDungeon
	{
		get { return heroGoldBeforeDungeon; }
		set { heroGoldBeforeDungeon = value; }
	}
	
	public int HeroXPBeforeDungeon
	{
		get { return heroXPBeforeDungeon; }
		set { heroXPBeforeDungeon = value; }
	}
	
	public int HeroLevelBeforeDungeon
	{
		get { return heroLevelBeforeDungeon; }
		set { heroLevelBeforeDungeon = value; }
	}

	/// <summary>
	/// Reads fields until the stream ends, so the stream must hold exactly one message. Any bytes
	/// after it would be parsed as more fields of this message.
	/// </summary>
	public static SerializableDungeon Deserialize(Stream stream)
	{
		SerializableDungeon instance = new SerializableDungeon();
		Deserialize(stream, instance);
		return instance;
	}

	/// <summary>
	/// Expects a varint byte-length prefix in front of the message, the layout this class also
	/// reads for its own nested messages.
	/// </summary>
	public static SerializableDungeon DeserializeLengthDelimited(Stream stream)
	{
		SerializableDungeon instance = new SerializableDungeon();
		DeserializeLengthDelimited(stream, instance);
		return instance;
	}

	/// <summary>
	/// Reads exactly length bytes from the current position, with the caller supplying the length
	/// instead of a prefix.
	/// </summary>
	public static SerializableDungeon DeserializeLength(Stream stream, int length)
	{
		SerializableDungeon instance = new SerializableDungeon();
		DeserializeLength(stream, length, instance);
		return instance;
	}

	/// <summary>
	/// Wraps the buffer in a MemoryStream and reads to its end, so the buffer must contain one
	/// unprefixed message.
	/// </summary>
	public static SerializableDungeon Deserialize(byte[] buffer)
	{
		SerializableDungeon instance = new SerializableDungeon();
		using(var ms = new MemoryStream(buffer))
			Deserialize(ms, instance);
		return instance;
	}

	/// <summary>
	/// Merges the buffer into the given instance instead of a new one, and returns that same
	/// instance.
	/// </summary>
	public static SerializableDungeon Deserialize(byte[] buffer, SerializableDungeon instance)
	{
		using(var ms = new MemoryStream(buffer))
			Deserialize(ms, instance);
		return instance;
	}

	/// <summary>
	/// End-of-stream reader that the parameterless-instance overloads above delegate to. The loop
	/// stops only when ReadByte returns -1 at a key position.
	/// </summary>
	public static SerializableDungeon Deserialize(Stream stream, SerializableDungeon instance)
	{
		// The list is created here so the repeated-field case can call Add without a null check.
		// An existing list is kept, so reading into a reused instance appends to its old entries.
		if(instance.MonstersKilled == null)
			instance.MonstersKilled = new List<string>();
		while (true)
		{
			int keyByte = stream.ReadByte();
			if (keyByte == -1)
				break;
			
			// Fields 1, 2, 10 and 11 have one-byte keys, so the raw byte already encodes both
			// field number and wire type and can be matched directly. A byte that matches none of
			// them falls through to full key decoding. For example, 90 is (11 << 3) | 2, so
			// CurrentStage is read as a length-delimited message.
			switch(keyByte)
			{
				case 10:
					// An existing nested object is filled in place, merging the new fields into
					// it. Only a null field gets a fresh instance.
					if (instance.Description == null)
						instance.Description = DungeonDescription.DeserializeLengthDelimited(stream);
					else
						DungeonDescription.DeserializeLengthDelimited(stream, instance.Description);
					continue;
				case 18:
					if (instance.SelectedDungeon == null)
						instance.SelectedDungeon = WorldMapDungeon.DeserializeLengthDelimited(stream);
					else
						WorldMapDungeon.DeserializeLengthDelimited(stream, instance.SelectedDungeon);
					continue;
				case 80:
					// The varint is read as ulong and cast back to int. If the field appears
					// twice, the later value wins.
					instance.CurrentStageIndex = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
					continue;
				case 90:
					if (instance.CurrentStage == null)
						instance.CurrentStage = SerializableStage.DeserializeLengthDelimited(stream);
					else
						SerializableStage.DeserializeLengthDelimited(stream, instance.CurrentStage);
					continue;
			}
			// ReadKey takes the already-consumed first byte and reads any continuation bytes. A
			// two-byte key such as 0xA2 0x01 thus decodes to field 20 with wire type 2.
			SilentOrbit.ProtocolBuffers.Key key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
			switch (key.Field)
			{
				case HeroFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
					{
						// Same merge rule as the nested messages above: a hero already on the
						// instance is updated in place rather than replaced.
						if (instance.Hero == null)
							instance.Hero = SerializableActor.DeserializeLengthDelimited(stream);
						else
							SerializableActor.DeserializeLengthDelimited(stream, instance.Hero);
						continue;
					}
					break;
				// Repeated field: each occurrence appends one string, so three records with field
				// 30 yield three entries in stream order.
				case MonstersKilledFieldID:
					if (key.WireType == SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
					{
						instance.MonstersKilled.Add(SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
						continue;
					}
					break;
				case GoldCollectedFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						// The statistics fields are plain overwrites, with the same int cast that
						// restores negative values written by Serialize.
						instance.GoldCollected = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				case TilesExploredFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.TilesExplored = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				case TotalMonsterCountFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.TotalMonsterCount = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				case TotalGoldCountFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.TotalGoldCount = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				case ExplorableTileCountFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.ExplorableTileCount = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				case HeroGoldBeforeDungeonFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.HeroGoldBeforeDungeon = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				case HeroXPBeforeDungeonFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.HeroXPBeforeDungeon = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				case HeroLevelBeforeDungeonFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.HeroLevelBeforeDungeon = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				// Field number 0 is not valid in Protocol Buffers, so a key that decodes to it
				// means the stream is corrupt or misaligned, and reading stops.
				case 0:
					throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				// Unknown field numbers, such as 38 or 39, are skipped according to their wire
				// type, so data carrying extra fields still reads.
				default:
					SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
					break;
			}
		}
		return instance;
	}

	/// <summary>
	/// Reads a varint length and treats it as the byte count of the message body. The stream must
	/// support Position, because the end is found by comparing positions.
	/// </summary>
	public static SerializableDungeon DeserializeLengthDelimited(Stream stream, SerializableDungeon instance)
	{
		if(instance.MonstersKilled == null)
			instance.MonstersKilled = new List<string>();
		// Example: a prefix of 25, read when Position is 100 after the prefix, gives a limit of
		// 125, and reading stops exactly at byte 125.
		long limit = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
		limit += stream.Position;
		while (true)
		{
			// Landing exactly on the limit ends the message. Overshooting means a field ran past
			// the declared length, and this is reported instead of accepted.
			if (stream.Position >= limit)
				if (stream.Position == limit)
					break;
				else
					throw new System.InvalidOperationException("Read past max limit");
			// Unlike the end-of-stream reader, running out of data before the limit is an error
			// here, since the prefix promised more bytes.
			int keyByte = stream.ReadByte();
			if (keyByte == -1)
				throw new System.IO.EndOfStreamException();
			
			switch(keyByte)
			{
				case 10:
					if (instance.Description == null)
						instance.Description = DungeonDescription.DeserializeLengthDelimited(stream);
					else
						DungeonDescription.DeserializeLengthDelimited(stream, instance.Description);
					continue;
				case 18:
					if (instance.SelectedDungeon == null)
						instance.SelectedDungeon = WorldMapDungeon.DeserializeLengthDelimited(stream);
					else
						WorldMapDungeon.DeserializeLengthDelimited(stream, instance.SelectedDungeon);
					continue;
				case 80:
					instance.CurrentStageIndex = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
					continue;
				case 90:
					if (instance.CurrentStage == null)
						instance.CurrentStage = SerializableStage.DeserializeLengthDelimited(stream);
					else
						SerializableStage.DeserializeLengthDelimited(stream, instance.CurrentStage);
					continue;
			}
			SilentOrbit.ProtocolBuffers.Key key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
			switch (key.Field)
			{
				case HeroFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
					{
						if (instance.Hero == null)
							instance.Hero = SerializableActor.DeserializeLengthDelimited(stream);
						else
							SerializableActor.DeserializeLengthDelimited(stream, instance.Hero);
						continue;
					}
					break;
				case MonstersKilledFieldID:
					if (key.WireType == SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
					{
						// Same append rule as the end-of-stream reader: entries add to whatever
						// the instance's list already held.
						instance.MonstersKilled.Add(SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
						continue;
					}
					break;
				case GoldCollectedFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.GoldCollected = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				case TilesExploredFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.TilesExplored = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				case TotalMonsterCountFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.TotalMonsterCount = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				case TotalGoldCountFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.TotalGoldCount = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				case ExplorableTileCountFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.ExplorableTileCount = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				case HeroGoldBeforeDungeonFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.HeroGoldBeforeDungeon = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				case HeroXPBeforeDungeonFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.HeroXPBeforeDungeon = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				case HeroLevelBeforeDungeonFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.HeroLevelBeforeDungeon = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				case 0:
					throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				default:
					SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
					break;
			}
		}
		return instance;
	}

	/// <summary>
	/// Same loop as DeserializeLengthDelimited, except that the body length comes from the caller
	/// instead of from a prefix in the stream.
	/// </summary>
	public static SerializableDungeon DeserializeLength(Stream stream, int length, SerializableDungeon instance)
	{
		if(instance.MonstersKilled == null)
			instance.MonstersKilled = new List<string>();
		// Position is taken before anything is read, so length counts from the first key byte. A
		// length of 0 returns the instance unchanged, apart from MonstersKilled becoming non-null.
		long limit = stream.Position + length;
		while (true)
		{
			if (stream.Position >= limit)
				if (stream.Position == limit)
					break;
				else
					throw new System.InvalidOperationException("Read past max limit");
			int keyByte = stream.ReadByte();
			if (keyByte == -1)
				throw new System.IO.EndOfStreamException();
			
			switch(keyByte)
			{
				case 10:
					if (instance.Description == null)
						instance.Description = DungeonDescription.DeserializeLengthDelimited(stream);
					else
						DungeonDescription.DeserializeLengthDelimited(stream, instance.Description);
					continue;
				case 18:
					if (instance.SelectedDungeon == null)
						instance.SelectedDungeon = WorldMapDungeon.DeserializeLengthDelimited(stream);
					else
						WorldMapDungeon.DeserializeLengthDelimited(stream, instance.SelectedDungeon);
					continue;
				case 80:
					instance.CurrentStageIndex = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
					continue;
				case 90:
					if (instance.CurrentStage == null)
						instance.CurrentStage = SerializableStage.DeserializeLengthDelimited(stream);
					else
						SerializableStage.DeserializeLengthDelimited(stream, instance.CurrentStage);
					continue;
			}
			SilentOrbit.ProtocolBuffers.Key key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
			switch (key.Field)
			{
				case HeroFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
					{
						if (instance.Hero == null)
							instance.Hero = SerializableActor.DeserializeLengthDelimited(stream);
						else
							SerializableActor.DeserializeLengthDelimited(stream, instance.Hero);
						continue;
					}
					break;
				case MonstersKilledFieldID:
					if (key.WireType == SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
					{
						instance.MonstersKilled.Add(SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
						continue;
					}
					break;
				case GoldCollectedFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.GoldCollected = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				case TilesExploredFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.TilesExplored = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				case TotalMonsterCountFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.TotalMonsterCount = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				case TotalGoldCountFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.TotalGoldCount = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				case ExplorableTileCountFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.ExplorableTileCount = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				case HeroGoldBeforeDungeonFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.HeroGoldBeforeDungeon = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				case HeroXPBeforeDungeonFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.HeroXPBeforeDungeon = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				case HeroLevelBeforeDungeonFieldID:
					if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
					{
						instance.HeroLevelBeforeDungeon = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					break;
				// Field 0 is rejected here as in the other two readers, before any skip is
				// attempted.
				case 0:
					throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				default:
					SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
					break;
			}
		}
		return instance;
	}
}
#endregion
}
