/*
 * Builds two fixed stage descriptions once, in the constructor, and exposes them as read-only
 * properties: one for stage completion and one for dungeon completion. Each map is a byte array
 * indexed row by row as y * width + x. Both have empty monster and item lists and end position (0,
 * 0).
 */
using System.Collections.Generic;
using MivaNia.Messages;

namespace MivaNia.Dungeon {

    public class UiStages {

        /// <summary>
        /// Fraction of the stage-complete map's width where its corridor strip and start position
        /// sit.
        /// </summary>
        public const float corridorRelPos = 0.7f;
        
        public UiStages()
        {
            createStageCompletedStageDescription();
            createDungeonCompleteStageDescription();
        }

        public StageDescription stageCompleteStageDesc { get; private set; }

        public StageDescription dungeonCompleteStageDesc { get; private set; }
        
        private void createStageCompletedStageDescription()
        {
            int width = 60, height = 40;

            // The loops fill the map column by column, but the index y * width + x keeps a
            // row-major layout.
            var map = new byte[width * height];
            
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    int pos = y * width + x;
                    map[pos] = 0;
                    // room somewhere. default room is very fancy, though
                    if (x <= (int) (width * corridorRelPos + 1) && x >= (int) (width * corridorRelPos - 1) && y != 0 && y != height - 1) {
                        map[pos] = 200;
                    }
                }
            }

            stageCompleteStageDesc = new StageDescription();
            stageCompleteStageDesc.width = width;
            stageCompleteStageDesc.height = height;
            stageCompleteStageDesc.map = map;
            
            StagePosition start_pos = new StagePosition();
            // The start lies at the truncated strip-centre column and the middle row (20 of 40),
            // inside the strip.
            start_pos.x = (int) (width * corridorRelPos);
            start_pos.y = height / 2;
            stageCompleteStageDesc.start_pos = start_pos;
            
            StagePosition end_pos = new StagePosition();
            end_pos.x = 0;
            end_pos.y = 0;
            stageCompleteStageDesc.end_pos = end_pos;
            
            stageCompleteStageDesc.monsters = new List<MonsterDescription>(0);
            
            stageCompleteStageDesc.items = new List<ItemDescription>(0);
        }
        
        private void createDungeonCompleteStageDescription()
        {
            int width = 40, height = 40;

            var map = new byte[width * height];
            
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    int pos = y * width + x;
                    // Interior cells get value 10, and the one-cell border keeps 0.
                    map[pos] = 10;
                    if (x == 0 || y == 0 || x == width -1 || y == height -1) {
                        map[pos] = 0;
                    }
                }
            }
            dungeonCompleteStageDesc = new StageDescription();
            dungeonCompleteStageDesc.width = width;
            dungeonCompleteStageDesc.height = height;
            dungeonCompleteStageDesc.map = map;
            
            StagePosition start_pos = new StagePosition();
            // Start at the centre, (20, 20) on the 40 by 40 map.
            start_pos.x = width / 2;
            start_pos.y = height / 2;
            dungeonCompleteStageDesc.start_pos =  start_pos;
            
            StagePosition end_pos = new StagePosition();
            end_pos.x = 0;
            end_pos.y = 0;
            dungeonCompleteStageDesc.end_pos =  end_pos;
            
            dungeonCompleteStageDesc.monsters = new List<MonsterDescription>(0);
            
            dungeonCompleteStageDesc.items = new List<ItemDescription>(0);
        }
    }
}
