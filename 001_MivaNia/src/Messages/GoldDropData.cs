/*
 * Encodes and decodes a gold drop record in the protocol buffers wire format. The record holds an
 * id string, a gold amount and an expiry as varints, and optional nested player info and dungeon
 * location messages. Serialize writes each present field as a key byte followed by its value, and
 * hands nested messages to their own Serialize methods behind a length prefix. All Deserialize
 * overloads lead into three readers that share one field loop and differ only in where they stop:
 * at end of stream, after a varint length prefix's worth of bytes, or after a length the caller
 * gives.
 */
using System;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class GoldDropData : IGoldDropData
	{
		/// <summary>
		/// Field numbers from the schema. Each key byte below is (field number &lt;&lt; 3) | wire
		/// type, so field 1 with wire type 2 (length-delimited) gives 10, and field 2 with wire
		/// type 0 (varint) gives 16.
		/// </summary>
		public const int idFieldID = 1;
		public const int goldFieldID = 2;
		public const int expire_atFieldID = 3;
		public const int player_infoFieldID = 4;
		public const int locationFieldID = 5;

		public GoldDropData()
		{
		}
		/// <summary>
		/// Needs a seekable stream, because nested messages are length-prefixed by seeking back
		/// over a placeholder. A null id or nested message is left out entirely, while gold and
		/// expire_at are always written, even when zero.
		/// </summary>
		public static void Serialize(Stream stream, IGoldDropData instance)
		{
			if(instance.id != null)
			{
				stream.WriteByte(10);
				ProtocolParser.WriteStringX(stream, instance.id);
			}

			stream.WriteByte(16);
			// The int is sign-extended to ulong, so -1 becomes 0xFFFFFFFFFFFFFFFF, a ten-byte
			// varint. The (int) cast on read truncates it back to -1.
			ProtocolParser.WriteUInt64(stream, (ulong)instance.gold);
			stream.WriteByte(24);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.expire_at);
			if(instance.Iplayer_info != null)
			{
				stream.WriteByte(34);
				
				// One byte is reserved for the length, because the nested size is known only after
				// the message is written.
				long point = stream.Position;
				stream.WriteByte(0);
				PublicPlayerInfo.Serialize(stream, instance.Iplayer_info);
				long len = stream.Position;
				uint size = (uint)(len - point - 1);
				// A size below 128 fits in a single varint byte, so the placeholder is patched in
				// place and the position moved back to the end.
				if(size < 128)
				{
					stream.Position = point;
					stream.WriteByte((byte)size);
					stream.Position = len;
				}
				else
				{
					// A larger size needs a multi-byte varint, so the length is written over the
					// placeholder and the nested message is written again right after it. For
					// example, size 200 takes two bytes and pushes the content one byte later. The
					// size comes from the first pass, so both passes must write the same number of
					// bytes.
					stream.Position = point;
					ProtocolParser.WriteUInt32(stream, size);
					PublicPlayerInfo.Serialize(stream, instance.Iplayer_info);
				}
			}
			if(instance.Ilocation != null)
			{
				stream.WriteByte(42);
				
				long point = stream.Position;
				stream.WriteByte(0);
				DungeonLocation.Serialize(stream, instance.Ilocation);
				long len = stream.Position;
				uint size = (uint)(len - point - 1);
				if(size < 128)
				{
					stream.Position = point;
					stream.WriteByte((byte)size);
					stream.Position = len;
				}
				else
				{
					stream.Position = point;
					ProtocolParser.WriteUInt32(stream, size);
					DungeonLocation.Serialize(stream, instance.Ilocation);
				}
			}
		}

	#region Properties

		public string id { get; set; }

		public int gold { get; set; }

		public int expire_at { get; set; }

		public PublicPlayerInfo player_info { get; set; }
		/// <summary>
		/// Gives player_info as its interface type for Serialize, which accepts any IGoldDropData.
		/// </summary>
		public IPublicPlayerInfo Iplayer_info { get { return player_info; } }

		public DungeonLocation location { get; set; }
		public IDungeonLocation Ilocation { get { return location; } }
	#endregion
	#region Deserialize

		public static GoldDropData Deserialize(Stream stream)
		{
			GoldDropData instance = new GoldDropData();
			Deserialize(stream, instance);
			return instance;
		}

		public static GoldDropData DeserializeLengthDelimited(Stream stream)
		{
			GoldDropData instance = new GoldDropData();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static GoldDropData DeserializeLength(Stream stream, int length)
		{
			GoldDropData instance = new GoldDropData();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		/// <summary>
		/// Reads the whole buffer as one message with no length prefix.
		/// </summary>
		public static GoldDropData Deserialize(byte[] buffer)
		{
			GoldDropData instance = new GoldDropData();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static GoldDropData Deserialize(byte[] buffer, GoldDropData instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads key/value pairs until ReadByte reports end of stream, so the message must fill the
		/// rest of the stream. Fields missing from the data keep whatever values the instance
		/// already had.
		/// </summary>
		public static GoldDropData Deserialize(Stream stream, GoldDropData instance)
		{
			while(true)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					break;
				
				// Single-byte keys for the known fields are matched directly. Any other key is
				// decoded in full in the default branch.
				switch (keyByte)
				{


					case 10:
						instance.id = ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.gold = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.expire_at = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 34:
						// When the instance already holds a nested message, the bytes are read
						// into that object rather than into a new one.
						if(instance.player_info == null)
							instance.player_info = PublicPlayerInfo.DeserializeLengthDelimited(stream);
						else
							PublicPlayerInfo.DeserializeLengthDelimited(stream, instance.player_info);
						continue;
					case 42:
						if(instance.location == null)
							instance.location = DungeonLocation.DeserializeLengthDelimited(stream);
						else
							DungeonLocation.DeserializeLengthDelimited(stream, instance.location);
						continue;
				
					default:
						// ReadKey completes the key from its first byte. Field 0 is rejected, and
						// any other unknown field is skipped by its wire type so the fields after
						// it still line up.
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch(key.Field)
						{
							case 0: throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
							default:
								ProtocolParser.SkipKey(stream, key);
								break;
						}
						continue;
				}
			}
				
			return instance;
		}

		/// <summary>
		/// Reads a varint byte count first and turns it into an absolute end position. The loop
		/// must land exactly on that position, and it throws if a field ran past it or if the
		/// stream ends early.
		/// </summary>
		public static GoldDropData DeserializeLengthDelimited(Stream stream, GoldDropData instance)
		{
			long length = ProtocolParser.ReadUInt32(stream);
			length += stream.Position;
			while(true)
			{
				if(stream.Position >= length)
				{
					if(stream.Position == length)
						break;
					else
						throw new System.InvalidOperationException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					throw new System.IO.EndOfStreamException();
				
				switch (keyByte)
				{


					case 10:
						instance.id = ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.gold = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.expire_at = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 34:
						if(instance.player_info == null)
							instance.player_info = PublicPlayerInfo.DeserializeLengthDelimited(stream);
						else
							PublicPlayerInfo.DeserializeLengthDelimited(stream, instance.player_info);
						continue;
					case 42:
						if(instance.location == null)
							instance.location = DungeonLocation.DeserializeLengthDelimited(stream);
						else
							DungeonLocation.DeserializeLengthDelimited(stream, instance.location);
						continue;
				
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch(key.Field)
						{
							case 0: throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
							default:
								ProtocolParser.SkipKey(stream, key);
								break;
						}
						continue;
				}
			}
				
			return instance;
		}

		/// <summary>
		/// Same as the length-delimited reader, but the byte count comes from the caller instead of
		/// a prefix in the stream.
		/// </summary>
		public static GoldDropData DeserializeLength(Stream stream, int length, GoldDropData instance)
		{
			long end = stream.Position + length;
			while(true)
			{
				if(stream.Position >= end)
				{
					if(stream.Position == end)
						break;
					else
						throw new System.InvalidOperationException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					throw new System.IO.EndOfStreamException();
				
				switch (keyByte)
				{


					case 10:
						instance.id = ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.gold = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.expire_at = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 34:
						if(instance.player_info == null)
							instance.player_info = PublicPlayerInfo.DeserializeLengthDelimited(stream);
						else
							PublicPlayerInfo.DeserializeLengthDelimited(stream, instance.player_info);
						continue;
					case 42:
						if(instance.location == null)
							instance.location = DungeonLocation.DeserializeLengthDelimited(stream);
						else
							DungeonLocation.DeserializeLengthDelimited(stream, instance.location);
						continue;
				
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch(key.Field)
						{
							case 0: throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
							default:
								ProtocolParser.SkipKey(stream, key);
								break;
						}
						continue;
				}
			}
				
			return instance;
		}

	#endregion

	}

}
