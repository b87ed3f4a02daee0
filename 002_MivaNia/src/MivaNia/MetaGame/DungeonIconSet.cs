/*
 * Picks a world-map dungeon sprite: boss dungeons read from the boss array and all others from
 * normal, and the dungeon state picks the index.
 */
using UnityEngine;
using System;
using MivaNia.Messages;

namespace MivaNia.MetaGame
{
    [Serializable]
    public class DungeonIconSet
    {
        public Sprite[] normal;
        public Sprite[] gate;
        public Sprite[] boss;

        public int area = 1;

        public Sprite GetDungeonIcon(IWorldMapDungeon dungeon)
        {
            Sprite[] icons = normal;

            if (dungeon.boss_dungeon)
            {
                icons = boss;
            }

            switch (dungeon.state)
            {
                case WorldMapDungeonState.unlocked:
                    return icons[0];

                // Visited and locked dungeons share the sprite at index 1.
                case WorldMapDungeonState.visited:
                    return icons[1];

                case WorldMapDungeonState.locked:
                    return icons[1];

                case WorldMapDungeonState.finished:
                    // Finished dungeons use indices 2 to 5, chosen by crowns clamped to 0 to 3.
                    // For example, 2 crowns gives icons[4], so an array needs six sprites for this
                    // case.
                    return icons[2 + Mathf.Clamp(dungeon.crowns, 0, 3)];

                default:
                    throw new Exception("Should not reach this line");
            }
        }
    }
}
