/*
 * Reads and writes a message made of a repeated list of DungeonLocation items in protocol buffer
 * wire format, with each item stored as field 1 behind a varint length prefix. Serialize goes
 * through Ilocations and writes each item after tag byte 10, then fills in the length once the
 * item's size is known. Every Deserialize overload creates or takes an instance, makes sure
 * locations is a list, and appends one item for each field 1 record it meets. Unknown fields are
 * skipped through ProtocolParser. Deserialize(stream, instance) reads until the stream runs out,
 * while DeserializeLength stops exactly at a byte limit.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class C2S_DungeonLeaderboards: IC2S_DungeonLeaderboards
	{
		
		public C2S_DungeonLeaderboards()
		{
		}
		
		/// <summary>
		/// Serialize an instance of C2S_DungeonLeaderboards into the supplied stream.
		/// </summary>
		/// <param name="stream">Stream to serialize to.</param>
		/// <param name="instance">Instance to be serialized.</param>
		public static void Serialize(System.IO.Stream stream, IC2S_DungeonLeaderboards instance)
		{
			// A null list writes no bytes at all, and a reader then ends up with an empty list.
			if(instance.Ilocations != null)
			{
				foreach(IDungeonLocation item in instance.Ilocations)
				{
					// Tag 10 is field 1 with wire type 2 (length-delimited), since 1 << 3 | 2 =
					// 10.
					stream.WriteByte(10);
					var pos = stream.Position;
					// This byte is a placeholder for the length; Position is set below, so the
					// stream must be seekable.
					stream.WriteByte(0);
					DungeonLocation.Serialize(stream, item);
					var newPos = stream.Position;
					// The size counts only the item's bytes and leaves out the placeholder: if pos
					// is 5 and the stream ends at 46, size is 40.
					var size = (uint)(newPos - pos - 1);
					// A varint stores 0 to 127 in a single byte, so such a size fits exactly into
					// the placeholder.
					if(size < 128)
					{
						stream.Position = pos;
						stream.WriteByte((byte)size);
						stream.Position = newPos;
					}
					else
					{
						// Larger sizes need a multi-byte varint (200 becomes 0xC8 0x01), which
						// would overwrite the item's first byte. So the length is written from pos
						// and the item is serialized a second time right after it, over the first
						// copy.
						stream.Position = pos;
						SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, size);
						DungeonLocation.Serialize(stream, item);
					}
				}
			}
		}
		
		public const int locationsFieldID = 1;

		public List<DungeonLocation> locations { get; set; }
		
		
		public IEnumerable<IDungeonLocation> Ilocations
		{
			// ToArray hands out a new array, so later changes to the list do not alter what a
			// caller is enumerating; the result is null when no list is set.
			get { return locations == null ? null : locations.ToArray(); }
		}

		#region Static serializer methods

		public static C2S_DungeonLeaderboards Deserialize(System.IO.Stream stream)
		{
			var instance = new C2S_DungeonLeaderboards();
			Deserialize(stream, instance);
			return instance;
		}

		public static C2S_DungeonLeaderboards DeserializeLengthDelimited(System.IO.Stream stream)
		{
			var instance = new C2S_DungeonLeaderboards();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static C2S_DungeonLeaderboards DeserializeLength(System.IO.Stream stream, int length)
		{
			var instance = new C2S_DungeonLeaderboards();
			DeserializeLength(stream, length, instance);
			return instance;
		}


		public static C2S_DungeonLeaderboards Deserialize(byte[] buffer)
		{
			var instance = new C2S_DungeonLeaderboards();
			using(var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static C2S_DungeonLeaderboards Deserialize(byte[] buffer, C2S_DungeonLeaderboards instance)
		{
			using(var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}


		public static C2S_DungeonLeaderboards Deserialize(System.IO.Stream stream, C2S_DungeonLeaderboards instance)
		{
			// The list is not cleared, so reading into an instance that already has items appends
			// to them.
			if(instance.locations == null)
				instance.locations = new List<DungeonLocation>();
			while(true)
			{
				int field = stream.ReadByte();
				switch(field)
				{
					case -1: // end of stream
						return instance;
					case 10:
					{
						instance.locations.Add(DungeonLocation.DeserializeLengthDelimited(stream));
						continue;
					}
					default:
						{
							// ReadKey decodes the field number and wire type, starting from the
							// byte already read; field 0 never occurs in valid protobuf data.
							var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)field, stream);

							if(key.Field == 0)
								throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

							// SkipKey consumes the unknown field's value according to its wire
							// type, so its content is dropped.
							global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
							continue;
						}
				}
			}
		}

		public static C2S_DungeonLeaderboards DeserializeLengthDelimited(System.IO.Stream stream, C2S_DungeonLeaderboards instance)
		{
			if(instance.locations == null)
				instance.locations = new List<DungeonLocation>();
			long length = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			return DeserializeLength(stream, (int)length, instance);
		}

		public static C2S_DungeonLeaderboards DeserializeLength(System.IO.Stream stream, int length, C2S_DungeonLeaderboards instance)
		{
			if(instance.locations == null)
				instance.locations = new List<DungeonLocation>();
			// The limit is measured from the current position, so length must count only this
			// message's bytes.
			long endPosition = stream.Position + length;
			while(true)
			{
				if(stream.Position >= endPosition)
				{
					// Stopping past the limit means a nested item read beyond the declared length.
					if(stream.Position == endPosition)
						break;
					else
						throw new System.InvalidOperationException("Read past max limit");
				}
				int field = stream.ReadByte();
				switch(field)
				{
					case -1: // end of stream
						// Here the stream running out before the limit is an error, unlike the
						// unbounded Deserialize.
						throw new System.IO.EndOfStreamException();
					case 10:
					{
						instance.locations.Add(DungeonLocation.DeserializeLengthDelimited(stream));
						continue;
					}
					default:
						{
							var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)field, stream);

							if(key.Field == 0)
								throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

							global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
							continue;
						}
				}
			}

			return instance;
		}
		#endregion
	}
	
}
