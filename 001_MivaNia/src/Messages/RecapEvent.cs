/*
 * Encodes and decodes a recap event in the protocol buffers wire format. The event holds a
 * creation time and an event type as varints, an optional player id string, and optional nested
 * ghost and player info messages. Serialize writes fields in field-number order and
 * length-prefixes nested messages by patching a placeholder byte, so it needs a seekable stream.
 * The Deserialize overloads share one field loop in three stopping variants: end of stream, a
 * varint length prefix, or a length the caller gives. Each one first sets event_type to
 * receive_energy, so input that lacks field 2 ends with that value.
 */
using System;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class RecapEvent : IRecapEvent
	{
		/// <summary>
		/// Field numbers. The key bytes below combine them with the wire type: field 1 as a varint
		/// gives 8, and field 3 as length-delimited gives 26.
		/// </summary>
		public const int created_atFieldID = 1;
		public const int event_typeFieldID = 2;
		public const int player_idFieldID = 3;
		public const int ghostFieldID = 4;
		public const int player_infoFieldID = 5;

		public RecapEvent()
		{
		}
		public static void Serialize(Stream stream, IRecapEvent instance)
		{

			// created_at and event_type are always written, even when zero. Only null string and
			// nested fields are left out.
			stream.WriteByte(8);
			// A negative timestamp is reinterpreted as a large ulong and written as ten varint
			// bytes. The (long) cast on read gives back the same value.
			ProtocolParser.WriteUInt64(stream, (ulong)instance.created_at);
			stream.WriteByte(16);
			// The enum's numeric value is written as a varint. On read it is cast back to
			// RecapEventType as a raw number, whether or not it names a defined member.
			ProtocolParser.WriteUInt64(stream, (ulong)instance.event_type);
			if(instance.player_id != null)
			{
				stream.WriteByte(26);
				ProtocolParser.WriteStringX(stream, instance.player_id);
			}
			if(instance.Ighost != null)
			{
				stream.WriteByte(34);
				
				// The length is unknown until GhostData has written itself, so one byte is
				// reserved and patched afterwards.
				long point = stream.Position;
				stream.WriteByte(0);
				GhostData.Serialize(stream, instance.Ighost);
				long len = stream.Position;
				uint size = (uint)(len - point - 1);
				// A size under 128 fits in the one reserved varint byte. Otherwise the length is
				// rewritten as a multi-byte varint and the ghost is written again after it. The
				// recorded size comes from the first pass, so both passes must write the same
				// number of bytes.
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
					GhostData.Serialize(stream, instance.Ighost);
				}
			}
			if(instance.Iplayer_info != null)
			{
				stream.WriteByte(42);
				
				long point = stream.Position;
				stream.WriteByte(0);
				PublicPlayerInfo.Serialize(stream, instance.Iplayer_info);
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
					PublicPlayerInfo.Serialize(stream, instance.Iplayer_info);
				}
			}
		}

	#region Properties

		public long created_at { get; set; }

		public RecapEventType event_type { get; set; }

		public string player_id { get; set; }

		public GhostData ghost { get; set; }
		/// <summary>
		/// Interface view of ghost, used by Serialize, which takes any IRecapEvent.
		/// </summary>
		public IGhostData Ighost { get { return ghost; } }

		public PublicPlayerInfo player_info { get; set; }
		public IPublicPlayerInfo Iplayer_info { get { return player_info; } }
	#endregion
	#region Deserialize

		public static RecapEvent Deserialize(Stream stream)
		{
			RecapEvent instance = new RecapEvent();
			Deserialize(stream, instance);
			return instance;
		}

		public static RecapEvent DeserializeLengthDelimited(Stream stream)
		{
			RecapEvent instance = new RecapEvent();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static RecapEvent DeserializeLength(Stream stream, int length)
		{
			RecapEvent instance = new RecapEvent();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		/// <summary>
		/// Treats the whole buffer as one message, with no length prefix.
		/// </summary>
		public static RecapEvent Deserialize(byte[] buffer)
		{
			RecapEvent instance = new RecapEvent();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static RecapEvent Deserialize(byte[] buffer, RecapEvent instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static RecapEvent Deserialize(Stream stream, RecapEvent instance)
		{
			// Setting this first means input without field 2 ends with receive_energy, even on a
			// reused instance. created_at, player_id and the nested messages are not reset, so
			// they keep earlier values when absent.
			instance.event_type = RecapEventType.receive_energy;
			while(true)
			{
				int keyByte = stream.ReadByte();
				// End of stream is the only stop condition here, so the message must take up the
				// rest of the stream.
				if(keyByte == -1)
					break;
				
				switch (keyByte)
				{


					case 8:
						instance.created_at = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.event_type = (RecapEventType) ProtocolParser.ReadUInt64(stream);
						continue;
					case 26:
						instance.player_id = ProtocolParser.ReadString(stream);
						continue;
					case 34:
						// When the instance already holds a ghost, the bytes are read into that
						// object rather than into a new one. The same holds for player_info below.
						if(instance.ghost == null)
							instance.ghost = GhostData.DeserializeLengthDelimited(stream);
						else
							GhostData.DeserializeLengthDelimited(stream, instance.ghost);
						continue;
					case 42:
						if(instance.player_info == null)
							instance.player_info = PublicPlayerInfo.DeserializeLengthDelimited(stream);
						else
							PublicPlayerInfo.DeserializeLengthDelimited(stream, instance.player_info);
						continue;
				
					default:
						// Keys that match none of the single-byte cases are decoded in full. Field
						// 0 is rejected, and other unknown fields are skipped by their wire type.
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch(key.Field)
						{
							case 0: throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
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
		/// Reads a varint byte count and turns it into an absolute end position. The loop must land
		/// exactly on it, and it throws if a field ran past it or if the stream ends first.
		/// </summary>
		public static RecapEvent DeserializeLengthDelimited(Stream stream, RecapEvent instance)
		{
			instance.event_type = RecapEventType.receive_energy;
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


					case 8:
						instance.created_at = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.event_type = (RecapEventType) ProtocolParser.ReadUInt64(stream);
						continue;
					case 26:
						instance.player_id = ProtocolParser.ReadString(stream);
						continue;
					case 34:
						if(instance.ghost == null)
							instance.ghost = GhostData.DeserializeLengthDelimited(stream);
						else
							GhostData.DeserializeLengthDelimited(stream, instance.ghost);
						continue;
					case 42:
						if(instance.player_info == null)
							instance.player_info = PublicPlayerInfo.DeserializeLengthDelimited(stream);
						else
							PublicPlayerInfo.DeserializeLengthDelimited(stream, instance.player_info);
						continue;
				
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch(key.Field)
						{
							case 0: throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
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
		/// Same bounded loop, but the caller supplies the byte count instead of it being read from
		/// the stream.
		/// </summary>
		public static RecapEvent DeserializeLength(Stream stream, int length, RecapEvent instance)
		{
			instance.event_type = RecapEventType.receive_energy;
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


					case 8:
						instance.created_at = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.event_type = (RecapEventType) ProtocolParser.ReadUInt64(stream);
						continue;
					case 26:
						instance.player_id = ProtocolParser.ReadString(stream);
						continue;
					case 34:
						if(instance.ghost == null)
							instance.ghost = GhostData.DeserializeLengthDelimited(stream);
						else
							GhostData.DeserializeLengthDelimited(stream, instance.ghost);
						continue;
					case 42:
						if(instance.player_info == null)
							instance.player_info = PublicPlayerInfo.DeserializeLengthDelimited(stream);
						else
							PublicPlayerInfo.DeserializeLengthDelimited(stream, instance.player_info);
						continue;
				
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch(key.Field)
						{
							case 0: throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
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
