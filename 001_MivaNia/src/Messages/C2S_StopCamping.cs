/*
 * Carries one optional string, race_id, as protobuf field 1. Serialize emits key byte 10 followed
 * by the string only when race_id is not null. The readers accept the same field in three
 * framings: until the stream ends, after a varint length prefix, or within a caller-given length.
 * Unknown keys are skipped, and field number 0 aborts with InvalidDataException.
 */
namespace MivaNia.Messages
{
	using global::System;
	using global::System.Collections.Generic;
	using global::System.IO;
	using global::System.Text;
	using global::SilentOrbit.ProtocolBuffers;
	
	[System.Serializable]
	public class C2S_StopCamping : IC2S_StopCamping
	{
		public C2S_StopCamping()
		{
		}
		
		public static void Serialize(Stream stream, IC2S_StopCamping instance)
		{
			if(instance.race_id != null)
			{
				// Key byte 10 combines field number 1 with wire type 2: (1 << 3) | 2.
				stream.WriteByte(10);
				ProtocolParser.WriteStringX(stream, instance.race_id);
			}
		}
		
		public const int race_idFieldID = 1;
		public string race_id { get; set; }
		
		public static C2S_StopCamping Deserialize(Stream stream)
		{
			C2S_StopCamping instance = new C2S_StopCamping();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static C2S_StopCamping DeserializeLengthDelimited(Stream stream)
		{
			C2S_StopCamping instance = new C2S_StopCamping();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static C2S_StopCamping DeserializeLength(Stream stream, int length)
		{
			C2S_StopCamping instance = new C2S_StopCamping();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static C2S_StopCamping Deserialize(byte[] buffer)
		{
			C2S_StopCamping instance = new C2S_StopCamping();
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Fills the given instance, so race_id stays unchanged if the buffer lacks field 1.
		/// </summary>
		public static C2S_StopCamping Deserialize(byte[] buffer, C2S_StopCamping instance)
		{
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Consumes the whole stream; reaching end of stream between keys is the only normal exit.
		/// </summary>
		public static C2S_StopCamping Deserialize(Stream stream, C2S_StopCamping instance)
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
						// A later occurrence of field 1 overwrites an earlier one.
						instance.race_id = ProtocolParser.ReadString(stream);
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
		/// The prefix is read as a varint, and limit = position after the prefix + length. With a
		/// prefix of 0 the loop exits at once and race_id is left as it was.
		/// </summary>
		public static C2S_StopCamping DeserializeLengthDelimited(Stream stream, C2S_StopCamping instance)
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
						instance.race_id = ProtocolParser.ReadString(stream);
						continue;
					default:
						// ReadKey decodes the full varint key from the byte already read, so keys
						// spanning several bytes are handled before SkipKey discards their value.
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
		/// Uses a length known to the caller rather than one read from the stream. Overshooting the
		/// limit throws InvalidOperationException.
		/// </summary>
		public static C2S_StopCamping DeserializeLength(Stream stream, int length, C2S_StopCamping instance)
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
						instance.race_id = ProtocolParser.ReadString(stream);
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
