/*
 * Encodes and decodes social network account details in the protocol buffers wire format: optional
 * id and name strings plus two repeated lists of nested SocialNetworkFriend messages. Serialize
 * writes each non-null string and each list entry as its own tagged record, length-prefixing
 * friends by patching a placeholder byte, so it needs a seekable stream. The three Deserialize
 * loops differ only in where they stop. Each first makes sure both friend lists exist, then
 * appends every friend record it reads. Field 16's key does not fit in one byte, so it is written
 * as two bytes and recognised only through the decoded-key path.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class SocialNetworkInfo : ISocialNetworkInfo
	{
		/// <summary>
		/// Field numbers. Every field here is length-delimited, so each key is (field &lt;&lt; 3) |
		/// 2: 10 gives 82, 13 gives 106 and 15 gives 122.
		/// </summary>
		public const int gc_idFieldID = 1;
		public const int gc_nameFieldID = 2;
		public const int gc_friendsFieldID = 4;
		public const int fb_idFieldID = 10;
		public const int fb_friendsFieldID = 13;
		public const int fb_first_nameFieldID = 15;
		public const int fb_last_nameFieldID = 16;

		public SocialNetworkInfo()
		{
		}
		public static void Serialize(Stream stream, ISocialNetworkInfo instance)
		{
			if(instance.gc_id != null)
			{
				stream.WriteByte(10);
				ProtocolParser.WriteStringX(stream, instance.gc_id);
			}
			if(instance.gc_name != null)
			{
				stream.WriteByte(18);
				ProtocolParser.WriteStringX(stream, instance.gc_name);
			}
			// Each friend becomes a separate field-4 record, and a null or empty list writes
			// nothing. On read, the records are collected back into a list in stream order.
			if(instance.Igc_friends != null)
			{
				foreach(ISocialNetworkFriend i in instance.Igc_friends)
				{
					stream.WriteByte(34);
					
					// One byte is reserved for the length, which is known only after
					// SocialNetworkFriend has written itself.
					long point = stream.Position;
					stream.WriteByte(0);
					SocialNetworkFriend.Serialize(stream, i);
					long len = stream.Position;
					uint size = (uint)(len - point - 1);
					// Under 128 bytes, the length fits that single byte and is patched in place.
					// Otherwise the full varint length is written over the placeholder and the
					// friend is written again after it, so both passes must write the same number
					// of bytes.
					if(size < 128)
					{
						stream.Position = point;
						stream.WriteByte((byte)size);
						stream.Position = len;
					}
					else
					{
						stream.Position = point;
						ProtocolParser.WriteUInt32(stream, size);
						SocialNetworkFriend.Serialize(stream, i);
					}
				}
			}
			if(instance.fb_id != null)
			{
				stream.WriteByte(82);
				ProtocolParser.WriteStringX(stream, instance.fb_id);
			}
			if(instance.Ifb_friends != null)
			{
				// Same record layout as gc_friends, but each entry is tagged with field 13 (key
				// 106).
				foreach(ISocialNetworkFriend i in instance.Ifb_friends)
				{
					stream.WriteByte(106);
					
					long point = stream.Position;
					stream.WriteByte(0);
					SocialNetworkFriend.Serialize(stream, i);
					long len = stream.Position;
					uint size = (uint)(len - point - 1);
					if(size < 128)
					{
						stream.Position = point;
						stream.WriteByte((byte)size);
						stream.Position = len;
					}
					else
					{
						stream.Position = point;
						ProtocolParser.WriteUInt32(stream, size);
						SocialNetworkFriend.Serialize(stream, i);
					}
				}
			}
			if(instance.fb_first_name != null)
			{
				stream.WriteByte(122);
				ProtocolParser.WriteStringX(stream, instance.fb_first_name);
			}
			if(instance.fb_last_name != null)
			{
				// The key 16 << 3 | 2 = 130 is above 127, so it is written as the two-byte varint
				// 0x82 0x01.
				stream.WriteByte(130);
				stream.WriteByte(1);
				ProtocolParser.WriteStringX(stream, instance.fb_last_name);
			}
		}

	#region Properties

		public string gc_id { get; set; }

		public string gc_name { get; set; }

		public List<SocialNetworkFriend> gc_friends { get; set; }
		/// <summary>
		/// Returns an array copy, so callers see a snapshot and cannot change gc_friends through
		/// it. A null list stays null.
		/// </summary>
		public IEnumerable<ISocialNetworkFriend> Igc_friends { get { return gc_friends == null ? null : gc_friends.ToArray(); } }

		public string fb_id { get; set; }

		public List<SocialNetworkFriend> fb_friends { get; set; }
		public IEnumerable<ISocialNetworkFriend> Ifb_friends { get { return fb_friends == null ? null : fb_friends.ToArray(); } }

		public string fb_first_name { get; set; }

		public string fb_last_name { get; set; }
	#endregion
	#region Deserialize

		public static SocialNetworkInfo Deserialize(Stream stream)
		{
			SocialNetworkInfo instance = new SocialNetworkInfo();
			Deserialize(stream, instance);
			return instance;
		}

		public static SocialNetworkInfo DeserializeLengthDelimited(Stream stream)
		{
			SocialNetworkInfo instance = new SocialNetworkInfo();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static SocialNetworkInfo DeserializeLength(Stream stream, int length)
		{
			SocialNetworkInfo instance = new SocialNetworkInfo();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		/// <summary>
		/// Treats the whole buffer as one message with no length prefix.
		/// </summary>
		public static SocialNetworkInfo Deserialize(byte[] buffer)
		{
			SocialNetworkInfo instance = new SocialNetworkInfo();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static SocialNetworkInfo Deserialize(byte[] buffer, SocialNetworkInfo instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads until end of stream. Both lists are created if missing, so afterwards they are
		/// never null. Friends read into a reused instance are appended after any it already holds.
		/// </summary>
		public static SocialNetworkInfo Deserialize(Stream stream, SocialNetworkInfo instance)
		{
			if(instance.gc_friends == null)
				instance.gc_friends = new List<SocialNetworkFriend>();
			if(instance.fb_friends == null)
				instance.fb_friends = new List<SocialNetworkFriend>();
			while(true)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					break;
				
				switch (keyByte)
				{


					case 10:
						instance.gc_id = ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.gc_name = ProtocolParser.ReadString(stream);
						continue;
					case 34:
						// Each field-4 record holds one length-prefixed friend, added to the list
						// in the order read.
						instance.gc_friends.Add(SocialNetworkFriend.DeserializeLengthDelimited(stream));
						continue;
					case 82:
						instance.fb_id = ProtocolParser.ReadString(stream);
						continue;
					case 106:
						instance.fb_friends.Add(SocialNetworkFriend.DeserializeLengthDelimited(stream));
						continue;
					case 122:
						instance.fb_first_name = ProtocolParser.ReadString(stream);
						continue;
				
					// Multi-byte keys land here, including field 16, whose first byte is 130.
					// ReadKey decodes the full key so its field number can be compared.
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch(key.Field)
						{
							case 0: throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
							case fb_last_nameFieldID:
								// fb_last_name is read only when the key carries the
								// length-delimited wire type that Serialize writes for it.
								if(key.WireType == Wire.LengthDelimited)
								{
									instance.fb_last_name = ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							default:
								ProtocolParser.SkipKey(stream, key);
								break;
						}
						continue;
				}
			}
				
			return instance;
		}

		/// <summary>
		/// Reads a varint byte count and turns it into an absolute end position. Reading stops
		/// exactly there, and it throws if a field ran past the limit or if the stream ended first.
		/// </summary>
		public static SocialNetworkInfo DeserializeLengthDelimited(Stream stream, SocialNetworkInfo instance)
		{
			if(instance.gc_friends == null)
				instance.gc_friends = new List<SocialNetworkFriend>();
			if(instance.fb_friends == null)
				instance.fb_friends = new List<SocialNetworkFriend>();
			long length = ProtocolParser.ReadUInt32(stream);
			length += stream.Position;
			while(true)
			{
				if(stream.Position >= length)
				{
					if(stream.Position == length)
						break;
					else
						throw new System.InvalidOperationException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					throw new System.IO.EndOfStreamException();
				
				switch (keyByte)
				{


					case 10:
						instance.gc_id = ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.gc_name = ProtocolParser.ReadString(stream);
						continue;
					case 34:
						instance.gc_friends.Add(SocialNetworkFriend.DeserializeLengthDelimited(stream));
						continue;
					case 82:
						instance.fb_id = ProtocolParser.ReadString(stream);
						continue;
					case 106:
						instance.fb_friends.Add(SocialNetworkFriend.DeserializeLengthDelimited(stream));
						continue;
					case 122:
						instance.fb_first_name = ProtocolParser.ReadString(stream);
						continue;
				
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch(key.Field)
						{
							case 0: throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
							case fb_last_nameFieldID:
								if(key.WireType == Wire.LengthDelimited)
								{
									instance.fb_last_name = ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							default:
								ProtocolParser.SkipKey(stream, key);
								break;
						}
						continue;
				}
			}
				
			return instance;
		}

		/// <summary>
		/// Same bounded loop, with the byte count given by the caller instead of read from the
		/// stream.
		/// </summary>
		public static SocialNetworkInfo DeserializeLength(Stream stream, int length, SocialNetworkInfo instance)
		{
			if(instance.gc_friends == null)
				instance.gc_friends = new List<SocialNetworkFriend>();
			if(instance.fb_friends == null)
				instance.fb_friends = new List<SocialNetworkFriend>();
			long end = stream.Position + length;
			while(true)
			{
				if(stream.Position >= end)
				{
					if(stream.Position == end)
						break;
					else
						throw new System.InvalidOperationException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					throw new System.IO.EndOfStreamException();
				
				switch (keyByte)
				{


					case 10:
						instance.gc_id = ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.gc_name = ProtocolParser.ReadString(stream);
						continue;
					case 34:
						instance.gc_friends.Add(SocialNetworkFriend.DeserializeLengthDelimited(stream));
						continue;
					case 82:
						instance.fb_id = ProtocolParser.ReadString(stream);
						continue;
					case 106:
						instance.fb_friends.Add(SocialNetworkFriend.DeserializeLengthDelimited(stream));
						continue;
					case 122:
						instance.fb_first_name = ProtocolParser.ReadString(stream);
						continue;
				
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch(key.Field)
						{
							case 0: throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
							case fb_last_nameFieldID:
								if(key.WireType == Wire.LengthDelimited)
								{
									instance.fb_last_name = ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							default:
								ProtocolParser.SkipKey(stream, key);
								break;
						}
						continue;
				}
			}
				
			return instance;
		}

	#endregion

	}

}
