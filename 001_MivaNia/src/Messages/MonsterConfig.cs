/*
 * Converts a monster definition to and from the Protocol Buffers wire format: stats, enum
 * settings, optional weapon, spell and spawn strings, two nested messages and a two-integer size.
 * Serialize writes every field in field-number order, using hand-built key bytes. The three
 * Deserialize cores share one decoding loop and differ only in where they stop: at the end of the
 * stream, at a length prefix read from the stream, or at a byte count the caller gives. The other
 * overloads only create an instance or wrap a buffer and forward to those cores. The nested
 * messages are read through their own length-delimited readers.
 */
using System;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
	[global::System.Serializable]
	public class MonsterConfig : IMonsterConfig
	{
		/// <summary>
		/// Leaves every property at its type default; the walk, pacifist and room enum defaults are
		/// applied only by the Deserialize methods.
		/// </summary>
		public MonsterConfig()
		{
		}
		
		/// <summary>
		/// Each key byte is the field number shifted left three bits plus the wire type, so 16 is
		/// field 2 as a varint (2&lt;&lt;3|0) and 114 is field 14 as a length-delimited string
		/// (14&lt;&lt;3|2). Integer and enum fields are written even when zero, while strings and
		/// nested messages are written only when not null. The stream must be seekable, because the
		/// lengths of nested messages are patched in afterwards.
		/// </summary>
		public static void Serialize(global::System.IO.Stream stream, IMonsterConfig instance)
		{
			// id is the only field checked, and the throw happens before any byte is written, so
			// the stream is left untouched.
			if(instance.id == null)
				throw new global::System.ArgumentNullException("id", "Required by proto specification.");
			
			
			stream.WriteByte(10);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.id);
			{
				stream.WriteByte(16);
				// A negative int cast to ulong becomes a huge value and takes ten varint bytes;
				// for example, -1 becomes 0xFFFFFFFFFFFFFFFF.
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.mlevel);
				
				
				stream.WriteByte(24);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.strength);
				stream.WriteByte(32);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.agility);
				stream.WriteByte(40);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.brains);
				stream.WriteByte(48);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.armor);
				stream.WriteByte(56);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.hp);
				stream.WriteByte(64);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.movement);
				stream.WriteByte(72);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.temperament);
				stream.WriteByte(80);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.roam);
				stream.WriteByte(88);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.focus);
				stream.WriteByte(96);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.speed);
				stream.WriteByte(104);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.courage);
				// Only null omits a string field; an empty string is still written with a zero
				// length.
				if(instance.weapon1 != null)
				{
					stream.WriteByte(114);
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.weapon1);
				}
				if(instance.weapon2 != null)
				{
					stream.WriteByte(122);
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.weapon2);
				}
				if(instance.spell != null)
				{
					// Field numbers from 16 up need a two-byte varint key. Field 16
					// length-delimited is 16<<3|2 = 130, which encodes as 0x82 (the low seven
					// bits, 2, with the continuation bit set) followed by 0x01.
					stream.WriteByte(128 + 2);
					stream.WriteByte(1);
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.spell);
				}
				if(instance.gentype != null)
				{
					stream.WriteByte(128 + 10);
					stream.WriteByte(1);
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.gentype);
				}
				// Field 18 as a varint is 18<<3 = 144, whose low seven bits are 16; with the
				// continuation bit set that gives 0x90, followed by 0x01.
				stream.WriteByte(144);
				stream.WriteByte(1);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.genfrequency);
				stream.WriteByte(152);
				stream.WriteByte(1);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.genmax);
				if(instance.Iplayer_info != null)
				{
					stream.WriteByte(128 + 34);
					stream.WriteByte(1);
					// Reserves one byte for the length, serializes the nested message after it,
					// then measures its size; for example, pos 20 and endPos 51 give newSize 30.
					var pos = stream.Position; stream.WriteByte(0); global::MivaNia.Messages.PublicPlayerInfo.Serialize(stream, instance.Iplayer_info); var endPos = stream.Position; var newSize = endPos - pos - 1;
					// A length under 128 fits in the single reserved byte, so only that byte is
					// overwritten and the position is moved back to the end.
					if(newSize < 128)
					{
						stream.Position = pos;
						stream.WriteByte((byte)newSize);
						stream.Position = endPos;
					}
					else
					{
						// A longer length needs more varint bytes than were reserved, so the
						// length is rewritten from pos and the whole nested message is serialized
						// again after it, overwriting the first copy. For example, a size of 300
						// takes two bytes, 0xAC 0x02.
						stream.Position = pos;
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)newSize);
						global::MivaNia.Messages.PublicPlayerInfo.Serialize(stream, instance.Iplayer_info);
					}
				}
				if(instance.Itombstone != null)
				{
					stream.WriteByte(128 + 42);
					stream.WriteByte(1);
					// Same reserve-and-patch scheme as player_info, here for the tombstone
					// message.
					var pos = stream.Position; stream.WriteByte(0); global::MivaNia.Messages.TombstoneData.Serialize(stream, instance.Itombstone); var endPos = stream.Position; var newSize = endPos - pos - 1;
					if(newSize < 128)
					{
						stream.Position = pos;
						stream.WriteByte((byte)newSize);
						stream.Position = endPos;
					}
					else
					{
						stream.Position = pos;
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)newSize);
						global::MivaNia.Messages.TombstoneData.Serialize(stream, instance.Itombstone);
					}
				}
				// Fields 22 and 23 as varints: 22<<3 = 176 encodes as 0xB0 0x01, and 23<<3 = 184
				// encodes as 0xB8 0x01.
				stream.WriteByte(128 + 48);
				stream.WriteByte(1);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.size_x);
				stream.WriteByte(128 + 56);
				stream.WriteByte(1);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.size_y);
				
			}
		}
		/// <summary>
		/// During decoding, only fields 16 to 23 are matched through these constants. Serialize and
		/// the single-byte key cases use hard-coded key bytes, so changing a constant changes only
		/// one side of the format.
		/// </summary>
		public const int idFieldID = 1;
		public string id { get; set; }
		public const int mlevelFieldID = 2;
		public int mlevel { get; set; }
		public const int strengthFieldID = 3;
		public int strength { get; set; }
		public const int agilityFieldID = 4;
		public int agility { get; set; }
		public const int brainsFieldID = 5;
		public int brains { get; set; }
		public const int armorFieldID = 6;
		public int armor { get; set; }
		public const int hpFieldID = 7;
		public int hp { get; set; }
		public const int movementFieldID = 8;
		public MovementType movement { get; set; }
		public const int temperamentFieldID = 9;
		public Temperament temperament { get; set; }
		public const int roamFieldID = 10;
		public MonsterRoamType roam { get; set; }
		public const int focusFieldID = 11;
		public int focus { get; set; }
		public const int speedFieldID = 12;
		public int speed { get; set; }
		public const int courageFieldID = 13;
		public int courage { get; set; }
		public const int weapon1FieldID = 14;
		public string weapon1 { get; set; }
		public const int weapon2FieldID = 15;
		public string weapon2 { get; set; }
		public const int spellFieldID = 16;
		public string spell { get; set; }
		public const int gentypeFieldID = 17;
		public string gentype { get; set; }
		public const int genfrequencyFieldID = 18;
		public int genfrequency { get; set; }
		public const int genmaxFieldID = 19;
		public int genmax { get; set; }
		public const int player_infoFieldID = 20;
		public PublicPlayerInfo player_info { get; set; }
		/// <summary>
		/// Exposes player_info through its interface type so that Serialize, which takes an
		/// IMonsterConfig, can reach it; it returns the same object, or null.
		/// </summary>
		public global::MivaNia.Messages.IPublicPlayerInfo Iplayer_info
		{
			get { return player_info; }
		}
		
		public const int tombstoneFieldID = 21;
		public TombstoneData tombstone { get; set; }
		public global::MivaNia.Messages.ITombstoneData Itombstone
		{
			get { return tombstone; }
		}
		
		public const int size_xFieldID = 22;
		public int size_x { get; set; }
		public const int size_yFieldID = 23;
		public int size_y { get; set; }
	
		/// <summary>
		/// Reads until the stream ends, so the stream must hold this one message and nothing after
		/// it.
		/// </summary>
		public static MonsterConfig Deserialize(global::System.IO.Stream stream)
		{
			var instance = new MonsterConfig();
			Deserialize(stream, instance);
			return instance;
		}
		
		/// <summary>
		/// Expects a varint byte-length prefix in front of the message body.
		/// </summary>
		public static MonsterConfig DeserializeLengthDelimited(Stream stream)
		{
			MonsterConfig instance = new MonsterConfig();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		/// <summary>
		/// length is the number of body bytes to decode, starting at the current stream position.
		/// </summary>
		public static MonsterConfig DeserializeLength(Stream stream, int length)
		{
			MonsterConfig instance = new MonsterConfig();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		
		public static MonsterConfig Deserialize(byte[] buffer)
		{
			var instance = new MonsterConfig();
			// The buffer must hold exactly one message, because this reads until the MemoryStream
			// runs out.
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Decodes into an existing instance. Fields missing from the buffer keep their previous
		/// values, except the three enum fields, which are reset first.
		/// </summary>
		public static MonsterConfig Deserialize(byte[] buffer, MonsterConfig instance)
		{
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		public static MonsterConfig Deserialize(Stream stream, MonsterConfig instance)
		{
			// The enums are set before reading, so a message that omits them yields walk, pacifist
			// and room rather than whatever the instance held.
			instance.movement = MovementType.walk;
			instance.temperament = Temperament.pacifist;
			instance.roam = MonsterRoamType.room;
			while (true)
			{
				// A -1 here, before a key, is the normal end of the message.
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				
				// Keys for fields 1 to 15 with their expected wire type fit in one byte and are
				// matched directly. Any other byte falls to default, where the full key is
				// decoded. That includes the first byte of a two-byte key and a known field with a
				// different wire type, such as 18 for field 2 length-delimited.
				switch(keyByte)
				{
					case 10:
						instance.id = ProtocolParser.ReadString(stream);
						continue;
					case 16:
						// In an unchecked context the cast keeps the low 32 bits, so -1 written as
						// 0xFFFFFFFFFFFFFFFF reads back as -1.
						instance.mlevel = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.strength = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.agility = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 40:
						instance.brains = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 48:
						instance.armor = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 56:
						instance.hp = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 64:
						// Enum values are cast without a range check, so a number outside the enum
						// is stored as is.
						instance.movement = (MovementType)ProtocolParser.ReadUInt64(stream);
						continue;
					case 72:
						instance.temperament = (Temperament)ProtocolParser.ReadUInt64(stream);
						continue;
					case 80:
						instance.roam = (MonsterRoamType)ProtocolParser.ReadUInt64(stream);
						continue;
					case 88:
						instance.focus = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 96:
						instance.speed = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 104:
						instance.courage = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 114:
						instance.weapon1 = ProtocolParser.ReadString(stream);
						continue;
					case 122:
						instance.weapon2 = ProtocolParser.ReadString(stream);
						continue;
					default:
						// ReadKey combines this first byte with any following varint bytes; for
						// example, 0x82 0x01 yields field 16 with wire type length-delimited.
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch (key.Field)
						{
							// No valid key has field number 0, so reading one means the stream is
							// misaligned or corrupt.
							case 0: throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
							case spellFieldID:
							{
								// A known field that arrives with an unexpected wire type is
								// skipped rather than misread.
								if(key.WireType != Wire.LengthDelimited)
									goto default;
								instance.spell = ProtocolParser.ReadString(stream);
								continue;
							}
							case gentypeFieldID:
							{
								if(key.WireType != Wire.LengthDelimited)
									goto default;
								instance.gentype = ProtocolParser.ReadString(stream);
								continue;
							}
							case genfrequencyFieldID:
							{
								if(key.WireType != Wire.Varint)
									goto default;
								instance.genfrequency = (int)ProtocolParser.ReadUInt64(stream);
								continue;
							}
							case genmaxFieldID:
							{
								if(key.WireType != Wire.Varint)
									goto default;
								instance.genmax = (int)ProtocolParser.ReadUInt64(stream);
								continue;
							}
							case player_infoFieldID:
							{
								
								if(key.WireType != Wire.LengthDelimited)
									goto default;
								// When the instance already has a nested object, the data is
								// decoded into that object, so its fields that are absent from
								// this occurrence keep their values.
								if (instance.player_info == null)
									instance.player_info = global::MivaNia.Messages.PublicPlayerInfo.DeserializeLengthDelimited(stream);
								else
									global::MivaNia.Messages.PublicPlayerInfo.DeserializeLengthDelimited(stream, instance.player_info);
								continue;
							}
							case tombstoneFieldID:
							{
								
								if(key.WireType != Wire.LengthDelimited)
									goto default;
								if (instance.tombstone == null)
									instance.tombstone = global::MivaNia.Messages.TombstoneData.DeserializeLengthDelimited(stream);
								else
									global::MivaNia.Messages.TombstoneData.DeserializeLengthDelimited(stream, instance.tombstone);
								continue;
							}
							case size_xFieldID:
							{
								if(key.WireType != Wire.Varint)
									goto default;
								instance.size_x = (int)ProtocolParser.ReadUInt64(stream);
								continue;
							}
							case size_yFieldID:
							{
								if(key.WireType != Wire.Varint)
									goto default;
								instance.size_y = (int)ProtocolParser.ReadUInt64(stream);
								continue;
							}
						
							
							default:
								// Skipping uses the wire type to step over the value, so data
								// carrying extra fields still decodes.
								ProtocolParser.SkipKey(stream, key);
								continue;
						}
				}
			}			
				
			return instance;
		}
		
		/// <summary>
		/// Enum defaults are set first, as in Deserialize; then the body is decoded up to the
		/// length given by the varint prefix.
		/// </summary>
		public static MonsterConfig DeserializeLengthDelimited(Stream stream, MonsterConfig instance)
		{
			instance.movement = MovementType.walk;
			instance.temperament = Temperament.pacifist;
			instance.roam = MonsterRoamType.room;
			// The length is made absolute: a length of 5, read when the stream is at position 10,
			// gives an end position of 15.
			long length = ProtocolParser.ReadUInt32(stream);
			length += stream.Position;
			while (stream.Position < length)
			{
				int keyByte = stream.ReadByte();
				// Inside a bounded message, reaching the end of the stream before the limit is an
				// error, unlike in the unbounded Deserialize.
				if (keyByte < 0)
					throw new System.IO.EndOfStreamException();
				
				switch(keyByte)
				{
					case 10:
						instance.id = ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.mlevel = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.strength = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.agility = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 40:
						instance.brains = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 48:
						instance.armor = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 56:
						instance.hp = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 64:
						instance.movement = (MovementType)ProtocolParser.ReadUInt64(stream);
						continue;
					case 72:
						instance.temperament = (Temperament)ProtocolParser.ReadUInt64(stream);
						continue;
					case 80:
						instance.roam = (MonsterRoamType)ProtocolParser.ReadUInt64(stream);
						continue;
					case 88:
						instance.focus = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 96:
						instance.speed = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 104:
						instance.courage = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 114:
						instance.weapon1 = ProtocolParser.ReadString(stream);
						continue;
					case 122:
						instance.weapon2 = ProtocolParser.ReadString(stream);
						continue;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch (key.Field)
						{
							case 0: throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
							case spellFieldID:
							{
								if(key.WireType != Wire.LengthDelimited)
									goto default;
								instance.spell = ProtocolParser.ReadString(stream);
								continue;
							}
							case gentypeFieldID:
							{
								if(key.WireType != Wire.LengthDelimited)
									goto default;
								instance.gentype = ProtocolParser.ReadString(stream);
								continue;
							}
							case genfrequencyFieldID:
							{
								if(key.WireType != Wire.Varint)
									goto default;
								instance.genfrequency = (int)ProtocolParser.ReadUInt64(stream);
								continue;
							}
							case genmaxFieldID:
							{
								if(key.WireType != Wire.Varint)
									goto default;
								instance.genmax = (int)ProtocolParser.ReadUInt64(stream);
								continue;
							}
							case player_infoFieldID:
							{
								
								if(key.WireType != Wire.LengthDelimited)
									goto default;
								if (instance.player_info == null)
									instance.player_info = global::MivaNia.Messages.PublicPlayerInfo.DeserializeLengthDelimited(stream);
								else
									global::MivaNia.Messages.PublicPlayerInfo.DeserializeLengthDelimited(stream, instance.player_info);
								continue;
							}
							case tombstoneFieldID:
							{
								
								if(key.WireType != Wire.LengthDelimited)
									goto default;
								if (instance.tombstone == null)
									instance.tombstone = global::MivaNia.Messages.TombstoneData.DeserializeLengthDelimited(stream);
								else
									global::MivaNia.Messages.TombstoneData.DeserializeLengthDelimited(stream, instance.tombstone);
								continue;
							}
							case size_xFieldID:
							{
								if(key.WireType != Wire.Varint)
									goto default;
								instance.size_x = (int)ProtocolParser.ReadUInt64(stream);
								continue;
							}
							case size_yFieldID:
							{
								if(key.WireType != Wire.Varint)
									goto default;
								instance.size_y = (int)ProtocolParser.ReadUInt64(stream);
								continue;
							}
						
							
							default:
								ProtocolParser.SkipKey(stream, key);
								continue;
						}
				}
			}
			
			// Finishing beyond the end means the last field ran past the declared length, for
			// example a three-byte string starting one byte before the limit.
			if (stream.Position != length)
				throw new global::System.InvalidOperationException("Read past max limit");
			return instance;
		}
		
		/// <summary>
		/// Same decoding as DeserializeLengthDelimited, but the byte count comes from the caller
		/// instead of a prefix in the stream.
		/// </summary>
		public static MonsterConfig DeserializeLength(Stream stream, int length, MonsterConfig instance)
		{
			instance.movement = MovementType.walk;
			instance.temperament = Temperament.pacifist;
			instance.roam = MonsterRoamType.room;
			// limit is an absolute position: at position 40 with a length of 12, decoding stops at
			// 52.
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if (keyByte < 0)
					throw new System.IO.EndOfStreamException();
				
				switch(keyByte)
				{
					case 10:
						instance.id = ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.mlevel = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.strength = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.agility = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 40:
						instance.brains = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 48:
						instance.armor = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 56:
						instance.hp = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 64:
						instance.movement = (MovementType)ProtocolParser.ReadUInt64(stream);
						continue;
					case 72:
						instance.temperament = (Temperament)ProtocolParser.ReadUInt64(stream);
						continue;
					case 80:
						instance.roam = (MonsterRoamType)ProtocolParser.ReadUInt64(stream);
						continue;
					case 88:
						instance.focus = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 96:
						instance.speed = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 104:
						instance.courage = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 114:
						instance.weapon1 = ProtocolParser.ReadString(stream);
						continue;
					case 122:
						instance.weapon2 = ProtocolParser.ReadString(stream);
						continue;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch (key.Field)
						{
							case 0: throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
							case spellFieldID:
							{
								if(key.WireType != Wire.LengthDelimited)
									goto default;
								instance.spell = ProtocolParser.ReadString(stream);
								continue;
							}
							case gentypeFieldID:
							{
								if(key.WireType != Wire.LengthDelimited)
									goto default;
								instance.gentype = ProtocolParser.ReadString(stream);
								continue;
							}
							case genfrequencyFieldID:
							{
								if(key.WireType != Wire.Varint)
									goto default;
								instance.genfrequency = (int)ProtocolParser.ReadUInt64(stream);
								continue;
							}
							case genmaxFieldID:
							{
								if(key.WireType != Wire.Varint)
									goto default;
								instance.genmax = (int)ProtocolParser.ReadUInt64(stream);
								continue;
							}
							case player_infoFieldID:
							{
								
								if(key.WireType != Wire.LengthDelimited)
									goto default;
								if (instance.player_info == null)
									instance.player_info = global::MivaNia.Messages.PublicPlayerInfo.DeserializeLengthDelimited(stream);
								else
									global::MivaNia.Messages.PublicPlayerInfo.DeserializeLengthDelimited(stream, instance.player_info);
								continue;
							}
							case tombstoneFieldID:
							{
								
								if(key.WireType != Wire.LengthDelimited)
									goto default;
								if (instance.tombstone == null)
									instance.tombstone = global::MivaNia.Messages.TombstoneData.DeserializeLengthDelimited(stream);
								else
									global::MivaNia.Messages.TombstoneData.DeserializeLengthDelimited(stream, instance.tombstone);
								continue;
							}
							case size_xFieldID:
							{
								if(key.WireType != Wire.Varint)
									goto default;
								instance.size_x = (int)ProtocolParser.ReadUInt64(stream);
								continue;
							}
							case size_yFieldID:
							{
								if(key.WireType != Wire.Varint)
									goto default;
								instance.size_y = (int)ProtocolParser.ReadUInt64(stream);
								continue;
							}
						
							
							default:
								ProtocolParser.SkipKey(stream, key);
								continue;
						}
				}
			}
			
			// As in the length-delimited reader, a field that crossed the limit leaves the
			// position past it and is rejected here.
			if (stream.Position != limit)
				throw new global::System.InvalidOperationException("Read past max limit");
			return instance;
		}
	}
	
}
