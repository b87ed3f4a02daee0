/*
 * Carries one optional string, ghost_id, as protobuf field 1. Serialize writes key byte 10 and
 * then the string through ProtocolParser.WriteStringX. When ghost_id is null it writes nothing, so
 * an absent id and an empty message encode the same way. The readers fill an instance key by key
 * in one of three framings: until end of stream, after a varint length prefix, or up to a
 * caller-given length.
 */
namespace MivaNia.Messages
{
	using global::System;
	using global::System.Collections.Generic;
	using global::System.IO;
	using global::System.Text;
	using global::SilentOrbit.ProtocolBuffers;
	
	[System.Serializable]
	public class C2S_GhostKilled : IC2S_GhostKilled
	{
		public C2S_GhostKilled()
		{
		}
		
		public static void Serialize(Stream stream, IC2S_GhostKilled instance)
		{
			if(instance.ghost_id != null)
			{
				// 10 is the protobuf key for field 1 with wire type 2 (length-delimited), computed
				// as (1 << 3) | 2.
				stream.WriteByte(10);
				ProtocolParser.WriteStringX(stream, instance.ghost_id);
			}
		}
		
		public const int ghost_idFieldID = 1;
		public string ghost_id { get; set; }
		
		public static C2S_GhostKilled Deserialize(Stream stream)
		{
			C2S_GhostKilled instance = new C2S_GhostKilled();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static C2S_GhostKilled DeserializeLengthDelimited(Stream stream)
		{
			C2S_GhostKilled instance = new C2S_GhostKilled();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static C2S_GhostKilled DeserializeLength(Stream stream, int length)
		{
			C2S_GhostKilled instance = new C2S_GhostKilled();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static C2S_GhostKilled Deserialize(byte[] buffer)
		{
			C2S_GhostKilled instance = new C2S_GhostKilled();
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Reuses the given instance, so a buffer without field 1 leaves the earlier ghost_id in
		/// place.
		/// </summary>
		public static C2S_GhostKilled Deserialize(byte[] buffer, C2S_GhostKilled instance)
		{
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Reads keys until ReadByte returns -1. If field 1 appears more than once, the last string
		/// read wins.
		/// </summary>
		public static C2S_GhostKilled Deserialize(Stream stream, C2S_GhostKilled instance)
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
						instance.ghost_id = ProtocolParser.ReadString(stream);
						continue;
					// Any other key is decoded in full by ReadKey and its value skipped, so
					// unknown fields are dropped rather than rejected. Only field number 0 is
					// treated as corrupt data.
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
		/// Reads the varint body size first and stops exactly after that many bytes. If the stream
		/// runs out before the limit, EndOfStreamException is thrown.
		/// </summary>
		public static C2S_GhostKilled DeserializeLengthDelimited(Stream stream, C2S_GhostKilled instance)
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
						instance.ghost_id = ProtocolParser.ReadString(stream);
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
		/// The caller supplies the body size, for example a length an outer parser has already
		/// read. A string whose encoded bytes cross the limit leaves the position past it and
		/// throws InvalidOperationException.
		/// </summary>
		public static C2S_GhostKilled DeserializeLength(Stream stream, int length, C2S_GhostKilled instance)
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
						instance.ghost_id = ProtocolParser.ReadString(stream);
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
