// Stand-in for the SilentOrbit protocol-buffers runtime that the generated messages in
// 001_MivaNia/src/Messages call (Wire stands in 001_MivaNia/src/SilentOrbit); written from those callers.
using System;
using System.IO;
using System.Text;

namespace SilentOrbit.ProtocolBuffers
{
	/// <summary>A field key: field number and wire type.</summary>
	public class Key
	{
		public uint Field { get; private set; }
		public Wire WireType { get; private set; }

		public Key(uint field, Wire wireType)
		{
			Field = field;
			WireType = wireType;
		}

		public override string ToString() { return "[Key: " + Field + ", " + WireType + "]"; }
	}

	public static class ProtocolParser
	{
		/// <summary>Reads a key whose first byte the caller already read.</summary>
		public static Key ReadKey(byte firstByte, Stream stream)
		{
			ulong value = firstByte < 0x80 ? firstByte : ReadVarint(stream, firstByte);
			return new Key((uint)(value >> 3), (Wire)(value & 7));
		}

		/// <summary>
		/// Skipped bytes are read one at a time, so unseekable streams work; the library seeks past
		/// them instead.
		/// </summary>
		public static void SkipKey(Stream stream, Key key)
		{
			switch (key.WireType) {
			case Wire.Varint:
				ReadUInt64(stream);
				return;
			case Wire.Fixed64:
				Skip(stream, 8);
				return;
			case Wire.LengthDelimited:
				Skip(stream, ReadUInt32(stream));
				return;
			case Wire.Fixed32:
				Skip(stream, 4);
				return;
			default:
				throw new InvalidDataException("Unknown wire type: " + key.WireType);
			}
		}

		public static ulong ReadUInt64(Stream stream)
		{
			return ReadVarint(stream, ReadByteOrThrow(stream));
		}

		public static uint ReadUInt32(Stream stream)
		{
			return (uint)ReadUInt64(stream);
		}

		/// <summary>
		/// Any nonzero varint reads as true here; the library reads one byte and throws unless it
		/// is 0 or 1.
		/// </summary>
		public static bool ReadBool(Stream stream)
		{
			return ReadUInt64(stream) != 0;
		}

		public static byte[] ReadBytes(Stream stream)
		{
			int length = (int)ReadUInt32(stream);
			byte[] buffer = new byte[length];
			int read = 0;
			while (read < length) {
				int n = stream.Read(buffer, read, length - read);
				if (n <= 0)
					throw new EndOfStreamException("Expected " + length + " bytes, got " + read);
				read += n;
			}
			return buffer;
		}

		public static string ReadString(Stream stream)
		{
			return Encoding.UTF8.GetString(ReadBytes(stream));
		}

		public static void WriteUInt64(Stream stream, ulong value)
		{
			while (value >= 0x80) {
				stream.WriteByte((byte)(value | 0x80));
				value >>= 7;
			}
			stream.WriteByte((byte)value);
		}

		public static void WriteUInt32(Stream stream, uint value)
		{
			WriteUInt64(stream, value);
		}

		public static void WriteBool(Stream stream, bool value)
		{
			stream.WriteByte(value ? (byte)1 : (byte)0);
		}

		public static void WriteBytes(Stream stream, byte[] value)
		{
			WriteUInt32(stream, (uint)value.Length);
			stream.Write(value, 0, value.Length);
		}

		/// <summary>Writes a string as its length-prefixed UTF-8 bytes.</summary>
		public static void WriteStringX(Stream stream, string value)
		{
			WriteBytes(stream, Encoding.UTF8.GetBytes(value));
		}

		private static ulong ReadVarint(Stream stream, int firstByte)
		{
			ulong value = 0;
			int b = firstByte;
			for (int shift = 0; shift < 64; shift += 7) {
				value |= (ulong)(b & 0x7F) << shift;
				if ((b & 0x80) == 0)
					return value;
				b = ReadByteOrThrow(stream);
			}
			throw new InvalidDataException("Varint longer than 10 bytes");
		}

		private static int ReadByteOrThrow(Stream stream)
		{
			int b = stream.ReadByte();
			if (b < 0)
				throw new EndOfStreamException();
			return b;
		}

		private static void Skip(Stream stream, long count)
		{
			for (long i = 0; i < count; i++)
				ReadByteOrThrow(stream);
		}
	}
}
