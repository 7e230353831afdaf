// What OAuthSettings2.cs calls, under 090's names: the log and error events it raises on its client (ClientBase.LI/nO/bs), the
// SSLProvider setting (OAuthAuthorizer.xE/Pc), 088's FlaggedEntry setters on FormParam, a certificate store given as bytes, and
// its RequestBuilder, the OAuth values of its client (no twin).
namespace OAuthClient {
  internal abstract partial class ClientBase {
    // 088's ComponentBase.Ol as a hook: a log line of the component (OAuthSettings2 hands its authorizer's lines to its client)
    public virtual void LI(string message) { NotifyResult(1, message, "Info"); }

    // AzureBlobBase.nO's role on this base: the log event raised (OAuthSettings2 raises its authorizer's on its client)
    public virtual void nO(int level, string message, string details) { NotifyResult(level, message, details); }

    // the error event raised (OAuthSettings2 raises its authorizer's on its client), as XmlWriterParts' ErrorListener.bs
    public virtual void bs(int code, string message) { NotifyError(code, message); }
  }

  internal partial class OAuthAuthorizer {
    private int sslProvider;

    // 088's ChannelBase.Kg/nu (the SSLProvider setting, 0 automatic): kept for the "OAuthSSLProvider" setting
    public int xE() { return sslProvider; }

    public void Pc(int provider) { sslProvider = provider; }
  }

  internal sealed partial class FormParam {
    // 088's FlaggedEntry(): an empty name and value, an authorization parameter
    public FormParam() : this("", "", true) { }

    // 088's FlaggedEntry.SetKey/SetValue
    public void Y(string name) { this.name = name; }

    public void x(string value) { this.value = value; }
  }

  internal partial class IProgressHandler {
    // the store given as bytes (OAuthSettings2's OAuthWebServerCertStore), one character a byte as LoadCertificate reads a blob
    public IProgressHandler(int storeType, byte[] store, string password, string subject) : this(storeType, StringUtil.bW(store), password, subject) { }
  }

  internal sealed partial class OAuthSettings2 {
    // the OAuth values of OAuthSettings2's client (no twin; from its calls): the two server URLs and the scope that
    // ConfigureRequest sets, the values copied into the authorizer before each token request, and the tokens and
    // authorization code written back after it. Nothing in 090 sets the client id, secret, modes or redirect URI, so they
    // keep OAuthAuthorizer's reset values.
    private sealed class RequestBuilder {
      private string serverAuthUrl = "", serverTokenUrl = "", scope = "", accessToken = "", refreshToken = "", authorizationCode = "";
      private string clientId = "", clientSecret = "", redirectUri = "";
      private int authorizationMode, grantType;

      public RequestBuilder(OAuthSettings2 owner) { }

      // reset: all values emptied
      public void F() {
        serverAuthUrl = serverTokenUrl = scope = accessToken = refreshToken = authorizationCode = "";
        clientId = clientSecret = redirectUri = "";
        authorizationMode = grantType = 0;
      }

      public void S(string value) { serverAuthUrl = value; }

      public void W(string value) { serverTokenUrl = value; }

      public void i(string value) { scope = value; }

      public string N() { return accessToken; }

      public string H() { return scope; }

      public string o() { return clientId; }

      public string P() { return clientSecret; }

      public int V() { return authorizationMode; }

      public int i() { return grantType; }

      public string x() { return refreshToken; }

      public string a() { return redirectUri; }

      public string c() { return serverAuthUrl; }

      public string k() { return serverTokenUrl; }

      public string r() { return authorizationCode; }

      public void B(string value) { authorizationCode = value; }

      public void x(string value) { accessToken = value; }

      public void u(string value) { refreshToken = value; }
    }
  }
}
