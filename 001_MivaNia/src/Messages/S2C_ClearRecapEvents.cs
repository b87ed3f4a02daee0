/*
 * Encodes and decodes a message with no fields: serializing produces no bytes, and decoding only
 * consumes input, passing each key to ReadKey and SkipKey. The overloads differ by where reading
 * stops (end of stream, a read length prefix, or a caller length) and by whether they create a new
 * instance or fill a given one. Byte arrays are wrapped in a MemoryStream first.
 */
namespace MivaNia.Messages {
	[global::System.Serializable]
	public class S2C_ClearRecapEvents : IS2C_ClearRecapEvents {
		public S2C_ClearRecapEvents() {}
		
		/// <summary>
		/// With no fields to write, the stream is left unchanged and the instance is ignored.
		/// </summary>
		public static void Serialize(global::System.IO.Stream stream, IS2C_ClearRecapEvents instance)
		{
		}
	
		
	
		
		public static S2C_ClearRecapEvents Deserialize(global::System.IO.Stream stream)
		{
			S2C_ClearRecapEvents instance = new S2C_ClearRecapEvents();
			Deserialize(stream, instance);
			return instance;
		}
		

		public static S2C_ClearRecapEvents DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			S2C_ClearRecapEvents instance = new S2C_ClearRecapEvents();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static S2C_ClearRecapEvents DeserializeLength(global::System.IO.Stream stream, int length)
		{
			S2C_ClearRecapEvents instance = new S2C_ClearRecapEvents();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		/// <summary>
		/// Decodes the whole buffer; the result carries no data, so the only effect is an exception
		/// on malformed input.
		/// </summary>
		public static S2C_ClearRecapEvents Deserialize(byte[] buffer)
		{
			S2C_ClearRecapEvents instance = new S2C_ClearRecapEvents();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_ClearRecapEvents Deserialize(byte[] buffer, S2C_ClearRecapEvents instance)
		{
			using(var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_ClearRecapEvents Deserialize(global::System.IO.Stream stream, S2C_ClearRecapEvents instance)
		{
			// The loop ends only at end of stream or by an exception, whether from a field-0 key
			// or from the parser.
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				
				switch (keyByte)
				{
					default:
					{
						// Every key lands here; each value is skipped by its wire type, so
						// messages carrying any fields still decode.
						global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						if(key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
					}
				}
			}
			
		
			return instance;
		}
		public static S2C_ClearRecapEvents DeserializeLengthDelimited(global::System.IO.Stream stream, S2C_ClearRecapEvents instance)
		{
			// A length prefix of 3 with Position at 1 after reading it gives a limit of 4, so
			// bytes 1 to 3 are treated as this message.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				// End of stream before limit throws instead of returning a partial read.
				if (keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
				
				switch (keyByte)
				{
					default:
					{
						global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						if(key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
					}
				}
			}
			
		
			// Position past limit means a skipped value ran over the message end.
			if (stream.Position != limit)
				throw new global::System.InvalidOperationException("Read past max limit");
			
			return instance;
		}

		public static S2C_ClearRecapEvents DeserializeLength(global::System.IO.Stream stream, int length, S2C_ClearRecapEvents instance)
		{
			// A negative length makes limit smaller than Position, so the loop never runs and the
			// check after it throws.
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
				
				switch (keyByte)
				{
					default:
					{
						global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						if(key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
					}
				}
			}
			
		
			if (stream.Position != limit)
				throw new global::System.InvalidOperationException("Read past max limit");
			
			return instance;
		}
	}
	
}
