/*
 * Reads and writes a record of three integers and one required string in the protocol buffer wire
 * format, using SilentOrbit's ProtocolParser. Serialize writes every field in field-number order,
 * and puts a one-byte key before each one: the field number shifted left three bits, ORed with the
 * wire type. The three reading loops differ only in where they stop: at end of stream, at the end
 * given by a varint length prefix, or after a byte count the caller supplies. The other overloads
 * create or wrap the target and hand off to these loops. Fields missing from the input keep their
 * current values, so passing an existing instance merges into it.
 */
using System;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class CustomDungeonConfig : ICustomDungeonConfig
	{
		public CustomDungeonConfig() {}
		
		/// <summary>
		/// Field numbers set the key bytes, e.g. field 4 with wire type 2 gives (4 &lt;&lt; 3) | 2
		/// = 34, the case label the readers match for map.
		/// </summary>
		public const int areaFieldID = 1;

		public const int dungeonFieldID = 2;

		public const int stageFieldID = 3;

		public const int mapFieldID = 4;

		public static void Serialize(System.IO.Stream stream, ICustomDungeonConfig instance)
		{
			stream.WriteByte((1 << 3) | 0);
			// Casting a negative int to ulong sign-extends it, so -1 is written as a ten-byte
			// varint of 0xFFFFFFFFFFFFFFFF; the (int) cast on read keeps the low 32 bits and gives
			// back -1.
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.area));

			stream.WriteByte((2 << 3) | 0);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.dungeon));

			stream.WriteByte((3 << 3) | 0);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.stage));

			// A null map throws only after fields 1 to 3 have been written, so those bytes are
			// already in the stream.
			if(instance.map == null)
				throw new ArgumentNullException("map", "Required by proto specification.");
			stream.WriteByte((4 << 3) | 2);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.map);
		}
		
		public int area { get; set; }
		public int dungeon { get; set; }
		public int stage { get; set; }
		public string map { get; set; }
		
		public static CustomDungeonConfig Deserialize(System.IO.Stream stream)
		{
			var instance = new CustomDungeonConfig();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static CustomDungeonConfig DeserializeLengthDelimited(System.IO.Stream stream)
		{
			var instance = new CustomDungeonConfig();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static CustomDungeonConfig DeserializeLength(System.IO.Stream stream, int length)
		{
			var instance = new CustomDungeonConfig();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static CustomDungeonConfig Deserialize(byte[] buffer)
		{
			var instance = new CustomDungeonConfig();
			using (var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static CustomDungeonConfig Deserialize(byte[] buffer, CustomDungeonConfig instance)
		{
			using (var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static CustomDungeonConfig Deserialize(System.IO.Stream stream, CustomDungeonConfig instance)
		{
			// Reading runs until ReadByte reports end of stream; if a field repeats, the later
			// value overwrites the earlier one.
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;

				switch (keyByte)
				{
					case 8:
						instance.area = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.dungeon = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.stage = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 34:
						instance.map = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
				}

				// Any key byte that matches none of the four single-byte forms is decoded in full,
				// possibly over several bytes, and its value is skipped, so unknown fields are
				// ignored.
				var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

				SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
			}

			return instance;
		}

		public static CustomDungeonConfig DeserializeLengthDelimited(System.IO.Stream stream, CustomDungeonConfig instance)
		{
			// The prefix counts the bytes after itself, and adding Position makes it an absolute
			// end, e.g. prefix 5 read leaving Position at 1 gives an end of 6; the stream must
			// report Position.
			long length = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			length += stream.Position;
			while (stream.Position < length)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();

				switch (keyByte)
				{
					case 8:
						instance.area = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.dungeon = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.stage = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 34:
						instance.map = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
				}

				var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

				SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
			}

			// A field whose value runs past the end is still read in full, which leaves Position
			// beyond the end; this check rejects that case.
			if (stream.Position != length)
				throw new System.InvalidOperationException("Read past max limit");

			return instance;
		}
		public static CustomDungeonConfig DeserializeLength(System.IO.Stream stream, int length, CustomDungeonConfig instance)
		{
			// With length 0 the loop never runs and the instance comes back unchanged.
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();

				switch (keyByte)
				{
					case 8:
						instance.area = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.dungeon = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.stage = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 34:
						instance.map = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
				}

				var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

				SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
			}

			if (stream.Position != limit)
				throw new System.InvalidOperationException("Read past max limit");

			return instance;
		}
	}
	
}
