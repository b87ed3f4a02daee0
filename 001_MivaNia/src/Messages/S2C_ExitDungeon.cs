/*
 * Encodes and decodes the server's reply to a dungeon exit in the protocol buffers wire format.
 * The reply is a nested player record as field 1, an optional chest item name as field 2 and a
 * flag as field 3. Serialize back-patches the nested record's length as C2S_ExitDungeon does for
 * its list items. The three instance Deserialize overloads share one loop that differs only in its
 * stop condition: end of stream, a length prefix read from the stream, or a length given by the
 * caller.
 */
using System;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
	[Serializable]
	public class S2C_ExitDungeon : IS2C_ExitDungeon
	{
		public S2C_ExitDungeon()
		{
		}
		
		public PlayerData player { get; set; }
		
		/// <summary>
		/// Returns the same PlayerData object, not a copy, so the interface view and the property
		/// share state.
		/// </summary>
		public IPlayerData Iplayer{ get { return player; } }
		
		public const int playerFieldID = 1;
		
		public string received_chest_item { get; set; }
		
		public const int received_chest_itemFieldID = 2;
		
		public bool received_chest_item_is_new { get; set; }
		
		public const int received_chest_item_is_newFieldID = 3;
		
		
		/// <summary>
		/// Player and chest item are written only when non-null, while the flag is always written,
		/// so even an otherwise empty reply holds key 24 and one bool.
		/// </summary>
		public static void Serialize(Stream stream, IS2C_ExitDungeon instance)
		{
			if(instance.Iplayer != null)
			{
				// Key 10 is field 1 with wire type 2. The byte after it is a placeholder length,
				// patched in place for sizes under 128. For larger sizes it is replaced by a
				// longer varint followed by a second serialization of the player.
				stream.WriteByte(10);
				long length_Iplayer = stream.Position;
				stream.WriteByte(0); //Jump past length bytes by making the stream seek back from the initial position
				PlayerData.Serialize(stream, instance.Iplayer);
				long headerLength_Iplayer = stream.Position;
				uint size_Iplayer = (uint)(headerLength_Iplayer - length_Iplayer - 1);
				if(size_Iplayer < 128)
				{
					stream.Position = length_Iplayer;
					stream.WriteByte((byte)size_Iplayer);
					stream.Position = headerLength_Iplayer;
				}
				else // The created message is larger than intially assumed and therefore forced to plan b, which is copying the content (slower!), because the length byte could not be set.
				{
					stream.Position = length_Iplayer;
					ProtocolParser.WriteUInt32(stream, size_Iplayer);
					PlayerData.Serialize(stream, instance.Iplayer);
				}
			}
			if(instance.received_chest_item != null)
			{
				stream.WriteByte(18);
				ProtocolParser.WriteStringX(stream, instance.received_chest_item);
			}
			stream.WriteByte(24);
			ProtocolParser.WriteBool(stream, instance.received_chest_item_is_new);
		}
		
		/// <summary>
		/// Treats the rest of the stream as one reply, stopping only when ReadByte returns -1.
		/// </summary>
		public static S2C_ExitDungeon Deserialize(Stream stream)
		{
			S2C_ExitDungeon instance = new S2C_ExitDungeon();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static S2C_ExitDungeon DeserializeLengthDelimited(Stream stream)
		{
			S2C_ExitDungeon instance = new S2C_ExitDungeon();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static S2C_ExitDungeon DeserializeLength(Stream stream, int length)
		{
			S2C_ExitDungeon instance = new S2C_ExitDungeon();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		public static S2C_ExitDungeon Deserialize(byte[] buffer)
		{
			S2C_ExitDungeon instance = new S2C_ExitDungeon();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		public static S2C_ExitDungeon Deserialize(byte[] buffer, S2C_ExitDungeon instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		public static S2C_ExitDungeon Deserialize(Stream stream, S2C_ExitDungeon instance)
		{
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				switch(keyByte)
				{
					// A later field 1 passes the existing player to the instance overload instead
					// of replacing it, so both occurrences are decoded into one PlayerData object.
					case 10:
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
						continue;
					case 18:
						instance.received_chest_item = ProtocolParser.ReadString(stream);
						continue;
					case 24:
						instance.received_chest_item_is_new = ProtocolParser.ReadBool(stream);
						continue;
				}
				
				
				// Keys not matched above, including every multi-byte key, belong to no field of
				// this message and are skipped; field 0 is the exception and is rejected as
				// corrupt.
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				switch (key.Field)
				{
					case 0:
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					default:
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}

		
			
			return instance;
		}
		
		/// <summary>
		/// The limit is the position after the varint prefix plus its value; reaching it exactly
		/// ends the reply, passing it throws, and end of stream before it throws
		/// EndOfStreamException.
		/// </summary>
		public static S2C_ExitDungeon DeserializeLengthDelimited(Stream stream, S2C_ExitDungeon instance)
		{
			long limit = ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						break;
					else
						throw new InvalidOperationException("Read past max limit");
				}
				//Inlining ReadKey
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				switch(keyByte)
				{
					case 10:
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
						continue;
					case 18:
						instance.received_chest_item = ProtocolParser.ReadString(stream);
						continue;
					case 24:
						instance.received_chest_item_is_new = ProtocolParser.ReadBool(stream);
						continue;
				}
				
				
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				switch (key.Field)
				{
					case 0:
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					default:
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}

		
			
			return instance;
		}
		
		public static S2C_ExitDungeon DeserializeLength(Stream stream, int length, S2C_ExitDungeon instance)
		{
			// The caller gives the byte count, so no prefix is read and a length of 0 returns the
			// instance unchanged.
			long limit = stream.Position + length;
			while (true)
			{
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						break;
					else
						throw new InvalidOperationException("Read past max limit");
				}
				//Inlining ReadKey
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				switch(keyByte)
				{
					case 10:
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
						continue;
					case 18:
						instance.received_chest_item = ProtocolParser.ReadString(stream);
						continue;
					case 24:
						instance.received_chest_item_is_new = ProtocolParser.ReadBool(stream);
						continue;
				}
				
				
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				switch (key.Field)
				{
					case 0:
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					default:
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}

		
			
			return instance;
		}
		
	}
	
}
