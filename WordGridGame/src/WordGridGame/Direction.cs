/*
 * Which way a move's tiles run; Single leaves PlayMove to choose.
 */
namespace WordGridGame {
    public enum Direction {
        Across,
        Down,
        Single
    }
}
