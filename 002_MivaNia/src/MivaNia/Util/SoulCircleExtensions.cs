/*
 * Computes soul-collection progress for circles. Player data holds per-area circles with per-race
 * counters. Game config holds per-area circle settings: seven monster races with counts, plus one
 * boss. The required total is the monster counts plus one for the boss. Collected souls are capped
 * per race at that race's requirement, so extra souls of one race never make up for another.
 * Completion percent and missing counts are built on these sums.
 */
using System.Linq;
using System;
using MivaNia.Messages;
using UnityEngine;

namespace MivaNia.Util {

	public static class SoulCircleExtensions {

		/// <summary>
		/// Used for areas the player has no circle for; with no counters, every per-race lookup on
		/// it yields 0.
		/// </summary>
		public static ISoulCircleData EmptyCircleData (int area) {
			return new SoulCircleData { 
				area = area,
				counters = new System.Collections.Generic.List<SoulCounter> ()
			};
		}

		/// <summary>
		/// Returns the player's first circle for the area, or a fresh empty one, so callers never
		/// get null.
		/// </summary>
		public static ISoulCircleData GetCircleData (this IPlayerData playerData, int area) {
			
			var circleData = playerData.Isoul_circles.Where (c => c.area == area).FirstOrDefault ();

            if (circleData == null) {
                return EmptyCircleData (area);
            }

            return circleData;
		}

		/// <summary>
		/// Returns 100 when the capped total reaches the requirement, or when neither hero named by
		/// the config is locked. Otherwise it returns a rounded percent: 7 of 22 gives 31.8, which
		/// rounds to 32. First() throws if either hero id is absent from the hero progress.
		/// </summary>
		public static int CompletionPercentage(this IPlayerData playerData, ISoulCircleConfig circleConfig) {
			
			var circleData = GetCircleData (playerData, circleConfig.area);
			var hero_left = playerData.Ihero_progress.Where(h => h.id == circleConfig.hero_left).First();
			var hero_right = playerData.Ihero_progress.Where(h => h.id == circleConfig.hero_right).First();

			int collected = SoulsCollected (circleData, circleConfig);
			int required = SoulsRequired (circleConfig);

			if (collected >= required || (!hero_left.locked && !hero_right.locked)) {
				return 100;
			} else {
				return Mathf.RoundToInt((float) collected / (float) required * 100.0f);
			}
		} 

		/// <summary>
		/// Uses the first circle holding a counter for the race. It compares that raw count against
		/// the race's requirement from the config of the same area. If no circle tracks the race,
		/// the result is false. First() throws if the config has no circle for that area.
		/// </summary>
		public static bool AllSoulsCollected (this IPlayerData playerData, string race, IGameConfig config) {
			var circleData = playerData.Isoul_circles
				.Where(c => c.Icounters
					.Where(counter => counter.race_id == race).Any())
				.FirstOrDefault();
			
			if (circleData == null) {
				return false;
			}

			var circleConfig = config.Isoul_circles.Where(c => c.area == circleData.area).First();
			return circleData.SoulsCollected(race) >= SoulsRequired(circleConfig, race);
		}

		/// <summary>
		/// Same circle lookup as AllSoulsCollected, but returns the raw, uncapped counter. If no
		/// circle tracks the race, the result is 0.
		/// </summary>
		public static int SoulsCollected(this IPlayerData playerData, string race, IGameConfig config) {
			var circleData = playerData.Isoul_circles
				.Where(c => c.Icounters
					.Where(counter => counter.race_id == race).Any())
					.FirstOrDefault();
			
			if (circleData == null) {				
				return 0;
			}

			var circleConfig = config.Isoul_circles.Where(c => c.area == circleData.area).First();
			return circleData.SoulsCollected(race);
		}

		/// <summary>
		/// Reads the first counter with a matching race_id; a race without a counter counts as 0.
		/// </summary>
		public static int SoulsCollected(this ISoulCircleData circleData, string race) {
			var counter = circleData.Icounters.Where(c => c.race_id == race).FirstOrDefault();
			if (counter != null) {
				return counter.souls_collected;
			} else {
				return 0;
			}
		}

		/// <summary>
		/// The 1 is the boss. For example, seven monster counts of 3 give 1 + 21 = 22.
		/// </summary>
		public static int SoulsRequired(ISoulCircleConfig circleConfig) {
			var sum = 
				1 + 
				circleConfig.monster1_count +
				circleConfig.monster2_count +
				circleConfig.monster3_count +
				circleConfig.monster4_count +
				circleConfig.monster5_count +
				circleConfig.monster6_count +
				circleConfig.monster7_count;
			return sum;
		}

		/// <summary>
		/// Each term caps the collected souls at that race's requirement. With 10 souls of a race
		/// needing 3, that term adds 3. The boss term adds at most 1.
		/// </summary>
		public static int SoulsCollected(ISoulCircleData circleData, ISoulCircleConfig circleConfig) {
			return
				Math.Min(SoulsRequired(circleConfig, circleConfig.monster1_race), circleData.SoulsCollected(circleConfig.monster1_race)) +
				Math.Min(SoulsRequired(circleConfig, circleConfig.monster2_race), circleData.SoulsCollected(circleConfig.monster2_race)) +
				Math.Min(SoulsRequired(circleConfig, circleConfig.monster3_race), circleData.SoulsCollected(circleConfig.monster3_race)) +
				Math.Min(SoulsRequired(circleConfig, circleConfig.monster4_race), circleData.SoulsCollected(circleConfig.monster4_race)) +
				Math.Min(SoulsRequired(circleConfig, circleConfig.monster5_race), circleData.SoulsCollected(circleConfig.monster5_race)) +
				Math.Min(SoulsRequired(circleConfig, circleConfig.monster6_race), circleData.SoulsCollected(circleConfig.monster6_race)) +
				Math.Min(SoulsRequired(circleConfig, circleConfig.monster7_race), circleData.SoulsCollected(circleConfig.monster7_race)) +
				Math.Min(SoulsRequired(circleConfig, circleConfig.boss), circleData.SoulsCollected(circleConfig.boss));
		}

		/// <summary>
		/// Checks the monster slots in order and then the boss, returning the count of the first
		/// match. The boss needs 1, and a race in no slot needs 0.
		/// </summary>
		public static int SoulsRequired (this ISoulCircleConfig circleConfig, string race) {
			if (race == circleConfig.monster1_race) {
				return circleConfig.monster1_count;
			} else if (race == circleConfig.monster2_race) {
				return circleConfig.monster2_count;
			} else if (race == circleConfig.monster3_race) {
				return circleConfig.monster3_count;
			} else if (race == circleConfig.monster4_race) {
				return circleConfig.monster4_count;
			} else if (race == circleConfig.monster5_race) {
				return circleConfig.monster5_count;
			} else if (race == circleConfig.monster6_race) {
				return circleConfig.monster6_count;
			} else if (race == circleConfig.monster7_race) {
				return circleConfig.monster7_count;
			} else if (race == circleConfig.boss) {
				return 1;
			} else {
				return 0;
			}
		}

		/// <summary>
		/// Required minus capped collected, floored at 0. For example, 22 required and 19 collected
		/// gives 3. First() throws if the config lacks the area.
		/// </summary>
		public static int SoulsMissing (this IPlayerData playerData, int area, IGameConfig gameConfig) {
			var circleData = playerData.GetCircleData(area);
			var circleConfig = gameConfig.Isoul_circles.Where(c => c.area == area).First();

			int required = SoulsRequired (circleConfig);
			int collected = SoulsCollected(circleData, circleConfig);

			return Math.Max (0, required - collected);
		}
	}
}
