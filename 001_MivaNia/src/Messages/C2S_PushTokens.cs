/*
 * Encodes and decodes a client-to-server message holding a push token string and its token type in
 * protocol buffer wire format. Serialize writes each field as a one-byte key followed by its
 * value. Every Deserialize overload ends in one of three loops that differ only in where they
 * stop: at the end of the stream, at a varint length prefix, or at a length the caller passes in.
 * Each loop matches known key bytes directly and hands any other key to ProtocolParser to parse
 * and skip.
 */
using System;
using SilentOrbit.ProtocolBuffers;
using System.IO;

namespace MivaNia.Messages
{
	#region Interface
	/// <summary>
	/// Serialize takes this read-only view, so any implementer's values can be written, not just
	/// this class.
	/// </summary>
	public interface IC2S_PushTokens
	{
		string token { get; }
		PushTokenType token_type { get; }
	}
	#endregion

	[Serializable]
	public class C2S_PushTokens : IC2S_PushTokens
	{
		public const int tokenFieldID = 1;
		public const int token_typeFieldID = 2;

		public string token { get; set; }
		public PushTokenType token_type { get; set; }

		public C2S_PushTokens()
		{
		}

		public static void Serialize(Stream stream, IC2S_PushTokens instance)
		{
			// A null token is left out of the output entirely, and decoding then leaves token as
			// it was on the instance.
			if(instance.token != null)
			{
				// Key 10 is field 1 with wire type 2: (1 << 3) | 2, a length-prefixed string.
				stream.WriteByte((byte)10);
				ProtocolParser.WriteStringX(stream, instance.token);
			}
			// Key 16 is field 2 with varint wire type: (2 << 3) | 0. The type is written even when
			// it holds the default.
			stream.WriteByte(16);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.token_type);
		}

		public static C2S_PushTokens Deserialize(Stream stream)
		{
			C2S_PushTokens instance = new C2S_PushTokens();
			Deserialize(stream, instance);
			return instance;
		}

		public static C2S_PushTokens DeserializeLengthDelimited(Stream stream)
		{
			C2S_PushTokens instance = new C2S_PushTokens();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static C2S_PushTokens DeserializeLength(Stream stream, int length)
		{
			C2S_PushTokens instance = new C2S_PushTokens();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static C2S_PushTokens Deserialize(byte[] buffer)
		{
			C2S_PushTokens instance = new C2S_PushTokens();
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static C2S_PushTokens Deserialize(byte[] buffer, C2S_PushTokens instance)
		{
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static C2S_PushTokens Deserialize(Stream stream, C2S_PushTokens instance)
		{
			// Resetting to apple first makes a message without field 2 decode to apple, even into
			// a reused instance; token gets no such reset.
			instance.token_type = PushTokenType.apple;
			while(true)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					break;
				switch(keyByte)
				{
				case 10:
					instance.token = ProtocolParser.ReadString(stream);
					continue;
				case 16:
					instance.token_type = (PushTokenType)ProtocolParser.ReadUInt64(stream);
					continue;
				}
				// Any other byte starts a key that may span several varint bytes; ReadKey finishes
				// it so SkipKey can step over the unknown field's value.
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if(key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static C2S_PushTokens DeserializeLengthDelimited(Stream stream, C2S_PushTokens instance)
		{
			instance.token_type = PushTokenType.apple;
			// limit becomes the absolute position where the message ends, e.g. prefix 5 read with
			// Position then at 11 gives limit 16.
			long limit = ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while(true)
			{
				if(stream.Position >= limit)
				{
					// Landing past limit means a field ran across the declared message boundary.
					if(stream.Position == limit)
						break;
					else
						throw new InvalidOperationException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				// Running out of bytes before limit is an error here, unlike the unbounded
				// Deserialize, where end of stream is the normal exit.
				if(keyByte == -1)
					throw new EndOfStreamException();
				switch(keyByte)
				{
				case 10:
					instance.token = ProtocolParser.ReadString(stream);
					continue;
				case 16:
					instance.token_type = (PushTokenType)ProtocolParser.ReadUInt64(stream);
					continue;
				}
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if(key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static C2S_PushTokens DeserializeLength(Stream stream, int length, C2S_PushTokens instance)
		{
			instance.token_type = PushTokenType.apple;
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
				case 10:
					instance.token = ProtocolParser.ReadString(stream);
					continue;
				case 16:
					instance.token_type = (PushTokenType)ProtocolParser.ReadUInt64(stream);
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
