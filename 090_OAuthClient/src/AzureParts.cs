// SamlAssertionHelper below answers no WS-Trust assertion: FederatedAuth
// (src/OAuthClient.ListViewsAndXPath.cs, in the build) holds only the SAML token request of GetAuthCookieOperation
// (RequestSamlToken), no assertion for the Azure grants, so SamlAssertionHelper answers none and the password grant goes on.
// The rest of this file does the work its callers ask for.
using System;
using System.Security.Cryptography.X509Certificates;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// The certificate of a JWT sign-in (AzureAuthBase.BuildJwtCertificate calls it; held by no part):
	/// LoadCertificate reads it from the store of the connection's OAuthJWTCertType (the store codes HttpExchange reads
	/// client certificates with: user or machine store, PFX file or blob, PEM file or text), GetThumbprint gives its SHA-1
	/// thumbprint in hexadecimal, which the caller turns into the JWT's x5t. SetMode (2 from its caller) is not kept:
	/// no member reads it. Op is SslConfigurator's configuration call: this signer has no configuration setting and refuses it.
	/// </summary>
	internal sealed class RsaSigner
	{
		private X509Certificate2 certificate;

		public RsaSigner(object owner, object context)
		{
		}

		public void SetMode(int value) { }

		public void LoadCertificate(int storeType, string store, string password, string subject)
		{
			certificate = HttpExchange.LoadCertificate(storeType, store, password, subject);
		}

		public string GetThumbprint()
		{
			if (certificate == null)
			{
				throw new MIRORELException("300", "No certificate is loaded.");
			}
			return certificate.Thumbprint;
		}

		public string Op(string setting) { throw new NotSupportedException("Unknown configuration setting: " + setting); }
	}

	/// <summary>
	/// The WS-Trust sign-in of a federated user (the AzurePassword and SAML_1 grants), which
	/// FederatedAuth (src/OAuthClient.ListViewsAndXPath.cs, in the build) does not hold: this one answers no assertion, so AzureAuthBase goes on with the password
	/// grant and AzureAuthOperation refuses the SAML_1 grant with its own error ("Failed to get ws-trust assertion.").
	/// </summary>
	internal static class SamlAssertionHelper
	{
		public static bool TryGetAssertion(MIRORELItem tokenItem, MIRORELItem assertionItem, IDataConnection connection)
		{
			return false;
		}

		public static string GetAssertion(MIRORELItem tokenItem, MIRORELItem assertionItem, IDataConnection connection)
		{
			return null;
		}
	}

	/// <summary>The Azure sign-in's text helpers.</summary>
	public static partial class StringUtil2
	{
		/// <summary>Base64 text made URL-safe ('+' '-', '/' '_', no padding), as a JWT header wants it.</summary>
		public static string ToBase64Url(string base64) { return (base64 ?? "").TrimEnd('=').Replace('+', '-').Replace('/', '_'); }

		/// <summary>The bytes of a hexadecimal text.</summary>
		public static byte[] HexToBytes(string hex) { return Convert.FromHexString(hex ?? ""); }

		/// <summary>Puts the error message and code paths on a request item (EB).</summary>
		internal static void SetErrorPaths(MIRORELItem item, string[] messagePaths, string[] codePaths) { EB(item, messagePaths, codePaths); }

		/// <summary>A whole number, 0 when the text is none.</summary>
		public static int ParseInt(string text) { return ParseInt(text, 0); }

		/// <summary>A JSON string value unescaped (LV).</summary>
		public static string UnescapeJson(string text, bool unquote) { return LV(text, unquote); }

		/// <summary>A URL without its trailing slash (AdfsServer's, before the token paths are added to it); with the flag, every trailing slash.</summary>
		public static string TrimTrailingSlash(string url, bool all)
		{
			if (url == null)
			{
				return null;
			}
			return all ? url.TrimEnd('/') : (url.EndsWith("/") ? url.Substring(0, url.Length - 1) : url);
		}

		/// <summary>The host of a URL ("https://graph.microsoft.com/User.Read" gives graph.microsoft.com).</summary>
		public static string GetHost(string url) { return LE(url, false); }

		/// <summary>A text cut at a separator, each part trimmed with the flag (D; an empty Scope is never cut: AzureAdOAuth tests it first).</summary>
		public static string[] Split(string text, bool trim, char separator) { return D(text, trim, separator, false); }
	}

	/// <summary>The JSON document names of the managed identity token read (ManagedIdentityTokenOperation): the JSON reader's document walk under them.</summary>
	internal static class JsonParserDocument
	{
		public static void Parse(this JsonParser parser, string text)
		{
			parser.E(text);
			parser.x();
		}

		public static void SetXPath(this JsonParser parser, string path) { parser.OU(path); }
	}
}
