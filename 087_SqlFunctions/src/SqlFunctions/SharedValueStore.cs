/*
 * Keeps string settings in named, process-wide instances: GetOrCreate hands out one store per
 * name, and each store guards its values by locking its own map.
 */
namespace SqlFunctions
{
    sealed class SharedValueStore : IConfigStore
    {
        private static TypedHashtable<string, SharedValueStore> instances = new TypedHashtable<string, SharedValueStore>();

        private static object syncRoot = new object();

        private TypedHashtable<string, string> values = new TypedHashtable<string, string>();

        public static SharedValueStore GetOrCreate(string name)
        {
            // The first check is unlocked; the second one, under syncRoot, ensures two racing
            // callers for a new name get the same instance.
            if (instances.ContainsKey(name))
            {
                return instances.Get(name);
            }
            lock (syncRoot)
            {
                if (instances.ContainsKey(name))
                {
                    return instances.Get(name);
                }
                SharedValueStore store = new SharedValueStore();
                instances.Put(name, store);
                return store;
            }
        }

        public bool Contains(string key)
        {
            // Answers true for every key; an absent key shows up only as null from GetValue.
            return true;
        }

        public string GetValue(string key)
        {
            lock (this.values)
            {
                if (this.values.ContainsKey(key))
                {
                    return this.values.Get(key);
                }
                return null;
            }
        }

        public void SetNumber(string key, int value)
        {
        }

        public void SetValue(string key, string value)
        {
            lock (this.values)
            {
                this.values.Put(key, value);
            }
        }

        public void Remove(string key)
        {
        }
    }
}
