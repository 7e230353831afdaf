// What the Azure AD sign-in steps (AzureAuthenticatorBase, ServicePrincipalAuthenticator, AzureOAuthAuthenticator; reached
// by ODataProvider.4.cs) call and no part holds, after their readable twins in 090 at the same places (AzureAuthBase,
// AzureAuthOperation, AzureAdOAuth): AudienceResolver is 090's AuthEndpoints, JwtBuilder its RsaSigner, mOc its
// SamlAssertionHelper (a stand-in, as there: the WS-Trust sign-in of a federated user, FederatedAuth in 090, is held by
// no part; it answers no assertion, so AzurePassword goes on with the password grant and SAML_1 ends in the caller's
// "Failed to get ws-trust assertion.").
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace ODataProvider {
    /// <summary>The Azure AD endpoints of a cloud ("GLOBAL", "CHINA", "GERMANY", "USGOVT", "USGOVTDOD") for a tenant and
    /// endpoint version (090's AuthEndpoints: R GetAuthorizeUrl, S GetTokenUrl, g GetAdminConsentUrl).</summary>
    internal static class AudienceResolver {
        private static string LoginHost(string cloud) {
            switch (cloud) {
                case "CHINA": return "https://login.chinacloudapi.cn/";
                case "GERMANY": return "https://login.microsoftonline.de/";
                case "USGOVT":
                case "USGOVTDOD": return "https://login.microsoftonline.us/";
                default: return "https://login.microsoftonline.com/";
            }
        }

        private static string OAuthBase(string cloud, string tenant, int version) {
            return LoginHost(cloud) + (StringUtil.Nm(tenant) ? "" : tenant + "/") + "oauth2/" + (version == 2 ? "v2.0/" : "");
        }

        public static string R(string cloud, string tenant, int version) { return OAuthBase(cloud, tenant, version) + "authorize"; }

        public static string S(string cloud, string tenant, int version) { return OAuthBase(cloud, tenant, version) + "token"; }

        public static string g(string cloud, string tenant, int version) {
            return LoginHost(cloud) + (StringUtil.Nm(tenant) ? "" : tenant + "/") + (version == 2 ? "v2.0/" : "") + "adminconsent";
        }
    }

    /// <summary>The certificate of a JWT sign-in (AzureAuthenticatorBase.GetCertificateThumbprint; 090's RsaSigner): i loads
    /// it from the store of the connection's OAuthJWTCertType (user or machine store by subject, PFX file or blob, PEM
    /// file or text; 090's HttpExchange.LoadCertificate), A gives its SHA-1 thumbprint's hexadecimal text (090's
    /// GetThumbprint). N (2 from its caller) is not kept: no member reads it.</summary>
    internal sealed class JwtBuilder {
        private X509Certificate2 certificate;

        public JwtBuilder(object owner, object context) {
        }

        public void N(int mode) { }

        public void i(int storeType, string store, string password, string subject) {
            if (storeType == 99) {
                storeType = File.Exists(store) ? 2 : 3;
            }
            switch (storeType) {
                case 0:
                case 1:
                    using (X509Store certificates = new X509Store(StoreName.My, storeType == 0 ? StoreLocation.CurrentUser : StoreLocation.LocalMachine)) {
                        certificates.Open(OpenFlags.ReadOnly);
                        foreach (X509Certificate2 found in certificates.Certificates) {
                            if (subject == "*" || found.Subject.IndexOf(subject ?? "", StringComparison.OrdinalIgnoreCase) >= 0) {
                                certificate = found;
                                return;
                            }
                        }
                    }
                    throw new ConnectorException("300", "No certificate with the subject " + subject + " was found.");
                case 2:
                    certificate = X509CertificateLoader.LoadPkcs12FromFile(store, password);
                    return;
                case 3:
                    byte[] data;
                    try {
                        data = Convert.FromBase64String(store);
                    } catch (FormatException) {
                        data = Encoding.Latin1.GetBytes(store);
                    }
                    certificate = X509Certificate2.GetCertContentType(data) == X509ContentType.Pfx ? X509CertificateLoader.LoadPkcs12(data, password) : X509CertificateLoader.LoadCertificate(data);
                    return;
                case 6:
                    certificate = X509Certificate2.CreateFromPemFile(store);
                    return;
                case 7:
                    certificate = X509Certificate2.CreateFromPem(store);
                    return;
                default:
                    throw new ConnectorException("300", "The certificate store type " + storeType + " is not supported.");
            }
        }

        public byte[] A() {
            if (certificate == null) {
                throw new ConnectorException("300", "No certificate is loaded.");
            }
            return Encoding.ASCII.GetBytes(certificate.Thumbprint);
        }
    }

    /// <summary>A stand-in (090's SamlAssertionHelper; see the top of this file): Q TryGetAssertion, y GetAssertion.</summary>
    internal static class mOc {
        public static bool Q(DataRow2 requestSettings, DataRow2 assertionSettings, EvdeFen.Sql.IDataConnection connection) {
            return false;
        }

        public static string y(DataRow2 requestSettings, DataRow2 assertionSettings, EvdeFen.Sql.IDataConnection connection) {
            return null;
        }
    }

    public static partial class StringUtil {
        /// <summary>A whole number, 0 when the text is none (the JWT certificate's store type; 090's ParseInt).</summary>
        public static int Cd(string text) { return ToInt(text, 0); }

        /// <summary>The bytes that a hexadecimal text (given as its bytes) spells (the thumbprint; 090's HexToBytes).</summary>
        public static byte[] GE(byte[] hex) { return Convert.FromHexString(Encoding.ASCII.GetString(hex)); }

        /// <summary>Base64 of the bytes (the thumbprint; 090's ToBase64).</summary>
        public static string rm(byte[] data) { return Convert.ToBase64String(data); }

        /// <summary>Base64 text made URL-safe, as the JWT's x5t wants it (090's ToBase64Url).</summary>
        public static string IN(string base64) { return (base64 ?? "").TrimEnd('=').Replace('+', '-').Replace('/', '_'); }

        /// <summary>A URL without its trailing slash; with the flag, every one (the ADFS server's; 090's TrimTrailingSlash).</summary>
        public static string NN(string url, bool all) {
            if (url == null) {
                return null;
            }
            return all ? url.TrimEnd('/') : (url.EndsWith("/") ? url.Substring(0, url.Length - 1) : url);
        }

        /// <summary>The host of a URL (a scope's, for its "/.default"; 090's GetHost).</summary>
        public static string TA(string url) { return new Uri(url).Host; }
    }
}
