internal static partial class RangeRegistry
{
    private static readonly object syncRoot = new object();
    /// <summary>
    /// Weak references: listed wrappers can still be garbage-collected.
    /// </summary>
    private static readonly List<WeakReference<CellRangeWrapper>> references = new List<WeakReference<CellRangeWrapper>>();
}
