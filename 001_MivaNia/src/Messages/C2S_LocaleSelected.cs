/*
 * Encodes and decodes a client message that carries one optional locale string as protocol buffers
 * field 1. Serialize writes key 10 (field 1, wire type 2) and the string only when locale is
 * non-null, so a null locale produces zero bytes. The Deserialize overloads differ only in how the
 * end of the message is found: at end of stream, at a length prefix, or at a length the caller
 * gives. Every convenience overload delegates to one of those three loops.
 */
#pragma warning disable 1591

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class C2S_LocaleSelected : IC2S_LocaleSelected
	{
		public C2S_LocaleSelected() {}
		
		public static void Serialize(global::System.IO.Stream stream, IC2S_LocaleSelected instance)
		{
			if(instance.locale != null)
			{
				stream.WriteByte(10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.locale);
			}
		}
		
		/// <summary>Gets or sets the locale string</summary>
		public string locale { get; set; }
		
		/// <summary>
		/// This field number matches the literal key byte 10 (1*8+2) used by Serialize and the
		/// readers.
		/// </summary>
		public const int localeFieldID = 1;
		public static C2S_LocaleSelected Deserialize(global::System.IO.Stream stream)
		{
			var instance = new C2S_LocaleSelected();
			Deserialize(stream, instance);
			return instance;
		}

		public static C2S_LocaleSelected DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			var instance = new C2S_LocaleSelected();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static C2S_LocaleSelected DeserializeLength(global::System.IO.Stream stream, int length)
		{
			var instance = new C2S_LocaleSelected();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static C2S_LocaleSelected Deserialize(byte[] buffer)
		{
			var instance = new C2S_LocaleSelected();
			using(var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Fills the given instance, so a buffer without key 10 leaves its existing locale in
		/// place.
		/// </summary>
		public static C2S_LocaleSelected Deserialize(byte[] buffer, C2S_LocaleSelected instance)
		{
			using(var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads keys until end of stream. Repeated key 10 entries overwrite locale, so the last
		/// one wins. Unknown keys are decoded and skipped, and field number 0 throws
		/// InvalidDataException.
		/// </summary>
		public static C2S_LocaleSelected Deserialize(global::System.IO.Stream stream, C2S_LocaleSelected instance)
		{
			while(true)
			{
				var key = stream.ReadByte();
				switch (key)
				{
					case -1:
						break;
					case 10:
						instance.locale = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					default:
						var keyobj = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)key, stream);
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
		/// Reads a varint length prefix, then parses until Position reaches the prefix plus the
		/// starting position. Reaching end of stream earlier throws EndOfStreamException, and
		/// overshooting the limit throws InvalidOperationException.
		/// </summary>
		public static C2S_LocaleSelected DeserializeLengthDelimited(global::System.IO.Stream stream, C2S_LocaleSelected instance)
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
						instance.locale = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		/// <summary>
		/// The caller gives the body length. A length of 0 reads nothing and returns the instance
		/// unchanged.
		/// </summary>
		public static C2S_LocaleSelected DeserializeLength(global::System.IO.Stream stream, int length, C2S_LocaleSelected instance)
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
						instance.locale = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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
