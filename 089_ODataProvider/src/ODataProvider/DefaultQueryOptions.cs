/*
 * A concrete QueryOptions with the base defaults; Clone returns a new default instance.
 */
namespace ODataProvider {
    internal sealed class DefaultQueryOptions : QueryOptions {
        public override QueryOptions Clone() {
            return new DefaultQueryOptions();
        }
        public DefaultQueryOptions() {}
    }
}
