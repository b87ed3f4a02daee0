/*
 * Looks up a dungeon in a world map by one-based area and dungeon numbers, rejecting values below
 * 1.
 */
using System;
using MivaNia.Util;
using MivaNia.Messages;
using System.Linq;

namespace MivaNia.Util
{
    public static class WorldMapDataExtensions
    {
        public static IWorldMapDungeon GetDungeon(this IWorldMapData map, int area, int dungeon)
        {
            if( area < 1 ) {
                throw new ArgumentException("area is a one based index, it cannot be < 1");
            }

            if( dungeon < 1 ) {
                throw new ArgumentException("dungeon is a one based index, it cannot be < 1");
            }

            // Converts to zero-based positions: area 2, dungeon 3 reads Iareas[1], then its
            // Idungeons[2]; numbers past the end make ElementAt throw ArgumentOutOfRangeException.
            IWorldMapArea dungeonArea = map.Iareas.ElementAt<IWorldMapArea>(area - 1);
            return dungeonArea.Idungeons.ElementAt<IWorldMapDungeon>(dungeon - 1);
        }
    }
}
