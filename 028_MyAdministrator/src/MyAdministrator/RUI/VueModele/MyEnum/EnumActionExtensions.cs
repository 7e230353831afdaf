/*
 * Seven extension actions, from Activer to ObtenirCleDesactivation, numbered from zero in
 * declaration order.
 */
namespace MyAdministrator.RUI.VueModele.MyEnum
{
    public enum EnumActionExtensions
    {
        Activer,
        Desactiver,
        Supprimer,
        ObtenirCleEnregistrement,
        UtiliserCleActivation,
        DesactiverManuellement,
        ObtenirCleDesactivation
    }
}
