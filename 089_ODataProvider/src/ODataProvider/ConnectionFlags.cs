/*
 * Bundles ten public boolean switches into one mutable object; each starts false and the class
 * adds no behavior.
 */
namespace ODataProvider
{
    internal class ConnectionFlags
    {
        public bool UseCache;
        public bool IgnoreCase;
        public bool AllowNulls;
        public bool IncludeViews;
        public bool Verbose;
        public bool Strict;
        public bool Cached;
        public bool Locked;
        public bool Sorted;
        public bool Enabled;
    }
}
