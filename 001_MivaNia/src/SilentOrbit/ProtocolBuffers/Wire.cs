/*
 * Protocol Buffers wire types, matching the codes carried in the low three bits of each field tag.
 */
namespace SilentOrbit.ProtocolBuffers
{
	public enum Wire
	{
		Varint = 0,
		Fixed64 = 1,
		LengthDelimited = 2,
		Fixed32 = 5
	}
}
