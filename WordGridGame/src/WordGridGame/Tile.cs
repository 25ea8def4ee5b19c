using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Closures;

namespace WordGridGame {
    [Serializable()]
    public class Tile {

        internal static char[] letterChar;
        internal static int[] pointValues;

        internal Letter letter;
        internal FSharpOption<Letter> blankLetter;

        /// <summary>
        /// Touching TileTables runs its static constructor, which fills letterChar and pointValues
        /// before any tile is made.
        /// </summary>
        static Tile() {
            TileTables.UnusedState = 0;
        }

        public Tile(Letter letter) {
            this.letter = letter;
        }

        /// <summary>
        /// '_' is a blank, 'A' to 'Z' that letter, 'a' to 'z' a blank standing for that letter.
        /// </summary>
        public Tile(char c) {
            if (c == '_') {
                this.letter = Letter.Blank;
            } else if (c >= 'A' && c <= 'Z') {
                this.letter = (Letter)(c - 'A' + 1);
            } else if (c >= 'a' && c <= 'z') {
                this.letter = Letter.Blank;
                this.blankLetter = FSharpOption<Letter>.Some((Letter)(c - 'a' + 1));
            } else {
                throw new ArgumentOutOfRangeException("c", c, "Not a tile.");
            }
        }

        public Letter LetterValue { get { return this.letter; } }
        public char LetterChar { get { return letterChar[(int)this.letter]; } }
        public FSharpOption<Letter> BlankLetter { get { return this.blankLetter; } }
        public int PointValue { get { return pointValues[(int)this.letter]; } }

        public static FSharpList<Tile> FromText(string text) {
            return ListModule.OfSeq(SeqModule.Map(new TileTables.CharToTile(), text));
        }

        public static string ToText(FSharpList<Tile> tiles) {
            return new string(ListModule.ToArray(ListModule.Map(new TileTables.TileToLetterChar(), tiles)));
        }
    }
}
