/*
 * Holds the ODataClient each OData command creates and applies per-call options and
 * connection-stored credentials to it and to the context settings. Subclasses assign Helper before
 * calling ApplyConnectionSettings.
 */
using System;
namespace ODataProvider
{
    internal class ODataOperationBase
    {
        /// <summary>
        /// ApplyConnectionSettings dereferences this when odataversion or format is given, so it
        /// must be assigned first.
        /// </summary>
        protected internal ODataClient Helper;
        protected internal void ApplyConnectionSettings(IStreamContext context) {
            if (!StringUtil.Nm(context.pp("odataversion"))) {
                Helper.SetODataVersion(context.pp("odataversion"));
            }
            if (!StringUtil.Nm(context.pp("format"))) {
                Helper.SetFormat(context.pp("format"));
            }
            object connectionObject = context.DV("connection");
            if (connectionObject != null) {
                // A connection object of any other type throws InvalidCastException here.
                EvdeFen.Sql.IDataConnection connection = (EvdeFen.Sql.IDataConnection)connectionObject;
                DataRow2 settings = context.pe();
                ((ODataEntryReader)(object)settings).OUz(true);
                CopyConnectionProperty(settings, connection, "OAuthAccessToken", "OAuthAccessToken");
                CopyConnectionProperty(settings, connection, "OAuthAccessTokenSecret", "OAuthAccessTokenSecret");
                // Persisted cookies are read only when no authcookie was copied. Each
                // CRLF-separated entry from StringUtil.TO that contains '=' is split at its first
                // '='. For sid=a=b the '=' is at 3, so StringUtil2.d gets 0 and 3 for the name and
                // 4 for the value. Entries without '=' are skipped.
                if (!CopyConnectionProperty(settings, connection, "authcookie", "authcookie")) {
                    string persistedCookies = connection.GetConnectionProperty("_persist_cookie");
                    if (!StringUtil.Nm(persistedCookies)) {
                        foreach (string cookie in StringUtil.TO(persistedCookies, true, "\r\n")) {
                            if (cookie.IndexOf("=") > -1) {
                                settings.Lc("cookiename#", StringUtil2.d(cookie, 0, cookie.IndexOf('=')));
                                settings.Lc("cookievalue#", StringUtil2.d(cookie, cookie.IndexOf('=') + 1));
                            }
                        }
                    }
                }
                if (!StringUtil.Nm(connection.GetConnectionProperty("_persist_sapbotoken"))) {
                    settings.Le("header:name", "X-SAP-LogonToken");
                    settings.Le("header:value", connection.GetConnectionProperty("_persist_sapbotoken"));
                }
            }
        }
        /// <summary>
        /// Writes the property under settingName and returns true only when StringUtil.Nm rejects
        /// it. The result lets the caller fall back when authcookie is absent.
        /// </summary>
        private bool CopyConnectionProperty(DataRow2 settings, EvdeFen.Sql.IDataConnection connection, string propertyName, string settingName) {
            string value = connection.GetConnectionProperty(propertyName);
            if (!StringUtil.Nm(value)) {
                settings.Lc(settingName, value);
                return true;
            }
            return false;
        }
    }
}
