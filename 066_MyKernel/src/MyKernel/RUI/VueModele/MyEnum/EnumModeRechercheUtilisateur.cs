/*
 * User search scopes: identity provider only, all, licensed users, or project users.
 */
namespace MyKernel.RUI.VueModele.MyEnum;

public enum EnumModeRechercheUtilisateur
{
    IdentityProviderUniquement,
    Tout,
    UtilisateursLicences,
    UtilisateursProjet,
}
