using System;
using System.Threading.Tasks;
using MyException.FW.Classe;

/// <summary>
/// The cache routes of the Center web server (024's PageController) and of the sign-in server (093's CacheController),
/// called with the server's bearer token.
/// </summary>
internal static partial class ServerConnectionChecker
{
    /// <summary>
    /// Drops the project's pages from the Center cache, or refreshes one page when its id is given.
    /// </summary>
    public static Task<RetourAvecErreur> ActualiserDonneesAsync(string pAdresseServeurAPI, string pAdresseServeurAuthentification, string pNomProjet, string pIdDashboard = null) =>
        GetReponse(pAdresseServeurAPI, pAdresseServeurAuthentification, vClient => string.IsNullOrEmpty(pIdDashboard)
            ? vClient.DeleteAsync(GetRouteCache(pNomProjet, null))
            : vClient.PatchAsync(GetRouteCache(pNomProjet, pIdDashboard), null));

    public static Task<RetourAvecErreur> SupprimerCacheDashboardAsync(string pAdresseServeurAPI, string pAdresseServeurAuthentification, string pNomProjet, string pIdDashboard) =>
        GetReponse(pAdresseServeurAPI, pAdresseServeurAuthentification, vClient => vClient.DeleteAsync(GetRouteCache(pNomProjet, pIdDashboard)));

    public static Task<RetourAvecErreur> ViderCacheServeurAuthAsync(string pAdresseServeurAuthentification) =>
        GetReponse(pAdresseServeurAuthentification, pAdresseServeurAuthentification, vClient => vClient.DeleteAsync("licences/cache"));

    private static string GetRouteCache(string pNomProjet, string pIdDashboard) =>
        "api/v1/projects/" + Uri.EscapeDataString(pNomProjet ?? string.Empty) + "/dashboards/" + (string.IsNullOrEmpty(pIdDashboard) ? string.Empty : Uri.EscapeDataString(pIdDashboard) + "/") + "cache";
}
