/*
 * Carries three optional strings as protocol buffer fields 1, 2 and 3 and converts them to and
 * from the wire format. Serialize writes only the non-null fields, each as its key byte followed
 * by the string. The Deserialize overloads read keys until the message ends and assign each
 * recognized string. They differ in how the end is found: at the end of the stream, at a varint
 * length prefix read first, or at a byte count the caller supplies. Overloads that take an
 * existing instance overwrite only the fields present in the data and leave the others as they
 * were.
 */
using System;
using System.IO;

namespace MivaNia.Messages
{
    [global::System.Serializable]
    public class C2S_FacebookLogin : IC2S_FacebookLogin
    {
		public C2S_FacebookLogin() {}
		
		public const int idFieldID = 1;
        /// <summary>
        /// Null means absent: Serialize omits it, and Deserialize changes it only when field 1
        /// appears in the input.
        /// </summary>
        public string id { get; set; }
		
		public const int first_nameFieldID = 2;
        public string first_name { get; set; }
		
		public const int last_nameFieldID = 3;
        public string last_name { get; set; }
	
		/// <summary>
		/// Fields are written in field-number order; an instance with all three strings null
		/// produces zero bytes.
		/// </summary>
		public static void Serialize(Stream stream, IC2S_FacebookLogin instance)
		{
			if(instance.id != null)
			{
				// 10, 18 and 26 are fields 1, 2 and 3, each with wire type 2 (length-delimited),
				// computed as field number times 8 plus 2.
				stream.WriteByte(10);
				SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.id);
			}
			if(instance.first_name != null)
			{
				stream.WriteByte(18);
				SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.first_name);
			}
			if(instance.last_name != null)
			{
				stream.WriteByte(26);
				SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.last_name);
			}
		}
		
		public static C2S_FacebookLogin Deserialize(Stream stream)
		{
			var instance = new C2S_FacebookLogin();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static C2S_FacebookLogin DeserializeLengthDelimited(Stream stream)
		{
			var instance = new C2S_FacebookLogin();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		public static C2S_FacebookLogin DeserializeLength(Stream stream, int length)
		{
			var instance = new C2S_FacebookLogin();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static C2S_FacebookLogin Deserialize(byte[] buffer)
		{
			var instance = new C2S_FacebookLogin();
			// The whole buffer is treated as one message with no length prefix, and the
			// MemoryStream is disposed after decoding.
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		public static C2S_FacebookLogin Deserialize(byte[] buffer, C2S_FacebookLogin instance)
		{
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
	
		/// <summary>
		/// If a field appears more than once, the last value read wins.
		/// </summary>
		public static C2S_FacebookLogin Deserialize(Stream stream, C2S_FacebookLogin instance)
		{
			while (true)
			{
				int keyByte = stream.ReadByte();
				// An end of stream between fields is the normal end of an unbounded message.
				if (keyByte == -1)
					break;
				
				switch(keyByte)
				{
					case 10:

						instance.id = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:

						instance.first_name = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:

						instance.last_name = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					default:
						// Multi-byte keys and unrecognized fields land here. The key is decoded
						// from this byte, field 0 is rejected as corrupt data, and the value is
						// skipped so the remaining fields still decode.
						SilentOrbit.ProtocolBuffers.Key key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
					if(key.Field == 0)
						throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
					continue;
				}
			}		
		
			return instance;
		}
		
		
		public static C2S_FacebookLogin DeserializeLengthDelimited(Stream stream, C2S_FacebookLogin instance)
		{
			// The length prefix is read first. For example, a prefix of 12 read when the position
			// is then 40 gives a limit of 52.
			long length = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			long limit = stream.Position + length;
			while (true)
			{		
				// Overshooting the limit means a string or a skipped field ran beyond the declared
				// length.
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						break;
				else
						throw new System.InvalidOperationException("Read past max limit");
				}
				//Read the next field header
				int keyByte = stream.ReadByte();
				// End of stream before the limit means the message was truncated.
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				
				switch(keyByte)
				{
					case 10:

						instance.id = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:

						instance.first_name = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:

						instance.last_name = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					default:
						SilentOrbit.ProtocolBuffers.Key key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
					if(key.Field == 0)
						throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
					continue;
				}
			}		
		
			return instance;
		}
		
		/// <summary>
		/// The caller supplies the byte count; reading starts at the current position with no
		/// prefix.
		/// </summary>
		public static C2S_FacebookLogin DeserializeLength(Stream stream, int length, C2S_FacebookLogin instance)
		{
			long limit = stream.Position + length;
			while (true)
			{		
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						break;
				else
						throw new System.InvalidOperationException("Read past max limit");
				}
				//Read the next field header
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				
				switch(keyByte)
				{
					case 10:

						instance.id = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:

						instance.first_name = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:

						instance.last_name = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					default:
						SilentOrbit.ProtocolBuffers.Key key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
					if(key.Field == 0)
						throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
					continue;
				}
			}		
		
			return instance;
		}
		
    }
	
}
