using MyIdentity.BI.DTO;
using MyIdentityProvider.Abstraction.Classe;

namespace MyKernel.RUI.VueModele;

/// <summary>
/// Tells the accounts that the user search leaves out: the licence server's connector synchronizer entries.
/// </summary>
internal static class UtilisateurSystemeHelper
{
    internal static bool IsUtilisateurSystem(this UserLicenceDTO utilisateur) => utilisateur.IsConnectorSynchronizer == true;

    // An identity provider's entry carries no synchronizer flag: it is a person of the directory.
    internal static bool IsUtilisateurSystem(this InfoUtilisateurIdentityProvider utilisateur) => false;
}
