// What the Azure AD sign-in steps (AzureAuthenticatorBase, ServicePrincipalAuthenticator, AzureOAuthAuthenticator; reached
// by ODataProvider.OAuthSteps.cs) and the JWT assertion of their sign-in (JwtAssertionBuilder, OAuthClient.JwtAssertion.cs) call and no part
// holds, like their readable twins in 090 and 088 at the same places (AzureAuthBase, AzureAuthOperation, AzureAdOAuth; 088's
// JwtAssertionBuilder): AudienceResolver is 090's AuthEndpoints, JwtBuilder its RsaSigner (088's RsaJwsSigner), and SamlAssertionHelper keeps the
// name of 090's SamlAssertionHelper (a stand-in, as there: the WS-Trust sign-in of a federated user, FederatedAuth in 090, is held by
// no part; it answers no assertion, so AzurePassword goes on with the password grant and SAML_1 ends in the caller's
// "Failed to get ws-trust assertion.").
using System;
using System.Collections.Generic;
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

    /// <summary>The certificate signer of a JWT (AzureAuthenticatorBase.GetCertificateThumbprint and JwtAssertionBuilder.SignRsa
    /// of OAuthClient.JwtAssertion.cs; 090's RsaSigner, 088's RsaJwsSigner): i or SetCertificate(WithOptions) loads the certificate
    /// from the store of its type (user or machine store by subject, PFX file or blob, PEM file or text; 090's
    /// HttpExchange.LoadCertificate), A gives its SHA-1 thumbprint's hexadecimal text (090's GetThumbprint), Sign signs the
    /// input with its RSA key (PKCS#1 v1.5 over SHA-256, SHA-384 or SHA-512: SetAlgorithm 2, 3, 4, as JwtAssertionBuilder
    /// gives them for RS256, RS384, RS512). N (2 from its caller) and the options text are not kept: nothing reads them.</summary>
    internal sealed class JwtBuilder {
        private X509Certificate2 certificate;
        private int algorithm = 2;
        private string input = "";
        private byte[] signature = new byte[0];

        public JwtBuilder(object owner, object context) {
        }

        public void N(int mode) { }

        public void i(int storeType, string store, string password, string subject) { certificate = Load(storeType, store, password, subject); }

        public void SetCertificate(int storeType, string store, string password, string subject) { certificate = Load(storeType, store, password, subject); }

        public void SetCertificateWithOptions(int storeType, string store, string password, string subject, string options) { certificate = Load(storeType, store, password, subject); }

        public void SetAlgorithm(int value) { algorithm = value; }

        public void SetInput(string value) { input = value ?? ""; }

        public void Sign() {
            using (System.Security.Cryptography.RSA key = Loaded().GetRSAPrivateKey()) {
                if (key == null) {
                    throw new ConnectorException("300", "The certificate has no private key to sign with.");
                }
                signature = key.SignData(Encoding.UTF8.GetBytes(input), HashName(algorithm), System.Security.Cryptography.RSASignaturePadding.Pkcs1);
            }
        }

        public byte[] GetSignature() { return signature; }

        public byte[] A() { return Encoding.ASCII.GetBytes(Loaded().Thumbprint); }

        private X509Certificate2 Loaded() {
            if (certificate == null) {
                throw new ConnectorException("300", "No certificate is loaded.");
            }
            return certificate;
        }

        /// <summary>2 SHA-256 (also when none is set), 3 SHA-384, 4 SHA-512.</summary>
        internal static System.Security.Cryptography.HashAlgorithmName HashName(int algorithm) {
            return algorithm == 3 ? System.Security.Cryptography.HashAlgorithmName.SHA384 : algorithm == 4 ? System.Security.Cryptography.HashAlgorithmName.SHA512 : System.Security.Cryptography.HashAlgorithmName.SHA256;
        }

        /// <summary>A PEM text's certificate with its private key when the text holds one.</summary>
        private static X509Certificate2 Pem(string text) {
            try {
                return X509Certificate2.CreateFromPem(text, text);
            } catch (System.Security.Cryptography.CryptographicException) {
                return X509Certificate2.CreateFromPem(text);
            }
        }

        internal static X509Certificate2 Load(int storeType, string store, string password, string subject) {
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
                                return found;
                            }
                        }
                    }
                    throw new ConnectorException("300", "No certificate with the subject " + subject + " was found.");
                case 2:
                    return X509CertificateLoader.LoadPkcs12FromFile(store, password);
                case 3:
                    byte[] data;
                    try {
                        data = Convert.FromBase64String(store);
                    } catch (FormatException) {
                        data = Encoding.Latin1.GetBytes(store);
                    }
                    return X509Certificate2.GetCertContentType(data) == X509ContentType.Pfx ? X509CertificateLoader.LoadPkcs12(data, password) : X509CertificateLoader.LoadCertificate(data);
                case 6:
                    return Pem(File.ReadAllText(store));
                case 7:
                    return Pem(store);
                default:
                    throw new ConnectorException("300", "The certificate store type " + storeType + " is not supported.");
            }
        }
    }

    /// <summary>The HMAC of a JWT (JwtAssertionBuilder.SignHmac of OAuthClient.JwtAssertion.cs, its only caller): SetAlgorithm 13, 14, 15
    /// are HS256, HS384, HS512 as its caller gives them; SetEncode(false), the caller's only call, keeps the hash as bytes.</summary>
    internal sealed class HmacSigner {
        private int algorithm = 13;
        private byte[] key = new byte[0];
        private string input = "";
        private byte[] hash;

        public void SetAlgorithm(int value) { algorithm = value; }

        public void SetEncode(bool value) { }

        public void SetKey(byte[] value) { key = value; }

        public void SetInput(string value) { input = value ?? ""; }

        public void Compute() {
            byte[] data = Encoding.UTF8.GetBytes(input);
            hash = algorithm == 14 ? System.Security.Cryptography.HMACSHA384.HashData(key, data) : algorithm == 15 ? System.Security.Cryptography.HMACSHA512.HashData(key, data) : System.Security.Cryptography.HMACSHA256.HashData(key, data);
        }

        public byte[] GetHash() { return hash; }
    }

    /// <summary>The certificate whose EC key signs a JWT (JwtAssertionBuilder.SignEcdsa; 088's twin loads it by its key
    /// builder at the same place): Load and LoadWithOptions as JwtBuilder's (the options text is not read).</summary>
    internal sealed class SigningCertificate {
        private X509Certificate2 certificate;

        public void Load(int storeType, string store, string password, string subject) { certificate = JwtBuilder.Load(storeType, store, password, subject); }

        public void LoadWithOptions(int storeType, string store, string password, string subject, string options) { certificate = JwtBuilder.Load(storeType, store, password, subject); }

        public System.Security.Cryptography.ECDsa GetKey() { return certificate.GetECDsaPrivateKey(); }
    }

    /// <summary>The ECDSA signature of a JWT (JwtAssertionBuilder.SignEcdsa; 088's EcdsaSigner at the same place): SetHashAlgorithm
    /// 2, 3, 4 for ES256, ES384, ES512; the signature is r and s side by side, as a JWS wants it (IEEE P1363).</summary>
    internal sealed class EcdsaSigner {
        private int algorithm = 2;
        private System.Security.Cryptography.ECDsa key;
        private string input = "";
        private byte[] signature;

        public void SetHashAlgorithm(int value) { algorithm = value; }

        public void SetKey(System.Security.Cryptography.ECDsa value) { key = value; }

        public void SetInput(string value) { input = value ?? ""; }

        public void Sign() {
            if (key == null) {
                throw new ConnectorException("300", "The certificate has no EC private key to sign with.");
            }
            signature = key.SignData(Encoding.UTF8.GetBytes(input), JwtBuilder.HashName(algorithm));
        }

        public byte[] GetSignature() { return signature; }
    }

    /// <summary>A stand-in (090's SamlAssertionHelper; see the top of this file): Q TryGetAssertion, y GetAssertion.</summary>
    internal static class SamlAssertionHelper {
        public static bool Q(DataRow2 requestSettings, DataRow2 assertionSettings, EvdeFen.Sql.IDataConnection connection) {
            return false;
        }

        public static string y(DataRow2 requestSettings, DataRow2 assertionSettings, EvdeFen.Sql.IDataConnection connection) {
            return null;
        }
    }

    public static partial class StringUtil {
        /// <summary>The JWT certificate's store type: its number, or its name as ParseCertStoreType reads it (the signer reads the same property by name), 0 when none (090's ParseInt).</summary>
        public static int Cd(string text) { return Cr(text) ? ToInt(text, 0) : ParseCertStoreType(text); }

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

        /// <summary>The position of a text in the list, -1 if absent (JwtAssertionBuilder's algorithm names).</summary>
        public static int IndexOf(string[] values, string value) { return Array.IndexOf(values, value); }

        /// <summary>The names of the list (the JWT's extra headers and claims; 088's GetKeys at the same place); the
        /// flag is not read: no caller gives another.</summary>
        public static string[] GetKeys(ArgumentList values, bool flag) {
            List<string> names = new List<string>();
            foreach (KeyValuePair<object, object> entry in values) {
                names.Add(Convert.ToString(entry.Key));
            }
            return names.ToArray();
        }

        /// <summary>A text escaped for JSON written to the builder, quoted when asked (TU; 088's EscapeJson at the same place).</summary>
        public static void AppendEscaped(string text, bool quote, SqlStringBuilder builder) { TU(text, quote, builder); }

        /// <summary>The HMAC key of a JWT, its text's UTF-8 bytes (JwtAssertionBuilder.SignHmac).</summary>
        public static byte[] KeyToBytes(string key) { return GE(key); }
    }
}
