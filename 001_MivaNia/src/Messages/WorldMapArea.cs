/*
 * Encodes and decodes one world-map area as a protocol buffers message: an int area id as field 1,
 * then repeated dungeon entries as field 2 and repeated crown requirements as field 3. Each nested
 * entry is wrapped in a length prefix. Serialize walks the snapshot arrays from Idungeons and
 * Icrown_requirements and hands each entry to WorldMapDungeon.Serialize or
 * WorldMapCrownRequirement.Serialize, then patches the length afterwards, so the stream must allow
 * seeking. The decoding overloads all lead into one of three loops that differ only in where they
 * stop: the end of the stream, a varint length read from the stream, or a length the caller gives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
	[System.Serializable]
	public class WorldMapArea : IWorldMapArea
	{
		public WorldMapArea(){}
		
		/// <summary>
		/// Field numbers of the wire format. Each key byte used below is the field number times 8
		/// plus the wire type: 1*8+0 = 8 for the varint area, and 2*8+2 = 18 and 3*8+2 = 26 for the
		/// two length-delimited lists.
		/// </summary>
		public const int areaFieldID = 1;
		
		public const int dungeonsFieldID = 2;
		
		public const int crown_requirementsFieldID = 3;

		/// <summary>
		/// The area id is always written, even when it is 0. The order is area id, then dungeons,
		/// then crown requirements. A null list is not written.
		/// </summary>
		public static void Serialize(Stream stream, IWorldMapArea instance)
		{
			//area
			stream.WriteByte(8);
			// The int is widened to ulong before the varint write, so a negative id such as -1
			// becomes a 64-bit value and takes ten bytes; the reader's (int) cast turns it back
			// into -1.
			ProtocolParser.WriteUInt64(stream, (ulong)instance.area);
		
			if(instance.Idungeons != null)
			{
				foreach(var elem in instance.Idungeons)
				{
					//dungeons
					stream.WriteByte(18);
					// Remembers where the one-byte length placeholder goes, so it can be patched
					// once the entry's size is known.
					var pos_dungeons = stream.Position;
					stream.WriteByte(0); //length (will be overwritten later)
					
					WorldMapDungeon.Serialize(stream, elem);
					
					var endPos_dungeons = stream.Position;
					// The size counts only the entry's bytes: the end, minus the placeholder
					// position, minus the placeholder byte itself. For example, a placeholder at
					// 10 and an end at 61 give 50.
					uint size_dungeons = (uint)(endPos_dungeons - pos_dungeons - 1);
					// Below 128 the length fits in a single varint byte, so the placeholder is
					// overwritten in place and the position is put back at the end.
					if(size_dungeons < 128)
					{
						stream.Position = pos_dungeons;
						stream.WriteByte((byte)size_dungeons);
						stream.Position = endPos_dungeons;
					}
					else //Need to move data forward to make room for the extra length field
					{
						// At 128 or more the varint length needs at least two bytes (200 is
						// written as two). So the length is written from the placeholder position,
						// and the entry is serialized a second time right after it. This
						// overwrites the first copy and ends one or more bytes further on.
						stream.Position = pos_dungeons;
						ProtocolParser.WriteUInt32(stream, size_dungeons);
						WorldMapDungeon.Serialize(stream, elem);
					}
				}
			}
		
			if(instance.Icrown_requirements != null)
			{
				foreach(var elem in instance.Icrown_requirements)
				{
					//crown_requirements
					stream.WriteByte(26);
					// Same reserve, serialize and patch sequence as for dungeons.
					var pos_crown_requirements = stream.Position;
					stream.WriteByte(0); //length (will be overwritten later)
					
					WorldMapCrownRequirement.Serialize(stream, elem);
					
					var endPos_crown_requirements = stream.Position;
					uint size_crown_requirements = (uint)(endPos_crown_requirements - pos_crown_requirements - 1);
					if(size_crown_requirements < 128)
					{
						stream.Position = pos_crown_requirements;
						stream.WriteByte((byte)size_crown_requirements);
						stream.Position = endPos_crown_requirements;
					}
					else //Need to move data forward to make room for the extra length field
					{
						stream.Position = pos_crown_requirements;
						ProtocolParser.WriteUInt32(stream, size_crown_requirements);
						WorldMapCrownRequirement.Serialize(stream, elem);
					}
				}
			}
		}
		public int area { get; set; }
		public List<WorldMapDungeon> dungeons { get; set; }

		public IEnumerable<IWorldMapDungeon> Idungeons
		{ 
			get
			{
				// Snapshot copy of the list. A null dungeons list gives null.
				return dungeons == null ? null : dungeons.ToArray();
			}
		}
		public List<WorldMapCrownRequirement> crown_requirements { get; set; }

		public IEnumerable<IWorldMapCrownRequirement> Icrown_requirements
		{ 
			get
			{
				// Snapshot copy of the list, null when the list is null.
				return crown_requirements == null ? null : crown_requirements.ToArray();
			}
		}

		public static WorldMapArea Deserialize(Stream stream)
		{
			WorldMapArea instance = new WorldMapArea();
			Deserialize(stream, instance);
			return instance;
		}
		public static WorldMapArea DeserializeLengthDelimited(Stream stream)
		{
			WorldMapArea instance = new WorldMapArea();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		public static WorldMapArea DeserializeLength(Stream stream, int length)
		{
			WorldMapArea instance = new WorldMapArea();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		/// <summary>
		/// Decodes the whole buffer as one message without a length prefix; the overload that takes
		/// an instance merges into that instance.
		/// </summary>
		public static WorldMapArea Deserialize(byte[] buffer)
		{
			WorldMapArea instance = new WorldMapArea();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static WorldMapArea Deserialize(byte[] buffer, WorldMapArea instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static WorldMapArea Deserialize(Stream stream, WorldMapArea instance)
		{
			// Missing lists are created so repeated entries can be appended. Lists already present
			// on a passed-in instance are kept, so decoding into a reused instance adds to its
			// existing entries.
			if(instance.dungeons == null)
				instance.dungeons = new List<WorldMapDungeon>();
			if(instance.crown_requirements == null)
				instance.crown_requirements = new List<WorldMapCrownRequirement>();
			while (true)
			{
				// Without a length prefix the message runs to the end of the stream, and -1 from
				// ReadByte is the normal stop.
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				
				switch (keyByte)
				{
					case 8:
						// A repeated area field overwrites the earlier one, so the last value read
						// wins.
						instance.area = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						// Nested entries are always read through their length prefix, which
						// matches what Serialize writes.
						instance.dungeons.Add(WorldMapDungeon.DeserializeLengthDelimited(stream));
						continue;
					case 26:
						instance.crown_requirements.Add(WorldMapCrownRequirement.DeserializeLengthDelimited(stream));
						continue;
				
					default:
						// Keys not matched above, including unknown fields, are decoded starting
						// from the byte already read and then skipped. Field 0 cannot occur in
						// valid data and aborts decoding.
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

		public static WorldMapArea DeserializeLengthDelimited(Stream stream, WorldMapArea instance)
		{
			if(instance.dungeons == null)
				instance.dungeons = new List<WorldMapDungeon>();
			if(instance.crown_requirements == null)
				instance.crown_requirements = new List<WorldMapCrownRequirement>();
			// The varint length is added to the position just after it, giving the absolute end of
			// this message.
			long limit = ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// Landing exactly on the limit ends the message, and passing it means a field ran
				// over the declared length, which throws. Running out of stream before the limit
				// throws EndOfStreamException instead.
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
					case 18:
						instance.dungeons.Add(WorldMapDungeon.DeserializeLengthDelimited(stream));
						continue;
					case 26:
						instance.crown_requirements.Add(WorldMapCrownRequirement.DeserializeLengthDelimited(stream));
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

		public static WorldMapArea DeserializeLength(Stream stream, int length, WorldMapArea instance)
		{
			if(instance.dungeons == null)
				instance.dungeons = new List<WorldMapDungeon>();
			if(instance.crown_requirements == null)
				instance.crown_requirements = new List<WorldMapCrownRequirement>();
			// Same bounded loop as DeserializeLengthDelimited, but the caller supplies the length,
			// so no prefix is read.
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
					case 18:
						instance.dungeons.Add(WorldMapDungeon.DeserializeLengthDelimited(stream));
						continue;
					case 26:
						instance.crown_requirements.Add(WorldMapCrownRequirement.DeserializeLengthDelimited(stream));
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
	}
	
}
