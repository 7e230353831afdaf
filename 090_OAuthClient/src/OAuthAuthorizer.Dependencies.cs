// What OAuthAuthorizer.cs calls besides its base, its web server and its JSON reader, like 088's twins of the same calls in
// 088's OAuthAuthorizer.cs (oUU, FlaggedEntry, StringTokenizer, CertificateHandle, CertificateHelper, CryptoFactory,
// StringUtil2, StringList, DateFormatter, TempFile, FileWriteStream, TextBuffer2, ByteBuffer2), under 090's names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;

namespace OAuthClient {
  // 088's oUU: the owner OAuthAuthorizer raises its events to; each member matches its one relay call
  internal interface IAuthEventSink {
    void I(string path, string query, string[] headers, string[] body);
    void n(string[] urls, string[] commands);
    void A(int code, string message);
    void a(string field, int index, string value);
    void q(string name, bool[] flags);
    void V(int code, string message);
    void P(string name, string value);
    void n(string first, string second, string third, string fourth, string fifth, bool flag);
    void P(int direction);
    void t(int direction, long bytesTransferred, int percentDone, byte[] data);
    void W(int direction);
    void I(int code, string message);
    void o(string name, int index, string value);
    void w(int code, string name, string value);
  }

  // 088's FlaggedEntry: a name, its value and whether it is one of the authorization URL's own parameters
  internal sealed partial class FormParam {
    private string name;
    private string value;
    private readonly bool authParam;

    public FormParam(string name, string value) : this(name, value, true) { }

    public FormParam(string name, string value, bool authParam) {
      this.name = name;
      this.value = value;
      this.authParam = authParam;
    }

    // 088's FlaggedEntry.IsCritical/GetKey/GetValue
    public bool M() { return authParam; }

    public string S() { return name; }

    public string g() { return value; }
  }

  // 088's StringTokenizer (Java's): the tokens between the separator characters, the empty ones skipped
  internal sealed class QueryStringSplitter {
    private readonly string[] tokens;
    private int position;

    public QueryStringSplitter(string text, string separators, bool returnSeparators) {
      tokens = (text ?? "").Split(separators.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
    }

    // hasMoreTokens / nextToken
    public bool t() { return position < tokens.Length; }

    public string E() { return tokens[position++]; }
  }

  // 088's FileWriteStream: a file written anew ("w"), as FileByteSink, over WrappedDataStream
  internal sealed class FileWriterStream : WrappedDataStream {
    public FileWriterStream(string path, string mode) : base(File.Create(path)) { }

    public void l(byte[] data, int offset, int count) { AppendBytes(data, offset, count); }

    public void q() { An(); }
  }

  internal partial class IProgressHandler {
    private readonly int storeType;
    private readonly string store, password, subject;
    private X509Certificate2 certificate;

    // 088's CertificateHandle(type, store, password, subject): a certificate by its store type (HttpExchange.LoadCertificate's:
    // 0/1 the user's/machine's store, 2/3 a PFX file/blob, 6/7 a PEM file/blob, 99 a file or blob), loaded when first used
    public IProgressHandler(int storeType, string store, string password, string subject) {
      this.storeType = storeType;
      this.store = store ?? "";
      this.password = password ?? "";
      this.subject = subject ?? "";
    }

    internal X509Certificate2 Certificate() {
      return certificate ??= HttpExchange.LoadCertificate(storeType, store, password, subject);
    }

    // the certificate's SHA-1 thumbprint in hex (the JWT's x5t)
    public string gt() { return Certificate().Thumbprint; }

    // 088's CertificateHelper.k: the RSA private key; a PEM key alone (6/7, a service account's private_key) is read as it is
    internal RSA PrivateKey() {
      if ((storeType == 6 || storeType == 7) && (storeType == 6 ? File.ReadAllText(store) : store).IndexOf("CERTIFICATE", StringComparison.Ordinal) < 0) {
        RSA key = RSA.Create();
        key.ImportFromPem(storeType == 6 ? File.ReadAllText(store) : store);
        return key;
      }
      return Certificate().GetRSAPrivateKey() ?? throw new CryptographicException("The certificate has no RSA private key.");
    }
  }

  internal static partial class JwtSigner {
    // 088's CertificateHelper.k: the private key of a certificate
    public static RSA W(IProgressHandler certificate) { return certificate.PrivateKey(); }
  }

  internal static partial class CryptoUtil {
    // 088's CryptoFactory.U: an RSA PKCS #1 v1.5 signature of data under the hash
    public static byte[] j(RSA key, byte[] data, string hash) {
      return key.SignData(data, new HashAlgorithmName(hash.ToUpperInvariant()), RSASignaturePadding.Pkcs1);
    }

    // 088's CryptoFactory.Le: a hash of data
    public static byte[] rO(string name, byte[] data) {
      using (IncrementalHash hash = IncrementalHash.CreateHash(new HashAlgorithmName(name.ToUpperInvariant().Replace("-", "")))) {
        hash.AppendData(data);
        return hash.GetHashAndReset();
      }
    }
  }

  internal static partial class StringUtil {
    // 088's StringUtil2.q(kind, text): a text's UTF-8 bytes encoded (3 URL %XX, 14 base64url without padding)
    internal static string i(int kind, string text) { return Encoding.ASCII.GetString(W(kind, Encoding.UTF8.GetBytes(text ?? ""))); }

    // 088's StringUtil2.M(kind, bytes) for 3 and 14
    internal static byte[] W(int kind, byte[] data) {
      switch (kind) {
        case 3: return Encoding.ASCII.GetBytes(Uri.EscapeDataString(Encoding.UTF8.GetString(data)));
        case 14: return Encoding.ASCII.GetBytes(S(data));
        default: throw new ArgumentOutOfRangeException(nameof(kind), kind, "Unknown byte encoding.");
      }
    }

    // 088's StringUtil2.R: base64url without padding (PkceHelper.Base64Url)
    internal static string S(byte[] data) { return PkceHelper.Base64Url(data); }

    // 088's StringUtil2.h: Base64 (StringUtil2.EL)
    internal static string x(byte[] data) { return StringUtil2.EL(data ?? new byte[0]); }

    // 088's StringUtil2.xG: a URL-encoded query value decoded
    internal static string E(string text) { return System.Net.WebUtility.UrlDecode(text); }

    // 088's StringUtil2.Gx: the text split at each separator
    internal static string[] hc(string text, string separator) { return StringHelper.H(text, separator); }

    // 088's StringUtil2.xF: whether bytes are all Base64 or base64url characters
    internal static bool bl(byte[] data) {
      foreach (byte b in data) {
        if (!(b >= 'A' && b <= 'Z' || b >= 'a' && b <= 'z' || b >= '0' && b <= '9' || b == '+' || b == '/' || b == '-' || b == '_' || b == '=')) {
          return false;
        }
      }
      return data.Length > 0;
    }

    // 088's StringUtil2.E(text, separators, trim, keepEmpty): the text split at any one separator character; null or empty
    // text gives none, a trailing separator no last empty piece
    internal static string[] k(string text, string separators, bool trim, bool keepEmpty) {
      List<string> parts = new List<string>();
      if (string.IsNullOrEmpty(text)) {
        return parts.ToArray();
      }
      int start = 0;
      for (int pos = 0; pos <= text.Length; pos++) {
        bool last = pos == text.Length;
        if (!last && separators.IndexOf(text[pos]) < 0) continue;
        if (last && start >= text.Length) break;
        int begin = start, end = pos;
        if (trim) {
          while (begin < end && char.IsWhiteSpace(text[begin])) begin++;
          while (end > begin && char.IsWhiteSpace(text[end - 1])) end--;
        }
        if (begin != end || keepEmpty) parts.Add(text.Substring(begin, end - begin));
        start = pos + 1;
      }
      return parts.ToArray();
    }
  }

  internal partial class ByteBuffer {
    // 088's ByteBuffer2.va: a printf-formatted text (%s, %d, %ld, %lld take the arguments in order)
    public static string rP(string format, object[] args) {
      int index = 0;
      return Regex.Replace(format, "%l{0,2}[sd]", match => index < args.Length ? Convert.ToString(args[index++], System.Globalization.CultureInfo.InvariantCulture) : match.Value);
    }
  }

  internal partial class ConfigBase {
    // 088's EmptyBytes.S: the whole number a text begins with (a sign, then digits; 0 for none)
    public int E(string text) {
      text = (text ?? "").Trim();
      int i = 0;
      bool negative = false;
      if (i < text.Length && (text[i] == '-' || text[i] == '+')) {
        negative = text[i] == '-';
        i++;
      }
      long value = 0;
      while (i < text.Length && text[i] >= '0' && text[i] <= '9' && value <= int.MaxValue) {
        value = value * 10 + (text[i] - '0');
        i++;
      }
      return (int)Math.Clamp(negative ? -value : value, int.MinValue, int.MaxValue);
    }
  }

  internal sealed partial class ComponentCharset {
    // 088's TextEncoder.i: bytes read as text in the charset
    public string o(byte[] data) { return EncodingConverter.k(name).GetString(data ?? new byte[0]); }
  }

  internal sealed partial class FileInfoPath {
    // 088's TempFile.w/Y: whether the path exists, the path
    public bool q() { return File.Exists(path) || Directory.Exists(path); }

    public string t() { return path; }

    // 088's TempFile: whether it is a file, a new empty file made (false when it exists), the last write in ms since 1970, deleted
    public bool Et() { return File.Exists(path); }

    public bool EJ() {
      try {
        using (new FileStream(path, FileMode.CreateNew)) { }
        return true;
      } catch (IOException) when (File.Exists(path)) {
        return false;
      }
    }

    public long F() { return new DateTimeOffset(File.GetLastWriteTimeUtc(path)).ToUnixTimeMilliseconds(); }

    public bool N() {
      if (!File.Exists(path)) return false;
      File.Delete(path);
      return true;
    }
  }

  internal sealed partial class FileReaderStream {
    // a file read by its path (OAuthAuthorizer's key file and images)
    public FileReaderStream(FileInfoPath file) : this(file.t()) { }
  }

  internal partial class DateFormatter {
    private readonly DateTime value;

    public DateFormatter() : this(DateTime.Now) { }

    private DateFormatter(DateTime value) { this.value = value; }

    // 088's DateFormatter.U: now
    public static DateFormatter D() { return new DateFormatter(); }

    // 088's DateFormatter.M: that many seconds later
    public DateFormatter j(int seconds) { return new DateFormatter(value.AddSeconds(seconds)); }

    // 088's DateFormatter.J: compared with another time
    public int l(DateFormatter other) { return value.CompareTo(other.value); }

    // 088's DateFormatter.V: milliseconds since 1970 UTC
    public long q() { return new DateTimeOffset(value.ToUniversalTime()).ToUnixTimeMilliseconds(); }
  }

  internal sealed partial class PathSegments {
    // 088's StringList.S: the index of a text, -1 when absent
    public int P(string text) { return items.IndexOf(text); }

    // 088's StringList.E(index, value): a text replaced
    public void u(int index, string text) { items[index] = text ?? ""; }

    // 088's StringList.E(count): extra texts dropped, new ones empty
    public void F(int count) {
      if (count < items.Count) items.RemoveRange(count, items.Count - count);
      while (items.Count < count) items.Add("");
    }
  }

  internal sealed partial class HeaderWriter {
    // 088's TextBuffer2: the length, the character at an index, the length cut
    public int a() { return GetLength(); }

    public char P(int index) { return GetText()[index]; }

    public void t(int length) { SetLength(length); }
  }

  internal static partial class ArrayHelper {
    // 088's DictionaryUtil.n: the current thread
    internal static System.Threading.Thread g() { return System.Threading.Thread.CurrentThread; }

    // 088's DictionaryUtil.V (LockHelper.f): a wait on a lock of up to the given milliseconds
    internal static void H(object syncRoot, int milliseconds) {
      lock (syncRoot) {
        System.Threading.Monitor.Wait(syncRoot, milliseconds);
      }
    }
  }
}
