/*
 * Holds one shared Empty instance built from the default Kind.
 */
namespace ODataProvider {
    internal partial class Sentinel {
        private Sentinel.Kind kind;
        private Sentinel(Sentinel.Kind kind) {
            this.kind = kind;
        }
        public static Sentinel Empty = new Sentinel(default(Sentinel.Kind));
    }
}
