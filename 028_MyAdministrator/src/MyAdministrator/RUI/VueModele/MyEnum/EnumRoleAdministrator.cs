/*
 * Two administrator roles: AdministrateurSysteme (value 0) and AdministrateurProjet (value 1).
 */
namespace MyAdministrator.RUI.VueModele.MyEnum
{
    public enum EnumRoleAdministrator
    {
        AdministrateurSysteme,
        AdministrateurProjet
    }
}
