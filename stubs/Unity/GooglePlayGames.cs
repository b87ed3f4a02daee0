// Stand-in for the Google Play Games plug-in (GooglePlayGames): no service is reachable, so sign-in is refused.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		readonly LocalUser user = new LocalUser();

		public ILocalUser localUser { get { return user; } }
		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { callback?.Invoke(new IUserProfile[0]); }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }
		public void SignOut() { }

		class LocalUser : PlayGamesUserProfile, ILocalUser
		{
			public bool authenticated { get { return false; } }
			public IUserProfile[] friends { get { return new IUserProfile[0]; } }
			public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
			public void LoadFriends(Action<bool> callback) { callback?.Invoke(false); }
		}
	}

	public class PlayGamesUserProfile : IUserProfile
	{
		/// <summary>
		/// These values are fixed empty strings here, whereas the plug-in's profile holds the name,
		/// id and avatar address it was made with.
		/// </summary>
		public string userName { get { return ""; } }
		public string id { get { return ""; } }
		public string AvatarURL { get { return ""; } }
	}
}
