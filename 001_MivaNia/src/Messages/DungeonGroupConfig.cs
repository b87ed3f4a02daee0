/*
 * Reads and writes a record of four integers in the protocol buffer wire format, using
 * SilentOrbit's ProtocolParser. Serialize writes every field, zeros included, as a varint after a
 * one-byte key built as (field number << 3) | 0. Three reading loops share the same key dispatch
 * and stop at end of stream, at the end given by a varint length prefix, or after a byte count the
 * caller supplies. The remaining overloads only create or wrap the target and hand off to them. If
 * the input leaves out a field, that property keeps the value it had on the instance passed in.
 */
using System;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class DungeonGroupConfig : IDungeonGroupConfig
	{
		public DungeonGroupConfig() {}
		
		/// <summary>
		/// Each field ID is shifted left by three in its key byte, so fields 1 to 4 show up as 8,
		/// 16, 24 and 32 in the readers' case labels.
		/// </summary>
		public const int areaFieldID = 1;

		public const int groupFieldID = 2;

		public const int dungeonsFieldID = 3;

		public const int crownsFieldID = 4;

		public static void Serialize(System.IO.Stream stream, IDungeonGroupConfig instance)
		{
			stream.WriteByte((1 << 3) | 0);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.area));

			stream.WriteByte((2 << 3) | 0);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.group));

			stream.WriteByte((3 << 3) | 0);
			// The ulong cast sign-extends negative values to 64 bits, e.g. -2 is written as ten
			// varint bytes; the (int) cast on read keeps the low 32 bits and gives back -2.
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.dungeons));

			stream.WriteByte((4 << 3) | 0);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.crowns));
		}
		
		public int area { get; set; }
		public int group { get; set; }
		public int dungeons { get; set; }
		public int crowns { get; set; }
		
		public static DungeonGroupConfig Deserialize(System.IO.Stream stream)
		{
			var instance = new DungeonGroupConfig();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static DungeonGroupConfig DeserializeLengthDelimited(System.IO.Stream stream)
		{
			var instance = new DungeonGroupConfig();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static DungeonGroupConfig DeserializeLength(System.IO.Stream stream, int length)
		{
			var instance = new DungeonGroupConfig();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static DungeonGroupConfig Deserialize(byte[] buffer)
		{
			var instance = new DungeonGroupConfig();
			// The MemoryStream is disposed once the loop stops, which for this overload happens at
			// the end of the buffer.
			using (var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static DungeonGroupConfig Deserialize(byte[] buffer, DungeonGroupConfig instance)
		{
			using (var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static DungeonGroupConfig Deserialize(System.IO.Stream stream, DungeonGroupConfig instance)
		{
			while (true)
			{
				// Here end of stream is the normal exit, while the bounded readers treat it as an
				// error.
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;

				switch (keyByte)
				{
					case 8:
						instance.area = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.group = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.dungeons = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.crowns = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
				}

				// A key byte outside the four cases may start a multi-byte key or use another wire
				// type; ReadKey decodes it and SkipKey throws away its value, so unknown fields do
				// not stop parsing.
				var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

				SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
			}

			return instance;
		}

		public static DungeonGroupConfig DeserializeLengthDelimited(System.IO.Stream stream, DungeonGroupConfig instance)
		{
			// This turns the prefix into an absolute position, e.g. prefix 4 leaving Position at
			// 10 gives an end of 14, so the stream must report Position.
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
						instance.group = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.dungeons = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.crowns = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
				}

				var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

				SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
			}

			// This is reached only when the last field's value ran past the computed end.
			if (stream.Position != length)
				throw new System.InvalidOperationException("Read past max limit");

			return instance;
		}
		public static DungeonGroupConfig DeserializeLength(System.IO.Stream stream, int length, DungeonGroupConfig instance)
		{
			// No prefix is read here; the caller supplies the byte count, and a length of 0
			// returns the instance untouched.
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
						instance.group = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.dungeons = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.crowns = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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
