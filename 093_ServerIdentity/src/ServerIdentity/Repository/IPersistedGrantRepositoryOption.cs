/*
 * Options contract holding the persisted-grant store's settable connection string.
 */
using Duende.IdentityServer.Models;
using LiteDB;

namespace ServerIdentity.Repository
{
    public interface IPersistedGrantRepositoryOption
    {
        string ConnectionString { get; set; }
    }
}
