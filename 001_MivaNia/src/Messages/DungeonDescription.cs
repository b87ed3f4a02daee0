/*
 * Encodes and decodes a dungeon record in the protocol buffer wire format using the SilentOrbit
 * ProtocolParser helpers. A record holds two integer fields, area and dungeon, and a repeated list
 * of stage records. StageDescription produces and reads the bytes of each stage. Serialize writes
 * fixed tag bytes followed by varints and length-prefixed stage bodies, and it needs a seekable
 * stream because it goes back to fill in each length. The Deserialize family differs only in where
 * a message ends: at end of stream, at a length prefix read from the stream, or at a length the
 * caller gives.
 */
namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class DungeonDescription : IDungeonDescription
	{
		public DungeonDescription() {}
		
		/// <summary>
		/// Field numbers of the wire format. Each tag byte below is the field number shifted left
		/// three bits, ORed with the wire type, so area (1, varint) is 8, dungeon (2, varint) is 16
		/// and stages (3, length-delimited) is 26.
		/// </summary>
		public const int areaFieldID = 1;
		public const int dungeonFieldID = 2;
		public const int stagesFieldID = 3;
		/// <summary>
		/// Writes area and dungeon every time, even when zero, then one length-delimited record per
		/// stage. The stream must allow reading and setting Position.
		/// </summary>
		public static void Serialize(global::System.IO.Stream stream, IDungeonDescription instance)
		{
			stream.WriteByte((byte)8);
			// The int is widened to ulong before varint encoding, so a negative value such as -1
			// becomes 0xFFFFFFFFFFFFFFFF and takes ten bytes. The (int) cast on reading keeps the
			// low 32 bits and restores -1.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.area));
			stream.WriteByte((byte)16);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.dungeon));
			// A null stage list writes no stage records, and so does an empty list, so a reader
			// sees the same bytes for both.
			if(instance.Istages != null)
			{
				foreach (IStageDescription taginstance in instance.Istages)
				{
					stream.WriteByte((byte)26);
					var pos_taginstance = stream.Position;
					// One byte is reserved for the length because a varint below 128 fits in a
					// single byte. The body is written first and its size is measured afterward.
					stream.WriteByte(0); //Optimized reservation of 1 byte
					StageDescription.Serialize(stream, taginstance);
					var end_taginstance = stream.Position;
					var msglen_taginstance = (uint)(end_taginstance - pos_taginstance - 1);
					stream.Position = pos_taginstance;
					// For a short body the placeholder is overwritten in place and the position
					// jumps back to the end. A 200-byte body needs a two-byte varint (0xC8 0x01),
					// so the length is written at the placeholder and the stage is serialized
					// again one byte further on, overwriting the first copy.
					if(msglen_taginstance < 128)
					{
						stream.WriteByte((byte)msglen_taginstance);
						stream.Position = end_taginstance;
					}
					else
					{
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, msglen_taginstance);
						StageDescription.Serialize(stream, taginstance);
					}
					
				}
			}
		}
		
		public int area {get;set;}
		public int dungeon {get;set;}
		/// <summary>
		/// Every Deserialize overload replaces a null list with an empty one and appends to it, so
		/// after a read it is not null. Istages hands out an array copy, not this list.
		/// </summary>
		public global::System.Collections.Generic.List<StageDescription> stages {get;set;}
		// Helper that returns stages in the required interface format.
		public global::System.Collections.Generic.IEnumerable<IStageDescription> Istages { get { return stages == null ? null : stages.ToArray(); } }
		
		/// <summary>
		/// Treats everything up to the end of the stream as one message.
		/// </summary>
		public static DungeonDescription Deserialize(global::System.IO.Stream stream)
		{
			var instance = new DungeonDescription();
			Deserialize(stream, instance);
			return instance;
		}

        public static DungeonDescription DeserializeLengthDelimited(global::System.IO.Stream stream)
        {
            var instance = new DungeonDescription();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

        public static DungeonDescription DeserializeLength(global::System.IO.Stream stream, int length)
        {
            var instance = new DungeonDescription();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static DungeonDescription Deserialize(byte[] buffer)
		{
			var instance = new DungeonDescription();
            using (var ms = new global::System.IO.MemoryStream(buffer))
			    Deserialize(ms, instance);
			return instance;
		}

        /// <summary>
        /// Reads into an existing instance: scalars are overwritten, and decoded stages are
        /// appended after any already in the list.
        /// </summary>
        public static DungeonDescription Deserialize(byte[] buffer, DungeonDescription instance)
        {
            using (var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
			return instance;
		}
		
		public static DungeonDescription Deserialize(global::System.IO.Stream stream, DungeonDescription instance)
		{
			if(instance.stages == null)
				instance.stages = new global::System.Collections.Generic.List<StageDescription>();
			while(true)
			{
				int keyByte = stream.ReadByte();
				// Running out of bytes where a key would start is the normal end of an unbounded
				// message.
				if(keyByte == -1)
					break;
						
				switch(keyByte)
				{
					case 8:
						instance.area = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.dungeon = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 26:
						instance.stages.Add(StageDescription.DeserializeLengthDelimited(stream));
						continue;
					default:
						// Any other first byte, including the first byte of a multi-byte key, is
						// completed into a key by ReadKey. Fields this class does not know are
						// skipped by wire type. Field 0 is rejected because no valid key encodes
						// it.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						if(key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						break;
				}
			}
			
			return instance;
		}



        public static DungeonDescription DeserializeLengthDelimited(global::System.IO.Stream stream, DungeonDescription instance)
        {
            if (instance.stages == null)
                instance.stages = new global::System.Collections.Generic.List<StageDescription>();
            // The varint length prefix is read first and added to the position after it. For
            // example, at position 10 a prefix byte 0x05 moves the stream to 11 and sets the limit
            // to 16.
            long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
            limit += stream.Position;
			while(true)
			{
                // Landing on the limit exactly ends the message. A field whose bytes run past the
                // limit leaves the position beyond it, and that throws.
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                        break;
                    else
                        throw new global::System.InvalidOperationException("Read past max limit");
                }
                int keyByte = stream.ReadByte();
				// Inside a bounded message, end of stream before the limit means the data was cut
				// short, so it throws.
				if(keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
						
				switch(keyByte)
				{
					case 8:
						instance.area = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.dungeon = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 26:
						instance.stages.Add(StageDescription.DeserializeLengthDelimited(stream));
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



        public static DungeonDescription DeserializeLength(global::System.IO.Stream stream, int length, DungeonDescription instance)
        {
            if (instance.stages == null)
                instance.stages = new global::System.Collections.Generic.List<StageDescription>();
            // Runs the same loop as the length-delimited form, but the caller supplies the byte
            // count instead of a prefix being read.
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
					case 8:
						instance.area = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.dungeon = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 26:
						instance.stages.Add(StageDescription.DeserializeLengthDelimited(stream));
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
