/*
 * Holds process-wide values that the static constructor builds once: the open generic F# function
 * type, the invariant culture and a default printf info object. It also holds a mutable shared
 * counter with no synchronization.
 */
namespace App.Printing
{
    internal static class PrintfTypeCache
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly static System.Type FuncTypeDefinition;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly static System.Globalization.CultureInfo InvariantCulture;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly static Microsoft.FSharp.Core.PrintfImpl.PrintfInfo DefaultPrintfInfo;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static int Counter;
        static PrintfTypeCache()
        {
            // Naming the closed FSharpFunc<object, object> and taking its generic definition
            // yields the open FSharpFunc type with both type parameters unbound.
            FuncTypeDefinition = typeof(Microsoft.FSharp.Core.FSharpFunc<object, object>).GetGenericTypeDefinition();
            InvariantCulture = System.Globalization.CultureInfo.InvariantCulture;
            DefaultPrintfInfo = new Microsoft.FSharp.Core.PrintfImpl.PrintfInfo(false, null, false);
        }
    }
}
