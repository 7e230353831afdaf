// What the SSH session channels (OAuthClient.SessionChannels.cs) call of the driver's helpers, like 089's SshChannelHelpers.
using System.Text;
using System.Text.RegularExpressions;

namespace OAuthClient {
  // 089's AmqpBuffer reads (088's PacketBuffer3): an SSH message's fields read in order
  internal sealed partial class ByteReader3 {
    private readonly byte[] data;
    private int position;

    // over a message's bytes (OAuthClient.cs's new ByteReader3(data))
    public ByteReader3(byte[] data) { this.data = data ?? new byte[0]; }

    private byte[] Take(int count) {
      if (count < 0 || position + count > data.Length) {
        throw new CryptoException(0, "Packet too short.");
      }
      byte[] result = new byte[count];
      System.Array.Copy(data, position, result, 0, count);
      position += count;
      return result;
    }

    // 089's AmqpBuffer.ReadInt: a 32-bit big-endian integer
    public int Z() {
      byte[] b = Take(4);
      return (b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3];
    }

    // 089's AmqpBuffer.ReadBytes: a string's bytes (their 32-bit length first)
    public byte[] Iv() { return Take(Z()); }

    // 089's AmqpBuffer.SkipString
    public void II() { Iv(); }

    // 089's AmqpBuffer.ReadBoolean
    public bool u() { return Take(1)[0] != 0; }

    // 089's AmqpBuffer.ReadString: a string in the given encoding
    public string xA(string encoding) { return Encoding.GetEncoding(encoding).GetString(Iv()); }
  }

  // 089's DataFilter (088's EscapeSequenceFilter): a filter the shell's output goes through before it is matched and reported
  internal interface Transform {
    // 089's DataFilter.Apply
    byte[] W(byte[] data);
  }

  // 089's PatternMatcher: a regular expression with the options 1 single line (before 2), 2 multi-line, 4 no case
  internal sealed class RegexPattern {
    private readonly Regex regex;

    public RegexPattern(string pattern, int options) {
      RegexOptions flags = RegexOptions.CultureInvariant;
      if ((options & 1) != 0) {
        flags |= RegexOptions.Singleline;
      } else if ((options & 2) != 0) {
        flags |= RegexOptions.Multiline;
      }
      if ((options & 4) != 0) {
        flags |= RegexOptions.IgnoreCase;
      }
      regex = new Regex(pattern, flags);
    }

    // 089's PatternMatcher.IsMatch
    public bool c(string text) { return regex.IsMatch(text); }
  }

  internal sealed partial class MemoryBuffer {
    // 089's ByteBuffer.EndsWith: whether data ends with suffix
    public static bool N(byte[] data, byte[] suffix) {
      return data.Length >= suffix.Length && data.AsSpan(data.Length - suffix.Length).SequenceEqual(suffix);
    }
  }

  internal static partial class ByteDefaults {
    // 089's EmptyBytes.LineEnd: the line ending of a command
    public static readonly string y = "\n";
  }

  internal static partial class StringUtil {
    // 089's StringHelper.IsNullOrEmpty
    internal static bool al(string text) { return string.IsNullOrEmpty(text); }
  }

  internal abstract partial class DataStream {
    // 089's FileReadStream.Read: a range read (the count, 0 or less at the end)
    public int mT(byte[] data, int offset, int count) { return ReadBlock(data, offset, count); }
  }
}
