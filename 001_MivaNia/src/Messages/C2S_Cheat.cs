/*
 * Carries a client-to-server request with gold, lives, gems, hero, xp, soul counter, soul circle
 * and crown values, encoded in the protocol buffers wire format through ProtocolParser. Serialize
 * always writes every integer field, each as a one-byte key followed by a varint, and writes
 * hero_id and the soul counters only when they are present. The Deserialize overloads share one
 * key-byte loop and differ only in where reading stops: at end of stream, after a varint length
 * prefix, or after a length the caller gives. The other overloads create a fresh instance or wrap
 * a byte array in a MemoryStream, then delegate.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class C2S_Cheat : IC2S_Cheat
	{
		/// <summary>
		/// Each key byte below is the field number shifted left three bits plus the wire type, so
		/// gold (1, varint) is 8 and hero_id (5, length-delimited) is 42; this message has no field
		/// 2.
		/// </summary>
		public const int goldFieldID = 1;
		public const int livesFieldID = 3;
		public const int gemsFieldID = 4;
		public const int hero_idFieldID = 5;
		public const int xpFieldID = 6;
		public const int soul_countersFieldID = 7;
		public const int soul_circleFieldID = 8;
		public const int crown_areaFieldID = 9;
		public const int crown_dungeonFieldID = 10;

		public C2S_Cheat()
		{
		}

		/// <summary>
		/// gold to set
		/// </summary>
		public int gold { get; set; }

		/// <summary>
		/// lives to set
		/// </summary>
		public int lives { get; set; }

		/// <summary>
		/// gems to set
		/// </summary>
		public int gems { get; set; }

		/// <summary>
		/// hero id to update. default none
		/// </summary>
		public string hero_id { get; set; }

		/// <summary>
		/// hero xp to add. default none
		/// </summary>
		public int xp { get; set; }

		/// <summary>
		/// Deserialization appends one SoulCounter per field-7 entry; the Deserialize methods first
		/// create an empty list when this is null.
		/// </summary>
		public List<SoulCounter> soul_counters { get; set; }

		public IEnumerable<ISoulCounter> Isoul_counters
		{
  		  // Each call copies the list into a new array, so Serialize walks a snapshot; when the
  		  // list is null, no soul counter fields are written.
  		  get { return this.soul_counters == null ? null : this.soul_counters.ToArray(); }
		}

		/// <summary>
		/// level of soul circle. default none
		/// </summary>
		public int soul_circle { get; set; }

		/// <summary>
		/// set latest crown level for area
		/// </summary>
		public int crown_area { get; set; }

		/// <summary>
		/// set latest crown level for dungeon
		/// </summary>
		public int crown_dungeon { get; set; }

		public static void Serialize(Stream stream, IC2S_Cheat instance)
		{
			//Field
			stream.WriteByte(8);
			// A negative int cast to ulong takes ten varint bytes; reading casts it back, so -1
			// goes out as 0xFFFFFFFFFFFFFFFF and returns as -1.
			ProtocolParser.WriteUInt64(stream, (ulong)instance.gold);

			//Field
			stream.WriteByte(24);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.lives);

			//Field
			stream.WriteByte(32);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.gems);

			// When hero_id is null it is left out entirely, so a reader keeps whatever value its
			// instance already held.
			if(instance.hero_id != null)
			{
				//Field
				stream.WriteByte(42);
				ProtocolParser.WriteStringX(stream, instance.hero_id);
			}

			//Field
			stream.WriteByte(48);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.xp);

			if(instance.Isoul_counters != null)
			{
				// Each counter becomes its own repeated entry: key 58 (7 << 3 | 2), a length
				// prefix, then the counter's bytes.
				foreach(var counter in instance.Isoul_counters)
				{
					//Field
					stream.WriteByte(58);
					//Length placeholder
					var pos_soul_counters = stream.Position;
					// Reserves one byte for the length, which is enough for any body under 128
					// bytes because each varint byte carries seven bits.
					stream.WriteByte(0);
					SoulCounter.Serialize(stream, counter);
					var endPos = stream.Position;
					// This counts only the counter body, not the placeholder byte; for example, a
					// placeholder at 20 and an end at 31 give 31 - 20 - 1 = 10.
					var length = (uint)(endPos - pos_soul_counters - 1L);
					if(length < 128)
					{
						stream.Position = pos_soul_counters;
						// Patches the placeholder with the one-byte length, then moves back to the
						// end so the next field follows the body.
						stream.WriteByte((byte)length);
						stream.Position = endPos;
					}
					else
					{
						//Inserts length as Base 128 Varint in the placeholder (1 length byte, 4 data bytes)
						stream.Position = pos_soul_counters;
						// At 128 bytes or more the length needs several varint bytes, so the code
						// rewinds to the placeholder, writes the full varint there, and then
						// writes the counter's body again right after it.
						ProtocolParser.WriteUInt32(stream, length);
						SoulCounter.Serialize(stream, counter);
					}
				}
			}

			//Field
			stream.WriteByte(64);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.soul_circle);

			//Field
			stream.WriteByte(72);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.crown_area);

			//Field
			stream.WriteByte(80);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.crown_dungeon);

		}
		
		/// <summary>
		/// Read an object from the stream
		/// </summary>
		public static C2S_Cheat Deserialize(Stream stream)
		{
			var instance = new C2S_Cheat();
			Deserialize(stream, instance);
			return instance;
		}

		/// <summary>
		/// Read an object, length delimited, from the stream
		/// </summary>
		public static C2S_Cheat DeserializeLengthDelimited(Stream stream)
		{
			var instance = new C2S_Cheat();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		/// <summary>
		/// Read an object, with known length, from the stream
		/// </summary>
		public static C2S_Cheat DeserializeLength(Stream stream, int length)
		{
			var instance = new C2S_Cheat();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static C2S_Cheat Deserialize(byte[] buffer)
		{
			var instance = new C2S_Cheat();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static C2S_Cheat Deserialize(byte[] buffer, C2S_Cheat instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Takes the whole remainder of the stream as this message. Fields present in the stream
		/// overwrite values already on the instance, absent fields keep their values, and soul
		/// counters are appended to the existing list.
		/// </summary>
		public static C2S_Cheat Deserialize(Stream stream, C2S_Cheat instance)
		{
			if(instance.soul_counters == null)
				instance.soul_counters = new List<SoulCounter>();
			while (true)
			{
				var keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				// Every known key fits in one byte because all field numbers here are below 16;
				// any other key falls to the default case.
				switch (keyByte)
				{
					case 8:
						instance.gold = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.lives = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.gems = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 42:
						instance.hero_id = ProtocolParser.ReadString(stream);
						continue;
					case 48:
						instance.xp = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 58:
						// Each field-7 entry has its own length prefix, so the nested reader
						// consumes exactly one counter.
						instance.soul_counters.Add(SoulCounter.DeserializeLengthDelimited(stream));
						continue;
					case 64:
						instance.soul_circle = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 72:
						instance.crown_area = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 80:
						instance.crown_dungeon = (int)ProtocolParser.ReadUInt64(stream);
						continue;
				  default:
						// ReadKey decodes the full key from the byte already read. Field number 0
						// is never valid in the format and means the stream is misaligned;
						// otherwise SkipKey moves past the value according to its wire type.
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if (key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			
			return instance;
		}

		public static C2S_Cheat DeserializeLengthDelimited(Stream stream, C2S_Cheat instance)
		{
			if(instance.soul_counters == null)
				instance.soul_counters = new List<SoulCounter>();
			// The limit is absolute; for example, a prefix of 12 that leaves Position at 5 gives a
			// limit of 17.
			long length = ProtocolParser.ReadUInt32(stream);
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				var keyByte = stream.ReadByte();
				// Hitting end of stream inside the limit means the prefix promised more bytes than
				// exist, so the method throws rather than return a partial message.
				if (keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
				switch (keyByte)
				{
					case 8:
						instance.gold = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.lives = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.gems = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 42:
						instance.hero_id = ProtocolParser.ReadString(stream);
						continue;
					case 48:
						instance.xp = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 58:
						instance.soul_counters.Add(SoulCounter.DeserializeLengthDelimited(stream));
						continue;
					case 64:
						instance.soul_circle = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 72:
						instance.crown_area = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 80:
						instance.crown_dungeon = (int)ProtocolParser.ReadUInt64(stream);
						continue;
				  default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if (key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}

			// If a field starts before the limit but its value runs past it, Position ends beyond
			// the limit, and that case is rejected.
			if(stream.Position != limit)
			    throw new global::System.InvalidOperationException("Read past max limit");
			
			return instance;
		}

		public static C2S_Cheat DeserializeLength(Stream stream, int length, C2S_Cheat instance)
		{
			if(instance.soul_counters == null)
				instance.soul_counters = new List<SoulCounter>();
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				var keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
				switch (keyByte)
				{
					case 8:
						instance.gold = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.lives = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.gems = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 42:
						instance.hero_id = ProtocolParser.ReadString(stream);
						continue;
					case 48:
						instance.xp = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 58:
						instance.soul_counters.Add(SoulCounter.DeserializeLengthDelimited(stream));
						continue;
					case 64:
						instance.soul_circle = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 72:
						instance.crown_area = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 80:
						instance.crown_dungeon = (int)ProtocolParser.ReadUInt64(stream);
						continue;
				  default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if (key.Field == 0)
							throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}

			// The same guard applies to the caller-supplied length.
			if(stream.Position != limit)
			    throw new global::System.InvalidOperationException("Read past max limit");
			
			return instance;
		}
	}

}
