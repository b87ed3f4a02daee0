/*
 * Encodes and decodes the error report exchange in protocol buffers wire format through
 * ProtocolParser. C2S_Error holds two optional strings: error as field 1 and stack_trace as field
 * 2. S2C_Error holds one bool, reported. Serialize writes fields in field-number order. The
 * Deserialize overloads read to end of stream, to a varint length prefix, or to a length the
 * caller gives, and fill either a new instance or an existing one. Fields missing from the input
 * keep their previous value, which is null or false on a new instance.
 */
using System;
using System.IO;
using SilentOrbit.ProtocolBuffers;
namespace MivaNia.Messages{
	#region C2S

	/// <summary>
	/// Each string may be null on its own and is left out independently when writing.
	/// </summary>
	[Serializable]
	public class C2S_Error : IC2S_Error
	{
		public C2S_Error(){}
		public static void Serialize(Stream stream, IC2S_Error instance)
		{
			if(instance.error != null)
			{
				// Key 10 is (1 << 3) | 2: field 1, length-delimited string.
				stream.WriteByte(10);
				ProtocolParser.WriteStringX(stream, instance.error);
			}
			if(instance.stack_trace != null)
			{
				// Key 18 is (2 << 3) | 2: field 2 with the same wire type.
				stream.WriteByte(18);
				ProtocolParser.WriteStringX(stream, instance.stack_trace);
			}
		}

		public string error { get; set;}

		public const int errorFieldID = 1;
		public string stack_trace { get; set;}

		public const int stack_traceFieldID = 2;

		public static C2S_Error Deserialize(Stream stream)
		{
			var instance = new C2S_Error();
			Deserialize(stream, instance);
			return instance;
		}

		public static C2S_Error DeserializeLengthDelimited(Stream stream)
		{
			var instance = new C2S_Error();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static C2S_Error DeserializeLength(Stream stream, int length)
		{
			var instance = new C2S_Error();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static C2S_Error Deserialize(byte[] buffer)
		{
			var instance = new C2S_Error();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static C2S_Error Deserialize(byte[] buffer, C2S_Error instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static C2S_Error Deserialize(Stream stream, C2S_Error instance)
		{
			while (true)
			{
				// End of stream is the only normal exit, so this overload uses up everything left
				// in the stream.
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				// Fields may arrive in any order, and a repeat of either field overwrites the
				// earlier string.
				switch (keyByte)
				{
					case 10:
						instance.error = ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.stack_trace = ProtocolParser.ReadString(stream);
						continue;
				}
				// Any other key is fully decoded, so multi-byte keys and unknown fields are
				// skipped by wire type; field 0 is reported as corrupt data.
				var key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static C2S_Error DeserializeLengthDelimited(Stream stream, C2S_Error instance)
		{
			// The absolute end is the varint prefix plus the position after the prefix, and
			// reading must land exactly on it or an exception is thrown.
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
				// Running out of stream before reaching the limit means the prefix claimed more
				// bytes than exist.
				if (keyByte == -1)
					throw new EndOfStreamException();
				switch (keyByte)
				{
					case 10:
						instance.error = ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.stack_trace = ProtocolParser.ReadString(stream);
						continue;
				}
				var key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static C2S_Error DeserializeLength(Stream stream, int length, C2S_Error instance)
		{
			// No prefix is read here; the caller's length alone sets the end.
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
						instance.error = ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.stack_trace = ProtocolParser.ReadString(stream);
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
	/// Reply message with a single flag, reported.
	/// </summary>
	[Serializable]
	public class S2C_Error : IS2C_Error
	{
		public S2C_Error(){}
		public static void Serialize(Stream stream, IS2C_Error instance)
		{
			// A bool has no null state, so key 8 ((1 << 3) | 0, field 1 as a varint) is written
			// every time, even when false; this message therefore never serializes empty.
			stream.WriteByte(8);
			ProtocolParser.WriteBool(stream, instance.reported);
		}

		public bool reported { get; set;}

		public const int reportedFieldID = 1;

		public static S2C_Error Deserialize(Stream stream)
		{
			var instance = new S2C_Error();
			Deserialize(stream, instance);
			return instance;
		}

		public static S2C_Error DeserializeLengthDelimited(Stream stream)
		{
			var instance = new S2C_Error();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static S2C_Error DeserializeLength(Stream stream, int length)
		{
			var instance = new S2C_Error();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static S2C_Error Deserialize(byte[] buffer)
		{
			var instance = new S2C_Error();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_Error Deserialize(byte[] buffer, S2C_Error instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_Error Deserialize(Stream stream, S2C_Error instance)
		{
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				switch (keyByte)
				{
					case 8:
						// If field 1 repeats, the last value wins.
						instance.reported = ProtocolParser.ReadBool(stream);
						continue;
				}
				var key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static S2C_Error DeserializeLengthDelimited(Stream stream, S2C_Error instance)
		{
			// A prefix of 0 makes limit equal the current position, so the loop exits at once and
			// reported keeps its prior value.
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
					case 8:
						instance.reported = ProtocolParser.ReadBool(stream);
						continue;
				}
				var key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static S2C_Error DeserializeLength(Stream stream, int length, S2C_Error instance)
		{
			// A negative length puts limit behind the position, so the first check throws
			// InvalidOperationException.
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
					case 8:
						instance.reported = ProtocolParser.ReadBool(stream);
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
