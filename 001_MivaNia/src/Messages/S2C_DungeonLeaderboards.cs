/*
 * Reads and writes a message made of a repeated list of DungeonLeaderboard items in protocol
 * buffer wire format, with each item stored as field 1 behind a varint length prefix. Serialize
 * enumerates Ileaderboards, writes each item after tag byte 10, and fills in the length
 * afterwards. Every Deserialize overload creates or takes an instance, makes sure leaderboards is
 * a list, and appends one item for each field 1 record. Unknown fields are skipped through
 * ProtocolParser. The plain Deserialize stops when the stream ends, while DeserializeLength stops
 * at a given byte count.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class S2C_DungeonLeaderboards: IS2C_DungeonLeaderboards
	{
		
		public S2C_DungeonLeaderboards()
		{
		}
		
		/// <summary>
		/// Serialize an instance of S2C_DungeonLeaderboards into the supplied stream.
		/// </summary>
		/// <param name="stream">Stream to serialize to.</param>
		/// <param name="instance">Instance to be serialized.</param>
		public static void Serialize(System.IO.Stream stream, IS2C_DungeonLeaderboards instance)
		{
			// When leaderboards is null, no field is emitted and a reader sees an empty list.
			if(instance.Ileaderboards != null)
			{
				foreach(IDungeonLeaderboard item in instance.Ileaderboards)
				{
					// 10 is the key for field 1 with wire type 2 (length-delimited).
					stream.WriteByte(10);
					var pos = stream.Position;
					// A one-byte placeholder for the length; this relies on a seekable stream,
					// because Position is moved back to it.
					stream.WriteByte(0);
					DungeonLeaderboard.Serialize(stream, item);
					var newPos = stream.Position;
					// The size is the number of item bytes after the placeholder: placeholder at
					// 12 and stream at 142 gives 129.
					var size = (uint)(newPos - pos - 1);
					// Sizes up to 127 fit in a one-byte varint, so the placeholder is simply
					// overwritten in place.
					if(size < 128)
					{
						stream.Position = pos;
						stream.WriteByte((byte)size);
						stream.Position = newPos;
					}
					else
					{
						// At 128 or more the varint needs at least two bytes (129 is 0x81 0x01),
						// so the item is written a second time after the longer prefix, replacing
						// the first copy.
						stream.Position = pos;
						SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, size);
						DungeonLeaderboard.Serialize(stream, item);
					}
				}
			}
		}
		
		public const int leaderboardsFieldID = 1;

		public List<DungeonLeaderboard> leaderboards { get; set; }
		
		
		public IEnumerable<IDungeonLeaderboard> Ileaderboards
		{
			// Returns a copy of the list as an array, or null when no list exists.
			get { return leaderboards == null ? null : leaderboards.ToArray(); }
		}

		#region Static serializer methods

		public static S2C_DungeonLeaderboards Deserialize(System.IO.Stream stream)
		{
			var instance = new S2C_DungeonLeaderboards();
			Deserialize(stream, instance);
			return instance;
		}

		public static S2C_DungeonLeaderboards DeserializeLengthDelimited(System.IO.Stream stream)
		{
			var instance = new S2C_DungeonLeaderboards();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static S2C_DungeonLeaderboards DeserializeLength(System.IO.Stream stream, int length)
		{
			var instance = new S2C_DungeonLeaderboards();
			DeserializeLength(stream, length, instance);
			return instance;
		}


		public static S2C_DungeonLeaderboards Deserialize(byte[] buffer)
		{
			var instance = new S2C_DungeonLeaderboards();
			using(var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_DungeonLeaderboards Deserialize(byte[] buffer, S2C_DungeonLeaderboards instance)
		{
			using(var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}


		public static S2C_DungeonLeaderboards Deserialize(System.IO.Stream stream, S2C_DungeonLeaderboards instance)
		{
			// Items already present are kept, so reusing an instance adds the new items after
			// them.
			if(instance.leaderboards == null)
				instance.leaderboards = new List<DungeonLeaderboard>();
			while(true)
			{
				int field = stream.ReadByte();
				switch(field)
				{
					case -1: // end of stream
						return instance;
					case 10:
					{
						instance.leaderboards.Add(DungeonLeaderboard.DeserializeLengthDelimited(stream));
						continue;
					}
					default:
						{
							// Any key other than 10 is decoded in full here; a field number of 0
							// stops the read with an exception.
							var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)field, stream);

							if(key.Field == 0)
								throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

							// The value of an unrecognized field is consumed and dropped, so newer
							// senders can add fields.
							global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
							continue;
						}
				}
			}
		}

		public static S2C_DungeonLeaderboards DeserializeLengthDelimited(System.IO.Stream stream, S2C_DungeonLeaderboards instance)
		{
			if(instance.leaderboards == null)
				instance.leaderboards = new List<DungeonLeaderboard>();
			long length = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			return DeserializeLength(stream, (int)length, instance);
		}

		public static S2C_DungeonLeaderboards DeserializeLength(System.IO.Stream stream, int length, S2C_DungeonLeaderboards instance)
		{
			if(instance.leaderboards == null)
				instance.leaderboards = new List<DungeonLeaderboard>();
			// Fields are read until the stream reaches exactly this position.
			long endPosition = stream.Position + length;
			while(true)
			{
				if(stream.Position >= endPosition)
				{
					// Overshooting means a nested leaderboard consumed more bytes than the outer
					// length allowed.
					if(stream.Position == endPosition)
						break;
					else
						throw new System.InvalidOperationException("Read past max limit");
				}
				int field = stream.ReadByte();
				switch(field)
				{
					case -1: // end of stream
						// A premature end inside a length-bounded message is reported as an error
						// rather than returned.
						throw new System.IO.EndOfStreamException();
					case 10:
					{
						instance.leaderboards.Add(DungeonLeaderboard.DeserializeLengthDelimited(stream));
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
