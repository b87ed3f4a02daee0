/*
 * Holds an id, a user name and a list of friend strings as protocol buffer fields 1, 2 and 3, and
 * converts them to and from the wire format. Serialize writes the two scalars when they are
 * non-null, then one field-3 entry per friend, so the list travels as repeated strings rather than
 * as one block. Each Deserialize overload first makes sure the friends list exists, then reads
 * keys until the message ends, overwriting the scalars and appending friends. The overloads differ
 * only in how the end is found: at end of stream, at a varint length prefix, or at a byte count
 * the caller gives.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Linq;

namespace MivaNia.Messages
{
    [global::System.Serializable]
    public class C2S_UnitySocialAuth : IC2S_UnitySocialAuth
    {
		public C2S_UnitySocialAuth() {}
		
		public const int idFieldID = 1;
        /// <summary>
        /// Null is treated as absent and is not written.
        /// </summary>
        public string id { get; set; }
		
		public const int user_nameFieldID = 2;
        public string user_name { get; set; }
		
		public const int friendsFieldID = 3;
        /// <summary>
        /// Null on a new object; the Deserialize overloads create the list before appending to it.
        /// </summary>
        public List<string> friends { get; set; } 
        public IEnumerable<string> Ifriends
        {
          // A ToArray copy handed out through the interface, or null when the list is null.
          get { return friends == null ? null : friends.ToArray(); }
        }
	
		public static void Serialize(Stream stream, IC2S_UnitySocialAuth instance)
		{
			// Key bytes 10, 18 and 26 encode fields 1, 2 and 3 with wire type 2, computed as field
			// number times 8 plus 2.
			if(instance.id != null)
			{
				stream.WriteByte(10);
				SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.id);
			}
			if(instance.user_name != null)
			{
				stream.WriteByte(18);
				SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.user_name);
			}
			// Each friend gets its own key byte, so three friends produce three field-3 entries;
			// an empty list writes nothing.
			if(instance.Ifriends != null)
			foreach(var elem in instance.Ifriends)
			{
				stream.WriteByte(26);
				SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, elem);
			}
		}
		
		public static C2S_UnitySocialAuth Deserialize(Stream stream)
		{
			var instance = new C2S_UnitySocialAuth();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static C2S_UnitySocialAuth DeserializeLengthDelimited(Stream stream)
		{
			var instance = new C2S_UnitySocialAuth();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		public static C2S_UnitySocialAuth DeserializeLength(Stream stream, int length)
		{
			var instance = new C2S_UnitySocialAuth();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static C2S_UnitySocialAuth Deserialize(byte[] buffer)
		{
			var instance = new C2S_UnitySocialAuth();
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		public static C2S_UnitySocialAuth Deserialize(byte[] buffer, C2S_UnitySocialAuth instance)
		{
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
	
		public static C2S_UnitySocialAuth Deserialize(Stream stream, C2S_UnitySocialAuth instance)
		{
			// Existing entries survive and decoded friends are added after them, so reusing an
			// instance accumulates names.
			if(instance.friends == null)
				instance.friends = new List<string>();
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				
				switch(keyByte)
				{
					case 10:

						// A repeated occurrence of field 1 or 2 overwrites the earlier value, so
						// the last one wins.
						instance.id = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:

						instance.user_name = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
				
						// Every field-3 occurrence adds one string, keeping the order in which
						// they appear on the wire.
						instance.friends.Add(SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
						continue;
					default:
						// Any other key byte is decoded as a full key; field 0 is rejected, and
						// other unknown fields are skipped.
						SilentOrbit.ProtocolBuffers.Key key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
					if(key.Field == 0)
						throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
					continue;
				}
			}		
		
			return instance;
		}
		
		
		public static C2S_UnitySocialAuth DeserializeLengthDelimited(Stream stream, C2S_UnitySocialAuth instance)
		{
			if(instance.friends == null)
				instance.friends = new List<string>();
			// Reads the varint length prefix and fixes the absolute end position of the message.
			long length = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			long limit = stream.Position + length;
			while (true)
			{		
				if(stream.Position >= limit)
				{
					// Stopping exactly on the limit is success; being past it means a value
					// crossed the declared boundary.
					if(stream.Position == limit)
						break;
				else
						throw new System.InvalidOperationException("Read past max limit");
				}
				//Read the next field header
				int keyByte = stream.ReadByte();
				// Running out of input before the limit is reported as a truncated stream.
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				
				switch(keyByte)
				{
					case 10:

						instance.id = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:

						instance.user_name = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
				
						instance.friends.Add(SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
						continue;
					default:
						SilentOrbit.ProtocolBuffers.Key key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
					if(key.Field == 0)
						throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
					continue;
				}
			}		
		
			return instance;
		}
		
		public static C2S_UnitySocialAuth DeserializeLength(Stream stream, int length, C2S_UnitySocialAuth instance)
		{
			if(instance.friends == null)
				instance.friends = new List<string>();
			// No prefix is read; the caller's length, measured from the current position, bounds
			// the message.
			long limit = stream.Position + length;
			while (true)
			{		
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						break;
				else
						throw new System.InvalidOperationException("Read past max limit");
				}
				//Read the next field header
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				
				switch(keyByte)
				{
					case 10:

						instance.id = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:

						instance.user_name = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
				
						instance.friends.Add(SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
						continue;
					default:
						SilentOrbit.ProtocolBuffers.Key key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
					if(key.Field == 0)
						throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
					continue;
				}
			}		
		
			return instance;
		}
		
    }
	
}
