/*
 * Encodes and decodes a message that holds two optional nested messages, a PlayerData under field
 * 1 and a WorldMapData under field 2, each written as a length-delimited block. Serialize reads
 * them through the Iplayer and Iworld_map views and leaves out whichever one is null. The size of
 * a nested block is known only after it is written. So Serialize reserves one length byte, writes
 * the child, and then either patches that byte or writes the child again behind a longer prefix.
 * For that reason the target stream must let Position be read and set.
 */
using System;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
	[System.Serializable]
	public class S2C_DonateEnergy : IS2C_DonateEnergy
	{
		public S2C_DonateEnergy(){}
		public const int playerFieldID = 1;
		public const int world_mapFieldID = 2;

		public static void Serialize(System.IO.Stream stream, IS2C_DonateEnergy instance)
		{
			if(instance.Iplayer != null)
			{
				stream.WriteByte(0x0A);
				long pos_player = stream.Position;
				// This 0 is a placeholder for the length varint. One byte can hold sizes from 0 to
				// 127.
				stream.WriteByte(0);
				PlayerData.Serialize(stream, instance.Iplayer);
				long endPos_player = stream.Position;
				// The size is everything written after the placeholder. For example, with the
				// placeholder at 1 and the child ending at 41, the size is 41 - 1 - 1 = 39.
				uint size_player = (uint)(endPos_player - pos_player - 1L);
				if(size_player < 128)
				{
					// For a small size, the placeholder is overwritten in place and the stream
					// seeks back to the end, so the next field follows the child.
					stream.Position = pos_player;
					stream.WriteByte((byte)size_player);
					stream.Position = endPos_player;
				}
				else
				{
					// A size of 128 or more needs at least two varint bytes, so the child is
					// written again after the full prefix. A 200-byte child, for example, gets a
					// 2-byte prefix and ends one byte later than its first copy, which it fully
					// overwrites. This relies on PlayerData.Serialize producing the same bytes
					// both times.
					stream.Position = pos_player;
					ProtocolParser.WriteUInt32(stream, size_player);
					PlayerData.Serialize(stream, instance.Iplayer);
				}
			}
			if(instance.Iworld_map != null)
			{
				// Key 0x12 is field 2 with wire type 2, and it uses the same placeholder and
				// rewrite scheme as the player block.
				stream.WriteByte(0x12);
				long pos_world_map = stream.Position;
				stream.WriteByte(0);
				WorldMapData.Serialize(stream, instance.Iworld_map);
				long endPos_world_map = stream.Position;
				uint size_world_map = (uint)(endPos_world_map - pos_world_map - 1L);
				if(size_world_map < 128)
				{
					stream.Position = pos_world_map;
					stream.WriteByte((byte)size_world_map);
					stream.Position = endPos_world_map;
				}
				else
				{
					stream.Position = pos_world_map;
					ProtocolParser.WriteUInt32(stream, size_world_map);
					WorldMapData.Serialize(stream, instance.Iworld_map);
				}
			}
		}
			
		public PlayerData player {get; set;}
		/// <summary>
		/// This is the interface view that Serialize reads. It has no setter, so assign through
		/// player.
		/// </summary>
		public IPlayerData Iplayer {get { return player; } }
		public WorldMapData world_map {get; set;}
		public IWorldMapData Iworld_map {get { return world_map; } }

		public static S2C_DonateEnergy Deserialize(System.IO.Stream stream)
		{
			S2C_DonateEnergy instance = new S2C_DonateEnergy();
			Deserialize(stream, instance);
			return instance;
		}

		public static S2C_DonateEnergy DeserializeLengthDelimited(System.IO.Stream stream)
		{
			S2C_DonateEnergy instance = new S2C_DonateEnergy();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static S2C_DonateEnergy DeserializeLength(System.IO.Stream stream, int length)
		{
			S2C_DonateEnergy instance = new S2C_DonateEnergy();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static S2C_DonateEnergy Deserialize(byte[] buffer)
		{
			S2C_DonateEnergy instance = new S2C_DonateEnergy();
			using(var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_DonateEnergy Deserialize(byte[] buffer, S2C_DonateEnergy instance)
		{
			using(var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_DonateEnergy Deserialize(System.IO.Stream stream, S2C_DonateEnergy instance)
		{
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				
				switch(keyByte)
				{
					
					// The first field 1 creates a new PlayerData. A later field 1 is decoded into
					// that same object instead of a new one.
					case 10:
						//player
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
												break;
					case 18:
						//world_map
						if(instance.world_map == null)
							instance.world_map = WorldMapData.DeserializeLengthDelimited(stream);
						else
							WorldMapData.DeserializeLengthDelimited(stream, instance.world_map);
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
		
		public static S2C_DonateEnergy DeserializeLengthDelimited(System.IO.Stream stream, S2C_DonateEnergy instance)
		{
			// The nested DeserializeLengthDelimited calls read their own prefixes inside this
			// range. If any of them overruns the end, the check after the loop throws.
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
						//player
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
												break;
					case 18:
						//world_map
						if(instance.world_map == null)
							instance.world_map = WorldMapData.DeserializeLengthDelimited(stream);
						else
							WorldMapData.DeserializeLengthDelimited(stream, instance.world_map);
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

		public static S2C_DonateEnergy DeserializeLength(System.IO.Stream stream, int length, S2C_DonateEnergy instance)
		{
			// A length of 0 leaves the instance as it was. A negative length fails the position
			// check without reading anything.
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				
				switch(keyByte)
				{
					
					case 10:
						//player
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
												break;
					case 18:
						//world_map
						if(instance.world_map == null)
							instance.world_map = WorldMapData.DeserializeLengthDelimited(stream);
						else
							WorldMapData.DeserializeLengthDelimited(stream, instance.world_map);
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
