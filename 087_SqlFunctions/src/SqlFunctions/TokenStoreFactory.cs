using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    internal sealed class TokenStoreFactory
    {
        /// <summary>
        /// Returns an appropriate ITokenStore instance based on the input string.
        /// </summary>
        public IConfigStore Create(IDataConnection connection, string url)
        {
            if (StringUtil2.ge(url))
            {
                return null;
            }
            // This StartsWith is case-sensitive, unlike the S3 and Google prefix tests, which
            // compare after StringUtil2.gs.
            if (url.StartsWith("memory://"))
            {
                return SharedValueStore.GetOrCreate(url);
            }

            if (S3TokenStore.IsS3Uri(url))
            {
                return S3TokenStore.CreateStore(connection, url);
            }

            if (url.StartsWith("externalToken://"))
            {
                // This scheme is never served by the factory; it always ends in the exception from
                // ErrorFactory2.d.
                throw ErrorFactory2.d("TokenStoreFactory", "externalToken:// indicates external token store, but none was configured");
            }

            // file-base token store
            return new LockFile(StringUtil2.QB(url));
        }
    }
}
