/*
 * Encodes and decodes a message holding a boolean flag in field 1 and an optional nested
 * RecapEvent in field 2. Serialize always writes the flag. If a recap event is present, it writes
 * it as a length-delimited submessage whose length is filled in after the body is written, so the
 * stream must support seeking. Decoding creates a RecapEvent the first time field 2 is seen and
 * merges later occurrences into it. Unknown keys are skipped, and each overload stops at end of
 * stream, at a read prefix, or at a caller length.
 */
namespace MivaNia.Messages {
	[global::System.Serializable]
	public class S2C_CheckEnergyRefill : IS2C_CheckEnergyRefill {
		/// <summary>
		/// The flag uses key byte 8, (1 &lt;&lt; 3) | 0, the varint wire type; the recap event uses
		/// key byte 18, (2 &lt;&lt; 3) | 2, the length-delimited wire type.
		/// </summary>
		public const int energy_refilledFieldID = 1;
		public const int recap_eventFieldID = 2;
		public S2C_CheckEnergyRefill() {}
		
		public static void Serialize(global::System.IO.Stream stream, IS2C_CheckEnergyRefill instance)
		{
			// Written even when false, so decoders always receive the flag.
			stream.WriteByte(8);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.energy_refilled);
			if(instance.Irecap_event != null)
			{
				stream.WriteByte(18);
				// __pos1 marks a one-byte length placeholder, written before the body because the
				// body's size is not known until RecapEvent.Serialize has run.
				long __pos1 = stream.Position;
				stream.WriteByte(0); //Will be replaced by length when we know it
				
				RecapEvent.Serialize(stream, instance.Irecap_event);
				
				long __endPos1 = stream.Position;
				// The length spans from just after the placeholder to the end: a placeholder at 10
				// and an end at 16 gives 16 - 10 - 1 = 5.
				uint __length1 = (uint)(__endPos1 - __pos1 - 1);
				// Lengths below 128 fit in one varint byte, so the placeholder is overwritten in
				// place and the stream is returned to the end.
				if(__length1 < 128)
				{
					//Simple length, just replace the 0
					stream.Position = __pos1;
					stream.WriteByte((byte)__length1);
					stream.Position = __endPos1;
				}
				else
				{
					// A longer length needs two or more varint bytes (300 encodes as 0xAC 0x02),
					// which would overlap the body's first byte. So the full length is written at
					// the placeholder and the body follows it again.
					stream.Position = __pos1;
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, __length1);
					// This second pass writes the body one or more bytes further along, over the
					// first copy; the prefix is correct only if RecapEvent.Serialize produces the
					// same bytes both times.
					RecapEvent.Serialize(stream, instance.Irecap_event);
				}
			}
		}
	
		public bool energy_refilled { get; set; }
		public RecapEvent recap_event { get; set; }
		/// <summary>
		/// Exposes recap_event through its interface, which is the type Serialize reads.
		/// </summary>
		public IRecapEvent Irecap_event { get { return recap_event; } }
	
		
		public static S2C_CheckEnergyRefill Deserialize(global::System.IO.Stream stream)
		{
			S2C_CheckEnergyRefill instance = new S2C_CheckEnergyRefill();
			Deserialize(stream, instance);
			return instance;
		}
		

		public static S2C_CheckEnergyRefill DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			S2C_CheckEnergyRefill instance = new S2C_CheckEnergyRefill();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static S2C_CheckEnergyRefill DeserializeLength(global::System.IO.Stream stream, int length)
		{
			S2C_CheckEnergyRefill instance = new S2C_CheckEnergyRefill();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static S2C_CheckEnergyRefill Deserialize(byte[] buffer)
		{
			S2C_CheckEnergyRefill instance = new S2C_CheckEnergyRefill();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_CheckEnergyRefill Deserialize(byte[] buffer, S2C_CheckEnergyRefill instance)
		{
			using(var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_CheckEnergyRefill Deserialize(global::System.IO.Stream stream, S2C_CheckEnergyRefill instance)
		{
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				
				switch (keyByte)
				{
					case 8:
					{
						instance.energy_refilled = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					}
					case 18:
					{
						// A second field 2 in the same message is merged into the existing
						// RecapEvent instead of replacing it.
						if(instance.recap_event == null)
							instance.recap_event = RecapEvent.DeserializeLengthDelimited(stream);
						else
							RecapEvent.DeserializeLengthDelimited(stream, instance.recap_event);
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
		public static S2C_CheckEnergyRefill DeserializeLengthDelimited(global::System.IO.Stream stream, S2C_CheckEnergyRefill instance)
		{
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
				
				switch (keyByte)
				{
					case 8:
					{
						instance.energy_refilled = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					}
					case 18:
					{
						if(instance.recap_event == null)
							instance.recap_event = RecapEvent.DeserializeLengthDelimited(stream);
						else
							RecapEvent.DeserializeLengthDelimited(stream, instance.recap_event);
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
			
		
			// A nested RecapEvent that returned with Position past this message's end is rejected
			// here as well.
			if (stream.Position != limit)
				throw new global::System.InvalidOperationException("Read past max limit");
			
			return instance;
		}

		public static S2C_CheckEnergyRefill DeserializeLength(global::System.IO.Stream stream, int length, S2C_CheckEnergyRefill instance)
		{
			// Apart from the limit coming from the caller, this reads exactly as the prefixed form
			// does.
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
				
				switch (keyByte)
				{
					case 8:
					{
						instance.energy_refilled = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					}
					case 18:
					{
						if(instance.recap_event == null)
							instance.recap_event = RecapEvent.DeserializeLengthDelimited(stream);
						else
							RecapEvent.DeserializeLengthDelimited(stream, instance.recap_event);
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
