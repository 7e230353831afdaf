// What Pop3Client calls besides its base, like 088's readable twins: TextCodec (088's), MailHeader (088's CommandLine2),
// HeaderFormatter (088's HeaderParser2 w/D), PlainSasl and XOAuth2Sasl (088's PlainAuth, XOAuth2Auth), IPop3Events (088's
// PopListener) and the small helpers.
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

namespace OAuthClient {
  // 088's PopListener: the events of Pop3Client, which its owner implements
  internal interface IPop3Events {
    // 088's tK: the connection's line (host, port, text)
    void yU(string host, int port, string text);
    // 088's cj: a transfer starts
    void ss(int direction);
    // 088's Xu: message data: part, position, percent done, bytes, whether the line is complete
    void nv(int part, long position, int percent, byte[] data, bool lineComplete);
    // 088's cG: a transfer ends
    void sf(int direction);
    // 088's Kr: a status or error message
    void JA(int code, string message);
    // 088's tQ: a message listed: number, UID ("" when listing sizes), size (0 when listing UIDs)
    void yT(int number, string uid, int size);
    // 088's KH: a line sent (0) or received (1), or a status (2)
    void Jv(int direction, string message);
    // 088's KQ: a header of the message: name and value
    void JR(string name, string value);
  }

  // 088's TextCodec: the charset of a component's text, and encoded-word decoding of header values
  internal sealed partial class TextCodec {
    private static readonly Regex EncodedWord = new Regex(@"=\?([^?\s]+)\?([BbQq])\?([^?\s]*)\?=(?:[ \t\r\n]+(?==\?[^?\s]+\?[BbQq]\?[^?\s]*\?=))?");
    private static readonly Regex CharsetParameter = new Regex(@"charset\s*=\s*""?([^"";\s]+)", RegexOptions.IgnoreCase);

    static TextCodec() { Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); }

    private string charset = "";

    // 088's TextCodec.C (SetCharset)
    public void P(string name) { charset = name ?? ""; }

    // 088's TextCodec.a: back to the first charset
    public void l() { charset = ""; }

    // 088's TextCodec.g (GetCharset)
    public string W() { return charset; }

    // 088's TextCodec.o: the charset of a Content-Type value
    public void F(string contentType) {
      Match m = CharsetParameter.Match(contentType ?? "");
      if (m.Success) { charset = m.Groups[1].Value; }
    }

    private static Encoding Resolve(string name) {
      try {
        return string.IsNullOrEmpty(name) ? Encoding.Latin1 : Encoding.GetEncoding(name);
      } catch (ArgumentException ex) {
        throw new CryptoException(ex);
      }
    }

    // 088's TextCodec.S (getBytes)
    public byte[] S(string text) { return Resolve(charset).GetBytes(text ?? ""); }

    // 088's TextCodec.i: bytes as text in the charset
    public string o(byte[] data) { return Resolve(charset).GetString(data, 0, data.Length); }

    // 088's TextCodec.Y: a header value with its encoded words (=?charset?B|Q?text?=) decoded
    public string E(string value) {
      if (value == null || value.IndexOf("=?", StringComparison.Ordinal) < 0) { return value; }
      return EncodedWord.Replace(value, m => {
        try {
          string name = m.Groups[1].Value;
          int language = name.IndexOf('*');
          Encoding encoding = Encoding.GetEncoding(language < 0 ? name : name.Substring(0, language));
          string text = m.Groups[3].Value;
          if (char.ToUpperInvariant(m.Groups[2].Value[0]) == 'B') { return encoding.GetString(Convert.FromBase64String(text)); }
          System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();
          for (int k = 0; k < text.Length; k++) {
            if (text[k] == '=' && k + 2 < text.Length && Uri.IsHexDigit(text[k + 1]) && Uri.IsHexDigit(text[k + 2])) {
              bytes.Add(Convert.ToByte(text.Substring(k + 1, 2), 16));
              k += 2;
            } else {
              bytes.Add(text[k] == '_' ? (byte)' ' : (byte)text[k]);
            }
          }
          return encoding.GetString(bytes.ToArray());
        } catch (Exception) {
          // an unknown charset or a malformed word stays as written
          return m.Value;
        }
      });
    }
  }

  // 088's CommandLine2: a header, its name and value
  internal sealed class MailHeader {
    private readonly string name;
    private string value;

    public MailHeader(string name, string value) { this.name = name ?? ""; this.value = value ?? ""; }

    // 088's CommandLine2.Matches
    public bool l(string other) { return StringUtil.hm(other, name); }

    // 088's CommandLine2.GetCommand
    public string t() { return name; }

    // 088's CommandLine2.GetText
    public string M() { return value; }

    // 088's CommandLine2.SetText
    public void V(string text) { value = text; }

    // 088's CommandLine2.AppendWord
    public void Y(string item) {
      if (value.Length > 0) { value += " "; }
      value += item;
    }
  }

  // 088's HeaderParser2: the name and value of a header line
  internal partial class HeaderFormatter {
    // 088's HeaderParser2.w: "" for a folded continuation or a line without a colon
    public static string q(string line) {
      int colon = line.IndexOf(':');
      if (line.Length == 0 || line[0] == ' ' || line[0] == '\t' || colon <= 0) { return ""; }
      return line.Substring(0, colon).Trim();
    }

    // 088's HeaderParser2.D: after the colon, or the whole continuation line, trimmed
    public static string P(string line) {
      return q(line).Length == 0 ? line.Trim() : line.Substring(line.IndexOf(':') + 1).Trim();
    }
  }

  // 088's PlainAuth: SASL PLAIN (RFC 4616)
  internal sealed class PlainSasl : AuthMechanismBase {
    public override string BuildResponse(string user, string password, string authzid) {
      return EncodeResponse((authzid ?? "") + "\0" + (user ?? "") + "\0" + (password ?? ""));
    }
  }

  // 088's XOAuth2Auth: SASL XOAUTH2, the access token given as the password
  internal sealed class XOAuth2Sasl : AuthMechanismBase {
    public override string BuildResponse(string user, string password, string authzid) {
      return EncodeResponse("user=" + (user ?? "") + "\u0001auth=Bearer " + (password ?? "") + "\u0001\u0001");
    }
  }

  internal abstract partial class AuthMechanismBase {
    // 088's AuthenticatorBase.f (SetEncodingMode)
    public void H(int mode) { ddc = mode; }

    // 088's AuthenticatorBase.yO (ComputeResponse)
    public string bm(string user, string password, string authzid) { return BuildResponse(user, password, authzid); }

    // 088's AuthenticatorBase.EncodeResponse: the text in the encoding mode (none at -1)
    protected string EncodeResponse(string text) {
      return ddc == -1 ? text : StringUtil.l(ddc, text);
    }
  }

  // one byte a character and back: StringUtil2.wY/Eb (the AWS signer's ISO-8859-1 helpers), under the names src calls
  internal static partial class StringUtil {
    // 088's StringUtil2.stringToByteArray: one byte a character
    internal static byte[] aC(string text) { return StringUtil2.wY(text); }

    // 088's StringUtil2.xh: one character a byte
    internal static string bY(byte[] data) { return StringUtil2.Eb(data ?? new byte[0]); }

    // 088's StringUtil2.xR: one character a byte
    internal static string bW(byte[] data) { return StringUtil2.Eb(data); }

    // 088's StringUtil2.C: the bytes of a base64 text
    internal static byte[] V(string text) { return Convert.FromBase64String(text); }
  }

  internal partial class ConfigBase {
    // 088's ChannelBase's CRLF line terminator
    internal static readonly byte[] b = new byte[] { 13, 10 };
  }

  internal sealed partial class MemoryBuffer {
    // 088's ByteBuilder.q: the bytes appended, the builder returned
    public MemoryBuffer a(byte[] bytes) { Y(bytes); return this; }
  }

  // a recipient of a message: name, address, options and kind (0 To, 1 Cc, 2 Bcc)
  internal sealed partial class Recipient {
    internal string name, address, options;
    internal int kind;

    public Recipient(string name, string address, string options, int kind) { this.name = name; this.address = address; this.options = options; this.kind = kind; }
  }

  internal static partial class HeaderStore {
    // the recipients of a kind replaced by the addresses of a header value ("Name <addr>, addr", commas in quotes kept)
    public static void F(IList recipients, string value, int kind) {
      for (int n = recipients.Count - 1; n >= 0; n--) {
        if (((Recipient)recipients[n]).kind == kind) { recipients.RemoveAt(n); }
      }
      foreach (Match m in Regex.Matches(value ?? "", @"(?:""[^""]*""|[^,""])+")) {
        string item = m.Value.Trim();
        if (item.Length == 0) { continue; }
        int open = item.LastIndexOf('<');
        int close = item.LastIndexOf('>');
        if (open >= 0 && close > open) {
          recipients.Add(new Recipient(item.Substring(0, open).Trim().Trim('"'), item.Substring(open + 1, close - open - 1).Trim(), "", kind));
        } else {
          recipients.Add(new Recipient("", item, "", kind));
        }
      }
    }
  }

  internal static class ListHelper {
    // the last item of a list
    public static object D(IList list) { return list[list.Count - 1]; }
  }

  internal static partial class ArrayHelper {
    // 088's LockHelper.f: the waiters on a lock woken
    internal static void S(object syncRoot) { lock (syncRoot) { System.Threading.Monitor.PulseAll(syncRoot); } }
  }
}
