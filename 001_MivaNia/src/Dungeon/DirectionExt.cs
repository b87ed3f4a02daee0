/*
 * Converts the eight-way Direction enum into unit grid offsets, rotates and reverses it through
 * fixed lookup switches, snaps a vector to its dominant axis, and draws random directions from
 * Rnd. The offsets treat north as +y and south as -y, matching ToCardinalDirection, which maps +y
 * back to N. The Enumerate methods chain the single-step rotations, so they share their fallback:
 * every switch here returns N for a value outside the eight named members. The Next methods pick
 * one direction per call, while the Iterate methods return a new array of the listed directions in
 * the order Shuffle leaves them.
 */
using TorvaRio.Math;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaNia.Dungeon {
    public static class DirectionExt {

        /// <summary>
        /// x and y are chosen independently: the west group gives x = -1 and the south group gives
        /// y = -1. NW lands in the west group and in the final y branch, giving (-1, 1). A value
        /// outside the eight members reaches both else branches and becomes (1, 1), the same as NE.
        /// </summary>
        public static IntVec2 ToIntVec2(this Direction dir) {
            int x;
            if (dir == Direction.W || dir == Direction.NW || dir == Direction.SW) {
                x = -1;
            } else if (dir == Direction.N || dir == Direction.S) {
                x = 0;
            } else {
                x = 1;
            }
            int y;
            if (dir == Direction.S || dir == Direction.SW || dir == Direction.SE) {
                y = -1;
            } else if (dir == Direction.W || dir == Direction.E) {
                y = 0;
            } else {
                y = 1;
            }
            return new IntVec2(x, y);
        }

        public static bool IsCardinal(this Direction dir) {
            return dir == Direction.N || dir == Direction.E || dir == Direction.W || dir == Direction.S;
        }

        /// <summary>
        /// Unlike the switches below, which map unknown values to N, this reports them: any value
        /// other than the eight members, such as a cast integer, gives false.
        /// </summary>
        public static bool IsValid(this Direction dir) {
            return dir == Direction.N || dir == Direction.E || dir == Direction.W || dir == Direction.S ||
                   dir == Direction.NW || dir == Direction.NE || dir == Direction.SW || dir == Direction.SE;
        }

        /// <summary>
        /// Lazy iterator that yields the start first and then three quarter turns, so N gives N, E,
        /// S, W; the rotation only changes the iterator's own copy of startDir.
        /// </summary>
        public static IEnumerable<Direction> EnumerateCW90(this Direction startDir) {
            for (int i = 0; i < 4; ++i) {
                yield return startDir;
                startDir = startDir.RotateCW90();
            }
        }

        public static IEnumerable<Direction> EnumerateCCW90(this Direction startDir) {
            for (int i = 0; i < 4; ++i) {
                yield return startDir;
                startDir = startDir.RotateCCW90();
            }
        }

        /// <summary>
        /// Eight eighth turns cover the compass once; from N it yields N, NE, E, SE, S, SW, W, NW.
        /// </summary>
        public static IEnumerable<Direction> EnumerateCW45(this Direction startDir) {
            for (int i = 0; i < 8; ++i) {
                yield return startDir;
                startDir = startDir.RotateCW45();
            }
        }

        public static IEnumerable<Direction> EnumerateCCW45(this Direction startDir) {
            for (int i = 0; i < 8; ++i) {
                yield return startDir;
                startDir = startDir.RotateCCW45();
            }
        }

        public static Direction Opposite(this Direction dir) {
            switch (dir) {
            case Direction.N: return Direction.S;
            case Direction.W: return Direction.E;
            case Direction.S: return Direction.N;
            case Direction.E: return Direction.W;
            case Direction.NW: return Direction.SE;
            case Direction.SW: return Direction.NE;
            case Direction.SE: return Direction.NW;
            case Direction.NE: return Direction.SW;
            }
            // Fallback for any value not matched above; the rotation switches below use the same
            // default.
            return Direction.N;
        }

        public static Direction RotateCCW90(this Direction dir) {
            switch (dir) {
            case Direction.N: return Direction.W;
            case Direction.W: return Direction.S;
            case Direction.S: return Direction.E;
            case Direction.E: return Direction.N;
            // Diagonals rotate among themselves, NW to SW, so a quarter turn never turns a
            // diagonal into a cardinal.
            case Direction.NW: return Direction.SW;
            case Direction.SW: return Direction.SE;
            case Direction.SE: return Direction.NE;
            case Direction.NE: return Direction.NW;
            }
            return Direction.N;
        }

        public static Direction RotateCW90(this Direction dir) {
            switch (dir) {
            case Direction.N: return Direction.E;
            case Direction.W: return Direction.N;
            case Direction.S: return Direction.W;
            case Direction.E: return Direction.S;
            case Direction.NW: return Direction.NE;
            case Direction.SW: return Direction.NW;
            case Direction.SE: return Direction.SW;
            case Direction.NE: return Direction.SE;
            }
            return Direction.N;
        }

        public static Direction RotateCCW45(this Direction dir) {
            switch (dir) {
            case Direction.N: return Direction.NW;
            case Direction.W: return Direction.SW;
            case Direction.S: return Direction.SE;
            case Direction.E: return Direction.NE;
            // An eighth turn alternates between diagonal and cardinal, so two calls equal one
            // RotateCCW90.
            case Direction.NW: return Direction.W;
            case Direction.SW: return Direction.S;
            case Direction.SE: return Direction.E;
            case Direction.NE: return Direction.N;
            }
            return Direction.N;
        }

        public static Direction RotateCW45(this Direction dir) {
            switch (dir) {
            case Direction.N: return Direction.NE;
            case Direction.W: return Direction.NW;
            case Direction.S: return Direction.SW;
            case Direction.E: return Direction.SE;
            case Direction.NW: return Direction.N;
            case Direction.SW: return Direction.W;
            case Direction.SE: return Direction.S;
            case Direction.NE: return Direction.E;
            }
            return Direction.N;
        }


        /// <summary>
        /// Snaps to whichever axis has the larger magnitude; a tie goes to the horizontal axis, and
        /// a zero component counts as positive. Examples: (-3, 3) gives W, (0, -1) gives S, (2, 0)
        /// gives E.
        /// </summary>
        public static Direction ToCardinalDirection(this IntVec2 v) {
            // The zero vector has no direction, so N is returned as a default.
            if (v == IntVec2.zero) {
                return Direction.N;
            }
            if (Math.Abs(v.x) >= Math.Abs(v.y)) {
                return (v.x >= 0) ? Direction.E : Direction.W;
            } else {
                return (v.y >= 0) ? Direction.N : Direction.S;
            }
        }

        public static Direction NextCardinalDirection(this Rnd rnd) {
            // Each of 0 to 3 maps to one cardinal direction; the default branch only covers values
            // outside that range.
            switch (rnd.Next(4)) {
            case 0:  return Direction.N;
            case 1:  return Direction.E;
            case 2:  return Direction.S;
            case 3:  return Direction.W;
            default: return Direction.N; // can't happen
            }
        }

        public static IEnumerable<Direction> IterateCardinalDirections(this Rnd rnd) {
            // A new array is built on each call, so callers never share one shuffled order; it is
            // returned after Shuffle has reordered it.
            var dirs = new[] { Direction.N, Direction.S, Direction.W, Direction.E };
            rnd.Shuffle(dirs);
            return dirs;
        }

        public static Direction NextDirection(this Rnd rnd) {
            // Maps 0 to 7 onto all eight members, cardinals first.
            switch (rnd.Next(8)) {
            case 0:  return Direction.N;
            case 1:  return Direction.E;
            case 2:  return Direction.S;
            case 3:  return Direction.W;
            case 4:  return Direction.NE;
            case 5:  return Direction.NW;
            case 6:  return Direction.SE;
            case 7:  return Direction.SW;
            default: return Direction.N; // can't happen
            }
        }

        public static IEnumerable<Direction> IterateDirections(this Rnd rnd) {
            var dirs = new[] { Direction.N, Direction.S, Direction.W, Direction.E, Direction.NE, Direction.NW, Direction.SE, Direction.SW };
            rnd.Shuffle(dirs);
            return dirs;
        }
    }
}
