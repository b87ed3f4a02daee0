/*
 * Encodes and decodes a message wrapping one PlayerData as protocol buffers field 1 through the
 * SilentOrbit parser. The write path emits key 10, reserves a length byte, serializes the player,
 * then seeks back to record its size. It serializes a second time only when the size needs a
 * multi-byte varint. The read paths match key byte 10 to fill the nested player and skip any other
 * field by wire type. Bounded reads also compare the final position with the expected end.
 */
using System;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class S2C_UnlockHero : IS2C_UnlockHero
	{
		
		public S2C_UnlockHero()
		{
		}
		
		public static void Serialize(global::System.IO.Stream stream, IS2C_UnlockHero instance)
		{
			// With no player the method returns without writing, so a player-less message is an
			// empty encoding on the wire.
			if(instance.Iplayer != null)
			{
				//Key
				stream.WriteByte(10);
				var writePlayerLengthPos = stream.Position;
				stream.WriteByte(0); //LEN
				PlayerData.Serialize(stream, instance.Iplayer);
				var writePlayerEndPos = stream.Position;
				// For example, key at 0, placeholder at 1 and player bytes 2 through 91 leave the
				// end at 92, so the length is 92 - 1 - 1 = 90.
				var writePlayerLength = (uint)(writePlayerEndPos - writePlayerLengthPos - 1);
				if(writePlayerLength < 128)
				{
					stream.Position = writePlayerLengthPos;
					stream.WriteByte((byte)writePlayerLength);
					stream.Position = writePlayerEndPos;
				}
				else
				{
					//Inserts the length of the packet into the stream.
					stream.Position = writePlayerLengthPos;
					// This needs a seekable stream; the prefix for 300, for instance, is AC 02,
					// one byte longer than the reserved slot.
					SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, writePlayerLength);
					
					PlayerData.Serialize(stream, instance.Iplayer);
				}
			}
		}
		
		public PlayerData player
		{
			get;
			set;
		}
		/// <summary>
		/// Exposes player under the interface type that Serialize accepts, returning null when no
		/// player is set.
		/// </summary>
		public IPlayerData Iplayer
		{
			get { return player; }
		}
		
		public const int playerFieldID = 1;
		
		
		public static S2C_UnlockHero Deserialize(global::System.IO.Stream stream)
		{
			var instance = new S2C_UnlockHero();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static S2C_UnlockHero DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			var instance = new S2C_UnlockHero();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static S2C_UnlockHero DeserializeLength(global::System.IO.Stream stream, int length)
		{
			var instance = new S2C_UnlockHero();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static S2C_UnlockHero Deserialize(byte[] buffer)
		{
			var instance = new S2C_UnlockHero();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Decodes into the supplied instance, so a buffer with no key 10 leaves its player as it
		/// was.
		/// </summary>
		public static S2C_UnlockHero Deserialize(byte[] buffer, S2C_UnlockHero instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		public static S2C_UnlockHero Deserialize(global::System.IO.Stream stream, S2C_UnlockHero instance)
		{
			while (true)
			{
				var keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				switch (keyByte)
				{
					case 10:
						// Creates the player only if absent and otherwise fills the existing one,
						// so references already held to instance.player see the decoded values.
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
						continue;
					default:
						// ReadKey rebuilds the full key from this byte and any following bytes;
						// field 0 is never valid in protocol buffers, so it signals corrupt input.
						var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						if (key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						break;
				}
			}
			
			return instance;
		}
		
		public static S2C_UnlockHero DeserializeLengthDelimited(global::System.IO.Stream stream, S2C_UnlockHero instance)
		{
			// For example, a prefix byte 05 read from position 0 leaves the stream at 1, so the
			// end is 1 + 5 = 6.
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
		
		public static S2C_UnlockHero DeserializeLength(global::System.IO.Stream stream, int length, S2C_UnlockHero instance)
		{
			// Unlike DeserializeLengthDelimited, no prefix is read here; the end comes only from
			// the caller's length.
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
