/*
 * Encodes and decodes a message with no fields. Serialize writes zero bytes, and every Deserialize
 * overload only walks the input, skipping whatever keyed fields it finds. The overloads split by
 * stop condition (end of stream, a read length prefix, or a given length) and by whether they
 * create a new instance or fill a given one; byte arrays are first wrapped in a MemoryStream.
 */
namespace MivaNia.Messages {
	[global::System.Serializable]
	public class C2S_ClearRecapEvents : IC2S_ClearRecapEvents {
		public C2S_ClearRecapEvents() {}
		
		/// <summary>
		/// The instance parameter is never read because there is nothing to encode, so the output
		/// is zero bytes.
		/// </summary>
		public static void Serialize(global::System.IO.Stream stream, IC2S_ClearRecapEvents instance)
		{
		}
	
		
	
		
		public static C2S_ClearRecapEvents Deserialize(global::System.IO.Stream stream)
		{
			C2S_ClearRecapEvents instance = new C2S_ClearRecapEvents();
			Deserialize(stream, instance);
			return instance;
		}
		

		public static C2S_ClearRecapEvents DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			C2S_ClearRecapEvents instance = new C2S_ClearRecapEvents();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static C2S_ClearRecapEvents DeserializeLength(global::System.IO.Stream stream, int length)
		{
			C2S_ClearRecapEvents instance = new C2S_ClearRecapEvents();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static C2S_ClearRecapEvents Deserialize(byte[] buffer)
		{
			C2S_ClearRecapEvents instance = new C2S_ClearRecapEvents();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static C2S_ClearRecapEvents Deserialize(byte[] buffer, C2S_ClearRecapEvents instance)
		{
			using(var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static C2S_ClearRecapEvents Deserialize(global::System.IO.Stream stream, C2S_ClearRecapEvents instance)
		{
			// With no known fields, every key goes to the default branch; an empty stream ends the
			// loop at once and returns the untouched instance.
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				
				switch (keyByte)
				{
					default:
					{
						// ReadKey may consume further bytes when the field number needs a
						// multi-byte varint key; SkipKey then moves past the value using the wire
						// type from that key.
						global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						// A zero field number cannot come from a valid encoder, so reaching it
						// means the reader is out of step with the data.
						if(key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
					}
				}
			}
			
		
			return instance;
		}
		public static C2S_ClearRecapEvents DeserializeLengthDelimited(global::System.IO.Stream stream, C2S_ClearRecapEvents instance)
		{
			// The length prefix plus the current position gives the end offset; a prefix of 0
			// makes limit equal Position, so the loop body never runs.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				// Running out of data before limit means the prefix claimed more bytes than the
				// stream holds.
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
			
		
			// Catches a skipped field that extended beyond the declared length.
			if (stream.Position != limit)
				throw new global::System.InvalidOperationException("Read past max limit");
			
			return instance;
		}

		public static C2S_ClearRecapEvents DeserializeLength(global::System.IO.Stream stream, int length, C2S_ClearRecapEvents instance)
		{
			// The length comes from the caller; a length of 0 reads nothing and returns the
			// instance as it was.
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
