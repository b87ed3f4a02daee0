/*
 * Encodes and decodes an authentication request sent from client to server in the protocol buffers
 * wire format, using the SilentOrbit ProtocolParser helpers. Serialize writes each field as a
 * one-byte key followed by its value. The Deserialize overloads all funnel into three loops that
 * differ only in where they stop: at end of stream, at a length prefix read from the stream, or at
 * a length the caller gives. The byte-array overloads and the overloads that take no instance
 * create or wrap the target and then delegate to those loops. Deserializing into an existing
 * instance overwrites only the fields present in the data and leaves the rest as they were.
 */
#pragma warning disable 1591

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class C2S_Auth : IC2S_Auth
	{
		public C2S_Auth() {}
		
		/// <summary>
		/// Writes the fields in field-number order. Each key byte is the field number shifted left
		/// by three, ORed with the wire type. device_model is field 1 with wire type 2
		/// (length-delimited), giving 1*8+2 = 10. fake_recap_events is field 5 with wire type 0
		/// (varint), giving 40. String fields are skipped when null, so a reader sees them as
		/// absent. The bool and the time are always written, even when false or zero.
		/// </summary>
		public static void Serialize(global::System.IO.Stream stream, IC2S_Auth instance)
		{
			if(instance.device_model != null)
			{
				stream.WriteByte(10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.device_model);
			}
			
			if(instance.device_id != null)
			{
				stream.WriteByte(18);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.device_id);
			}
			
			if(instance.config_hash != null)
			{
				stream.WriteByte(26);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.config_hash);
			}
			
			if(instance.device_name != null)
			{
				stream.WriteByte(34);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.device_name);
			}
			
			stream.WriteByte(40);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.fake_recap_events);
			
			if(instance.version != null)
			{
				stream.WriteByte(50);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.version);
			}
			
			stream.WriteByte(56);
			// The signed time is cast to ulong before varint encoding. A negative value such as -1
			// becomes 18446744073709551615 and takes ten bytes; the reader casts it back to long,
			// which restores -1.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.client_time);
		}
		
		/// <summary>Gets or sets the device_model string</summary>
		public string device_model { get; set; }
		
		/// <summary>Gets or sets the device_id string</summary>
		public string device_id { get; set; }
		
		/// <summary>Gets or sets the config_hash string</summary>
		public string config_hash { get; set; }
		
		/// <summary>Gets or sets the device_name string</summary>
		public string device_name { get; set; }
		
		/// <summary>Gets or sets the fake_recap_events bool</summary>
		public bool fake_recap_events { get; set; }
		
		/// <summary>Gets or sets the version string</summary>
		public string version { get; set; }
		
		/// <summary>Gets or sets the client_time uint64</summary>
		public long client_time { get; set; }
		
		/// <summary>
		/// These field numbers match the literal key bytes used in Serialize and the Deserialize
		/// loops. Changing a constant here does not change those hard-coded bytes.
		/// </summary>
		public const int device_modelFieldID = 1;
		public const int device_idFieldID = 2;
		public const int config_hashFieldID = 3;
		public const int device_nameFieldID = 4;
		public const int fake_recap_eventsFieldID = 5;
		public const int versionFieldID = 6;
		public const int client_timeFieldID = 7;
		/// <summary>
		/// Reads to end of stream into a new instance. The stream should hold exactly one message,
		/// because any trailing bytes would be parsed as more fields.
		/// </summary>
		public static C2S_Auth Deserialize(global::System.IO.Stream stream)
		{
			var instance = new C2S_Auth();
			Deserialize(stream, instance);
			return instance;
		}

		/// <summary>
		/// Expects a varint length prefix before the message body.
		/// </summary>
		public static C2S_Auth DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			var instance = new C2S_Auth();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		/// <summary>
		/// The caller states the body length, and no prefix is read from the stream.
		/// </summary>
		public static C2S_Auth DeserializeLength(global::System.IO.Stream stream, int length)
		{
			var instance = new C2S_Auth();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		/// <summary>
		/// Wraps the buffer in a MemoryStream, so the whole array is read as one message.
		/// </summary>
		public static C2S_Auth Deserialize(byte[] buffer)
		{
			var instance = new C2S_Auth();
			using(var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Fills the given instance, so fields missing from the buffer keep their current values.
		/// </summary>
		public static C2S_Auth Deserialize(byte[] buffer, C2S_Auth instance)
		{
			using(var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Loops reading one key byte at a time until ReadByte returns -1 at end of stream. A known
		/// single-byte key selects the matching field reader, and continue goes back for the next
		/// key. A repeated field overwrites the earlier value, so the last one wins.
		/// </summary>
		public static C2S_Auth Deserialize(global::System.IO.Stream stream, C2S_Auth instance)
		{
			while(true)
			{
				var key = stream.ReadByte();
				switch (key)
				{
					// At end of stream this break leaves only the switch; the break after the
					// switch then ends the loop.
					case -1:
						break;
					case 10:
						instance.device_model = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.device_id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.config_hash = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 34:
						instance.device_name = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 40:
						instance.fake_recap_events = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 50:
						instance.version = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 56:
						instance.client_time = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					// Any other byte is treated as the first byte of a key that may span several
					// varint bytes. ReadKey decodes the field number and wire type so that SkipKey
					// can step over a value this class does not define.
					default:
						var keyobj = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)key, stream);
						// Field number 0 is never valid in the protobuf encoding, so reading stops
						// here instead of skipping bytes of unknown meaning.
						if (keyobj.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, keyobj);
						continue;
				}
				
				break;
			}
			
			return instance;
		}

		/// <summary>
		/// Reads a uint32 length prefix and adds the current position to get an absolute end
		/// offset. For example, a prefix of 12 read when Position is 5 gives a limit of 17. The
		/// stream must support Position. Running out of data before the limit throws
		/// EndOfStreamException.
		/// </summary>
		public static C2S_Auth DeserializeLengthDelimited(global::System.IO.Stream stream, C2S_Auth instance)
		{
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while(stream.Position < limit)
			{
				int key = stream.ReadByte();
				if(key == -1)
					throw new global::System.IO.EndOfStreamException();
				switch (key)
				{
					case 10:
						instance.device_model = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.device_id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.config_hash = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 34:
						instance.device_name = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 40:
						instance.fake_recap_events = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 50:
						instance.version = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 56:
						instance.client_time = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						var keyobj = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)key, stream);
						if (keyobj.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, keyobj);
						continue;
				}
			}
			
			// A value that ran past the limit leaves Position beyond it. That is reported here
			// rather than letting the read consume the bytes that follow the message.
			if(stream.Position != limit)
				throw new global::System.InvalidOperationException("Read past max limit");
			return instance;
		}

		/// <summary>
		/// Works like the length-delimited loop, but the caller supplies the body length and no
		/// prefix is read.
		/// </summary>
		public static C2S_Auth DeserializeLength(global::System.IO.Stream stream, int length, C2S_Auth instance)
		{
			long limit = stream.Position + length;
			while(stream.Position < limit)
			{
				int key = stream.ReadByte();
				if(key == -1)
					throw new global::System.IO.EndOfStreamException();
				switch (key)
				{
					case 10:
						instance.device_model = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.device_id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.config_hash = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 34:
						instance.device_name = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 40:
						instance.fake_recap_events = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 50:
						instance.version = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 56:
						instance.client_time = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						var keyobj = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)key, stream);
						if (keyobj.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, keyobj);
						continue;
				}
			}
			
			if(stream.Position != limit)
				throw new global::System.InvalidOperationException("Read past max limit");
			return instance;
		}
	}
	
}
#pragma warning restore 1591
