/*
 * Encodes and decodes a server-to-client message carrying one result string as field 1 in protocol
 * buffer wire format. Serialize writes the field only when result is non-null. Decoding goes
 * through one of three loops that stop at end of stream, at a varint length prefix, or at a length
 * passed by the caller, and each overwrites result whenever field 1 appears.
 */
using System;
using SilentOrbit.ProtocolBuffers;
using System.IO;

namespace MivaNia.Messages
{
	#region Interface
	public interface IS2C_StartCamping
	{
		string result { get; }
	}
	#endregion

	[Serializable]
	public class S2C_StartCamping : IS2C_StartCamping
	{
		public const int resultFieldID = 1;

		public string result { get; set; }

		public S2C_StartCamping()
		{
		}

		public static void Serialize(Stream stream, IS2C_StartCamping instance)
		{
			// A null result writes no bytes, and decoding such a message leaves result null.
			if(instance.result != null)
			{
				// Key 10 is (1 << 3) | 2: field 1, length-delimited.
				stream.WriteByte((byte)10);
				// The value goes out as a varint byte length followed by the string bytes.
				ProtocolParser.WriteStringX(stream, instance.result);
			}
		}

		public static S2C_StartCamping Deserialize(Stream stream)
		{
			S2C_StartCamping instance = new S2C_StartCamping();
			Deserialize(stream, instance);
			return instance;
		}

		public static S2C_StartCamping DeserializeLengthDelimited(Stream stream)
		{
			S2C_StartCamping instance = new S2C_StartCamping();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static S2C_StartCamping DeserializeLength(Stream stream, int length)
		{
			S2C_StartCamping instance = new S2C_StartCamping();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static S2C_StartCamping Deserialize(byte[] buffer)
		{
			S2C_StartCamping instance = new S2C_StartCamping();
			// Wrapping the array lets the end-of-stream loop stop exactly at the array's end.
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_StartCamping Deserialize(byte[] buffer, S2C_StartCamping instance)
		{
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_StartCamping Deserialize(Stream stream, S2C_StartCamping instance)
		{
			while(true)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					break;
				switch(keyByte)
				{
				case 10:
					instance.result = ProtocolParser.ReadString(stream);
					continue;
				}
				// Bytes that match no case, including field 1 sent with another wire type such as
				// key 8, go to ReadKey and are skipped rather than read into result.
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if(key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static S2C_StartCamping DeserializeLengthDelimited(Stream stream, S2C_StartCamping instance)
		{
			// The prefix counts only the bytes after itself, so the current position is added to
			// locate the end.
			long limit = ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while(true)
			{
				if(stream.Position >= limit)
				{
					// Any position beyond limit means a value spilled past the declared length.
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
					instance.result = ProtocolParser.ReadString(stream);
					continue;
				}
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if(key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static S2C_StartCamping DeserializeLength(Stream stream, int length, S2C_StartCamping instance)
		{
			// No prefix is read; length counts bytes from the current position.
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
					instance.result = ProtocolParser.ReadString(stream);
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
