/*
 * Converts a list of FacebookFriend entries to and from the protocol buffer wire format, storing
 * them all as repeated field 1. Serialize writes each friend as a length-delimited submessage: it
 * reserves a length byte, lets FacebookFriend.Serialize write the body, then seeks back to fill in
 * the length, so the output stream must support seeking. The three Deserialize families differ
 * only in where the message ends: at the end of the stream, at a varint length prefix read from
 * the stream, or at a length the caller passes in. Every overload that takes an existing instance
 * appends to its list rather than replacing it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Linq;

namespace MivaNia.Messages
{
    [global::System.Serializable]
    public class C2S_FacebookFriends : IC2S_FacebookFriends
    {
		public C2S_FacebookFriends() {}
		
		public const int friendsFieldID = 1;
        /// <summary>
        /// Null on a freshly constructed object; each Deserialize overload creates the list before
        /// adding entries.
        /// </summary>
        public List<FacebookFriend> friends { get; set; } 
        public IEnumerable<IFacebookFriend> Ifriends
        {
          // Returns a ToArray copy, so code holding the interface gets a snapshot rather than the
          // live list; yields null when friends is null.
          get { return friends == null ? null : friends.ToArray(); }
        }
	
		public static void Serialize(Stream stream, IC2S_FacebookFriends instance)
		{
			// A null or empty list writes no bytes, and those bytes decode back to an empty list.
			if(instance.Ifriends != null)
			foreach(var elem in instance.Ifriends)
			{
				// Key byte 10 is field 1 shifted left three bits, combined with wire type 2
				// (length-delimited).
				stream.WriteByte(10);
				var startPos = stream.Position;
            	stream.WriteByte(0);// temp
				FacebookFriend.Serialize(stream, elem);
				
				var endPos = stream.Position;
				// For example, if startPos is 50 and the body ends at 151, length is 151 - 50 - 1
				// = 100.
				var length = endPos - startPos - 1; // 1 for the initial 0 byte that was never changed
	            // A varint below 128 fits in the one reserved byte, so that byte is overwritten in
	            // place and the position is returned to the end of the body.
	            if (length < 128)
	            {
	                stream.Position = startPos;
	                stream.WriteByte((byte)length);
	                stream.Position = endPos;
	            }
	            else
	            {
	                // A larger length needs two or more varint bytes, which would overrun the
	                // start of the body. The length is therefore written at startPos and the
	                // friend is serialized again right after it. A 300-byte body gets a two-byte
	                // prefix, and everything shifts one byte later.
	                stream.Position = startPos;
	                SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)length);
					FacebookFriend.Serialize(stream, elem);
					// File position is now correct
	            }
			}
		}
		
		public static C2S_FacebookFriends Deserialize(Stream stream)
		{
			var instance = new C2S_FacebookFriends();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static C2S_FacebookFriends DeserializeLengthDelimited(Stream stream)
		{
			var instance = new C2S_FacebookFriends();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		public static C2S_FacebookFriends DeserializeLength(Stream stream, int length)
		{
			var instance = new C2S_FacebookFriends();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static C2S_FacebookFriends Deserialize(byte[] buffer)
		{
			var instance = new C2S_FacebookFriends();
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		public static C2S_FacebookFriends Deserialize(byte[] buffer, C2S_FacebookFriends instance)
		{
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
	
		public static C2S_FacebookFriends Deserialize(Stream stream, C2S_FacebookFriends instance)
		{
			// Entries already in the list are kept, and decoded friends are appended after them.
			if(instance.friends == null)
				instance.friends = new List<FacebookFriend>();
			while (true)
			{
				int keyByte = stream.ReadByte();
				// This overload has no length bound, so running out of bytes is the normal end of
				// the message.
				if (keyByte == -1)
					break;
				
				switch(keyByte)
				{
					case 10:
				
						// FacebookFriend reads its own varint length prefix and consumes exactly
						// that one entry.
						instance.friends.Add(FacebookFriend.DeserializeLengthDelimited(stream));
						continue;
					default:
						// Any other key is decoded starting from this byte. Field 0 cannot be
						// valid and is rejected; fields with other numbers are skipped, so unknown
						// data does not stop decoding.
						SilentOrbit.ProtocolBuffers.Key key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
					if(key.Field == 0)
						throw new System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
					SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
					continue;
				}
			}		
		
			return instance;
		}
		
		
		public static C2S_FacebookFriends DeserializeLengthDelimited(Stream stream, C2S_FacebookFriends instance)
		{
			if(instance.friends == null)
				instance.friends = new List<FacebookFriend>();
			// The message is preceded by its own varint length; limit is the absolute stream
			// position where it must end.
			long length = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			long limit = stream.Position + length;
			while (true)
			{		
				// Reaching the limit exactly ends the message; landing past it means a field
				// overran the declared length.
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						break;
				else
						throw new System.InvalidOperationException("Read past max limit");
				}
				//Read the next field header
				int keyByte = stream.ReadByte();
				// Unlike the unbounded overload, hitting end of stream before the limit is an
				// error here.
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				
				switch(keyByte)
				{
					case 10:
				
						instance.friends.Add(FacebookFriend.DeserializeLengthDelimited(stream));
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
		
		public static C2S_FacebookFriends DeserializeLength(Stream stream, int length, C2S_FacebookFriends instance)
		{
			if(instance.friends == null)
				instance.friends = new List<FacebookFriend>();
			// Works like the length-delimited reader, except that the byte count comes from the
			// caller and no prefix is read.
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
				
						instance.friends.Add(FacebookFriend.DeserializeLengthDelimited(stream));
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
