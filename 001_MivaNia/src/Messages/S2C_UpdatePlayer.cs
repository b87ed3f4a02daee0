/*
 * Carries a server-to-client update with an optional nested PlayerData and an int server_time, in
 * protocol buffers format through ProtocolParser. Serialize writes the player as a length-prefixed
 * field 1 when it is present, and always writes server_time as field 2. The Deserialize overloads
 * share a key-byte loop that merges a nested player into any existing one. They stop at end of
 * stream, after a varint length prefix, or after a length the caller gives.
 */
using System;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class S2C_UpdatePlayer : IS2C_UpdatePlayer
	{
		public const int playerFieldID = 1;
		public const int server_timeFieldID = 2;

		public S2C_UpdatePlayer()
		{
		}

		public PlayerData player { get; set; }

		public IPlayerData Iplayer
		{
  		  get { return this.player; }
		}

		/// <summary>
		/// This is an int, unlike the long server_time in S2C_SpeedUpHeroUpgrade; on read, the
		/// 64-bit varint is cast to int, which keeps only its low 32 bits.
		/// </summary>
		public int server_time { get; set; }

		public static void Serialize(Stream stream, IS2C_UpdatePlayer instance)
		{
			// Skipped when null, so the message can consist of the server_time field alone.
			if(instance.Iplayer != null)
			{
				//Field
				stream.WriteByte(10);
				//Length placeholder
				var pos_player = stream.Position;
				stream.WriteByte(0);
				PlayerData.Serialize(stream, instance.Iplayer);
				var endPos = stream.Position;
				// Counts the nested body without the placeholder; for example, a placeholder at 1
				// and an end at 40 give 40 - 1 - 1 = 38, which fits in the single byte.
				var length = (uint)(endPos - pos_player - 1L);
				if(length < 128)
				{
					stream.Position = pos_player;
					stream.WriteByte((byte)length);
					stream.Position = endPos;
				}
				else
				{
					//Inserts length as Base 128 Varint in the placeholder (1 length byte, 4 data bytes)
					stream.Position = pos_player;
					// At 128 bytes or more, the varint length is written at the placeholder
					// position and the player is serialized a second time after it.
					ProtocolParser.WriteUInt32(stream, length);
					PlayerData.Serialize(stream, instance.Iplayer);
				}
			}

			//Field
			stream.WriteByte(16);
			// Key 16 is field 2 with the varint wire type; server_time is written even when it is
			// 0.
			ProtocolParser.WriteUInt64(stream, (ulong)instance.server_time);

		}
		
		/// <summary>
		/// Read an object from the stream
		/// </summary>
		public static S2C_UpdatePlayer Deserialize(Stream stream)
		{
			var instance = new S2C_UpdatePlayer();
			Deserialize(stream, instance);
			return instance;
		}

		/// <summary>
		/// Read an object, length delimited, from the stream
		/// </summary>
		public static S2C_UpdatePlayer DeserializeLengthDelimited(Stream stream)
		{
			var instance = new S2C_UpdatePlayer();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		/// <summary>
		/// Read an object, with known length, from the stream
		/// </summary>
		public static S2C_UpdatePlayer DeserializeLength(Stream stream, int length)
		{
			var instance = new S2C_UpdatePlayer();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static S2C_UpdatePlayer Deserialize(byte[] buffer)
		{
			var instance = new S2C_UpdatePlayer();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_UpdatePlayer Deserialize(byte[] buffer, S2C_UpdatePlayer instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_UpdatePlayer Deserialize(Stream stream, S2C_UpdatePlayer instance)
		{
			while (true)
			{
				var keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				switch (keyByte)
				{
					case 10:
						// The nested reader consumes its own length prefix, so it stops at the
						// player's end and the outer loop resumes with the next key.
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
						continue;
					case 16:
						// The cast keeps the low 32 bits, so a negative server_time, written as a
						// ten-byte varint, comes back as the same int.
						instance.server_time = (int)ProtocolParser.ReadUInt64(stream);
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

		public static S2C_UpdatePlayer DeserializeLengthDelimited(Stream stream, S2C_UpdatePlayer instance)
		{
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
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
						continue;
					case 16:
						instance.server_time = (int)ProtocolParser.ReadUInt64(stream);
						continue;
				  default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if (key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}

			// Throws when the last field read ran past the limit set by the prefix.
			if(stream.Position != limit)
			    throw new global::System.InvalidOperationException("Read past max limit");
			
			return instance;
		}

		public static S2C_UpdatePlayer DeserializeLength(Stream stream, int length, S2C_UpdatePlayer instance)
		{
			// The caller's length takes the place of a prefix; a length of 0 reads nothing and
			// returns the instance as it was given.
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				var keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
				switch (keyByte)
				{
					case 10:
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
						continue;
					case 16:
						instance.server_time = (int)ProtocolParser.ReadUInt64(stream);
						continue;
				  default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if (key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}

			if(stream.Position != limit)
			    throw new global::System.InvalidOperationException("Read past max limit");
			
			return instance;
		}
	}

}
