/*
 * Inflates zlib data using a 16 KB output buffer, a memory stream and a FastZlib stream. All three
 * are created on the first call and reused by later calls on the same instance. Each call drains
 * the inflate output into the stream in buffer-sized chunks until a pass produces nothing. It then
 * returns the collected bytes.
 */
using System.IO;
using System;

namespace MivaNia {
	public class ZlibHelper {
        byte[] uncompressBuffer;
        MemoryStream uncompressStream;
        FastZlib.ZStream zstream;
       
		public ZlibHelper () {
		}

        public byte[] Inflate(byte[] bytes) {
            if (uncompressBuffer == null) {
                uncompressBuffer = new byte[16384];
                uncompressStream = new MemoryStream (16384);
                zstream = new FastZlib.ZStream ();
                zstream.inflateInit ();
            }

            // Drops the previous call's output. ToArray returns a copy, so arrays returned earlier
            // are not affected.
            uncompressStream.SetLength (0);

            zstream.next_in = bytes;
            zstream.next_in_index = 0;
            zstream.avail_in = bytes.Length;
            
            while (true) {
                // The output window is reset each pass, so next_out_index afterwards is the number
                // of bytes this pass produced.
                zstream.next_out = uncompressBuffer;
                zstream.next_out_index = 0;
                zstream.avail_out = uncompressBuffer.Length;
                
                zstream.inflate (FastZlib.JZlib.Z_FINISH);
                
                if (zstream.next_out_index > 0)
                    uncompressStream.Write (uncompressBuffer, 0, zstream.next_out_index);
                else
                    break;
            }
            
            byte[] uncompressed = uncompressStream.ToArray ();

            // An empty result is treated as failure, so callers never receive an empty array.
            if (uncompressed.Length == 0) {
                throw new Exception ("Failed to uncompress bytes, inflate returned nothing!");
            }

            return uncompressed;
        }

	}
}
