/*
 * Encodes and decodes the server's authentication reply in the protocol buffers wire format. The
 * reply holds a success flag, a session id, the server time, an optional upgrade URL, nested
 * PlayerData, GameConfig and WorldMapData messages, and a repeated list of RecapEvent messages.
 * Serialize reads values through the I-prefixed interface properties. It writes each nested
 * message as a length-delimited field by reserving a length byte and patching it afterwards. The
 * three Deserialize loops (to end of stream, by length prefix, by given length) each make sure
 * recap_events exists, then merge incoming fields into the instance, reading nested messages with
 * their types' DeserializeLengthDelimited methods.
 */
#pragma warning disable 1591

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class S2C_Auth : IS2C_Auth
	{
		public S2C_Auth() {}
		
		/// <summary>
		/// Each key byte is the field number times eight plus the wire type. success is field 1
		/// varint, giving 8; player is field 3 length-delimited, giving 26; recap_events is field
		/// 7, giving 58. success and server_time are always written; the other fields are written
		/// only when non-null.
		/// </summary>
		public static void Serialize(global::System.IO.Stream stream, IS2C_Auth instance)
		{
			stream.WriteByte(8);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.success);
			
			if(instance.session_id != null)
			{
				stream.WriteByte(18);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.session_id);
			}
			
			if(instance.Iplayer != null)
			{
				stream.WriteByte(26);
				// Records where the one-byte length placeholder sits, so it can be filled in once
				// the nested message is written and its size is known.
				var position__ = stream.Position;
				stream.WriteByte(0); //Length placeholder
				PlayerData.Serialize(stream, instance.Iplayer);
				var newPosition__ = stream.Position;
				// The nested body size is the end position minus the placeholder position minus
				// the placeholder byte itself. For example, a placeholder at 10 and an end at 45
				// give 34.
				uint length__ = (uint)(newPosition__ - position__ - 1);
				// A varint under 128 fits in the single reserved byte. The length is written over
				// the placeholder, and the stream is moved back to the end.
				if (length__ < 128) //Only expected case
				{
					stream.Position = position__;
					stream.WriteByte((byte)length__);
					stream.Position = newPosition__;
				}
				else //Definitely not expected at all
				{
					stream.Position = position__;
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, length__);
					PlayerData.Serialize(stream, instance.Iplayer);
				}
			}
			
			if(instance.Iconfig != null)
			{
				stream.WriteByte(34);
				var position__ = stream.Position;
				stream.WriteByte(0); //Length placeholder
				GameConfig.Serialize(stream, instance.Iconfig);
				var newPosition__ = stream.Position;
				uint length__ = (uint)(newPosition__ - position__ - 1);
				if (length__ < 128) //Only expected case
				{
					stream.Position = position__;
					stream.WriteByte((byte)length__);
					stream.Position = newPosition__;
				}
				else //Definitely not expected at all
				{
					stream.Position = position__;
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, length__);
					GameConfig.Serialize(stream, instance.Iconfig);
				}
			}
			
			stream.WriteByte(40);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.server_time);
			
			if(instance.Iworld_map != null)
			{
				stream.WriteByte(50);
				var position__ = stream.Position;
				stream.WriteByte(0); //Length placeholder
				WorldMapData.Serialize(stream, instance.Iworld_map);
				var newPosition__ = stream.Position;
				uint length__ = (uint)(newPosition__ - position__ - 1);
				if (length__ < 128) //Only expected case
				{
					stream.Position = position__;
					stream.WriteByte((byte)length__);
					stream.Position = newPosition__;
				}
				else //Definitely not expected at all
				{
					stream.Position = position__;
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, length__);
					WorldMapData.Serialize(stream, instance.Iworld_map);
				}
			}
			
			// Each list element is written as its own key 58 entry with its own length prefix. A
			// null list and an empty list both write nothing.
			if(instance.Irecap_events != null)
			{
				foreach(var element in instance.Irecap_events)
				{
					stream.WriteByte(58);
					var position__ = stream.Position;
					stream.WriteByte(0); //Length placeholder
					RecapEvent.Serialize(stream, element);
					var newPosition__ = stream.Position;
					uint length__ = (uint)(newPosition__ - position__ - 1);
					if (length__ < 128) //Only expected case
					{
						stream.Position = position__;
						stream.WriteByte((byte)length__);
						stream.Position = newPosition__;
					}
					else //Definitely not expected at all
					{
						stream.Position = position__;
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, length__);
						RecapEvent.Serialize(stream, element);
					}
				}
			}
			
			if(instance.version_upgrade_url != null)
			{
				stream.WriteByte(66);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.version_upgrade_url);
			}
		}
		
		/// <summary>Gets or sets the success bool</summary>
		public bool success { get; set; }
		
		/// <summary>Gets or sets the session_id string</summary>
		public string session_id { get; set; }
		
		/// <summary>Gets or sets the player PlayerData</summary>
		public PlayerData player { get; set; }
		/// <summary>
		/// Read-only interface view used by Serialize; it returns the same object as player.
		/// </summary>
		public IPlayerData Iplayer
		{
			get { return player; }
		}
		
		/// <summary>Gets or sets the config GameConfig</summary>
		public GameConfig config { get; set; }
		public IGameConfig Iconfig
		{
			get { return config; }
		}
		
		/// <summary>Gets or sets the server_time uint64</summary>
		public long server_time { get; set; }
		
		/// <summary>Gets or sets the world_map WorldMapData</summary>
		public WorldMapData world_map { get; set; }
		public IWorldMapData Iworld_map
		{
			get { return world_map; }
		}
		
		/// <summary>Gets or sets the recap_events RecapEvent</summary>
		public global::System.Collections.Generic.List<RecapEvent> recap_events { get; set; }
		/// <summary>
		/// Each read returns a new array copied from the list, so later changes to recap_events do
		/// not show in an earlier result. It returns null when the list is null.
		/// </summary>
		public global::System.Collections.Generic.IEnumerable<IRecapEvent> Irecap_events
		{
			get { return recap_events == null ? null : recap_events.ToArray(); }
		}
		
		/// <summary>Gets or sets the version_upgrade_url string</summary>
		public string version_upgrade_url { get; set; }
		
		/// <summary>
		/// These field numbers match the literal key bytes used by Serialize and the readers.
		/// </summary>
		public const int successFieldID = 1;
		public const int session_idFieldID = 2;
		public const int playerFieldID = 3;
		public const int configFieldID = 4;
		public const int server_timeFieldID = 5;
		public const int world_mapFieldID = 6;
		public const int recap_eventsFieldID = 7;
		public const int version_upgrade_urlFieldID = 8;
		public static S2C_Auth Deserialize(global::System.IO.Stream stream)
		{
			var instance = new S2C_Auth();
			Deserialize(stream, instance);
			return instance;
		}

		public static S2C_Auth DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			var instance = new S2C_Auth();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static S2C_Auth DeserializeLength(global::System.IO.Stream stream, int length)
		{
			var instance = new S2C_Auth();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static S2C_Auth Deserialize(byte[] buffer)
		{
			var instance = new S2C_Auth();
			using(var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_Auth Deserialize(byte[] buffer, S2C_Auth instance)
		{
			using(var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Creates recap_events before reading so that case 58 can append. A decoded message
		/// therefore never has a null list, even when it held no recap events. An existing list is
		/// kept and appended to, so reusing an instance accumulates events across calls.
		/// </summary>
		public static S2C_Auth Deserialize(global::System.IO.Stream stream, S2C_Auth instance)
		{
			if(instance.recap_events == null)
				instance.recap_events = new global::System.Collections.Generic.List<RecapEvent>();
			while(true)
			{
				var key = stream.ReadByte();
				switch (key)
				{
					case -1:
						break;
					case 8:
						instance.success = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 18:
						instance.session_id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						// A nested message that already exists is merged into rather than
						// replaced. The incoming data overwrites only the fields it contains.
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
						continue;
					case 34:
						if(instance.config == null)
							instance.config = GameConfig.DeserializeLengthDelimited(stream);
						else
							GameConfig.DeserializeLengthDelimited(stream, instance.config);
						continue;
					case 40:
						instance.server_time = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 50:
						if(instance.world_map == null)
							instance.world_map = WorldMapData.DeserializeLengthDelimited(stream);
						else
							WorldMapData.DeserializeLengthDelimited(stream, instance.world_map);
						continue;
					case 58:
						// Each key 58 entry adds one element, in the order the entries appear in
						// the stream.
						instance.recap_events.Add(RecapEvent.DeserializeLengthDelimited(stream));
						continue;
					case 66:
						instance.version_upgrade_url = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					// Unknown keys, including multi-byte ones, are decoded and their values
					// skipped. Field number 0 throws.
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
		/// Handles fields the same way as the end-of-stream loop, but stops at a varint length
		/// prefix. Nested reads consume their own prefixes; if one ends past the limit, the final
		/// check throws InvalidOperationException.
		/// </summary>
		public static S2C_Auth DeserializeLengthDelimited(global::System.IO.Stream stream, S2C_Auth instance)
		{
			if(instance.recap_events == null)
				instance.recap_events = new global::System.Collections.Generic.List<RecapEvent>();
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while(stream.Position < limit)
			{
				int key = stream.ReadByte();
				if(key == -1)
					throw new global::System.IO.EndOfStreamException();
				switch (key)
				{
					case 8:
						instance.success = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 18:
						instance.session_id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
						continue;
					case 34:
						if(instance.config == null)
							instance.config = GameConfig.DeserializeLengthDelimited(stream);
						else
							GameConfig.DeserializeLengthDelimited(stream, instance.config);
						continue;
					case 40:
						instance.server_time = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 50:
						if(instance.world_map == null)
							instance.world_map = WorldMapData.DeserializeLengthDelimited(stream);
						else
							WorldMapData.DeserializeLengthDelimited(stream, instance.world_map);
						continue;
					case 58:
						instance.recap_events.Add(RecapEvent.DeserializeLengthDelimited(stream));
						continue;
					case 66:
						instance.version_upgrade_url = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static S2C_Auth DeserializeLength(global::System.IO.Stream stream, int length, S2C_Auth instance)
		{
			if(instance.recap_events == null)
				instance.recap_events = new global::System.Collections.Generic.List<RecapEvent>();
			// The caller-supplied length sets the end offset directly, and no prefix is read.
			long limit = stream.Position + length;
			while(stream.Position < limit)
			{
				int key = stream.ReadByte();
				if(key == -1)
					throw new global::System.IO.EndOfStreamException();
				switch (key)
				{
					case 8:
						instance.success = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 18:
						instance.session_id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
						continue;
					case 34:
						if(instance.config == null)
							instance.config = GameConfig.DeserializeLengthDelimited(stream);
						else
							GameConfig.DeserializeLengthDelimited(stream, instance.config);
						continue;
					case 40:
						instance.server_time = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 50:
						if(instance.world_map == null)
							instance.world_map = WorldMapData.DeserializeLengthDelimited(stream);
						else
							WorldMapData.DeserializeLengthDelimited(stream, instance.world_map);
						continue;
					case 58:
						instance.recap_events.Add(RecapEvent.DeserializeLengthDelimited(stream));
						continue;
					case 66:
						instance.version_upgrade_url = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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
