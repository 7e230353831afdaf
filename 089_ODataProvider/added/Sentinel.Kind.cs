// The kind of a Sentinel, written from its callers (only the default kind is used).
namespace ODataProvider {
    internal partial class Sentinel {
        internal enum Kind {
            None
        }
    }
}
