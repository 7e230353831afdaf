/*
 * Load scopes per object kind, shared by reference among all nodes of one cache.
 */
namespace SqlFunctions
{
    sealed class ObjectStates
    {
        public CacheScope loadState;
        public CacheScope viewState;
        public CacheScope procState;
        public CacheScope functionState;
    }
}
