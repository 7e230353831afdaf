/*
 * Answers IdentityServer client lookups from clients built out of the server configuration,
 * building the list once on first lookup and then searching it by id.
 */
using Duende.IdentityServer.Models;
using Duende.IdentityServer.Stores;
using Microsoft.Extensions.Configuration;
using ServerIdentity.Configurations;

//--------------------------------------------------------------------------------------------------
internal sealed class ConfigurationClientStore : IClientStore
{
    /// <summary>
    /// Static, so each new store replaces the list that every instance reads.
    /// </summary>
    private static Lazy<IReadOnlyList<Client>> clients;

    //----------------------------------------------------------------------------------------------
    public ConfigurationClientStore(ConfigurationIdentityServer configuration, IConfiguration appConfiguration)
    {
        // Deferred: Configure runs on the first lookup, not here.
        clients = new Lazy<IReadOnlyList<Client>>(()
            => new ConfigurationClientExtended().Configure(configuration));
    }

    //----------------------------------------------------------------------------------------------
    public Task<Client> FindClientByIdAsync(string clientId)
    {
        // Ordinal, case-sensitive match; the first duplicate wins, and an unknown id yields a
        // completed task holding null.
        return Task.FromResult(clients.Value.FirstOrDefault(client => client.ClientId == clientId));
    }
}
