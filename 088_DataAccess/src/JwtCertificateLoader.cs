/*
 * Reads a Google service account JSON key, either from a file or as text given directly. It checks
 * that type, private_key and client_email are present and non-empty and that type is
 * service_account, then copies the key and email onto the OAuth settings with store type
 * PEMKEY_BLOB. Each failure becomes a GetOAuthAccessTokenException, wrapping the original
 * exception where there is one.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess {

internal class JwtCertificateLoader {

	private OAuthSettings settings;
	private string certificateStore;
	private bool isKeyBlob;

	public JwtCertificateLoader(OAuthSettings settings, string certificateStore, bool isKeyBlob) {
		this.settings = settings;
		this.certificateStore = certificateStore;
		this.isKeyBlob = isKeyBlob;
	}

	public void LoadCertificate() {
		if (StringUtil.IsNullOrEmpty(certificateStore)) {
			throw GoogleAuthMessages.CreateException("GetOAuthAccessTokenException", "The OAuthJWTCert must be specified.", System.Array.Empty<object>());
		}

		string content;
		// With isKeyBlob the store string is the JSON itself. Otherwise it goes to StringUtil.R,
		// and failures there are reported as a certificate file that could not be opened.
		if (isKeyBlob) {
			content = certificateStore;
		} else {
			try {
				content = StringUtil.R(certificateStore);
			} catch (System.Exception ex) {
				throw GoogleAuthMessages.CreateExceptionWithInner(ex, "GetOAuthAccessTokenException", "Could not open JWT certificate file: {0}", new object[] { StringUtil.sw(ex) });
			}
		}

		JsonDocument json = new JsonDocument();
		json.b(true);
		json.R(content);

		try {
			json.J();
		} catch (System.Exception ex) {
			throw GoogleAuthMessages.CreateExceptionWithInner(ex, "GetOAuthAccessTokenException", "Could not read JWT certificate file: {0}", new object[] { StringUtil.sw(ex) });
		}

		// Presence and emptiness are checked separately, so a key with "private_key": "" still
		// fails with the same message.
		if (!json.a("/json/type") || !json.a("/json/private_key") || !json.a("/json/client_email")) {
			throw GoogleAuthMessages.CreateException("GetOAuthAccessTokenException", "The JWT key file must contain a type, a private_key and a client_email.", System.Array.Empty<object>());
		}

		json.J("/json/type");
		string keyType = StringUtil.Iv(json.E(), true);
		json.J("/json/private_key");
		string privateKey = StringUtil.Iv(json.E(), true);
		json.J("/json/client_email");
		string clientEmail = StringUtil.Iv(json.E(), true);
		if (StringUtil.IsNullOrEmpty(keyType) || StringUtil.IsNullOrEmpty(privateKey) || StringUtil.IsNullOrEmpty(clientEmail)) {
			throw GoogleAuthMessages.CreateException("GetOAuthAccessTokenException", "The JWT key file must contain a type, a private_key and a client_email.", System.Array.Empty<object>());
		}

		if (!StringUtil.Iq(keyType, "service_account")) {
			throw GoogleAuthMessages.CreateException("GetOAuthAccessTokenException", "Expected JWT key to be for a service account. Got a {0} key instead.", new object[] { keyType });
		}

		// Only these three settings change; the type value is not stored.
		settings.xK("PEMKEY_BLOB");
		settings.xR(privateKey);
		settings.mY(clientEmail);
	}

}

}
