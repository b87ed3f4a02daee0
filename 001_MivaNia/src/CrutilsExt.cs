/*
 * Small grid-geometry extensions: inclusive point and rectangle containment tests against InclMax,
 * taxicab length of a vector, and moving a rectangle by an offset while keeping its size.
 */
using TorvaRio.Math;
using System;

public static class CrutilsExt {

    public static bool Contains(this IntRect rect, IntVec2 v) {
        return v.x >= rect.Min.x && v.y >= rect.Min.y && v.x <= rect.InclMax.x && v.y <= rect.InclMax.y;
    }

    public static bool Contains(this IntRect rect, IntRect other) {
        return other.Min.x >= rect.Min.x && other.Min.y >= rect.Min.y && other.InclMax.x <= rect.InclMax.x && other.InclMax.y <= rect.InclMax.y;
    }

    public static int GetGridMagnitude(this IntVec2 v) {
        // Taxicab length, e.g. (-3, 2) gives 3 + 2 = 5.
        return Math.Abs(v.x) + Math.Abs(v.y);
    }

    public static IntRect Translate(this IntRect rect, IntVec2 v) {
        return IntRect.MinSize(rect.Min + v, rect.Size);
    }
}
