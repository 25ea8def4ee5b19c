// Stand-in for FSharp.Core's PrintfInfo, which FSharp.Core keeps internal: one class in that
// namespace, so that PrintfTypeCache resolves and builds.
namespace Microsoft.FSharp.Core.PrintfImpl
{
    public class PrintfInfo
    {
        public PrintfInfo(bool first, object value, bool second) { }
    }
}
