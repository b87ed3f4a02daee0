/*
 * Encodes and decodes a server-to-client message whose only content is an int named dummy, sent as
 * varint field 1. Serialize writes that field unconditionally, so the message is never empty. The
 * Deserialize overloads create or take an instance and run one of three loops that stop at end of
 * stream, at a varint length prefix, or at a given length, skipping fields they do not recognize.
 */
using System;
using SilentOrbit.ProtocolBuffers;
using System.IO;

namespace MivaNia.Messages
{
	#region Interface
	public interface IS2C_PushTokens
	{
		int dummy { get; }
	}
	#endregion

	[Serializable]
	public class S2C_PushTokens : IS2C_PushTokens
	{
		public const int dummyFieldID = 1;

		public int dummy { get; set; }

		public S2C_PushTokens()
		{
		}

		public static void Serialize(Stream stream, IS2C_PushTokens instance)
		{
			// Key 8 is field 1 with varint wire type.
			stream.WriteByte((byte)8);
			// The int is sign-extended to ulong, so 0 takes one varint byte while any negative
			// value takes ten.
			ProtocolParser.WriteUInt64(stream, (ulong)instance.dummy);
		}

		public static S2C_PushTokens Deserialize(Stream stream)
		{
			S2C_PushTokens instance = new S2C_PushTokens();
			Deserialize(stream, instance);
			return instance;
		}

		public static S2C_PushTokens DeserializeLengthDelimited(Stream stream)
		{
			S2C_PushTokens instance = new S2C_PushTokens();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static S2C_PushTokens DeserializeLength(Stream stream, int length)
		{
			S2C_PushTokens instance = new S2C_PushTokens();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static S2C_PushTokens Deserialize(byte[] buffer)
		{
			S2C_PushTokens instance = new S2C_PushTokens();
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_PushTokens Deserialize(byte[] buffer, S2C_PushTokens instance)
		{
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_PushTokens Deserialize(Stream stream, S2C_PushTokens instance)
		{
			while(true)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					break;
				switch(keyByte)
				{
				case 8:
					// Truncating the 64-bit varint back to int restores negative values written by
					// Serialize, e.g. ulong.MaxValue becomes -1.
					instance.dummy = (int)ProtocolParser.ReadUInt64(stream);
					continue;
				}
				// ReadKey receives the byte already consumed, so it can parse the rest of a
				// multi-byte key from there.
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if(key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static S2C_PushTokens DeserializeLengthDelimited(Stream stream, S2C_PushTokens instance)
		{
			// The 32-bit length is widened to long before the current position is added, giving
			// the absolute end of the message.
			long limit = ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while(true)
			{
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						break;
					else
						throw new InvalidOperationException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				// End of stream inside the declared length means the data was cut short.
				if(keyByte == -1)
					throw new EndOfStreamException();
				switch(keyByte)
				{
				case 8:
					instance.dummy = (int)ProtocolParser.ReadUInt64(stream);
					continue;
				}
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if(key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static S2C_PushTokens DeserializeLength(Stream stream, int length, S2C_PushTokens instance)
		{
			// The caller supplies the byte count, e.g. length 2 from Position 0 reads fields until
			// Position reaches 2.
			long limit = stream.Position + length;
			while(true)
			{
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						break;
					else
						throw new InvalidOperationException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					throw new EndOfStreamException();
				switch(keyByte)
				{
				case 8:
					instance.dummy = (int)ProtocolParser.ReadUInt64(stream);
					continue;
				}
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if(key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}
	}
}
