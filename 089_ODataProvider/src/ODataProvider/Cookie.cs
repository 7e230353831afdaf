/*
 * Holds authentication and request settings in private fields set once by a constructor; the
 * default constructor uses empty strings, autoFillText false and disableEmptyValueNames true.
 */
namespace ODataProvider {
internal class Cookie {
    private string providerName;
    private string apiVersion;
    private string authScheme;
    private string user;
    private bool autoFillText;
    private string password;
    private bool disableEmptyValueNames;

    // Default initialize all member fields
    public Cookie() : this("", "", "", "", "", false, true) {
    }

    /// <summary>
    /// Parameter order (authScheme, password, apiVersion, providerName, user) differs from the
    /// field order, so callers must pass values positionally in this order.
    /// </summary>
    public Cookie(string authScheme, string password, string apiVersion, string providerName, string user, bool autoFillText, 
        bool disableEmptyValueNames) {
            this.authScheme = authScheme;
            this.password = password;
            this.apiVersion = apiVersion;
            this.providerName = providerName;
            this.user = user;
            this.autoFillText = autoFillText;
            this.disableEmptyValueNames = disableEmptyValueNames;
    }
}
} // end of "namespace ODataProvider"
