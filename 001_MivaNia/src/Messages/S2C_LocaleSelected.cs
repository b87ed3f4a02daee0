/*
 * Encodes and decodes a server message that has no fields of its own. Serialize writes nothing, so
 * a serialized message is zero bytes long. The Deserialize loops still read any incoming keys and
 * skip their values, so extra fields are consumed and ignored rather than rejected. Only field
 * number 0 causes an InvalidDataException.
 */
#pragma warning disable 1591

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class S2C_LocaleSelected : IS2C_LocaleSelected
	{
		public S2C_LocaleSelected() {}
		
		public static void Serialize(global::System.IO.Stream stream, IS2C_LocaleSelected instance)
		{
		}
		
		/// <summary>
		/// Returns a new empty instance after consuming the rest of the stream.
		/// </summary>
		public static S2C_LocaleSelected Deserialize(global::System.IO.Stream stream)
		{
			var instance = new S2C_LocaleSelected();
			Deserialize(stream, instance);
			return instance;
		}

		public static S2C_LocaleSelected DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			var instance = new S2C_LocaleSelected();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static S2C_LocaleSelected DeserializeLength(global::System.IO.Stream stream, int length)
		{
			var instance = new S2C_LocaleSelected();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		/// <summary>
		/// Wraps the buffer in a MemoryStream. Every byte is read as a key or a skipped value, and
		/// nothing is kept.
		/// </summary>
		public static S2C_LocaleSelected Deserialize(byte[] buffer)
		{
			var instance = new S2C_LocaleSelected();
			using(var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_LocaleSelected Deserialize(byte[] buffer, S2C_LocaleSelected instance)
		{
			using(var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads keys until end of stream and discards every value. No switch is needed because
		/// there are no known fields to match.
		/// </summary>
		public static S2C_LocaleSelected Deserialize(global::System.IO.Stream stream, S2C_LocaleSelected instance)
		{
			while(true)
			{
				var key = stream.ReadByte();
				if(key == -1)
					break;
				var keyobj = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)key, stream);
				if (keyobj.Field == 0)
					throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, keyobj);
			}
			
			return instance;
		}

		/// <summary>
		/// Reads a length prefix and skips fields until Position reaches the end offset. A prefix
		/// of 0 returns right away. An early end of stream throws EndOfStreamException, and
		/// overshooting the limit throws InvalidOperationException.
		/// </summary>
		public static S2C_LocaleSelected DeserializeLengthDelimited(global::System.IO.Stream stream, S2C_LocaleSelected instance)
		{
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while(stream.Position < limit)
			{
				int key = stream.ReadByte();
				if(key == -1)
					throw new global::System.IO.EndOfStreamException();
				var keyobj = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)key, stream);
				if (keyobj.Field == 0)
					throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, keyobj);
			}
			
			if(stream.Position != limit)
				throw new global::System.InvalidOperationException("Read past max limit");
			return instance;
		}

		/// <summary>
		/// Works like the prefixed form, but the caller supplies the length.
		/// </summary>
		public static S2C_LocaleSelected DeserializeLength(global::System.IO.Stream stream, int length, S2C_LocaleSelected instance)
		{
			long limit = stream.Position + length;
			while(stream.Position < limit)
			{
				int key = stream.ReadByte();
				if(key == -1)
					throw new global::System.IO.EndOfStreamException();
				var keyobj = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)key, stream);
				if (keyobj.Field == 0)
					throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, keyobj);
			}
			
			if(stream.Position != limit)
				throw new global::System.InvalidOperationException("Read past max limit");
			return instance;
		}
	}
	
}
#pragma warning restore 1591
