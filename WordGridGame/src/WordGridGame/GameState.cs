/*
 * Stored as its integer in the games row; 0 is in progress.
 */
namespace WordGridGame {
    public enum GameState {
        InProgress = 0,
        Finished = 1
    }
}
