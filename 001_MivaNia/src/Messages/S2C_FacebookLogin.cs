/*
 * Wraps one PlayerData as protocol buffer field 1 and converts it to and from the wire format.
 * Serialize emits the player as a length-delimited submessage by writing a one-byte placeholder,
 * serializing the body, then seeking back to store the real length, so it needs a seekable stream.
 * Deserialization reads keys until the message ends, which is at end of stream, after a varint
 * length prefix, or after a caller-supplied byte count, and passes each field-1 payload to
 * PlayerData. A player already on the instance is updated in place rather than replaced.
 */
using System;
using System.IO;

namespace MivaNia.Messages
{
    [global::System.Serializable]
    public class S2C_FacebookLogin : IS2C_FacebookLogin
    {
		public S2C_FacebookLogin() {}
		
		public const int playerFieldID = 1;
        public PlayerData player { get; set; }
        /// <summary>
        /// Exposes the player object itself through the interface type, not a copy.
        /// </summary>
        public IPlayerData Iplayer
        {
          get { return player;}
        }
	
		public static void Serialize(Stream stream, IS2C_FacebookLogin instance)
		{
			// With no player, the message is empty: zero bytes are written.
			if(instance.Iplayer != null)
			{
				stream.WriteByte(10);
				var startPos = stream.Position;
            	// Temporary length byte; its position is remembered so it can be patched after the
            	// body is written.
            	stream.WriteByte(0);// temp
				PlayerData.Serialize(stream, instance.Iplayer);
				
				var endPos = stream.Position;
				// The placeholder byte is excluded. If startPos is 10 and endPos is 41, the body
				// is 30 bytes.
				var length = endPos - startPos - 1; // 1 for the initial 0 byte that was never changed
	            // Below 128 the length is a single varint byte, so patching the placeholder keeps
	            // every body byte in place.
	            if (length < 128)
	            {
	                stream.Position = startPos;
	                stream.WriteByte((byte)length);
	                stream.Position = endPos;
	            }
	            else
	            {
	                // A length of 128 or more takes two or more varint bytes and overwrites the
	                // first body bytes, so the player is written a second time directly after the
	                // new prefix.
	                stream.Position = startPos;
	                SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)length);
					PlayerData.Serialize(stream, instance.Iplayer);
					// File position is now correct
	            }				
			}
		}
		
		public static S2C_FacebookLogin Deserialize(Stream stream)
		{
			var instance = new S2C_FacebookLogin();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static S2C_FacebookLogin DeserializeLengthDelimited(Stream stream)
		{
			var instance = new S2C_FacebookLogin();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		public static S2C_FacebookLogin DeserializeLength(Stream stream, int length)
		{
			var instance = new S2C_FacebookLogin();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static S2C_FacebookLogin Deserialize(byte[] buffer)
		{
			var instance = new S2C_FacebookLogin();
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		public static S2C_FacebookLogin Deserialize(byte[] buffer, S2C_FacebookLogin instance)
		{
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
	
		/// <summary>
		/// Fields are merged into the given instance; a message without field 1 leaves the player
		/// unchanged.
		/// </summary>
		public static S2C_FacebookLogin Deserialize(Stream stream, S2C_FacebookLogin instance)
		{
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				
				switch(keyByte)
				{
					case 10:
						// The player is created on its first occurrence; later occurrences merge
						// into the same PlayerData object.
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);

						continue;
					default:
						// Any other key is decoded starting from this byte, field 0 is treated as
						// corrupt data, and unknown fields are skipped.
						SilentOrbit.ProtocolBuffers.Key key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
					if(key.Field == 0)
						throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
					continue;
				}
			}		
		
			return instance;
		}
		
		
		public static S2C_FacebookLogin DeserializeLengthDelimited(Stream stream, S2C_FacebookLogin instance)
		{
			// Reads the varint length prefix. For example, a prefix of 25 with the position then
			// at 3 sets the limit to 28.
			long length = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			long limit = stream.Position + length;
			while (true)
			{		
				// Landing exactly on the limit finishes the message; overshooting it throws,
				// because a field crossed the boundary.
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						break;
				else
						throw new System.InvalidOperationException("Read past max limit");
				}
				//Read the next field header
				int keyByte = stream.ReadByte();
				// The stream ended before the limit, so the message is incomplete.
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
		
		public static S2C_FacebookLogin DeserializeLength(Stream stream, int length, S2C_FacebookLogin instance)
		{
			// The bound comes from the caller's length, measured from the current position, with
			// no prefix read.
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
