/*
 * Encodes and decodes the coin purchase request and its reply in protocol buffers wire format,
 * using the SilentOrbit ProtocolParser. C2S_BuyCoinsWithGems holds one optional string, item_id,
 * as field 1. S2C_BuyCoinsWithGems holds one nested PlayerData message as field 1. Each Serialize
 * writes only the fields that are set. The Deserialize overloads all run one of three read loops:
 * to end of stream, to a varint length prefix read from the stream, or to a length the caller
 * gives. Overloads that take an existing instance fill it in place, so fields missing from the
 * input keep their earlier values.
 */
using System;
using System.IO;
using SilentOrbit.ProtocolBuffers;
namespace MivaNia.Messages{
	#region C2S

	/// <summary>
	/// Request message; item_id stays null on a new instance when the input does not contain field
	/// 1.
	/// </summary>
	[Serializable]
	public class C2S_BuyCoinsWithGems : IC2S_BuyCoinsWithGems
	{
		public C2S_BuyCoinsWithGems(){}
		/// <summary>
		/// Key byte 10 is (1 &lt;&lt; 3) | 2, meaning field 1 with the length-delimited wire type,
		/// and the string follows it. A null item_id writes nothing, so an empty request serializes
		/// to zero bytes.
		/// </summary>
		public static void Serialize(Stream stream, IC2S_BuyCoinsWithGems instance)
		{
			if(instance.item_id != null)
			{
				stream.WriteByte(10);
				ProtocolParser.WriteStringX(stream, instance.item_id);
			}
		}

		public string item_id { get; set;}

		public const int item_idFieldID = 1;

		/// <summary>
		/// Reads fields until the stream returns -1, so the message must be the last thing in the
		/// stream; any bytes after it would be parsed as more fields.
		/// </summary>
		public static C2S_BuyCoinsWithGems Deserialize(Stream stream)
		{
			var instance = new C2S_BuyCoinsWithGems();
			Deserialize(stream, instance);
			return instance;
		}

		public static C2S_BuyCoinsWithGems DeserializeLengthDelimited(Stream stream)
		{
			var instance = new C2S_BuyCoinsWithGems();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static C2S_BuyCoinsWithGems DeserializeLength(Stream stream, int length)
		{
			var instance = new C2S_BuyCoinsWithGems();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		/// <summary>
		/// The whole array is wrapped in a MemoryStream and read as one message.
		/// </summary>
		public static C2S_BuyCoinsWithGems Deserialize(byte[] buffer)
		{
			var instance = new C2S_BuyCoinsWithGems();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static C2S_BuyCoinsWithGems Deserialize(byte[] buffer, C2S_BuyCoinsWithGems instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static C2S_BuyCoinsWithGems Deserialize(Stream stream, C2S_BuyCoinsWithGems instance)
		{
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				// Known fields are matched on the raw first key byte. A key whose varint spans
				// several bytes, or that names another field, falls through to ReadKey.
				switch (keyByte)
				{
					case 10:
						// If field 1 appears twice, the later string overwrites the earlier one.
						instance.item_id = ProtocolParser.ReadString(stream);
						continue;
				}
				// Unknown fields are decoded and skipped by wire type, so input carrying extra
				// fields still parses. Field 0 cannot occur in valid protobuf, so it is reported
				// as corrupt data.
				var key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static C2S_BuyCoinsWithGems DeserializeLengthDelimited(Stream stream, C2S_BuyCoinsWithGems instance)
		{
			// The prefix is a varint byte count, and adding the position after it gives an
			// absolute end offset. Example: the stream is at 3, a one-byte prefix of 5 moves it to
			// 4, so limit is 9.
			long limit = ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// Landing exactly on the limit ends the message. Going past it means a field
				// crossed the boundary, which throws rather than reading into the next message.
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					throw new InvalidOperationException("Read past max limit");
				}
				// Unlike the unbounded loop, end of stream before the limit is an error, because
				// the prefix promised more bytes.
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new EndOfStreamException();
				switch (keyByte)
				{
					case 10:
						instance.item_id = ProtocolParser.ReadString(stream);
						continue;
				}
				var key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static C2S_BuyCoinsWithGems DeserializeLength(Stream stream, int length, C2S_BuyCoinsWithGems instance)
		{
			// The caller supplies the byte count, so no prefix is read; a length of 0 returns the
			// instance unchanged.
			long limit = stream.Position + length;
			while (true)
			{
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					throw new InvalidOperationException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new EndOfStreamException();
				switch (keyByte)
				{
					case 10:
						instance.item_id = ProtocolParser.ReadString(stream);
						continue;
				}
				var key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}
	}

	/// <summary>
	/// Reply message holding one PlayerData as field 1; Iplayer exposes player through the
	/// interface type that Serialize accepts.
	/// </summary>
	[Serializable]
	public class S2C_BuyCoinsWithGems : IS2C_BuyCoinsWithGems
	{
		public S2C_BuyCoinsWithGems(){}
		public static void Serialize(Stream stream, IS2C_BuyCoinsWithGems instance)
		{
			if(instance.Iplayer != null)
			{
				stream.WriteByte(10);
				// Records where the length goes and reserves one placeholder byte, which is enough
				// when the nested message is under 128 bytes and its varint length fits in one
				// byte.
				long pos_player = stream.Position;
				stream.WriteByte(0);
				PlayerData.Serialize(stream, instance.Iplayer);
				long endPos_player = stream.Position;
				// The minus one excludes the placeholder. Example: pos_player is 10 and PlayerData
				// ends at 51, so size is 51 - 10 - 1 = 40; byte 40 is patched in at 10 and the
				// position is restored to 51.
				uint size_player = (uint)(endPos_player - pos_player - 1);
				if(size_player < 128)
				{
					stream.Position = pos_player;
					stream.WriteByte((byte)(size_player));
					stream.Position = endPos_player;
				}else{
					// A length of 128 or more needs at least two varint bytes (300 needs two), so
					// the payload already written starts too early. The full length is written at
					// the reserved spot and PlayerData is serialized again after it, over the
					// first copy. This path seeks, so it needs a seekable stream.
					stream.Position = pos_player;
					ProtocolParser.WriteUInt32(stream, size_player);
					Messages.PlayerData.Serialize(stream, instance.Iplayer);
				}
			}
		}

		public PlayerData player { get; set; }
		public IPlayerData Iplayer 
		{
			get{ return this.player; }
		}

		public const int playerFieldID = 1;

		public static S2C_BuyCoinsWithGems Deserialize(Stream stream)
		{
			var instance = new S2C_BuyCoinsWithGems();
			Deserialize(stream, instance);
			return instance;
		}

		public static S2C_BuyCoinsWithGems DeserializeLengthDelimited(Stream stream)
		{
			var instance = new S2C_BuyCoinsWithGems();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static S2C_BuyCoinsWithGems DeserializeLength(Stream stream, int length)
		{
			var instance = new S2C_BuyCoinsWithGems();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static S2C_BuyCoinsWithGems Deserialize(byte[] buffer)
		{
			var instance = new S2C_BuyCoinsWithGems();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_BuyCoinsWithGems Deserialize(byte[] buffer, S2C_BuyCoinsWithGems instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_BuyCoinsWithGems Deserialize(Stream stream, S2C_BuyCoinsWithGems instance)
		{
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				switch (keyByte)
				{
					// The nested player is read with its own length prefix, so it stops at its own
					// boundary while this loop goes on to end of stream.
					case 10:
						// A repeated field 1 is merged into the existing player instead of
						// replacing it.
						if (instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
						continue;
				}
				var key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static S2C_BuyCoinsWithGems DeserializeLengthDelimited(Stream stream, S2C_BuyCoinsWithGems instance)
		{
			// The outer prefix sets where this message ends, and the player's own prefix bounds
			// its read inside that range.
			long limit = ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					throw new InvalidOperationException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new EndOfStreamException();
				switch (keyByte)
				{
					case 10:
						if (instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
						continue;
				}
				var key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static S2C_BuyCoinsWithGems DeserializeLength(Stream stream, int length, S2C_BuyCoinsWithGems instance)
		{
			// The caller's length bounds the loop; the player inside still carries its own prefix.
			long limit = stream.Position + length;
			while (true)
			{
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					throw new InvalidOperationException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new EndOfStreamException();
				switch (keyByte)
				{
					case 10:
						if (instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
						continue;
				}
				var key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}
	}
	#endregion
}
