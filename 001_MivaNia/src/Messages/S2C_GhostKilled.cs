/*
 * Represents a message with no fields. Serialize writes no bytes, so an instance encodes to an
 * empty body. The readers consume any keys they meet only to skip them, checking just that no
 * field number is 0. The three reading framings differ only in how they find the end: end of
 * stream, a varint length prefix, or a caller-given length.
 */
namespace MivaNia.Messages
{
	using global::System;
	using global::System.Collections.Generic;
	using global::System.IO;
	using global::System.Text;
	using global::SilentOrbit.ProtocolBuffers;
	
	[System.Serializable]
	public class S2C_GhostKilled : IS2C_GhostKilled
	{
		public S2C_GhostKilled()
		{
		}
		
		/// <summary>
		/// Writes nothing, because the class defines no fields.
		/// </summary>
		public static void Serialize(Stream stream, IS2C_GhostKilled instance)
		{
		}
		
		public static S2C_GhostKilled Deserialize(Stream stream)
		{
			S2C_GhostKilled instance = new S2C_GhostKilled();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static S2C_GhostKilled DeserializeLengthDelimited(Stream stream)
		{
			S2C_GhostKilled instance = new S2C_GhostKilled();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static S2C_GhostKilled DeserializeLength(Stream stream, int length)
		{
			S2C_GhostKilled instance = new S2C_GhostKilled();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static S2C_GhostKilled Deserialize(byte[] buffer)
		{
			S2C_GhostKilled instance = new S2C_GhostKilled();
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		public static S2C_GhostKilled Deserialize(byte[] buffer, S2C_GhostKilled instance)
		{
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Every key found is skipped. An empty stream returns the new instance immediately.
		/// </summary>
		public static S2C_GhostKilled Deserialize(Stream stream, S2C_GhostKilled instance)
		{	
			while (true)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1) {
					
					break;
				}
				// ReadKey decodes the full varint key starting from the byte already read, so
				// multi-byte keys for field numbers above 15 are handled.
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				switch(key.Field)
				{ 
					case 0: throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				}
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}
	
		/// <summary>
		/// With a prefix of 0, limit equals the current position and the loop exits before reading
		/// anything.
		/// </summary>
		public static S2C_GhostKilled DeserializeLengthDelimited(Stream stream, S2C_GhostKilled instance)
		{	
			long length = ProtocolParser.ReadUInt32(stream);
			long limit = stream.Position + length;
			while (true)
			{
				//Read the next field header
				if(limit < stream.Position)
					throw new System.InvalidOperationException("Read past max limit");
				else if(limit == stream.Position)
					break;
				
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					throw new System.IO.EndOfStreamException();
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				switch(key.Field)
				{ 
					case 0: throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				}
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}
	
		/// <summary>
		/// A caller-given length of 0 returns the instance without reading. Larger lengths skip
		/// every key up to exactly that position.
		/// </summary>
		public static S2C_GhostKilled DeserializeLength(Stream stream, int length, S2C_GhostKilled instance)
		{	
			long limit = stream.Position + length;
			while (true)
			{
				//Read the next field header
				if(limit < stream.Position)
					throw new System.InvalidOperationException("Read past max limit");
				else if(limit == stream.Position)
					break;
				
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					throw new System.IO.EndOfStreamException();
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				switch(key.Field)
				{ 
					case 0: throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				}
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}
		
	}
	
}
