/*
 * Reads and writes a message with one optional nested PlayerData, stored as field 1 with a varint
 * length prefix in protocol buffer wire format. Serialize writes tag 10 only when Iplayer is set,
 * then the player's bytes, with the length filled in afterwards. The Deserialize overloads read
 * the player whenever field 1 appears, and skip unknown fields through ProtocolParser. Reading
 * either runs to the end of the stream or stops at a byte limit.
 */
using System;
using System.IO;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class S2C_UnitySocialAuth: IS2C_UnitySocialAuth
	{
		
		public S2C_UnitySocialAuth()
		{
		}
		
		/// <summary>
		/// Serialize an instance of S2C_UnitySocialAuth into the supplied stream.
		/// </summary>
		/// <param name="stream">Stream to serialize to.</param>
		/// <param name="instance">Instance to be serialized.</param>
		public static void Serialize(System.IO.Stream stream, IS2C_UnitySocialAuth instance)
		{
			// With no player, the message is empty and a reader leaves player null.
			if(instance.Iplayer != null)
			{
				// 10 is field 1 with the length-delimited wire type.
				stream.WriteByte(10);
				var pos = stream.Position;
				// A one-byte length placeholder; the stream must be seekable, because Position is
				// moved back to it.
				stream.WriteByte(0);
				PlayerData.Serialize(stream, instance.Iplayer);
				var newPos = stream.Position;
				// The size excludes the placeholder: placeholder at 3 and end at 54 gives 50.
				var size = (uint)(newPos - pos - 1);
				// Sizes below 128 fit in one varint byte, so only the placeholder is overwritten.
				if(size < 128)
				{
					stream.Position = pos;
					stream.WriteByte((byte)size);
					stream.Position = newPos;
				}
				else
				{
					// A size of 128 or more needs a longer varint, so the prefix is written at pos
					// and the player is serialized again after it, over the first copy.
					stream.Position = pos;
					SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, size);
					PlayerData.Serialize(stream, instance.Iplayer);
				}
			}
		}
		
		public const int playerFieldID = 1;

		public PlayerData player { get; set; }
		
		
		public IPlayerData Iplayer
		{
			// Returns the same object as player, not a copy.
			get { return player; }
		}

		#region Static serializer methods

		public static S2C_UnitySocialAuth Deserialize(System.IO.Stream stream)
		{
			var instance = new S2C_UnitySocialAuth();
			Deserialize(stream, instance);
			return instance;
		}

		public static S2C_UnitySocialAuth DeserializeLengthDelimited(System.IO.Stream stream)
		{
			var instance = new S2C_UnitySocialAuth();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static S2C_UnitySocialAuth DeserializeLength(System.IO.Stream stream, int length)
		{
			var instance = new S2C_UnitySocialAuth();
			DeserializeLength(stream, length, instance);
			return instance;
		}


		public static S2C_UnitySocialAuth Deserialize(byte[] buffer)
		{
			var instance = new S2C_UnitySocialAuth();
			using(var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_UnitySocialAuth Deserialize(byte[] buffer, S2C_UnitySocialAuth instance)
		{
			using(var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}


		public static S2C_UnitySocialAuth Deserialize(System.IO.Stream stream, S2C_UnitySocialAuth instance)
		{
			while(true)
			{
				int field = stream.ReadByte();
				switch(field)
				{
					case -1: // end of stream
						return instance;
					case 10:
					{
						// A first occurrence creates the player; a later field 1 record is read
						// into the existing object through the two-argument overload instead of
						// replacing it.
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
						continue;
					}
					default:
						{
							// Any other key is decoded here, and a field number of 0 means the
							// data is malformed.
							var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)field, stream);

							if(key.Field == 0)
								throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

							global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
							continue;
						}
				}
			}
		}

		public static S2C_UnitySocialAuth DeserializeLengthDelimited(System.IO.Stream stream, S2C_UnitySocialAuth instance)
		{
			long length = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			return DeserializeLength(stream, (int)length, instance);
		}

		public static S2C_UnitySocialAuth DeserializeLength(System.IO.Stream stream, int length, S2C_UnitySocialAuth instance)
		{
			// The boundary is absolute: the current position plus the declared length.
			long endPosition = stream.Position + length;
			while(true)
			{
				if(stream.Position >= endPosition)
				{
					// The read has to end exactly on the boundary; going past it means a nested
					// length was wrong.
					if(stream.Position == endPosition)
						break;
					else
						throw new System.InvalidOperationException("Read past max limit");
				}
				int field = stream.ReadByte();
				switch(field)
				{
					case -1: // end of stream
						// Bytes running out before the boundary means the message is truncated.
						throw new System.IO.EndOfStreamException();
					case 10:
					{
						if(instance.player == null)
							instance.player = PlayerData.DeserializeLengthDelimited(stream);
						else
							PlayerData.DeserializeLengthDelimited(stream, instance.player);
						continue;
					}
					default:
						{
							var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)field, stream);

							if(key.Field == 0)
								throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");

							global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
							continue;
						}
				}
			}

			return instance;
		}
		#endregion
	}
	
}
