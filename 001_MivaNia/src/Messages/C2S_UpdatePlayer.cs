/*
 * Encodes a client-to-server message whose only field is an optional string, player_id, sent as
 * protocol buffers field 1 through ProtocolParser, and reads it back from a stream or byte array.
 * The Deserialize overloads share one loop and differ only in whether they stop at end of stream,
 * after a varint length prefix, or after a length the caller gives.
 */
using System;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class C2S_UpdatePlayer : IC2S_UpdatePlayer
	{
		public const int player_idFieldID = 1;

		public C2S_UpdatePlayer()
		{
		}

		public string player_id { get; set; }

		public static void Serialize(Stream stream, IC2S_UpdatePlayer instance)
		{
			// When player_id is null nothing is written, so the serialized message is zero bytes
			// long.
			if(instance.player_id != null)
			{
				//Field
				stream.WriteByte(10);
				// Key 10 is field 1 with wire type 2 (1 << 3 | 2), the length-delimited type used
				// for strings.
				ProtocolParser.WriteStringX(stream, instance.player_id);
			}

		}
		
		/// <summary>
		/// Read an object from the stream
		/// </summary>
		public static C2S_UpdatePlayer Deserialize(Stream stream)
		{
			var instance = new C2S_UpdatePlayer();
			Deserialize(stream, instance);
			return instance;
		}

		/// <summary>
		/// Read an object, length delimited, from the stream
		/// </summary>
		public static C2S_UpdatePlayer DeserializeLengthDelimited(Stream stream)
		{
			var instance = new C2S_UpdatePlayer();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		/// <summary>
		/// Read an object, with known length, from the stream
		/// </summary>
		public static C2S_UpdatePlayer DeserializeLength(Stream stream, int length)
		{
			var instance = new C2S_UpdatePlayer();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static C2S_UpdatePlayer Deserialize(byte[] buffer)
		{
			var instance = new C2S_UpdatePlayer();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static C2S_UpdatePlayer Deserialize(byte[] buffer, C2S_UpdatePlayer instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads to the end of the stream. An empty stream returns the instance unchanged, so
		/// player_id keeps its prior value, which is null for a fresh instance.
		/// </summary>
		public static C2S_UpdatePlayer Deserialize(Stream stream, C2S_UpdatePlayer instance)
		{
			while (true)
			{
				var keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				switch (keyByte)
				{
					case 10:
						// If field 1 appears more than once, each occurrence overwrites the last,
						// so the final one wins.
						instance.player_id = ProtocolParser.ReadString(stream);
						continue;
				  default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if (key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			
			return instance;
		}

		public static C2S_UpdatePlayer DeserializeLengthDelimited(Stream stream, C2S_UpdatePlayer instance)
		{
			// The prefix counts only the body bytes after it; for example, an empty message is the
			// single byte 0, which sets limit to the current position so the loop never runs.
			long length = ProtocolParser.ReadUInt32(stream);
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				var keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
				switch (keyByte)
				{
					case 10:
						instance.player_id = ProtocolParser.ReadString(stream);
						continue;
				  default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if (key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}

			// Rejects a string whose bytes ran past the end given by the prefix.
			if(stream.Position != limit)
			    throw new global::System.InvalidOperationException("Read past max limit");
			
			return instance;
		}

		public static C2S_UpdatePlayer DeserializeLength(Stream stream, int length, C2S_UpdatePlayer instance)
		{
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				var keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
				switch (keyByte)
				{
					case 10:
						instance.player_id = ProtocolParser.ReadString(stream);
						continue;
				  default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if (key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}

			// Rejects a field that began inside the given length but ended past it.
			if(stream.Position != limit)
			    throw new global::System.InvalidOperationException("Read past max limit");
			
			return instance;
		}
	}

}
