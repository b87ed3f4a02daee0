using System.Collections.Generic;
using System.IO;
using SilentOrbit.ProtocolBuffers;
namespace MivaNia.Messages{


/// <summary>
/// Holds two integers and converts them to and from the protocol buffer wire format; the static
/// methods read into a fresh instance or merge into one supplied by the caller.
/// </summary>
[System.Serializable()]
public class WorldMapCrownRequirement : IWorldMapCrownRequirement
{
	/// <summary>
	/// A key byte is the field number shifted left three bits, with the wire type in the low bits:
	/// 1&lt;&lt;3|0 = 8 and 2&lt;&lt;3|0 = 16. These match the literal bytes in Serialize and the
	/// case labels in each reader, so a changed field number must be changed in all of them.
	/// </summary>
	public const int before_dungeonFieldID = 1;
	public const int crownsFieldID = 2;

	public WorldMapCrownRequirement()
	{
	}
	#region Implement interface IWorldMapCrownRequirement
	int _before_dungeon;
	public int before_dungeon {
		get { return _before_dungeon; }
		set { _before_dungeon = value; }
	}
	int _crowns;
	public int crowns {
		get { return _crowns; }
		set { _crowns = value; }
	}
	#endregion

	/// <summary>
	/// Both fields are written even when zero, so they are always present on the wire. The int is
	/// sign-extended into a ulong: crowns = 5 becomes the single byte 0x05, but -1 becomes
	/// 0xFFFFFFFFFFFFFFFF, a ten-byte varint, which the (int) cast on read truncates back to -1.
	/// </summary>
	public static void Serialize(Stream stream, IWorldMapCrownRequirement instance)
	{
		//before_dungeon
		stream.WriteByte(8);
		ProtocolParser.WriteUInt64(stream, (ulong)instance.before_dungeon);
		//crowns
		stream.WriteByte(16);
		ProtocolParser.WriteUInt64(stream, (ulong)instance.crowns);
	}

	/// <summary>
	/// Each allocating overload creates a new instance and hands it to the merge overload with the
	/// same framing.
	/// </summary>
	public static WorldMapCrownRequirement Deserialize(Stream stream)
	{
		var instance = new WorldMapCrownRequirement();
		Deserialize(stream, instance);
		return instance;
	}

	public static WorldMapCrownRequirement DeserializeLengthDelimited(Stream stream)
	{
		var instance = new WorldMapCrownRequirement();
		DeserializeLengthDelimited(stream, instance);
		return instance;
	}

	public static WorldMapCrownRequirement DeserializeLength(Stream stream, int length)
	{
		var instance = new WorldMapCrownRequirement();
		DeserializeLength(stream, length, instance);
		return instance;
	}

	/// <summary>
	/// The whole buffer is taken as one message with no length prefix, read through a MemoryStream
	/// that is disposed afterwards.
	/// </summary>
	public static WorldMapCrownRequirement Deserialize(byte[] buffer)
	{
		var instance = new WorldMapCrownRequirement();
		using (var ms = new MemoryStream(buffer))
			Deserialize(ms, instance);
		return instance;
	}

	public static WorldMapCrownRequirement Deserialize(byte[] buffer, WorldMapCrownRequirement instance)
	{
		using (var ms = new MemoryStream(buffer))
			Deserialize(ms, instance);
		return instance;
	}

	/// <summary>
	/// Reads until the stream ends, so the stream must hold exactly this message with no prefix and
	/// no trailing data. Fields missing from the input keep the instance's current values, and if a
	/// field appears twice the later value wins.
	/// </summary>
	public static WorldMapCrownRequirement Deserialize(Stream stream, WorldMapCrownRequirement instance)
	{
		while (true)
		{
			// Here, running out of bytes is the normal end of the message; the bounded readers
			// below treat it as an error instead.
			int keyByte = stream.ReadByte();
			if (keyByte == -1)
				break;
			switch (keyByte)
			{
				default:
					// Any byte that is not a known key is treated as an unknown field, or as the
					// first byte of a multi-byte key. ReadKey reads the rest of the key, and
					// SkipKey consumes the value according to its wire type, so the next field
					// still starts in the right place. Field 0 is never valid, so it shows the
					// reader has lost its alignment.
					Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
					if (key.Field == 0)
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					ProtocolParser.SkipKey(stream, key);
					continue;
				case 8:
					// The value is read as an unsigned 64-bit varint and cast to int, which keeps
					// only the low 32 bits; values outside the int range wrap around.
					instance.before_dungeon = (int)ProtocolParser.ReadUInt64(stream);
					continue;
				case 16:
					instance.crowns = (int)ProtocolParser.ReadUInt64(stream);
					continue;
			}
		}

		return instance;
	}

	/// <summary>
	/// First reads a varint length prefix, then parses fields until the position reaches start plus
	/// length. The stream must support Position.
	/// </summary>
	public static WorldMapCrownRequirement DeserializeLengthDelimited(Stream stream, WorldMapCrownRequirement instance)
	{
		long length = ProtocolParser.ReadUInt32(stream);
		long limit = stream.Position + length;
		while (true)
		{
			// Stopping exactly at the limit means the message is complete. Going past it means the
			// last value crossed the boundary. For example, with prefix 3 and bytes 08 05 10 96
			// 01, reading crowns ends at offset 5, which is beyond 3, so the method throws.
			if (stream.Position >= limit)
				if (stream.Position == limit)
					break;
				else
					throw new System.InvalidOperationException("Read past max limit");
			int keyByte = stream.ReadByte();
			// Reaching the end of the stream before the limit means the message is truncated, so
			// the method throws instead of returning a partly filled instance.
			if (keyByte == -1)
				throw new System.IO.EndOfStreamException();
			switch (keyByte)
			{
				default:
					Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
					if (key.Field == 0)
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					ProtocolParser.SkipKey(stream, key);
					continue;
				case 8:
					instance.before_dungeon = (int)ProtocolParser.ReadUInt64(stream);
					continue;
				case 16:
					instance.crowns = (int)ProtocolParser.ReadUInt64(stream);
					continue;
			}
		}

		return instance;
	}

	/// <summary>
	/// Same bounded loop, but the caller supplies the length, so no prefix is read from the stream.
	/// </summary>
	public static WorldMapCrownRequirement DeserializeLength(Stream stream, int length, WorldMapCrownRequirement instance)
	{
		long limit = stream.Position + length;
		while (true)
		{
			if (stream.Position >= limit)
				if (stream.Position == limit)
					break;
				else
					throw new System.InvalidOperationException("Read past max limit");
			int keyByte = stream.ReadByte();
			if (keyByte == -1)
				throw new System.IO.EndOfStreamException();
			switch (keyByte)
			{
				default:
					Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
					if (key.Field == 0)
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					ProtocolParser.SkipKey(stream, key);
					continue;
				case 8:
					instance.before_dungeon = (int)ProtocolParser.ReadUInt64(stream);
					continue;
				case 16:
					instance.crowns = (int)ProtocolParser.ReadUInt64(stream);
					continue;
			}
		}

		return instance;
	}

}

/// <summary>
/// Carries an optional nested location message and a repeated list of entries, both embedded with
/// wire type 2 (length-delimited).
/// </summary>
[System.Serializable()]
public class DungeonLeaderboard : IDungeonLeaderboard
{
	/// <summary>
	/// The key bytes are 1&lt;&lt;3|2 = 10 and 2&lt;&lt;3|2 = 18.
	/// </summary>
	public const int locationFieldID = 1;
	public const int entriesFieldID = 2;

	public DungeonLeaderboard()
	{
	}
	#region Implement interface IDungeonLeaderboard
	DungeonLocation _location;
	public DungeonLocation location {
		get { return _location; }
		set { _location = value; }
	}
	/// <summary>
	/// Serialize reads values only through these interface-typed getters.
	/// </summary>
	public IDungeonLocation Ilocation { get { return location; } }
	private List<DungeonLeaderboardEntry> _entries;
	public List<DungeonLeaderboardEntry> entries {
		get { return _entries; }
		set { _entries = value; }
	}
	/// <summary>
	/// Returns an array copy, so Serialize iterates over a snapshot of the list. A null list gives
	/// null, which Serialize treats as having no entries.
	/// </summary>
	public IEnumerable<IDungeonLeaderboardEntry> Ientries { get { return entries == null ? null : entries.ToArray(); } }
	#endregion

	/// <summary>
	/// Location is written only when it is non-null. Each entry is written as its own field-2
	/// record, so an empty or null list writes nothing and reads back as an empty list.
	/// </summary>
	public static void Serialize(Stream stream, IDungeonLeaderboard instance)
	{
		//location
		if (instance.Ilocation != null)
		{
			stream.WriteByte(10);
			// The nested length must come before the nested bytes but is only known once they are
			// written, so one byte is reserved first and the size is measured afterwards.
			var pos = stream.Position;
			stream.WriteByte(0); //Preallocated size
			DungeonLocation.Serialize(stream, instance.Ilocation);
			var final = stream.Position;
			var size = (uint)(final - pos - 1);
			// A size below 128 fits in a single varint byte, so the placeholder is overwritten in
			// place and the position returns to the end of the body.
			if (size < 128)
			{
				stream.Position = pos;
				stream.WriteByte((byte)size);
				stream.Position = final;
			}
			else
			{
				// A larger size needs two or more bytes. For example, 300 encodes as AC 02, one
				// byte more than was reserved. The method therefore rewinds, writes the full
				// prefix and serializes the nested message again over the old bytes; the body now
				// ends one byte later. This requires a seekable, writable stream and writes the
				// nested message twice.
				stream.Position = pos;
				ProtocolParser.WriteUInt32(stream, size);
				DungeonLocation.Serialize(stream, instance.Ilocation);
			}
		}
		//entries
		if (instance.Ientries != null)
			foreach (var element in instance.Ientries)
			{
				// Each element repeats the reserve, measure and patch steps, with its own key
				// byte.
				stream.WriteByte(18);
				var pos = stream.Position;
				stream.WriteByte(0); //Preallocated size
				DungeonLeaderboardEntry.Serialize(stream, element);
				var final = stream.Position;
				var size = (uint)(final - pos - 1);
				if (size < 128)
				{
					stream.Position = pos;
					stream.WriteByte((byte)size);
					stream.Position = final;
				}
				else
				{
					stream.Position = pos;
					ProtocolParser.WriteUInt32(stream, size);
					DungeonLeaderboardEntry.Serialize(stream, element);
				}
			}
	}

	public static DungeonLeaderboard Deserialize(Stream stream)
	{
		var instance = new DungeonLeaderboard();
		Deserialize(stream, instance);
		return instance;
	}

	public static DungeonLeaderboard DeserializeLengthDelimited(Stream stream)
	{
		var instance = new DungeonLeaderboard();
		DeserializeLengthDelimited(stream, instance);
		return instance;
	}

	public static DungeonLeaderboard DeserializeLength(Stream stream, int length)
	{
		var instance = new DungeonLeaderboard();
		DeserializeLength(stream, length, instance);
		return instance;
	}

	public static DungeonLeaderboard Deserialize(byte[] buffer)
	{
		var instance = new DungeonLeaderboard();
		using (var ms = new MemoryStream(buffer))
			Deserialize(ms, instance);
		return instance;
	}

	public static DungeonLeaderboard Deserialize(byte[] buffer, DungeonLeaderboard instance)
	{
		using (var ms = new MemoryStream(buffer))
			Deserialize(ms, instance);
		return instance;
	}

	/// <summary>
	/// The list is created before the loop, so entries is non-null after decoding even when the
	/// input has none. If the instance is reused, decoded entries are appended after the existing
	/// ones rather than replacing them.
	/// </summary>
	public static DungeonLeaderboard Deserialize(Stream stream, DungeonLeaderboard instance)
	{
		if (instance.entries == null)
			instance.entries = new List<DungeonLeaderboardEntry>();
		while (true)
		{
			int keyByte = stream.ReadByte();
			if (keyByte == -1)
				break;
			switch (keyByte)
			{
				default:
					Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
					if (key.Field == 0)
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					ProtocolParser.SkipKey(stream, key);
					continue;
				// An existing location is merged into through the bounded reader, so its fields
				// that are absent from the input keep their old values; otherwise a new location
				// is read.
				case 10:
					if (instance.location == null)
						instance.location = DungeonLocation.DeserializeLengthDelimited(stream);
					else
						DungeonLocation.DeserializeLengthDelimited(stream, instance.location);
					continue;
				case 18:
					// Each field-18 record is one complete entry with its own length prefix, and
					// the list keeps the order of the stream.
					instance.entries.Add(DungeonLeaderboardEntry.DeserializeLengthDelimited(stream));
					continue;
			}
		}

		return instance;
	}

	/// <summary>
	/// Uses the same merge rules as the unbounded reader. Each nested DeserializeLengthDelimited
	/// call reads its own prefix and enforces its own limit inside this one.
	/// </summary>
	public static DungeonLeaderboard DeserializeLengthDelimited(Stream stream, DungeonLeaderboard instance)
	{
		if (instance.entries == null)
			instance.entries = new List<DungeonLeaderboardEntry>();
		long length = ProtocolParser.ReadUInt32(stream);
		long limit = stream.Position + length;
		while (true)
		{
			if (stream.Position >= limit)
				if (stream.Position == limit)
					break;
				else
					throw new System.InvalidOperationException("Read past max limit");
			int keyByte = stream.ReadByte();
			if (keyByte == -1)
				throw new System.IO.EndOfStreamException();
			switch (keyByte)
			{
				default:
					Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
					if (key.Field == 0)
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					ProtocolParser.SkipKey(stream, key);
					continue;
				case 10:
					if (instance.location == null)
						instance.location = DungeonLocation.DeserializeLengthDelimited(stream);
					else
						DungeonLocation.DeserializeLengthDelimited(stream, instance.location);
					continue;
				case 18:
					instance.entries.Add(DungeonLeaderboardEntry.DeserializeLengthDelimited(stream));
					continue;
			}
		}

		return instance;
	}

	/// <summary>
	/// Caller-supplied length; the same list creation and append-on-reuse behaviour applies.
	/// </summary>
	public static DungeonLeaderboard DeserializeLength(Stream stream, int length, DungeonLeaderboard instance)
	{
		if (instance.entries == null)
			instance.entries = new List<DungeonLeaderboardEntry>();
		long limit = stream.Position + length;
		while (true)
		{
			if (stream.Position >= limit)
				if (stream.Position == limit)
					break;
				else
					throw new System.InvalidOperationException("Read past max limit");
			int keyByte = stream.ReadByte();
			if (keyByte == -1)
				throw new System.IO.EndOfStreamException();
			switch (keyByte)
			{
				default:
					Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
					if (key.Field == 0)
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					ProtocolParser.SkipKey(stream, key);
					continue;
				case 10:
					if (instance.location == null)
						instance.location = DungeonLocation.DeserializeLengthDelimited(stream);
					else
						DungeonLocation.DeserializeLengthDelimited(stream, instance.location);
					continue;
				case 18:
					instance.entries.Add(DungeonLeaderboardEntry.DeserializeLengthDelimited(stream));
					continue;
			}
		}

		return instance;
	}

}

/// <summary>
/// Pairs an optional nested player-info message with an integer percentage.
/// </summary>
[System.Serializable()]
public class DungeonLeaderboardEntry : IDungeonLeaderboardEntry
{
	public const int player_infoFieldID = 1;
	public const int completion_percentageFieldID = 2;

	public DungeonLeaderboardEntry()
	{
	}
	#region Implement interface IDungeonLeaderboardEntry
	PublicPlayerInfo _player_info;
	public PublicPlayerInfo player_info {
		get { return _player_info; }
		set { _player_info = value; }
	}
	public IPublicPlayerInfo Iplayer_info { get { return player_info; } }
	int _completion_percentage;
	public int completion_percentage {
		get { return _completion_percentage; }
		set { _completion_percentage = value; }
	}
	#endregion

	/// <summary>
	/// Player info is written only when non-null, while the percentage is always written afterwards
	/// as field 2.
	/// </summary>
	public static void Serialize(Stream stream, IDungeonLeaderboardEntry instance)
	{
		//player_info
		if (instance.Iplayer_info != null)
		{
			stream.WriteByte(10);
			var pos = stream.Position;
			// Uses the same one-byte placeholder that is patched after the nested body has been
			// written.
			stream.WriteByte(0); //Preallocated size
			PublicPlayerInfo.Serialize(stream, instance.Iplayer_info);
			var final = stream.Position;
			var size = (uint)(final - pos - 1);
			if (size < 128)
			{
				stream.Position = pos;
				stream.WriteByte((byte)size);
				stream.Position = final;
			}
			else
			{
				// Player info of 128 bytes or more is rewritten after a multi-byte prefix, in the
				// same way as the leaderboard's nested messages.
				stream.Position = pos;
				ProtocolParser.WriteUInt32(stream, size);
				PublicPlayerInfo.Serialize(stream, instance.Iplayer_info);
			}
		}
		//completion_percentage
		stream.WriteByte(16);
		// The value is sign-extended to ulong, so a negative percentage takes ten bytes on the
		// wire.
		ProtocolParser.WriteUInt64(stream, (ulong)instance.completion_percentage);
	}

	public static DungeonLeaderboardEntry Deserialize(Stream stream)
	{
		var instance = new DungeonLeaderboardEntry();
		Deserialize(stream, instance);
		return instance;
	}

	public static DungeonLeaderboardEntry DeserializeLengthDelimited(Stream stream)
	{
		var instance = new DungeonLeaderboardEntry();
		DeserializeLengthDelimited(stream, instance);
		return instance;
	}

	public static DungeonLeaderboardEntry DeserializeLength(Stream stream, int length)
	{
		var instance = new DungeonLeaderboardEntry();
		DeserializeLength(stream, length, instance);
		return instance;
	}

	public static DungeonLeaderboardEntry Deserialize(byte[] buffer)
	{
		var instance = new DungeonLeaderboardEntry();
		using (var ms = new MemoryStream(buffer))
			Deserialize(ms, instance);
		return instance;
	}

	public static DungeonLeaderboardEntry Deserialize(byte[] buffer, DungeonLeaderboardEntry instance)
	{
		using (var ms = new MemoryStream(buffer))
			Deserialize(ms, instance);
		return instance;
	}

	/// <summary>
	/// Player info already on the instance is merged into rather than replaced; the percentage is
	/// overwritten.
	/// </summary>
	public static DungeonLeaderboardEntry Deserialize(Stream stream, DungeonLeaderboardEntry instance)
	{
		while (true)
		{
			int keyByte = stream.ReadByte();
			if (keyByte == -1)
				break;
			switch (keyByte)
			{
				default:
					Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
					if (key.Field == 0)
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					ProtocolParser.SkipKey(stream, key);
					continue;
				case 10:
					if (instance.player_info == null)
						instance.player_info = PublicPlayerInfo.DeserializeLengthDelimited(stream);
					else
						PublicPlayerInfo.DeserializeLengthDelimited(stream, instance.player_info);
					continue;
				case 16:
					instance.completion_percentage = (int)ProtocolParser.ReadUInt64(stream);
					continue;
			}
		}

		return instance;
	}

	/// <summary>
	/// Bounded by the varint prefix read first; it throws on overrun or on early end of stream.
	/// </summary>
	public static DungeonLeaderboardEntry DeserializeLengthDelimited(Stream stream, DungeonLeaderboardEntry instance)
	{
		long length = ProtocolParser.ReadUInt32(stream);
		long limit = stream.Position + length;
		while (true)
		{
			if (stream.Position >= limit)
				if (stream.Position == limit)
					break;
				else
					throw new System.InvalidOperationException("Read past max limit");
			int keyByte = stream.ReadByte();
			if (keyByte == -1)
				throw new System.IO.EndOfStreamException();
			switch (keyByte)
			{
				default:
					Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
					if (key.Field == 0)
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					ProtocolParser.SkipKey(stream, key);
					continue;
				case 10:
					if (instance.player_info == null)
						instance.player_info = PublicPlayerInfo.DeserializeLengthDelimited(stream);
					else
						PublicPlayerInfo.DeserializeLengthDelimited(stream, instance.player_info);
					continue;
				case 16:
					instance.completion_percentage = (int)ProtocolParser.ReadUInt64(stream);
					continue;
			}
		}

		return instance;
	}

	/// <summary>
	/// Same as above, with the length supplied by the caller.
	/// </summary>
	public static DungeonLeaderboardEntry DeserializeLength(Stream stream, int length, DungeonLeaderboardEntry instance)
	{
		long limit = stream.Position + length;
		while (true)
		{
			if (stream.Position >= limit)
				if (stream.Position == limit)
					break;
				else
					throw new System.InvalidOperationException("Read past max limit");
			int keyByte = stream.ReadByte();
			if (keyByte == -1)
				throw new System.IO.EndOfStreamException();
			switch (keyByte)
			{
				default:
					Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
					if (key.Field == 0)
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					ProtocolParser.SkipKey(stream, key);
					continue;
				case 10:
					if (instance.player_info == null)
						instance.player_info = PublicPlayerInfo.DeserializeLengthDelimited(stream);
					else
						PublicPlayerInfo.DeserializeLengthDelimited(stream, instance.player_info);
					continue;
				case 16:
					instance.completion_percentage = (int)ProtocolParser.ReadUInt64(stream);
					continue;
			}
		}

		return instance;
	}

}

/// <summary>
/// Four varint fields; the first holds a LevelUpTrait enum value as its number.
/// </summary>
[System.Serializable()]
public class TraitUpgrade : ITraitUpgrade
{
	/// <summary>
	/// The key bytes are fields 1 to 4 shifted left three bits with wire type 0: 8, 16, 24 and 32.
	/// </summary>
	public const int traitFieldID = 1;
	public const int complete_atFieldID = 2;
	public const int gem_costFieldID = 3;
	public const int gold_costFieldID = 4;

	public TraitUpgrade()
	{
	}
	#region Implement interface ITraitUpgrade
	LevelUpTrait _trait;
	public LevelUpTrait trait {
		get { return _trait; }
		set { _trait = value; }
	}
	int _complete_at;
	public int complete_at {
		get { return _complete_at; }
		set { _complete_at = value; }
	}
	int _gem_cost;
	public int gem_cost {
		get { return _gem_cost; }
		set { _gem_cost = value; }
	}
	int _gold_cost;
	public int gold_cost {
		get { return _gold_cost; }
		set { _gold_cost = value; }
	}
	#endregion

	/// <summary>
	/// All four fields are written in field order, even when zero. The enum is cast to ulong, so
	/// its underlying numeric value is what goes on the wire.
	/// </summary>
	public static void Serialize(Stream stream, ITraitUpgrade instance)
	{
		//trait
		stream.WriteByte(8);
		ProtocolParser.WriteUInt64(stream, (ulong)instance.trait);
		//complete_at
		stream.WriteByte(16);
		ProtocolParser.WriteUInt64(stream, (ulong)instance.complete_at);
		//gem_cost
		stream.WriteByte(24);
		ProtocolParser.WriteUInt64(stream, (ulong)instance.gem_cost);
		//gold_cost
		stream.WriteByte(32);
		ProtocolParser.WriteUInt64(stream, (ulong)instance.gold_cost);
	}

	public static TraitUpgrade Deserialize(Stream stream)
	{
		var instance = new TraitUpgrade();
		Deserialize(stream, instance);
		return instance;
	}

	public static TraitUpgrade DeserializeLengthDelimited(Stream stream)
	{
		var instance = new TraitUpgrade();
		DeserializeLengthDelimited(stream, instance);
		return instance;
	}

	public static TraitUpgrade DeserializeLength(Stream stream, int length)
	{
		var instance = new TraitUpgrade();
		DeserializeLength(stream, length, instance);
		return instance;
	}

	public static TraitUpgrade Deserialize(byte[] buffer)
	{
		var instance = new TraitUpgrade();
		using (var ms = new MemoryStream(buffer))
			Deserialize(ms, instance);
		return instance;
	}

	public static TraitUpgrade Deserialize(byte[] buffer, TraitUpgrade instance)
	{
		using (var ms = new MemoryStream(buffer))
			Deserialize(ms, instance);
		return instance;
	}

	public static TraitUpgrade Deserialize(Stream stream, TraitUpgrade instance)
	{
		while (true)
		{
			int keyByte = stream.ReadByte();
			if (keyByte == -1)
				break;
			switch (keyByte)
			{
				default:
					Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
					if (key.Field == 0)
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					ProtocolParser.SkipKey(stream, key);
					continue;
				case 8:
					// Casting to the enum performs no range check, so a number that is not a
					// defined member is stored unchanged.
					instance.trait = (LevelUpTrait)ProtocolParser.ReadUInt64(stream);
					continue;
				case 16:
					instance.complete_at = (int)ProtocolParser.ReadUInt64(stream);
					continue;
				case 24:
					instance.gem_cost = (int)ProtocolParser.ReadUInt64(stream);
					continue;
				case 32:
					instance.gold_cost = (int)ProtocolParser.ReadUInt64(stream);
					continue;
			}
		}

		return instance;
	}

	/// <summary>
	/// Reads the varint length prefix first, then the same four cases, and stops exactly at the
	/// limit.
	/// </summary>
	public static TraitUpgrade DeserializeLengthDelimited(Stream stream, TraitUpgrade instance)
	{
		long length = ProtocolParser.ReadUInt32(stream);
		long limit = stream.Position + length;
		while (true)
		{
			if (stream.Position >= limit)
				if (stream.Position == limit)
					break;
				else
					throw new System.InvalidOperationException("Read past max limit");
			int keyByte = stream.ReadByte();
			if (keyByte == -1)
				throw new System.IO.EndOfStreamException();
			switch (keyByte)
			{
				default:
					Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
					if (key.Field == 0)
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					ProtocolParser.SkipKey(stream, key);
					continue;
				case 8:
					instance.trait = (LevelUpTrait)ProtocolParser.ReadUInt64(stream);
					continue;
				case 16:
					instance.complete_at = (int)ProtocolParser.ReadUInt64(stream);
					continue;
				case 24:
					instance.gem_cost = (int)ProtocolParser.ReadUInt64(stream);
					continue;
				case 32:
					instance.gold_cost = (int)ProtocolParser.ReadUInt64(stream);
					continue;
			}
		}

		return instance;
	}

	/// <summary>
	/// The caller supplies the length; otherwise this matches the length-delimited reader above.
	/// </summary>
	public static TraitUpgrade DeserializeLength(Stream stream, int length, TraitUpgrade instance)
	{
		long limit = stream.Position + length;
		while (true)
		{
			if (stream.Position >= limit)
				if (stream.Position == limit)
					break;
				else
					throw new System.InvalidOperationException("Read past max limit");
			int keyByte = stream.ReadByte();
			if (keyByte == -1)
				throw new System.IO.EndOfStreamException();
			switch (keyByte)
			{
				default:
					Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
					if (key.Field == 0)
						throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					ProtocolParser.SkipKey(stream, key);
					continue;
				case 8:
					instance.trait = (LevelUpTrait)ProtocolParser.ReadUInt64(stream);
					continue;
				case 16:
					instance.complete_at = (int)ProtocolParser.ReadUInt64(stream);
					continue;
				case 24:
					instance.gem_cost = (int)ProtocolParser.ReadUInt64(stream);
					continue;
				case 32:
					instance.gold_cost = (int)ProtocolParser.ReadUInt64(stream);
					continue;
			}
		}

		return instance;
	}

}
}
