/*
 * Encodes and decodes three player messages in the protocol buffers wire format: C2S_ChangeName
 * holds a name string, S2C_ChangeName wraps a PlayerData, and C2S_UpgradeHero wraps a
 * HeroStatsUpgradeAction. Every class writes its single field under key byte 10 and skips it when
 * null. The Deserialize overloads create an instance or wrap a byte array and then forward to the
 * stream overload that fills an existing instance. Reading stops at end of stream, at a varint
 * length prefix, or at a length the caller gives. Nested messages are written with a length prefix
 * and read back through their own DeserializeLengthDelimited.
 */
using System;
using System.IO;
using SilentOrbit.ProtocolBuffers;
namespace MivaNia.Messages
{
	[System.Serializable]
	public class C2S_ChangeName : IC2S_ChangeName
	{
		public C2S_ChangeName()
		{
		}
		/// <summary>
		/// Field 1, length-delimited, hence key byte 10.
		/// </summary>
		public const int nameFieldID = 1;
		/// <summary>
		/// Only null is skipped, so an empty name still writes the key byte and a string value.
		/// </summary>
		public static void Serialize(Stream stream, IC2S_ChangeName instance)
		{
			if(instance.name != null)
			{
				stream.WriteByte((byte)10);
				ProtocolParser.WriteStringX(stream, instance.name);
			}
		}
		
		public string name { get; set; }
		/// <summary>
		/// Consumes the whole stream, so it suits a stream holding exactly one message; messages
		/// packed back to back need the length-based forms.
		/// </summary>
		public static C2S_ChangeName Deserialize(Stream stream)
		{
			C2S_ChangeName instance = new C2S_ChangeName();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static C2S_ChangeName DeserializeLengthDelimited(Stream stream)
		{
			C2S_ChangeName instance = new C2S_ChangeName();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static C2S_ChangeName DeserializeLength(Stream stream, int length)
		{
			C2S_ChangeName instance = new C2S_ChangeName();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		public static C2S_ChangeName Deserialize(byte[] buffer)
		{
			C2S_ChangeName instance = new C2S_ChangeName();
			using(var ms = new MemoryStream(buffer))
			Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Fills a caller-supplied instance, so a field absent from the buffer keeps its earlier
		/// value instead of being reset.
		/// </summary>
		public static C2S_ChangeName Deserialize(byte[] buffer, C2S_ChangeName instance)
		{
			using(var ms = new MemoryStream(buffer))
			Deserialize(ms, instance);
			return instance;
		}
		
		public static C2S_ChangeName Deserialize(Stream stream, C2S_ChangeName instance)
		{
			while(true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
				break;
				switch (keyByte)
				{
					case 10:
						instance.name = ProtocolParser.ReadString(stream);
						continue;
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
		
		public static C2S_ChangeName DeserializeLengthDelimited(Stream stream, C2S_ChangeName instance)
		{
			// limit is a long, so adding Position to the 32-bit length read here cannot overflow.
			long limit = ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while(stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				// Inside the bound, running out of bytes is an error, unlike the unbounded
				// Deserialize, which treats end of stream as a normal finish.
				if (keyByte == -1)
				throw new System.IO.EndOfStreamException();
				switch (keyByte)
				{
					case 10:
						instance.name = ProtocolParser.ReadString(stream);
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
		
		/// <summary>
		/// For framing where the byte count comes from outside the message.
		/// </summary>
		public static C2S_ChangeName DeserializeLength(Stream stream, int length, C2S_ChangeName instance)
		{
			long limit = stream.Position + length;
			while(stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
				throw new System.IO.EndOfStreamException();
				switch (keyByte)
				{
					case 10:
						instance.name = ProtocolParser.ReadString(stream);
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
	public class S2C_ChangeName : IS2C_ChangeName
	{
		public S2C_ChangeName()
		{
		}
		/// <summary>
		/// The only field, number 1, holding a nested PlayerData.
		/// </summary>
		public const int playerFieldID = 1;
		/// <summary>
		/// The nested PlayerData is written by reserve-then-patch: one placeholder byte, then the
		/// body, then the real length at the placeholder.
		/// </summary>
		public static void Serialize(Stream stream, IS2C_ChangeName instance)
		{
			if(instance.Iplayer != null)
			{
				stream.WriteByte((byte)10);
				long pos_player = stream.Position;
				stream.WriteByte(0);
				PlayerData.Serialize(stream, instance.Iplayer);
				// This is the byte count after the placeholder. For example, a placeholder at 1
				// and Position 21 after PlayerData gives 21 - 1 - 1 = 19.
				long msglen_player = stream.Position - pos_player - 1;
				// 127 is the largest value a single varint byte can hold, so only shorter bodies
				// can use the reserved byte as is.
				if(msglen_player < 128)
				{
					stream.Position = pos_player;
					stream.WriteByte((byte)msglen_player);
					stream.Position = pos_player + 1 + msglen_player;
				}
				else
				{
					// The multi-byte varint starts at the placeholder, and PlayerData is written
					// again right after it so prefix and body are contiguous. This depends on
					// PlayerData.Serialize producing the same bytes both times.
					stream.Position = pos_player;
					ProtocolParser.WriteUInt32(stream, (uint)msglen_player);
					PlayerData.Serialize(stream, instance.Iplayer);
				}
			}
		}
		
		public PlayerData player { get; set; }
		
		/// <summary>
		/// Returns the same PlayerData object, viewed through the interface that Serialize accepts.
		/// </summary>
		public IPlayerData Iplayer
		{
			get
			{
				return this.player;
			}
		}
		public static S2C_ChangeName Deserialize(Stream stream)
		{
			S2C_ChangeName instance = new S2C_ChangeName();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static S2C_ChangeName DeserializeLengthDelimited(Stream stream)
		{
			S2C_ChangeName instance = new S2C_ChangeName();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static S2C_ChangeName DeserializeLength(Stream stream, int length)
		{
			S2C_ChangeName instance = new S2C_ChangeName();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		public static S2C_ChangeName Deserialize(byte[] buffer)
		{
			S2C_ChangeName instance = new S2C_ChangeName();
			using(var ms = new MemoryStream(buffer))
			Deserialize(ms, instance);
			return instance;
		}
		
		public static S2C_ChangeName Deserialize(byte[] buffer, S2C_ChangeName instance)
		{
			using(var ms = new MemoryStream(buffer))
			Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// The first field 1 creates a PlayerData, and later ones merge into it rather than replace
		/// it, as protocol buffers does for embedded messages.
		/// </summary>
		public static S2C_ChangeName Deserialize(Stream stream, S2C_ChangeName instance)
		{
			while(true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
				break;
				switch (keyByte)
				{
					case 10:
					{
						// When the caller's instance already has a player, the bytes update that
						// object in place, so outside references to it see the change.
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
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
		
		public static S2C_ChangeName DeserializeLengthDelimited(Stream stream, S2C_ChangeName instance)
		{
			// Two prefixes are read for one player: this outer one, and the inner one consumed by
			// PlayerData.DeserializeLengthDelimited.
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
					{
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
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
			// The nested read can move Position past the outer limit if the inner prefix claims
			// more bytes than remain, and this check reports that.
			if (stream.Position != limit)
			throw new System.InvalidOperationException("Read past max limit");
			return instance;
		}
		
		public static S2C_ChangeName DeserializeLength(Stream stream, int length, S2C_ChangeName instance)
		{
			long limit = stream.Position + length;
			while(stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
				throw new System.IO.EndOfStreamException();
				switch (keyByte)
				{
					case 10:
					{
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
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
	
	/// <summary>
	/// Holds one HeroStatsUpgradeAction as field 1, encoded and merged the same way as the player
	/// field of S2C_ChangeName.
	/// </summary>
	[System.Serializable]
	public class C2S_UpgradeHero : IC2S_UpgradeHero
	{
		public C2S_UpgradeHero()
		{
		}
		public const int actionFieldID = 1;
		public static void Serialize(Stream stream, IC2S_UpgradeHero instance)
		{
			// A null action writes nothing, so the request encodes to zero bytes and reads back
			// with action still null.
			if(instance.Iaction != null)
			{
				stream.WriteByte((byte)10);
				// pos_action marks the placeholder; everything from the next byte up to Position
				// afterwards is the action's body.
				long pos_action = stream.Position;
				stream.WriteByte(0);
				HeroStatsUpgradeAction.Serialize(stream, instance.Iaction);
				long msglen_action = stream.Position - pos_action - 1;
				if(msglen_action < 128)
				{
					stream.Position = pos_action;
					stream.WriteByte((byte)msglen_action);
					stream.Position = pos_action + 1 + msglen_action;
				}
				else
				{
					// Same rewrite as for the player: the wider length goes at the placeholder and
					// the action is serialized again after it, overwriting the shorter first copy.
					stream.Position = pos_action;
					ProtocolParser.WriteUInt32(stream, (uint)msglen_action);
					HeroStatsUpgradeAction.Serialize(stream, instance.Iaction);
				}
			}
		}
		
		public HeroStatsUpgradeAction action { get; set; }
		
		/// <summary>
		/// Returns the action itself, not a copy, so Serialize reads the current object.
		/// </summary>
		public IHeroStatsUpgradeAction Iaction
		{
			get
			{
				return this.action;
			}
		}
		public static C2S_UpgradeHero Deserialize(Stream stream)
		{
			C2S_UpgradeHero instance = new C2S_UpgradeHero();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static C2S_UpgradeHero DeserializeLengthDelimited(Stream stream)
		{
			C2S_UpgradeHero instance = new C2S_UpgradeHero();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static C2S_UpgradeHero DeserializeLength(Stream stream, int length)
		{
			C2S_UpgradeHero instance = new C2S_UpgradeHero();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		public static C2S_UpgradeHero Deserialize(byte[] buffer)
		{
			C2S_UpgradeHero instance = new C2S_UpgradeHero();
			using(var ms = new MemoryStream(buffer))
			Deserialize(ms, instance);
			return instance;
		}
		
		public static C2S_UpgradeHero Deserialize(byte[] buffer, C2S_UpgradeHero instance)
		{
			using(var ms = new MemoryStream(buffer))
			Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Each key byte is handled on its own until the stream ends, so unknown fields may appear
		/// before or after the action.
		/// </summary>
		public static C2S_UpgradeHero Deserialize(Stream stream, C2S_UpgradeHero instance)
		{
			while(true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
				break;
				switch (keyByte)
				{
					case 10:
					{
						// A second action record merges into the first instead of replacing it.
						if(instance.action == null)
							instance.action = HeroStatsUpgradeAction.DeserializeLengthDelimited(stream);
						else
							HeroStatsUpgradeAction.DeserializeLengthDelimited(stream, instance.action);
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
		
		public static C2S_UpgradeHero DeserializeLengthDelimited(Stream stream, C2S_UpgradeHero instance)
		{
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
					{
						if(instance.action == null)
							instance.action = HeroStatsUpgradeAction.DeserializeLengthDelimited(stream);
						else
							HeroStatsUpgradeAction.DeserializeLengthDelimited(stream, instance.action);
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
		
		public static C2S_UpgradeHero DeserializeLength(Stream stream, int length, C2S_UpgradeHero instance)
		{
			// The bounded loop stops once Position reaches limit, leaving any bytes after it for
			// the caller.
			long limit = stream.Position + length;
			while(stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
				throw new System.IO.EndOfStreamException();
				switch (keyByte)
				{
					case 10:
					{
						if(instance.action == null)
							instance.action = HeroStatsUpgradeAction.DeserializeLengthDelimited(stream);
						else
							HeroStatsUpgradeAction.DeserializeLengthDelimited(stream, instance.action);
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
