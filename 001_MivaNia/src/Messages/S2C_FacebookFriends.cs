/*
 * Wraps a single PlayerData as protocol buffer field 1 and converts it to and from the wire
 * format. Serialize writes the player as a length-delimited submessage: it reserves one byte for
 * the length, lets PlayerData.Serialize write the body, and seeks back to fill in the length, so
 * the stream must be seekable. The Deserialize overloads read keys until the message ends, whether
 * at end of stream, at a varint length prefix or at a caller-given length, and hand each field-1
 * payload to PlayerData. When the instance already holds a player, new data is merged into that
 * object instead of replacing it.
 */
using System;
using System.IO;

namespace MivaNia.Messages
{
    [global::System.Serializable]
    public class S2C_FacebookFriends : IS2C_FacebookFriends
    {
		public S2C_FacebookFriends() {}
		
		public const int playerFieldID = 1;
        public PlayerData player { get; set; }
        /// <summary>
        /// Returns the same object as player, typed as the interface; no copy is made.
        /// </summary>
        public IPlayerData Iplayer
        {
          get { return player;}
        }
	
		public static void Serialize(Stream stream, IS2C_FacebookFriends instance)
		{
			// A null player writes nothing, leaving an empty message.
			if(instance.Iplayer != null)
			{
				// Key 10 means field 1 with wire type 2.
				stream.WriteByte(10);
				var startPos = stream.Position;
            	// Placeholder for the length, filled in once the body size is known.
            	stream.WriteByte(0);// temp
				PlayerData.Serialize(stream, instance.Iplayer);
				
				var endPos = stream.Position;
				// For example, startPos 20 and endPos 81 give 81 - 20 - 1 = 60 body bytes.
				var length = endPos - startPos - 1; // 1 for the initial 0 byte that was never changed
	            // Lengths from 0 to 127 encode as a single varint byte, which replaces the
	            // placeholder exactly.
	            if (length < 128)
	            {
	                stream.Position = startPos;
	                stream.WriteByte((byte)length);
	                stream.Position = endPos;
	            }
	            else
	            {
	                // From 128 up, the varint needs at least two bytes, so writing it at startPos
	                // overwrites the start of the body. The player is then serialized again after
	                // the prefix to restore it. A 200-byte body gets a two-byte prefix and ends
	                // one byte later than before.
	                stream.Position = startPos;
	                SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)length);
					PlayerData.Serialize(stream, instance.Iplayer);
					// File position is now correct
	            }				
			}
		}
		
		public static S2C_FacebookFriends Deserialize(Stream stream)
		{
			var instance = new S2C_FacebookFriends();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static S2C_FacebookFriends DeserializeLengthDelimited(Stream stream)
		{
			var instance = new S2C_FacebookFriends();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		public static S2C_FacebookFriends DeserializeLength(Stream stream, int length)
		{
			var instance = new S2C_FacebookFriends();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static S2C_FacebookFriends Deserialize(byte[] buffer)
		{
			var instance = new S2C_FacebookFriends();
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		public static S2C_FacebookFriends Deserialize(byte[] buffer, S2C_FacebookFriends instance)
		{
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
	
		public static S2C_FacebookFriends Deserialize(Stream stream, S2C_FacebookFriends instance)
		{
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				
				switch(keyByte)
				{
					case 10:
						// The first occurrence creates a new PlayerData. Later occurrences, or an
						// instance that already had a player, are merged into the existing object
						// by PlayerData.
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);

						continue;
					default:
						// Unknown keys are decoded in full from this byte; field 0 aborts
						// decoding, and anything else is skipped.
						SilentOrbit.ProtocolBuffers.Key key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
					if(key.Field == 0)
						throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
					continue;
				}
			}		
		
			return instance;
		}
		
		
		public static S2C_FacebookFriends DeserializeLengthDelimited(Stream stream, S2C_FacebookFriends instance)
		{
			// The message is bounded by its own varint length prefix; limit is the absolute end
			// position.
			long length = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			long limit = stream.Position + length;
			while (true)
			{		
				if(stream.Position >= limit)
				{
					// An exact match with the limit ends decoding; passing it means the player
					// payload overran the declared size.
					if(stream.Position == limit)
						break;
				else
						throw new System.InvalidOperationException("Read past max limit");
				}
				//Read the next field header
				int keyByte = stream.ReadByte();
				// End of stream before reaching the limit means the input was truncated.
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
					default:
						SilentOrbit.ProtocolBuffers.Key key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
					if(key.Field == 0)
						throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
					continue;
				}
			}		
		
			return instance;
		}
		
		public static S2C_FacebookFriends DeserializeLength(Stream stream, int length, S2C_FacebookFriends instance)
		{
			// The caller gives the length, and no prefix is consumed.
			long limit = stream.Position + length;
			while (true)
			{		
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						break;
				else
						throw new System.InvalidOperationException("Read past max limit");
				}
				//Read the next field header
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
					default:
						SilentOrbit.ProtocolBuffers.Key key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
					if(key.Field == 0)
						throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
					continue;
				}
			}		
		
			return instance;
		}
		
    }
	
}
