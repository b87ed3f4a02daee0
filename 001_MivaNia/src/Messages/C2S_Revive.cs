/*
 * Encodes and decodes a message with a single int field, dummy, as protocol buffers field 1 in
 * varint form through the SilentOrbit parser. Serialize writes the field unconditionally, even
 * when it is zero, so the smallest encoding is the two bytes 08 00. Each Deserialize overload
 * either builds a new instance or fills a supplied one. All of them share one case for key byte 8,
 * skip every other field by its wire type, and differ only in where reading stops.
 */
using System;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class C2S_Revive : IC2S_Revive
	{
		
		public C2S_Revive()
		{
		}
		
		public static void Serialize(global::System.IO.Stream stream, IC2S_Revive instance)
		{
			//Key
			stream.WriteByte(8);
			// The int is widened to ulong before varint encoding, so 5 is written as 08 05, while
			// -1 becomes 0xFFFFFFFFFFFFFFFF and takes ten varint bytes.
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.dummy);
		}
		
		public int dummy
		{
			get;
			set;
		}
		
		/// <summary>
		/// Field number that produces the key byte 8 used in the read and write code: (1 &lt;&lt;
		/// 3) | 0, the varint wire type.
		/// </summary>
		public const int dummyFieldID = 1;
		
		
		public static C2S_Revive Deserialize(global::System.IO.Stream stream)
		{
			var instance = new C2S_Revive();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static C2S_Revive DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			var instance = new C2S_Revive();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static C2S_Revive DeserializeLength(global::System.IO.Stream stream, int length)
		{
			var instance = new C2S_Revive();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static C2S_Revive Deserialize(byte[] buffer)
		{
			var instance = new C2S_Revive();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Fills the given instance instead of a new one, so a buffer without key 8 leaves its
		/// current dummy value in place.
		/// </summary>
		public static C2S_Revive Deserialize(byte[] buffer, C2S_Revive instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		public static C2S_Revive Deserialize(global::System.IO.Stream stream, C2S_Revive instance)
		{
			while (true)
			{
				var keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				switch (keyByte)
				{
					case 8:
						// Truncating the 64-bit varint back to int restores negative values
						// written by Serialize; 0xFFFFFFFFFFFFFFFF comes back as -1.
						instance.dummy = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						if (key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						break;
				}
			}
			
			return instance;
		}
		
		public static C2S_Revive DeserializeLengthDelimited(global::System.IO.Stream stream, C2S_Revive instance)
		{
			// Reading stream.Position here and in the loop below needs a stream that can report
			// its position.
			long length = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			length += stream.Position;
			while (stream.Position < length)
			{
				var key = stream.ReadByte();
				if (key == -1)
					throw new global::System.IO.EndOfStreamException();
				switch (key)
				{
					case 8:
						instance.dummy = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						var key1 = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)key, stream);
						if (key1.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key1);
						break;
				}
			}
			
			if (stream.Position != length)
				throw new global::System.InvalidOperationException("Read past max limit");
			return instance;
		}
		
		public static C2S_Revive DeserializeLength(global::System.IO.Stream stream, int length, C2S_Revive instance)
		{
			long endPosition = stream.Position + length;
			while (stream.Position < endPosition)
			{
				var key = stream.ReadByte();
				if (key == -1)
					throw new global::System.IO.EndOfStreamException();
				switch (key)
				{
					case 8:
						instance.dummy = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						var key1 = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)key, stream);
						if (key1.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key1);
						break;
				}
			}
			
			if (stream.Position != endPosition)
				throw new global::System.InvalidOperationException("Read past max limit");
			return instance;
		}
	}
}
