// The library's short example: the caller's part of a game, through the real classes only.
using System;
using System.Linq;
using WordGridGame;

// The first word picks the command, and the argument count must match exactly; anything else
// prints usage and exits with 1.
switch (args)
{
    case ["new", var userId1, var name1, var userId2, var name2]:
        {
            var players = new[] { Player.FindOrCreate(int.Parse(userId1), name1), Player.FindOrCreate(int.Parse(userId2), name2) };
            // Players move in array order, so the first user given plays first.
            var game = new Game(name1 + " v " + name2, players);
            Console.WriteLine("game " + game.GameId);
            Print(game);
            break;
        }
    case ["play", var gameId, var playerId, var row, var col, var direction, var tiles]:
        {
            // Each run reloads the game from the database, so state carries between separate runs.
            var game = new Game(int.Parse(gameId));
            // Direction is parsed ignoring case; tiles use Move.Tiles text, lower case for a
            // blank. A refused move changes nothing, so the old board prints.
            var result = game.PlayMove(int.Parse(playerId), new Move(int.Parse(row), int.Parse(col), Enum.Parse<Direction>(direction, true), tiles));
            Console.WriteLine(result.Item1 ? "legal, score " + result.Item2 : "refused, not found: " + string.Join(" ", result.Item3));
            Print(game);
            break;
        }
    case ["games", var userId, var name]:
        {
            var player = Player.FindOrCreate(int.Parse(userId), name);
            Console.WriteLine("games: " + string.Join(", ", player.GetGameNames(false)));
            Console.WriteLine("your turn: " + string.Join(", ", player.GetGameNames(true)));
            break;
        }
    default:
        Console.WriteLine("usage: new USERID NAME USERID NAME | play GAMEID PLAYERID ROW COL across|down|single TILES | games USERID NAME");
        return 1;
}
return 0;

static void Print(Game game)
{
    string board = game.Board.ToString();
    // Column labels show the last digit only: 0 to 9, then 0 to 6.
    Console.WriteLine("   " + string.Concat(Enumerable.Range(0, 17).Select(col => (col % 10).ToString())));
    for (int row = 0; row < 17; row++)
    {
        // The board string holds 17 characters a row; empty squares, which are spaces, print as
        // dots.
        Console.WriteLine(row.ToString().PadLeft(2) + "|" + board.Substring(row * 17, 17).Replace(' ', '.') + "|");
    }
    foreach (var (player, seat) in game.Players.Select((player, seat) => (player, seat)))
    {
        // No turn marker once the game is finished.
        string turn = game.State == GameState.Finished ? "" : seat == game.CurrentPlayerPosition ? "  <- to play" : "";
        Console.WriteLine($"player {player.PlayerId} {player.Name}: rack {Tile.ToText(player.Tiles)}, score {player.Score}{turn}");
    }
    if (game.State == GameState.Finished) Console.WriteLine("finished");
}
