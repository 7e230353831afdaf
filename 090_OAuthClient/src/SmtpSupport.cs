// What SmtpSession calls besides its base, like 088's MailSession and its short-name pieces: SmtpListener (MailSession's owner events),
// the header folding of TextCodec, MessageIdGenerator (088's), DataEncoder (088's TextDecoder.Transform), the recipients.
using System;
using System.Collections;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace OAuthClient {
  // the events of SmtpSession, which its owner implements (from SmtpSession's calls)
  internal interface SmtpListener {
    // the connection's line (host, port, text)
    void yA(string host, int port, string text);
    // a transfer starts
    void sC(int direction);
    // bytes sent: direction, bytes so far, percent done, the bytes
    void mR(int direction, long transferred, int percent, byte[] data);
    // a transfer ends
    void sp(int direction);
    // a coded message
    void JI(int code, string text);
    // a line sent (0), received (1), or a status (2)
    void Jp(int level, string message);
    // a line of the server's EXPN reply
    void sX(string message);
  }

  internal sealed partial class TextCodec {
    // 088's TextCodec.g (GetCharset) under SmtpSession's name
    public string D() { return charset; }

    // 088's TextCodec.S (getBytes) under SmtpSession's name
    public byte[] V(string text) { return S(text); }

    // 088's TextCodec.FoldAddressHeader: an address list after its name, a line broken after a comma where the next address would pass width
    public string g(string name, string value, int width) {
      System.Collections.Generic.List<string> addresses = new System.Collections.Generic.List<string>();
      bool quoted = false;
      int depth = 0, from = 0;
      value = value ?? "";
      for (int k = 0; k <= value.Length; k++) {
        char c = k < value.Length ? value[k] : ',';
        if (c == '"') quoted = !quoted;
        else if (!quoted && c == '<') depth++;
        else if (!quoted && c == '>' && depth > 0) depth--;
        else if (c == ',' && (!quoted && depth == 0 || k == value.Length)) {
          string address = value.Substring(from, k - from).Trim();
          if (address.Length > 0) addresses.Add(address);
          from = k + 1;
        }
      }
      StringBuilder sb = new StringBuilder(name);
      int lineLength = name.Length;
      for (int k = 0; k < addresses.Count; k++) {
        if (k > 0 && lineLength + 2 + addresses[k].Length > width) {
          sb.Append(",\r\n ");
          lineLength = 1;
        } else if (k > 0) {
          sb.Append(", ");
          lineLength += 2;
        }
        sb.Append(addresses[k]);
        lineLength += addresses[k].Length;
      }
      return sb.ToString();
    }

    // 088's TextCodec.FoldHeader: a line longer than width broken before the last space or tab that keeps a piece within it
    public string E(string line, int width) {
      char[] space = { ' ', '\t' };
      StringBuilder sb = new StringBuilder();
      int start = 0;
      while (line.Length - start > width) {
        int cut = line.LastIndexOfAny(space, start + width, width);
        if (cut <= start) {
          cut = line.IndexOfAny(space, start + width);
          if (cut < 0) { break; }
        }
        sb.Append(line, start, cut - start).Append("\r\n");
        start = cut;
      }
      return sb.Append(line, start, line.Length - start).ToString();
    }
  }

  internal sealed partial class HeaderWriter {
    // 088's TextBuffer2.Append
    public HeaderWriter dQ(string value) { return Append(value); }

    // 088's TextBuffer2.ToString
    public string V() { return GetText(); }
  }

  internal partial class HeaderFormatter {
    // 088's HeaderParser2.ParseHeaders: "Name: value" lines into headers, a folded line added to the last one
    public static void V(IList headers, string text) {
      foreach (string line in (text ?? "").Replace("\r\n", "\n").Split('\n')) {
        if (line.Trim().Length == 0) { continue; }
        int colon = line.IndexOf(':');
        if ((line[0] == ' ' || line[0] == '\t' || colon < 0) && headers.Count > 0) {
          ((MailHeader)headers[headers.Count - 1]).Y(line.Trim());
        } else if (colon > 0) {
          headers.Add(new MailHeader(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim()));
        }
      }
    }
  }

  internal sealed partial class Recipient {
    public Recipient() : this("", "", "", 0) { }

    // the kind: 0 To, 1 Cc, 2 Bcc
    public int D() { return kind; }

    // the address
    public string c() { return address; }

    // the RCPT TO parameters
    public string E() { return options; }
  }

  internal static partial class HeaderStore {
    // the recipients of a kind as a header value: "Name <address>" or the address, comma-separated
    public static string S(IList recipients, int kind) {
      StringBuilder sb = new StringBuilder();
      foreach (object item in recipients) {
        Recipient r = item as Recipient;
        if (r == null || r.kind != kind || r.address.Length == 0) { continue; }
        if (sb.Length > 0) { sb.Append(", "); }
        sb.Append(r.name.Length > 0 ? "\"" + r.name + "\" <" + r.address + ">" : r.address);
      }
      return sb.ToString();
    }
  }

  // 088's MessageIdGenerator: the unique left part of a Message-ID and the id with the sender's domain
  internal static class MessageIdGenerator {
    // 088's MessageIdGenerator.Generate: the owner, the time and random bytes hashed (6 MD5, 7 SHA-1, 15 SHA-256) into hex
    public static string c(object owner, int algorithm) {
      byte[] nonce = RandomNumberGenerator.GetBytes(16);
      byte[] seed = Encoding.UTF8.GetBytes(RuntimeHelpers.GetHashCode(owner) + ":" + DateTime.UtcNow.Ticks + ":" + Convert.ToHexString(nonce));
      byte[] hash = algorithm == 6 ? MD5.HashData(seed) : algorithm == 15 ? SHA256.HashData(seed) : SHA1.HashData(seed);
      return Convert.ToHexString(hash).ToLowerInvariant();
    }

    // 088's MessageIdGenerator.Format: "left@domain" of the From address (the local host's name when it has none)
    public static string E(string id, string from) {
      int at = from == null ? -1 : from.LastIndexOf('@');
      string domain = at < 0 ? "" : from.Substring(at + 1).TrimEnd('>', ' ');
      return id + "@" + (domain.Length > 0 ? domain : ArrayHelper.S());
    }
  }

  internal partial class DateFormatter {
    // 088's DateFormatter.FormatCurrentDate: now as an RFC 5322 date ("Tue, 15 Dec 2026 01:42:17 +0000")
    public static string E() {
      DateTimeOffset now = DateTimeOffset.Now;
      TimeSpan offset = now.Offset;
      return now.ToString("ddd, dd MMM yyyy HH:mm:ss ", CultureInfo.InvariantCulture) + (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString("hhmm", CultureInfo.InvariantCulture);
    }
  }

  internal static class DataEncoder {
    // 088's TextDecoder.Transform: SMTP's transparency (RFC 5321 4.5.2), a '.' starting a line sent twice
    public static MemoryBuffer k(MemoryBuffer body) {
      MemoryBuffer result = new MemoryBuffer();
      bool lineStart = true;
      foreach (byte b in body.t()) {
        if (b == '.' && lineStart) { result.g('.'); }
        result.g(b);
        lineStart = b == '\n';
      }
      return result;
    }
  }

  internal sealed partial class CipherTransform {
    private bool lineBreaks;

    // 088's HexCodec.setLineBreaks: Base64 broken into lines
    public void gg(bool value) { lineBreaks = value; }
  }

  internal abstract partial class DataStream {
    // 088's DataStream.BaseStream: the stream underneath; the base has none
    internal virtual System.IO.Stream R { get { return null; } }
  }

  internal static partial class ArrayHelper {
    // 088's DictionaryUtil.GetLocalHostName
    internal static string S() { return System.Net.Dns.GetHostName(); }
  }
}
