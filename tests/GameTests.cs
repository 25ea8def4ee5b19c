/*
 * Exercises Game against the shared database and queues. Each test seats fresh players, overwrites
 * the first seat's rack, the board and the bag by SQL, then loads the game again by id so the
 * object sees those edits. Moves are always made for seat 0, and results are checked on the
 * playing object and on a copy reloaded by id.
 */
using System;
using System.Linq;
using FsAzureHelper;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.WindowsAzure.ServiceRuntime;
using WordGridGame;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Each seat gets a fresh random user, so tests don't share players.
    /// </summary>
    static Game NewGame(params string[] names) => new Game("game", names.Select(PlayerTests.NewPlayer).ToArray());

    /// <summary>
    /// Boards are 289-character strings of 17 rows of 17, read row by row. Padding left to
    /// row*17+col plus the word's length starts the word at that cell. For example, row 8, col 7,
    /// "CAT" gives 143 spaces then CAT, and an empty word gives an empty board.
    /// </summary>
    static string BoardWith(int row, int col, string across) => across.PadLeft(row * 17 + col + across.Length).PadRight(289);

    /// <summary>A new game whose first seat has that rack, on that board, with that bag where given, loaded back.</summary>
    static Game Setup(string rack, string board, string bag = null, int players = 2)
    {
        Game game = NewGame(new[] { "ann", "bob" }.Take(players).ToArray());
        var data = sqldata.GetDataContext().DataContext;
        data.ExecuteCommand("UPDATE gameplayers SET tiles = {0} WHERE gameid = {1} AND position = 0", rack, game.GameId);
        // A null bag keeps the bag as dealt, written back as text.
        data.ExecuteCommand("UPDATE games SET board = {0}, tilebag = {1} WHERE id = {2}", board, bag ?? Tile.ToText(game.TileBag), game.GameId);
        // Only the reloaded game sees the SQL edits; the one built above still holds its dealt
        // rack.
        return new Game(game.GameId);
    }

    /// <summary>
    /// Returns whether the move was accepted, its score and the words not found.
    /// </summary>
    static Tuple<bool, int, FSharpList<string>> Play(Game game, int row, int col, Direction direction, string tiles) =>
        game.PlayMove(game.Players[0].PlayerId, new Move(row, col, direction, tiles));

    /// <summary>
    /// Boxed value tuple, so snapshots are equal only when turn, state, board, bag and each
    /// player's id, rack and score all match.
    /// </summary>
    static object State(Game game) => (game.CurrentPlayerPosition, game.State, game.Board.ToString(), Tile.ToText(game.TileBag),
        string.Join(",", game.Players.Select(player => (player.PlayerId, Tile.ToText(player.Tiles), player.Score))));

    [Fact]
    public void SetUpMakesQueuesAndRecyclesOnlyForAnotherSetting()
    {
        Game game = NewGame("ann");
        Assert.True(FSharpAsync.RunSynchronously(game.lookupQueue.ExistsAsync(), null, null));
        Assert.True(FSharpAsync.RunSynchronously(game.resultsQueue.ExistsAsync(), null, null));
        string setting = RoleEnvironment.GetConfigurationSettingValue("DataConnectionString");
        int recycles = RoleEnvironment.RecycleRequests;
        // Writing the setting back with its own value must not request a recycle.
        RoleEnvironment.ChangeConfigurationSetting("DataConnectionString", setting);
        Assert.Equal(recycles, RoleEnvironment.RecycleRequests);
        RoleEnvironment.ChangeConfigurationSetting("DataConnectionString", "UseDevelopmentStorage=true;DevelopmentStorageProxyUri=http://localhost");
        // Switching away and back is expected to raise the count by exactly one.
        RoleEnvironment.ChangeConfigurationSetting("DataConnectionString", setting);
        Assert.Equal(recycles + 1, RoleEnvironment.RecycleRequests);
    }

    [Fact]
    public void NewGameDealsFromAFullBagAndSeatsInOrder()
    {
        Game game = NewGame("ann", "bob");
        // A full bag holds 100 tiles, and two racks of 7 take 14.
        Assert.Equal(100 - 14, game.TileBag.Length);
        Assert.All(game.Players, player => Assert.Equal(7, player.Tiles.Length));
        var counts = game.TileBag.Concat(game.Players.SelectMany(player => player.Tiles)).CountBy(tile => tile.LetterValue).ToDictionary();
        // Bag and racks together hold 27 kinds: the 26 letters and the blank.
        Assert.Equal(27, counts.Count);
        Assert.Equal((2, 12, 1), (counts[Letter.Blank], counts[Letter.E], counts[Letter.Z]));
        Assert.Equal(game.Players.Select(player => player.PlayerId), new Game(game.GameId).Players.Select(player => player.PlayerId));
    }

    [Fact]
    public void LoadedGameEqualsPlayedGame()
    {
        Game game = Setup("CATSDOG", BoardWith(0, 0, ""));
        Assert.True(Play(game, 8, 7, Direction.Across, "CAT").Item1);
        Assert.Equal(State(game), State(new Game(game.GameId)));
    }

    [Fact]
    public void PlayerFoundById()
    {
        Game game = NewGame("ann", "bob");
        Assert.Same(game.Players[1], game.GetPlayer(game.Players[1].PlayerId));
        Assert.ThrowsAny<Exception>(() => game.GetPlayer(-1));
    }

    [Fact]
    public void WordsCheckedBlockingAndAsync()
    {
        Game game = NewGame("ann");
        var words = ListModule.OfArray(new[] { "cat", "qzx" });
        var verdicts = new[] { Tuple.Create("cat", true), Tuple.Create("qzx", false) };
        Assert.Equal(verdicts, game.CheckWords(words));
        Assert.Equal(verdicts, FSharpAsync.RunSynchronously(game.CheckWordsAsync(words), null, null));
    }

    [Fact]
    public void LegalMoveScoresRefillsAndPassesTheTurn()
    {
        Game game = Setup("C_TSDOG", BoardWith(0, 0, ""));
        // In "CaT" the lowercase a plays the rack's blank as an A.
        Assert.Equal(Tuple.Create(true, 4, FSharpList<string>.Empty), Play(game, 8, 7, Direction.Across, "CaT"));
        // Three tiles left the rack and three came from the bag, so 86 become 83 and the kept SDOG
        // leads the refilled rack. The turn then passes to seat 1.
        Assert.Equal((4, 7, "SDOG", 100 - 14 - 3, 1), (game.Players[0].Score, game.Players[0].Tiles.Length,
            Tile.ToText(game.Players[0].Tiles).Substring(0, 4), game.TileBag.Length, game.CurrentPlayerPosition));
        // The stored board keeps the blank's letter in lowercase.
        Assert.Equal(BoardWith(8, 7, "CaT"), new Game(game.GameId).Board.ToString());
    }

    [Fact]
    public void RefusedMoveNamesUnknownWordsAndChangesNothing()
    {
        // CAT lies on row 8, columns 7 to 9, so a tile at (9,9) sits under the T.
        Game game = Setup("ONQ____", BoardWith(8, 7, "CAT"));
        object before = State(game);
        Assert.Equal(Tuple.Create(false, 0, ListModule.OfArray(new[] { "OQ" })), Play(game, 9, 9, Direction.Across, "OQ"));
        Assert.Equal(before, State(game));
        // Neither the object nor the stored game changes.
        Assert.Equal(before, State(new Game(game.GameId)));
        // ON at (9,9) also forms TO downward with the T above.
        Assert.Equal(Tuple.Create(true, 4, FSharpList<string>.Empty), Play(game, 9, 9, Direction.Across, "ON"));
    }

    [Fact]
    public void LoneTileTakesTheDirectionOfItsNeighbours()
    {
        Game game = Setup("O______", BoardWith(8, 7, "CAT"));
        // The O's only neighbour is the T directly above, so the single tile reads downward as TO.
        Assert.Equal(Tuple.Create(true, 2, FSharpList<string>.Empty), Play(game, 9, 9, Direction.Single, "O"));
    }

    [Fact]
    public void GameEndsWhenBagAndRackRunOut()
    {
        Game game = Setup("DOG", BoardWith(0, 0, ""), bag: "", players: 1);
        Assert.True(Play(game, 8, 8, Direction.Across, "DOG").Item1);
        Assert.Equal(GameState.Finished, new Game(game.GameId).State);
        // Finished games drop out of the unfinished list.
        Assert.Empty(game.Players[0].GetGameIDs(false));
    }
}
