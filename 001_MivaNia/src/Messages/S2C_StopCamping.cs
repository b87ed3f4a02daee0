/*
 * Carries one optional string, result, as protobuf field 1. Serialize writes key byte 10 and the
 * string through ProtocolParser.WriteStringX, and writes nothing when result is null. The readers
 * handle three framings: until end of stream, after a varint length prefix, or within a
 * caller-given length. They skip unknown keys and reject field number 0.
 */
namespace MivaNia.Messages
{
	using global::System;
	using global::System.Collections.Generic;
	using global::System.IO;
	using global::System.Text;
	using global::SilentOrbit.ProtocolBuffers;
	
	[System.Serializable]
	public class S2C_StopCamping : IS2C_StopCamping
	{
		public S2C_StopCamping()
		{
		}
		
		public static void Serialize(Stream stream, IS2C_StopCamping instance)
		{
			if(instance.result != null)
			{
				// 10 is the key for field 1 with the length-delimited wire type 2.
				stream.WriteByte(10);
				ProtocolParser.WriteStringX(stream, instance.result);
			}
		}
		
		public const int resultFieldID = 1;
		public string result { get; set; }
		
		public static S2C_StopCamping Deserialize(Stream stream)
		{
			S2C_StopCamping instance = new S2C_StopCamping();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static S2C_StopCamping DeserializeLengthDelimited(Stream stream)
		{
			S2C_StopCamping instance = new S2C_StopCamping();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static S2C_StopCamping DeserializeLength(Stream stream, int length)
		{
			S2C_StopCamping instance = new S2C_StopCamping();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static S2C_StopCamping Deserialize(byte[] buffer)
		{
			S2C_StopCamping instance = new S2C_StopCamping();
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Reuses the given instance, so result keeps its old value when the buffer has no field 1.
		/// </summary>
		public static S2C_StopCamping Deserialize(byte[] buffer, S2C_StopCamping instance)
		{
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Keys are read until ReadByte returns -1; a repeated field 1 leaves the last string read
		/// in result.
		/// </summary>
		public static S2C_StopCamping Deserialize(Stream stream, S2C_StopCamping instance)
		{	
			while (true)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1) {
					
					break;
				}
				switch(keyByte)
				{
					case 10:
						instance.result = ProtocolParser.ReadString(stream);
						continue;
					default:
						// Other keys are read in full and their values skipped, so added fields do
						// not break this reader.
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch(key.Field)
						{ 
							case 0: throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						}
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			return instance;
		}
	
		/// <summary>
		/// The body size comes from a leading varint. The loop stops exactly at limit, throws
		/// InvalidOperationException past it, and throws EndOfStreamException if the stream ends
		/// first.
		/// </summary>
		public static S2C_StopCamping DeserializeLengthDelimited(Stream stream, S2C_StopCamping instance)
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
				switch(keyByte)
				{
					case 10:
						instance.result = ProtocolParser.ReadString(stream);
						continue;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch(key.Field)
						{ 
							case 0: throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						}
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			return instance;
		}
	
		/// <summary>
		/// Same as the length-delimited reader, but the size comes from the caller rather than a
		/// prefix in the stream.
		/// </summary>
		public static S2C_StopCamping DeserializeLength(Stream stream, int length, S2C_StopCamping instance)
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
				switch(keyByte)
				{
					case 10:
						instance.result = ProtocolParser.ReadString(stream);
						continue;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch(key.Field)
						{ 
							case 0: throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						}
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			return instance;
		}
		
	}
	
}
