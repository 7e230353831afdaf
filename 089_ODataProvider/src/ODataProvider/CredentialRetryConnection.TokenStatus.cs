// What CredentialRetryConnection names and no part holds, like its readable twins 087's
// OAuthConnection and 089's OAuthManager (the same token store, lease and log calls on the
// driver connection). An expired token is the ConcurrencyException that ODataClient throws on a 401, as 089's
// DelegatingDataAccess tests it at the same retry.
global using CredentialExpiredException = ODataProvider.ConcurrencyException;

using System;
using EvdeFen.Sql;

namespace ODataProvider {
    internal partial class CredentialRetryConnection {
        // 087's OAuthConnection.TokenState: no token, no expiry or timestamp, valid, expiring soon, expired
        protected internal enum TokenStatus {
            Missing,
            NotDetermine,
            Current,
            Expiring,
            Expired
        }

        // 087's credentialProvider: tells OAuth use and gives the token operations
        protected internal readonly ICredentialSource TokenSource;

        // 087's credentialColumns: connection property name -> the token row's column
        protected internal readonly KeyValueMap<string, string> CredentialFields;

        // 087's encryptCredentials: the stored credentials are encrypted even without an OAuthEncryptKey
        protected internal readonly bool ModernEncryption;

        // 087's throwOnCredentialFileError: a failure to read or write the credentials store is raised, not skipped
        protected internal readonly bool StrictTokenUpdate;

        // 087's OAuthConnection(context, next, provider, columns, encrypt, throwOnFileError)
        public CredentialRetryConnection(IDataConnection2 connection, IDataAccess next, ICredentialSource source, KeyValueMap<string, string> fields, bool modernEncryption, bool strictTokenUpdate)
            : base(connection, next) {
            TokenSource = source;
            CredentialFields = fields;
            ModernEncryption = modernEncryption;
            StrictTokenUpdate = strictTokenUpdate;
        }

        // 087's RunQuery: the token operation run as a script (DataConnectionBase.ExecuteScript)
        protected internal ItemList2<DataRow2> ExecuteCommand(IDataStatement statement, SQLQuery query, QueryParameterCollection parameters, int behavior, object command, ArgumentList arguments, int method, ConnectionStage stage) {
            return ExecuteScript(statement, query, parameters, behavior, command, arguments, method, stage);
        }
    }

    // 087's IOAuthTokenSource (IsTokenAuth, GetRequestCommand, GetRefreshCommand)
    internal interface ICredentialSource {
        // whether the connection authenticates with OAuth tokens
        bool IsTokenAuth(IDataConnection connection);

        // the operation that gets a new token
        CommandBase GetRequestCommand();

        // the operation that refreshes the token (null when there is none)
        CommandBase GetRefreshCommand();
    }

    // The driver connection's calls as OAuthManager makes them on ODataConnection2
    internal static class CredentialConnectionCalls {
        // OAuthManager's SetConnectionPropertyValue (087's connection.a): set even while the connection is open
        public static void SetProperty(this IDataConnection2 connection, string name, string value) {
            connection.GetSourceFactory().SetConnectionPropertyValue(name, value);
        }

        // OAuthManager's ExecuteWithArgs (087's connection.l)
        public static void Log(this IDataConnection2 connection, int level, LogModules module, string format, params object[] args) {
            connection.ExecuteWithArgs(level, module, format, args);
        }

        // OAuthManager's WriteErrorCode (087's connection.yA)
        public static void LogException(this IDataConnection2 connection, Exception error, int level) {
            connection.WriteErrorCode(error, level);
        }

        // OAuthManager's GetTokenStore (087's connection.m)
        public static IPropertyStore GetCredentialStore(this IDataConnection2 connection) {
            return connection.GetSourceFactory().GetTokenStore();
        }

        // OAuthManager's GetTimeout2, in seconds (087's connection.vo)
        public static int GetLockTimeout(this IDataConnection2 connection) {
            return connection.GetSourceFactory().GetTimeout2();
        }
    }

    public static partial class StringUtil {
        // 087's StringUtil2.ou: split at the separator, trimmed when asked
        public static string[] ParseTokens(string text, bool trim, char separator) {
            return SqlFunctions.StringUtil2.ou(text, trim, separator);
        }

        // OAuthManager's StringUtil.CJ at the same credential-file messages
        public static string GetStackTraceException(Exception e) {
            return CJ(e);
        }

        // 087's StringUtil2.G, 089's StringUtil.N(monitor, ms, flag): waits on the monitor at most that long
        public static void WaitOn(object monitor, int milliseconds, bool interruptible) {
            N(monitor, milliseconds, interruptible);
        }
    }

    internal abstract partial class Encryptor {
        // OAuthManager's OrY at the same place: the scheme's name, written between "encrypted:" and the text
        public string GetPublicCertificateBase64() { return OrY(); }

        // OAuthManager's OrD
        public string Encrypt(string text) { return OrD(text); }

        // OAuthManager's Orn
        public void Dispose() { Orn(); }
    }
}
