/*
 * Reads and writes a message holding a repeated list of PublicPlayerInfo entries in protocol
 * buffer wire format, with each entry stored as field 1 behind a varint length prefix. Serialize
 * enumerates Ifriends and writes tag 10, a length and the entry's bytes, fixing up the length
 * after the entry is written. The Deserialize overloads make sure friends is a list and add one
 * entry for each field 1 record, skipping unknown fields through ProtocolParser. Reading either
 * runs to the end of the stream or stops at a byte limit taken from a length prefix or from the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class S2C_FriendProgress: IS2C_FriendProgress
	{
		
		public S2C_FriendProgress()
		{
		}
		
		/// <summary>
		/// Serialize an instance of S2C_FriendProgress into the supplied stream.
		/// </summary>
		/// <param name="stream">Stream to serialize to.</param>
		/// <param name="instance">Instance to be serialized.</param>
		public static void Serialize(System.IO.Stream stream, IS2C_FriendProgress instance)
		{
			// A null friends list produces no output; on reading, it turns into an empty list.
			if(instance.Ifriends != null)
			{
				foreach(IPublicPlayerInfo item in instance.Ifriends)
				{
					// Tag byte 10 combines field number 1 with the length-delimited wire type 2.
					stream.WriteByte(10);
					var pos = stream.Position;
					// This placeholder byte reserves room for a one-byte length; the stream has to
					// support setting Position.
					stream.WriteByte(0);
					PublicPlayerInfo.Serialize(stream, item);
					var newPos = stream.Position;
					// Subtracting pos and the placeholder byte leaves the entry's own size: pos 0
					// and an end at 31 gives 30.
					var size = (uint)(newPos - pos - 1);
					// A varint below 128 is a single byte, so the reserved byte holds it and
					// writing goes on from newPos.
					if(size < 128)
					{
						stream.Position = pos;
						stream.WriteByte((byte)size);
						stream.Position = newPos;
					}
					else
					{
						// A size of 128 or more becomes a multi-byte varint that would run into
						// the written entry, so the prefix is written at pos and the entry is
						// serialized again right after it, overwriting the earlier bytes.
						stream.Position = pos;
						SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, size);
						PublicPlayerInfo.Serialize(stream, item);
					}
				}
			}
		}
		
		public const int friendsFieldID = 1;

		public List<PublicPlayerInfo> friends { get; set; }
		
		
		public IEnumerable<IPublicPlayerInfo> Ifriends
		{
			// Gives callers a new array copy, or null when friends was never set.
			get { return friends == null ? null : friends.ToArray(); }
		}

		#region Static serializer methods

		public static S2C_FriendProgress Deserialize(System.IO.Stream stream)
		{
			var instance = new S2C_FriendProgress();
			Deserialize(stream, instance);
			return instance;
		}

		public static S2C_FriendProgress DeserializeLengthDelimited(System.IO.Stream stream)
		{
			var instance = new S2C_FriendProgress();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static S2C_FriendProgress DeserializeLength(System.IO.Stream stream, int length)
		{
			var instance = new S2C_FriendProgress();
			DeserializeLength(stream, length, instance);
			return instance;
		}


		public static S2C_FriendProgress Deserialize(byte[] buffer)
		{
			var instance = new S2C_FriendProgress();
			using(var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_FriendProgress Deserialize(byte[] buffer, S2C_FriendProgress instance)
		{
			using(var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}


		public static S2C_FriendProgress Deserialize(System.IO.Stream stream, S2C_FriendProgress instance)
		{
			// Earlier entries are not cleared, so a second read into the same instance appends to
			// the list.
			if(instance.friends == null)
				instance.friends = new List<PublicPlayerInfo>();
			while(true)
			{
				int field = stream.ReadByte();
				switch(field)
				{
					case -1: // end of stream
						return instance;
					case 10:
					{
						instance.friends.Add(PublicPlayerInfo.DeserializeLengthDelimited(stream));
						continue;
					}
					default:
						{
							// Keys other than 10 are decoded fully; field 0 cannot be valid
							// protobuf data and aborts the read.
							var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)field, stream);

							if(key.Field == 0)
								throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

							// Unknown field values are skipped by wire type, so the read stays
							// aligned with the next key.
							global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
							continue;
						}
				}
			}
		}

		public static S2C_FriendProgress DeserializeLengthDelimited(System.IO.Stream stream, S2C_FriendProgress instance)
		{
			// The null check here is repeated in DeserializeLength, so the list exists on either
			// entry path.
			if(instance.friends == null)
				instance.friends = new List<PublicPlayerInfo>();
			long length = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			return DeserializeLength(stream, (int)length, instance);
		}

		public static S2C_FriendProgress DeserializeLength(System.IO.Stream stream, int length, S2C_FriendProgress instance)
		{
			if(instance.friends == null)
				instance.friends = new List<PublicPlayerInfo>();
			// length counts the bytes from the current position that belong to this message.
			long endPosition = stream.Position + length;
			while(true)
			{
				if(stream.Position >= endPosition)
				{
					// An exact stop means every field ended on the boundary; going past it throws.
					if(stream.Position == endPosition)
						break;
					else
						throw new System.InvalidOperationException("Read past max limit");
				}
				int field = stream.ReadByte();
				switch(field)
				{
					case -1: // end of stream
						// Data ending before the declared length is treated as truncated input.
						throw new System.IO.EndOfStreamException();
					case 10:
					{
						instance.friends.Add(PublicPlayerInfo.DeserializeLengthDelimited(stream));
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
