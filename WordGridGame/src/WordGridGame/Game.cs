/*
 * Keeps one game of a word-laying board game: the board, a shuffled tile bag, the racks, the
 * scores and the turn, persisted in the games and gameplayers rows through sqldata. A Game is
 * either built new, which deals racks and inserts its rows, or loaded by id. Both ways bind the
 * lookup and results queues through the storage account that the static constructor makes.
 * PlayMove lays tiles on newBoard, a copy of board, collects the main and cross words with
 * WordThrough, which reads newBoard, and sends them over the queues to the dictionary service.
 * Only when all of them are found does it score, refill the rack, pass the turn and save.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Linq;
using Microsoft.WindowsAzure;
using Microsoft.WindowsAzure.StorageClient;
using Closures;

namespace WordGridGame {
    public class Game {

        /// <summary>
        /// How many tiles of each letter a new bag holds, blank first: the standard English 100.
        /// </summary>
        internal static readonly int[] tilePopulation = new int[]{2, 9, 2, 2, 4, 12, 2, 3, 2, 9, 1, 1, 4, 2, 6, 8, 2, 1, 6, 4, 6, 4, 2, 2, 1, 2, 1};
        /// <summary>
        /// Set once by the static constructor and shared by every Game.
        /// </summary>
        internal static CloudStorageAccount storageAccount;

        internal int gameId;
        internal string name;
        internal Player[] players;
        /// <summary>
        /// Index into players of the seat to move, kept below players.Length by the wrap in
        /// PlayMove.
        /// </summary>
        internal int currentPlayerPosition;
        internal GameState gameState;
        internal GameBoard board;
        /// <summary>
        /// PlayMove's working copy; it replaces board only after every word is found.
        /// </summary>
        internal GameBoard newBoard;
        /// <summary>
        /// Draws take from the front, so the shuffled order is the draw order.
        /// </summary>
        internal FSharpList<Tile> tileBag;
        internal CloudQueue lookupQueue;
        internal CloudQueue resultsQueue;

        /// <summary>
        /// The storage account takes the DataConnectionString setting through ConfigSettingEventBinder,
        /// which also asks the host to recycle when that setting changes to a value the account
        /// cannot take.
        /// </summary>
        static Game() {
            CloudStorageAccount.SetConfigurationSettingPublisher(new TileTables.ConfigSettingEventBinder().Invoke);
            storageAccount = CloudStorageAccount.FromConfigurationSetting("DataConnectionString");
        }

        /// <summary>
        /// Starts a game: a shuffled bag, a rack of 7 for each player, the game row, and the players
        /// seated in the order of the array.
        /// </summary>
        public Game(string name, Player[] players) {
            // Both constructors bind the queues first, so any Game can check words.
            this.BindQueues();
            Tile[] bag = SeqModule.ToArray(new TileTables.TilePopulationSequence(tilePopulation, 0, 0, Letter.Blank, null, null, 0, null));
            Random.Shared.Shuffle(bag);
            this.tileBag = ListModule.OfArray(bag);
            this.name = name;
            this.players = players;
            this.board = new GameBoard();
            this.gameState = GameState.InProgress;
            foreach (Player player in players) {
                // With two players and the full bag of 100, 14 tiles are dealt and the saved bag
                // holds 86.
                player.TilesFromList(new List<Tile>(this.DrawTiles(7)));
            }
            var db = sqldata.GetDataContext();
            var gameRow = new sqldata.ServiceTypes.Games { Name = name, GameState = (int)this.gameState, CurrentPlayerPosition = 0, Board = this.board.ToString(), TileBag = Tile.ToText(this.tileBag) };
            db.Games.Add(gameRow);
            db.SaveChanges();
            // SaveChanges fills in the generated Id, which the seat rows below need.
            this.gameId = gameRow.Id;
            // Seats come before SavePlayer, which is an UPDATE and writes nothing without a seat
            // row.
            ArrayModule.IterateIndexed(new TileTables.AddPlayerToGameInvoker(this.gameId), players);
            foreach (Player player in players) {
                player.gameId = this.gameId;
                this.SavePlayer(player);
            }
        }

        /// <summary>
        /// Single throws when no games row has this id.
        /// </summary>
        public Game(int gameId) {
            this.BindQueues();
            var db = sqldata.GetDataContext();
            var gameFromDb = db.Games.Single(game => game.Id == gameId);
            // Ordering by Position makes each array index the seat that currentPlayerPosition
            // counts.
            int[] playerIds = (from gamep in db.GamePlayers
                               where gamep.GameId == gameId
                               orderby gamep.Position
                               select gamep.PlayerId).ToArray();
            this.gameId = gameId;
            this.name = gameFromDb.Name;
            this.players = ArrayModule.Map(new TileTables.PlayerFromDbFactory(gameFromDb), playerIds);
            this.currentPlayerPosition = gameFromDb.CurrentPlayerPosition;
            this.gameState = (GameState)gameFromDb.GameState;
            this.board = new GameBoard(gameFromDb.Board);
            this.tileBag = ListModule.OfSeq(SeqModule.Map(new TileTables.CharToTileMapper(), gameFromDb.TileBag));
        }

        /// <summary>
        /// A new context on every read, so PlayMove's two updates run as separate commands.
        /// </summary>
        internal static sqldata.ServiceTypes.SimpleDataContext DataContext { get { return sqldata.GetDataContext(); } }

        public int GameId { get { return this.gameId; } }
        public string Name { get { return this.name; } }
        public Player[] Players { get { return this.players; } }
        public int CurrentPlayerPosition { get { return this.currentPlayerPosition; } }
        public GameState State { get { return this.gameState; } }
        public GameBoard Board { get { return this.board; } }
        public FSharpList<Tile> TileBag { get { return this.tileBag; } }

        /// <summary>
        /// Gets the lookup and results queues, making them where they are missing.
        /// </summary>
        internal void BindQueues() {
            CloudQueueClient queueClient = storageAccount.CreateCloudQueueClient();
            this.lookupQueue = queueClient.GetQueueReference("lookup");
            this.resultsQueue = queueClient.GetQueueReference("results");
            FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            FSharpAsync.RunSynchronously(builder.Delay(new TileTables.LookupQueueBindAsync { @this = this, builder = builder }), null, null);
        }

        public Player GetPlayer(int playerId) {
            QueryBuilder builder = ExtraTopLevelOperators.query;
            // ExactlyOne throws unless exactly one player has that id.
            return builder.ExactlyOne(builder.Select(builder.Where(builder.For(builder.Source(this.players), new TileTables.PlayerQueryYield(builder)), new TileTables.PlayerIdMatcher(playerId)), new TileTables.PlayerIdentity()));
        }

        /// <summary>
        /// Sends the words to the lookup queue and blocks until their verdicts come back on the
        /// results queue.
        /// </summary>
        public FSharpList<Tuple<string, bool>> CheckWords(FSharpList<string> words) {
            // A fresh GUID heads the request so this call's reply can be picked out on the shared
            // results queue.
            string messageHeader = Guid.NewGuid().ToString();
            // The header, then one word a line, joined by newlines.
            this.lookupQueue.AddMessage(new CloudQueueMessage(StringModule.Concat("\n", FSharpList<string>.Cons(messageHeader, words))));
            FSharpList<string> lines = new TileTables.ResultsPoller { @this = this, messageHeader = messageHeader }.Invoke(0);
            // A reply line such as "CAT true" becomes ("CAT", true).
            return ListModule.Map(new TileTables.StatusTupleParser(), ListModule.Map(new TileTables.SpaceSplitter(), lines));
        }

        public FSharpAsync<FSharpList<Tuple<string, bool>>> CheckWordsAsync(FSharpList<string> words) {
            FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            // Delayed: nothing is sent until the async runs.
            return builder.Delay(new TileTables.PublishMoveAsync { @this = this, words = words, builder = builder });
        }

        /// <summary>
        /// One look through the results queue for the reply with this header.
        /// </summary>
        public FSharpAsync<FSharpOption<FSharpList<string>>> TryFindResponse(string messageHeader) {
            FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
            return builder.Delay(new TileTables.MessageBatchPollAsync { @this = this, messageHeader = messageHeader, builder = builder });
        }

        /// <summary>
        /// Plays the move for that player on a copy of the board. Legal when the dictionary finds
        /// every word it forms: then the player scores them, the board, rack, bag and turn move on
        /// and all is saved. Otherwise nothing changes. Gives whether it was legal, the score and
        /// the words not found.
        /// </summary>
        public Tuple<bool, int, FSharpList<string>> PlayMove(int playerId, Move move) {
            this.newBoard = new GameBoard(this.board);
            Direction direction = move.Direction;
            // A one-tile move takes the direction with more neighbouring tiles: 2 above and 0 to
            // the left gives Down, and a tie gives Across.
            if (direction == Direction.Single) {
                int above = SeqModule.Length(new TileTables.NeighbourAboveTiles(this, move, 0, null));
                int left = SeqModule.Length(new TileTables.NeighbourLeftTiles(this, move, 0, null));
                direction = above > left ? Direction.Down : Direction.Across;
            }
            int rowStep = direction == Direction.Down ? 1 : 0;
            int colStep = 1 - rowStep;
            FSharpList<Tile> played = Tile.FromText(move.Tiles);
            var placed = new List<Tuple<int, int>>();
            int row = move.Row;
            int col = move.Col;
            // Filled squares are skipped, so the word runs through tiles already down: Across from
            // (7, 3) with (7, 4) filled, "AT" puts T at (7, 5).
            foreach (Tile tile in played) {
                while (this.newBoard.board[row][col] != null) {
                    row += rowStep;
                    col += colStep;
                }
                this.newBoard.board[row][col] = FSharpOption<Tile>.Some(tile);
                placed.Add(Tuple.Create(row, col));
            }
            // The main word is kept even when it is one tile long.
            var words = new List<FSharpList<Tile>> { this.WordThrough(placed[0].Item1, placed[0].Item2, rowStep, colStep) };
            foreach (var square in placed) {
                // Cross words run perpendicular at each placed square; only runs of two or more
                // count.
                FSharpList<Tile> crossWord = this.WordThrough(square.Item1, square.Item2, colStep, rowStep);
                if (crossWord.Length > 1) {
                    words.Add(crossWord);
                }
            }
            FSharpList<Tuple<string, bool>> results = FSharpAsync.RunSynchronously(this.CheckWordsAsync(ListModule.OfSeq(words.Select(WordText))), null, null);
            if (!ListModule.ForAll(new TileTables.SecondItemSelector(), results)) {
                // Refused: score 0 and the words found false, with board, racks, bag and turn
                // unchanged.
                return Tuple.Create(false, 0, ListModule.Map(new TileTables.FirstItemSelector(), ListModule.Filter(new TileTables.SecondItemInverter(), results)));
            }
            // Every tile of every word scores, including board tiles and tiles shared by two
            // words: CAT across and AT down through its A count the A twice.
            int score = words.Sum(word => word.Sum(tile => tile.PointValue));
            Player player = ArrayModule.Find(new TileTables.PlayerIdFilter(playerId), this.players);
            FSharpList<Tile> rack = player.Tiles;
            foreach (Tile tile in played) {
                // Each played tile removes the first matching rack tile; no match makes FindIndex
                // throw before the board, rack or score change.
                rack = ListModule.RemoveAt(ListModule.FindIndex(new TileTables.SameLetterMatcher(tile), rack), rack);
            }
            player.Score += score;
            // Refills to 7 as far as the bag allows: 3 left draws 4, but a bag of 2 gives 2.
            player.TilesFromList(new List<Tile>(ListModule.Append(rack, this.DrawTiles(7 - rack.Length))));
            this.board = this.newBoard;
            // An empty bag and rack ends the game without passing the turn; otherwise the turn
            // wraps, seat 1 of 2 passing to 0.
            if (this.tileBag.IsEmpty && player.Tiles.IsEmpty) {
                this.gameState = GameState.Finished;
            } else {
                this.currentPlayerPosition = (this.currentPlayerPosition + 1) % this.players.Length;
            }
            DataContext.ExecuteCommand("UPDATE games SET board = {0}, tilebag = {1}, gamestate = {2}, currentplayerposition = {3} WHERE id = {4}",
                this.board.ToString(), Tile.ToText(this.tileBag), (int)this.gameState, this.currentPlayerPosition, this.gameId);
            this.SavePlayer(player);
            return Tuple.Create(true, score, FSharpList<string>.Empty);
        }

        internal FSharpList<Tile> DrawTiles(int count) {
            FSharpList<Tile> drawn = ListModule.Truncate(count, this.tileBag);
            // Skipping drawn.Length, not count, lets a short bag empty without error.
            this.tileBag = ListModule.Skip(drawn.Length, this.tileBag);
            return drawn;
        }

        internal void SavePlayer(Player player) {
            DataContext.ExecuteCommand("UPDATE gameplayers SET tiles = {0}, score = {1} WHERE gameid = {2} AND playerid = {3}",
                Tile.ToText(player.Tiles), player.Score, this.gameId, player.PlayerId);
        }

        /// <summary>
        /// The tiles of the word on the new board through (row, col), read in the step's direction.
        /// </summary>
        internal FSharpList<Tile> WordThrough(int row, int col, int rowStep, int colStep) {
            // Walks back to the word's first tile, stopping at the edge or an empty square.
            while (row - rowStep >= 0 && col - colStep >= 0 && this.newBoard.board[row - rowStep][col - colStep] != null) {
                row -= rowStep;
                col -= colStep;
            }
            var word = new List<Tile>();
            // Reads forward to the edge or an empty square; a tile alone on this line gives a
            // one-tile word.
            while (row < 17 && col < 17 && this.newBoard.board[row][col] != null) {
                word.Add(this.newBoard.board[row][col].Value);
                row += rowStep;
                col += colStep;
            }
            return ListModule.OfSeq(word);
        }

        /// <summary>
        /// A word's text, each blank read as the letter it stands for.
        /// </summary>
        internal static string WordText(FSharpList<Tile> word) {
            // A blank standing for E reads as E's character; a bare blank reads as letterChar[0].
            return new string(word.Select(tile => Tile.letterChar[(int)(tile.BlankLetter != null ? tile.BlankLetter.Value : tile.LetterValue)]).ToArray());
        }
    }
}
