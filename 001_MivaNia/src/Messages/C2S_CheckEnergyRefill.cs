/*
 * Encodes and decodes a protobuf message whose only field is a hero identifier string in field 1.
 * Serialize writes the key and the string only when hero_id is set. Every Deserialize overload
 * fills an instance by reading a key byte and dispatching on it. The overloads differ only in
 * where they stop: at end of stream, after a length read from a varint prefix, or after a length
 * the caller gives. The convenience overloads create a new instance, or wrap a byte array in a
 * MemoryStream, and then call the matching filling overload.
 */
namespace MivaNia.Messages {
	[global::System.Serializable]
	public class C2S_CheckEnergyRefill : IC2S_CheckEnergyRefill {
		/// <summary>
		/// Field number used in the key: key byte 10 is (1 &lt;&lt; 3) | 2, meaning field 1 with
		/// the length-delimited wire type.
		/// </summary>
		public const int hero_idFieldID = 1;
		public C2S_CheckEnergyRefill() {}
		
		public static void Serialize(global::System.IO.Stream stream, IC2S_CheckEnergyRefill instance)
		{
			// A null hero_id writes nothing, so a decoder leaves hero_id as the target instance
			// already had it, which is null for a fresh instance.
			if(instance.hero_id != null)
			{
				stream.WriteByte(10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.hero_id);
			}
		}
	
		public string hero_id { get; set; }
	
		
		public static C2S_CheckEnergyRefill Deserialize(global::System.IO.Stream stream)
		{
			C2S_CheckEnergyRefill instance = new C2S_CheckEnergyRefill();
			Deserialize(stream, instance);
			return instance;
		}
		

		public static C2S_CheckEnergyRefill DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			C2S_CheckEnergyRefill instance = new C2S_CheckEnergyRefill();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static C2S_CheckEnergyRefill DeserializeLength(global::System.IO.Stream stream, int length)
		{
			C2S_CheckEnergyRefill instance = new C2S_CheckEnergyRefill();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static C2S_CheckEnergyRefill Deserialize(byte[] buffer)
		{
			C2S_CheckEnergyRefill instance = new C2S_CheckEnergyRefill();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Fills the given instance instead of a new one, so fields absent from the buffer keep
		/// their earlier values.
		/// </summary>
		public static C2S_CheckEnergyRefill Deserialize(byte[] buffer, C2S_CheckEnergyRefill instance)
		{
			using(var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static C2S_CheckEnergyRefill Deserialize(global::System.IO.Stream stream, C2S_CheckEnergyRefill instance)
		{
			// Reads until the stream reports end of data, so the message must be the last thing in
			// the stream; an empty stream yields an instance with nothing set.
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				
				switch (keyByte)
				{
					case 10:
					{
						// If field 1 appears more than once, the last value read wins.
						instance.hero_id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					}
					default:
					{
						// Any other key is decoded in full, meaning the first byte plus any varint
						// continuation bytes, and its value is skipped by wire type, so unknown
						// fields are ignored; field 0 is never valid and stops decoding.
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
		public static C2S_CheckEnergyRefill DeserializeLengthDelimited(global::System.IO.Stream stream, C2S_CheckEnergyRefill instance)
		{
			// The varint prefix is turned into an absolute end offset: a prefix of 7 with Position
			// then at 1 gives a limit of 8. This needs a stream that reports Position.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
				
				switch (keyByte)
				{
					case 10:
					{
						instance.hero_id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					}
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
			
		
			// Position must land exactly on limit; a field whose value ran over the boundary
			// leaves Position past it and is rejected here.
			if (stream.Position != limit)
				throw new global::System.InvalidOperationException("Read past max limit");
			
			return instance;
		}

		public static C2S_CheckEnergyRefill DeserializeLength(global::System.IO.Stream stream, int length, C2S_CheckEnergyRefill instance)
		{
			// Same as the length-delimited form, except that the caller supplies the byte count
			// instead of it being read from the stream.
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
				
				switch (keyByte)
				{
					case 10:
					{
						instance.hero_id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					}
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
