/*
 * Encodes and decodes a ghost record in the protocol buffer wire format. The record holds an
 * optional StagePosition and an optional GhostData, each stored as a length-delimited nested
 * message whose bytes those classes produce and read. Serialize writes a field only when its
 * reference is set, and it patches each length after writing the body, so it needs a seekable
 * stream. The three Deserialize forms share one field loop and differ in where the message stops:
 * end of stream, a length prefix read from the stream, or a length the caller gives. Reading into
 * an existing instance updates its nested objects in place.
 */
namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class GhostDescription : IGhostDescription
	{
		public GhostDescription() {}

		/// <summary>
		/// Field numbers. A tag byte is the field number times eight plus wire type 2, giving 10
		/// for position and 18 for ghost.
		/// </summary>
		public const int positionFieldID = 1;
		public const int ghostFieldID = 2;
		/// <summary>
		/// Neither field is required: a null position or ghost is simply left out, and a message
		/// with both null is zero bytes long.
		/// </summary>
		public static void Serialize(global::System.IO.Stream stream, IGhostDescription instance)
		{
			if(instance.Iposition != null)
			{
				stream.WriteByte((byte)10);
				var pos_Iposition = stream.Position;
				// The placeholder assumes a nested length under 128, which one varint byte can
				// hold.
				stream.WriteByte(0); //Optimized reservation of 1 byte
				StagePosition.Serialize(stream, instance.Iposition);
				var end_Iposition = stream.Position;
				var msglen_Iposition = (uint)(end_Iposition - pos_Iposition - 1);
				stream.Position = pos_Iposition;
				// When the body is 128 bytes or more, the length varint is longer than the
				// placeholder. The length is then written from the placeholder position and the
				// position is serialized again right after it. For a 300-byte body the length
				// takes two bytes (0xAC 0x02), so the second copy starts one byte later than the
				// first.
				if(msglen_Iposition < 128)
				{
					stream.WriteByte((byte)msglen_Iposition);
					stream.Position = end_Iposition;
				}
				else
				{
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, msglen_Iposition);
					StagePosition.Serialize(stream, instance.Iposition);
				}
			}
			if(instance.Ighost != null)
			{
				stream.WriteByte((byte)18);
				var pos_Ighost = stream.Position;
				stream.WriteByte(0); //Optimized reservation of 1 byte
				// GhostData writes its own fields here. Its byte count is measured from the stream
				// position afterward, not asked of the object.
				GhostData.Serialize(stream, instance.Ighost);
				var end_Ighost = stream.Position;
				var msglen_Ighost = (uint)(end_Ighost - pos_Ighost - 1);
				stream.Position = pos_Ighost;
				if(msglen_Ighost < 128)
				{
					stream.WriteByte((byte)msglen_Ighost);
					stream.Position = end_Ighost;
				}
				else
				{
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, msglen_Ighost);
					GhostData.Serialize(stream, instance.Ighost);
				}
			}
		}
		
		/// <summary>
		/// Null when the message carried no field 1. The Iposition accessor returns this same
		/// object, not a copy.
		/// </summary>
		public StagePosition position {get;set;}
		// Helper that returns position in the required interface format.
		public IStagePosition Iposition { get { return position; } }
		public GhostData ghost {get;set;}
		// Helper that returns ghost in the required interface format.
		public IGhostData Ighost { get { return ghost; } }
		
		/// <summary>
		/// Reads the whole stream as one ghost message into a fresh instance.
		/// </summary>
		public static GhostDescription Deserialize(global::System.IO.Stream stream)
		{
			var instance = new GhostDescription();
			Deserialize(stream, instance);
			return instance;
		}

        public static GhostDescription DeserializeLengthDelimited(global::System.IO.Stream stream)
        {
            var instance = new GhostDescription();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

        public static GhostDescription DeserializeLength(global::System.IO.Stream stream, int length)
        {
            var instance = new GhostDescription();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static GhostDescription Deserialize(byte[] buffer)
		{
			var instance = new GhostDescription();
            using (var ms = new global::System.IO.MemoryStream(buffer))
			    Deserialize(ms, instance);
			return instance;
		}

        /// <summary>
        /// Decodes into the caller's instance through a MemoryStream over the buffer, which is
        /// disposed when decoding ends.
        /// </summary>
        public static GhostDescription Deserialize(byte[] buffer, GhostDescription instance)
        {
            using (var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
			return instance;
		}
		
		public static GhostDescription Deserialize(global::System.IO.Stream stream, GhostDescription instance)
		{
			while(true)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					break;
						
				switch(keyByte)
				{
					case 10:
						// A repeated field 1 is merged into the position already held instead of
						// replacing it. Values the later occurrence does not carry survive from
						// the earlier one or from the caller's instance.
						if(instance.position == null)
							instance.position = StagePosition.DeserializeLengthDelimited(stream);
						else
							StagePosition.DeserializeLengthDelimited(stream, instance.position);
						continue;
					case 18:
						if(instance.ghost == null)
							instance.ghost = GhostData.DeserializeLengthDelimited(stream);
						else
							GhostData.DeserializeLengthDelimited(stream, instance.ghost);
						continue;
					default:
						// Keys other than the two known single-byte tags are completed by ReadKey
						// and skipped by wire type. A key with field number 0 is rejected as
						// corrupt input.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						if(key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						break;
				}
			}
			
			return instance;
		}



        public static GhostDescription DeserializeLengthDelimited(global::System.IO.Stream stream, GhostDescription instance)
        {
            // The limit is the position just past the varint length plus that length, and the loop
            // must land on it exactly.
            long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
            limit += stream.Position;
			while(true)
			{
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                        break;
                    else
                        throw new global::System.InvalidOperationException("Read past max limit");
                }
                // Unlike the unbounded form, end of stream here comes before the declared length
                // was used up, so it throws.
                int keyByte = stream.ReadByte();
				if(keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
						
				switch(keyByte)
				{
					case 10:
						if(instance.position == null)
							instance.position = StagePosition.DeserializeLengthDelimited(stream);
						else
							StagePosition.DeserializeLengthDelimited(stream, instance.position);
						continue;
					case 18:
						if(instance.ghost == null)
							instance.ghost = GhostData.DeserializeLengthDelimited(stream);
						else
							GhostData.DeserializeLengthDelimited(stream, instance.ghost);
						continue;
					default:
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						if(key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						break;
				}
			}
			return instance;
		}



        public static GhostDescription DeserializeLength(global::System.IO.Stream stream, int length, GhostDescription instance)
        {
            // The caller gives the byte count, so no prefix is read and the message starts at the
            // current position.
            long limit = stream.Position + length;
			while(true)
			{
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                        break;
                    else
                        throw new global::System.InvalidOperationException("Read past max limit");
                }
                int keyByte = stream.ReadByte();
				if(keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
						
				switch(keyByte)
				{
					case 10:
						if(instance.position == null)
							instance.position = StagePosition.DeserializeLengthDelimited(stream);
						else
							StagePosition.DeserializeLengthDelimited(stream, instance.position);
						continue;
					case 18:
						if(instance.ghost == null)
							instance.ghost = GhostData.DeserializeLengthDelimited(stream);
						else
							GhostData.DeserializeLengthDelimited(stream, instance.ghost);
						continue;
					default:
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						if(key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						break;
				}
			}
			return instance;
		}
		
	}
	
}
