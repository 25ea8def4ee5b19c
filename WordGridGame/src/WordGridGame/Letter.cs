/*
 * Blank is 0, so Letter values index the tile tables.
 */
namespace WordGridGame {
    public enum Letter {
        Blank = 0, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }
}
