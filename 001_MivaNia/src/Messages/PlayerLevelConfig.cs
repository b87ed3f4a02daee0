/*
 * Encodes and decodes a player level entry of four integers (level, xp, hp, xpdelta) as Protocol
 * Buffers varint fields 1 to 4. Serialize always writes all four. The three Deserialize cores
 * share the same loop and stop at the end of the stream, at a length prefix read first, or at a
 * byte count the caller gives. Keys 8, 16, 24 and 32 are matched as single bytes. Any other key is
 * decoded in full and skipped, and field 0 is rejected as corrupt data.
 */
using System;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class PlayerLevelConfig : IPlayerLevelConfig
	{
		public PlayerLevelConfig()
		{
		}
		
		/// <summary>
		/// No field is required and zeros are written too, so a default instance encodes as eight
		/// bytes: each of the four keys followed by a one-byte zero varint.
		/// </summary>
		public static void Serialize(global::System.IO.Stream stream, IPlayerLevelConfig instance)
		{
			
			
			stream.WriteByte(0 + 8);
			// A negative value takes ten bytes as a varint after the cast to ulong.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.level);
			stream.WriteByte(16);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.xp);
			stream.WriteByte(24);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.hp);
			stream.WriteByte(32);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.xpdelta);
			
		}
		public const int levelFieldID = 1;
		public int level { get; set; }
		public const int xpFieldID = 2;
		public int xp { get; set; }
		public const int hpFieldID = 3;
		public int hp { get; set; }
		public const int xpdeltaFieldID = 4;
		public int xpdelta { get; set; }
	
		public static PlayerLevelConfig Deserialize(global::System.IO.Stream stream)
		{
			var instance = new PlayerLevelConfig();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static PlayerLevelConfig DeserializeLengthDelimited(Stream stream)
		{
			PlayerLevelConfig instance = new PlayerLevelConfig();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static PlayerLevelConfig DeserializeLength(Stream stream, int length)
		{
			PlayerLevelConfig instance = new PlayerLevelConfig();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		
		public static PlayerLevelConfig Deserialize(byte[] buffer)
		{
			var instance = new PlayerLevelConfig();
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		public static PlayerLevelConfig Deserialize(byte[] buffer, PlayerLevelConfig instance)
		{
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		/// <summary>
		/// Nothing is reset before reading, so when decoding into an existing instance, fields
		/// missing from the data keep their old values.
		/// </summary>
		public static PlayerLevelConfig Deserialize(Stream stream, PlayerLevelConfig instance)
		{
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				
				switch(keyByte)
				{
					case 8:
						instance.level = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.xp = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.hp = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.xpdelta = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						// Besides unknown fields, this also catches fields 1 to 4 sent with a
						// non-varint wire type, which are skipped rather than read.
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch (key.Field)
						{
							case 0: throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						
							
							default:
								ProtocolParser.SkipKey(stream, key);
								continue;
						}
				}
			}			
				
			return instance;
		}
		
		public static PlayerLevelConfig DeserializeLengthDelimited(Stream stream, PlayerLevelConfig instance)
		{
			// The prefix becomes an absolute end position; for example, a prefix of 8 read when
			// the stream is at 3 gives an end of 11.
			long length = ProtocolParser.ReadUInt32(stream);
			length += stream.Position;
			while (stream.Position < length)
			{
				int keyByte = stream.ReadByte();
				if (keyByte < 0)
					throw new System.IO.EndOfStreamException();
				
				switch(keyByte)
				{
					case 8:
						instance.level = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.xp = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.hp = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.xpdelta = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch (key.Field)
						{
							case 0: throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						
							
							default:
								ProtocolParser.SkipKey(stream, key);
								continue;
						}
				}
			}
			
			// Finishing past the end means the last field ran over the declared length.
			if (stream.Position != length)
				throw new global::System.InvalidOperationException("Read past max limit");
			return instance;
		}
		
		public static PlayerLevelConfig DeserializeLength(Stream stream, int length, PlayerLevelConfig instance)
		{
			// The caller's length is added to the current position, so the stream must support
			// Position.
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if (keyByte < 0)
					throw new System.IO.EndOfStreamException();
				
				switch(keyByte)
				{
					case 8:
						instance.level = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.xp = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.hp = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.xpdelta = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch (key.Field)
						{
							case 0: throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						
							
							default:
								ProtocolParser.SkipKey(stream, key);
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
