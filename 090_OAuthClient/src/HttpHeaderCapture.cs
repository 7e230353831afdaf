/*
 * Collects response header values into a map keyed by lower-cased name, skipping Set-Cookie, and
 * can pass the Content-Type value to a content sink. SetCapture(true) turns that passing off, and
 * GetHeaders3 returns the collected map.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
  internal sealed class HttpHeaderCapture : HttpResponseHandler {
    private readonly IContentSink contentSink;
    private bool ignoreContentType;
    private readonly VariableDictionary<string, string> headers = new VariableDictionary<string, string>();
    public HttpHeaderCapture(ConnectionContext a, IContentSink d) : base(a) {
      contentSink = d;
    }
    
    public void SetCapture(bool a) {
      ignoreContentType = a;
    }
    
    public override void OnPair(string a, string d) {
      base.OnPair(a, d);
      if (!StringUtil2.kC(a, "Set-Cookie")) {
        if (headers.ContainsKey(a.ToLower())) {
          // Repeated names are joined: values a then b for Accept become "a,b" under accept. A
          // repeated Content-Type therefore reaches the sink as the joined text.
          d = (string) headers.N(a.ToLower()) + "," + d;
        }
        headers.S(a.ToLower(), d);
      }
      // Only the "Content-Type" header, matched in any letter case, is forwarded to the sink,
      // and never when content type is ignored.
      if (contentSink == null || ignoreContentType || !StringUtil2.kC(a, "Content-Type")) {
        return;
      }
      contentSink.W(d);
    }
    public VariableDictionary<string, string> GetHeaders3() {
      return headers;
    }
  }
}
