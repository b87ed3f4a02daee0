using System;
using System.Collections.Generic;
using Facebook.Unity;

/// <summary>
/// Asks the player to log in to Facebook with the permissions the game reads (profile and
/// friends); the callback runs once logged in.
/// </summary>
public static class FBLogin
{
	static readonly List<string> permissions = new List<string> { "public_profile", "user_friends" };

	public static void PromptForLogin(Action callback = null)
	{
		FB.LogInWithReadPermissions(permissions, result => {
			if (FB.IsLoggedIn && callback != null) {
				callback();
			}
		});
	}
}
