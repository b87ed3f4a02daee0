/*
 * Encodes and decodes a message with two optional nested messages, a DungeonDescription under
 * field 1 and a PlayerData under field 2, each stored as a length-prefixed block. Serialize goes
 * through the Idungeon and Iplayer views and skips any that is null. It reserves one length byte,
 * writes the child, then either patches that byte or rewrites the child behind a wider prefix, so
 * the output stream must support reading and setting Position. Deserialization shares one key
 * switch across three end rules: end of stream, a varint prefix, or a byte count the caller gives.
 */
using System;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
	[System.Serializable]
	public class S2C_EnterDungeon : IS2C_EnterDungeon
	{
		public S2C_EnterDungeon(){}
		public const int dungeonFieldID = 1;
		public const int playerFieldID = 2;

		public static void Serialize(System.IO.Stream stream, IS2C_EnterDungeon instance)
		{
			if(instance.Idungeon != null)
			{
				// 0x0A is field 1 with wire type 2, meaning the value is followed by its length.
				stream.WriteByte(0x0A);
				long pos_dungeon = stream.Position;
				// This reserves a single byte for the length on the guess that the child fits in
				// 127 bytes.
				stream.WriteByte(0);
				DungeonDescription.Serialize(stream, instance.Idungeon);
				long endPos_dungeon = stream.Position;
				// The child's byte count excludes the placeholder itself. For example, placeholder
				// at 1 and end at 91 give a size of 89.
				uint size_dungeon = (uint)(endPos_dungeon - pos_dungeon - 1L);
				if(size_dungeon < 128)
				{
					// The guess held, so the real size replaces the placeholder and writing
					// resumes after the child.
					stream.Position = pos_dungeon;
					stream.WriteByte((byte)size_dungeon);
					stream.Position = endPos_dungeon;
				}
				else
				{
					// The prefix needs two or more bytes, so it is written at the placeholder's
					// spot and the child is serialized a second time after it. The new copy is
					// longer than the old one, so it covers every stale byte. Both passes must
					// emit identical bytes.
					stream.Position = pos_dungeon;
					ProtocolParser.WriteUInt32(stream, size_dungeon);
					DungeonDescription.Serialize(stream, instance.Idungeon);
				}
			}
			if(instance.Iplayer != null)
			{
				// 0x12 is field 2 with wire type 2, and the same reserve-then-patch steps follow.
				stream.WriteByte(0x12);
				long pos_player = stream.Position;
				stream.WriteByte(0);
				PlayerData.Serialize(stream, instance.Iplayer);
				long endPos_player = stream.Position;
				uint size_player = (uint)(endPos_player - pos_player - 1L);
				if(size_player < 128)
				{
					stream.Position = pos_player;
					stream.WriteByte((byte)size_player);
					stream.Position = endPos_player;
				}
				else
				{
					stream.Position = pos_player;
					ProtocolParser.WriteUInt32(stream, size_player);
					PlayerData.Serialize(stream, instance.Iplayer);
				}
			}
		}
			
		public DungeonDescription dungeon {get; set;}
		/// <summary>
		/// Serialize reads dungeon through this getter-only view, so a null dungeon means field 1
		/// is omitted.
		/// </summary>
		public IDungeonDescription Idungeon {get { return dungeon; } }
		public PlayerData player {get; set;}
		public IPlayerData Iplayer {get { return player; } }

		public static S2C_EnterDungeon Deserialize(System.IO.Stream stream)
		{
			S2C_EnterDungeon instance = new S2C_EnterDungeon();
			Deserialize(stream, instance);
			return instance;
		}

		public static S2C_EnterDungeon DeserializeLengthDelimited(System.IO.Stream stream)
		{
			S2C_EnterDungeon instance = new S2C_EnterDungeon();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static S2C_EnterDungeon DeserializeLength(System.IO.Stream stream, int length)
		{
			S2C_EnterDungeon instance = new S2C_EnterDungeon();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static S2C_EnterDungeon Deserialize(byte[] buffer)
		{
			S2C_EnterDungeon instance = new S2C_EnterDungeon();
			using(var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_EnterDungeon Deserialize(byte[] buffer, S2C_EnterDungeon instance)
		{
			using(var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_EnterDungeon Deserialize(System.IO.Stream stream, S2C_EnterDungeon instance)
		{
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				
				switch(keyByte)
				{
					
					// When dungeon already exists, for example after an earlier field 1 or a
					// reused instance, the block is decoded into it instead of into a fresh
					// object.
					case 10:
						//dungeon
						if(instance.dungeon == null)
							instance.dungeon = DungeonDescription.DeserializeLengthDelimited(stream);
						else
							DungeonDescription.DeserializeLengthDelimited(stream, instance.dungeon);
												break;
					case 18:
						//player
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
												break;
					default:
						// A key that is not one of the two known single-byte keys is read as a
						// complete varint key and its value is skipped. Field 0 means the data is
						// corrupt.
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if (key.Field == 0)
							throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						break;
				}
			}
			return instance;
		}
		
		public static S2C_EnterDungeon DeserializeLengthDelimited(System.IO.Stream stream, S2C_EnterDungeon instance)
		{
			// The prefix gives the payload size after itself, so adding Position yields the
			// absolute end position that the loop runs to.
			long length = ProtocolParser.ReadUInt32(stream);
			length += stream.Position;
			while (stream.Position < length)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				
				switch(keyByte)
				{
					
					case 10:
						//dungeon
						if(instance.dungeon == null)
							instance.dungeon = DungeonDescription.DeserializeLengthDelimited(stream);
						else
							DungeonDescription.DeserializeLengthDelimited(stream, instance.dungeon);
												break;
					case 18:
						//player
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
												break;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if (key.Field == 0)
							throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						break;
				}
			}
			
			if (stream.Position != length) //Explicit limit set
				throw new System.InvalidOperationException("Read past max limit");
			return instance;
		}

		public static S2C_EnterDungeon DeserializeLength(System.IO.Stream stream, int length, S2C_EnterDungeon instance)
		{
			// A length of 0 reads nothing. A negative length leaves the limit behind Position, so
			// the check below throws.
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				
				switch(keyByte)
				{
					
					case 10:
						//dungeon
						if(instance.dungeon == null)
							instance.dungeon = DungeonDescription.DeserializeLengthDelimited(stream);
						else
							DungeonDescription.DeserializeLengthDelimited(stream, instance.dungeon);
												break;
					case 18:
						//player
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
												break;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if (key.Field == 0)
							throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						break;
				}
			}
			
			// This throws if a nested block ran past the limit, for example a player block ending
			// at 52 when the limit is 50.
			if (stream.Position != limit) //Explicit limit set
				throw new System.InvalidOperationException("Read past max limit");
			return instance;
		}

	}

}
