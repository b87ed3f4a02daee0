/*
 * Classifies the byte tile codes stored in a Map and converts between torch, empty torch and
 * lantern codes and compass directions. Each wall fixture has one code per side, in the order W,
 * E, S, N. The classifiers combine these codes with the door codes and 0 to decide walkability.
 * The conversion helpers fall back to 0 or Direction.N for codes they do not handle, so that
 * fallback looks the same as a real north result unless the type is checked first.
 */
namespace MivaNia.Dungeon
{
    using TorvaRio.Math;
    
    public static class Tile
    {
        /// <summary>
        /// Lit torch codes; each empty torch code below equals its torch code plus 16, so TorchW 32
        /// pairs with EmptyTorchW 48.
        /// </summary>
        public const byte TorchW = 32;
        public const byte TorchE = 33;
        public const byte TorchS = 34;
        public const byte TorchN = 35;

        public const byte EmptyTorchW = 48;
        public const byte EmptyTorchE = 49;
        public const byte EmptyTorchS = 50;
        public const byte EmptyTorchN = 51;

        public const byte LanternW = 64;
        public const byte LanternE = 65;
        public const byte LanternS = 66;
        public const byte LanternN = 67;

        public const byte DOOR_LOCKED = 100;
        public const byte DOOR_CLOSED = 101;
        public const byte DOOR_OPEN = 102;

        public static bool IsWalkable(this byte type)
        {
            // Code 0, every torch, empty torch and lantern code, and locked or closed doors block
            // movement; open doors and all other codes are walkable.
            return type != 0 && !IsTorch(type) && !IsEmptyTorch(type) && !IsLantern(type) && type != DOOR_CLOSED && type != DOOR_LOCKED;
        }

        public static bool IsRoom(this byte type)
        {
            return type == 10 || type == 11;
        }

        public static bool IsWall(byte type)
        {
            // Locked and closed doors are excluded, so they are neither walkable nor walls, while
            // 0 and the wall fixtures count as walls.
            return ! IsWalkable(type) && type != DOOR_LOCKED && type != DOOR_CLOSED;
        }

        public static bool IsPathway(byte type)
        {
            // Every door code counts as a pathway, locked doors included.
            return type == 20 || type == 200 || IsDoor(type);
        }

        public static bool IsTorch(byte type)
        {
            return type == TorchW || type == TorchE || type == TorchS || type == TorchN;
        }
        
        public static bool IsEmptyTorch(byte type)
        {
            return type == EmptyTorchW || type == EmptyTorchE || type == EmptyTorchS || type == EmptyTorchN;
        }

        public static bool IsLantern(byte type)
        {
            return type == LanternW || type == LanternE || type == LanternS || type == LanternN;
        }

        public static bool IsDoor(byte type)
        {
            return type == DOOR_LOCKED || type == DOOR_CLOSED || type == DOOR_OPEN;
        }

        /// <summary>
        /// Only the four compass directions have a torch code; any other value gives 0.
        /// </summary>
        public static byte GetTorchTile(Direction dir)
        {
            switch (dir)
            {
            case Direction.S:
                return Tile.TorchS;
            case Direction.N:
                return Tile.TorchN;
            case Direction.W:
                return Tile.TorchW;
            case Direction.E:
                return Tile.TorchE;
            }

            return 0;
        }

        /// <summary>
        /// The offset points out of the torch's code: S gives y -1 and N gives y +1, and a
        /// non-torch code gives the zero vector.
        /// </summary>
        public static IntVec2 TorchTileToIntVec2(byte type)
        {
            switch (type)
            {
            case Tile.TorchS:
                return new IntVec2(0, -1);
            case Tile.TorchN:
                return new IntVec2(0, 1);
            case Tile.TorchW:
                return new IntVec2(-1, 0);
            case Tile.TorchE:
                return new IntVec2(1, 0);
            }

            return IntVec2.zero;
        }

        public static Direction TorchTileToDirection(byte type)
        {
            switch (type)
            {
            case Tile.TorchS:
                return Direction.S;
            case Tile.TorchN:
                return Direction.N;
            case Tile.TorchW:
                return Direction.W;
            case Tile.TorchE:
                return Direction.E;
            }

            // Non-torch codes, including lanterns and empty torches, also fall back to N.
            return Direction.N;
        }

        public static Direction TorchOrLanternTileToDirection(byte type)
        {
            switch (type)
            {
            case Tile.TorchS:
            case Tile.LanternS:
                return Direction.S;
            case Tile.TorchN:
            case Tile.LanternN:
                return Direction.N;
            case Tile.TorchW:
            case Tile.LanternW:
                return Direction.W;
            case Tile.TorchE:
            case Tile.LanternE:
                return Direction.E;
            }

            // Empty torch codes are not handled here and fall back to N.
            return Direction.N;
        }

        /// <summary>
        /// Turns a lit torch into its burnt-out code, for example TorchS 34 into EmptyTorchS 50;
        /// other codes give 0.
        /// </summary>
        public static byte TorchTileToEmptyTorch(byte type)
        {
            switch (type)
            {
            case Tile.TorchS:
                return Tile.EmptyTorchS;
            case Tile.TorchE:
                return Tile.EmptyTorchE;
            case Tile.TorchN:
                return Tile.EmptyTorchN;
            case Tile.TorchW:
                return Tile.EmptyTorchW;
            }
            
            return 0;
        }

        /// <summary>
        /// Reverse of TorchTileToEmptyTorch: EmptyTorchN 51 gives TorchN 35, and any other code
        /// gives 0, which is not walkable.
        /// </summary>
        public static byte EmptyTorchTileToTorch(byte type)
        {
            switch (type)
            {
            case Tile.EmptyTorchS:
                return Tile.TorchS;
            case Tile.EmptyTorchE:
                return Tile.TorchE;
            case Tile.EmptyTorchN:
                return Tile.TorchN;
            case Tile.EmptyTorchW:
                return Tile.TorchW;
            }
            
            return 0;
        }
    }
}
