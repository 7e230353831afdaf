using Microsoft.Graph.Models;
using MyIdentityProvider.Abstraction.Classe;

namespace MyAzureActiveDirectory.FW.Classe
{
    /// <summary>
    /// Conversions des objets Graph en informations d'identity provider (écrites d'après IdentityProviderAzureBase) :
    /// l'Id Graph sert de sid, car c'est lui que les requêtes Users[sid] et Groups[sid] attendent.
    /// </summary>
    internal static class DelegateHolder
    {
        internal static InfoUtilisateurIdentityProvider ToInfo(User user) => new()
        {
            Sid = user.Id,
            Login = user.UserPrincipalName ?? string.Empty,
            Nom = user.DisplayName,
            Email = user.Mail,
            IsActif = user.AccountEnabled ?? true
        };

        internal static InfoGroupeIdentityProvider ToInfo(Group group) => new()
        {
            Sid = group.Id,
            Nom = group.DisplayName ?? string.Empty
        };
    }
}
