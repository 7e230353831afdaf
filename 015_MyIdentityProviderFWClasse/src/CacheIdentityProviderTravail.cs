/*
 * Holds users and groups keyed by string in two concurrent dictionaries, filled from the given
 * key/value pairs or left empty, so a loaded cache can be read and updated from several threads.
 */
using System.Collections.Concurrent;
using MyIdentityProvider.Abstraction.Classe;

namespace MyIdentityProvider.FW.Classe;

public sealed record CacheIdentityProviderTravail
{
    public ConcurrentDictionary<string, InfoUtilisateurIdentityProvider> Utilisateurs { get; }
    public ConcurrentDictionary<string, InfoGroupeIdentityProvider> Groupes { get; }

    public CacheIdentityProviderTravail(IEnumerable<KeyValuePair<string, InfoUtilisateurIdentityProvider>> utilisateurs, IEnumerable<KeyValuePair<string, InfoGroupeIdentityProvider>> groupes)
    {
        // Duplicate keys in either input make these constructors throw ArgumentException.
        Utilisateurs = new(utilisateurs);
        Groupes = new(groupes);
    }

    public CacheIdentityProviderTravail() : this(Array.Empty<KeyValuePair<string, InfoUtilisateurIdentityProvider>>(), Array.Empty<KeyValuePair<string, InfoGroupeIdentityProvider>>())
    {
    }
}
