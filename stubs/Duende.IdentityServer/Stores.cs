// Stand-in for Duende IdentityServer's store contracts (not used here: paid licence); only the members that 093 calls.
using Duende.IdentityServer.Models;

namespace Duende.IdentityServer.Stores
{
    public interface IClientStore
    {
        Task<Client> FindClientByIdAsync(string clientId);
    }

    public class PersistedGrantFilter
    {
        public string SubjectId { get; set; }
        public string SessionId { get; set; }
        public string ClientId { get; set; }
        public string Type { get; set; }
    }

    public interface IPersistedGrantStore
    {
        Task StoreAsync(PersistedGrant grant);
        Task<PersistedGrant> GetAsync(string key);
        Task<IEnumerable<PersistedGrant>> GetAllAsync(PersistedGrantFilter filter);
        Task RemoveAsync(string key);
        Task RemoveAllAsync(PersistedGrantFilter filter);
    }

    public interface ISigningKeyStore
    {
        Task<IEnumerable<SerializedKey>> LoadKeysAsync();
        Task StoreKeyAsync(SerializedKey key);
        Task DeleteKeyAsync(string id);
    }
}
