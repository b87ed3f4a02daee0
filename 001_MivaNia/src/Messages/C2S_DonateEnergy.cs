/*
 * Encodes and decodes a message with one optional text field, camper_id, in protocol buffer wire
 * format through ProtocolParser. Serialize writes nothing when camper_id is null, so that message
 * encodes to zero bytes. The Deserialize overloads differ only in where reading stops: at end of
 * stream, after a varint length prefix, or after a byte count the caller gives. Every one of them
 * passes each key byte through the same switch, where key 10 sets camper_id and any other key is
 * parsed and skipped.
 */
using System;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace MivaNia.Messages
{
	[System.Serializable]
	public class C2S_DonateEnergy : IC2S_DonateEnergy
	{
		public C2S_DonateEnergy(){}
		/// <summary>
		/// Field number 1 matches the key byte 0x0A used below, which is (1 &lt;&lt; 3) | 2; wire
		/// type 2 marks a length-delimited value.
		/// </summary>
		public const int camper_idFieldID = 1;

		public static void Serialize(System.IO.Stream stream, IC2S_DonateEnergy instance)
		{
			if(instance.camper_id != null)
			{
				stream.WriteByte(0x0A);
				ProtocolParser.WriteStringX(stream, instance.camper_id);
			}
		}
			
		public string camper_id {get; set;}

		public static C2S_DonateEnergy Deserialize(System.IO.Stream stream)
		{
			C2S_DonateEnergy instance = new C2S_DonateEnergy();
			Deserialize(stream, instance);
			return instance;
		}

		public static C2S_DonateEnergy DeserializeLengthDelimited(System.IO.Stream stream)
		{
			C2S_DonateEnergy instance = new C2S_DonateEnergy();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static C2S_DonateEnergy DeserializeLength(System.IO.Stream stream, int length)
		{
			C2S_DonateEnergy instance = new C2S_DonateEnergy();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static C2S_DonateEnergy Deserialize(byte[] buffer)
		{
			C2S_DonateEnergy instance = new C2S_DonateEnergy();
			using(var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static C2S_DonateEnergy Deserialize(byte[] buffer, C2S_DonateEnergy instance)
		{
			using(var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static C2S_DonateEnergy Deserialize(System.IO.Stream stream, C2S_DonateEnergy instance)
		{
			while (true)
			{
				// ReadByte returns -1 only at end of stream, and that is this loop's only way out
				// other than an exception.
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				
				switch(keyByte)
				{
					
					case 10:
						//camper_id
												instance.camper_id = ProtocolParser.ReadString(stream);
												break;
					default:
						// Any byte that is not a known key is decoded as a full varint key
						// starting from this byte, so unknown fields are skipped rather than
						// rejected. Field number 0 is never valid, so it aborts the read.
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if (key.Field == 0)
							throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						break;
				}
			}
			return instance;
		}
		
		public static C2S_DonateEnergy DeserializeLengthDelimited(System.IO.Stream stream, C2S_DonateEnergy instance)
		{
			// The prefix counts the bytes that follow it, so adding Position gives an absolute
			// end. For example, a prefix of 5 read with Position left at 10 gives an end of 15.
			// The stream must be able to report Position.
			long length = ProtocolParser.ReadUInt32(stream);
			length += stream.Position;
			while (stream.Position < length)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				
				switch(keyByte)
				{
					
					case 10:
						//camper_id
												instance.camper_id = ProtocolParser.ReadString(stream);
												break;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if (key.Field == 0)
							throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						break;
				}
			}
			
			// This is reached when the last field ran past the end, such as a string that starts
			// at 14 and finishes at 17 against an end of 15.
			if (stream.Position != length) //Explicit limit set
				throw new System.InvalidOperationException("Read past max limit");
			return instance;
		}

		public static C2S_DonateEnergy DeserializeLength(System.IO.Stream stream, int length, C2S_DonateEnergy instance)
		{
			// A length of 0 returns the instance untouched. A negative length puts the limit
			// behind Position, so the loop is skipped and the check below throws.
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				
				switch(keyByte)
				{
					
					case 10:
						//camper_id
												instance.camper_id = ProtocolParser.ReadString(stream);
												break;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						if (key.Field == 0)
							throw new InvalidDataException("Invalid field id: 0, something went wrong in the stream");
						ProtocolParser.SkipKey(stream, key);
						break;
				}
			}
			
			if (stream.Position != limit) //Explicit limit set
				throw new System.InvalidOperationException("Read past max limit");
			return instance;
		}

	}

}
