/*
 * Four authorization kinds: Produits, Modeles, ETL and Diffusions, valued zero to three.
 */
namespace MyAdministrator.RUI.VueModele.MyEnum
{
    public enum EnumTypeAutorisationAdministrator
    {
        Produits,

        Modeles,

        ETL,

        Diffusions
    }
}
