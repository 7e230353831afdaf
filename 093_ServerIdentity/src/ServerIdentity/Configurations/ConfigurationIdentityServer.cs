/*
 * Exposes the client URL by calling the supplied delegate on every read, so the value is never
 * cached here.
 */
namespace ServerIdentity.Configurations
{
    public sealed class ConfigurationIdentityServer(Func<string> urlClient)
    {
        #region Properties
        public string UrlClient => urlClient();
        #endregion
    }
}
