/*
 * Carries one optional nested PlayerData record as protobuf field 1. Serialize writes key byte 10,
 * reserves one byte for the length, serializes the record, and then fills in the length. A record
 * of 128 bytes or more is written a second time after a full varint length. Deserialization reads
 * keys in one of three framings: until end of stream, after a varint length prefix, or up to a
 * caller-given length. A repeated field 1 is merged into the existing player.
 */
namespace MivaNia.Messages
{
	using global::System;
	using global::System.Collections.Generic;
	using global::System.IO;
	using global::System.Text;
	using global::SilentOrbit.ProtocolBuffers;
	
	[System.Serializable]
	public class S2C_ClaimGoldDrop : IS2C_ClaimGoldDrop
	{
		public S2C_ClaimGoldDrop()
		{
		}
		
		public static void Serialize(Stream stream, IS2C_ClaimGoldDrop instance)
		{
			if(instance.Iplayer != null)
			{
				stream.WriteByte(10);
				// pos is where the one-byte length placeholder is written, so it can be patched
				// once the record's size is known.
				long pos = stream.Position;
				stream.WriteByte(0); //Make room for length
				global::MivaNia.Messages.PlayerData.Serialize(stream, instance.Iplayer);
				long end = stream.Position;
				// Subtracting 1 leaves out the placeholder itself. For example, pos 0 and end 31
				// give a body of 30 bytes.
				uint length = (uint)(end - pos - 1L);
				
				//Expects no more than 1 byte needed to encode the length
				if(length < 128u)
				{
					// For a body under 128 bytes, the single varint byte equals the length, so it
					// overwrites the placeholder and the position returns to end.
					stream.Position = pos;
					stream.WriteByte((byte)length);
					stream.Position = end;
				}
				else
				{
					// A longer body needs more than one varint byte; 300, for example, takes two.
					// The length is written from pos, and PlayerData is serialized again after it,
					// overwriting the first copy. Both passes must produce identical bytes.
					stream.Position = pos;
					ProtocolParser.WriteUInt32(stream, length);
					global::MivaNia.Messages.PlayerData.Serialize(stream, instance.Iplayer);
				}
			}
		}
		
		public const int playerFieldID = 1;
		public PlayerData player { get; set; }
		public IPlayerData Iplayer { get { return player; } }
		
		public static S2C_ClaimGoldDrop Deserialize(Stream stream)
		{
			S2C_ClaimGoldDrop instance = new S2C_ClaimGoldDrop();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static S2C_ClaimGoldDrop DeserializeLengthDelimited(Stream stream)
		{
			S2C_ClaimGoldDrop instance = new S2C_ClaimGoldDrop();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static S2C_ClaimGoldDrop DeserializeLength(Stream stream, int length)
		{
			S2C_ClaimGoldDrop instance = new S2C_ClaimGoldDrop();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static S2C_ClaimGoldDrop Deserialize(byte[] buffer)
		{
			S2C_ClaimGoldDrop instance = new S2C_ClaimGoldDrop();
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Fills an existing instance, so a buffer without field 1 leaves its current player
		/// untouched.
		/// </summary>
		public static S2C_ClaimGoldDrop Deserialize(byte[] buffer, S2C_ClaimGoldDrop instance)
		{
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		public static S2C_ClaimGoldDrop Deserialize(Stream stream, S2C_ClaimGoldDrop instance)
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
						// When a player already exists, the nested data is merged into it instead
						// of creating a new object.
						if(instance.player == null)
							instance.player = global::MivaNia.Messages.PlayerData.DeserializeLengthDelimited(stream);
						else
							global::MivaNia.Messages.PlayerData.DeserializeLengthDelimited(stream, instance.player);
						continue;
					default:
						// Keys other than 10 are decoded and their values skipped. Field number 0
						// means corrupt input and throws.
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
		/// The varint prefix sets limit. Stopping exactly there keeps the read from consuming the
		/// next message's bytes, and overshooting throws InvalidOperationException.
		/// </summary>
		public static S2C_ClaimGoldDrop DeserializeLengthDelimited(Stream stream, S2C_ClaimGoldDrop instance)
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
						if(instance.player == null)
							instance.player = global::MivaNia.Messages.PlayerData.DeserializeLengthDelimited(stream);
						else
							global::MivaNia.Messages.PlayerData.DeserializeLengthDelimited(stream, instance.player);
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
		/// Identical to the length-delimited reader except that the size comes from the caller.
		/// </summary>
		public static S2C_ClaimGoldDrop DeserializeLength(Stream stream, int length, S2C_ClaimGoldDrop instance)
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
						if(instance.player == null)
							instance.player = global::MivaNia.Messages.PlayerData.DeserializeLengthDelimited(stream);
						else
							global::MivaNia.Messages.PlayerData.DeserializeLengthDelimited(stream, instance.player);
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
