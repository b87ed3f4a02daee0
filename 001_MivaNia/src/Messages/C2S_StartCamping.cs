/*
 * Encodes and decodes a client-to-server message holding a camping start timestamp and a race id
 * string in protocol buffer wire format. Serialize always emits the timestamp as field 1 and emits
 * the race id as field 2 only when it is non-null. The three Deserialize loops share the same
 * field dispatch and differ only in how they find the end: stream end, a varint length prefix, or
 * a length passed in. The other overloads only create an instance or wrap a byte array in a
 * MemoryStream.
 */
using System;
using SilentOrbit.ProtocolBuffers;
using System.IO;

namespace MivaNia.Messages
{
	#region Interface
	public interface IC2S_StartCamping
	{
		long camping_started_at { get; }
		string race_id { get; }
	}
	#endregion

	[Serializable]
	public class C2S_StartCamping : IC2S_StartCamping
	{
		public const int camping_started_atFieldID = 1;
		public const int race_idFieldID = 2;

		public long camping_started_at { get; set; }
		public string race_id { get; set; }

		public C2S_StartCamping()
		{
		}

		public static void Serialize(Stream stream, IC2S_StartCamping instance)
		{
			// Key 8 is field 1 with varint wire type: (1 << 3) | 0.
			stream.WriteByte(8);
			// The long is reinterpreted as ulong, so -1 becomes ulong.MaxValue and takes ten
			// varint bytes; the cast back to long when reading restores -1.
			ProtocolParser.WriteUInt64(stream, (ulong)instance.camping_started_at);
			if(instance.race_id != null)
			{
				// Key 18 is field 2, length-delimited: (2 << 3) | 2.
				stream.WriteByte((byte)18);
				ProtocolParser.WriteStringX(stream, instance.race_id);
			}
		}

		public static C2S_StartCamping Deserialize(Stream stream)
		{
			C2S_StartCamping instance = new C2S_StartCamping();
			Deserialize(stream, instance);
			return instance;
		}

		public static C2S_StartCamping DeserializeLengthDelimited(Stream stream)
		{
			C2S_StartCamping instance = new C2S_StartCamping();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static C2S_StartCamping DeserializeLength(Stream stream, int length)
		{
			C2S_StartCamping instance = new C2S_StartCamping();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static C2S_StartCamping Deserialize(byte[] buffer)
		{
			C2S_StartCamping instance = new C2S_StartCamping();
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static C2S_StartCamping Deserialize(byte[] buffer, C2S_StartCamping instance)
		{
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static C2S_StartCamping Deserialize(Stream stream, C2S_StartCamping instance)
		{
			// No field is reset before reading, so a field absent from the bytes keeps whatever
			// the passed instance already held.
			while(true)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					break;
				switch(keyByte)
				{
				case 8:
					instance.camping_started_at = (long)ProtocolParser.ReadUInt64(stream);
					continue;
				case 18:
					instance.race_id = ProtocolParser.ReadString(stream);
					continue;
				}
				// Unknown fields are skipped rather than rejected, so messages carrying extra
				// fields still decode; only field number 0 is refused.
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if(key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static C2S_StartCamping DeserializeLengthDelimited(Stream stream, C2S_StartCamping instance)
		{
			// The prefix value plus the position right after the prefix gives the absolute end of
			// this message.
			long limit = ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while(true)
			{
				// Stopping exactly at limit is required; overshooting means the last value ran
				// past the declared length.
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						break;
					else
						throw new InvalidOperationException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					throw new EndOfStreamException();
				switch(keyByte)
				{
				case 8:
					instance.camping_started_at = (long)ProtocolParser.ReadUInt64(stream);
					continue;
				case 18:
					instance.race_id = ProtocolParser.ReadString(stream);
					continue;
				}
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if(key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static C2S_StartCamping DeserializeLength(Stream stream, int length, C2S_StartCamping instance)
		{
			// The stream must expose Position, both for this start point and for the limit checks
			// below.
			long limit = stream.Position + length;
			while(true)
			{
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						break;
					else
						throw new InvalidOperationException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					throw new EndOfStreamException();
				switch(keyByte)
				{
				case 8:
					instance.camping_started_at = (long)ProtocolParser.ReadUInt64(stream);
					continue;
				case 18:
					instance.race_id = ProtocolParser.ReadString(stream);
					continue;
				}
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if(key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}
	}
}
