namespace MivaNia.Dungeon {
    /// <summary>
    /// The eight compass directions; +y is north. Cardinals are 0-3, so 1 << (int)dir is a bit per
    /// cardinal (Lighting), and values are saved as ints, so they must not change.
    /// </summary>
    public enum Direction {
        N = 0,
        E = 1,
        S = 2,
        W = 3,
        NE = 4,
        NW = 5,
        SE = 6,
        SW = 7
    }
}
