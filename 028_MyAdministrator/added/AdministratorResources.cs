using MyTranslation.FW;

namespace MyAdministrator.RUI.VueModele
{
    /// <summary>
    /// The Administrator's own texts, read by key like the other translations.
    /// </summary>
    internal static class AdministratorResources
    {
        /// <summary>The prefix put before the name of an element that is no longer available.</summary>
        internal static string rs_PrefixePointIndisponible => Traduction.GetRessource(nameof(rs_PrefixePointIndisponible), System.Globalization.CultureInfo.CurrentUICulture);
    }
}
