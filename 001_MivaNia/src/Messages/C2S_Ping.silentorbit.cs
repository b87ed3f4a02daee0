/*
 * Encodes and decodes the ping exchange in protocol buffers wire format through ProtocolParser.
 * C2S_Ping holds one long, time, as field 2. S2C_Ping holds time as field 2 and server_time as
 * field 3. Both longs are always written as varints after a cast to ulong and are cast back on
 * read, so any value, negative ones included, round-trips. The Deserialize overloads read to end
 * of stream, to a varint length prefix, or to a length the caller gives, and fill either a new or
 * an existing instance.
 */
using System;
using System.IO;
using SilentOrbit.ProtocolBuffers;
namespace MivaNia.Messages{
	#region C2S

	/// <summary>
	/// time has field number 2; nothing here writes or reads a field 1.
	/// </summary>
	[Serializable]
	public class C2S_Ping : IC2S_Ping
	{
		public C2S_Ping(){}
		public static void Serialize(Stream stream, IC2S_Ping instance)
		{
			// Key 16 is (2 << 3) | 0: field 2 with the varint wire type. It is written
			// unconditionally, so a zero time still costs two bytes, the key and a single 0.
			stream.WriteByte(16);
			// The cast keeps the bit pattern. A negative time such as -1 becomes
			// 0xFFFFFFFFFFFFFFFF and encodes as ten varint bytes, while small positive values take
			// one or two.
			ProtocolParser.WriteUInt64(stream, (ulong)instance.time);
		}

		public long time { get; set;}

		public const int timeFieldID = 2;

		public static C2S_Ping Deserialize(Stream stream)
		{
			var instance = new C2S_Ping();
			Deserialize(stream, instance);
			return instance;
		}

		public static C2S_Ping DeserializeLengthDelimited(Stream stream)
		{
			var instance = new C2S_Ping();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static C2S_Ping DeserializeLength(Stream stream, int length)
		{
			var instance = new C2S_Ping();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static C2S_Ping Deserialize(byte[] buffer)
		{
			var instance = new C2S_Ping();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static C2S_Ping Deserialize(byte[] buffer, C2S_Ping instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static C2S_Ping Deserialize(Stream stream, C2S_Ping instance)
		{
			while (true)
			{
				// End of stream ends the message normally here.
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				switch (keyByte)
				{
					case 16:
						// Casting back restores the original signed value from the same bits.
						instance.time = (long)ProtocolParser.ReadUInt64(stream);
						continue;
				}
				// Other keys, including a field 1 if one appears, are decoded and skipped; field 0
				// is rejected as corrupt.
				var key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static C2S_Ping DeserializeLengthDelimited(Stream stream, C2S_Ping instance)
		{
			// The varint prefix counts the bytes after itself; adding the position gives the
			// absolute end, and the loop must stop exactly there.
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
				// End of stream before the limit throws, because the prefix promised more bytes.
				if (keyByte == -1)
					throw new EndOfStreamException();
				switch (keyByte)
				{
					case 16:
						instance.time = (long)ProtocolParser.ReadUInt64(stream);
						continue;
				}
				var key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static C2S_Ping DeserializeLength(Stream stream, int length, C2S_Ping instance)
		{
			// The length comes from the caller instead of a prefix. A negative value puts limit
			// behind the position and throws on the first check.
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
					case 16:
						instance.time = (long)ProtocolParser.ReadUInt64(stream);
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
	/// Server reply carrying time as field 2 and server_time as field 3.
	/// </summary>
	[Serializable]
	public class S2C_Ping : IS2C_Ping
	{
		public S2C_Ping(){}
		public static void Serialize(Stream stream, IS2C_Ping instance)
		{
			stream.WriteByte(16);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.time);
			// Key 24 is (3 << 3) | 0, field 3 as a varint. Both fields are written even when zero,
			// so the smallest encoding is four bytes: key, 0, key, 0.
			stream.WriteByte(24);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.server_time);
		}

		public long time { get; set;}

		public const int timeFieldID = 2;
		public long server_time { get; set;}

		public const int server_timeFieldID = 3;

		public static S2C_Ping Deserialize(Stream stream)
		{
			var instance = new S2C_Ping();
			Deserialize(stream, instance);
			return instance;
		}

		public static S2C_Ping DeserializeLengthDelimited(Stream stream)
		{
			var instance = new S2C_Ping();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static S2C_Ping DeserializeLength(Stream stream, int length)
		{
			var instance = new S2C_Ping();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static S2C_Ping Deserialize(byte[] buffer)
		{
			var instance = new S2C_Ping();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_Ping Deserialize(byte[] buffer, S2C_Ping instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_Ping Deserialize(Stream stream, S2C_Ping instance)
		{
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				// The two fields can arrive in either order, and a repeated field overwrites, so
				// the last value wins.
				switch (keyByte)
				{
					case 16:
						instance.time = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.server_time = (long)ProtocolParser.ReadUInt64(stream);
						continue;
				}
				var key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static S2C_Ping DeserializeLengthDelimited(Stream stream, S2C_Ping instance)
		{
			// Bounded by the varint prefix: reaching end of stream before the limit throws
			// EndOfStreamException, and overshooting it throws InvalidOperationException.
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
					case 16:
						instance.time = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.server_time = (long)ProtocolParser.ReadUInt64(stream);
						continue;
				}
				var key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static S2C_Ping DeserializeLength(Stream stream, int length, S2C_Ping instance)
		{
			// Same bounds check, using the caller's length in place of a prefix.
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
					case 16:
						instance.time = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.server_time = (long)ProtocolParser.ReadUInt64(stream);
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
