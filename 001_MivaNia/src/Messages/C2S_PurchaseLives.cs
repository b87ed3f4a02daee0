/*
 * Encodes and decodes a message with no fields in the protocol buffers wire format through the
 * SilentOrbit parser. Serialize writes no bytes, so an empty buffer is the whole encoded message.
 * Every Deserialize loop reads keys only to skip them. The convenience overloads create an
 * instance, or wrap a byte array in a MemoryStream, and hand off to one of three loops. The loops
 * stop at end of stream, after a varint length prefix's worth of bytes, or after a byte count the
 * caller gives.
 */
using System;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class C2S_PurchaseLives : IC2S_PurchaseLives
	{
		
		public C2S_PurchaseLives()
		{
		}
		
		/// <summary>
		/// Writes nothing, so an empty stream or an empty byte array is a complete encoding of this
		/// message.
		/// </summary>
		public static void Serialize(global::System.IO.Stream stream, IC2S_PurchaseLives instance)
		{
		}
		
		public static C2S_PurchaseLives Deserialize(global::System.IO.Stream stream)
		{
			var instance = new C2S_PurchaseLives();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static C2S_PurchaseLives DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			var instance = new C2S_PurchaseLives();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static C2S_PurchaseLives DeserializeLength(global::System.IO.Stream stream, int length)
		{
			var instance = new C2S_PurchaseLives();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static C2S_PurchaseLives Deserialize(byte[] buffer)
		{
			var instance = new C2S_PurchaseLives();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		public static C2S_PurchaseLives Deserialize(byte[] buffer, C2S_PurchaseLives instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Any field a sender includes is skipped by its wire type, so unexpected fields are read
		/// past rather than rejected; only a key naming field 0 throws.
		/// </summary>
		public static C2S_PurchaseLives Deserialize(global::System.IO.Stream stream, C2S_PurchaseLives instance)
		{
			while (true)
			{
				var keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				switch (keyByte)
				{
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
		
		public static C2S_PurchaseLives DeserializeLengthDelimited(global::System.IO.Stream stream, C2S_PurchaseLives instance)
		{
			// The varint prefix gives the payload size, and adding the position turns it into an
			// absolute end; for example, prefix 3 read from position 0 leaves the stream at 1, so
			// the end is 4.
			long length = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			length += stream.Position;
			while (stream.Position < length)
			{
				var key = stream.ReadByte();
				if (key == -1)
					throw new global::System.IO.EndOfStreamException();
				switch (key)
				{
					default:
						var key1 = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)key, stream);
						if (key1.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key1);
						break;
				}
			}
			
			// A skipped value that runs beyond the prefixed size leaves Position past the end, and
			// that mismatch is reported here instead of being accepted.
			if (stream.Position != length)
				throw new global::System.InvalidOperationException("Read past max limit");
			return instance;
		}
		
		public static C2S_PurchaseLives DeserializeLength(global::System.IO.Stream stream, int length, C2S_PurchaseLives instance)
		{
			// A length of 0 leaves the loop unrun and returns the instance unchanged; a negative
			// length puts the end behind the current position, so the loop is skipped and the
			// check below throws.
			long endPosition = stream.Position + length;
			while (stream.Position < endPosition)
			{
				var key = stream.ReadByte();
				if (key == -1)
					throw new global::System.IO.EndOfStreamException();
				switch (key)
				{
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
