/*
 * Checks the letter and point tables for tiles, the text form of tiles and boards, and that
 * copying a board leaves its source untouched.
 */
using System;
using System.Linq;
using WordGridGame;
using Xunit;

// The game tests share the lookup and results queues, and the queue tests the game's storage account.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TileTests
{
    [Fact]
    public void TablesGiveLettersAndPoints()
    {
        var q = new Tile(Letter.Q);
        Assert.Equal(('Q', 10), (q.LetterChar, q.PointValue));
        var blank = new Tile(Letter.Blank);
        Assert.Equal(('_', 0), (blank.LetterChar, blank.PointValue));
    }

    [Fact]
    public void TilesFromTextAndBack()
    {
        // '_' is an unassigned blank, and a lowercase letter is a blank standing for that letter.
        var tiles = Tile.FromText("_Qe").ToArray();
        Assert.Equal(new[] { Letter.Blank, Letter.Q, Letter.Blank }, tiles.Select(tile => tile.LetterValue));
        Assert.Null(tiles[0].BlankLetter);
        Assert.Equal(Letter.E, tiles[2].BlankLetter.Value);
        // Tile text drops a blank's letter, unlike board text.
        Assert.Equal("_Q_", Tile.ToText(Tile.FromText("_Qe")));
        Assert.ThrowsAny<ArgumentException>(() => Tile.FromText("Q1"));
    }

    [Fact]
    public void BoardReadsAndWritesBack()
    {
        // PadLeft to 146 puts "CaT" at cells 143 to 145, which are row 8, columns 7 to 9.
        string text = "CaT".PadLeft(17 * 8 + 10).PadRight(289);
        var board = new GameBoard(text);
        Assert.Equal(text, board.ToString());
        Assert.Equal(Letter.A, board.Item(8, 8).Value.BlankLetter.Value);
        // A bad board character throws InvalidOperationException, not the ArgumentException raised
        // for tile text.
        Assert.Throws<InvalidOperationException>(() => new GameBoard(text.Replace("CaT", "C1T")));
        Assert.Equal(new string(' ', 289), new GameBoard().ToString());
    }

    [Fact]
    public void BoardCopyLeavesItsSource()
    {
        var board = new GameBoard("X".PadRight(289));
        // The copy gets its own rows, so writing cell (0,1) in it changes only the copy.
        var copy = new GameBoard(board);
        copy.board[0][1] = Microsoft.FSharp.Core.FSharpOption<Tile>.Some(new Tile('Y'));
        Assert.Equal("XY".PadRight(289), copy.ToString());
        Assert.Equal("X".PadRight(289), board.ToString());
    }
}
