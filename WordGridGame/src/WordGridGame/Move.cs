using System;

namespace WordGridGame {
    [Serializable()]
    public class Move {

        internal int row;
        internal int col;
        internal Direction direction;
        internal string tiles;

        public Move(int row, int col, Direction direction, string tiles) {
            this.row = row;
            this.col = col;
            this.direction = direction;
            this.tiles = tiles;
        }

        public int Row { get { return this.row; } }
        public int Col { get { return this.col; } }
        public Direction Direction { get { return this.direction; } }
        /// <summary>
        /// The played tiles as text: 'A' to 'Z' a letter, 'a' to 'z' a blank standing for that letter.
        /// </summary>
        public string Tiles { get { return this.tiles; } }
    }
}
