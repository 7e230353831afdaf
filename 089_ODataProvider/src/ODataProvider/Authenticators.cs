// The SASL response makers' base and SASL PLAIN, like their
// readable twins 088's AuthenticatorBase and PlainAuth (src/AuthenticatorBase.cs). Authenticator is also the base
// of DigestAuthenticator.cs's DigestAuthenticator, which reads H and overrides GenerateResponse; SmtpSession there makes
// SaslPlainEncoder too. H is the encoding of a response (1 base64, -1 none), i sets it; Vr is GenerateResponse under XmppAgent's name.
namespace ODataProvider {
    internal abstract class Authenticator {
        // 088's AuthenticatorBase.encodingMode
        protected internal int H = -1;

        // 088's AuthenticatorBase.f (SetEncodingMode)
        public void i(int mode) { H = mode; }

        // 088's AuthenticatorBase.ComputeResponse: the response to the server for the user, password and authorization id
        public abstract string GenerateResponse(string user, string password, string authorizationId);

        // 088's AuthenticatorBase.yO: GenerateResponse under XmppAgent's name
        public string Vr(string user, string password, string authorizationId) { return GenerateResponse(user, password, authorizationId); }

        // 088's AuthenticatorBase.EncodeResponse: a response's UTF-8 bytes in the encoding (RFC 4616 and 4422)
        protected string EncodeResponse(string text) { return H == -1 ? text : StringHelper.B(H, text); }
    }

    // 088's PlainAuth: SASL PLAIN (RFC 4616), the authorization id, the user and the password, each after a NUL
    internal sealed class SaslPlainEncoder : Authenticator {
        public override string GenerateResponse(string user, string password, string authorizationId) {
            return EncodeResponse((authorizationId ?? "") + "\0" + (user ?? "") + "\0" + (password ?? ""));
        }
    }
}
