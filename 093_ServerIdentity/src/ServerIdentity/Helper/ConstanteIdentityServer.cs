/*
 * Returns fixed values for the identity server's local database: its file name and its secret.
 */
namespace ServerIdentity.Helper
{
    public class ConstanteIdentityServer
    {
        public ConstanteIdentityServer()
        { }

        public static string GetDBPathName()
        {
            return "IdentityServer.db";
        }

        public static string GetDBSecret()
        {
            return "<DB_SECRET_PLACEHOLDER>";
        }
    }
}
