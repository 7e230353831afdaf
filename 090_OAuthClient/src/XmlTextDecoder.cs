/*
 * Picks the text encoding for a byte buffer. A result from StringUtil2.Jx wins when it sets g[0].
 * Otherwise the encoding named in an <?xml declaration within the first 100 bytes is used, or the
 * default d when there is none or the check fails.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
  internal sealed class XmlTextDecoder : HttpResponseHandler {
    public XmlTextDecoder(ConnectionContext a) : base(a) {
    }
    public static string GetTextWithEncoding(byte[] a, string d, bool[] g, int[] i) {
      string aa = StringUtil2.Jx(a, g, i);
      if (g[0]) {
        return aa;
      }
      try {
        return DetectDeclaredEncoding(a, d);
      } catch (MelmeTro.MIRORELException) {
        return d;
      }
    }
    private static string DetectDeclaredEncoding(byte[] a, string d) {
      try {
        string g = d;
        int i = System.Math.Min(a.Length, 100);
        string aa = StringUtil2.EJ(a, 0, i, "utf-8");
        if (aa.StartsWith("<?xml")) {
          int ab = aa.IndexOf("encoding=");
          int af = aa.IndexOf("?>");
          if (ab < af) {
            // Example: in <?xml version="1.0" encoding="UTF-16"?> the quote after encoding= is
            // found, ag points past it, and the text up to the matching quote, UTF-16, is
            // returned. An unquoted value keeps the default.
            int ag = ab + 9 + 1;
            char ai = aa[ab + 9 + 0];
            int aj = aa.IndexOf(ai, ag);
            if (ai == '\'' || ai == '"') {
              if (aj != -1 && aj < af) {
                g = StringHelper.S(aa, ag, aj);
              }
            }
          }
        }
        return g;
      } catch (Exception al) {
        throw new MelmeTro.MIRORELException("getXMLData", al.Message, al);
      }
    }

    protected internal override string DecodeBytes(byte[] a, string d, bool[] g, int[] i) {
      return GetTextWithEncoding(a, d, g, i);
    }
  }
}
