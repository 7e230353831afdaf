using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class GoogleStorageConnector : ObjectStoreConnector
	{
        public GoogleStorageConnector(IDataConnection conn, string filename) : base(conn, filename, ObjectStoreConnector.BucketLocation.googlePrefixes)
        {

        }

        private GoogleMetadataAuth appDefaultCreds;
        /// <summary>
        /// UTC instant computed at the last fetch as the fetch time plus expires_in seconds. For
        /// example, a fetch at time t that reports expires_in 3599 sets it to t + 3599 s.
        /// </summary>
        private DateTime tokenExpiry;

        protected internal override void ConfigureTransfer()
        {
            transferClient.DP("GOOGLE_STORAGE");

            appDefaultCreds = new GoogleMetadataAuth(connection);
            FetchToken();
            transferClient.Df("GoogleProjectId=" + appDefaultCreds.GetProjectId());
        }

        /// <summary>
        /// Once the token's expires_in lifetime has passed, a new token is read from the metadata
        /// server.
        /// </summary>
        protected internal override void RefreshCredentials()
        {
            if (DateTime.UtcNow < tokenExpiry)
            {
                return;
            }
            FetchToken();
        }

        /// <summary>
        /// Reads a token from the metadata server, notes when it expires and hands its
        /// authorization to the transfer client.
        /// </summary>
        private void FetchToken()
        {
            appDefaultCreds.Fetch();
            tokenExpiry = DateTime.UtcNow.AddSeconds(appDefaultCreds.GetExpiresIn());
            transferClient.Df("OAuthAuthorization=" + appDefaultCreds.GetAuthorization());
        }

        internal sealed class GoogleMetadataAuth
        {

            string tokenType = null;
            int expiresIn;
            string accessToken = null, projectId = null, serviceAccount = null;
            private readonly IDataConnection connection;

            public GoogleMetadataAuth(IDataConnection conn)
            {
                connection = conn;
            }

            public string GetAuthorization()
            {
                // Joins the token type and the access token with a single space. For example, type
                // Bearer with token abc gives "Bearer abc".
                return tokenType + ' ' + accessToken;
            }

            public string GetProjectId()
            {
                return projectId;
            }

            public int GetExpiresIn()
            {
                return expiresIn;
            }

            /// <summary>
            /// Each call repeats all three requests and overwrites the project id, the account, the
            /// token type, the lifetime and the token.
            /// </summary>
            public void Fetch()
            {
                HttpRequestConfig settings = ProviderHelpers.CreateHttpSettings((ProviderConnection)connection);
                // This header goes on the shared settings object, so it is sent with all three
                // requests made through the same request.
                settings.AddHeader("Metadata-Flavor", "Google");
                HttpRequest request = new HttpRequest(settings);
                settings.SetUrl("http://metadata.google.internal/computeMetadata/v1/project/project-id");

                projectId = new RequestSubscriber().x(request, "GET");

                settings.SetUrl("http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/");
                // The listing is split on newlines and the last entry is used. With no entries the
                // account falls back to "default/". The chosen value is inserted directly before
                // "token" in the next URL, so it has to carry its own trailing slash.
                string[] accounts = StringUtil.YK(new RequestSubscriber().x(request, "GET"), '\n');
                if (accounts.Length > 0)
                {
                    serviceAccount = accounts[accounts.Length- 1];
                }
                else
                {
                    serviceAccount = "default/";
                }

                // The same settings object is reused for the token request, now also asking for
                // JSON.
                settings.SetContentType("application/json");
                settings.SetAccept("application/json");
                settings.SetUrl(StringUtil.YR("http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/{0}token", new string[] { serviceAccount }));

                JsonReader jsonReader = new JsonReader();
                jsonReader.V("StringProcessingOptions=1");

                jsonReader.R(new RequestSubscriber().x(request, "GET"));
                // The token fields are read by path under the /json root: token_type, then
                // expires_in (passed to StringUtil.Kh with 0), then access_token.
                jsonReader.J();
                jsonReader.J("/json/token_type");
                tokenType = jsonReader.E();
                jsonReader.J("/json/expires_in");
                expiresIn = StringUtil.Kh(jsonReader.E(), 0);
                jsonReader.J("/json/access_token");
                accessToken = jsonReader.E();
            }
        }
	}
}
