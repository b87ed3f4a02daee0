/*
 * Encodes and decodes a client-to-server message with a single achievement id string as field 1 in
 * protocol buffer wire format. A null id writes nothing, so the serialized message can be zero
 * bytes long. Decoding runs one of three loops that stop at stream end, at a varint length prefix,
 * or at a caller-supplied length; the other overloads only create an instance or wrap a byte array
 * in a MemoryStream.
 */
using System;
using SilentOrbit.ProtocolBuffers;
using System.IO;

namespace MivaNia.Messages
{
	#region Interface
	public interface IC2S_UnlockAchievement
	{
		string id { get; }
	}
	#endregion

	[Serializable]
	public class C2S_UnlockAchievement : IC2S_UnlockAchievement
	{
		public const int idFieldID = 1;

		public string id { get; set; }

		public C2S_UnlockAchievement()
		{
		}

		public static void Serialize(Stream stream, IC2S_UnlockAchievement instance)
		{
			// With id null the output is empty, and decoding zero bytes into a new instance leaves
			// id null.
			if(instance.id != null)
			{
				// Key 10 is field 1, wire type 2, followed by a varint byte count and the string
				// bytes.
				stream.WriteByte((byte)10);
				ProtocolParser.WriteStringX(stream, instance.id);
			}
		}

		public static C2S_UnlockAchievement Deserialize(Stream stream)
		{
			C2S_UnlockAchievement instance = new C2S_UnlockAchievement();
			Deserialize(stream, instance);
			return instance;
		}

		public static C2S_UnlockAchievement DeserializeLengthDelimited(Stream stream)
		{
			C2S_UnlockAchievement instance = new C2S_UnlockAchievement();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static C2S_UnlockAchievement DeserializeLength(Stream stream, int length)
		{
			C2S_UnlockAchievement instance = new C2S_UnlockAchievement();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static C2S_UnlockAchievement Deserialize(byte[] buffer)
		{
			C2S_UnlockAchievement instance = new C2S_UnlockAchievement();
			// The MemoryStream spans the whole array, so the array must hold exactly one message
			// with nothing after it.
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Fills the supplied instance instead of a new one; a field not present keeps its previous
		/// value.
		/// </summary>
		public static C2S_UnlockAchievement Deserialize(byte[] buffer, C2S_UnlockAchievement instance)
		{
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static C2S_UnlockAchievement Deserialize(Stream stream, C2S_UnlockAchievement instance)
		{
			while(true)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					break;
				switch(keyByte)
				{
				case 10:
					// If field 1 appears more than once, each read overwrites the last, so the
					// final occurrence wins.
					instance.id = ProtocolParser.ReadString(stream);
					continue;
				}
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if(key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static C2S_UnlockAchievement DeserializeLengthDelimited(Stream stream, C2S_UnlockAchievement instance)
		{
			// Example: prefix 4 read with Position then at 20 gives limit 24, so four bytes of
			// fields are consumed.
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
				if(keyByte == -1)
					throw new EndOfStreamException();
				switch(keyByte)
				{
				case 10:
					instance.id = ProtocolParser.ReadString(stream);
					continue;
				}
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if(key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static C2S_UnlockAchievement DeserializeLength(Stream stream, int length, C2S_UnlockAchievement instance)
		{
			// A length of 0 makes limit equal Position, so the loop exits at once and the instance
			// is returned unchanged.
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
					instance.id = ProtocolParser.ReadString(stream);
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
