/*
 * Encodes and decodes one dungeon on the world map as a protocol buffers message of fourteen
 * fields: ints, a state enum, booleans, two lists of GhostData entries and a list of strings.
 * Serialize writes the fields in field-number order. Each nested GhostData is wrapped in a length
 * prefix that is patched after the entry is written, so the stream must be seekable. The decoding
 * overloads share one switch on the key byte and differ only in where they stop. WorldMapArea
 * reads each dungeon through DeserializeLengthDelimited, which depends on the prefix that
 * Serialize produces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
	[System.Serializable]
	public class WorldMapDungeon : IWorldMapDungeon
	{
		public WorldMapDungeon(){}
		
		/// <summary>
		/// Every field number here is below 16, so each key fits in one byte as the field times 8
		/// plus the wire type. For example, state is 3*8+0 = 24, ghosts 6*8+2 = 50, monsters 12*8+2
		/// = 98 and crowns 14*8+0 = 112.
		/// </summary>
		public const int areaFieldID = 1;
		
		public const int dungeonFieldID = 2;
		
		public const int stateFieldID = 3;
		
		public const int gate_dungeonFieldID = 4;
		
		public const int boss_dungeonFieldID = 5;
		
		public const int ghostsFieldID = 6;
		
		public const int inhabitantsFieldID = 7;
		
		public const int key_masterFieldID = 8;
		
		public const int salesmanFieldID = 9;
		
		public const int completion_percentageFieldID = 10;
		
		public const int stagesFieldID = 11;
		
		public const int monstersFieldID = 12;
		
		public const int attemptsFieldID = 13;
		
		public const int crownsFieldID = 14;

		/// <summary>
		/// Every scalar is always written, even at its default. Ghosts, inhabitants and monsters
		/// may be null, in which case they are not written.
		/// </summary>
		public static void Serialize(Stream stream, IWorldMapDungeon instance)
		{
			//area
			stream.WriteByte(8);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.area);
		
			//dungeon
			stream.WriteByte(16);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.dungeon);
		
			//state
			stream.WriteByte(24);
			// The enum goes through int before ulong, so it is written as its numeric value: a
			// member with value 2 is written as the single byte 2.
			ProtocolParser.WriteUInt64(stream, (ulong)(int)instance.state);
		
			//gate_dungeon
			stream.WriteByte(32);
			ProtocolParser.WriteBool(stream, instance.gate_dungeon);
		
			//boss_dungeon
			stream.WriteByte(40);
			ProtocolParser.WriteBool(stream, instance.boss_dungeon);
		
			// Ghosts come between boss_dungeon and key_master because fields are written in number
			// order; the decoder accepts any order.
			if(instance.Ighosts != null)
			{
				foreach(var elem in instance.Ighosts)
				{
					//ghosts
					stream.WriteByte(50);
					// Remembers the placeholder position so the one-byte length can be patched
					// after the ghost is written.
					var pos_ghosts = stream.Position;
					stream.WriteByte(0); //length (will be overwritten later)
					
					GhostData.Serialize(stream, elem);
					
					var endPos_ghosts = stream.Position;
					// The size excludes the placeholder byte: a placeholder at 40 and an end at 75
					// give 34.
					uint size_ghosts = (uint)(endPos_ghosts - pos_ghosts - 1);
					if(size_ghosts < 128)
					{
						stream.Position = pos_ghosts;
						stream.WriteByte((byte)size_ghosts);
						stream.Position = endPos_ghosts;
					}
					else //Need to move data forward to make room for the extra length field
					{
						// At 128 bytes or more the varint length needs two or more bytes. So the
						// length is written from the placeholder, and the ghost is serialized
						// again after it, overwriting the first copy.
						stream.Position = pos_ghosts;
						ProtocolParser.WriteUInt32(stream, size_ghosts);
						GhostData.Serialize(stream, elem);
					}
				}
			}
		
			// Inhabitants are also GhostData but go under field 7 (key 58), so the reader tells
			// the two lists apart by key alone.
			if(instance.Iinhabitants != null)
			{
				foreach(var elem in instance.Iinhabitants)
				{
					//inhabitants
					stream.WriteByte(58);
					var pos_inhabitants = stream.Position;
					stream.WriteByte(0); //length (will be overwritten later)
					
					// Same reserve, serialize and patch sequence as for ghosts.
					GhostData.Serialize(stream, elem);
					
					var endPos_inhabitants = stream.Position;
					uint size_inhabitants = (uint)(endPos_inhabitants - pos_inhabitants - 1);
					if(size_inhabitants < 128)
					{
						stream.Position = pos_inhabitants;
						stream.WriteByte((byte)size_inhabitants);
						stream.Position = endPos_inhabitants;
					}
					else //Need to move data forward to make room for the extra length field
					{
						stream.Position = pos_inhabitants;
						ProtocolParser.WriteUInt32(stream, size_inhabitants);
						GhostData.Serialize(stream, elem);
					}
				}
			}
		
			//key_master
			stream.WriteByte(64);
			ProtocolParser.WriteBool(stream, instance.key_master);
		
			//salesman
			stream.WriteByte(72);
			ProtocolParser.WriteBool(stream, instance.salesman);
		
			//completion_percentage
			stream.WriteByte(80);
			// No range is enforced on write or read, so any int round-trips here.
			ProtocolParser.WriteUInt64(stream, (ulong)instance.completion_percentage);
		
			//stages
			stream.WriteByte(88);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.stages);
		
			if(instance.Imonsters != null)
			{
				foreach(var elem in instance.Imonsters)
				{
					//monsters
					stream.WriteByte(98);
					// Each string is its own field-12 entry, so an empty list writes nothing for
					// this field.
					ProtocolParser.WriteStringX(stream, elem);
				}
			}
		
			//attempts
			stream.WriteByte(104);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.attempts);
		
			//crowns
			stream.WriteByte(112);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.crowns);
		}
		public int area { get; set; }
		public int dungeon { get; set; }
		public WorldMapDungeonState state { get; set; }
		public bool gate_dungeon { get; set; }
		public bool boss_dungeon { get; set; }
		public List<GhostData> ghosts { get; set; }

		public IEnumerable<IGhostData> Ighosts
		{ 
			get
			{
				// Snapshot copy. A null ghosts list gives null.
				return ghosts == null ? null : ghosts.ToArray();
			}
		}

		public List<GhostData> inhabitants { get; set; }

		public IEnumerable<IGhostData> Iinhabitants
		{ 
			get
			{
				// Snapshot copy of the list, null when inhabitants is null.
				return inhabitants == null ? null : inhabitants.ToArray();
			}
		}
		public bool key_master { get; set; }
		public bool salesman { get; set; }
		public int completion_percentage { get; set; }
		public int stages { get; set; }
		public List<string> monsters { get; set; }

		public IEnumerable<string> Imonsters
		{ 
			get
			{
				// Snapshot copy of the names, null when monsters is null.
				return monsters == null ? null : monsters.ToArray();
			}
		}
		public int attempts { get; set; }
		public int crowns { get; set; }

		public static WorldMapDungeon Deserialize(Stream stream)
		{
			WorldMapDungeon instance = new WorldMapDungeon();
			Deserialize(stream, instance);
			return instance;
		}
		public static WorldMapDungeon DeserializeLengthDelimited(Stream stream)
		{
			WorldMapDungeon instance = new WorldMapDungeon();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		public static WorldMapDungeon DeserializeLength(Stream stream, int length)
		{
			WorldMapDungeon instance = new WorldMapDungeon();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		/// <summary>
		/// Decodes the whole buffer as one unprefixed message.
		/// </summary>
		public static WorldMapDungeon Deserialize(byte[] buffer)
		{
			WorldMapDungeon instance = new WorldMapDungeon();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static WorldMapDungeon Deserialize(byte[] buffer, WorldMapDungeon instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static WorldMapDungeon Deserialize(Stream stream, WorldMapDungeon instance)
		{
			// Only state is reset before reading, to locked, so it stays locked when the data has
			// no state field. Other scalars on a reused instance keep their old values when their
			// field is absent.
			instance.state = WorldMapDungeonState.locked;
			// Missing lists are created, and existing lists on a reused instance are appended to.
			if(instance.ghosts == null)
				instance.ghosts = new List<GhostData>();
			if(instance.inhabitants == null)
				instance.inhabitants = new List<GhostData>();
			if(instance.monsters == null)
				instance.monsters = new List<string>();
			while (true)
			{
				// The end of the stream is the normal end of an unprefixed message.
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				
				switch (keyByte)
				{
					case 8:
						instance.area = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.dungeon = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						// The number is cast to the enum without a check, so a value with no
						// declared member still loads as that number.
						instance.state = (WorldMapDungeonState)ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.gate_dungeon = ProtocolParser.ReadBool(stream);
						continue;
					case 40:
						instance.boss_dungeon = ProtocolParser.ReadBool(stream);
						continue;
					case 50:
						// Each ghost is read up to its own length prefix.
						instance.ghosts.Add(GhostData.DeserializeLengthDelimited(stream));
						continue;
					case 58:
						instance.inhabitants.Add(GhostData.DeserializeLengthDelimited(stream));
						continue;
					case 64:
						instance.key_master = ProtocolParser.ReadBool(stream);
						continue;
					case 72:
						instance.salesman = ProtocolParser.ReadBool(stream);
						continue;
					case 80:
						// Read as ulong and cast to int, which undoes the sign extension done by
						// Serialize: a stored -1 reads back as -1.
						instance.completion_percentage = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 88:
						instance.stages = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 98:
						// Repeated field: each entry appends one string, keeping the order they
						// appear on the wire.
						instance.monsters.Add(ProtocolParser.ReadString(stream));
						continue;
					case 104:
						instance.attempts = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 112:
						instance.crowns = (int)ProtocolParser.ReadUInt64(stream);
						continue;
				
					default:
						// Unmatched keys, including unknown fields, are decoded starting from the
						// byte already read and then skipped; field 0 aborts decoding.
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						uint field = key.Field;
						if (field == 0)
							throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			
			return instance;
		}

		public static WorldMapDungeon DeserializeLengthDelimited(Stream stream, WorldMapDungeon instance)
		{
			// Reset to locked so an absent state field decodes as locked.
			instance.state = WorldMapDungeonState.locked;
			if(instance.ghosts == null)
				instance.ghosts = new List<GhostData>();
			if(instance.inhabitants == null)
				instance.inhabitants = new List<GhostData>();
			if(instance.monsters == null)
				instance.monsters = new List<string>();
			// Absolute end of this dungeon: its varint length plus the position just after the
			// length.
			long limit = ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// Reaching the limit exactly ends the dungeon, and a field that runs past it
				// throws. Reaching the end of the stream before the limit throws
				// EndOfStreamException.
				if(stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					else
						throw new System.InvalidOperationException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new EndOfStreamException();
				
				switch (keyByte)
				{
					case 8:
						instance.area = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.dungeon = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.state = (WorldMapDungeonState)ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.gate_dungeon = ProtocolParser.ReadBool(stream);
						continue;
					case 40:
						instance.boss_dungeon = ProtocolParser.ReadBool(stream);
						continue;
					case 50:
						// A ghost's own prefix must end inside this dungeon's limit, or the check
						// at the top of the next pass throws.
						instance.ghosts.Add(GhostData.DeserializeLengthDelimited(stream));
						continue;
					case 58:
						instance.inhabitants.Add(GhostData.DeserializeLengthDelimited(stream));
						continue;
					case 64:
						instance.key_master = ProtocolParser.ReadBool(stream);
						continue;
					case 72:
						instance.salesman = ProtocolParser.ReadBool(stream);
						continue;
					case 80:
						instance.completion_percentage = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 88:
						instance.stages = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 98:
						instance.monsters.Add(ProtocolParser.ReadString(stream));
						continue;
					case 104:
						instance.attempts = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 112:
						instance.crowns = (int)ProtocolParser.ReadUInt64(stream);
						continue;
				
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						uint field = key.Field;
						if (field == 0)
							throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			
			return instance;
		}

		public static WorldMapDungeon DeserializeLength(Stream stream, int length, WorldMapDungeon instance)
		{
			// Same state default and list setup as the other two decoders.
			instance.state = WorldMapDungeonState.locked;
			if(instance.ghosts == null)
				instance.ghosts = new List<GhostData>();
			if(instance.inhabitants == null)
				instance.inhabitants = new List<GhostData>();
			if(instance.monsters == null)
				instance.monsters = new List<string>();
			// The caller gives the length, so no prefix is read; the end is the current position
			// plus that length.
			var endPosition = stream.Position + length;
			while (true)
			{
				if(stream.Position >= endPosition)
				{
					if (stream.Position == endPosition)
						break;
					else
						throw new System.InvalidOperationException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new EndOfStreamException();
				
				switch (keyByte)
				{
					case 8:
						instance.area = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.dungeon = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						// Unchecked enum cast, as in the other decoders.
						instance.state = (WorldMapDungeonState)ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.gate_dungeon = ProtocolParser.ReadBool(stream);
						continue;
					case 40:
						instance.boss_dungeon = ProtocolParser.ReadBool(stream);
						continue;
					case 50:
						instance.ghosts.Add(GhostData.DeserializeLengthDelimited(stream));
						continue;
					case 58:
						instance.inhabitants.Add(GhostData.DeserializeLengthDelimited(stream));
						continue;
					case 64:
						instance.key_master = ProtocolParser.ReadBool(stream);
						continue;
					case 72:
						instance.salesman = ProtocolParser.ReadBool(stream);
						continue;
					case 80:
						instance.completion_percentage = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 88:
						instance.stages = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 98:
						instance.monsters.Add(ProtocolParser.ReadString(stream));
						continue;
					case 104:
						instance.attempts = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 112:
						instance.crowns = (int)ProtocolParser.ReadUInt64(stream);
						continue;
				
					default:
						// Unknown keys are skipped, still bounded by the caller-given length.
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						uint field = key.Field;
						if (field == 0)
							throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			
			return instance;
		}
	}
	
}
