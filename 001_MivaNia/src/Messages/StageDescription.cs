/*
 * Encodes and decodes one stage in the protocol buffer wire format. A stage holds a raw map byte
 * array, width and height varints, required start and end positions as nested StagePosition
 * messages, and repeated monster and item records handled by MonsterDescription and
 * ItemDescription. Serialize checks the required references as it goes. It writes each nested
 * record with a one-byte length placeholder that is patched or widened after the body, so the
 * stream must be seekable. Each Deserialize form runs the same field loop, creating the monster
 * and item lists first and appending to them. Fields 20 and 21 need two-byte keys, so they are
 * matched only after ReadKey decodes the full key.
 */
namespace MivaNia.Messages
{	
	[global::System.Serializable]
	public class StageDescription : IStageDescription
	{
		public StageDescription() {}
		
		/// <summary>
		/// Field numbers. Fields 1 to 3 and 10 to 11 fit in one-byte tags, while 20 and 21 are
		/// above 15 and need a two-byte varint tag.
		/// </summary>
		public const int mapFieldID = 1;
		public const int widthFieldID = 2;
		public const int heightFieldID = 3;
		public const int start_posFieldID = 10;
		public const int end_posFieldID = 11;
		/// <summary>
		/// Used by name in the deserialize loops, where the key is compared as a decoded field
		/// number rather than as a raw byte.
		/// </summary>
		public const int monstersFieldID = 20;
		public const int itemsFieldID = 21;
		/// <summary>
		/// Writes the fields in the order map, width, height, start_pos, end_pos, monsters, items.
		/// Map, start_pos and end_pos must be set, or an ArgumentNullException is thrown.
		/// </summary>
		public static void Serialize(global::System.IO.Stream stream, IStageDescription instance)
		{
			// Checked before any byte is written, so a missing map leaves the stream unchanged.
			if(instance.map == null)
				throw new global::System.ArgumentNullException("map", "Required by proto specification.");
			// Tag 10 is field 1 with wire type 2 (length-delimited).
			stream.WriteByte((byte)10);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, instance.map);
			stream.WriteByte((byte)16);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.width));
			// Tag 24 is field 3 with wire type 0. Width and height are written every time, even
			// when zero, and are widened to ulong like the other int fields.
			stream.WriteByte((byte)24);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong)instance.height));
			if(instance.Istart_pos != null)
			{
				// Tag 82 is field 10 with wire type 2 (10 × 8 + 2).
				stream.WriteByte((byte)82);
				var pos_Istart_pos = stream.Position;
				stream.WriteByte(0); //Optimized reservation of 1 byte
				StagePosition.Serialize(stream, instance.Istart_pos);
				var end_Istart_pos = stream.Position;
				var msglen_Istart_pos = (uint)(end_Istart_pos - pos_Istart_pos - 1);
				stream.Position = pos_Istart_pos;
				// A body under 128 bytes fits the reserved byte. Otherwise the length is written
				// as a full varint from the placeholder, and the position is serialized a second
				// time after it, overwriting the first copy shifted by the extra length bytes.
				if(msglen_Istart_pos < 128)
				{
					stream.WriteByte((byte)msglen_Istart_pos);
					stream.Position = end_Istart_pos;
				}
				else
				{
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, msglen_Istart_pos);
					StagePosition.Serialize(stream, instance.Istart_pos);
				}
			}
			else
			{
				// Thrown after map, width and height have already been written, so the stream then
				// holds a partial stage. The end_pos check below behaves the same way, after
				// start_pos as well.
				throw new global::System.ArgumentNullException("Istart_pos", "Required by proto specification.");
			}
			if(instance.Iend_pos != null)
			{
				stream.WriteByte((byte)90);
				var pos_Iend_pos = stream.Position;
				stream.WriteByte(0); //Optimized reservation of 1 byte
				StagePosition.Serialize(stream, instance.Iend_pos);
				var end_Iend_pos = stream.Position;
				var msglen_Iend_pos = (uint)(end_Iend_pos - pos_Iend_pos - 1);
				stream.Position = pos_Iend_pos;
				if(msglen_Iend_pos < 128)
				{
					stream.WriteByte((byte)msglen_Iend_pos);
					stream.Position = end_Iend_pos;
				}
				else
				{
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, msglen_Iend_pos);
					StagePosition.Serialize(stream, instance.Iend_pos);
				}
			}
			else
			{
				throw new global::System.ArgumentNullException("Iend_pos", "Required by proto specification.");
			}
			// A null monster or item list produces no records, the same as an empty one.
			if(instance.Imonsters != null)
			{
				foreach (IMonsterDescription taginstance in instance.Imonsters)
				{
					// Field 20 with wire type 2 gives tag 162. As a varint that is 0xA2 followed
					// by 0x01, written here as the two bytes 162 and 1.
					stream.WriteByte((byte)162);
					stream.WriteByte((byte)1);
					var pos_taginstance = stream.Position;
					// The placeholder comes after both tag bytes, so the measured length covers
					// only the monster body.
					stream.WriteByte(0); //Optimized reservation of 1 byte
					MonsterDescription.Serialize(stream, taginstance);
					var end_taginstance = stream.Position;
					var msglen_taginstance = (uint)(end_taginstance - pos_taginstance - 1);
					stream.Position = pos_taginstance;
					if(msglen_taginstance < 128)
					{
						stream.WriteByte((byte)msglen_taginstance);
						stream.Position = end_taginstance;
					}
					else
					{
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, msglen_taginstance);
						MonsterDescription.Serialize(stream, taginstance);
					}
					
				}
			}
			if(instance.Iitems != null)
			{
				foreach (IItemDescription taginstance in instance.Iitems)
				{
					// Field 21 with wire type 2 is tag 170, encoded as the varint bytes 170 and 1.
					stream.WriteByte((byte)170);
					stream.WriteByte((byte)1);
					var pos_taginstance = stream.Position;
					stream.WriteByte(0); //Optimized reservation of 1 byte
					ItemDescription.Serialize(stream, taginstance);
					var end_taginstance = stream.Position;
					var msglen_taginstance = (uint)(end_taginstance - pos_taginstance - 1);
					stream.Position = pos_taginstance;
					if(msglen_taginstance < 128)
					{
						stream.WriteByte((byte)msglen_taginstance);
						stream.Position = end_taginstance;
					}
					else
					{
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, msglen_taginstance);
						ItemDescription.Serialize(stream, taginstance);
					}
					
				}
			}
		}
		
		/// <summary>
		/// Raw bytes passed through as-is. Nothing in this class relates their length to width or
		/// height, and the property stays null if field 1 never appears.
		/// </summary>
		public byte[] map {get;set;}
		public int width {get;set;}
		public int height {get;set;}
		public StagePosition start_pos {get;set;}
		// Helper that returns start_pos in the required interface format.
		public IStagePosition Istart_pos { get { return start_pos; } }
		public StagePosition end_pos {get;set;}
		// Helper that returns end_pos in the required interface format.
		public IStagePosition Iend_pos { get { return end_pos; } }
		/// <summary>
		/// Every Deserialize overload appends to this list and creates it when null. Imonsters
		/// returns an array copy of it.
		/// </summary>
		public global::System.Collections.Generic.List<MonsterDescription> monsters {get;set;}
		// Helper that returns monsters in the required interface format.
		public global::System.Collections.Generic.IEnumerable<IMonsterDescription> Imonsters { get { return monsters == null ? null : monsters.ToArray(); } }
		public global::System.Collections.Generic.List<ItemDescription> items {get;set;}
		// Helper that returns items in the required interface format.
		public global::System.Collections.Generic.IEnumerable<IItemDescription> Iitems { get { return items == null ? null : items.ToArray(); } }
		
		/// <summary>
		/// Treats the whole stream as one stage.
		/// </summary>
		public static StageDescription Deserialize(global::System.IO.Stream stream)
		{
			var instance = new StageDescription();
			Deserialize(stream, instance);
			return instance;
		}

        public static StageDescription DeserializeLengthDelimited(global::System.IO.Stream stream)
        {
            var instance = new StageDescription();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

        public static StageDescription DeserializeLength(global::System.IO.Stream stream, int length)
        {
            var instance = new StageDescription();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static StageDescription Deserialize(byte[] buffer)
		{
			var instance = new StageDescription();
            using (var ms = new global::System.IO.MemoryStream(buffer))
			    Deserialize(ms, instance);
			return instance;
		}

        /// <summary>
        /// Wraps the buffer in a MemoryStream that is disposed afterward. The existing instance
        /// keeps its lists, and new entries are appended to them.
        /// </summary>
        public static StageDescription Deserialize(byte[] buffer, StageDescription instance)
        {
            using (var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Decodes until end of stream. Required fields are not enforced here, so a stage lacking
		/// map or positions still decodes.
		/// </summary>
		public static StageDescription Deserialize(global::System.IO.Stream stream, StageDescription instance)
		{
			// The lists are created up front so the case branches can append without null checks.
			// An instance passed in with lists keeps its earlier entries.
			if(instance.monsters == null)
				instance.monsters = new global::System.Collections.Generic.List<MonsterDescription>();
			if(instance.items == null)
				instance.items = new global::System.Collections.Generic.List<ItemDescription>();
			while(true)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					break;
						
				switch(keyByte)
				{
					// A repeated field 1 replaces the earlier map array; unlike nested messages,
					// it is not merged.
					case 10:
						instance.map = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					case 16:
						instance.width = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.height = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					// A second start_pos occurrence is merged into the existing object rather than
					// replacing it.
					case 82:
						if(instance.start_pos == null)
							instance.start_pos = StagePosition.DeserializeLengthDelimited(stream);
						else
							StagePosition.DeserializeLengthDelimited(stream, instance.start_pos);
						continue;
					case 90:
						if(instance.end_pos == null)
							instance.end_pos = StagePosition.DeserializeLengthDelimited(stream);
						else
							StagePosition.DeserializeLengthDelimited(stream, instance.end_pos);
						continue;
					default:
						// Keys that are not one of the single-byte tags above arrive here,
						// including the two-byte monster and item tags. ReadKey takes the byte
						// already read plus any continuation bytes and splits them into field
						// number and wire type.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						switch(key.Field)
						{
							// Only a length-delimited key is decoded into a monster. For example,
							// the bytes 162, 1 decode to field 20, wire type 2, and the record
							// that follows is appended.
							case monstersFieldID:
								if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
									break;
								instance.monsters.Add(MonsterDescription.DeserializeLengthDelimited(stream));
								continue;
							case itemsFieldID:
								if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
									break;
								instance.items.Add(ItemDescription.DeserializeLengthDelimited(stream));
								continue;
							// Field 0 cannot occur in a valid key, so it signals a misaligned or
							// corrupt stream.
							case 0:
								throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
							default:
								// Unknown fields are passed over according to their wire type.
								global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
								break;
						}
						break;
				}
			}
			
			return instance;
		}



        public static StageDescription DeserializeLengthDelimited(global::System.IO.Stream stream, StageDescription instance)
        {
            if (instance.monsters == null)
                instance.monsters = new global::System.Collections.Generic.List<MonsterDescription>();
            if (instance.items == null)
                instance.items = new global::System.Collections.Generic.List<ItemDescription>();
            // The limit is the position after the length varint plus its value. For a 40-byte
            // stage whose prefix ends at position 100, reading stops at 140, and anything that
            // carries the position past 140 throws.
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
                // End of stream before the limit means the stage was cut short.
                int keyByte = stream.ReadByte();
				if(keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
						
				switch(keyByte)
				{
					case 10:
						instance.map = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					case 16:
						instance.width = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.height = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 82:
						if(instance.start_pos == null)
							instance.start_pos = StagePosition.DeserializeLengthDelimited(stream);
						else
							StagePosition.DeserializeLengthDelimited(stream, instance.start_pos);
						continue;
					case 90:
						if(instance.end_pos == null)
							instance.end_pos = StagePosition.DeserializeLengthDelimited(stream);
						else
							StagePosition.DeserializeLengthDelimited(stream, instance.end_pos);
						continue;
					default:
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						switch(key.Field)
						{
							case monstersFieldID:
								if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
									break;
								instance.monsters.Add(MonsterDescription.DeserializeLengthDelimited(stream));
								continue;
							case itemsFieldID:
								if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
									break;
								instance.items.Add(ItemDescription.DeserializeLengthDelimited(stream));
								continue;
							case 0:
								throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
							default:
								global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
								break;
						}
						break;
				}
			}
			return instance;
		}



        public static StageDescription DeserializeLength(global::System.IO.Stream stream, int length, StageDescription instance)
        {
            if (instance.monsters == null)
                instance.monsters = new global::System.Collections.Generic.List<MonsterDescription>();
            if (instance.items == null)
                instance.items = new global::System.Collections.Generic.List<ItemDescription>();
            // The caller supplies the byte count, and no prefix is taken from the stream.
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
						instance.map = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					case 16:
						instance.width = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.height = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 82:
						if(instance.start_pos == null)
							instance.start_pos = StagePosition.DeserializeLengthDelimited(stream);
						else
							StagePosition.DeserializeLengthDelimited(stream, instance.start_pos);
						continue;
					case 90:
						if(instance.end_pos == null)
							instance.end_pos = StagePosition.DeserializeLengthDelimited(stream);
						else
							StagePosition.DeserializeLengthDelimited(stream, instance.end_pos);
						continue;
					default:
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						switch(key.Field)
						{
							case monstersFieldID:
								if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
									break;
								instance.monsters.Add(MonsterDescription.DeserializeLengthDelimited(stream));
								continue;
							case itemsFieldID:
								if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
									break;
								instance.items.Add(ItemDescription.DeserializeLengthDelimited(stream));
								continue;
							case 0:
								throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
							default:
								global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
								break;
						}
						break;
				}
			}
			return instance;
		}
		
	}
	
}
