using Duende.IdentityServer.Models;
using Duende.IdentityServer.Stores;

namespace ServerIdentity.Helper
{
    /// <summary>
    /// To solve problem Setting the signing key material manually is not supported -> save the signing key.
    /// </summary>
    public class MySigningStore : ISigningKeyStore
    {
        /// <summary>
        /// Static, so every instance and every request share one list, and keys are lost on process
        /// restart. List&lt;T&gt; is not thread-safe, yet Add and RemoveAll run on pool threads.
        /// </summary>
        static List<SerializedKey> Cache = new ();

        public async Task<IEnumerable<SerializedKey>> LoadKeysAsync()
        {
            return await Task.FromResult(Cache);
        }

        public async Task StoreKeyAsync(SerializedKey key)
        {
            await Task.Run(() =>
            {
                Cache.Add(key);
            });
        }

        public async Task DeleteKeyAsync(string id)
        {
            await Task.Run(() =>
            {
                // Removes every key with this id, so duplicates stored twice are all deleted; an
                // unknown id does nothing.
                Cache.RemoveAll(p => p.Id == id);
            });
        }
    }
}
