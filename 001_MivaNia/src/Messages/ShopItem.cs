/*
 * Encodes and decodes a shop entry, an item identifier string plus an integer count, in the
 * protocol buffer wire format. Serialize writes the identifier only when it is not null and always
 * writes the count. The Deserialize overloads read either to the end of the stream or to a byte
 * limit set by a length prefix, skipping unknown fields.
 */
using System;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class ShopItem : global::MivaNia.Messages.IShopItem
	{
        public ShopItem() {}

		/// <summary>
		/// Key bytes follow (field &lt;&lt; 3) | wire type. Field 1, length-delimited, gives 0x0A,
		/// and field 2, varint, gives 0x10.
		/// </summary>
		public const int item_idFieldID = 1;
		public const int countFieldID = 2;

		public static void Serialize(global::System.IO.Stream stream, global::MivaNia.Messages.IShopItem instance)
		{
			if(instance.item_id != default(global::System.String))
			{
				stream.WriteByte(0x0A);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.item_id);
			}
			// The count is written even when it is zero. Example: count 5 gives the bytes 0x10
			// 0x05. A negative count is sign-extended by the ulong cast, so -1 becomes a ten-byte
			// varint.
			stream.WriteByte(0x10);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.count);
		}
		
		public string item_id { get; set; }
		public int count { get; set; }
	
		public static global::MivaNia.Messages.ShopItem Deserialize(global::System.IO.Stream stream)
		{
			global::MivaNia.Messages.ShopItem instance = new global::MivaNia.Messages.ShopItem();
			Deserialize(stream, instance);
			return instance;
		}

		public static global::MivaNia.Messages.ShopItem DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			global::MivaNia.Messages.ShopItem instance = new global::MivaNia.Messages.ShopItem();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static global::MivaNia.Messages.ShopItem DeserializeLength(global::System.IO.Stream stream, int length)
		{
			global::MivaNia.Messages.ShopItem instance = new global::MivaNia.Messages.ShopItem();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static global::MivaNia.Messages.ShopItem Deserialize(byte[] buffer)
		{
			global::MivaNia.Messages.ShopItem instance = new global::MivaNia.Messages.ShopItem();
			using(var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static global::MivaNia.Messages.ShopItem Deserialize(byte[] buffer, global::MivaNia.Messages.ShopItem instance)
		{
			using(var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static global::MivaNia.Messages.ShopItem Deserialize(global::System.IO.Stream stream, global::MivaNia.Messages.ShopItem instance)
		{
			while(true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				switch (keyByte)
				{
					case 10:
					instance.item_id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 16:
					// The 64-bit value is truncated back to int, which restores negatives written
					// by Serialize: 0xFFFFFFFFFFFFFFFF reads back as -1.
					instance.count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						// Field 0 marks a corrupt or misaligned stream. Any other unknown field is
						// skipped by its wire type.
						if (key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			return instance;
		}

		/// <summary>
		/// Used when a ShopItem is embedded in another message, where a varint length comes before
		/// the fields.
		/// </summary>
		public static global::MivaNia.Messages.ShopItem DeserializeLengthDelimited(global::System.IO.Stream stream, global::MivaNia.Messages.ShopItem instance)
		{
			long length = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			return DeserializeLength(stream, (int)length, instance);
		}

		public static global::MivaNia.Messages.ShopItem DeserializeLength(global::System.IO.Stream stream, int length, global::MivaNia.Messages.ShopItem instance)
		{
			// Decoding stops exactly at the end offset. Overshooting it throws
			// InvalidOperationException, and reaching the end of the stream before it throws
			// EndOfStreamException.
			long endPosition = stream.Position + length;
			while(true)
			{
				if (stream.Position >= endPosition)
				{
					if (stream.Position == endPosition)
						break;
					else
						throw new System.InvalidOperationException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				switch (keyByte)
				{
					case 10:
					instance.item_id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 16:
					instance.count = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						if (key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			return instance;
		}
	}
	
}
