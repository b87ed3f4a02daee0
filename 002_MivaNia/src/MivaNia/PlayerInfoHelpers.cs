/*
 * Chooses the portrait source for a player: the FACEBOOK type keyed by fb_id when fb_id is set,
 * otherwise UNITY_SOCIAL_API keyed by gc_id.
 */
using MivaNia.MetaGame;
using MivaNia.Messages;

namespace MivaNia
{
	public static class PlayerInfoHelpers
	{
		public static void SetupPortrait(SocialPortrait portraitScript, IPublicPlayerInfo playerData)
		{
			if (playerData.fb_id != null)
			{
				portraitScript.SetPortrait(UserPortraitType.FACEBOOK, playerData.fb_id);
			}
			else
			{
				portraitScript.SetPortrait(UserPortraitType.UNITY_SOCIAL_API, playerData.gc_id);
			}
		}
	}
}
