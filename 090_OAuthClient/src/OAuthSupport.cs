using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>The moment of a sign-in that a token cache is told of (Initial: the tokens of a first authorization).</summary>
	internal enum TokenCacheState
	{
		Initial
	}

	/// <summary>Where a sign-in's tokens are kept between connections (OAuthSettings.TokenCache): told of the tokens at each moment. No caller sets one in this build.</summary>
	internal interface OAuthTokenCache
	{
		void Update(OAuthSettings settings, TokenCacheState state);
	}

	internal sealed partial class OAuthSettings
	{
		private OAuthTokenCache tokenCache;

		public OAuthTokenCache TokenCache() { return this.tokenCache; }

		public void TokenCache(OAuthTokenCache value) { this.tokenCache = value; }
	}

	/// <summary>The log levels that OAuthSignatureBuilder names (INFO: the level of the request lines, 2).</summary>
	internal static class LoggingLevel
	{
		public const int INFO = 2;
	}

	/// <summary>
	/// PKCE (RFC 7636) for OAuthSignatureBuilder: a code verifier of 43 characters from 32 random bytes (with a
	/// recorded HTTP test file, a fixed one, so that the recorded exchange repeats); the challenge method of the
	/// settings' PkceMethod (PLAIN gives plain, else S256); the challenge (S256: the verifier's SHA-256, base64url).
	/// </summary>
	internal static class PkceHelper
	{
		public static string GenerateCodeVerifier(bool useTestFile)
		{
			byte[] bytes = useTestFile ? new byte[32] : RandomNumberGenerator.GetBytes(32);
			return Base64Url(bytes);
		}

		public static string GetChallengeMethod(OAuthSettings settings)
		{
			return StringUtil2.kC(settings.PkceMethod(), "plain") ? "plain" : "S256";
		}

		public static string GetCodeChallenge(OAuthSettings settings)
		{
			string verifier = settings.ExtraData();
			return GetChallengeMethod(settings) == "plain" ? verifier : Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(verifier ?? "")));
		}

		internal static string Base64Url(byte[] data) { return StringUtil2.ToBase64Url(Convert.ToBase64String(data)); }
	}

	/// <summary>
	/// The JWT bearer assertion of an OAuth 2.0 token request (RFC 7523) from the settings: header {alg, typ} with the
	/// settings' JwtHeaders; claims iss, sub, aud, scope (when set), iat (JwtIssuedAt, else now) and exp (iat plus
	/// JwtValidityTime) with JwtClaims; signed RS256 (RSA-SHA256, the default) or RS512 with the private key of the
	/// certificate store (PEMKEY_FILE/PEMKEY_BLOB, PFXFILE/PFXBLOB, numbers as SSLClientCertType lists them).
	/// </summary>
	internal static class JwtAssertionBuilder
	{
		public static string Build(OAuthSettings settings)
		{
			string algorithm = StringUtil2.kC(settings.JwtSignatureAlgorithm(), "RSA-SHA512") ? "RS512" : "RS256";
			StringBuilder header = new StringBuilder("{\"alg\":\"" + algorithm + "\",\"typ\":\"JWT\"");
			AppendMembers(header, settings.JwtHeaders());
			header.Append('}');
			long issuedAt = settings.JwtIssuedAt() > 0 ? settings.JwtIssuedAt() : DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			StringBuilder claims = new StringBuilder("{");
			AppendClaim(claims, "iss", settings.JwtIssuer());
			AppendClaim(claims, "sub", settings.JwtSubject());
			AppendClaim(claims, "aud", settings.JwtAudience());
			AppendClaim(claims, "scope", settings.JwtScope());
			claims.Append(claims.Length > 1 ? "," : "").Append("\"iat\":").Append(issuedAt).Append(",\"exp\":").Append(issuedAt + settings.JwtValidityTime());
			AppendMembers(claims, settings.JwtClaims());
			claims.Append('}');
			string unsigned = PkceHelper.Base64Url(Encoding.UTF8.GetBytes(header.ToString())) + "." + PkceHelper.Base64Url(Encoding.UTF8.GetBytes(claims.ToString()));
			using (RSA key = LoadKey(settings))
			{
				byte[] signature = key.SignData(Encoding.ASCII.GetBytes(unsigned), algorithm == "RS512" ? HashAlgorithmName.SHA512 : HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				return unsigned + "." + PkceHelper.Base64Url(signature);
			}
		}

		private static void AppendClaim(StringBuilder json, string name, string value)
		{
			if (!StringUtil2.Tk(value))
			{
				json.Append(json.Length > 1 ? "," : "").Append('"').Append(name).Append("\":").Append(System.Text.Json.JsonSerializer.Serialize(value));
			}
		}

		private static void AppendMembers(StringBuilder json, HeaderCollection values)
		{
			if (values == null)
			{
				return;
			}
			foreach (DictionaryEntry entry in values)
			{
				json.Append(json.Length > 1 ? "," : "").Append(System.Text.Json.JsonSerializer.Serialize(Convert.ToString(entry.Key))).Append(':').Append(System.Text.Json.JsonSerializer.Serialize(Convert.ToString(entry.Value)));
			}
		}

		private static RSA LoadKey(OAuthSettings settings)
		{
			string store = settings.JwtCertStore();
			string type = settings.JwtCertStoreType();
			int code = int.TryParse(type, out int number) ? number : StringUtil2.Ix(type);
			switch (code)
			{
				case 6:
					return PemKey(File.ReadAllText(store));
				case 7:
					return PemKey(store);
				case 2:
					return X509CertificateLoader.LoadPkcs12FromFile(store, settings.JwtCertStorePassword()).GetRSAPrivateKey();
				case 3:
					return X509CertificateLoader.LoadPkcs12(Convert.FromBase64String(store), settings.JwtCertStorePassword()).GetRSAPrivateKey();
				default:
					throw new MIRORELException("OAuthException", "The JWT certificate store type " + type + " is not supported.");
			}
		}

		private static RSA PemKey(string pem)
		{
			RSA key = RSA.Create();
			key.ImportFromPem(pem);
			return key;
		}
	}

	/// <summary>An "s3://bucket/key" location (OAuthSignatureBuilder reads a JWT certificate store from one).</summary>
	internal sealed class S3Downloader
	{
		private readonly string url;

		public S3Downloader(MIRORELContext context, string url)
		{
			this.url = url;
		}

		/// <summary>Reading a certificate store from S3 is held by no part: it is refused.</summary>
		public byte[] DownloadBytes()
		{
			throw new MIRORELException("OAuthException", "Reading the certificate store " + url + " from S3 is not supported by this build.");
		}

		internal static class S3Path
		{
			public static bool IsS3Url(string value) { return value != null && value.StartsWith("s3://", StringComparison.OrdinalIgnoreCase); }
		}
	}

	/// <summary>The verifier of a browser sign-in read from a recorded HTTP test file: held by no part, refused as OfflineTransport refuses the replay.</summary>
	internal static class OfflineHandler
	{
		public static string FetchVerifier(HttpRequestSettings settings, string authorizationUrl, string host, int port)
		{
			throw new MIRORELException("OAuthException", "Replaying the HTTP test file " + settings.GetTestFile() + " is not supported by this build.");
		}
	}

	/// <summary>
	/// The local web server of a browser sign-in (OAuthSignatureBuilder.RunBrowserAuthorization; held by no part, written
	/// from its caller) over HttpListener: on the host (GetListenerPrefix/SetListenerPrefix, 127.0.0.1 by default) and port
	/// (GetMaxConnections/SetMaxConnections, its caller's names; 0 takes a free port when it starts) it waits for the
	/// browser's redirect (IsListening until one came; ResetServer waits a moment for it), takes its code (or
	/// oauth_verifier) as the settings' verifier, answers with the success or the error page and stops. An https callback
	/// (LoadEmbeddedData, the listener's own certificate) is refused. ReadRequestValue takes a config setting ("Name=value")
	/// or reads one back.
	/// </summary>
	internal sealed class OAuthRedirectListener : ComponentSettings
	{
		private readonly OAuthSettings settings;
		private HttpListener server;
		private string host = "127.0.0.1";
		private int port;
		private string successBody = "";
		private string errorBody = "";
		private bool responseSent;
		private bool waiting;
		private int timeout = 1;

		public OAuthRedirectListener(OAuthSettings settings)
		{
			this.settings = settings;
		}

		public string GetListenerPrefix() { return host; }

		public void SetListenerPrefix(string value) { host = StringUtil2.Tk(value) ? "127.0.0.1" : value; }

		public int GetMaxConnections() { return port; }

		public void SetMaxConnections(int value) { port = value; }

		public void SetSuccessBody(string value) { successBody = value ?? ""; }

		public void SetErrorBody(string value) { errorBody = value ?? ""; }

		public void SetTimeout(int seconds) { timeout = seconds; }

		public void LoadEmbeddedData()
		{
			throw new MIRORELException("OAuthException", "An https callback URL is not supported by this build.");
		}

		public string ReadRequestValue(string setting) { return AddOption(setting); }

		public void StartListening()
		{
			if (port == 0)
			{
				System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			server = new HttpListener();
			server.Prefixes.Add("http://" + host + ":" + port + "/");
			server.Start();
			waiting = true;
		}

		public bool IsServerRunning() { return server != null && server.IsListening; }

		public bool IsListening() { return IsServerRunning() && waiting; }

		public bool IsResponseSent() { return responseSent; }

		public void StopListening()
		{
			if (server != null)
			{
				server.Close();
				server = null;
			}
		}

		/// <summary>Waits up to the time-out (seconds) for the browser's redirect and answers it.</summary>
		public void ResetServer()
		{
			if (!IsListening())
			{
				return;
			}
			var pending = server.GetContextAsync();
			if (!pending.Wait(TimeSpan.FromSeconds(Math.Max(timeout, 1))))
			{
				return;
			}
			HttpListenerContext request = pending.Result;
			string code = request.Request.QueryString["code"] ?? request.Request.QueryString["oauth_verifier"];
			bool ok = !StringUtil2.Tk(code);
			if (ok)
			{
				settings.Verifier(code);
			}
			byte[] page = Encoding.UTF8.GetBytes(ok ? successBody : errorBody);
			request.Response.StatusCode = 200;
			request.Response.ContentType = "text/html; charset=utf-8";
			request.Response.ContentLength64 = page.Length;
			request.Response.OutputStream.Write(page, 0, page.Length);
			request.Response.Close();
			responseSent = true;
			waiting = false;
		}
	}

	/// <summary>OAuthSignatureBuilder's text, date and attribute helpers.</summary>
	public static partial class StringUtil2
	{
		/// <summary>An OEM page given in a connection property, URL-decoded (the encoding is not told by the callers; a connection string carries it encoded).</summary>
		public static string DecodeText(string text) { return WebUtility.UrlDecode(text); }

		public static DateTime Now() { return DateTime.UtcNow; }

		public static DateTime AddSeconds(DateTime time, int seconds) { return time.AddSeconds(seconds); }

		/// <summary>1 when the first time is later, -1 when earlier, 0 when equal.</summary>
		public static int Compare(DateTime first, DateTime second) { return Math.Sign(first.CompareTo(second)); }

		/// <summary>Bytes as base64 text.</summary>
		public static string EncodeBytes(byte[] data) { return Convert.ToBase64String(data); }

		/// <summary>A certificate store type's code (Ix), -1 if unknown.</summary>
		public static int ParseCertStoreType(string name) { return Ix(name); }

		/// <summary>The item's attributes whose names match "prefix*", under their names without the prefix.</summary>
		public static HeaderCollection CollectAttrs(MIRORELItem item, string pattern)
		{
			HeaderCollection values = new HeaderCollection();
			string prefix = pattern.TrimEnd('*');
			foreach (string name in item.ListAttrs())
			{
				if (name != null && name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && name.Length > prefix.Length)
				{
					values.t(name.Substring(prefix.Length), item.GetAttr(name));
				}
			}
			return values;
		}
	}

	/// <summary>The number of a collection's entries, by the name OAuthSignatureBuilder calls.</summary>
	internal static class HeaderCollectionCount
	{
		public static int Count(this HeaderCollection values) { return values.Count; }
	}
}

namespace OAuthClient
{
	/// <summary>The names that OAuthSignatureBuilder's callers use for it, one line each (k with one argument and
	/// NormalizeAttributes map the connection's OAuth properties, u and HandlesAuthorization its JWT ones; k with four and
	/// RequestAccessToken authenticate, B gets the access token, q the authorization URL, W the Authorization value of a
	/// request, its method before its URL).</summary>
	internal partial class OAuthSignatureBuilder
	{
		public static void k(MIRORELItem item) { MapConnectionProperties(item); }

		public static void NormalizeAttributes(MIRORELItem item) { MapConnectionProperties(item); }

		public static bool u(MIRORELItem item) { return MapJwtProperties(item); }

		public static bool HandlesAuthorization(MIRORELItem item) { return MapJwtProperties(item); }

		public static void k(OAuthSettings settings, MIRORELContext context, bool internalCall, int mode) { Authenticate(settings, context, internalCall, mode); }

		public static void RequestAccessToken(OAuthSettings settings, MIRORELContext context, bool internalCall, int mode) { Authenticate(settings, context, internalCall, mode); }

		public static void B(OAuthSettings settings, MIRORELContext context, bool internalCall) { GetAccessToken(settings, context, internalCall); }

		public static string q(OAuthSettings settings, MIRORELContext context, bool internalCall) { return GetAuthorizationUrl(settings, context, internalCall); }

		public static string W(OAuthSettings settings, string method, string url) { return GetAuthorizationString(settings, url, method); }
	}

	public static partial class StringUtil2
	{
		/// <summary>A text split at each separator.</summary>
		public static string[] Split(string text, string separator) { return (text ?? "").Split(separator); }
	}
}

namespace OAuthClient
{
	internal partial class HttpRequestProcessor
	{
		/// <summary>Sends the request as a GET (OAuthHelper.GetRealm reads the answer's headers).</summary>
		public void Execute() { this.Get(); }
	}

	internal static partial class StringHelper
	{
		/// <summary>A text split at each separator.</summary>
		public static string[] Split(string text, string separator) { return text == null ? null : text.Split(separator); }
	}

	public static partial class StringUtil2
	{
		/// <summary>Gives the item the connection's attributes that it does not set itself (OAuthConnectionHelper's last step, after the same copy of the OAuth attributes one by one).</summary>
		public static void EL(MIRORELItem item, MIRORELItem connection)
		{
			foreach (string name in connection.ListAttrs())
			{
				if (name != null && Tk(item.GetAttr(name)) && !Tk(connection.GetAttr(name)))
				{
					item.SetAttr(name, connection.GetAttr(name));
				}
			}
		}
	}
}

namespace OAuthClient
{
	/// <summary>The name SharePointOAuthBase uses for a connection error with its values (CreateFormatted).</summary>
	partial class ConnectionErrorFactory
	{
		public static MelmeTro.MIRORELException E(string code, string message, object[] args) { return CreateFormatted(code, message, args); }
	}
}
