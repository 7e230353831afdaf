/*
 * Copies connection properties into the per-request settings and fills in defaults. It applies the
 * connection's properties first, then calls ApplyOAuthTokens with one of two client id/secret
 * pairs chosen by an app flag in the settings. Finally it mirrors flags, ApiVersion, schema,
 * property id, token and quota options from the connection into the settings.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess {
    internal class ConnectionConfigurator {

        public static void Configure(CacheContext context, ConnectionProperties2 settings) {
            // The connection is taken from the context entry "connection"; a non-null entry of
            // another type makes this cast throw before any setting is written.
            EvdeFen.Sql.IDataConnection connection = (EvdeFen.Sql.IDataConnection) context.dH("connection");

            ProviderHelpers.ApplyConnectionProperties(settings, connection);

            // When StringUtil.Id on the app flag returns true, UseCDataCallback is set to "true"
            // and the App pair is used; otherwise the Default pair is used. Both calls use
            // DefaultCallbackUrl.
            if (StringUtil.Id(settings.dL("IsCDataApp"), false)) {
                settings.cH("UseCDataCallback", "true");
                OAuthSettings2.ApplyOAuthTokens(connection, settings, ConnectionConfigurator.AppClientId, ConnectionConfigurator.AppClientSecret, OAuthSettings2.DefaultCallbackUrl);
            } else {
                OAuthSettings2.ApplyOAuthTokens(connection, settings, ConnectionConfigurator.DefaultClientId, ConnectionConfigurator.DefaultClientSecret, OAuthSettings2.DefaultCallbackUrl);
            }

            settings.cH("_offlineTest", connection.GetConnectionProperty("_offlineTest"));
            settings.cH("IncludeEmptyRows", connection.GetConnectionProperty("IncludeEmptyRows"));
            settings.cH("ignorePermissionsException",
                connection.GetConnectionProperty("IgnorePermissionsException"));

            // Empty ApiVersion or schema on the connection is replaced with "v3" or
            // "UniversalAnalytics" before it is stored.
            settings.cH("ApiVersion", StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("ApiVersion")) ? "v3" : connection.GetConnectionProperty("ApiVersion"));
            settings.cH("schema", StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("schema")) ? "UniversalAnalytics" : connection.GetConnectionProperty("schema"));
           
            if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("propertyid"))) {
                string propertyId = StringUtil.av(connection.GetConnectionProperty("propertyid"));
                // Accepts either a bare id or a resource name. 11 is the length of "properties/",
                // so for "properties/123" the slice point is 0 + 11, which is where "123" begins.
                if (propertyId.Contains("propert")) {
                    propertyId = StringSlicer.T(propertyId, propertyId.IndexOf("properties/") + 11);
                }
                settings.cH("propertyid", propertyId);
            }

            // A non-empty token setting is also stored as oauthaccesstoken; this runs after
            // ApplyOAuthTokens.
            if (!StringUtil.IsNullOrEmpty(settings.dL("token"))) {
                settings.cH("oauthaccesstoken", settings.dL("token"));
            }

            // cH is not called when UseResourceQuotas is empty, so any existing useresourcequotas
            // setting is left as it was.
            if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("UseResourceQuotas"))) {
                settings.cH("useresourcequotas", connection.GetConnectionProperty("UseResourceQuotas"));
            }
        }

        /// <summary>
        /// Passed to ApplyOAuthTokens when the app flag is false; the App pair below is used when
        /// it is true.
        /// </summary>
        private static readonly string DefaultClientId =
            "qpwHNZWmF2K1CiZlIAw1spEuFnzLCaqKx3mBcuSu7E4wxa+h++7hqNZqKCfTtcaDSuWj0WWQoOVpQehPVL0MQfm1UVvxvA/R52GdNySE4u4=";

        private static readonly string DefaultClientSecret = "S8ESCME4rKlLHw98SxG5uGdRUSqPuXqjYZdBAQqvsWd=";

        private static readonly string AppClientId =
            "vFDMXLLi6Lu3LKlSKBmjhBwsGrnT/W8QXSHo7s0WOdIWpoD0h+RTjl1Bo1FmOuJUSuWj0WWQoOVpQehPVL0MQfm1UVvxvA/R52GdNySE4u4=";

        private static readonly string AppClientSecret =
            "rej5WL8Bk2E8tBkmaXWp3VLpfMUbbAGqQ+X+GwlIyug=";
    }
}
