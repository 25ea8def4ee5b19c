/*
 * Holds the small function objects and lazy sequences that the word-grid game's board, rack,
 * player and Azure queue code pass to F# library calls such as List.map, Seq.tryPick and the async
 * builder. Board text is parsed 17 characters per row into option-of-tile cells and written back
 * out cell by cell, and tile racks are generated from per-letter counts. A move is sent as a
 * newline-joined message on a lookup queue. The reply on a results queue is found by its header
 * line and turned into (word, flag) pairs. Role configuration changes pass through a per-setting
 * handler that can ask the role to recycle.
 */
namespace Closures {
    internal static partial class TileTables {
        internal static int UnusedState;
        /// <summary>
        /// Runs once, on first use of any TileTables member, and assigns Tile's two shared lookup
        /// tables.
        /// </summary>
        static TileTables() {
            // Index 0 is '_' and indices 1 to 26 are 'A' to 'Z', so a letter's index equals c -
            // 'A' + 1, the same formula BoardCellParser and CharToTileMapper use; for example 'C'
            // sits at index 3.
            WordGridGame.Tile.letterChar = new char[]{'_', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z'};
            // Parallel to letterChar, with 27 entries each: pointValues[k] belongs to
            // letterChar[k], so '_' at index 0 maps to 0 and 'Q' at index 17 maps to 10. Both
            // arrays must keep the same order and length or lookups by index pair the wrong letter
            // and value.
            WordGridGame.Tile.pointValues = new int[]{0, 1, 3, 3, 2, 1, 4, 2, 4, 1, 8, 5, 1, 3, 1, 1, 3, 10, 1, 1, 1, 1, 4, 4, 8, 4, 10};
        }
        /// <summary>
        /// Builds a Tile from a single character through Tile's char constructor, which lets a
        /// string or char sequence be mapped to tiles by F# collection functions.
        /// </summary>
        internal class CharToTile : Microsoft.FSharp.Core.FSharpFunc<char, WordGridGame.Tile> {
            internal CharToTile() {
            }
            public override WordGridGame.Tile Invoke(char elem) {
                return new WordGridGame.Tile(elem);
            }
        }
        /// <summary>
        /// Returns a copy of one row of a jagged board. ArrayModule.Copy is shallow, so the new row
        /// array is separate but its option and Tile objects are shared with boardIn; mapping this
        /// over row indices gives a board whose cells can be reassigned without touching the
        /// original rows.
        /// </summary>
        internal class BoardRowCopier : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpOption<WordGridGame.Tile>[]> {
            public Microsoft.FSharp.Core.FSharpOption<WordGridGame.Tile>[][] boardIn;
            internal BoardRowCopier(Microsoft.FSharp.Core.FSharpOption<WordGridGame.Tile>[][] boardIn) {
                this.boardIn = boardIn;
            }
            /// <summary>
            /// index must be a valid row of boardIn, otherwise the array indexer throws
            /// IndexOutOfRangeException.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpOption<WordGridGame.Tile>[] Invoke(int index) {
                return Microsoft.FSharp.Collections.ArrayModule.Copy<Microsoft.FSharp.Core.FSharpOption<WordGridGame.Tile>>(boardIn[index]);
            }
        }
        /// <summary>
        /// Decodes one cell of a board held as a flat string of 17 characters per row with no
        /// separators. A space is an empty cell (None), 'A' to 'Z' a normal tile, 'a' to 'z' a tile
        /// built from the lowercase character, and anything else is an error.
        /// </summary>
        internal class BoardCellParser : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpOption<WordGridGame.Tile>> {
            public string boardIn;
            public int row;
            internal BoardCellParser(string boardIn, int row) {
                this.boardIn = boardIn;
                this.row = row;
            }
            public override Microsoft.FSharp.Core.FSharpOption<WordGridGame.Tile> Invoke(int col) {
                // Row-major offset with a fixed width of 17; for example row 2, column 3 reads
                // boardIn[37]. The string needs at least (row + 1) * 17 characters for the rows
                // requested, and a line break anywhere would shift every later cell by one.
                char cell = boardIn[row * 17 + col];
                if (cell == ' ') {
                    // null is how FSharpOption represents None, so callers see an empty cell.
                    return null;
                }
                if (cell >= 'A' && cell <= 'Z') {
                    // Maps 'A'..'Z' to Letter values 1..26; for example 'E' becomes (Letter)5, the
                    // same index the letterChar table uses.
                    return Microsoft.FSharp.Core.FSharpOption<WordGridGame.Tile>.Some(new WordGridGame.Tile((WordGridGame.Letter)(cell - 'A' + 1)));
                }
                if (cell >= 'a' && cell <= 'z') {
                    // Lowercase letters go through Tile's char constructor instead of the Letter
                    // one; BoardCharSequence writes blank tiles out in lowercase, so this branch
                    // reads that form back.
                    return Microsoft.FSharp.Core.FSharpOption<WordGridGame.Tile>.Some(new WordGridGame.Tile(cell));
                }
                // Any other character, including digits, punctuation or a newline, aborts the
                // whole parse with no partial result.
                throw new System.InvalidOperationException();
            }
        }
        /// <summary>
        /// Builds one 17-cell board row from the flat board string by running a BoardCellParser for
        /// columns 0 to 16 in order. An exception from any cell propagates, so no partly filled row
        /// is returned.
        /// </summary>
        internal class BoardRowBuilder : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpOption<WordGridGame.Tile>[]> {
            public string boardIn;
            internal BoardRowBuilder(string boardIn) {
                this.boardIn = boardIn;
            }
            public override Microsoft.FSharp.Core.FSharpOption<WordGridGame.Tile>[] Invoke(int row) {
                // The row width of 17 here must match the multiplier in BoardCellParser's offset;
                // the two change together.
                int count = 17;
                Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpOption<WordGridGame.Tile>> cellParser = new BoardCellParser(boardIn, row);
                Microsoft.FSharp.Core.FSharpOption<WordGridGame.Tile>[] cells = new Microsoft.FSharp.Core.FSharpOption<WordGridGame.Tile>[count];
                for (int col = 0; col < count; col++) {
                    cells[col] = cellParser.Invoke(col);
                }
                return cells;
            }
        }
        internal sealed partial class BoardCharSequence : Microsoft.FSharp.Core.CompilerServices.GeneratedSequenceBase<char> {
            /// <summary>
            /// The board is read live on every step rather than copied, so edits made while
            /// enumerating show up in the characters produced afterwards.
            /// </summary>
            public WordGridGame.GameBoard @this;
            public int row;
            public int col;
            public WordGridGame.Tile tile;
            public Microsoft.FSharp.Core.FSharpOption<WordGridGame.Tile> matchValue;
            public Microsoft.FSharp.Core.FSharpOption<WordGridGame.Tile> unionCase;
            public System.Collections.Generic.IEnumerator<int> @enum;
            public System.Collections.Generic.IEnumerator<int> enum0;
            /// <summary>
            /// Resume point: 0 not started, 1 between rows, 2 a row's column enumerator has just
            /// been created, 3 resumed after yielding an empty cell, 4 resumed after yielding a
            /// tile, 5 finished.
            /// </summary>
            public int pc;
            public char current;
            public BoardCharSequence(WordGridGame.GameBoard @this, int row, int col, WordGridGame.Tile tile, Microsoft.FSharp.Core.FSharpOption<WordGridGame.Tile> matchValue, Microsoft.FSharp.Core.FSharpOption<WordGridGame.Tile> unionCase, System.Collections.Generic.IEnumerator<int> @enum, System.Collections.Generic.IEnumerator<int> enum0, int pc, char current) {
                this.@this = @this;
                this.row = row;
                this.col = col;
                this.tile = tile;
                this.matchValue = matchValue;
                this.unionCase = unionCase;
                this.@enum = @enum;
                this.enum0 = enum0;
                this.pc = pc;
                this.current = current;
            }
            /// <summary>
            /// Lazily yields 17 × 17 = 289 characters, row by row and then column by column. An
            /// empty cell gives a space, a blank tile gives the lowercase form of its chosen
            /// letter, and any other tile gives tile.LetterChar. Each call moves to the next cell
            /// and returns 1 with the character in current, or 0 once every row is done.
            /// </summary>
            public override int GenerateNext(ref System.Collections.Generic.IEnumerable<char> next) {
                bool inInner = false;
                bool done = false;
                switch (pc) {
                // Already past the last row: skip the loop and go straight to disposing the row
                // enumerator and finishing.
                case 1:
                    done = true;
                    break;
                case 2:
                    // Leaves the current row by disposing its column enumerator; the loop below
                    // then moves the outer row enumerator on.
                    pc = 1;
                    Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<int>>(enum0);
                    enum0 = null;
                    row = 0;
                    break;
                case 3:
                    // Resuming after an empty cell clears that cell's field and continues with the
                    // same row's column enumerator.
                    matchValue = null;
                    col = 0;
                    inInner = true;
                    break;
                case 4:
                    tile = null;
                    unionCase = null;
                    matchValue = null;
                    col = 0;
                    inInner = true;
                    break;
                // The sequence has already finished, so further calls keep returning 0.
                case 5:
                    current = '\0';
                    return 0;
                default:
                    // First call: RangeInt32(0, 1, 16) is the inclusive range 0..16, giving 17 row
                    // indices.
                    @enum = Microsoft.FSharp.Core.Operators.OperatorIntrinsics.RangeInt32(0, 1, 16).GetEnumerator();
                    pc = 1;
                    break;
                }
                while (!done) {
                    if (inInner) {
                        // Each successful MoveNext is one cell of the current row; when it returns
                        // false the row is complete.
                        if (enum0.MoveNext()) {
                            col = enum0.Current;
                            // A null option is an empty cell, which yields a space.
                            matchValue = this.@this.board[row][col];
                            if (matchValue == null) {
                                pc = 3;
                                current = ' ';
                                return 1;
                            }
                            unionCase = matchValue;
                            tile = unionCase.Value;
                            pc = 4;
                            if (tile.LetterValue == WordGridGame.Letter.Blank) {
                                // A blank tile prints the letter it stands for in lowercase:
                                // Letter value k becomes character code k + 96. For example,
                                // BlankLetter value 3 gives 99, which is 'c', and
                                // BoardCellParser's lowercase branch accepts that character again.
                                current = (char)((int)tile.BlankLetter.Value + 97 - 1);
                            } else {
                                current = tile.LetterChar;
                            }
                            return 1;
                        }
                        // Columns are exhausted, so the row's column enumerator is disposed before
                        // the next row is requested.
                        pc = 1;
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<int>>(enum0);
                        enum0 = null;
                        row = 0;
                        inInner = false;
                    }
                    if (@enum.MoveNext()) {
                        row = @enum.Current;
                        // A fresh 0..16 column enumerator for each row, so every row yields
                        // exactly 17 characters.
                        enum0 = Microsoft.FSharp.Core.Operators.OperatorIntrinsics.RangeInt32(0, 1, 16).GetEnumerator();
                        pc = 2;
                        inInner = true;
                    } else {
                        done = true;
                    }
                }
                // End of the board: pc is set to 5 before the row enumerator is disposed, so Close
                // and CheckClose treat the sequence as finished.
                pc = 5;
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<int>>(@enum);
                @enum = null;
                current = '\0';
                return 0;
            }
            /// <summary>
            /// Disposes whichever range enumerators are still live when enumeration stops early. pc
            /// is moved forward before each Dispose, so if one Dispose throws, the next pass
            /// continues from the following state instead of repeating it. The last exception
            /// caught is rethrown once pc reaches 5.
            /// </summary>
            public override void Close() {
                System.Exception error = null;
                while (pc != 5) {
                    try {
                        // pc 0 means nothing has been created yet; pc 1 means only the row
                        // enumerator is still open.
                        if (pc != 0) {
                            if (pc != 1) {
                                pc = 1;
                                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<int>>(enum0);
                            }
                            pc = 5;
                            Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<int>>(@enum);
                        }
                        pc = 5;
                        current = '\0';
                    } catch (System.Exception ex) {
                        error = ex;
                    }
                }
                if (error != null) {
                    throw error;
                }
            }
            /// <summary>
            /// True only between the first step and completion, the window in which range
            /// enumerators may still need disposing.
            /// </summary>
            public override bool CheckClose {
                get {
                    return pc != 0 && pc != 5;
                }
            }
            public override char LastGenerated {
                get {
                    return current;
                }
            }
            /// <summary>
            /// Each enumeration gets its own state object starting at pc 0 over the same board, so
            /// several loops over the sequence do not share a position.
            /// </summary>
            public override System.Collections.Generic.IEnumerator<char> GetFreshEnumerator() {
                return new BoardCharSequence(this.@this, 0, 0, null, null, null, null, null, 0, '\0');
            }
        }
        /// <summary>
        /// Attaches a handler to the static RoleEnvironment.Changed event. Together with
        /// UnsubscribeRoleChanged and RoleChangedHandlerFactory, it exposes that event as an F#
        /// IDelegateEvent in ConfigSettingEventBinder.
        /// </summary>
        internal class SubscribeRoleChanged : Microsoft.FSharp.Core.FSharpFunc<System.EventHandler<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChangedEventArgs>, Microsoft.FSharp.Core.Unit> {
            internal SubscribeRoleChanged() {
            }
            public override Microsoft.FSharp.Core.Unit Invoke(System.EventHandler<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChangedEventArgs> eventDelegate) {
                Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironment.Changed += eventDelegate;
                // null is the F# unit value.
                return null;
            }
        }
        internal class UnsubscribeRoleChanged : Microsoft.FSharp.Core.FSharpFunc<System.EventHandler<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChangedEventArgs>, Microsoft.FSharp.Core.Unit> {
            internal UnsubscribeRoleChanged() {
            }
            public override Microsoft.FSharp.Core.Unit Invoke(System.EventHandler<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChangedEventArgs> eventDelegate) {
                Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironment.Changed -= eventDelegate;
                return null;
            }
        }
        /// <summary>
        /// Bridges a curried F# function that takes the sender and then the event args to the
        /// two-argument EventHandler signature. InvokeFast passes both arguments in one call when
        /// the function object supports it, and otherwise applies them one at a time.
        /// </summary>
        internal sealed class RoleChangedHandlerAdapter {
            public Microsoft.FSharp.Core.FSharpFunc<object, Microsoft.FSharp.Core.FSharpFunc<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChangedEventArgs, Microsoft.FSharp.Core.Unit>> callback;
            public RoleChangedHandlerAdapter(Microsoft.FSharp.Core.FSharpFunc<object, Microsoft.FSharp.Core.FSharpFunc<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChangedEventArgs, Microsoft.FSharp.Core.Unit>> callback) {
                this.callback = callback;
            }
            internal void Invoke(object sender, Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChangedEventArgs e) {
                Microsoft.FSharp.Core.FSharpFunc<object, Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChangedEventArgs>.InvokeFast<Microsoft.FSharp.Core.Unit>(callback, sender, e);
            }
        }
        /// <summary>
        /// Turns an F# handler function into an EventHandler delegate bound to a new
        /// RoleChangedHandlerAdapter, the conversion CreateEvent needs between F# handlers and .NET
        /// delegates.
        /// </summary>
        internal class RoleChangedHandlerFactory : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<object, Microsoft.FSharp.Core.FSharpFunc<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChangedEventArgs, Microsoft.FSharp.Core.Unit>>, System.EventHandler<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChangedEventArgs>> {
            internal RoleChangedHandlerFactory() {
            }
            public override System.EventHandler<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChangedEventArgs> Invoke(Microsoft.FSharp.Core.FSharpFunc<object, Microsoft.FSharp.Core.FSharpFunc<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChangedEventArgs, Microsoft.FSharp.Core.Unit>> callback) {
                return new System.EventHandler<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChangedEventArgs>(new RoleChangedHandlerAdapter(callback).Invoke);
            }
        }
        /// <summary>
        /// Final action for each configuration change that survives ConfigChangeHandler's filters:
        /// it ignores which setting changed and asks the role environment to recycle the instance.
        /// </summary>
        internal class RequestRecycleOnChange : Microsoft.FSharp.Core.FSharpFunc<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentConfigurationSettingChange, Microsoft.FSharp.Core.Unit> {
            internal RequestRecycleOnChange() {
            }
            public override Microsoft.FSharp.Core.Unit Invoke(Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentConfigurationSettingChange change) {
                Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironment.RequestRecycle();
                return null;
            }
        }
        /// <summary>
        /// Keeps a change only when it names configName, compared with ordinal, case-sensitive
        /// string.Equals, and configSetter returns false for the setting's current value. The
        /// setter runs as a side effect of this test: a true result means the change is dropped
        /// here with no recycle, while a false result passes it on to RequestRecycleOnChange.
        /// </summary>
        internal class ConfigChangeMatcher : Microsoft.FSharp.Core.FSharpFunc<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentConfigurationSettingChange, bool> {
            public string configName;
            public System.Func<string, bool> configSetter;
            internal ConfigChangeMatcher(string configName, System.Func<string, bool> configSetter) {
                this.configName = configName;
                this.configSetter = configSetter;
            }
            public override bool Invoke(Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentConfigurationSettingChange change) {
                if (string.Equals(change.ConfigurationSettingName, configName)) {
                    // The value passed to the setter is read from RoleEnvironment at handling
                    // time, not taken from the change object.
                    return !configSetter.Invoke(Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironment.GetConfigurationSettingValue(configName));
                }
                return false;
            }
        }
        /// <summary>
        /// Downcast that must come after ConfigChangeTypeTest has filtered the list; applied to any
        /// other kind of change it would throw InvalidCastException.
        /// </summary>
        internal class ConfigChangeCast : Microsoft.FSharp.Core.FSharpFunc<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChange, Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentConfigurationSettingChange> {
            internal ConfigChangeCast() {
            }
            public override Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentConfigurationSettingChange Invoke(Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChange change) {
                return (Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentConfigurationSettingChange)change;
            }
        }
        /// <summary>
        /// Type test that removes every change that is not a configuration-setting change before
        /// the cast runs.
        /// </summary>
        internal class ConfigChangeTypeTest : Microsoft.FSharp.Core.FSharpFunc<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChange, bool> {
            internal ConfigChangeTypeTest() {
            }
            public override bool Invoke(Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChange change) {
                return change is Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentConfigurationSettingChange;
            }
        }
        /// <summary>
        /// Per-setting handler for RoleEnvironment.Changed. It keeps the configuration-setting
        /// changes in e.Changes, casts them, keeps those ConfigChangeMatcher accepts, and requests
        /// one recycle for each change left. Changes to other settings are ignored, and a change to
        /// configName whose setter returns true causes no recycle.
        /// </summary>
        internal sealed class ConfigChangeHandler {
            public string configName;
            public System.Func<string, bool> configSetter;
            public ConfigChangeHandler(string configName, System.Func<string, bool> configSetter) {
                this.configName = configName;
                this.configSetter = configSetter;
            }
            internal void Invoke(object sender, Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChangedEventArgs e) {
                RequestRecycleOnChange recycle = new RequestRecycleOnChange();
                ConfigChangeMatcher matcher = new ConfigChangeMatcher(configName, configSetter);
                ConfigChangeCast cast = new ConfigChangeCast();
                ConfigChangeTypeTest typeTest = new ConfigChangeTypeTest();
                // Materialises the changes into an F# list, so the pipeline below walks them once,
                // in order.
                Microsoft.FSharp.Collections.FSharpList<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChange> changes = Microsoft.FSharp.Collections.SeqModule.ToList<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChange>(e.Changes);
                // Reading from the inside out: filter by type, cast, filter by name and setter
                // result, then iterate. This order keeps non-configuration changes away from the
                // cast.
                Microsoft.FSharp.Collections.ListModule.Iterate<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentConfigurationSettingChange>(recycle, Microsoft.FSharp.Collections.ListModule.Filter<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentConfigurationSettingChange>(matcher, Microsoft.FSharp.Collections.ListModule.Map<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChange, Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentConfigurationSettingChange>(cast, Microsoft.FSharp.Collections.ListModule.Filter<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChange>(typeTest, changes))));
            }
        }
        /// <summary>
        /// Binds one configuration setting: it pushes the setting's current value to configSetter
        /// immediately, then subscribes so that later changes to that setting go through
        /// ConfigChangeHandler.
        /// </summary>
        internal sealed class ConfigSettingEventBinder {
            public ConfigSettingEventBinder() {
            }
            internal void Invoke(string configName, System.Func<string, bool> configSetter) {
                // Initial application of the value. Its return value is ignored, so a false result
                // at startup does not recycle the role.
                configSetter.Invoke(Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironment.GetConfigurationSettingValue(configName));
                // Wraps the static RoleEnvironment.Changed event so an EventHandler can be
                // attached through IDelegateEvent.
                Microsoft.FSharp.Control.IDelegateEvent<System.EventHandler<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChangedEventArgs>> changed = Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<System.EventHandler<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChangedEventArgs>, Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChangedEventArgs>(new SubscribeRoleChanged(), new UnsubscribeRoleChanged(), new RoleChangedHandlerFactory());
                // Each call adds one more handler and nothing in this class removes it, so binding
                // the same setting twice runs its setter twice per change.
                changed.AddHandler(new System.EventHandler<Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironmentChangedEventArgs>(new ConfigChangeHandler(configName, configSetter).Invoke));
            }
        }
        /// <summary>
        /// Continuation that discards the created flag from CreateIfNotExistsAsync and completes
        /// with unit.
        /// </summary>
        internal class IgnoreFlagAsync : Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>> {
            public Microsoft.FSharp.Control.FSharpAsyncBuilder builder;
            internal IgnoreFlagAsync(Microsoft.FSharp.Control.FSharpAsyncBuilder builder) {
                this.builder = builder;
            }
            public override Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> Invoke(bool created) {
                return builder.Return<Microsoft.FSharp.Core.Unit>(null);
            }
        }
        internal partial class ResultsQueueBindAsync : Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>> {
            public WordGridGame.Game @this;
            public Microsoft.FSharp.Control.FSharpAsyncBuilder builder;
            internal ResultsQueueBindAsync(WordGridGame.Game @this, Microsoft.FSharp.Control.FSharpAsyncBuilder builder) {
                this.@this = @this;
                this.builder = builder;
            }
            /// <summary>
            /// Second step of queue setup: it ignores the lookup queue's created flag, then awaits
            /// CreateIfNotExistsAsync on resultsQueue and finishes through IgnoreFlagAsync.
            /// </summary>
            public override Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> Invoke(bool created) {
                // Bind waits for the results-queue call before IgnoreFlagAsync runs, so both
                // creations have finished by the time the whole async completes.
                return builder.Bind<bool, Microsoft.FSharp.Core.Unit>(FsAzureHelper.FsAzureHelpers.CreateIfNotExistsAsync(this.@this.resultsQueue), new IgnoreFlagAsync(builder));
            }
        }
        /// <summary>
        /// First step of queue setup: it awaits creation of lookupQueue and then of resultsQueue,
        /// one after the other, producing unit. Its fields are assigned after construction, since
        /// no constructor sets them.
        /// </summary>
        internal class LookupQueueBindAsync : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>> {
            public WordGridGame.Game @this;
            public Microsoft.FSharp.Control.FSharpAsyncBuilder builder;
            public override Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> Invoke(Microsoft.FSharp.Core.Unit unitVar) {
                return builder.Bind<bool, Microsoft.FSharp.Core.Unit>(FsAzureHelper.FsAzureHelpers.CreateIfNotExistsAsync(this.@this.lookupQueue), new ResultsQueueBindAsync(this.@this, builder));
            }
        }
        /// <summary>
        /// Builds a Player tied to the loaded game row's Id from a player id, so a list of ids maps
        /// to Player objects for that game.
        /// </summary>
        internal class PlayerFromDbFactory : Microsoft.FSharp.Core.FSharpFunc<int, WordGridGame.Player> {
            public WordGridGame.sqldata.ServiceTypes.Games gameFromDb;
            internal PlayerFromDbFactory(WordGridGame.sqldata.ServiceTypes.Games gameFromDb) {
                this.gameFromDb = gameFromDb;
            }
            public override WordGridGame.Player Invoke(int playerId) {
                return new WordGridGame.Player(gameFromDb.Id, playerId);
            }
        }
        /// <summary>
        /// Lazily yields tiles from per-letter counts: for each index i from 0 to 26 it yields
        /// tilePopulation[i] tiles of (Letter)i, in index order. tilePopulation needs at least 27
        /// entries. A count of 0 or less yields nothing for that letter, because RangeInt32(0, 1,
        /// count - 1) is then empty.
        /// </summary>
        internal sealed class TilePopulationSequence : Microsoft.FSharp.Core.CompilerServices.GeneratedSequenceBase<WordGridGame.Tile> {
            public int[] tilePopulation;
            public int i;
            public int j;
            public WordGridGame.Letter letter;
            public System.Collections.Generic.IEnumerator<int> @enum;
            public System.Collections.Generic.IEnumerator<int> enum0;
            /// <summary>
            /// Resume point: 0 not started, 1 between letters, 2 a letter's copy enumerator has
            /// just been created, 3 resumed after a yield, 4 finished.
            /// </summary>
            public int pc;
            public WordGridGame.Tile current;
            public TilePopulationSequence(int[] tilePopulation, int i, int j, WordGridGame.Letter letter, System.Collections.Generic.IEnumerator<int> @enum, System.Collections.Generic.IEnumerator<int> enum0, int pc, WordGridGame.Tile current) {
                this.tilePopulation = tilePopulation;
                this.i = i;
                this.j = j;
                this.letter = letter;
                this.@enum = @enum;
                this.enum0 = enum0;
                this.pc = pc;
                this.current = current;
            }
            public override int GenerateNext(ref System.Collections.Generic.IEnumerable<WordGridGame.Tile> next) {
                bool inInner = false;
                bool done = false;
                switch (pc) {
                case 1:
                    done = true;
                    break;
                case 2:
                    pc = 1;
                    Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<int>>(enum0);
                    enum0 = null;
                    i = 0;
                    break;
                case 3:
                    letter = default(WordGridGame.Letter);
                    j = 0;
                    inInner = true;
                    break;
                case 4:
                    current = null;
                    return 0;
                default:
                    // 27 letter indices, 0..26 inclusive, the same length as the letterChar table.
                    @enum = Microsoft.FSharp.Core.Operators.OperatorIntrinsics.RangeInt32(0, 1, 26).GetEnumerator();
                    pc = 1;
                    break;
                }
                while (!done) {
                    if (inInner) {
                        if (enum0.MoveNext()) {
                            j = enum0.Current;
                            // The letter comes from the outer index i; j only counts copies.
                            letter = (WordGridGame.Letter)i;
                            pc = 3;
                            // A new Tile object for each yield, so tiles with the same letter are
                            // still separate instances.
                            current = new WordGridGame.Tile(letter);
                            return 1;
                        }
                        pc = 1;
                        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<int>>(enum0);
                        enum0 = null;
                        i = 0;
                        inInner = false;
                    }
                    if (@enum.MoveNext()) {
                        i = @enum.Current;
                        // The inner range 0..count-1 gives exactly count tiles; for example
                        // tilePopulation[5] = 12 yields twelve tiles of (Letter)5.
                        enum0 = Microsoft.FSharp.Core.Operators.OperatorIntrinsics.RangeInt32(0, 1, tilePopulation[i] - 1).GetEnumerator();
                        pc = 2;
                        inInner = true;
                    } else {
                        done = true;
                    }
                }
                pc = 4;
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<int>>(@enum);
                @enum = null;
                current = null;
                return 0;
            }
            /// <summary>
            /// Same early-stop disposal as BoardCharSequence.Close, with 4 as the finished state.
            /// </summary>
            public override void Close() {
                System.Exception error = null;
                while (pc != 4) {
                    try {
                        if (pc != 0) {
                            if (pc != 1) {
                                pc = 1;
                                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<int>>(enum0);
                            }
                            pc = 4;
                            Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.Dispose<System.Collections.Generic.IEnumerator<int>>(@enum);
                        }
                        pc = 4;
                        current = null;
                    } catch (System.Exception ex) {
                        error = ex;
                    }
                }
                if (error != null) {
                    throw error;
                }
            }
            public override bool CheckClose {
                get {
                    return pc != 0 && pc != 4;
                }
            }
            public override WordGridGame.Tile LastGenerated {
                get {
                    return current;
                }
            }
            /// <summary>
            /// Fresh enumerators share the tilePopulation array, so changing it between
            /// enumerations changes the tiles produced.
            /// </summary>
            public override System.Collections.Generic.IEnumerator<WordGridGame.Tile> GetFreshEnumerator() {
                return new TilePopulationSequence(tilePopulation, 0, 0, default(WordGridGame.Letter), null, null, 0, null);
            }
        }
        /// <summary>
        /// Two-argument callback of the indexed-iteration shape: it records each player in the game
        /// through DataContext.SpAddPlayerToGame, passing gameId, the player's id and the position
        /// index, each wrapped by Util.nullable.
        /// </summary>
        internal class AddPlayerToGameInvoker : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, WordGridGame.Player, Microsoft.FSharp.Core.Unit> {
            public int gameId;
            internal AddPlayerToGameInvoker(int gameId) {
                this.gameId = gameId;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(int index, WordGridGame.Player player) {
                WordGridGame.Game.DataContext.SpAddPlayerToGame(WordGridGame.Util.nullable<int>(gameId), WordGridGame.Util.nullable<int>(player.PlayerId), WordGridGame.Util.nullable<int>(index));
                return null;
            }
        }
        /// <summary>
        /// Maps a tile to its display character, the opposite direction to CharToTileMapper.
        /// </summary>
        internal class TileToLetterChar : Microsoft.FSharp.Core.FSharpFunc<WordGridGame.Tile, char> {
            internal TileToLetterChar() {
            }
            public override char Invoke(WordGridGame.Tile tile) {
                return tile.LetterChar;
            }
        }
        /// <summary>
        /// Rebuilds a tile from one character of the letterChar alphabet: '_' gives a blank tile
        /// and any other character c gives (Letter)(c - 'A' + 1), so 'E' gives 5. Characters
        /// outside '_' and 'A'..'Z' still produce a Tile, with a Letter value outside 1..26.
        /// </summary>
        internal class CharToTileMapper : Microsoft.FSharp.Core.FSharpFunc<char, WordGridGame.Tile> {
            internal CharToTileMapper() {
            }
            public override WordGridGame.Tile Invoke(char tile) {
                if (tile == '_') {
                    return new WordGridGame.Tile(WordGridGame.Letter.Blank);
                }
                return new WordGridGame.Tile((WordGridGame.Letter)(tile - 'A' + 1));
            }
        }
        /// <summary>
        /// Yield step for a query over players; each player becomes a one-element query source.
        /// </summary>
        internal class PlayerQueryYield : Microsoft.FSharp.Core.FSharpFunc<WordGridGame.Player, Microsoft.FSharp.Linq.QuerySource<WordGridGame.Player, object>> {
            public Microsoft.FSharp.Linq.QueryBuilder builder;
            internal PlayerQueryYield(Microsoft.FSharp.Linq.QueryBuilder builder) {
                this.builder = builder;
            }
            public override Microsoft.FSharp.Linq.QuerySource<WordGridGame.Player, object> Invoke(WordGridGame.Player player) {
                return builder.Yield<WordGridGame.Player, object>(player);
            }
        }
        /// <summary>
        /// True for the player whose PlayerId equals the captured id; PlayerIdFilter below applies
        /// the same test.
        /// </summary>
        internal class PlayerIdMatcher : Microsoft.FSharp.Core.FSharpFunc<WordGridGame.Player, bool> {
            public int playerId;
            internal PlayerIdMatcher(int playerId) {
                this.playerId = playerId;
            }
            public override bool Invoke(WordGridGame.Player player) {
                return player.PlayerId == playerId;
            }
        }
        /// <summary>
        /// Identity projection that returns each player unchanged.
        /// </summary>
        internal class PlayerIdentity : Microsoft.FSharp.Core.FSharpFunc<WordGridGame.Player, WordGridGame.Player> {
            internal PlayerIdentity() {
            }
            public override WordGridGame.Player Invoke(WordGridGame.Player player) {
                return player;
            }
        }
        internal partial class MessageHeaderMatcher : Microsoft.FSharp.Core.FSharpFunc<Microsoft.WindowsAzure.StorageClient.CloudQueueMessage, Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>> {
            public WordGridGame.Game @this;
            public string messageHeader;
            internal MessageHeaderMatcher(WordGridGame.Game @this, string messageHeader) {
                this.@this = @this;
                this.messageHeader = messageHeader;
            }
            /// <summary>
            /// Tests one queued message against a reply header: the text before the first newline
            /// must equal messageHeader exactly. On a match the message is deleted from
            /// resultsQueue synchronously, using its id and pop receipt, before the remaining lines
            /// are returned as Some. Otherwise it returns None and the message stays on the queue.
            /// Under Seq.tryPick, only the first matching message in a batch is deleted.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>> Invoke(Microsoft.WindowsAzure.StorageClient.CloudQueueMessage message) {
                string[] lines = message.AsString.Split(new char[]{'\n'});
                if (string.Equals(lines[0], messageHeader)) {
                    this.@this.resultsQueue.DeleteMessage(message.Id, message.PopReceipt);
                    // Tail drops the header line; for example, text whose three lines are hdr, CAT
                    // true and AT false yields the list of the last two lines.
                    Microsoft.FSharp.Collections.FSharpList<string> body = Microsoft.FSharp.Collections.ListModule.Tail<string>(Microsoft.FSharp.Collections.ArrayModule.ToList<string>(lines));
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(body);
                }
                return null;
            }
        }
        /// <summary>
        /// Blocking poll: each second it fetches up to 32 messages from resultsQueue and returns
        /// the first reply whose header matches. The loop has no other exit, so it waits until such
        /// a reply arrives or a call throws. Its fields are set after construction.
        /// </summary>
        internal class ResultsPoller : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Collections.FSharpList<string>> {
            public WordGridGame.Game @this;
            public string messageHeader;
            public override Microsoft.FSharp.Collections.FSharpList<string> Invoke(int n) {
                while (true) {
                    // The one-second pause comes before every fetch, so even a reply that is
                    // already waiting is picked up only after a second.
                    System.Threading.Thread.Sleep(1000);
                    // Each poll asks for at most 32 messages, so a reply beyond the first 32
                    // returned is not seen in this poll.
                    Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>> response = Microsoft.FSharp.Collections.SeqModule.TryPick<Microsoft.WindowsAzure.StorageClient.CloudQueueMessage, Microsoft.FSharp.Collections.FSharpList<string>>(new MessageHeaderMatcher(this.@this, messageHeader), this.@this.resultsQueue.GetMessages(32));
                    if (response != null) {
                        return response.Value;
                    }
                    n = n + 1;
                }
            }
        }
        /// <summary>
        /// Turns a reply line split on spaces into (word, flag). The flag is true only when the
        /// second token, lowercased, is exactly "true", so "TRUE" counts and "yes" does not. A line
        /// with fewer than two tokens throws IndexOutOfRangeException.
        /// </summary>
        internal class StatusTupleParser : Microsoft.FSharp.Core.FSharpFunc<string[], System.Tuple<string, bool>> {
            internal StatusTupleParser() {
            }
            public override System.Tuple<string, bool> Invoke(string[] elem) {
                return new System.Tuple<string, bool>(elem[0], string.Equals(elem[1].ToLower(), "true"));
            }
        }
        /// <summary>
        /// Splits on single spaces; consecutive spaces produce empty tokens, which would push the
        /// flag out of the second position.
        /// </summary>
        internal class SpaceSplitter : Microsoft.FSharp.Core.FSharpFunc<string, string[]> {
            internal SpaceSplitter() {
            }
            public override string[] Invoke(string elem) {
                return elem.Split(new char[]{' '});
            }
        }
        internal partial class DeleteMatchingMessageAsync : Microsoft.FSharp.Core.FSharpFunc<Microsoft.WindowsAzure.StorageClient.CloudQueueMessage, Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>> {
            public WordGridGame.Game @this;
            public string messageHeader;
            internal DeleteMatchingMessageAsync(WordGridGame.Game @this, string messageHeader) {
                this.@this = @this;
                this.messageHeader = messageHeader;
            }
            /// <summary>
            /// Non-blocking twin of MessageHeaderMatcher: the delete of a matching message is
            /// started with Async.Start and not awaited. The body is therefore returned without
            /// waiting for the delete to complete.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>> Invoke(Microsoft.WindowsAzure.StorageClient.CloudQueueMessage message) {
                string[] lines = message.AsString.Split(new char[]{'\n'});
                if (string.Equals(lines[0], messageHeader)) {
                    Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> deleteMessage = FsAzureHelper.FsAzureHelpers.DeleteMessageAsync(this.@this.resultsQueue, message.Id, message.PopReceipt);
                    // null selects the default cancellation token.
                    Microsoft.FSharp.Control.FSharpAsync.Start(deleteMessage, null);
                    Microsoft.FSharp.Collections.FSharpList<string> body = Microsoft.FSharp.Collections.ListModule.Tail<string>(Microsoft.FSharp.Collections.ArrayModule.ToList<string>(lines));
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(body);
                }
                return null;
            }
        }
        internal partial class MessageBatchFinder : Microsoft.FSharp.Core.FSharpFunc<System.Collections.Generic.IEnumerable<Microsoft.WindowsAzure.StorageClient.CloudQueueMessage>, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>>> {
            public WordGridGame.Game @this;
            public string messageHeader;
            public Microsoft.FSharp.Control.FSharpAsyncBuilder builder;
            internal MessageBatchFinder(WordGridGame.Game @this, string messageHeader, Microsoft.FSharp.Control.FSharpAsyncBuilder builder) {
                this.@this = @this;
                this.messageHeader = messageHeader;
                this.builder = builder;
            }
            /// <summary>
            /// Continuation after an async batch fetch: it picks the first message matching the
            /// header, starts its deletion in the background, and wraps the optional body as the
            /// async result.
            /// </summary>
            public override Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>> Invoke(System.Collections.Generic.IEnumerable<Microsoft.WindowsAzure.StorageClient.CloudQueueMessage> messages) {
                Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>> response = Microsoft.FSharp.Collections.SeqModule.TryPick<Microsoft.WindowsAzure.StorageClient.CloudQueueMessage, Microsoft.FSharp.Collections.FSharpList<string>>(new DeleteMatchingMessageAsync(this.@this, messageHeader), messages);
                return builder.Return<Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>>(response);
            }
        }
        /// <summary>
        /// Fetches up to 32 results-queue messages asynchronously and passes them to
        /// MessageBatchFinder; its fields are set after construction.
        /// </summary>
        internal class MessageBatchPollAsync : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>>> {
            public WordGridGame.Game @this;
            public string messageHeader;
            public Microsoft.FSharp.Control.FSharpAsyncBuilder builder;
            public override Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>> Invoke(Microsoft.FSharp.Core.Unit unitVar) {
                return builder.Bind<System.Collections.Generic.IEnumerable<Microsoft.WindowsAzure.StorageClient.CloudQueueMessage>, Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>>(FsAzureHelper.FsAzureHelpers.GetMessagesAsync(this.@this.resultsQueue, 32), new MessageBatchFinder(this.@this, messageHeader, builder));
            }
        }
        /// <summary>
        /// Delayed async that simply returns the reply lines already found.
        /// </summary>
        internal class ReturnValueAsync : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Collections.FSharpList<string>>> {
            public Microsoft.FSharp.Collections.FSharpList<string> value;
            public Microsoft.FSharp.Control.FSharpAsyncBuilder builder;
            internal ReturnValueAsync(Microsoft.FSharp.Collections.FSharpList<string> value, Microsoft.FSharp.Control.FSharpAsyncBuilder builder) {
                this.value = value;
                this.builder = builder;
            }
            public override Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Collections.FSharpList<string>> Invoke(Microsoft.FSharp.Core.Unit unitVar) {
                return builder.Return<Microsoft.FSharp.Collections.FSharpList<string>>(value);
            }
        }
        /// <summary>
        /// Chooses the next step after one lookup attempt. Some completes with the body, while None
        /// calls findResponse again with the same header and n + 1, so the attempt counter climbs
        /// 0, 1, 2 until a reply appears. ReturnFrom makes that next async the result of this
        /// computation.
        /// </summary>
        internal class FindResponseContinuation : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Collections.FSharpList<string>>> {
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Collections.FSharpList<string>>>> findResponse;
            public string messageHeader;
            public int n;
            public Microsoft.FSharp.Control.FSharpAsyncBuilder builder;
            internal FindResponseContinuation(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Collections.FSharpList<string>>>> findResponse, string messageHeader, int n, Microsoft.FSharp.Control.FSharpAsyncBuilder builder) {
                this.findResponse = findResponse;
                this.messageHeader = messageHeader;
                this.n = n;
                this.builder = builder;
            }
            public override Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Collections.FSharpList<string>> Invoke(Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>> response) {
                Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Collections.FSharpList<string>> nextStep;
                if (response != null) {
                    Microsoft.FSharp.Control.FSharpAsyncBuilder valueBuilder = Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder;
                    nextStep = valueBuilder.Delay<Microsoft.FSharp.Collections.FSharpList<string>>(new ReturnValueAsync(response.Value, valueBuilder));
                } else {
                    // No limit on n is checked here; retries go on for as long as TryFindResponse
                    // keeps returning None.
                    nextStep = Microsoft.FSharp.Core.FSharpFunc<string, int>.InvokeFast<Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Collections.FSharpList<string>>>(findResponse, messageHeader, n + 1);
                }
                return builder.ReturnFrom<Microsoft.FSharp.Collections.FSharpList<string>>(nextStep);
            }
        }
        internal partial class TryFindResponseAsync : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Collections.FSharpList<string>>> {
            public WordGridGame.Game @this;
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Collections.FSharpList<string>>>> findResponse;
            public string messageHeader;
            public int n;
            public Microsoft.FSharp.Control.FSharpAsyncBuilder builder;
            internal TryFindResponseAsync(WordGridGame.Game @this, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Collections.FSharpList<string>>>> findResponse, string messageHeader, int n, Microsoft.FSharp.Control.FSharpAsyncBuilder builder) {
                this.@this = @this;
                this.findResponse = findResponse;
                this.messageHeader = messageHeader;
                this.n = n;
                this.builder = builder;
            }
            /// <summary>
            /// One attempt: it awaits this Game's TryFindResponse for the header and passes the
            /// resulting option to FindResponseContinuation.
            /// </summary>
            public override Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Collections.FSharpList<string>> Invoke(Microsoft.FSharp.Core.Unit unitVar) {
                return builder.Bind<Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>, Microsoft.FSharp.Collections.FSharpList<string>>(this.@this.TryFindResponse(messageHeader), new FindResponseContinuation(findResponse, messageHeader, n, builder));
            }
        }
        internal partial class FindResponseCurried : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<string, int, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Collections.FSharpList<string>>> {
            public WordGridGame.Game @this;
            internal FindResponseCurried(WordGridGame.Game @this) {
                this.@this = @this;
            }
            /// <summary>
            /// Entry point of the reply search, taking the header and the attempt number in one
            /// call. Delay defers the first TryFindResponse call until the async actually runs.
            /// Passing this object as findResponse makes each retry re-enter this method with a new
            /// Delay, so no lookup happens when the async is built.
            /// </summary>
            public override Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Collections.FSharpList<string>> Invoke(string messageHeader, int n) {
                Microsoft.FSharp.Control.FSharpAsyncBuilder builder = Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder;
                return builder.Delay<Microsoft.FSharp.Collections.FSharpList<string>>(new TryFindResponseAsync(this.@this, this, messageHeader, n, builder));
            }
        }
        /// <summary>
        /// Same parsing as StatusTupleParser: the first token, and whether the second token equals
        /// "true" ignoring case.
        /// </summary>
        internal class StatusTupleMapper : Microsoft.FSharp.Core.FSharpFunc<string[], System.Tuple<string, bool>> {
            internal StatusTupleMapper() {
            }
            public override System.Tuple<string, bool> Invoke(string[] elem) {
                return new System.Tuple<string, bool>(elem[0], string.Equals(elem[1].ToLower(), "true"));
            }
        }
        /// <summary>
        /// Same single-space split as SpaceSplitter.
        /// </summary>
        internal class SpaceTokenSplitter : Microsoft.FSharp.Core.FSharpFunc<string, string[]> {
            internal SpaceTokenSplitter() {
            }
            public override string[] Invoke(string elem) {
                return elem.Split(new char[]{' '});
            }
        }
        /// <summary>
        /// Turns every reply body line into a (word, flag) tuple, splitting on spaces and then
        /// parsing, in the order of the reply lines; for example, lines CAT true and XQZ False give
        /// [(CAT, true); (XQZ, false)].
        /// </summary>
        internal class StatusListMapper : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<string>, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, bool>>>> {
            public Microsoft.FSharp.Control.FSharpAsyncBuilder builder;
            internal StatusListMapper(Microsoft.FSharp.Control.FSharpAsyncBuilder builder) {
                this.builder = builder;
            }
            public override Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, bool>>> Invoke(Microsoft.FSharp.Collections.FSharpList<string> lines) {
                return builder.Return<Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, bool>>>(Microsoft.FSharp.Collections.ListModule.Map<string[], System.Tuple<string, bool>>(new StatusTupleMapper(), Microsoft.FSharp.Collections.ListModule.Map<string, string[]>(new SpaceTokenSplitter(), lines)));
            }
        }
        internal partial class FetchStatusAsync : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, bool>>>> {
            public WordGridGame.Game @this;
            public Microsoft.FSharp.Control.FSharpAsyncBuilder builder;
            public string messageHeader;
            internal FetchStatusAsync(WordGridGame.Game @this, Microsoft.FSharp.Control.FSharpAsyncBuilder builder, string messageHeader) {
                this.@this = @this;
                this.builder = builder;
                this.messageHeader = messageHeader;
            }
            /// <summary>
            /// Runs after the move message is queued: it searches for the reply carrying this
            /// move's header, starting at attempt 0, then maps the reply lines to (word, flag)
            /// pairs.
            /// </summary>
            public override Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, bool>>> Invoke(Microsoft.FSharp.Core.Unit unitVar) {
                Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Collections.FSharpList<string>>>> findResponse = new FindResponseCurried(this.@this);
                return builder.Bind<Microsoft.FSharp.Collections.FSharpList<string>, Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, bool>>>(Microsoft.FSharp.Core.FSharpFunc<string, int>.InvokeFast<Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Collections.FSharpList<string>>>(findResponse, messageHeader, 0), new StatusListMapper(builder));
            }
        }
        /// <summary>
        /// Publishes a move and waits for the verdict. It builds a header from the current time,
        /// date, current player's id and game id, queues the header plus the words on lookupQueue,
        /// then waits for a results-queue reply with the same header. Its fields are set after
        /// construction.
        /// </summary>
        internal class PublishMoveAsync : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, bool>>>> {
            public WordGridGame.Game @this;
            public Microsoft.FSharp.Collections.FSharpList<string> words;
            public Microsoft.FSharp.Control.FSharpAsyncBuilder builder;
            public override Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, bool>>> Invoke(Microsoft.FSharp.Core.Unit unitVar) {
                System.DateTime now = System.DateTime.Now;
                // The acting player is read from the current turn position, so changing
                // CurrentPlayerPosition before this runs would tag the move with a different
                // player's id.
                int playerId = this.@this.Players[this.@this.CurrentPlayerPosition].PlayerId;
                int gameId = this.@this.GameId;
                // The header is the only key that links a reply to this request: time, date,
                // player id and game id separated by single spaces.
                string messageHeader = now.ToLongTimeString() + " " + now.ToLongDateString() + " " + playerId.ToString() + " " + gameId.ToString();
                // The message text is the header followed by each word on its own line, for
                // example header, CAT and AT joined by newlines; the reply handlers split on the
                // same newline and compare the first line.
                Microsoft.WindowsAzure.StorageClient.CloudQueueMessage message = new Microsoft.WindowsAzure.StorageClient.CloudQueueMessage(Microsoft.FSharp.Core.StringModule.Concat("\n", Microsoft.FSharp.Collections.FSharpList<string>.Cons(messageHeader, words)));
                // The search for the reply begins only after AddMessage has completed.
                return builder.Bind<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, bool>>>(FsAzureHelper.FsAzureHelpers.AddMessage(this.@this.lookupQueue, message), new FetchStatusAsync(this.@this, builder, messageHeader));
            }
        }
        internal sealed partial class NeighbourLeftTiles : Microsoft.FSharp.Core.CompilerServices.GeneratedSequenceBase<WordGridGame.Tile> {
            public WordGridGame.Game @this;
            public WordGridGame.Move move;
            public int pc;
            public WordGridGame.Tile current;
            public NeighbourLeftTiles(WordGridGame.Game @this, WordGridGame.Move move, int pc, WordGridGame.Tile current) {
                this.@this = @this;
                this.move = move;
                this.pc = pc;
                this.current = current;
            }
            /// <summary>
            /// Yields the occupied horizontal neighbours of the move's square on newBoard, at most
            /// two. The first is the tile at column col - 1 if col &gt; 0 and that cell is filled,
            /// then the tile at col + 1 if col &lt; 16 and that cell is filled; a move at column 0
            /// checks only column 1. pc 0 is the start, 1 after the left tile, 2 after the right
            /// tile, 3 finished.
            /// </summary>
            public override int GenerateNext(ref System.Collections.Generic.IEnumerable<WordGridGame.Tile> next) {
                switch (pc) {
                case 1:
                    break;
                case 2:
                    pc = 3;
                    current = null;
                    return 0;
                case 3:
                    current = null;
                    return 0;
                default:
                    // The col > 0 test comes first and && stops early, so Item is never called
                    // with column -1.
                    if (move.Col > 0 && Microsoft.FSharp.Core.FSharpOption<WordGridGame.Tile>.get_IsSome(this.@this.newBoard.Item(move.Row, move.Col - 1))) {
                        pc = 1;
                        current = this.@this.newBoard.Item(move.Row, move.Col - 1).Value;
                        return 1;
                    }
                    break;
                }
                // Reached both on the first call, when the left cell is empty or off the board,
                // and on resuming after the left tile.
                if (move.Col < 16 && Microsoft.FSharp.Core.FSharpOption<WordGridGame.Tile>.get_IsSome(this.@this.newBoard.Item(move.Row, move.Col + 1))) {
                    pc = 2;
                    current = this.@this.newBoard.Item(move.Row, move.Col + 1).Value;
                    return 1;
                }
                pc = 3;
                current = null;
                return 0;
            }
            /// <summary>
            /// No enumerators or resources are held, so closing only marks the sequence finished
            /// and CheckClose can stay false.
            /// </summary>
            public override void Close() {
                pc = 3;
            }
            public override bool CheckClose {
                get {
                    return false;
                }
            }
            public override WordGridGame.Tile LastGenerated {
                get {
                    return current;
                }
            }
            /// <summary>
            /// Fresh enumerators read newBoard live at each step rather than a copy of it.
            /// </summary>
            public override System.Collections.Generic.IEnumerator<WordGridGame.Tile> GetFreshEnumerator() {
                return new NeighbourLeftTiles(this.@this, move, 0, null);
            }
        }
        internal sealed partial class NeighbourAboveTiles : Microsoft.FSharp.Core.CompilerServices.GeneratedSequenceBase<WordGridGame.Tile> {
            public WordGridGame.Game @this;
            public WordGridGame.Move move;
            public int pc;
            public WordGridGame.Tile current;
            public NeighbourAboveTiles(WordGridGame.Game @this, WordGridGame.Move move, int pc, WordGridGame.Tile current) {
                this.@this = @this;
                this.move = move;
                this.pc = pc;
                this.current = current;
            }
            /// <summary>
            /// Vertical counterpart of NeighbourLeftTiles: it yields at most the tile above (row -
            /// 1, when row &gt; 0) and then the tile below (row + 1, when row &lt; 16), each only
            /// if that cell holds a tile.
            /// </summary>
            public override int GenerateNext(ref System.Collections.Generic.IEnumerable<WordGridGame.Tile> next) {
                switch (pc) {
                case 1:
                    break;
                case 2:
                    pc = 3;
                    current = null;
                    return 0;
                case 3:
                    current = null;
                    return 0;
                default:
                    if (move.Row > 0 && Microsoft.FSharp.Core.FSharpOption<WordGridGame.Tile>.get_IsSome(this.@this.newBoard.Item(move.Row - 1, move.Col))) {
                        pc = 1;
                        current = this.@this.newBoard.Item(move.Row - 1, move.Col).Value;
                        return 1;
                    }
                    break;
                }
                if (move.Row < 16 && Microsoft.FSharp.Core.FSharpOption<WordGridGame.Tile>.get_IsSome(this.@this.newBoard.Item(move.Row + 1, move.Col))) {
                    pc = 2;
                    current = this.@this.newBoard.Item(move.Row + 1, move.Col).Value;
                    return 1;
                }
                pc = 3;
                current = null;
                return 0;
            }
            public override void Close() {
                pc = 3;
            }
            public override bool CheckClose {
                get {
                    return false;
                }
            }
            public override WordGridGame.Tile LastGenerated {
                get {
                    return current;
                }
            }
            public override System.Collections.Generic.IEnumerator<WordGridGame.Tile> GetFreshEnumerator() {
                return new NeighbourAboveTiles(this.@this, move, 0, null);
            }
        }
        /// <summary>
        /// Selects the flag of a (word, flag) pair.
        /// </summary>
        internal class SecondItemSelector : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<string, bool>, bool> {
            internal SecondItemSelector() {
            }
            public override bool Invoke(System.Tuple<string, bool> tupledArg) {
                return tupledArg.Item2;
            }
        }
        /// <summary>
        /// Same test as PlayerIdMatcher: true for the player with the captured id.
        /// </summary>
        internal class PlayerIdFilter : Microsoft.FSharp.Core.FSharpFunc<WordGridGame.Player, bool> {
            public int playerId;
            internal PlayerIdFilter(int playerId) {
                this.playerId = playerId;
            }
            public override bool Invoke(WordGridGame.Player player) {
                return player.PlayerId == playerId;
            }
        }
        /// <summary>
        /// Compares tiles by LetterValue only, so a tile matches any other tile of the same letter.
        /// BlankLetter is not compared, so every blank matches every other blank.
        /// </summary>
        internal class SameLetterMatcher : Microsoft.FSharp.Core.FSharpFunc<WordGridGame.Tile, bool> {
            public WordGridGame.Tile tile;
            internal SameLetterMatcher(WordGridGame.Tile tile) {
                this.tile = tile;
            }
            public override bool Invoke(WordGridGame.Tile playerTile) {
                return tile.LetterValue == playerTile.LetterValue;
            }
        }
        /// <summary>
        /// Selects the word of a (word, flag) pair.
        /// </summary>
        internal class FirstItemSelector : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<string, bool>, string> {
            internal FirstItemSelector() {
            }
            public override string Invoke(System.Tuple<string, bool> tupledArg) {
                return tupledArg.Item1;
            }
        }
        /// <summary>
        /// Negation of SecondItemSelector; filtering the same list with each one splits the pairs
        /// into a flag-true group and a flag-false group with no overlap.
        /// </summary>
        internal class SecondItemInverter : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<string, bool>, bool> {
            internal SecondItemInverter() {
            }
            public override bool Invoke(System.Tuple<string, bool> tupledArg) {
                return !tupledArg.Item2;
            }
        }
    }
}
