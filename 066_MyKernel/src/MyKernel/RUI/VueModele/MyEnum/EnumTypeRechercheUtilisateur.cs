/*
 * Search targets: users, groups, or both, implicitly numbered 0 to 2.
 */
namespace MyKernel.RUI.VueModele.MyEnum;

public enum EnumTypeRechercheUtilisateur
{
    Utilisateurs,
    Groupes,
    UtilisateursEtGroupes,
}
