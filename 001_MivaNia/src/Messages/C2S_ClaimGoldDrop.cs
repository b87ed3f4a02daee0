/*
 * Carries one optional nested GoldDropData record in protobuf wire format as field 1. Serialize
 * writes the key byte 10 and then a length-prefixed copy of the nested record, but only when Idrop
 * is not null; otherwise it writes nothing. The Deserialize overloads support three ways of
 * finding the end of the message: read until the stream ends, read a varint length prefix first,
 * or stop at a length the caller gives. The forms without an instance create a new one and pass it
 * to the matching instance-filling form. Keys other than 10 are read in full and skipped, and
 * field number 0 throws InvalidDataException.
 */
namespace MivaNia.Messages
{
	using global::System;
	using global::System.Collections.Generic;
	using global::System.IO;
	using global::System.Text;
	using global::SilentOrbit.ProtocolBuffers;
	
	[System.Serializable]
	public class C2S_ClaimGoldDrop : IC2S_ClaimGoldDrop
	{
		public C2S_ClaimGoldDrop()
		{
		}
		
		public static void Serialize(Stream stream, IC2S_ClaimGoldDrop instance)
		{
			if(instance.Idrop != null)
			{
				stream.WriteByte(10);
				long pos = stream.Position;
				stream.WriteByte(0); //Make room for length
				global::MivaNia.Messages.GoldDropData.Serialize(stream, instance.Idrop);
				long end = stream.Position;
				// The body length excludes the placeholder byte. For example, if pos is 5 and the
				// nested record ends at 46, length is 46 - 5 - 1 = 40, which fits in the single
				// reserved byte.
				uint length = (uint)(end - pos - 1L);
				
				//Expects no more than 1 byte needed to encode the length
				if(length < 128u)
				{
					stream.Position = pos;
					stream.WriteByte((byte)length);
					stream.Position = end;
				}
				else
				{
					// A length of 128 or more needs a multi-byte varint; 200, for example, takes
					// two bytes. The code rewinds to the placeholder, writes the full length, and
					// serializes the nested record again right after it, overwriting the first
					// copy. This depends on both passes producing the same bytes.
					stream.Position = pos;
					ProtocolParser.WriteUInt32(stream, length);
					global::MivaNia.Messages.GoldDropData.Serialize(stream, instance.Idrop);
				}
			}
		}
		
		public const int dropFieldID = 1;
		public GoldDropData drop { get; set; }
		public IGoldDropData Idrop { get { return drop; } }
		
		public static C2S_ClaimGoldDrop Deserialize(Stream stream)
		{
			C2S_ClaimGoldDrop instance = new C2S_ClaimGoldDrop();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static C2S_ClaimGoldDrop DeserializeLengthDelimited(Stream stream)
		{
			C2S_ClaimGoldDrop instance = new C2S_ClaimGoldDrop();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static C2S_ClaimGoldDrop DeserializeLength(Stream stream, int length)
		{
			C2S_ClaimGoldDrop instance = new C2S_ClaimGoldDrop();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static C2S_ClaimGoldDrop Deserialize(byte[] buffer)
		{
			C2S_ClaimGoldDrop instance = new C2S_ClaimGoldDrop();
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Fills an existing instance, so fields absent from buffer keep their current values.
		/// </summary>
		public static C2S_ClaimGoldDrop Deserialize(byte[] buffer, C2S_ClaimGoldDrop instance)
		{
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		public static C2S_ClaimGoldDrop Deserialize(Stream stream, C2S_ClaimGoldDrop instance)
		{	
			while (true)
			{
				// End of stream is the normal stop for this framing, so a message read this way
				// must be the last data in the stream.
				int keyByte = stream.ReadByte();
				if(keyByte == -1) {
					
					break;
				}
				switch(keyByte)
				{
					case 10:
						// A repeated field 1 is merged into the existing drop instead of replacing
						// it, so a later occurrence changes only the fields it carries.
						if(instance.drop == null)
							instance.drop = global::MivaNia.Messages.GoldDropData.DeserializeLengthDelimited(stream);
						else
							global::MivaNia.Messages.GoldDropData.DeserializeLengthDelimited(stream, instance.drop);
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
	
		public static C2S_ClaimGoldDrop DeserializeLengthDelimited(Stream stream, C2S_ClaimGoldDrop instance)
		{	
			// The varint prefix gives the body size, and limit marks the stream position where
			// this message ends.
			long length = ProtocolParser.ReadUInt32(stream);
			long limit = stream.Position + length;
			// The loop stops exactly at limit. A nested read that overshoots it throws
			// InvalidOperationException, and running out of stream first throws
			// EndOfStreamException.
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
						if(instance.drop == null)
							instance.drop = global::MivaNia.Messages.GoldDropData.DeserializeLengthDelimited(stream);
						else
							global::MivaNia.Messages.GoldDropData.DeserializeLengthDelimited(stream, instance.drop);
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
		/// Same loop as the length-delimited form, but the body size comes from the caller instead
		/// of a prefix in the stream.
		/// </summary>
		public static C2S_ClaimGoldDrop DeserializeLength(Stream stream, int length, C2S_ClaimGoldDrop instance)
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
						if(instance.drop == null)
							instance.drop = global::MivaNia.Messages.GoldDropData.DeserializeLengthDelimited(stream);
						else
							global::MivaNia.Messages.GoldDropData.DeserializeLengthDelimited(stream, instance.drop);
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
