// The settings and object calls of the storage component (LegacyBase, added/Runtime/LegacyBase.cs) under the names
// CloudStorageStore.cs's CloudStorageStore calls, like 090's S3 client over the AWS SDK (src/S3ConnectionBase.cs,
// the package AWSSDK.S3 at the same version) and the places of the same calls in 087's S3TokenStore and 088's
// ObjectStoreConnector: R the bucket, Z(true) the virtual-hosted addressing (090's rJ; the one value given is the
// default, so the reading changes nothing), the firewall (g host, m its type TUNNEL/SOCKS4/SOCKS5, d user, X password,
// N port), the proxy (wm auto-detect, wS its scheme, NONE sending no credentials, wj its SSL type, which .NET's proxy
// leaves to itself, wN server, wZ user, wg password, wX port), Rc the time-out in milliseconds, Rm a setting
// "Name=value" (UseEC2RoleCreds: the instance role's credentials; IMDSVersion, UseFirewallForEC2CredsRetrieval,
// SSLIncludeCertChain: the SDK asks the instance itself and falls back from version 2 to 1; OAuthAuthorization and
// GoogleProjectId: Google Cloud Storage's bearer token and project), RR the service (AMAZON_S3 or GOOGLE_STORAGE),
// l the default region (the one set, else the EC2 instance's when its role's credentials are used, else us-east-1),
// RI the region, RF reads an object into j(), j(data) sets the data RV writes to an object. A missing object is the
// error code 600 that CloudStorageStore reads as no file. Google Cloud Storage goes over its XML API with the bearer
// token (storage.googleapis.com/bucket/object, GET and PUT). Each server certificate is handed to the listener
// (WriteContent) with the system's verdict, which the listener may change.
// HandlerFactory.y: the trust store of a connection (088's SslComponentAccessor.ValidatorForConnection: NullTrustStore);
// HttpOperationBase.v: the log line of a certificate's check (088's CertificateValidator.LogCertResult).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;

namespace ODataProvider {
    internal interface IStoreHandle { }

    internal partial interface IStorageCallbacks {
        void LogDebug(int level, string message, string details);

        void WriteContent(byte[] content, string subject, string issuer, string status, bool[] accept);
    }

    internal partial class LegacyBase {
        protected IStorageCallbacks callbacks;

        partial void Listen(IStorageCallbacks callbacks) { this.callbacks = callbacks; }

        private string bucket = "", region = "", service = "AMAZON_S3", firewallType = "", firewallHost = "", firewallUser = "", firewallPassword = "";
        private string proxyServer = "", proxyScheme = "", proxyUser = "", proxyPassword = "";
        private int firewallPort, proxyPort, timeoutMillis = 60000;
        private bool virtualHosting = true, proxyAutoDetect;
        private byte[] data = new byte[0];
        private readonly Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private AmazonS3Client client;

        public void R(string value) { bucket = value ?? ""; }
        public void Z(bool value) { virtualHosting = value; }
        public void g(string host) { firewallHost = host ?? ""; }
        public void m(string type) { firewallType = type ?? ""; }
        public void d(string user) { firewallUser = user ?? ""; }
        public void X(string password) { firewallPassword = password ?? ""; }
        public void N(int port) { firewallPort = port; }
        public void wm(bool autoDetect) { proxyAutoDetect = autoDetect; }
        public void wS(string scheme) { proxyScheme = scheme ?? ""; }
        public void wj(string sslType) { }
        public void wN(string server) { proxyServer = server ?? ""; }
        public void wZ(string user) { proxyUser = user ?? ""; }
        public void wg(string password) { proxyPassword = password ?? ""; }
        public void wX(int port) { proxyPort = port; }
        public void Rc(int millis) { timeoutMillis = millis; }
        public void RR(string name) { service = name ?? ""; }
        public void RI(string value) { region = value ?? ""; client = null; }
        public byte[] j() { return data; }
        public void j(byte[] value) { data = value ?? new byte[0]; }

        public string Rm(string setting) {
            string text = setting ?? "";
            int eq = text.IndexOf('=');
            if (eq < 0) {
                string value;
                return settings.TryGetValue(text.Trim(), out value) ? value : "";
            }
            settings[text.Substring(0, eq).Trim()] = text.Substring(eq + 1);
            return "";
        }

        private bool Google() { return service.Equals("GOOGLE_STORAGE", StringComparison.OrdinalIgnoreCase); }

        private bool RoleCredentials() { return Rm("UseEC2RoleCreds").Equals("true", StringComparison.OrdinalIgnoreCase); }

        public string l() {
            if (region.Length > 0) return region;
            if (!Google() && RoleCredentials()) {
                Amazon.RegionEndpoint instance = Amazon.Util.EC2InstanceMetadata.Region;
                if (instance != null) return instance.SystemName;
            }
            return "us-east-1";
        }

        /// <summary>Reads an object into j().</summary>
        public void RF(string path) {
            if (Google()) {
                data = Send(HttpMethod.Get, path, null);
                return;
            }
            try {
                using (GetObjectResponse response = Client().GetObjectAsync(bucket, path).GetAwaiter().GetResult())
                using (MemoryStream body = new MemoryStream()) {
                    response.ResponseStream.CopyTo(body);
                    data = body.ToArray();
                }
            }
            catch (AmazonS3Exception ex) {
                throw Failure((int)ex.StatusCode, ex.Message, ex);
            }
        }

        /// <summary>Writes the data set by j(data) to an object.</summary>
        public void RV(string path) {
            if (Google()) {
                Send(HttpMethod.Put, path, data);
                return;
            }
            try {
                using (MemoryStream body = new MemoryStream(data)) {
                    Client().PutObjectAsync(new PutObjectRequest { BucketName = bucket, Key = path, InputStream = body, AutoCloseStream = false }).GetAwaiter().GetResult();
                }
            }
            catch (AmazonS3Exception ex) {
                throw Failure((int)ex.StatusCode, ex.Message, ex);
            }
        }

        private static Exception Failure(int status, string message, Exception inner) {
            int code = status == 404 ? 600 : status;
            return new ErrorCodeException(message, new ProtocolException(inner, code, "HTTP protocol error. " + status + " " + message));
        }

        private AmazonS3Client Client() {
            if (client != null) return client;
            AmazonS3Config config = new AmazonS3Config();
            config.RegionEndpoint = Amazon.RegionEndpoint.GetBySystemName(l());
            config.ForcePathStyle = !virtualHosting;
            config.Timeout = TimeSpan.FromMilliseconds(timeoutMillis <= 0 ? 60000 : timeoutMillis);
            config.HttpClientFactory = new SdkHttpFactory(this);
            AWSCredentials credentials = RoleCredentials() ? new InstanceProfileAWSCredentials() : new AnonymousAWSCredentials();
            client = new AmazonS3Client(credentials, config);
            return client;
        }

        private sealed class SdkHttpFactory : HttpClientFactory {
            private readonly LegacyBase owner;
            public SdkHttpFactory(LegacyBase owner) { this.owner = owner; }
            public override HttpClient CreateHttpClient(IClientConfig clientConfig) { return new HttpClient(owner.CreateHandler()); }
        }

        /// <summary>A Google Cloud Storage call over its XML API with the bearer token set by OAuthAuthorization.</summary>
        private byte[] Send(HttpMethod method, string path, byte[] body) {
            using (HttpClient http = new HttpClient(CreateHandler())) {
                http.Timeout = TimeSpan.FromMilliseconds(timeoutMillis <= 0 ? 60000 : timeoutMillis);
                HttpRequestMessage request = new HttpRequestMessage(method, "https://storage.googleapis.com/" + bucket + "/" + Uri.EscapeDataString(path).Replace("%2F", "/"));
                request.Headers.TryAddWithoutValidation("Authorization", Rm("OAuthAuthorization"));
                if (Rm("GoogleProjectId").Length > 0) request.Headers.TryAddWithoutValidation("x-goog-project-id", Rm("GoogleProjectId"));
                if (body != null) request.Content = new ByteArrayContent(body);
                using (HttpResponseMessage response = http.Send(request)) {
                    byte[] content = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode) {
                        throw Failure((int)response.StatusCode, response.ReasonPhrase, null);
                    }
                    return content;
                }
            }
        }

        /// <summary>The HTTP handler: the firewall (a tunnel or SOCKS proxy) or else the proxy, and the server certificate's check.</summary>
        private SocketsHttpHandler CreateHandler() {
            SocketsHttpHandler handler = new SocketsHttpHandler();
            IWebProxy proxy = null;
            if (firewallHost.Length > 0 && firewallType.Length > 0) {
                string scheme = firewallType.ToUpperInvariant() == "SOCKS4" ? "socks4" : firewallType.ToUpperInvariant() == "SOCKS5" ? "socks5" : "http";
                WebProxy firewall = new WebProxy(scheme + "://" + firewallHost + ":" + (firewallPort > 0 ? firewallPort : scheme == "http" ? 80 : 1080));
                if (firewallUser.Length > 0) firewall.Credentials = new NetworkCredential(firewallUser, firewallPassword);
                proxy = firewall;
            }
            else if (proxyServer.Length > 0) {
                WebProxy web = new WebProxy(proxyServer, proxyPort > 0 ? proxyPort : 80);
                if (proxyUser.Length > 0 && !proxyScheme.Equals("NONE", StringComparison.OrdinalIgnoreCase)) web.Credentials = new NetworkCredential(proxyUser, proxyPassword);
                proxy = web;
            }
            else if (proxyAutoDetect) {
                proxy = HttpClient.DefaultProxy;
            }
            handler.UseProxy = proxy != null;
            handler.Proxy = proxy;
            handler.SslOptions.RemoteCertificateValidationCallback = (sender, certificate, chain, errors) => {
                if (certificate == null) return false;
                bool[] accept = new bool[] { errors == SslPolicyErrors.None };
                if (callbacks != null) callbacks.WriteContent(certificate.GetRawCertData(), certificate.Subject, certificate.Issuer, errors.ToString(), accept);
                return accept[0];
            };
            return handler;
        }
    }

    internal static partial class HandlerFactory {
        public static IParameterBinder y(EvdeFen.Sql.IDataConnection connection) { return NullTrustStore.Instance; }
    }

    internal abstract partial class HttpOperationBase {
        /// <summary>The log line of a server certificate's check: the authorized certificate, the server's, the verdict.</summary>
        public static void v(EvdeFen.Sql.ILogger logger, string authorizedCert, byte[] serverCert, bool accepted) {
            if (logger != null) {
                logger.Log(LoggingLevel.Debug, LogModules.J, "Certificate validation complete. User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}", authorizedCert, Convert.ToBase64String(serverCert ?? new byte[0]), accepted ? "true" : "false");
            }
        }
    }
}
