/*
 * Encodes and decodes a server-to-client message holding one nested PlayerData as field 1.
 * Serialize writes the nested message behind a length prefix it fills in afterwards, and each
 * decode loop hands field 1 to PlayerData.DeserializeLengthDelimited, which reads that prefix and
 * the nested fields. The interface exposes the player only as IPlayerData through Iplayer, so
 * Serialize can write any IS2C_UnlockAchievement.
 */
using System;
using SilentOrbit.ProtocolBuffers;
using System.IO;

namespace MivaNia.Messages
{
	#region Interface
	public interface IS2C_UnlockAchievement
	{
		IPlayerData Iplayer { get; }
	}
	#endregion

	[Serializable]
	public class S2C_UnlockAchievement : IS2C_UnlockAchievement
	{
		public const int playerFieldID = 1;

		public PlayerData player { get; set; }

		/// <summary>
		/// Returns the player object itself, typed as IPlayerData; null when player is unset.
		/// </summary>
		public IPlayerData Iplayer
		{
			get { return player; }
		}

		public S2C_UnlockAchievement()
		{
		}

		public static void Serialize(Stream stream, IS2C_UnlockAchievement instance)
		{
			// A null player is omitted, and the message then has no bytes.
			if(instance.Iplayer != null)
			{
				stream.WriteByte((byte)10);
				// pos_player marks where the length prefix goes; the stream must be seekable and
				// expose Position.
				long pos_player = stream.Position;
				stream.WriteByte(0);//Fake zero length
				PlayerData.Serialize(stream, instance.Iplayer);
				long endPos_player = stream.Position;
				// The size is the bytes written after the one placeholder byte, i.e. the nested
				// message's length.
				uint size_player = (uint)(endPos_player - pos_player - 1);
				// Lengths below 128 fit in one varint byte, the same space as the placeholder, so
				// it is patched in place. E.g. size 40: the byte at pos_player becomes 40 and
				// writing resumes at endPos_player.
				if(size_player < 128)
				{
					stream.Position = pos_player;
					stream.WriteByte((byte)(size_player));
					stream.Position = endPos_player;
				}
				else
				{
					//Move data forward to make room for a larger length field
					stream.Position = pos_player;
					// Sizes of 128 or more need at least two varint bytes, e.g. 300 needs two, so
					// the body already written now starts one byte too early.
					ProtocolParser.WriteUInt32(stream, size_player);
					// PlayerData is serialized again right after the longer prefix, overwriting
					// the first copy; this depends on both calls producing the same bytes.
					PlayerData.Serialize(stream, instance.Iplayer);
				}
			}
		}

		public static S2C_UnlockAchievement Deserialize(Stream stream)
		{
			S2C_UnlockAchievement instance = new S2C_UnlockAchievement();
			Deserialize(stream, instance);
			return instance;
		}

		public static S2C_UnlockAchievement DeserializeLengthDelimited(Stream stream)
		{
			S2C_UnlockAchievement instance = new S2C_UnlockAchievement();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static S2C_UnlockAchievement DeserializeLength(Stream stream, int length)
		{
			S2C_UnlockAchievement instance = new S2C_UnlockAchievement();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static S2C_UnlockAchievement Deserialize(byte[] buffer)
		{
			S2C_UnlockAchievement instance = new S2C_UnlockAchievement();
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_UnlockAchievement Deserialize(byte[] buffer, S2C_UnlockAchievement instance)
		{
			using(MemoryStream ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static S2C_UnlockAchievement Deserialize(Stream stream, S2C_UnlockAchievement instance)
		{
			while(true)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					break;
				switch(keyByte)
				{
				case 10:
					// The first occurrence creates the PlayerData; later occurrences merge into
					// the same object instead of replacing it.
					if(instance.player == null)
						instance.player = PlayerData.DeserializeLengthDelimited(stream);
					else
						PlayerData.DeserializeLengthDelimited(stream, instance.player);
					continue;
				}
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if(key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static S2C_UnlockAchievement DeserializeLengthDelimited(Stream stream, S2C_UnlockAchievement instance)
		{
			// limit is the absolute end of this outer message, and the nested PlayerData read must
			// finish within it.
			long limit = ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while(true)
			{
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						break;
					else
						throw new InvalidOperationException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				// Reaching end of stream before limit means the outer message was truncated.
				if(keyByte == -1)
					throw new EndOfStreamException();
				switch(keyByte)
				{
				case 10:
					if(instance.player == null)
						instance.player = PlayerData.DeserializeLengthDelimited(stream);
					else
						PlayerData.DeserializeLengthDelimited(stream, instance.player);
					continue;
				}
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if(key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}

		public static S2C_UnlockAchievement DeserializeLength(Stream stream, int length, S2C_UnlockAchievement instance)
		{
			// Same loop as above, but the caller supplies the byte count instead of a prefix.
			long limit = stream.Position + length;
			while(true)
			{
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						break;
					else
						throw new InvalidOperationException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					throw new EndOfStreamException();
				switch(keyByte)
				{
				case 10:
					if(instance.player == null)
						instance.player = PlayerData.DeserializeLengthDelimited(stream);
					else
						PlayerData.DeserializeLengthDelimited(stream, instance.player);
					continue;
				}
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if(key.Field == 0)
					throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;
		}
	}
}
