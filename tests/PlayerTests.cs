/*
 * Checks how players are found or created by user id and name, which games they list, and how a
 * player is loaded for one game. Rows are edited by SQL between calls to reach states the API
 * alone doesn't produce.
 */
using System;
using System.Linq;
using WordGridGame;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// A random user id gives each call a fresh player; the game tests use it too.
    /// </summary>
    internal static Player NewPlayer(string name) => Player.FindOrCreate(Random.Shared.Next(), name);

    [Fact]
    public void FindOrCreateCreatesOnceThenFinds()
    {
        int userId = Random.Shared.Next();
        Player created = Player.FindOrCreate(userId, "ann");
        Assert.True(created.PlayerId > 0);
        Assert.Equal(created.PlayerId, Player.FindOrCreate(userId, "ann").PlayerId);
        // The same user under another name is a separate player.
        Assert.NotEqual(created.PlayerId, Player.FindOrCreate(userId, "bob").PlayerId);
        // A second row for the same user and name makes the lookup throw a plain Exception.
        sqldata.GetDataContext().DataContext.ExecuteCommand("INSERT INTO Players VALUES ({0}, {1})", "ann", userId);
        Assert.Throws<Exception>(() => Player.FindOrCreate(userId, "ann"));
    }

    [Fact]
    public void GamesListedAllOrOnTurnUnfinishedOnly()
    {
        Player ann = NewPlayer("ann"), bob = NewPlayer("bob");
        var first = new Game("first", new[] { ann, bob });
        var second = new Game("second", new[] { bob, ann });
        Assert.Equal(new[] { first.GameId, second.GameId }, ann.GetGameIDs(false).Order());
        // Only in the first game does ann sit first and hold the turn.
        Assert.Equal(new[] { first.GameId }, ann.GetGameIDs(true));
        Assert.Equal(new[] { "second" }, bob.GetGameNames(true));
        sqldata.GetDataContext().DataContext.ExecuteCommand("UPDATE games SET gamestate = {0} WHERE id = {1}", (int)GameState.Finished, first.GameId);
        Assert.Equal(new[] { "second" }, ann.GetGameNames(false));
        // With the first game finished, ann holds the turn nowhere, because bob moves first in the
        // second.
        Assert.Empty(ann.GetGameIDs(true));
    }

    [Fact]
    public void PlayerOfGameLoadsRackAndScore()
    {
        Player ann = NewPlayer("ann");
        var game = new Game("load", new[] { ann });
        sqldata.GetDataContext().DataContext.ExecuteCommand("UPDATE gameplayers SET score = 12 WHERE gameid = {0}", game.GameId);
        var loaded = new Player(game.GameId, ann.PlayerId);
        Assert.Equal((ann.UserId, "ann", game.GameId, 12), (loaded.UserId, loaded.Name, loaded.GameId, loaded.Score));
        Assert.Equal(7, loaded.Tiles.Length);
        Assert.Equal(Tile.ToText(ann.Tiles), Tile.ToText(loaded.Tiles));
    }
}
