using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Closures;

namespace WordGridGame {
    [Serializable()]
    public class GameBoard {

        internal FSharpOption<Tile>[][] board;

        /// <summary>
        /// An empty 17 x 17 board: every square is None.
        /// </summary>
        public GameBoard() {
            this.board = new FSharpOption<Tile>[17][];
            for (int row = 0; row < 17; row++) {
                this.board[row] = new FSharpOption<Tile>[17];
            }
        }

        /// <summary>
        /// A copy whose squares can change without changing the source board.
        /// </summary>
        public GameBoard(GameBoard source) {
            this.board = ArrayModule.Initialize(17, new TileTables.BoardRowCopier(source.board));
        }

        /// <summary>
        /// A board read row by row from 289 characters: a space is an empty square.
        /// </summary>
        public GameBoard(string boardIn) {
            this.board = ArrayModule.Initialize(17, new TileTables.BoardRowBuilder(boardIn));
        }

        public FSharpOption<Tile> Item(int row, int col) {
            return this.board[row][col];
        }

        public override string ToString() {
            return new string(SeqModule.ToArray(new TileTables.BoardCharSequence(this, 0, 0, null, null, null, null, null, 0, '\0')));
        }
    }
}
