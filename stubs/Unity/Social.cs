// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): no game service is reachable, so sign-in is refused.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		IUserProfile[] friends { get; }
		void Authenticate(Action<bool> callback);
		void LoadFriends(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
	}

	/// <summary>The platform Social.Active starts with: every request fails.</summary>
	internal sealed class LocalPlatform : ISocialPlatform, ILocalUser
	{
		public ILocalUser localUser { get { return this; } }
		public string userName { get { return ""; } }
		public string id { get { return ""; } }
		public bool authenticated { get { return false; } }
		public IUserProfile[] friends { get { return new IUserProfile[0]; } }
		/// <summary>
		/// Sign-in always fails here: the callback gets false and authenticated stays false.
		/// Unity's default local platform reports a successful sign-in instead.
		/// </summary>
		public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
		public void LoadFriends(Action<bool> callback) { callback?.Invoke(false); }
		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { callback?.Invoke(new IUserProfile[0]); }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		public static ISocialPlatform Active { get; set; } = new LocalPlatform();
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { Active.LoadUsers(userIDs, callback); }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
	}
}
