/*
 * Three server items: UtilisateursConnectes, TravauxEnCours and Proxy, numbered from zero.
 */
namespace MyAdministrator.RUI.VueModele.MyEnum
{
    public enum EnumAdministratorServeursItem
    {
        UtilisateursConnectes,
        TravauxEnCours,
        Proxy
    }
}
