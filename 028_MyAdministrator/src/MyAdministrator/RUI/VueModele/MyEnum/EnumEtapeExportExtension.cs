/*
 * Seven export steps in declaration order, with Configuration first and Programmations last.
 */
namespace MyAdministrator.RUI.VueModele.MyEnum
{
    public enum EnumEtapeExportExtension
    {
        Configuration,
        Dashboards,
        Diffusions,
        Modeles,
        ETL,
        Groupes,
        Programmations
    }
}
