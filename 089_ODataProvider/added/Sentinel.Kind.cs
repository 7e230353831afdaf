// The kind of a Sentinel (its callers use only the default kind).
namespace ODataProvider {
    internal partial class Sentinel {
        internal enum Kind {
            None
        }
    }
}
