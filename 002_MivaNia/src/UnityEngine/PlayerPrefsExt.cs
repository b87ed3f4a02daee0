/*
 * Stores byte arrays in PlayerPrefs as Base64 strings. TryGetBytes returns false for a missing
 * key, and also for an empty array saved by SetBytes, since that encodes to an empty string. A
 * stored string that is not valid Base64 makes FromBase64String throw a FormatException instead of
 * returning false.
 */
using System;
using MivaNia;
namespace UnityEngine
{
	public static class PlayerPrefsExt
	{
		public static bool TryGetBytes(string key, out byte[] bytes)
		{
			bytes = null;
			string encoded = PlayerPrefs.GetString(key, string.Empty);
			if (!string.IsNullOrEmpty(encoded))
			{
				bytes = Convert.FromBase64String(encoded);
			}
			return bytes != null;
		}

		public static void SetBytes(string key, byte[] data)
		{
			PlayerPrefs.SetString(key, Convert.ToBase64String(data));
		}
	}
}
