/*
 * Encodes and decodes a player's location record in the protocol buffer wire format: a camping
 * flag plus up to three nested DungeonLocation messages. Serialize writes precomputed key bytes
 * and back-patches the length prefix of each nested message, so it needs a seekable stream. The
 * Deserialize overloads either read until the stream ends or, through DeserializeLength, stop at a
 * byte limit. The length-delimited variants read a varint length first; a parent message uses them
 * to decode an embedded copy. Nested messages are decoded through
 * DungeonLocation.DeserializeLengthDelimited, which merges into an existing instance when one is
 * already set.
 */
using System;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class PlayerLocationData : global::MivaNia.Messages.IPlayerLocationData
	{
        public PlayerLocationData() {}

		/// <summary>
		/// These are schema field numbers. A key on the wire is (field &lt;&lt; 3) | wire type, so
		/// field 10 as a varint gives 80 (0x50). Field 20 as length-delimited gives 162, which is
		/// written as the varint bytes 0xA2 0x01.
		/// </summary>
		public const int campingFieldID = 10;
		public const int current_dungeonFieldID = 20;
		public const int last_dungeon_visitedFieldID = 30;
		public const int last_dungeon_finishedFieldID = 40;

		public static void Serialize(global::System.IO.Stream stream, global::MivaNia.Messages.IPlayerLocationData instance)
		{
			// Key for field 10, varint wire type. The flag is written unconditionally, so false
			// still costs two bytes.
			stream.WriteByte(0x50);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.camping);
			// A null nested message is left out entirely, and the reader then leaves the property
			// null.
			if (instance.Icurrent_dungeon != null)
			{
				stream.WriteByte(0xA2);
				stream.WriteByte(0x01);
				// One placeholder byte is reserved for the length, the body is written after it,
				// and the real size is measured from the stream position. Example: a 40-byte body
				// gives size 40, which fits in one varint byte and is patched in place.
				long pos_current_dungeon = stream.Position;
				stream.WriteByte(0);
				global::MivaNia.Messages.DungeonLocation.Serialize(stream, instance.Icurrent_dungeon);
				long endPos_current_dungeon = stream.Position;
				uint size_current_dungeon = (uint)(endPos_current_dungeon - pos_current_dungeon - 1);
				if (size_current_dungeon < 128)
				{
					stream.Position = pos_current_dungeon;
					stream.WriteByte((byte)size_current_dungeon);
					stream.Position = endPos_current_dungeon;
				}
				else
				{
					// A size of 128 or more needs a multi-byte varint (300 becomes 0xAC 0x02), so
					// the prefix spills into the first byte of the body. The body is then
					// serialized again right after the wider prefix, overwriting the first copy
					// and ending later in the stream.
					stream.Position = pos_current_dungeon;
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, size_current_dungeon);
					global::MivaNia.Messages.DungeonLocation.Serialize(stream, instance.Icurrent_dungeon);
				}
			}
			if (instance.Ilast_dungeon_visited != null)
			{
				// Key 0xF2 0x01 is field 30, length-delimited, with the same back-patching as
				// above.
				stream.WriteByte(0xF2);
				stream.WriteByte(0x01);
				long pos_last_dungeon_visited = stream.Position;
				stream.WriteByte(0);
				global::MivaNia.Messages.DungeonLocation.Serialize(stream, instance.Ilast_dungeon_visited);
				long endPos_last_dungeon_visited = stream.Position;
				uint size_last_dungeon_visited = (uint)(endPos_last_dungeon_visited - pos_last_dungeon_visited - 1);
				if (size_last_dungeon_visited < 128)
				{
					stream.Position = pos_last_dungeon_visited;
					stream.WriteByte((byte)size_last_dungeon_visited);
					stream.Position = endPos_last_dungeon_visited;
				}
				else
				{
					stream.Position = pos_last_dungeon_visited;
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, size_last_dungeon_visited);
					global::MivaNia.Messages.DungeonLocation.Serialize(stream, instance.Ilast_dungeon_visited);
				}
			}
			if (instance.Ilast_dungeon_finished != null)
			{
				// Key 0xC2 0x02 is field 40 (40 << 3 | 2 = 322), length-delimited.
				stream.WriteByte(0xC2);
				stream.WriteByte(0x02);
				long pos_last_dungeon_finished = stream.Position;
				stream.WriteByte(0);
				global::MivaNia.Messages.DungeonLocation.Serialize(stream, instance.Ilast_dungeon_finished);
				long endPos_last_dungeon_finished = stream.Position;
				uint size_last_dungeon_finished = (uint)(endPos_last_dungeon_finished - pos_last_dungeon_finished - 1);
				if (size_last_dungeon_finished < 128)
				{
					stream.Position = pos_last_dungeon_finished;
					stream.WriteByte((byte)size_last_dungeon_finished);
					stream.Position = endPos_last_dungeon_finished;
				}
				else
				{
					stream.Position = pos_last_dungeon_finished;
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, size_last_dungeon_finished);
					global::MivaNia.Messages.DungeonLocation.Serialize(stream, instance.Ilast_dungeon_finished);
				}
			}
		}
		
		public bool camping { get; set; }
		public DungeonLocation current_dungeon { get; set; }
		/// <summary>
		/// Read-only interface view that Serialize reads. It returns the same object as
		/// current_dungeon, so a null here means the field is not written.
		/// </summary>
		public global::MivaNia.Messages.IDungeonLocation Icurrent_dungeon
		{
			get
			{
				return current_dungeon;
			}
		}
		public DungeonLocation last_dungeon_visited { get; set; }
		public global::MivaNia.Messages.IDungeonLocation Ilast_dungeon_visited
		{
			get
			{
				return last_dungeon_visited;
			}
		}
		public DungeonLocation last_dungeon_finished { get; set; }
		public global::MivaNia.Messages.IDungeonLocation Ilast_dungeon_finished
		{
			get
			{
				return last_dungeon_finished;
			}
		}
	
		/// <summary>
		/// Reads fields until the stream ends, so the stream must hold exactly one unprefixed
		/// message. Use DeserializeLengthDelimited when more data follows.
		/// </summary>
		public static global::MivaNia.Messages.PlayerLocationData Deserialize(global::System.IO.Stream stream)
		{
			global::MivaNia.Messages.PlayerLocationData instance = new global::MivaNia.Messages.PlayerLocationData();
			Deserialize(stream, instance);
			return instance;
		}

		public static global::MivaNia.Messages.PlayerLocationData DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			global::MivaNia.Messages.PlayerLocationData instance = new global::MivaNia.Messages.PlayerLocationData();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static global::MivaNia.Messages.PlayerLocationData DeserializeLength(global::System.IO.Stream stream, int length)
		{
			global::MivaNia.Messages.PlayerLocationData instance = new global::MivaNia.Messages.PlayerLocationData();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		/// <summary>
		/// Wraps the buffer in a MemoryStream that is disposed after reading, and treats the whole
		/// buffer as one message.
		/// </summary>
		public static global::MivaNia.Messages.PlayerLocationData Deserialize(byte[] buffer)
		{
			global::MivaNia.Messages.PlayerLocationData instance = new global::MivaNia.Messages.PlayerLocationData();
			using(var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Decodes into an existing instance. Fields present in the buffer overwrite scalars and
		/// merge into nested messages, while absent fields keep their values.
		/// </summary>
		public static global::MivaNia.Messages.PlayerLocationData Deserialize(byte[] buffer, global::MivaNia.Messages.PlayerLocationData instance)
		{
			using(var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Core decoder for an unbounded stream, where reaching the end of the stream is the normal
		/// stop rather than an error.
		/// </summary>
		public static global::MivaNia.Messages.PlayerLocationData Deserialize(global::System.IO.Stream stream, global::MivaNia.Messages.PlayerLocationData instance)
		{
			while(true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				switch (keyByte)
				{
					// Fast path: 80 is the complete one-byte key for camping, so no key decoding
					// is needed.
					case 80:
					instance.camping = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					default:
						// Any other key may span more bytes. ReadKey combines the first byte with
						// any continuation bytes to get the field number and wire type.
						Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						switch (key.Field)
						{
							// Field 0 is never valid in the format, so seeing it signals a
							// misaligned or corrupt stream.
							case 0:
								throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
							case current_dungeonFieldID:
							if(key.WireType == Wire.LengthDelimited)
							{
							// A repeated occurrence of the field merges into the existing
							// DungeonLocation rather than replacing it.
							if(instance.current_dungeon == null)
								instance.current_dungeon = global::MivaNia.Messages.DungeonLocation.DeserializeLengthDelimited(stream);
							else
								global::MivaNia.Messages.DungeonLocation.DeserializeLengthDelimited(stream, instance.current_dungeon);
								continue;
							}
							break;
							case last_dungeon_visitedFieldID:
							if(key.WireType == Wire.LengthDelimited)
							{
							if(instance.last_dungeon_visited == null)
								instance.last_dungeon_visited = global::MivaNia.Messages.DungeonLocation.DeserializeLengthDelimited(stream);
							else
								global::MivaNia.Messages.DungeonLocation.DeserializeLengthDelimited(stream, instance.last_dungeon_visited);
								continue;
							}
							break;
							case last_dungeon_finishedFieldID:
							if(key.WireType == Wire.LengthDelimited)
							{
							if(instance.last_dungeon_finished == null)
								instance.last_dungeon_finished = global::MivaNia.Messages.DungeonLocation.DeserializeLengthDelimited(stream);
							else
								global::MivaNia.Messages.DungeonLocation.DeserializeLengthDelimited(stream, instance.last_dungeon_finished);
								continue;
							}
							break;
							// Unknown field numbers are skipped by their wire type, so data that
							// carries extra fields still decodes.
							default:
								ProtocolParser.SkipKey(stream, key);
								break;
						}
						continue;
				}
			}
			return instance;
		}

		/// <summary>
		/// Reads the varint length prefix that a parent writes before an embedded copy, then
		/// decodes exactly that many bytes.
		/// </summary>
		public static global::MivaNia.Messages.PlayerLocationData DeserializeLengthDelimited(global::System.IO.Stream stream, global::MivaNia.Messages.PlayerLocationData instance)
		{
			long length = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			return DeserializeLength(stream, (int)length, instance);
		}

		public static global::MivaNia.Messages.PlayerLocationData DeserializeLength(global::System.IO.Stream stream, int length, global::MivaNia.Messages.PlayerLocationData instance)
		{
			// The limit is absolute in stream coordinates, so the stream must report Position.
			// Example: at position 100 with length 12, decoding stops at 112.
			long endPosition = stream.Position + length;
			while(true)
			{
				// Landing exactly on the limit ends the message. Overshooting means a field
				// straddled the boundary, and that is reported instead of consuming bytes that
				// belong to the parent.
				if (stream.Position >= endPosition)
				{
					if (stream.Position == endPosition)
						break;
					else
						throw new System.InvalidOperationException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				// Unlike the unbounded decoder, running out of data before the limit is an error,
				// because the prefix promised more bytes.
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				switch (keyByte)
				{
					case 80:
					instance.camping = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					default:
						Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						switch (key.Field)
						{
							case 0:
								throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
							case current_dungeonFieldID:
							if(key.WireType == Wire.LengthDelimited)
							{
							if(instance.current_dungeon == null)
								instance.current_dungeon = global::MivaNia.Messages.DungeonLocation.DeserializeLengthDelimited(stream);
							else
								global::MivaNia.Messages.DungeonLocation.DeserializeLengthDelimited(stream, instance.current_dungeon);
								continue;
							}
							break;
							case last_dungeon_visitedFieldID:
							if(key.WireType == Wire.LengthDelimited)
							{
							if(instance.last_dungeon_visited == null)
								instance.last_dungeon_visited = global::MivaNia.Messages.DungeonLocation.DeserializeLengthDelimited(stream);
							else
								global::MivaNia.Messages.DungeonLocation.DeserializeLengthDelimited(stream, instance.last_dungeon_visited);
								continue;
							}
							break;
							case last_dungeon_finishedFieldID:
							if(key.WireType == Wire.LengthDelimited)
							{
							if(instance.last_dungeon_finished == null)
								instance.last_dungeon_finished = global::MivaNia.Messages.DungeonLocation.DeserializeLengthDelimited(stream);
							else
								global::MivaNia.Messages.DungeonLocation.DeserializeLengthDelimited(stream, instance.last_dungeon_finished);
								continue;
							}
							break;
							default:
								ProtocolParser.SkipKey(stream, key);
								break;
						}
						continue;
				}
			}
			return instance;
		}
	}
	
}
