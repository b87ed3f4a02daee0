/*
 * An IOException type for stream errors, with or without a message.
 */
using System.IO ;

namespace FastZlib
{
	public class ZStreamException : IOException
	{
		public ZStreamException()
			: base()
		{
		}

		public ZStreamException(string s)
			: base(s)
		{
		}
	} 
}
