// Stand-in for Firebase Cloud Messaging for Unity (Firebase.Messaging), the push notification service the client asks for this device's push token: no push service is reachable, so the token is made on the device, one for its lifetime, and no message ever arrives.
using System;
using System.Threading.Tasks;

namespace Firebase.Messaging
{
	public static class FirebaseMessaging
	{
		static readonly string token = Guid.NewGuid().ToString("N");

		public static Task<string> GetTokenAsync() { return Task.FromResult(token); }
	}
}
