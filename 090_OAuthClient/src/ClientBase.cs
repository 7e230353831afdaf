// ClientBase: the HTTP component base OAuthAuthorizer.cs stands on, like its readable twin 088's ComponentBase (ConnectionBase
// and the HTTP members of src/ComponentBase.Http.cs and ComponentBase's OK and uA), with only what OAuthAuthorizer
// calls, under 090's names. It is a ConfigBase (OAuthAuthorizer reads ((ConfigBase)this).j, the charset, and E, a number).
// A request goes over .NET's HttpClient as 088's eX sends it; the events are hooks the component raises to its own owner.
using System;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace OAuthClient {
  internal abstract partial class ClientBase : ConfigBase {
    protected readonly object owner;

    // 088's syncRoot: the component's lock (the context it was made with, else its own)
    protected internal readonly object gwt;

    // 088's ConnectionBase.J: the thread that runs the component's events; none here, so a redirect is handled where it comes in
    protected internal System.Threading.Thread brh;

    // 088's ChannelBase.bvh: milliseconds per second
    protected internal const int brg = 1000;

    private string url = "", contentType = "", authorization = "", user = "", password = "";
    private byte[] postData, responseBody = new byte[0];
    private int authScheme, followRedirects, currentAction;

    protected ClientBase(object owner, object context) : base(context) {
      this.owner = owner;
      gwt = context ?? new object();
    }

    // 088's ComponentBase.OK (SetFollowRedirects): 1 follows redirects
    public void xh(int value) { followRedirects = value; }

    // 088's ComponentBase.ad: the request URL
    public void lg(string value) { url = value ?? ""; }

    // 088's ComponentBase.aS: the request body
    public void lV(byte[] data) { postData = data; }

    // 088's ComponentBase.rr: the request's Content-Type
    public void TJ(string value) { contentType = value ?? ""; }

    // 088's ComponentBase.vc/QA: the Authorization header's value
    public string KG() { return authorization; }

    public void LC(string value) { authorization = value ?? ""; }

    // 088's ComponentBase.aq/eN/ey: the auth scheme (0 Basic) with its user and password
    public void lo(int value) { authScheme = value; }

    public void Kz(string value) { user = value ?? ""; }

    public void RQ(string value) { password = value ?? ""; }

    // 088's ComponentBase.bZ: the body of the last response
    public byte[] gt() { return responseBody; }

    // 088's ComponentBase.WP (vr/WZ): the request state put back: URL, body, headers, credentials and the last response
    public virtual void Az() {
      url = contentType = authorization = user = password = "";
      postData = null;
      responseBody = new byte[0];
      transferredHeaders = "";
    }

    // 088's ComponentBase.eX: 0 disconnects (nothing is kept open), 4 drops the last response, 1 GET and 2 POST send the request
    // and keep the response's body; an error status ends it with 151 after the body is kept
    public virtual void KO(int action) {
      if (action == 0) return;
      responseBody = new byte[0];
      if (action == 4) return;
      if (action != 1 && action != 2) throw new ArgumentOutOfRangeException(nameof(action));
      if (currentAction != 0) throw new CryptoException(143, "Busy performing other action.");
      currentAction = action;
      try {
        var request = new HttpRequestMessage(action == 1 ? HttpMethod.Get : HttpMethod.Post, url);
        if (action == 2 || postData != null && postData.Length > 0) {
          request.Content = new ByteArrayContent(postData ?? new byte[0]);
          if (contentType.Length > 0) request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
        }
        if (authorization.Length > 0) {
          request.Headers.TryAddWithoutValidation("Authorization", authorization);
        } else if (authScheme == 0 && user.Length > 0) {
          request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic",
            Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
        }
        using var handler = new HttpClientHandler { AllowAutoRedirect = followRedirects != 0 };
        using var client = new HttpClient(handler);
        using var response = client.Send(request, HttpCompletionOption.ResponseHeadersRead);
        NotifyEntry("HTTP/" + response.Version, (int)response.StatusCode, response.ReasonPhrase ?? "");
        foreach (var header in response.Headers.Concat(response.Content.Headers)) {
          foreach (string value in header.Value) NotifyPair(header.Key, value);
        }
        transferredHeaders = string.Join("\r\n", response.Headers.Concat(response.Content.Headers).SelectMany(h => h.Value.Select(v => h.Key + ": " + v)));
        byte[] data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
        NotifyCode(1);
        if (data.Length > 0) NotifyData(1, data.Length, 100, data);
        NotifyEnd(1);
        responseBody = data;
        if (!response.IsSuccessStatusCode) {
          throw new CryptoException(151, "HTTP protocol error. " + (int)response.StatusCode + " " + response.ReasonPhrase);
        }
      } catch (HttpRequestException ex) {
        throw new CryptoException(ex, 151, "HTTP protocol error. " + ex.Message);
      } finally {
        currentAction = 0;
      }
    }

    // 088's ComponentBase.uA: one wait cycle, up to 20 ms on the component's lock, woken early when its state changes
    public void vO() {
      lock (gwt) {
        System.Threading.Monitor.Wait(gwt, 20);
      }
    }

    // 088's ComponentBase.Ol: a log line of the component, raised as its log event
    public void xt(string message) { LI(message); }

    // 088's ComponentBase.ResetState: the request state put back
    public virtual void ResetAuthorizer() { Az(); }

    // 088's ComponentBase.vs/Interrupt: the wait woken
    public virtual void CancelAuthorization() {
      lock (gwt) {
        System.Threading.Monitor.PulseAll(gwt);
      }
    }

    // 088's ComponentBase.ProcessSetting: "Name" read, "Name=value" written; the base hands it to ReadTransferredOrResponse, then ConfigBase
    protected internal virtual string ProcessSetting(SettingReader Info) { return ReadTransferredOrResponse(Info); }

    // 088's ComponentBase.CheckReceiveTimeouts: a pass of the wait of the local web server's shutdown; nothing to time out here
    internal virtual void ProcessWaitMessages(int timeout) { }

    // the events (088's yF, Xj, yP, yA, ye, v, QZ, Xt, QP, yv, NK, XA); the base raises none to a listener but writes its log
    // event as a trace line, as 088's XA does
    public virtual void NotifyStatus(int code, string message) { }

    public virtual void NotifyHeaderField(string field, int index, string value, string extra) { }

    public virtual void NotifyFlags(string name, bool[] flags) { }

    public virtual void NotifyCodedMessage(int code, string message) { }

    public virtual void NotifyPair(string name, string value) { }

    public virtual void NotifyDetails(string first, string second, string third, string fourth, string fifth, bool flag) { }

    public virtual void NotifyCode(int direction) { }

    public virtual void NotifyData(int direction, long bytesTransferred, int percentDone, byte[] data) { }

    public virtual void NotifyEnd(int direction) { }

    public virtual void NotifyError(int code, string message) { }

    public virtual void NotifyEntry(string name, int index, string value) { }

    public virtual void NotifyResult(int code, string name, string value) {
      System.Diagnostics.Trace.WriteLine("[" + code + "] " + name, value);
    }
  }
}
