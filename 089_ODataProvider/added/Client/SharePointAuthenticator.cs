// A stand-in (as 090's SamlAssertionHelper): SharePoint Online's cookie sign-in, which ConnectionPropertyMapper's
// GetSharePointCookie calls when no authcookie is given and none is cached. Its component, SharePointSamlAuthenticator
// (out), waits on AuthenticatorBase, held by no part, and its WS-Trust request needs the security token service's URL,
// which no caller gives (W gets the user, password, site URL, SSO domain and flag, the settings row and the logger); it
// answers no cookie, so GetSharePointCookie caches none and the request goes without one.
namespace ODataProvider {
    internal static class SharePointAuthenticator {
        public static string W(string user, string password, string url, string ssoDomain, bool useSso, DataRow2 settings, EvdeFen.Sql.ILogger logger) {
            return "";
        }
    }
}
