using System.Collections.Concurrent;
using MyIdentityProvider.Abstraction.Classe;

namespace MyIdentityProvider.FW.Classe;

/// <summary>
/// Cache des utilisateurs et groupes d'un identity provider (écrit d'après ses appelants)
/// </summary>
public sealed class CacheIdentityProvider
{
    public ConcurrentDictionary<string, InfoUtilisateurIdentityProvider> Utilisateurs { get; set; } = new();

    public ConcurrentDictionary<string, InfoGroupeIdentityProvider> Groupes { get; set; } = new();
}
