/*
 * Encodes and decodes a two-field message: a hero identifier string in field 1 and an integer cost
 * in field 2. Serialize writes the string only when it is non-null but always writes the cost.
 * Decoding dispatches on key byte 10 or 16 and skips every other key. Each filling overload stops
 * at end of stream, at a read length prefix, or at a caller-given length. The convenience
 * overloads build a fresh instance, or wrap a byte array in a MemoryStream, before delegating.
 */
namespace MivaNia.Messages {
	[global::System.Serializable]
	public class C2S_RefillEnergy : IC2S_RefillEnergy {
		public const int hero_idFieldID = 1;
		/// <summary>
		/// Key byte 16 is (2 &lt;&lt; 3) | 0, meaning field 2 with the varint wire type.
		/// </summary>
		public const int refill_costFieldID = 2;
		public C2S_RefillEnergy() {}
		
		public static void Serialize(global::System.IO.Stream stream, IC2S_RefillEnergy instance)
		{
			if(instance.hero_id != null)
			{
				stream.WriteByte(10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.hero_id);
			}
			// Written unconditionally, so the field is always present on the wire, even when the
			// cost is 0.
			stream.WriteByte(16);
			// The int is widened through ulong. A negative cost such as -1 becomes
			// 0xFFFFFFFFFFFFFFFF and takes ten varint bytes, while a cost of 50 takes one byte.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.refill_cost);
		}
	
		public string hero_id { get; set; }
		public int refill_cost { get; set; }
	
		
		public static C2S_RefillEnergy Deserialize(global::System.IO.Stream stream)
		{
			C2S_RefillEnergy instance = new C2S_RefillEnergy();
			Deserialize(stream, instance);
			return instance;
		}
		

		public static C2S_RefillEnergy DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			C2S_RefillEnergy instance = new C2S_RefillEnergy();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static C2S_RefillEnergy DeserializeLength(global::System.IO.Stream stream, int length)
		{
			C2S_RefillEnergy instance = new C2S_RefillEnergy();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static C2S_RefillEnergy Deserialize(byte[] buffer)
		{
			C2S_RefillEnergy instance = new C2S_RefillEnergy();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Decodes into an existing instance; hero_id and refill_cost keep their prior values when
		/// the buffer lacks them.
		/// </summary>
		public static C2S_RefillEnergy Deserialize(byte[] buffer, C2S_RefillEnergy instance)
		{
			using(var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static C2S_RefillEnergy Deserialize(global::System.IO.Stream stream, C2S_RefillEnergy instance)
		{
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				
				switch (keyByte)
				{
					case 10:
					{
						instance.hero_id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					}
					case 16:
					{
						// In the default unchecked context, narrowing to int keeps the low 32
						// bits, so the -1 written by Serialize decodes as -1 again; wider values
						// lose their upper bits.
						instance.refill_cost = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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
			
		
			return instance;
		}
		public static C2S_RefillEnergy DeserializeLengthDelimited(global::System.IO.Stream stream, C2S_RefillEnergy instance)
		{
			// The prefix is read first and converted to an absolute limit; fields are then decoded
			// only while Position is below it.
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
					case 16:
					{
						// A repeated field 2 overwrites the earlier value, so the last one in the
						// message is kept.
						instance.refill_cost = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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

		public static C2S_RefillEnergy DeserializeLength(global::System.IO.Stream stream, int length, C2S_RefillEnergy instance)
		{
			// The byte count comes from the caller instead of from a prefix in the stream.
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
					case 16:
					{
						instance.refill_cost = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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
			
		
			// Position beyond limit here means the last field's value crossed the end of the
			// message.
			if (stream.Position != limit)
				throw new global::System.InvalidOperationException("Read past max limit");
			
			return instance;
		}
	}
	
}
