using System;
using System.Security.Cryptography;
using System.IO;

namespace MivaNia.Network
{
	/// <summary>
	/// A utility class that contains all the fancy security logic.
	/// </summary>
	public class HashUtil
	{
		public HashUtil() { }

		/// <summary>
		/// Whole seconds elapsed since a fixed UTC epoch. The int cast holds about 68 years of
		/// seconds.
		/// </summary>
		public static int TorvaRioTime() {
			return (int) (DateTime.UtcNow - new DateTime(2011, 4, 7)).TotalSeconds;
		}

		/// <summary>
		/// Returns the HMAC-SHA1 of data as Base64, always 28 characters for its 20-byte hash.
		/// </summary>
		public static string HMAC(byte[] data, byte[] key) {
			using (var hmacsha1 = new HMACSHA1(key)) {
				using (var ms = new MemoryStream(data)) {
					byte[] hash = hmacsha1.ComputeHash(ms);
					return Convert.ToBase64String(hash);
				}
			}

		}
	}
}
