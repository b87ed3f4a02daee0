// Stand-in for the Omniata analytics SDK (OmniataSDK): accepts every event and records nothing.
using System.Collections.Generic;

namespace OmniataSDK
{
	public class Omniata : UnityEngine.MonoBehaviour
	{
		public enum LogLevel { Verbose, Debug, Info, Warn, Error }

		static Omniata instance;

		/// <summary>The one in the scene, or a detached one where none is loaded.</summary>
		public static Omniata Instance
		{
			get {
				if (instance == null) instance = FindObjectOfType<Omniata>();
				if (instance == null) instance = new Omniata();
				return instance;
			}
		}

		public void appDidLaunch(string api_key, string uid, string org, LogLevel logLevel) { }
		public void TrackOm(string eventType, Dictionary<string, string> parameters) { }
		public void TrackOmAdvertiserID() { }
		public void TrackOmLoad() { }
	}
}
