/*
 * Three account items: LicencesUtilisateurs, Embedded and GroupesAD, numbered from zero.
 */
namespace MyAdministrator.RUI.VueModele.MyEnum
{
    public enum EnumAdministratorCompteItem
    {
        LicencesUtilisateurs,
        Embedded,
        GroupesAD
    }
}
