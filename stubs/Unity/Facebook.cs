// Stand-in for the Facebook SDK for Unity (Facebook.Unity) and its sample helper GraphUtil: initialises, is never logged in, and has no network.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		bool Cancelled { get; }
	}

	public interface IGraphResult : IResult
	{
		Texture2D Texture { get; }
	}

	public interface ILoginResult : IResult { }

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return false; } }

		/// <summary>
		/// This stub finishes before returning and never calls onHideUnity or reads authResponse,
		/// whereas the SDK initialises asynchronously.
		/// </summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void LogOut() { }

		/// <summary>Answers at once as cancelled: nobody can log in here.</summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			if (callback != null) callback(new CancelledLogin());
		}

		/// <summary>Answers at once with an error: no request can be sent.</summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			if (callback != null) callback(new FailedResult());
		}

		class CancelledLogin : ILoginResult
		{
			public string Error { get { return null; } }
			public IDictionary<string, object> ResultDictionary { get { return null; } }
			public bool Cancelled { get { return true; } }
		}

		class FailedResult : IGraphResult
		{
			public string Error { get { return "Facebook cannot be reached from this host"; } }
			public IDictionary<string, object> ResultDictionary { get { return null; } }
			public bool Cancelled { get { return false; } }
			public Texture2D Texture { get { return null; } }
		}
	}

	public static class Utilities
	{
		public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
		{
			object found;
			if (dictionary.TryGetValue(key, out found) && found is T) {
				value = (T)found;
				return true;
			}
			value = default(T);
			return false;
		}

		/// <summary>
		/// This stub ignores logWarning, so a missing key gives the default silently, whereas the
		/// SDK logs a warning when logWarning is true.
		/// </summary>
		public static T GetValueOrDefault<T>(this IDictionary<string, object> dictionary, string key, bool logWarning = true)
		{
			T value;
			TryGetValue(dictionary, key, out value);
			return value;
		}
	}
}

/// <summary>The Facebook SDK samples' helper for Graph API queries.</summary>
public static class GraphUtil
{
	public static string GetPictureQuery(string facebookID, int? width = null, int? height = null, string type = null, bool onlyURL = false)
	{
		var param = new List<string>();
		if (width != null) param.Add("width=" + width);
		if (height != null) param.Add("height=" + height);
		if (type != null) param.Add("type=" + type);
		if (onlyURL) param.Add("redirect=false");
		string query = "/" + facebookID + "/picture";
		return param.Count == 0 ? query : query + "?" + string.Join("&", param);
	}
}
