/*
 * Carries a server-to-client reply with a nested PlayerData, a success flag, a gems_spent count
 * and a server_time, encoded in the protocol buffers wire format through ProtocolParser. Serialize
 * writes the player as a length-prefixed nested message only when it is present, then always
 * writes the three scalar fields. Reading loops over one-byte keys and merges a nested player into
 * any PlayerData already on the instance instead of replacing it. The overloads differ only in
 * where reading stops.
 */
using System;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class S2C_SpeedUpHeroUpgrade : IS2C_SpeedUpHeroUpgrade
	{
		public const int playerFieldID = 1;
		public const int successFieldID = 2;
		public const int gems_spentFieldID = 3;
		public const int server_timeFieldID = 4;

		public S2C_SpeedUpHeroUpgrade()
		{
		}

		public PlayerData player { get; set; }

		/// <summary>
		/// Exposes player under the interface type that Serialize reads; it returns the same
		/// object, not a copy.
		/// </summary>
		public IPlayerData Iplayer
		{
  		  get { return this.player; }
		}

		public bool success { get; set; }

		public int gems_spent { get; set; }

		public long server_time { get; set; }

		public static void Serialize(Stream stream, IS2C_SpeedUpHeroUpgrade instance)
		{
			// When player is null, field 1 is not written at all, so a reader keeps any player it
			// already had.
			if(instance.Iplayer != null)
			{
				//Field
				stream.WriteByte(10);
				//Length placeholder
				var pos_player = stream.Position;
				// One placeholder byte holds the nested length when the PlayerData body is under
				// 128 bytes; for example, a 90-byte body is written as key 10, the byte 90, then
				// the body.
				stream.WriteByte(0);
				PlayerData.Serialize(stream, instance.Iplayer);
				var endPos = stream.Position;
				// Subtracting 1 leaves out the placeholder byte, so the length covers only the
				// PlayerData bytes.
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
					// A longer body needs a multi-byte varint, so the code rewinds, writes the
					// full length at the placeholder, and then serializes the player again after
					// it.
					ProtocolParser.WriteUInt32(stream, length);
					PlayerData.Serialize(stream, instance.Iplayer);
				}
			}

			//Field
			stream.WriteByte(16);
			// Key 16 is field 2 with the varint wire type; the bool is written even when it is
			// false.
			ProtocolParser.WriteBool(stream, instance.success);

			//Field
			stream.WriteByte(24);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.gems_spent);

			//Field
			stream.WriteByte(32);
			// server_time is a long, so the cast to ulong keeps all 64 bits, and the reader casts
			// it back to long without loss.
			ProtocolParser.WriteUInt64(stream, (ulong)instance.server_time);

		}
		
		/// <summary>
		/// Read an object from the stream
		/// </summary>
		public static S2C_SpeedUpHeroUpgrade Deserialize(Stream stream)
		{
			var instance = new S2C_SpeedUpHeroUpgrade();
			Deserialize(stream, instance);
			return instance;
		}

		/// <summary>
		/// Read an object, length delimited, from the stream
		/// </summary>
		public static S2C_SpeedUpHeroUpgrade DeserializeLengthDelimited(Stream stream)
		{
			var instance = new S2C_SpeedUpHeroUpgrade();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		/// <summary>
		/// Read an object, with known length, from the stream
		/// </summary>
		public static S2C_SpeedUpHeroUpgrade DeserializeLength(Stream stream, int length)
		{
			var instance = new S2C_SpeedUpHeroUpgrade();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static S2C_SpeedUpHeroUpgrade Deserialize(byte[] buffer)
		{
			var instance = new S2C_SpeedUpHeroUpgrade();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_SpeedUpHeroUpgrade Deserialize(byte[] buffer, S2C_SpeedUpHeroUpgrade instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_SpeedUpHeroUpgrade Deserialize(Stream stream, S2C_SpeedUpHeroUpgrade instance)
		{
			while (true)
			{
				var keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				switch (keyByte)
				{
					case 10:
						// A repeated field-1 entry, or an instance passed in that already has a
						// player, is merged into the existing PlayerData rather than replacing it.
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
						continue;
					case 16:
						instance.success = ProtocolParser.ReadBool(stream);
						continue;
					case 24:
						// gems_spent round-trips through a ulong varint and an int cast, so any
						// int value is restored, negative ones included.
						instance.gems_spent = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.server_time = (long)ProtocolParser.ReadUInt64(stream);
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

		public static S2C_SpeedUpHeroUpgrade DeserializeLengthDelimited(Stream stream, S2C_SpeedUpHeroUpgrade instance)
		{
			// The limit is the prefix length added to the position just after the prefix.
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
						instance.success = ProtocolParser.ReadBool(stream);
						continue;
					case 24:
						instance.gems_spent = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.server_time = (long)ProtocolParser.ReadUInt64(stream);
						continue;
				  default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if (key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}

			// A Position past the limit means a nested player or a varint ran across the message's
			// end, and that is rejected.
			if(stream.Position != limit)
			    throw new global::System.InvalidOperationException("Read past max limit");
			
			return instance;
		}

		public static S2C_SpeedUpHeroUpgrade DeserializeLength(Stream stream, int length, S2C_SpeedUpHeroUpgrade instance)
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
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
						continue;
					case 16:
						instance.success = ProtocolParser.ReadBool(stream);
						continue;
					case 24:
						instance.gems_spent = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.server_time = (long)ProtocolParser.ReadUInt64(stream);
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
