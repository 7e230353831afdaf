/*
 * Exposes one fixed address for the manual licensing page as a read-only property.
 */
namespace MyAdministrator.RUI.VueModele.Helper
{
    public static class LicensingManuelHelper
    {
        private static readonly string _urlLicensingManuel = "https://www.telletro.fr/Licensing/MyAdmin";
        public static string URLLicensingManuel => _urlLicensingManuel;
    }
}
