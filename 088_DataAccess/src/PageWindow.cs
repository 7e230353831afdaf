/*
 * Pairs an offset with a limit, both assigned by the constructor and left as mutable fields.
 */
namespace DataAccess {
    internal partial class PageWindow {
        internal int Offset;
        internal int Limit;
        internal PageWindow(int offset, int limit) {
            Offset = offset;
            Limit = limit;
        }
    }
}
