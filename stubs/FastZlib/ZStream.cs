// Stand-in for FastZlib's ZStream and JZlib (a jzlib port, not available): the jzlib-style fields and calls the client uses, handed on to DotNetZip's Ionic.Zlib.ZlibCodec.
using Ionic.Zlib;

namespace FastZlib
{
	public static class JZlib
	{
		public const int Z_FINISH = 4;

		public const int Z_STREAM_END = 1;
		public const int Z_DATA_ERROR = -3;
	}

	/// <summary>
	/// One zlib stream (with the zlib header), inflating or deflating. Before each call the caller sets the
	/// next_in/next_in_index/avail_in and next_out/next_out_index/avail_out fields; the call moves them past
	/// what it read and wrote. Calls answer with JZlib's codes.
	/// </summary>
	public class ZStream
	{
		public byte[] next_in;
		public int next_in_index;
		public int avail_in;
		public byte[] next_out;
		public int next_out_index;
		public int avail_out;

		ZlibCodec codec;

		public int inflateInit()
		{
			codec = new ZlibCodec();
			return codec.InitializeInflate();
		}

		public int deflateInit(int level)
		{
			codec = new ZlibCodec();
			return codec.InitializeDeflate((CompressionLevel)level);
		}

		public int inflate(int flush) { return Run(flush, true); }

		public int deflate(int flush) { return Run(flush, false); }

		int Run(int flush, bool inflating)
		{
			codec.InputBuffer = next_in;
			codec.NextIn = next_in_index;
			codec.AvailableBytesIn = avail_in;
			codec.OutputBuffer = next_out;
			codec.NextOut = next_out_index;
			codec.AvailableBytesOut = avail_out;
			int result;
			try {
				result = inflating ? codec.Inflate((FlushType)flush) : codec.Deflate((FlushType)flush);
			} catch (ZlibException) {
				// DotNetZip throws on corrupt data where jzlib answers Z_DATA_ERROR.
				result = JZlib.Z_DATA_ERROR;
			}
			next_in_index = codec.NextIn;
			avail_in = codec.AvailableBytesIn;
			next_out_index = codec.NextOut;
			avail_out = codec.AvailableBytesOut;
			return result;
		}
	}
}
