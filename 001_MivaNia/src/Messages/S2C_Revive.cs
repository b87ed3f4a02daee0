/*
 * Encodes and decodes a message carrying one nested PlayerData as length-prefixed protocol buffers
 * field 1 through the SilentOrbit parser. Serialize writes key 10, a one-byte placeholder and the
 * serialized player, then overwrites the placeholder with the real length. It writes the player
 * again if the length varint outgrows the single byte. Readers send key 10 to
 * PlayerData.DeserializeLengthDelimited and skip all other keys by wire type. They stop at end of
 * stream, at a varint prefix, or after a count the caller gives.
 */
using System;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class S2C_Revive : IS2C_Revive
	{
		
		public S2C_Revive()
		{
		}
		
		public static void Serialize(global::System.IO.Stream stream, IS2C_Revive instance)
		{
			if(instance.Iplayer != null)
			{
				//Key
				stream.WriteByte(10);
				var writePlayerLengthPos = stream.Position;
				// Writing a zero first moves the stream past the slot, so the player lands after
				// it.
				stream.WriteByte(0); //LEN
				PlayerData.Serialize(stream, instance.Iplayer);
				var writePlayerEndPos = stream.Position;
				// Subtracting one drops the placeholder itself from the count; a 130-byte player
				// gives 130 and takes the else branch.
				var writePlayerLength = (uint)(writePlayerEndPos - writePlayerLengthPos - 1);
				if(writePlayerLength < 128)
				{
					stream.Position = writePlayerLengthPos;
					stream.WriteByte((byte)writePlayerLength);
					// Seeking back to the end matters, since otherwise the next write would land
					// right after the length byte, inside the player data.
					stream.Position = writePlayerEndPos;
				}
				else
				{
					//Inserts the length of the packet into the stream.
					stream.Position = writePlayerLengthPos;
					SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, writePlayerLength);
					
					// The length varint just written now covers the start of the earlier player
					// bytes, so the player is written afresh from the current position.
					PlayerData.Serialize(stream, instance.Iplayer);
				}
			}
		}
		
		public PlayerData player
		{
			get;
			set;
		}
		public IPlayerData Iplayer
		{
			// There is no setter here; assign player to change what Serialize writes.
			get { return player; }
		}
		
		public const int playerFieldID = 1;
		
		
		public static S2C_Revive Deserialize(global::System.IO.Stream stream)
		{
			var instance = new S2C_Revive();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static S2C_Revive DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			var instance = new S2C_Revive();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static S2C_Revive DeserializeLength(global::System.IO.Stream stream, int length)
		{
			var instance = new S2C_Revive();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static S2C_Revive Deserialize(byte[] buffer)
		{
			var instance = new S2C_Revive();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		public static S2C_Revive Deserialize(byte[] buffer, S2C_Revive instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		public static S2C_Revive Deserialize(global::System.IO.Stream stream, S2C_Revive instance)
		{
			while (true)
			{
				var keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				switch (keyByte)
				{
					case 10:
						// A second key 10 in the stream reuses the player built by the first,
						// rather than discarding it.
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
						continue;
					default:
						var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						if (key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						break;
				}
			}
			
			return instance;
		}
		
		public static S2C_Revive DeserializeLengthDelimited(global::System.IO.Stream stream, S2C_Revive instance)
		{
			// The absolute end position is the prefix value plus the position just after the
			// prefix bytes.
			long length = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			length += stream.Position;
			while (stream.Position < length)
			{
				var key = stream.ReadByte();
				if (key == -1)
					throw new global::System.IO.EndOfStreamException();
				switch (key)
				{
					case 10:
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
						continue;
					default:
						var key1 = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)key, stream);
						if (key1.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key1);
						break;
				}
			}
			
			if (stream.Position != length)
				throw new global::System.InvalidOperationException("Read past max limit");
			return instance;
		}
		
		public static S2C_Revive DeserializeLength(global::System.IO.Stream stream, int length, S2C_Revive instance)
		{
			// A negative length puts the end before the current position, so the loop is skipped
			// and the check below throws InvalidOperationException.
			long endPosition = stream.Position + length;
			while (stream.Position < endPosition)
			{
				var key = stream.ReadByte();
				if (key == -1)
					throw new global::System.IO.EndOfStreamException();
				switch (key)
				{
					case 10:
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
						continue;
					default:
						var key1 = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)key, stream);
						if (key1.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key1);
						break;
				}
			}
			
			if (stream.Position != endPosition)
				throw new global::System.InvalidOperationException("Read past max limit");
			return instance;
		}
	}
}
