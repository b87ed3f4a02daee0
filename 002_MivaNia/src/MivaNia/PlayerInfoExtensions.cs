/*
 * Picks a display name for a player: fb_name when showToFriend is set and fb_name is not null,
 * otherwise gc_name if not null, otherwise name.
 */
using MivaNia.MetaGame;
using MivaNia.Messages;
namespace MivaNia
{
	public static class PlayerInfoExtensions
	{
		public static string PlayerName(this IPublicPlayerInfo info, bool showToFriend = true)
		{
			if (showToFriend && info.fb_name != null)
			{
				return info.fb_name;
			}
			if (info.gc_name != null)
			{
				return info.gc_name;
			}
			return info.name;
		}
	}
}
