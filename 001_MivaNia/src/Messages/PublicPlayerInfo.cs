/*
 * Encodes and decodes a player's public profile in the protocol buffer wire format: six optional
 * strings and an optional embedded PlayerLocationData. Serialize writes fixed key bytes and, for
 * the location, back-patches a length prefix the same way the nested dungeon records are handled,
 * so it needs a seekable stream. Decoding either runs to the end of the stream or stops at a byte
 * limit. The location is handed to PlayerLocationData.DeserializeLengthDelimited, which in turn
 * decodes its DungeonLocation children.
 */
using System;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class PublicPlayerInfo : global::MivaNia.Messages.IPublicPlayerInfo
	{
        public PublicPlayerInfo() {}

		/// <summary>
		/// Every field is length-delimited, so each key is (field &lt;&lt; 3) | 2. Fields 1, 2, 10
		/// and 11 give the one-byte keys 10, 18, 82 and 90. Fields 20, 21 and 30 produce values
		/// above 127 and take two bytes.
		/// </summary>
		public const int idFieldID = 1;
		public const int nameFieldID = 2;
		public const int gc_idFieldID = 10;
		public const int gc_nameFieldID = 11;
		public const int fb_idFieldID = 20;
		public const int fb_nameFieldID = 21;
		public const int locationFieldID = 30;

		public static void Serialize(global::System.IO.Stream stream, global::MivaNia.Messages.IPublicPlayerInfo instance)
		{
			// default(string) is null, so only null strings are skipped. An empty string is still
			// written, with a zero length.
			if(instance.id != default(global::System.String))
			{
				stream.WriteByte(0x0A);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.id);
			}
			if(instance.name != default(global::System.String))
			{
				stream.WriteByte(0x12);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.name);
			}
			if(instance.gc_id != default(global::System.String))
			{
				stream.WriteByte(0x52);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.gc_id);
			}
			if(instance.gc_name != default(global::System.String))
			{
				stream.WriteByte(0x5A);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.gc_name);
			}
			if(instance.fb_id != default(global::System.String))
			{
				// Field 20 gives key 162, encoded as the varint 0xA2 0x01. Field 21 below gives
				// 170, encoded as 0xAA 0x01.
				stream.WriteByte(0xA2);
				stream.WriteByte(0x01);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.fb_id);
			}
			if(instance.fb_name != default(global::System.String))
			{
				stream.WriteByte(0xAA);
				stream.WriteByte(0x01);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.fb_name);
			}
			if (instance.Ilocation != null)
			{
				stream.WriteByte(0xF2);
				stream.WriteByte(0x01);
				// Length back-patching works as in PlayerLocationData. The reserved byte is
				// rewritten in place for sizes under 128; otherwise a wider prefix is written and
				// the location is serialized a second time after it.
				long pos_location = stream.Position;
				stream.WriteByte(0);
				global::MivaNia.Messages.PlayerLocationData.Serialize(stream, instance.Ilocation);
				long endPos_location = stream.Position;
				uint size_location = (uint)(endPos_location - pos_location - 1);
				if (size_location < 128)
				{
					stream.Position = pos_location;
					stream.WriteByte((byte)size_location);
					stream.Position = endPos_location;
				}
				else
				{
					stream.Position = pos_location;
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, size_location);
					global::MivaNia.Messages.PlayerLocationData.Serialize(stream, instance.Ilocation);
				}
			}
		}
		
		public string id { get; set; }
		public string name { get; set; }
		public string gc_id { get; set; }
		public string gc_name { get; set; }
		public string fb_id { get; set; }
		public string fb_name { get; set; }
		public PlayerLocationData location { get; set; }
		/// <summary>
		/// Interface view that Serialize reads. It returns the location property itself, so a null
		/// location is not written.
		/// </summary>
		public global::MivaNia.Messages.IPlayerLocationData Ilocation
		{
			get
			{
				return location;
			}
		}
	
		/// <summary>
		/// Reads until the end of the stream, so it suits only a stream that contains this message
		/// and nothing else.
		/// </summary>
		public static global::MivaNia.Messages.PublicPlayerInfo Deserialize(global::System.IO.Stream stream)
		{
			global::MivaNia.Messages.PublicPlayerInfo instance = new global::MivaNia.Messages.PublicPlayerInfo();
			Deserialize(stream, instance);
			return instance;
		}

		public static global::MivaNia.Messages.PublicPlayerInfo DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			global::MivaNia.Messages.PublicPlayerInfo instance = new global::MivaNia.Messages.PublicPlayerInfo();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static global::MivaNia.Messages.PublicPlayerInfo DeserializeLength(global::System.IO.Stream stream, int length)
		{
			global::MivaNia.Messages.PublicPlayerInfo instance = new global::MivaNia.Messages.PublicPlayerInfo();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static global::MivaNia.Messages.PublicPlayerInfo Deserialize(byte[] buffer)
		{
			global::MivaNia.Messages.PublicPlayerInfo instance = new global::MivaNia.Messages.PublicPlayerInfo();
			using(var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Decodes into the given instance. Strings present in the buffer replace existing values,
		/// and absent ones are kept.
		/// </summary>
		public static global::MivaNia.Messages.PublicPlayerInfo Deserialize(byte[] buffer, global::MivaNia.Messages.PublicPlayerInfo instance)
		{
			using(var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static global::MivaNia.Messages.PublicPlayerInfo Deserialize(global::System.IO.Stream stream, global::MivaNia.Messages.PublicPlayerInfo instance)
		{
			while(true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				switch (keyByte)
				{
					// The one-byte keys for fields 1, 2, 10 and 11 are matched directly, without
					// calling ReadKey.
					case 10:
					instance.id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
					instance.name = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 82:
					instance.gc_id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 90:
					instance.gc_name = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					default:
						// Two-byte keys are decoded here into a field number and wire type. These
						// include fields 20, 21, 30 and any unknown field.
						Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						switch (key.Field)
						{
							case fb_idFieldID:
							if(key.WireType == Wire.LengthDelimited)
							{
							instance.fb_id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
								continue;
							}
							break;
							case fb_nameFieldID:
							if(key.WireType == Wire.LengthDelimited)
							{
							instance.fb_name = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
								continue;
							}
							break;
							default:
							// This second switch handles the field-0 check, the embedded location
							// and unknown fields.
							switch (key.Field)
							{
								case 0:
									throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
								case locationFieldID:
								if(key.WireType == Wire.LengthDelimited)
								{
								// A second occurrence of location merges into the existing object
								// instead of replacing it.
								if(instance.location == null)
									instance.location = global::MivaNia.Messages.PlayerLocationData.DeserializeLengthDelimited(stream);
								else
									global::MivaNia.Messages.PlayerLocationData.DeserializeLengthDelimited(stream, instance.location);
									continue;
								}
								break;
								// Unknown fields are skipped by their wire type, so data with
								// extra fields still decodes.
								default:
									ProtocolParser.SkipKey(stream, key);
									break;
							}
							break;
						}
						continue;
				}
			}
			return instance;
		}

		/// <summary>
		/// Reads a varint length and then decodes exactly that many bytes; this is the form used
		/// when the message is embedded.
		/// </summary>
		public static global::MivaNia.Messages.PublicPlayerInfo DeserializeLengthDelimited(global::System.IO.Stream stream, global::MivaNia.Messages.PublicPlayerInfo instance)
		{
			long length = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			return DeserializeLength(stream, (int)length, instance);
		}

		public static global::MivaNia.Messages.PublicPlayerInfo DeserializeLength(global::System.IO.Stream stream, int length, global::MivaNia.Messages.PublicPlayerInfo instance)
		{
			// Computes an absolute end offset. Example: position 50 with length 30 stops at 80.
			// Ending past 80 throws, ending exactly at 80 returns, and reaching the end of the
			// stream before 80 throws EndOfStreamException.
			long endPosition = stream.Position + length;
			while(true)
			{
				if (stream.Position >= endPosition)
				{
					if (stream.Position == endPosition)
						break;
					else
						throw new System.InvalidOperationException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				switch (keyByte)
				{
					case 10:
					instance.id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
					instance.name = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 82:
					instance.gc_id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 90:
					instance.gc_name = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					default:
						Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						switch (key.Field)
						{
							case fb_idFieldID:
							if(key.WireType == Wire.LengthDelimited)
							{
							instance.fb_id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
								continue;
							}
							break;
							case fb_nameFieldID:
							if(key.WireType == Wire.LengthDelimited)
							{
							instance.fb_name = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
								continue;
							}
							break;
							default:
							switch (key.Field)
							{
								case 0:
									throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
								case locationFieldID:
								if(key.WireType == Wire.LengthDelimited)
								{
								if(instance.location == null)
									instance.location = global::MivaNia.Messages.PlayerLocationData.DeserializeLengthDelimited(stream);
								else
									global::MivaNia.Messages.PlayerLocationData.DeserializeLengthDelimited(stream, instance.location);
									continue;
								}
								break;
								default:
									ProtocolParser.SkipKey(stream, key);
									break;
							}
							break;
						}
						continue;
				}
			}
			return instance;
		}
	}
	
}
