/*
 * Encodes and decodes a message with two integers, area_index and dungeon_index, and an optional
 * seed string, in protocol buffer wire format. Serialize always writes both integers, even when
 * they are zero, and writes seed only when it is non-null. Each Deserialize overload runs the same
 * key switch, with keys 8, 16 and 26 for fields 1 to 3. The overloads differ only in how they find
 * the end: end of stream, a varint length prefix, or a byte count the caller gives. Unknown keys
 * are skipped, and a field that is repeated in the input overwrites the earlier value.
 */
using System;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
	[System.Serializable]
	public class C2S_EnterDungeon : IC2S_EnterDungeon
	{
		public C2S_EnterDungeon(){}
		public const int area_indexFieldID = 1;
		public const int dungeon_indexFieldID = 2;
		public const int seedFieldID = 3;

		public static void Serialize(System.IO.Stream stream, IC2S_EnterDungeon instance)
		{
			// Key 8 is field 1 with wire type 0 (varint), and key 16 is field 2 with the same wire
			// type.
			stream.WriteByte(8);
			// Casting the int to ulong extends its sign. A negative index such as -1 becomes
			// 0xFFFFFFFFFFFFFFFF and takes ten varint bytes, while 3 takes one byte.
			ProtocolParser.WriteUInt64(stream, (ulong)instance.area_index);

			stream.WriteByte(16);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.dungeon_index);
			// A null seed writes no key at all, so a reader leaves seed as it was, which is null
			// on a fresh instance.
			if(instance.seed != null)
			{
				stream.WriteByte(0x1A);
				ProtocolParser.WriteStringX(stream, instance.seed);
			}
		}
			
		public int area_index {get; set;}
		public int dungeon_index {get; set;}
		public string seed {get; set;}

		public static C2S_EnterDungeon Deserialize(System.IO.Stream stream)
		{
			C2S_EnterDungeon instance = new C2S_EnterDungeon();
			Deserialize(stream, instance);
			return instance;
		}

		public static C2S_EnterDungeon DeserializeLengthDelimited(System.IO.Stream stream)
		{
			C2S_EnterDungeon instance = new C2S_EnterDungeon();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static C2S_EnterDungeon DeserializeLength(System.IO.Stream stream, int length)
		{
			C2S_EnterDungeon instance = new C2S_EnterDungeon();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static C2S_EnterDungeon Deserialize(byte[] buffer)
		{
			C2S_EnterDungeon instance = new C2S_EnterDungeon();
			using(var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Decodes into an existing instance, so any field missing from buffer keeps the value it
		/// already had instead of going back to its default.
		/// </summary>
		public static C2S_EnterDungeon Deserialize(byte[] buffer, C2S_EnterDungeon instance)
		{
			using(var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static C2S_EnterDungeon Deserialize(System.IO.Stream stream, C2S_EnterDungeon instance)
		{
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				
				switch(keyByte)
				{
					
					case 8:
						//area_index
												instance.area_index = (int)ProtocolParser.ReadUInt64(stream);
												break;

					case 16:
						//dungeon_index
												instance.dungeon_index = (int)ProtocolParser.ReadUInt64(stream);
												break;
					case 26:
						//seed
												instance.seed = ProtocolParser.ReadString(stream);
												break;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if (key.Field == 0)
							throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						break;
				}
			}
			return instance;
		}
		
		public static C2S_EnterDungeon DeserializeLengthDelimited(System.IO.Stream stream, C2S_EnterDungeon instance)
		{
			// The prefix is a byte count measured from the position after itself. Adding Position
			// turns it into an absolute end, and the loop stops once Position reaches it.
			long length = ProtocolParser.ReadUInt32(stream);
			length += stream.Position;
			while (stream.Position < length)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				
				switch(keyByte)
				{
					
					case 8:
						//area_index
												instance.area_index = (int)ProtocolParser.ReadUInt64(stream);
												break;

					case 16:
						//dungeon_index
												instance.dungeon_index = (int)ProtocolParser.ReadUInt64(stream);
												break;
					case 26:
						//seed
												instance.seed = ProtocolParser.ReadString(stream);
												break;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if (key.Field == 0)
							throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						break;
				}
			}
			
			// Throws when the final field ended beyond that end, for example a seed string that
			// straddles it.
			if (stream.Position != length) //Explicit limit set
				throw new System.InvalidOperationException("Read past max limit");
			return instance;
		}

		public static C2S_EnterDungeon DeserializeLength(System.IO.Stream stream, int length, C2S_EnterDungeon instance)
		{
			// A length of 0 leaves the instance unchanged. A negative length puts the limit before
			// Position, which skips the loop and fails the check below.
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				
				switch(keyByte)
				{
					
					case 8:
						//area_index
												instance.area_index = (int)ProtocolParser.ReadUInt64(stream);
												break;

					case 16:
						//dungeon_index
												instance.dungeon_index = (int)ProtocolParser.ReadUInt64(stream);
												break;
					case 26:
						//seed
												instance.seed = ProtocolParser.ReadString(stream);
												break;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if (key.Field == 0)
							throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						break;
				}
			}
			
			if (stream.Position != limit) //Explicit limit set
				throw new System.InvalidOperationException("Read past max limit");
			return instance;
		}

	}

}
