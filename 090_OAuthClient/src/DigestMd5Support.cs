// What DigestMd5Session (SASL DIGEST-MD5, RFC 2831) calls and no part of 090 holds, like its readable twin 088's
// DigestAuthenticator (GoogleAnalyticsConnectorBusinessObject.cs) over AuthenticatorBase, HexCodec, ByteBuilder and
// OptionPair: the mechanism base, the encoder, the text and byte builders and the challenge's field list.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace OAuthClient {
  // 088's AuthenticatorBase: a SASL mechanism, whose challenges and response are in an encoding (-1 none)
  internal abstract partial class AuthMechanismBase {
    // 088's AuthenticatorBase.encodingMode
    protected internal int ddc = -1;

    // 088's AuthenticatorBase.ComputeResponse
    public abstract string BuildResponse(string user, string password, string authzid);
  }

  // 088's HexCodec: encodes (2) the decoded data or decodes (1) the encoded data in a format: 1 Base64, 6 the MD5 hash,
  // 8 hexadecimal (lower case, as DIGEST-MD5's response and nonce count are written)
  internal sealed partial class CipherTransform {
    private int format = 1;
    private bool strict = true;
    private byte[] decoded = ConfigBase.EmptyBytes;
    private byte[] encoded = ConfigBase.EmptyBytes;

    // 088's HexCodec(listener, owner)
    public CipherTransform(object listener, object owner) { }

    // 088's HexCodec.SetStrict: off, a character outside the format is skipped when decoding
    public void yu(bool value) { strict = value; }

    // 088's HexCodec.SetFormat
    public void Z(int value) { format = value; }

    // 088's HexCodec.SetEncodedData
    public void q(byte[] data) { encoded = data ?? ConfigBase.EmptyBytes; }

    // 088's HexCodec.SetDecodedData
    public void i(byte[] data) { decoded = data ?? ConfigBase.EmptyBytes; }

    // 088's HexCodec.GetDecodedData
    public byte[] V() { return decoded; }

    // 088's HexCodec.GetEncodedData
    public byte[] N() { return encoded; }

    // 088's HexCodec.Process: 1 decodes, 2 encodes
    public void gH(int action) {
      if (action == 1) {
        decoded = Decode(Encoding.ASCII.GetString(encoded));
      }
      else if (action == 2) {
        encoded = Encode(decoded);
      }
      else {
        throw new CryptoException("Unknown action: " + action);
      }
    }

    private byte[] Encode(byte[] data) {
      switch (format) {
        case 1: return Encoding.ASCII.GetBytes(Convert.ToBase64String(data, lineBreaks ? Base64FormattingOptions.InsertLineBreaks : Base64FormattingOptions.None));
        case 6: return MD5.HashData(data);
        case 8: return Encoding.ASCII.GetBytes(Convert.ToHexString(data).ToLowerInvariant());
        default: throw new CryptoException("Unsupported format: " + format);
      }
    }

    private byte[] Decode(string text) {
      string digits = format == 1 ? "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=" : format == 8 ? "0123456789abcdefABCDEF" : null;
      if (digits == null) {
        throw new CryptoException("Unsupported format: " + format);
      }
      StringBuilder kept = new StringBuilder();
      foreach (char c in text) {
        if (digits.IndexOf(c) >= 0) {
          kept.Append(c);
        }
        else if (strict && !char.IsWhiteSpace(c)) {
          throw new CryptoException("Invalid character in encoded data: '" + c + "'.");
        }
      }
      return format == 1 ? Convert.FromBase64String(kept.ToString()) : Convert.FromHexString(kept.ToString());
    }
  }

  internal sealed partial class MemoryBuffer {
    private string charset = "utf-8";

    // 088's ByteBuilder.SetCharset: the charset texts are appended in
    public void P(string value) { charset = value; }

    // 088's ByteBuilder.Append(string): the text in the builder's charset
    public MemoryBuffer V(string text) { Y(StringUtil2.uC(text, charset)); return this; }

    // 088's ByteBuilder.AppendEncoded (there random bytes; here the number given, as text)
    public MemoryBuffer E(long value) { return V(value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

    // 088's ByteBuilder.ToArray
    public byte[] t() { return S(); }

    // 088's ByteBuilder.SetBytes: the bytes held replaced
    public MemoryBuffer B(byte[] bytes) { F(); Y(bytes); return this; }

    // 088's ByteBuilder.Reset(string): the text held replaced
    public MemoryBuffer i(string text) { F(); return V(text); }
  }

  internal static partial class StringUtil {
    // 088's StringUtil2.GetBytes (ASCII): DigestMd5Session's ":"
    internal static byte[] ab(string text) { return Encoding.ASCII.GetBytes(text); }

    // 088's StringUtil2.EncodeString: a text's bytes in a charset
    internal static byte[] hQ(string text, string charset) { return StringUtil2.uC(text, charset); }

    // 088's StringUtil2.DecodeString: bytes read in a charset
    internal static string hN(byte[] data, string charset) { return StringUtil2.uy(data, charset); }

    // 088's StringUtil2.Split: a text split at any separator, trimmed with trim, no empty pieces
    internal static string[] q(string text, string separators, bool trim) { return StringUtil2.i(text, trim, separators, true); }

    // 088's StringUtil2.IntToBytes: a number's low bytes, big-endian, in a width
    internal static byte[] hA(int value, int width) {
      byte[] bytes = new byte[width];
      for (int k = width - 1; k >= 0; k--, value >>= 8) {
        bytes[k] = (byte)value;
      }
      return bytes;
    }

    // 088's StringUtil2.EqualsIgnoreCase (StringUtil2.kC)
    internal static bool hm(string a, string b) { return StringUtil2.kC(a, b); }
  }

  // 088's OptionPair: the name=value fields of a challenge
  internal static class HeaderParser {
    // 088's OptionPair.ParseParameterList: fields split at the separator outside quotes, names and values trimmed, the
    // quotes around a value dropped
    internal static DirEntryList Y(string text, char separator) {
      DirEntryList fields = new DirEntryList();
      int start = 0;
      bool quoted = false;
      for (int k = 0; k <= text.Length; k++) {
        if (k < text.Length && text[k] == '"') {
          quoted = !quoted;
        }
        else if (k == text.Length || (text[k] == separator && !quoted)) {
          string field = text.Substring(start, k - start);
          int equals = field.IndexOf('=');
          if (equals > 0) {
            string value = field.Substring(equals + 1).Trim();
            if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"') {
              value = value.Substring(1, value.Length - 2);
            }
            fields.Add(new KeyValuePair<string, string>(field.Substring(0, equals).Trim(), value));
          }
          start = k + 1;
        }
      }
      return fields;
    }

    // 088's OptionPair.FindValue: the first field's value of a name (any case), "" when there is none
    internal static string i(DirEntryList fields, string name) {
      foreach (KeyValuePair<string, string> field in fields) {
        if (string.Equals(field.Key, name, StringComparison.OrdinalIgnoreCase)) {
          return field.Value;
        }
      }
      return "";
    }
  }
}
