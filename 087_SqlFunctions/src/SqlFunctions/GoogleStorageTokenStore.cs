using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// ITokenStore backed by Google Cloud Storage.
    /// </summary>
    internal sealed class GoogleStorageTokenStore : S3TokenStore
    {

        public GoogleStorageTokenStore(IDataConnection con, string url)
            : base(con, url, StoreUri.GoogleStoragePrefixes) { }

        private GoogleCredentials credentials;
        private DateTime tokenExpiry;


        /// <summary>
        /// Replaces the S3 credential options with an OAuth bearer token and project id read from
        /// the metadata server.
        /// </summary>
        protected internal override void ApplyServiceSettings()
        {
            client.rp("GOOGLE_STORAGE");

            credentials = new GoogleCredentials(connection);
            // A network fetch is made each time the client is set up, and again whenever the
            // token has expired.
            FetchToken();
            client.rq("GoogleProjectId=" + credentials.GetProjectId());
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
        /// Reads a token from the metadata server, notes when it expires and sets it as the
        /// client's OAuth authorization.
        /// </summary>
        private void FetchToken()
        {
            credentials.Fetch();
            tokenExpiry = DateTime.UtcNow.AddSeconds(credentials.GetExpiresIn());
            client.rq("OAuthAuthorization=" + credentials.GetAuthorization());
        }

        internal sealed class GoogleCredentials
        {
            private readonly IDataConnection connection;

            private string tokenType;
            private int expiresIn;
            private string accessToken;
            private string projectId;
            private string serviceAccount;

            public GoogleCredentials(IDataConnection con)
            {
                connection = con;
            }

            /// <summary>
            /// Returns the OAuth authorization value.
            /// </summary>
            public string GetAuthorization()
            {
                return tokenType + " " + this.accessToken;
            }

            /// <summary>
            /// Returns the project id.
            /// </summary>
            public string GetProjectId()
            {
                return projectId;
            }

            /// <summary>
            /// Returns the token's lifetime in seconds.
            /// </summary>
            public int GetExpiresIn()
            {
                return expiresIn;
            }

            /// <summary>
            /// Gets the details for talking to the metadata server.
            /// </summary>
            public void Fetch()
            {
                // communicate to the GCS metadata server at 169.254.169.254
                // the internal google virtual network computing.
                ConnectionSettings3 h = QueryRewriter.LG((ProviderConnection2)connection);
                // The GCE metadata server refuses requests that lack this header.
                h.AddHeader("Metadata-Flavor", "Google");
                RequestExecutor comm = new RequestExecutor(h);

                // to get the project, we use "project-id".
                h.SetUrl("http://metadata.google.internal/computeMetadata/v1/project/project-id");

                this.projectId = new LifecycleListener().d(comm, "GET");

                // to get the token, we must prepare the url.
                // first, the email of the service must be retrieved.
                h.SetUrl("http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/");
                // The listing returns one account per line; the last entry is used.
                string[] bits = StringUtil2.Sc(new LifecycleListener().d(comm, "GET"), '\n');

                if (bits.Length > 0)
                {
                    this.serviceAccount = bits[bits.Length - 1]; // use last one.
                }
                else
                {
                    // Split normally returns at least one element, so this fallback is rarely
                    // reached.
                    this.serviceAccount = "default/";
                }

                // then use that email to get the service.
                h.SetContentType("application/json");
                h.SetAccept("application/json");
                // The account entry is expected to end in "/" because the path template appends
                // "token" straight after it.
                h.SetUrl(StringUtil2.QG("http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/{0}token", new string[] { this.serviceAccount }));

                JsonNavigator jp = new JsonNavigator();
                jp.m("StringProcessingOptions=1");

                jp.i(new LifecycleListener().d(comm, "GET"));

                // parse the json payload to get the results.
                jp.w();
                ((IJsonNavigator)jp).G("/json/token_type");
                tokenType = jp.O();

                ((IJsonNavigator)jp).G("/json/expires_in");
                // The lifetime decides when GoogleStorageTokenStore fetches a new token.
                expiresIn = StringUtil2.z(jp.O(), 0);

                ((IJsonNavigator)jp).G("/json/access_token");
                accessToken = jp.O();
            }
        }
    }
}
