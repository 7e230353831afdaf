/*
 * Holds the server, user, password and database name for a connection.
 */
namespace ODataProvider
{
    internal sealed class ConnectionSettings3
    {
        internal string ServerName;

        internal string UserName;

        internal string Password;

        internal string DatabaseName;
    }
}
