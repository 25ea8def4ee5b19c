/*
 * Represents one user's seat in word grid games: who they are, their tile rack and their score,
 * backed by the Players and GamePlayers tables through sqldata.GetDataContext. FindOrCreate
 * resolves a user id and name to a single Players row, inserting it first when absent, and returns
 * a Player not tied to any game. The two-argument constructor loads the player's rack and score
 * for one specific game. GetGameIDs and GetGameNames list the player's games that are not
 * Finished, optionally only those where it is this player's turn.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using WordGridGame;

namespace WordGridGame {
    [Serializable()]	
    public partial class Player  {

        internal int userId;
        internal int gameId;
        internal int playerId;
        internal FSharpList<Tile> tiles;
        internal int score;
        internal string name;

        public Player(int userId, int gameId, int playerId, string name, int score, FSharpList<Tile> tiles)
        {
            this.userId = userId;
            this.gameId = gameId;
            this.playerId = playerId;
            this.name = name;
            this.score = score;
            this.tiles = tiles;
        }

        /// <summary>
        /// Loads the player of that game: user id and name from Players, rack and score from
        /// GamePlayers.
        /// </summary>
        public Player(int gameId, int playerId)
        {
            var db = sqldata.GetDataContext();
            // Single throws unless the join yields exactly one row, so the player must already be
            // seated in this game.
            var row = (from player in db.Players
                       join gamep in db.GamePlayers on player.Id equals gamep.PlayerId
                       where gamep.GameId == gameId && player.Id == playerId
                       select new { player.UserId, player.UserName, gamep.Tiles, gamep.Score }).Single();
            this.userId = row.UserId;
            this.gameId = gameId;
            this.playerId = playerId;
            this.name = row.UserName;
            this.score = row.Score;
            // The rack is stored as text in GamePlayers and parsed back into tiles here.
            this.tiles = Tile.FromText(row.Tiles);
        }

        public int UserId { get { return this.userId; } }
        public int GameId { get { return this.gameId; } }
        public int PlayerId { get { return this.playerId; } }
        public FSharpList<Tile> Tiles { get { return this.tiles; } set { tiles = value; } }
        public int Score { get { return this.score; } set { score = value; } }
        public string Name { get { return name; } }


        public void TilesFromList(List<Tile> tileList)
        {
            // ListModule.OfSeq builds a new immutable F# list, so later changes to tileList do not
            // alter the rack.
            this.Tiles = ListModule.OfSeq(tileList);
        }

        public static Player FindOrCreate(int userId, string userName)
        {
            var db = sqldata.GetDataContext();
            var res = from player in db.Players
                      where player.UserId == userId && player.UserName == userName
                      select player;
            // Materialising into an F# list lets the switch count rows through TailOrNull: the
            // empty list has a null tail.
            var playerList = Microsoft.FSharp.Collections.SeqModule.ToList(res);
            switch (playerList)
            {
                // No matching row: insert one, then recurse so the new row is read back through
                // the single-match case.
                case var matches when (matches.TailOrNull== null)  :
                    // insert the player
                    string q = "INSERT INTO Players VALUES ({0}, {1})";
                    // The {0} and {1} placeholders are sent as command parameters rather than
                    // spliced into the SQL text, and the result is the number of affected rows.
                    int updateRes = db.DataContext.ExecuteCommand(q, userName, userId);
                    if (updateRes > 0)
                        return FindOrCreate(userId,  userName);
                    else
                        throw new Exception();
                // Exactly one row, because the second tail is null.
                case var matches when (matches.TailOrNull.TailOrNull == null)  :
                        var playerRow = matches.HeadOrDefault;
                        // Game id 0, score 0 and an empty rack mark a player that is not loaded
                        // from any particular game.
                        return new Player(userId, 0, playerRow.Id, userName, 0, FSharpList<Tile>.Empty);
                default :
                    throw new Exception("Duplicate player found.");
            }
        }

        public int[] GetGameIDs(bool myTurnOnly) {
            var db = sqldata.GetDataContext();
            if (myTurnOnly) {
                // A game counts as "my turn" when this player's Position equals the game's
                // CurrentPlayerPosition, for example seat 2 while CurrentPlayerPosition is 2; seat
                // 1 in that game is excluded.
                var res = from game in db.Games
                          join gamep in db.GamePlayers on game.Id equals gamep.GameId
                          where gamep.Position == game.CurrentPlayerPosition && gamep.PlayerId == this.PlayerId && game.GameState != (int)WordGridGame.GameState.Finished
                          select gamep.GameId;
                return SeqModule.ToArray(res);
            } else {
                var res = from game in db.Games
                          join gamep in db.GamePlayers on game.Id equals gamep.GameId
                          where gamep.PlayerId == this.PlayerId && game.GameState != (int)WordGridGame.GameState.Finished
                          select gamep.GameId;
                return SeqModule.ToArray(res);
            }
        }

        /// <summary>
        /// Uses the same join and filters as GetGameIDs but returns the game names instead of the
        /// ids.
        /// </summary>
        public string[] GetGameNames(bool myTurnOnly) {
            var db = sqldata.GetDataContext();
            if (myTurnOnly)
            {
                var res = from game in db.Games
                          join gamep in db.GamePlayers on game.Id equals gamep.GameId
                          where gamep.Position == game.CurrentPlayerPosition && gamep.PlayerId == this.PlayerId && game.GameState != (int)WordGridGame.GameState.Finished
                          select game.Name;
                return SeqModule.ToArray(res);
            }
            else {
                var res = from game in db.Games
                          join gamep in db.GamePlayers on game.Id equals gamep.GameId
                          where gamep.PlayerId == this.PlayerId && game.GameState != (int)WordGridGame.GameState.Finished
                          select game.Name;
                return SeqModule.ToArray(res);
            }
    }


        

    }
}
