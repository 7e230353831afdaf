/*
 * Holds SharePoint site settings and sends GET or POST requests whose response body is fed, as it
 * arrives, into an ODataParser. Configure reads the required SiteURL, user and password, and the
 * optional SSODomain, edition and UseSSO. SendRequest builds HttpRequestSettings from context
 * inputs and passes this object to processor.B as the IOutputStream. OnChunkReceived then appends
 * each body chunk to a buffer and hands the text to the parser. A parse error is stored and
 * surfaces only through SendRequest after a 400 reply. The other response callbacks do nothing.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using MelmeTro;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace OAuthClient {
internal partial class SharePointConnection : IResponseCallback, IOutputStream {
  protected internal MIRORELContext Context ;
  /// <summary>
  /// May be null, in which case chunks are only buffered and never parsed.
  /// </summary>
  protected internal ODataParser ResultSink ;
  string siteUrl ;
  string userName ;
  string password ;
  string ssoDomain ;
  bool isOnline = false ;
  bool useSso = false ;
  /// <summary>
  /// Set by OnChunkReceived when parsing fails, and read by SendRequest after a 400 reply.
  /// </summary>
  MIRORELException pendingError = null ;
  ByteBuffer2 buffer = new ByteBuffer2 () ;
  public SharePointConnection (MIRORELContext context, ODataParser resultSink) : base () {
    this .ResultSink = resultSink;
    this .Context = context;
  }
  /// <summary>
  /// Checks SiteURL, user and password in that order, and the first for which StringUtil2.Tk holds
  /// throws the shared message. edition marks the site online only on an exact, case-sensitive
  /// "sharepointonline" or "online". UseSSO goes through StringUtil2.kd with false as the fallback.
  /// </summary>
  public void Configure () {
    string url = this .Context .GetInput ("SiteURL");
    if (StringUtil2 .Tk (url)) throw ResourceStrings .CreateException ("SharePointBase", "The user, password, or site URL cannot be empty.");
    this .SetSiteUrl (url);
    string user = this .Context .GetInput ("user");
    if (StringUtil2 .Tk (user)) throw ResourceStrings .CreateException ("SharePointBase", "The user, password, or site URL cannot be empty.");
    this .SetUserName (user);
    string pass = this .Context .GetInput ("password");
    if (StringUtil2 .Tk (pass)) throw ResourceStrings .CreateException ("SharePointBase", "The user, password, or site URL cannot be empty.");
    this .SetPassword (pass);
    string domain = this .Context .GetInput ("SSODomain");
    if (!StringUtil2 .Tk (domain)) this .SetSsoDomain (domain);
    string edition = this .Context .GetInput ("edition");
    this .SetOnline (!StringUtil2 .Tk (edition) && (edition .Equals ("sharepointonline") || edition .Equals ("online")));
    this .SetUseSso (StringUtil2 .kd (this .Context .GetInput ("UseSSO"), false));
  }
  public void SetSiteUrl (string value) {
    // Cuts a single trailing slash: "R/" becomes "R" and "R//" becomes "R/".
    if (!StringUtil2 .Tk (value) && value .EndsWith ("/")) this .siteUrl = value .Substring (0, value .Length - 1) ; else this .siteUrl = value;
  }
  public void SetUserName (string value) {
    this .userName = value;
  }
  public void SetPassword (string value) {
    this .password = value;
  }
  public void SetSsoDomain (string value) {
    this .ssoDomain = value;
  }
  public void SetOnline (bool value) {
    this .isOnline = value;
  }
  public void SetUseSso (bool value) {
    this .useSso = value;
  }
  /// <summary>
  /// With siteUrl "S" the result is "S/_api/web". The site URL must be set first, since a null
  /// siteUrl makes EndsWith throw.
  /// </summary>
  public string GetApiUrl () {
    if (this .siteUrl .EndsWith ("/")) return this .siteUrl + "_api/web"; else return this .siteUrl + "/_api/web";
  }
  public void SendRequest (MIRORELContext context, string url, string method, string body) {
    // Only GET and POST are handled, compared by StringUtil2.kC. The check comes before the try,
    // whose catch keeps only errors of a 400 reply.
    if (!StringUtil2 .kC ("GET", method) && !StringUtil2 .kC ("POST", method)) throw ResourceStrings .CreateException ("SharePoint Exception", "The " + method + " method is not supported.");
    HttpRequestProcessor processor = new HttpRequestProcessor (this .BuildRequestSettings (context, url));
    processor .B ((IOutputStream) this );
    try {
      // For POST the body is set before the request is sent.
      if (StringUtil2 .kC ("GET", method)) processor .V (method); else {
        processor .P (body);
        processor .V ("POST");
      }
    } catch (MIRORELException ex) {
      if (processor .ka () == 400) {
        // When StringUtil2.Tk holds for the 400 error's message and a parse error was stored, the
        // stored parse error is thrown in its place.
        if (StringUtil2 .Tk (ex .GetMessage ()) && this .pendingError != null) throw this .pendingError;
        throw;
      }
    } finally {
      // processor.Y runs whether the request returns or throws.
      if (processor != null) processor .Y ();
    }
  }
  /// <summary>
  /// Rewrites the array in place: each name passes through StringUtil2.Tq, then through
  /// StringUtil2.JE with "+" and "%20". The same array is returned, and null comes back as null.
  /// </summary>
  public string[] EncodeNames (string[] names) {
    if (names == null) return names;
    for (int i = 0 ; i < names .Length ; i++) {
      names [i] = StringUtil2 .JE (StringUtil2 .Tq (names [i]), "+", "%20");
    }
    return names;
  }
  /// <summary>
  /// Every request asks for the SSL certificate chain and sends "Accept: application/json;
  /// odata=verbose". authscheme is lowercased before it is compared. "negotiate" adds NTLM
  /// fallback, pre-authentication and a retry on 415, "forms" turns on form-based auth, and any
  /// other value adds neither.
  /// </summary>
  HttpRequestSettings BuildRequestSettings (MIRORELContext context, string url) {
    HttpRequestSettings settings = new HttpRequestSettings (context .GetInputItem (), ProviderUtilities .GetLogger (context));
    settings .AddInternalConfig ("SSLIncludeCertChain=True");
    string authScheme = StringUtil2 .Tk (context .GetInput ("authscheme")) ? "none" : context .GetInput ("authscheme") .ToLower ();
    if (authScheme .Equals ("negotiate")) {
      settings .AddInternalConfig ("AllowNTLMFallback=True");
      settings .AddInternalConfig ("PreAuthenticate=True");
      settings .AddInternalConfig ("RetryErrorCodes=415");
    } else if (authScheme .Equals ("forms")) settings .AddInternalConfig ("FormBasedAuth=True");
    // The access token is copied as-is into the Authorization config; no scheme prefix is added
    // here.
    if (!StringUtil2 .Tk (context .GetInput ("accesstoken"))) settings .AddInternalConfig ("Authorization=" + context .GetInput ("accesstoken"));
    if (!StringUtil2 .Tk (context .GetInput ("kerberostoken"))) settings .AddInternalConfig ("KerberosToken=" + context .GetInput ("kerberostoken"));
    string spn = context .GetInput ("kerberosspn");
    // The SPN is wrapped in double quotes inside the config string.
    if (!StringUtil2 .Tk (spn)) settings .AddInternalConfig ("KerberosSPN=\"" + spn + "\"");
    string edition = context .GetInput ("edition");
    if (!StringUtil2 .Tk (edition)) {
      // Redirects are followed only for an online edition with usesso set; the edition match is
      // case-sensitive.
      if (edition .Equals ("sharepointonline") || edition .Equals ("online")) {
        if (StringUtil2 .kd (context .GetInput ("usesso"), false)) settings .AddInternalConfig ("FollowRedirects=1");
      }
    }
    string cookies = context .GetInput ("cookies");
    if (!StringUtil2 .Tk (cookies)) {
      // A cookies value of "*" is replaced by the string built from the siteurl input, or by ""
      // when that input is missing.
      if (cookies .Equals ("*")) cookies = GetSiteCookies (context .GetInput ("siteurl"));
      CookieInfo cookie = CookieInfo .Y (cookies);
      settings .AddCookie (cookie .k (), cookie .u ());
    }
    settings .SetHeader ("Accept", "application/json; odata=verbose");
    settings .SetUrl (url);
    return settings;
  }
  static string GetSiteCookies (string url) {
    if (StringUtil2 .Tk (url)) return "";
    return CookieFormatter .a (url);
  }
  /// <summary>
  /// These response callbacks ignore their events.
  /// </summary>
  public void OnStatusReceived (int code, string text) {}
  public void OnCookieReceived (string name, int index, string value) {}
  public void OnRedirected (int code, string location) {}
  public void OnStatusCode (int code) {}
  public void OnContentTypeReceived (int code, string contentType) {}
  public void OnHeaderAdded (string name, string value) {}
  public void OnPartReceived (int index, string name, string value) {}
  public void OnFlagsReceived (string name, bool[] flags) {}
  public void OnBodyReceived (byte[] data, string contentType, string charset, string encoding, bool[] flags) {}
  public void OnMessageReceived (string message) {}
  public void OnCertificateReceived (string subject, string issuer, string encoded, string fingerprint, string status, bool accepted) {}
  public void OnErrorCode (int code) {}
  public void OnAuthenticationChallenge (string scheme, int code, string parameters) {}
  /// <summary>
  /// Only chunks of kind 1 are handled. Each one is appended to the buffer, and the buffer's text
  /// goes to ResultSink when it is set. A MIRORELException from this step is kept in pendingError
  /// instead of thrown, so the transfer goes on; a later error replaces an earlier one.
  /// </summary>
  public void OnChunkReceived (int kind, long offset, int length, byte[] data) {
    if (kind == 1) try {
      this .buffer .AppendBytes (data);
      if (this .ResultSink != null) this .ResultSink .ParseXml (this .buffer .TakeUtf8Text ());
    } catch (MIRORELException ex) {
      this .pendingError = ex;
    }
  }
}
}
