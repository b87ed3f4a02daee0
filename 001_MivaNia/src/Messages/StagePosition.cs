/*
 * Encodes and decodes a position of two integers, x and y, as protocol buffer varint fields 1 and
 * 2. It is the nested message used for stage start and end points and for ghost positions.
 * Serialize writes both fields with no length of its own, because the callers that embed it add
 * the length prefix. The Deserialize forms share a field loop and differ only in whether the
 * message ends at end of stream, at a length prefix read from the stream, or at a length the
 * caller gives.
 */
namespace MivaNia.Messages
{	
	[global::System.Serializable]
	public class StagePosition : IStagePosition
	{
		public StagePosition() {}
		
		public const int xFieldID = 1;
		public const int yFieldID = 2;
		/// <summary>
		/// Both tags and values are written every time, so even x = 0 and y = 0 produce four bytes:
		/// 8, 0, 16, 0.
		/// </summary>
		public static void Serialize(global::System.IO.Stream stream, IStagePosition instance)
		{
			stream.WriteByte((byte)8);
			// A negative coordinate is sign-extended to ulong and takes ten varint bytes. For
			// example, x = -1 is written as 8, then nine 0xFF bytes and 0x01.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.x));
			stream.WriteByte((byte)16);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.y));
		}
		
		public int x {get;set;}
		public int y {get;set;}
		
		public static StagePosition Deserialize(global::System.IO.Stream stream)
		{
			var instance = new StagePosition();
			Deserialize(stream, instance);
			return instance;
		}

        public static StagePosition DeserializeLengthDelimited(global::System.IO.Stream stream)
        {
            var instance = new StagePosition();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

        public static StagePosition DeserializeLength(global::System.IO.Stream stream, int length)
        {
            var instance = new StagePosition();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static StagePosition Deserialize(byte[] buffer)
		{
			var instance = new StagePosition();
            using (var ms = new global::System.IO.MemoryStream(buffer))
			    Deserialize(ms, instance);
			return instance;
		}

        public static StagePosition Deserialize(byte[] buffer, StagePosition instance)
        {
            using (var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Reads until end of stream. Fields absent from the bytes leave the instance's existing
		/// values unchanged.
		/// </summary>
		public static StagePosition Deserialize(global::System.IO.Stream stream, StagePosition instance)
		{
			while(true)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					break;
						
				switch(keyByte)
				{
					case 8:
						// The 64-bit varint is cut to its low 32 bits, which turns the ten-byte
						// encoding of -1 back into -1.
						instance.x = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.y = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						// Other keys are decoded by ReadKey and skipped. Field number 0 is
						// rejected as a sign of corrupt data.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						if(key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						break;
				}
			}
			
			return instance;
		}



        public static StagePosition DeserializeLengthDelimited(global::System.IO.Stream stream, StagePosition instance)
        {
            // For a position at stream offset 20 with prefix byte 4, reading starts at 21 and must
            // stop exactly at 25. Those four bytes hold x and y when both are below 128.
            long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
            limit += stream.Position;
			while(true)
			{
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                        break;
                    else
                        throw new global::System.InvalidOperationException("Read past max limit");
                }
                // End of stream before the limit throws, since the declared length was not
                // available.
                int keyByte = stream.ReadByte();
				if(keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
						
				switch(keyByte)
				{
					case 8:
						instance.x = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.y = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						if(key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						break;
				}
			}
			return instance;
		}



        public static StagePosition DeserializeLength(global::System.IO.Stream stream, int length, StagePosition instance)
        {
            // The caller-given length replaces the prefix, and the message begins at the current
            // position.
            long limit = stream.Position + length;
			while(true)
			{
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                        break;
                    else
                        throw new global::System.InvalidOperationException("Read past max limit");
                }
                int keyByte = stream.ReadByte();
				if(keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
						
				switch(keyByte)
				{
					case 8:
						instance.x = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.y = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						if(key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						break;
				}
			}
			return instance;
		}
		
	}
	
}
