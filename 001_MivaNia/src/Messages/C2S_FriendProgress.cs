/*
 * Reads and writes a message with one int field, dummy, stored as field 1 in protocol buffer
 * varint encoding. Serialize always writes the tag and the value, even when the value is zero. The
 * Deserialize overloads either read to the end of the stream or stop at a byte limit, and they
 * skip unknown fields through ProtocolParser. When field 1 appears more than once, the last value
 * read wins.
 */
using System;
using System.IO;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class C2S_FriendProgress: IC2S_FriendProgress
	{
		
		public C2S_FriendProgress()
		{
		}
		
		/// <summary>
		/// Serialize an instance of C2S_FriendProgress into the supplied stream.
		/// </summary>
		/// <param name="stream">Stream to serialize to.</param>
		/// <param name="instance">Instance to be serialized.</param>
		public static void Serialize(System.IO.Stream stream, IC2S_FriendProgress instance)
		{
			// int
			stream.WriteByte(0x08);
			// The int is widened to ulong, so a negative value is sign-extended and takes ten
			// varint bytes: -1 becomes 0xFFFFFFFFFFFFFFFF. Casting the result back to int when
			// reading restores -1.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.dummy);
		}

		public const int dummyFieldID = 1;

		/// <summary>
		/// A plain backing field; zero stays in place when the input holds no field 1.
		/// </summary>
		int _dummy;

		public int dummy
		{
			get { return _dummy; }
			set { _dummy = value; }
		}

		#region Static serializer methods

		public static C2S_FriendProgress Deserialize(System.IO.Stream stream)
		{
			var instance = new C2S_FriendProgress();
			Deserialize(stream, instance);
			return instance;
		}

		public static C2S_FriendProgress DeserializeLengthDelimited(System.IO.Stream stream)
		{
			var instance = new C2S_FriendProgress();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static C2S_FriendProgress DeserializeLength(System.IO.Stream stream, int length)
		{
			var instance = new C2S_FriendProgress();
			DeserializeLength(stream, length, instance);
			return instance;
		}


		public static C2S_FriendProgress Deserialize(byte[] buffer)
		{
			var instance = new C2S_FriendProgress();
			using(var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static C2S_FriendProgress Deserialize(byte[] buffer, C2S_FriendProgress instance)
		{
			using(var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}


		public static C2S_FriendProgress Deserialize(System.IO.Stream stream, C2S_FriendProgress instance)
		{
			while(true)
			{
				int field = stream.ReadByte();
				switch(field)
				{
					case -1: // end of stream
						return instance;
					// Tag 8 is field 1 with wire type 0 (varint), since 1 << 3 | 0 = 8.
					case 8:
					{
						// The 64-bit value is cut down to its low 32 bits, which undoes the sign
						// extension done by Serialize.
						instance.dummy = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					default:
						{
							// ReadKey finishes decoding the key from its first byte; a key for
							// field 0 means the data is malformed.
							var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)field, stream);

							if(key.Field == 0)
								throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

							global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
							continue;
						}
				}
			}
		}

		public static C2S_FriendProgress DeserializeLengthDelimited(System.IO.Stream stream, C2S_FriendProgress instance)
		{
			// The length prefix is a varint that gives the number of bytes in this message body.
			long length = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			return DeserializeLength(stream, (int)length, instance);
		}

		public static C2S_FriendProgress DeserializeLength(System.IO.Stream stream, int length, C2S_FriendProgress instance)
		{
			// The end position is fixed before the loop, so every field read must leave the stream
			// at or before it.
			long endPosition = stream.Position + length;
			while(true)
			{
				if(stream.Position >= endPosition)
				{
					// Only landing exactly on the end counts as success; going past it throws.
					if(stream.Position == endPosition)
						break;
					else
						throw new System.InvalidOperationException("Read past max limit");
				}
				int field = stream.ReadByte();
				switch(field)
				{
					case -1: // end of stream
						// Running out of bytes inside a declared length is an error, unlike in the
						// unbounded read.
						throw new System.IO.EndOfStreamException();
					case 8:
					{
						instance.dummy = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					}
					default:
						{
							var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)field, stream);

							if(key.Field == 0)
								throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

							global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
							continue;
						}
				}
			}

			return instance;
		}
		#endregion
	}
	
}
