using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace OAuthClient
{
  // 088's ILogger2 as CmsDecryptor logs to it: Xe the log level, XI whether it logs, wJ a line at a level in a category
  internal interface ILogger2 {
    int Xe();
    bool XI();
    void wJ(int level, string message, string category);
  }

  // 088's ContentOutput: where DecodingWriter (ys/yv, its two outputs) and CmsDecryptor (yR) put the bytes they decode
  internal interface IDataSink {
    void yv(byte[] data, int offset, int count, bool last);
    void ys(byte[] data, int offset, int count, bool last);
    void yR(byte[] data, int offset, int count, bool last);
  }

  // 088's IProtocolContext as CmsDecryptor tells it: bs an error event, mI a recipient info read (issuer, serial, key id, algorithm)
  internal interface IDecryptionListener {
    void bs(int code, string message);
    void mI(string issuer, string serialNumber, string subjectKeyIdentifier, string algorithm);
  }

  // 088's ContentSink: the receiver of a CMS content's bytes as Inflater reads them (DecodingWriter, CmsDecryptor)
  internal interface StreamProcessorBase {
    void Write(byte[] data, int offset, int length);
  }

  // 088's ScpChannelException: DecodingWriter's decoding error
  internal class ProcessingException : CryptoException {
    public ProcessingException(int code, string message) : base(code, message) { }
    public ProcessingException(Exception inner, int code, string message) : base(inner, code, message) { }
  }

  // 088's MimeHeaderScanner: holds a message's start back until it knows whether MIME headers or a PEM line come first, drops
  // them and lets the rest pass; H(data, offset, count) true when the caller must take H()/g()/S() (0 bytes while it holds
  // back), i() whether the content is base64, q() the bytes still held at the end (null when none); a PEM footer is dropped
  internal sealed class PemDetector {
    private byte[] held = new byte[0];
    private bool done, pem, pemEnded, base64;
    private byte[] data = new byte[0];
    private int offset, count;

    public bool H(byte[] input, int inputOffset, int inputCount) {
      if (done) return pem && TrimPemFooter(input, inputOffset, inputCount);
      byte[] all = new byte[held.Length + inputCount];
      Array.Copy(held, all, held.Length);
      Array.Copy(input, inputOffset, all, held.Length, inputCount);
      held = all;
      int start = 0;
      while (start < all.Length && (all[start] == 13 || all[start] == 10 || all[start] == 32 || all[start] == 9)) start++;
      int bodyStart;
      if (StartsWith(all, start, "-----BEGIN")) {
        int eol = Array.IndexOf(all, (byte)10, start);
        if (eol < 0) return HoldOrPass(all);
        pem = base64 = true;
        bodyStart = eol + 1;
      } else if (LooksLikeHeader(all, start)) {
        int end = FindBlankLine(all, start, out int blankLength);
        if (end < 0) return HoldOrPass(all);
        string headers = Encoding.ASCII.GetString(all, start, end - start).ToLowerInvariant();
        base64 = headers.Contains("content-transfer-encoding: base64") || headers.Contains("content-transfer-encoding:base64");
        bodyStart = end + blankLength;
      } else {
        bodyStart = 0;
      }
      done = true;
      held = new byte[0];
      Set(all, bodyStart, all.Length - bodyStart);
      if (pem) TrimPemFooter(data, offset, count);
      return true;
    }

    public bool i() { return base64; }

    public byte[] H() { return data; }

    public int g() { return offset; }

    public int S() { return count; }

    public byte[] q() {
      if (done || held.Length == 0) { done = true; return null; }
      done = true;
      byte[] rest = held;
      held = new byte[0];
      return rest;
    }

    private bool HoldOrPass(byte[] all) {
      if (all.Length < 65536) { Set(all, 0, 0); return true; }
      done = true;
      held = new byte[0];
      Set(all, 0, all.Length);
      return true;
    }

    private bool TrimPemFooter(byte[] input, int inputOffset, int inputCount) {
      if (pemEnded) { Set(input, inputOffset, 0); return true; }
      for (int k = inputOffset; k < inputOffset + inputCount; k++) {
        if (input[k] == (byte)'-') { pemEnded = true; Set(input, inputOffset, k - inputOffset); return true; }
      }
      Set(input, inputOffset, inputCount);
      return true;
    }

    private void Set(byte[] bytes, int bytesOffset, int bytesCount) { data = bytes; offset = bytesOffset; count = bytesCount; }

    private static bool StartsWith(byte[] bytes, int at, string prefix) {
      if (bytes.Length - at < prefix.Length) return false;
      for (int k = 0; k < prefix.Length; k++) if (bytes[at + k] != prefix[k]) return false;
      return true;
    }

    private static bool LooksLikeHeader(byte[] bytes, int at) {
      int k = at;
      while (k < bytes.Length && (char.IsLetterOrDigit((char)bytes[k]) || bytes[k] == (byte)'-')) k++;
      return k > at && k < bytes.Length && bytes[k] == (byte)':';
    }

    private static int FindBlankLine(byte[] bytes, int at, out int length) {
      for (int k = at; k < bytes.Length - 1; k++) {
        if (bytes[k] == 10 && bytes[k + 1] == 10) { length = 2; return k; }
        if (k < bytes.Length - 3 && bytes[k] == 13 && bytes[k + 1] == 10 && bytes[k + 2] == 13 && bytes[k + 3] == 10) { length = 4; return k; }
      }
      length = 0;
      return -1;
    }
  }

  // 088's Base64Decoder.Y: base64 decoded piece by piece (other characters skipped, an unfinished group of four waits)
  internal sealed class Base64Decoder {
    private readonly StringBuilder quads = new StringBuilder();

    public byte[] H(byte[] input, int inputOffset, int inputCount) {
      for (int k = inputOffset; k < inputOffset + inputCount; k++) {
        char c = (char)input[k];
        if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '+' || c == '/' || c == '=') quads.Append(c);
      }
      int whole = quads.Length - quads.Length % 4;
      if (whole == 0) return new byte[0];
      string text = quads.ToString(0, whole);
      quads.Remove(0, whole);
      return Convert.FromBase64String(text);
    }
  }

  internal partial class EncoderSink {
    // 088's CmsStreamFilter.U: whether a message's first block is base64 text rather than DER (no SEQUENCE tag first, only
    // base64 characters, blanks and line breaks)
    public static bool Y(byte[] data, int offset, int length) {
      if (length <= 0 || data[offset] == 0x30) return false;
      for (int i = offset; i < offset + length; i++) {
        char c = (char)data[i];
        if (!((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '+' || c == '/' || c == '=' || c == '\r' || c == '\n' || c == ' ' || c == '\t')) return false;
      }
      return true;
    }
  }

  // 088's Compressor (its inflating half): j feeds zlib bytes, N reads what they inflate to (0 when no more yet), q ends it
  internal sealed class ChunkReader {
    private readonly ReceivedBytes received = new ReceivedBytes();
    private readonly ZLibStream inflater;

    public ChunkReader() { inflater = new ZLibStream(received, CompressionMode.Decompress, true); }

    public void j(byte[] data, int offset, int length) { received.Add(data, offset, length); }

    public int N(byte[] buffer, int offset, int length) { return inflater.Read(buffer, offset, length); }

    public void q() { inflater.Dispose(); }

    private sealed class ReceivedBytes : ReadOnlyStream {
      private byte[] pending = new byte[0];
      private int position;

      public void Add(byte[] data, int offset, int length) {
        byte[] joined = new byte[pending.Length - position + length];
        Array.Copy(pending, position, joined, 0, pending.Length - position);
        Array.Copy(data, offset, joined, pending.Length - position, length);
        pending = joined;
        position = 0;
      }

      public override int Read(byte[] buffer, int offset, int count) {
        int n = Math.Min(count, pending.Length - position);
        Array.Copy(pending, position, buffer, offset, n);
        position += n;
        return n;
      }

    }
  }

  // 088's HashComputer: a digest by name (md5, sha1, sha-224/256/384/512); q starts it, c and Y add bytes, B gives the digest
  internal sealed class HashAlgorithmWrapper {
    private readonly Org.BouncyCastle.Crypto.IDigest digest;

    public HashAlgorithmWrapper(string name) { digest = Org.BouncyCastle.Security.DigestUtilities.GetDigest(name.ToUpperInvariant()); }

    public void q() { digest.Reset(); }

    public void c(byte[] data) { digest.BlockUpdate(data, 0, data.Length); }

    public void Y(byte[] data, int offset, int length) { digest.BlockUpdate(data, offset, length); }

    public byte[] B() {
      byte[] result = new byte[digest.GetDigestSize()];
      digest.DoFinal(result, 0);
      return result;
    }
  }

  internal static partial class StringUtil {
    // 088's StringUtil2.xd: bytes as hex
    internal static string bx(byte[] data) { return StringUtil2.byteArrayToHex(data ?? new byte[0]); }

    // the bytes in base64 (as ASCII bytes), in lines of 76 when asked: MicVerifyingStream's MIC (RFC 4130's "base64, sha-256")
    internal static byte[] D(byte[] data, bool lineBreaks) {
      return Encoding.ASCII.GetBytes(Convert.ToBase64String(data, lineBreaks ? Base64FormattingOptions.InsertLineBreaks : Base64FormattingOptions.None));
    }
  }

  internal static partial class ArrayHelper {
    // 088's DictionaryUtil.h: a table's value of a key set
    internal static void S(Hashtable table, object key, object value) { table[key] = value; }
  }

  internal sealed partial class MemoryBuffer {
    // 088's ByteBuilder(capacity)
    public MemoryBuffer(int capacity) { this.data = new byte[Math.Max(capacity, 1)]; }

    public MemoryBuffer() { }

    // 088's ByteBuilder.g: the buffer itself (its first r() bytes are held)
    public byte[] M() { return this.data; }
  }

  internal sealed partial class FileInfoPath {
    // 088's TempFile(directory, name)
    public FileInfoPath(string directory, string name) : this(Path.Combine(directory, name)) { }
  }

  internal sealed partial class FileByteSink {
    // 088's FileOutput(TempFile): a new file at the path
    public FileByteSink(FileInfoPath path) : this(path.t()) { }
  }
}
