/*
 * Encodes and decodes two localization messages in the protocol buffers wire format through
 * SilentOrbit's ProtocolParser: C2S_L10N carries one locale string, and S2C_L10N carries a locale,
 * a hash string and a list of L10NEntry records. Each class has a Serialize that writes only
 * non-null fields, and three ways to read: to the end of the stream, up to a varint length prefix,
 * or up to a length the caller gives. The byte-array and no-instance overloads all end in the
 * stream overloads that take an existing instance and fill it in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SilentOrbit.ProtocolBuffers;
namespace MivaNia.Messages
{
	/// <summary>
	/// Message with a single locale field; Serializable also marks it for .NET runtime
	/// serialization, separate from the protobuf encoding below.
	/// </summary>
	[System.Serializable]
	public class C2S_L10N : IC2S_L10N
	{
		public C2S_L10N()
		{
		}
		/// <summary>
		/// Field number 1 with wire type 2 (length-delimited) gives the key byte (1 &lt;&lt; 3) | 2
		/// = 10 that Serialize writes and the readers match.
		/// </summary>
		public const int localeFieldID = 1;
		/// <summary>
		/// A null locale writes nothing, so an unset instance encodes to zero bytes. No outer
		/// length prefix is written, so this output pairs with Deserialize(Stream) or
		/// DeserializeLength rather than DeserializeLengthDelimited.
		/// </summary>
		public static void Serialize(Stream stream, IC2S_L10N instance)
		{
			if(instance.locale != null)
			{
				stream.WriteByte((byte)10);
				ProtocolParser.WriteStringX(stream, instance.locale);
			}
		}
		
		public string locale { get; set; }
		public static C2S_L10N Deserialize(Stream stream)
		{
			C2S_L10N instance = new C2S_L10N();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static C2S_L10N DeserializeLengthDelimited(Stream stream)
		{
			C2S_L10N instance = new C2S_L10N();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static C2S_L10N DeserializeLength(Stream stream, int length)
		{
			C2S_L10N instance = new C2S_L10N();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		/// <summary>
		/// The MemoryStream is disposed once parsing returns; the instance keeps the values read
		/// from it.
		/// </summary>
		public static C2S_L10N Deserialize(byte[] buffer)
		{
			C2S_L10N instance = new C2S_L10N();
			using(var ms = new MemoryStream(buffer))
			Deserialize(ms, instance);
			return instance;
		}
		
		public static C2S_L10N Deserialize(byte[] buffer, C2S_L10N instance)
		{
			using(var ms = new MemoryStream(buffer))
			Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Reads key bytes until ReadByte returns -1, so the message is taken to run to the end of
		/// the stream; an empty stream leaves every field as it was. A repeated locale key
		/// overwrites, so the last value wins.
		/// </summary>
		public static C2S_L10N Deserialize(Stream stream, C2S_L10N instance)
		{
			while(true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
				break;
				switch (keyByte)
				{
					case 10:
						instance.locale = ProtocolParser.ReadString(stream);
						continue;
					default:
						// Any other byte begins a key that may span several varint bytes; ReadKey
						// finishes decoding it and SkipKey steps over its value by wire type, so
						// unknown fields are ignored instead of rejected.
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						// Field 0 is not valid in protocol buffers, so it signals a corrupt or
						// misaligned stream.
						if(key.Field == 0)
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			return instance;
		}
		
		public static C2S_L10N DeserializeLengthDelimited(Stream stream, C2S_L10N instance)
		{
			// The varint byte count becomes an absolute end position: a prefix of 5 read from
			// position 3 leaves Position at 4, so limit is 9. The stream must report Position.
			long limit = ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while(stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				// Reaching the end before limit means the prefix promised more bytes than the
				// stream holds.
				if (keyByte == -1)
				throw new System.IO.EndOfStreamException();
				switch (keyByte)
				{
					case 10:
						instance.locale = ProtocolParser.ReadString(stream);
						continue;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if(key.Field == 0)
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			// A field whose value ran past limit leaves Position beyond it; the loop stops, and
			// this check turns that overrun into an error instead of accepting bytes from the next
			// message.
			if (stream.Position != limit)
			throw new System.InvalidOperationException("Read past max limit");
			return instance;
		}
		
		public static C2S_L10N DeserializeLength(Stream stream, int length, C2S_L10N instance)
		{
			// The length comes from the caller, so no prefix is read. A length of 0 reads nothing
			// and returns the instance unchanged; a negative length skips the loop and then fails
			// the final check.
			long limit = stream.Position + length;
			while(stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
				throw new System.IO.EndOfStreamException();
				switch (keyByte)
				{
					case 10:
						instance.locale = ProtocolParser.ReadString(stream);
						continue;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if(key.Field == 0)
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			if (stream.Position != limit)
			throw new System.InvalidOperationException("Read past max limit");
			return instance;
		}
		
	}
	
	[System.Serializable]
	public class S2C_L10N : IS2C_L10N
	{
		public S2C_L10N()
		{
		}
		/// <summary>
		/// Fields 2 and 3 are also length-delimited, giving key bytes 18 and 26.
		/// </summary>
		public const int localeFieldID = 1;
		public const int hashFieldID = 2;
		public const int dataFieldID = 3;
		public static void Serialize(Stream stream, IS2C_L10N instance)
		{
			if(instance.locale != null)
			{
				stream.WriteByte((byte)10);
				ProtocolParser.WriteStringX(stream, instance.locale);
			}
			if(instance.hash != null)
			{
				stream.WriteByte((byte)18);
				ProtocolParser.WriteStringX(stream, instance.hash);
			}
			if(instance.Idata != null)
			{
				// Each entry becomes its own field-3 record (key 26, then a length-prefixed
				// L10NEntry), the protocol buffers form of a repeated message; an empty list
				// writes nothing.
				foreach(var element in instance.Idata)
				{
					stream.WriteByte((byte)26);
					// One byte is reserved for the entry's length, since the length is known only
					// after the entry is written.
					long pos_data = stream.Position;
					stream.WriteByte(0);
					L10NEntry.Serialize(stream, element);
					long msglen_data = stream.Position - pos_data - 1;
					// A length under 128 fits in one varint byte and is patched into the reserved
					// slot. For example, 40 bytes after a slot at 10 puts byte 40 at 10 and moves
					// Position to 51.
					if(msglen_data < 128)
					{
						stream.Position = pos_data;
						stream.WriteByte((byte)msglen_data);
						stream.Position = pos_data + 1 + msglen_data;
					}
					else
					{
						// A length of 128 or more needs at least two varint bytes, one more than
						// reserved, so the length is written at the slot and the entry is
						// serialized again right after it. Both branches set Position, so the
						// stream must be seekable.
						stream.Position = pos_data;
						ProtocolParser.WriteUInt32(stream, (uint)msglen_data);
						L10NEntry.Serialize(stream, element);
					}
				}
			}
		}
		
		public string locale { get; set; }
		public string hash { get; set; }
		public List<L10NEntry> data { get; set; }
		
		/// <summary>
		/// ToArray hands Serialize a copy of the list through the interface type; null data yields
		/// null and no field-3 records.
		/// </summary>
		public IEnumerable<IL10NEntry> Idata
		{
			get
			{
				if(this.data == null)
				return null;
				return this.data.ToArray();
			}
		}
		public static S2C_L10N Deserialize(Stream stream)
		{
			S2C_L10N instance = new S2C_L10N();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static S2C_L10N DeserializeLengthDelimited(Stream stream)
		{
			S2C_L10N instance = new S2C_L10N();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static S2C_L10N DeserializeLength(Stream stream, int length)
		{
			S2C_L10N instance = new S2C_L10N();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		public static S2C_L10N Deserialize(byte[] buffer)
		{
			S2C_L10N instance = new S2C_L10N();
			using(var ms = new MemoryStream(buffer))
			Deserialize(ms, instance);
			return instance;
		}
		
		public static S2C_L10N Deserialize(byte[] buffer, S2C_L10N instance)
		{
			using(var ms = new MemoryStream(buffer))
			Deserialize(ms, instance);
			return instance;
		}
		
		public static S2C_L10N Deserialize(Stream stream, S2C_L10N instance)
		{
			// The list is created only when absent, so deserializing into an instance that already
			// has entries appends to them.
			if(instance.data == null)
			instance.data = new List<L10NEntry>();
			while(true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
				break;
				switch (keyByte)
				{
					case 10:
						instance.locale = ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.hash = ProtocolParser.ReadString(stream);
						continue;
					case 26:
					{
						// Each record carries its own length prefix, read by
						// L10NEntry.DeserializeLengthDelimited, so entries keep their stream
						// order.
						instance.data.Add(L10NEntry.DeserializeLengthDelimited(stream));
						continue;
					}
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if(key.Field == 0)
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			return instance;
		}
		
		public static S2C_L10N DeserializeLengthDelimited(Stream stream, S2C_L10N instance)
		{
			if(instance.data == null)
			instance.data = new List<L10NEntry>();
			long limit = ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while(stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
				throw new System.IO.EndOfStreamException();
				switch (keyByte)
				{
					case 10:
						instance.locale = ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.hash = ProtocolParser.ReadString(stream);
						continue;
					case 26:
					{
						instance.data.Add(L10NEntry.DeserializeLengthDelimited(stream));
						continue;
					}
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if(key.Field == 0)
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			if (stream.Position != limit)
			throw new System.InvalidOperationException("Read past max limit");
			return instance;
		}
		
		public static S2C_L10N DeserializeLength(Stream stream, int length, S2C_L10N instance)
		{
			if(instance.data == null)
			instance.data = new List<L10NEntry>();
			long limit = stream.Position + length;
			while(stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
				throw new System.IO.EndOfStreamException();
				switch (keyByte)
				{
					case 10:
						instance.locale = ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.hash = ProtocolParser.ReadString(stream);
						continue;
					case 26:
					{
						instance.data.Add(L10NEntry.DeserializeLengthDelimited(stream));
						continue;
					}
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if(key.Field == 0)
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			if (stream.Position != limit)
			throw new System.InvalidOperationException("Read past max limit");
			return instance;
		}
		
	}
	
}
