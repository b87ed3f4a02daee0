/*
 * Read-only queries over player data: hero levels, hero lock state, social login and first play.
 */
using MivaNia.Messages;
namespace MivaNia.Util
{
	public static class PlayerDataExtensions
	{
		public static int HighestHeroLevel(this IPlayerData playerData)
		{
			// Starting at 1 means that having no unlocked heroes gives 1.
			int highestLevel = 1;
			foreach (IHeroProgress hero in playerData.Ihero_progress)
			{
				if (!hero.locked)
				{
					highestLevel = System.Math.Max(highestLevel, hero.level);
				}
			}
			return highestLevel;
		}

		public static bool HeroUnlocked(this IPlayerData playerData, string hero_id)
		{
			foreach (IHeroProgress hero in playerData.Ihero_progress)
			{
				// The first hero with the id decides; an unknown id gives false.
				if (hero.id.Equals(hero_id))
				{
					return !hero.locked;
				}
			}
			return false;
		}

		public static bool LoggedInToGooglePlayOrGameCenter(this IPlayerData playerData)
		{
			// Only gc_id is checked; a null or empty id counts as not logged in.
			return !string.IsNullOrEmpty(playerData.Isocial.gc_id);
		}

		public static bool FirstTimePlaying(this IPlayerData playerData)
		{
			IPlayerStats stats = playerData.Istats;
			// True only when no dungeon has been completed or failed.
			return stats.completed_dungeons + stats.failed_dungeons == 0;
		}
	}
}
