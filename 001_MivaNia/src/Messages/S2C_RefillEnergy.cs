/*
 * Encodes and decodes a message carrying one optional nested PlayerData in field 1. Serialize
 * writes the submessage only when it is present. It uses a one-byte length placeholder that is
 * patched after the body is written, or writes the body again after a longer length, so the stream
 * must support seeking. Decoding creates a PlayerData the first time field 1 is seen and merges
 * later occurrences into it. All other keys are skipped, and each overload stops at end of stream,
 * at a read prefix, or at a caller length.
 */
namespace MivaNia.Messages {
	[global::System.Serializable]
	public class S2C_RefillEnergy : IS2C_RefillEnergy {
		/// <summary>
		/// Key byte 10 here is field 1 with the length-delimited wire type, carrying an embedded
		/// message.
		/// </summary>
		public const int playerFieldID = 1;
		public S2C_RefillEnergy() {}
		
		public static void Serialize(global::System.IO.Stream stream, IS2C_RefillEnergy instance)
		{
			// A null player writes nothing, so the encoded message is empty and a decoder leaves
			// player null.
			if(instance.Iplayer != null)
			{
				stream.WriteByte(10);
				long __pos1 = stream.Position;
				stream.WriteByte(0); //Will be replaced by length when we know it
				
				PlayerData.Serialize(stream, instance.Iplayer);
				
				long __endPos1 = stream.Position;
				// Counts the bytes written by PlayerData.Serialize, excluding the placeholder: a
				// body of 127 bytes fits the placeholder, while 128 does not.
				uint __length1 = (uint)(__endPos1 - __pos1 - 1);
				if(__length1 < 128)
				{
					//Simple length, just replace the 0
					stream.Position = __pos1;
					stream.WriteByte((byte)__length1);
					stream.Position = __endPos1;
				}
				else
				{
					// Rewinds to the placeholder and writes the full varint, then writes the
					// player again behind it. For 200 bytes the prefix is 0xC8 0x01, so the second
					// copy starts one byte later and ends at __endPos1 + 1.
					stream.Position = __pos1;
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, __length1);
					PlayerData.Serialize(stream, instance.Iplayer);
				}
			}
		}
	
		public PlayerData player { get; set; }
		/// <summary>
		/// Interface view of player, used by Serialize, which receives the IS2C_RefillEnergy
		/// interface.
		/// </summary>
		public IPlayerData Iplayer { get { return player; } }
	
		
		public static S2C_RefillEnergy Deserialize(global::System.IO.Stream stream)
		{
			S2C_RefillEnergy instance = new S2C_RefillEnergy();
			Deserialize(stream, instance);
			return instance;
		}
		

		public static S2C_RefillEnergy DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			S2C_RefillEnergy instance = new S2C_RefillEnergy();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static S2C_RefillEnergy DeserializeLength(global::System.IO.Stream stream, int length)
		{
			S2C_RefillEnergy instance = new S2C_RefillEnergy();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static S2C_RefillEnergy Deserialize(byte[] buffer)
		{
			S2C_RefillEnergy instance = new S2C_RefillEnergy();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_RefillEnergy Deserialize(byte[] buffer, S2C_RefillEnergy instance)
		{
			using(var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_RefillEnergy Deserialize(global::System.IO.Stream stream, S2C_RefillEnergy instance)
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
						// Creating a PlayerData only when null means repeated field 1 entries
						// merge into one object, and a caller-supplied instance whose player is
						// already set is updated in place.
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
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
		public static S2C_RefillEnergy DeserializeLengthDelimited(global::System.IO.Stream stream, S2C_RefillEnergy instance)
		{
			// Limit for this message; the embedded PlayerData carries its own prefix inside this
			// range.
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
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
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
			
		
			// If PlayerData returns with Position beyond this message's end, the mismatch is
			// rejected here.
			if (stream.Position != limit)
				throw new global::System.InvalidOperationException("Read past max limit");
			
			return instance;
		}

		public static S2C_RefillEnergy DeserializeLength(global::System.IO.Stream stream, int length, S2C_RefillEnergy instance)
		{
			// The caller gives the length; a nested player is still read through its own prefix.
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
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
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
