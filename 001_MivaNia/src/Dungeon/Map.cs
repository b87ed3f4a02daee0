/*
 * Stores one stage's grid of byte tiles in a flat row-major array, together with its size and its
 * start and end points. The constructor copies the tiles out of a stage description and Restore
 * copies them from saved data, so the map never shares the source array. Reads through
 * Get(IntVec2) are bounds-checked and return 0 outside the grid, while the index-based Get, Set
 * and GetTiles work on the array directly.
 */
using System;

using TorvaRio.Debug;
using TorvaRio.Math;

using MivaNia.Messages;

namespace MivaNia.Dungeon
{
    public class Map : ISerializableMap
    {
        public Map(IStageDescription stageDesc)
        {
            Width = stageDesc.width;
            Height = stageDesc.height;
            StartPos = new IntVec2(stageDesc.Istart_pos.x, stageDesc.Istart_pos.y);
            EndPos = new IntVec2(stageDesc.Iend_pos.x, stageDesc.Iend_pos.y);

            byte[] tilesSource = stageDesc.map;
            tiles = new byte[tilesSource.Length];
            // Copied so that tiles set during play do not change the stage description's array.
            Array.Copy(tilesSource, tiles, tilesSource.Length);
        }

        private Map()
        {
        }

        public static Map Restore(IGameConfig gameConfig, ISerializableMap src)
        {
            Map result = new Map();
            result.Width = src.Width;
            result.Height = src.Height;
            result.StartPos = new IntVec2(src.IStart.X, src.IStart.Y);
            result.EndPos = new IntVec2(src.IEnd.X, src.IEnd.Y);

            result.tiles = new byte[src.Tiles.Length];
            Array.Copy(src.Tiles, result.tiles, result.tiles.Length);

            return result;
        }

        public int Width { get; private set;}
        public int Height { get; private set;}
        public IntVec2 StartPos { get; private set; }
        public IntVec2 EndPos { get; set; }
        private byte[] tiles;

        /// <summary>
        /// Row-major index: with Width 10, the point (3, 2) maps to 2 * 10 + 3 = 23. No bounds
        /// check is done here.
        /// </summary>
        private int Offset(IntVec2 p)
        {
            return p.y * Width + p.x;
        }

        public byte Get(IntVec2 p)
        {
            // Points outside the grid read as 0, which Tile treats as neither walkable nor room.
            if (p.x < 0 || 
                p.y < 0 || 
                p.x >= Width || 
                p.y >= Height)
                return 0;

            return tiles[Offset(p)];
        }

        public byte Get(int x, int y)
        {
            return Get(new IntVec2(x, y));
        }

        public byte Get(int n)
        {
            // Raw index into the array with no bounds check; valid n runs from 0 to Width * Height
            // - 1.
            return tiles[n];
        }

        public void Set(IntVec2 pos, byte newTile)
        {
            // Unlike Get, there is no bounds check: with Width 10, the point (10, 0) gives offset
            // 10 and writes the tile at (0, 1).
            tiles[Offset(pos)] = newTile;
        }

        public byte[] GetTiles()
        {
            // Returns the live array, not a copy, so writes to it change the map.
            return tiles;
        }

        public Direction GetDoorFacingDirection(IntVec2 pos)
        {
            // Returns the first neighbour direction, in EnumerateCW90 order starting at N, whose
            // tile is a room; neighbours off the grid read as 0 and never count. With no room next
            // to pos the result is N, the same as for a room to the north.
            foreach (Direction dir in DirectionExt.EnumerateCW90(Direction.N))
            {
                if (Tile.IsRoom(Get(pos + dir.ToIntVec2())))
                {
                    return dir;
                }
            }

            return Direction.N;
        }

        #region ISerializableMap implementation
        int ISerializableMap.Width 
        { 
            get 
            { 
                return this.Width; 
            } 
        }
        int ISerializableMap.Height 
        { 
            get 
            { 
                return this.Height; 
            } 
        }

        ISerializablePosition ISerializableMap.IStart 
        { 
            get 
            { 
                return (SerializablePosition)this.StartPos;
            } 
        }

        ISerializablePosition ISerializableMap.IEnd 
        { 
            get 
            { 
                return (SerializablePosition)this.EndPos;
            } 
        }

        byte[] ISerializableMap.Tiles 
        { 
            get 
            { 
                // The live array is handed out here as well, not a copy.
                return this.tiles;
            } 
        }

        #endregion

        public IntVec2 Size
        {
            get { return new IntVec2(Width, Height); }
        }

        public IntRect Bounds
        {
            get { return IntRect.MinSize(IntVec2.zero, Size); }
        }
    }
}
