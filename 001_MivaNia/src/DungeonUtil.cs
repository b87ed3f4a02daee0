using System;
using MivaNia.Dungeon;

namespace MivaNia {

    public class DungeonUtil
    {
        public DungeonUtil ()
        {
        }



        // calculate how much of a completed dungeon a user has done, in percent,
        // as the average over all categories that are present in the dungeon
        public static int GetCompletionPercentage (ShowDungeonCompletedScreenEvent e) {
            // Secrets are passed as 0/0, so they never count.
            return GetCompletionPercentage (e.monstersKilled, e.monsterCount, e.tilesExplored, e.tileCount, e.goldCollected, e.goldCount, 0, 0);
        }
        
        /// <summary>
        /// A category counts only when its total is above zero, and each category is capped at 100.
        /// Example: kills 5/10 gives 50 and tiles 80/80 gives 100, so the result is 75. With no
        /// categories the result is 100.
        /// </summary>
        public static int GetCompletionPercentage (int monstersKilled, int monsterCount, int tilesExplored, int tileCount, int goldCollected, int goldCount, int secretsOpened, int secretCount) {
            int valueSum = 0;
            int valueCount = 0;

            if (monsterCount > 0) {
                valueSum += Math.Min (100, monstersKilled * 100 / monsterCount);
                valueCount += 1;
            }

            if (tileCount > 0) {
                valueSum += Math.Min (100, tilesExplored * 100 / tileCount);
                valueCount += 1;
            }

            if (goldCount > 0) {
                valueSum += Math.Min (100, goldCollected * 100 / goldCount);
                valueCount += 1;
            }

            if (secretCount > 0) {
                valueSum += Math.Min (100, secretsOpened * 100 / secretCount);
                valueCount += 1;
            }

            if (valueCount > 0) {
                return valueSum / valueCount;
            }
			
            return 100;
        }
        
        // calculate the number of crowns a user has earned for completing a dungeon
        // one for completing it, one for killing all monsters and one for exploring all tiles
        public static int CountCrowns (ShowDungeonCompletedScreenEvent e) {
            return CountCrowns (e.monstersKilled, e.monsterCount, e.tilesExplored, e.tileCount);
        }

        /// <summary>
        /// Always at least 1. A zero count already meets its condition, so it awards its crown.
        /// </summary>
        public static int CountCrowns (int monstersKilled, int monsterCount, int tilesExplored, int tileCount) {
            return 1 + (monstersKilled < monsterCount ? 0 : 1) + (tilesExplored < tileCount ? 0 : 1);
        }
    }
}
