namespace DataAccess
{
	/// <summary>
	/// AuthenticatorBase (held by no part of 088): the base of the SASL mechanisms the mail and XMPP clients answer
	/// a server with (DigestAuthenticator, PlainAuth, XOAuth2Auth), from their calls: ComputeResponse(user, password,
	/// authorization id) gives the response, encoded by encodingMode (SetEncodingMode, XmppClient's f: 1, Base64, as the
	/// coded encodings of StringUtil2 number it; -1, the start, none), as DigestAuthenticator encodes and decodes with it.
	/// </summary>
	internal abstract class AuthenticatorBase
	{
		protected internal int encodingMode = -1;

		public void SetEncodingMode(int mode) { encodingMode = mode; }

		public void f(int mode) { SetEncodingMode(mode); }

		public abstract string ComputeResponse(string user, string password, string authorizationId);

		/// <summary>ComputeResponse under Pop3Client's name (its AUTH PLAIN and XOAUTH2 lines, where the SMTP client calls
		/// ComputeResponse).</summary>
		public string yO(string user, string password, string authorizationId) { return ComputeResponse(user, password, authorizationId); }

		/// <summary>A response text in the encoding mode (its UTF-8 bytes, RFC 4616 and 4422).</summary>
		protected string EncodeResponse(string text) { return encodingMode == -1 ? text : StringUtil2.q(encodingMode, text); }
	}

	/// <summary>SASL PLAIN (RFC 4616): the authorization id, the user and the password, each after a NUL.</summary>
	internal sealed class PlainAuth : AuthenticatorBase
	{
		public override string ComputeResponse(string user, string password, string authorizationId)
		{
			return EncodeResponse((authorizationId ?? "") + "\0" + (user ?? "") + "\0" + (password ?? ""));
		}
	}

	/// <summary>SASL XOAUTH2: "user=" the user, ^A "auth=Bearer " the access token (the SMTP client passes it as the
	/// password), ^A^A.</summary>
	internal sealed class XOAuth2Auth : AuthenticatorBase
	{
		public override string ComputeResponse(string user, string password, string authorizationId)
		{
			return EncodeResponse("user=" + (user ?? "") + "\u0001auth=Bearer " + (password ?? "") + "\u0001\u0001");
		}
	}
}
