using MyIdentity.BI.MyEditeur;
using MyKernel.RUI.Commun;
using MyTranslation.FW;

namespace App.Views
{
    /// <summary>
    /// The distributor that a free registration is credited to: Aucun when the installer left no
    /// distributor id in the launcher's file.
    /// </summary>
    internal enum EnumDistributeur
    {
        Aucun,
    }

    internal static class EnumDistributeurHelper
    {
        internal static string ToTraduction(this EnumDistributeur distributeur) => Traduction.rs_Aucun;
    }

    /// <summary>
    /// The publisher's local names that the registration window reads: the launcher's name, under
    /// which the installer leaves the distributor's id (in the user's application data).
    /// </summary>
    internal static class MyEditeur
    {
        internal static class Local
        {
            internal static class Volume
            {
                internal static string NomAppLanceur => Editeur.GetNomProduit(EditeurRUI.Produit, false);
            }
        }
    }

    /// <summary>
    /// The free edition's site, where the registration page and the activation help stand (the
    /// product site's address is in no part).
    /// </summary>
    internal static class Url
    {
        internal static class UrlFreemium
        {
            internal const string SiteFreemium = "https://profil.example/freemium";
        }
    }
}
