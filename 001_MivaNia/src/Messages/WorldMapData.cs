/*
 * Encodes and decodes the top-level world-map message: a list of areas as field 1 and a list of
 * gold drops as field 2, both length-delimited. Serialize hands each area to
 * WorldMapArea.Serialize, which in turn serializes that area's dungeons, so one call writes the
 * whole tree. Each level patches its own length prefix after its content is written. Decoding
 * reverses this: WorldMapArea.DeserializeLengthDelimited and
 * GoldDropData.DeserializeLengthDelimited each read one entry up to its prefixed length inside the
 * outer loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
	[System.Serializable]
	public class WorldMapData : IWorldMapData
	{
		public WorldMapData(){}
		
		/// <summary>
		/// Key bytes below are 1*8+2 = 10 for areas and 2*8+2 = 18 for gold drops, both wire type
		/// 2.
		/// </summary>
		public const int areasFieldID = 1;
		
		public const int gold_dropsFieldID = 2;

		/// <summary>
		/// Writes every area, then every gold drop. A null list is not written.
		/// </summary>
		public static void Serialize(Stream stream, IWorldMapData instance)
		{
			// This message has no scalar field, so an instance with both lists null writes nothing
			// at all.
			if(instance.Iareas != null)
			{
				foreach(var elem in instance.Iareas)
				{
					//areas
					stream.WriteByte(10);
					// Position of the one-byte length placeholder for this area entry.
					var pos_areas = stream.Position;
					stream.WriteByte(0); //length (will be overwritten later)
					
					WorldMapArea.Serialize(stream, elem);
					
					var endPos_areas = stream.Position;
					// Bytes written for the area, not counting the placeholder: a placeholder at 0
					// and an end at 300 give 299.
					uint size_areas = (uint)(endPos_areas - pos_areas - 1);
					if(size_areas < 128)
					{
						stream.Position = pos_areas;
						stream.WriteByte((byte)size_areas);
						stream.Position = endPos_areas;
					}
					else //Need to move data forward to make room for the extra length field
					{
						// A 299-byte area needs a two-byte varint length, so the area is written
						// again after it, starting one byte later and covering the first copy. In
						// this case the area and everything nested in it is serialized twice.
						stream.Position = pos_areas;
						ProtocolParser.WriteUInt32(stream, size_areas);
						WorldMapArea.Serialize(stream, elem);
					}
				}
			}
		
			if(instance.Igold_drops != null)
			{
				foreach(var elem in instance.Igold_drops)
				{
					//gold_drops
					stream.WriteByte(18);
					// Gold drops use the same reserve, serialize and patch sequence as areas.
					var pos_gold_drops = stream.Position;
					stream.WriteByte(0); //length (will be overwritten later)
					
					GoldDropData.Serialize(stream, elem);
					
					var endPos_gold_drops = stream.Position;
					uint size_gold_drops = (uint)(endPos_gold_drops - pos_gold_drops - 1);
					if(size_gold_drops < 128)
					{
						stream.Position = pos_gold_drops;
						stream.WriteByte((byte)size_gold_drops);
						stream.Position = endPos_gold_drops;
					}
					else //Need to move data forward to make room for the extra length field
					{
						stream.Position = pos_gold_drops;
						ProtocolParser.WriteUInt32(stream, size_gold_drops);
						GoldDropData.Serialize(stream, elem);
					}
				}
			}
		}
		public List<WorldMapArea> areas { get; set; }

		public IEnumerable<IWorldMapArea> Iareas
		{ 
			get
			{
				// ToArray returns a snapshot, so changes to the list during a later enumeration do
				// not affect it. A null list gives null.
				return areas == null ? null : areas.ToArray();
			}
		}
		public List<GoldDropData> gold_drops { get; set; }

		public IEnumerable<IGoldDropData> Igold_drops
		{ 
			get
			{
				// Snapshot copy of the list, null when gold_drops is null.
				return gold_drops == null ? null : gold_drops.ToArray();
			}
		}

		public static WorldMapData Deserialize(Stream stream)
		{
			WorldMapData instance = new WorldMapData();
			Deserialize(stream, instance);
			return instance;
		}
		public static WorldMapData DeserializeLengthDelimited(Stream stream)
		{
			WorldMapData instance = new WorldMapData();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		public static WorldMapData DeserializeLength(Stream stream, int length)
		{
			WorldMapData instance = new WorldMapData();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		/// <summary>
		/// Reads the whole buffer as one message with no length prefix.
		/// </summary>
		public static WorldMapData Deserialize(byte[] buffer)
		{
			WorldMapData instance = new WorldMapData();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static WorldMapData Deserialize(byte[] buffer, WorldMapData instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static WorldMapData Deserialize(Stream stream, WorldMapData instance)
		{
			// Missing lists are created, and existing lists on a reused instance are appended to.
			if(instance.areas == null)
				instance.areas = new List<WorldMapArea>();
			if(instance.gold_drops == null)
				instance.gold_drops = new List<GoldDropData>();
			while (true)
			{
				// The end of the stream is the normal end of an unprefixed message.
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				
				switch (keyByte)
				{
					case 10:
						// Each area carries its own length prefix, which bounds how far
						// WorldMapArea reads.
						instance.areas.Add(WorldMapArea.DeserializeLengthDelimited(stream));
						continue;
					case 18:
						instance.gold_drops.Add(GoldDropData.DeserializeLengthDelimited(stream));
						continue;
				
					default:
						// Other keys are decoded starting from the byte already read and then
						// skipped; field 0 aborts decoding.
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

		public static WorldMapData DeserializeLengthDelimited(Stream stream, WorldMapData instance)
		{
			if(instance.areas == null)
				instance.areas = new List<WorldMapArea>();
			if(instance.gold_drops == null)
				instance.gold_drops = new List<GoldDropData>();
			// Absolute end position: the prefixed length plus the position just after the prefix.
			long limit = ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// Stopping exactly at the limit ends the message, and going past it throws;
				// running out of stream first throws EndOfStreamException.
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
					case 10:
						instance.areas.Add(WorldMapArea.DeserializeLengthDelimited(stream));
						continue;
					case 18:
						instance.gold_drops.Add(GoldDropData.DeserializeLengthDelimited(stream));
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

		public static WorldMapData DeserializeLength(Stream stream, int length, WorldMapData instance)
		{
			if(instance.areas == null)
				instance.areas = new List<WorldMapArea>();
			if(instance.gold_drops == null)
				instance.gold_drops = new List<GoldDropData>();
			// The caller supplies the length, so no prefix is read before the loop.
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
					case 10:
						instance.areas.Add(WorldMapArea.DeserializeLengthDelimited(stream));
						continue;
					case 18:
						instance.gold_drops.Add(GoldDropData.DeserializeLengthDelimited(stream));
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
