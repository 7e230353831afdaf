/*
 * Routes each token key to its own store, chosen by the URL that the tokenTypes table gives for
 * that key. Stores are built on first use through TokenStoreFactory and kept in storeMap, so later
 * calls for the same key reuse one instance. Keys absent from tokenTypes read as null, and writes,
 * numbers and removals for them do nothing.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class RoutedTokenStore : IConfigStore
    {
        private IDataConnection connection;
        /// <summary>
        /// Maps each key to the URL handed to TokenStoreFactory.Create; this class only reads it.
        /// </summary>
        private TypedHashtable<string, string> tokenTypes;
        private TokenStoreFactory tokenStoreFactory = new TokenStoreFactory();
        private TypedHashtable<string, IConfigStore> storeMap;

        internal RoutedTokenStore(IDataConnection con, TypedHashtable<string, string> tt)
        {
            connection = con;
            tokenTypes = tt;
            storeMap = new TypedHashtable<string, IConfigStore>();
        }

        /// <summary>
        /// Double-checked creation: the first test runs without the lock and is repeated under
        /// staticLock, so two threads asking for the same new key do not both create and put a
        /// store.
        /// </summary>
        private IConfigStore GetStore(string key)
        {
            if (storeMap.ContainsKey(key))
            {
                return storeMap.Get(key);
            }

            // now we may create one.
            lock (staticLock)
            {
                if (storeMap.ContainsKey(key))
                {
                    return storeMap.Get(key);
                }

                // A key with no configured URL gets null and nothing is put in storeMap, so this
                // check runs again on every call for that key.
                if (!tokenTypes.ContainsKey(key))
                {
                    return null;
                }

                IConfigStore u = tokenStoreFactory.Create(connection, tokenTypes.Get(key));

                // put the new token store into the map.
                storeMap.Put(key, u);
                return u;
            }
        }

        // ITokenStore implementation--------

        public bool Contains(string key)
        {
            // Reports only whether a URL is configured for the key; it neither creates the store
            // nor asks the store itself.
            return tokenTypes.ContainsKey(key);
        }


        public string GetValue(string key)
        {
            IConfigStore ts = GetStore(key);
            if (ts != null)
            {
                return ts.GetValue(key);
            }

            // returns null if the token store is not found.
            return null;
        }


        public void SetValue(string key, string value)
        {
            IConfigStore ts = GetStore(key);
            if (ts != null)
            {
                ts.SetValue(key, value);
            }
        }


        public void SetNumber(string key, int value)
        {
            IConfigStore ts = GetStore(key);
            if (ts != null)
            {
                ts.SetNumber(key, value);
            }
        }


        public void Remove(string key)
        {
            IConfigStore ts = GetStore(key);
            if (ts != null)
            {
                ts.Remove(key);
            }
        }

        /// <summary>
        /// Static, so store creation is serialized across every RoutedTokenStore instance, not only
        /// within one.
        /// </summary>
        private readonly static object staticLock = new object();
    }
}
