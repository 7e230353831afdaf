/*
 * Decodes byte chunks into characters through a stateful System.Text.Decoder and forwards each
 * decoded batch to an ICharWriter. Write converts input in buffer-sized passes and keeps
 * unconsumed bytes in dec_rem_buf, which the next Write decodes first. The one char buffer is
 * reused on every pass, so the writer receives each batch before it is overwritten.
 */
using System;
using System.Text;

namespace SqlFunctions{
internal sealed class StreamDecoder
{
  public StreamDecoder(string encodingName, ICharWriter target) : this(4096, encodingName, (string) null, target){}

  public StreamDecoder(int bufferSize, string encodingName, string replacement, ICharWriter target)
  {
    writer = target;
    // Without a replacement string, invalid bytes throw instead of being substituted.
    decoder = string.IsNullOrEmpty(replacement) ? System.Text.Encoding.GetEncoding(StringUtil2.Qm(encodingName), (EncoderFallback) new EncoderExceptionFallback(), (DecoderFallback) new DecoderExceptionFallback()).GetDecoder() : System.Text.Encoding.GetEncoding(StringUtil2.Qm(encodingName), (EncoderFallback) new EncoderExceptionFallback(), (DecoderFallback) new DecoderReplacementFallback(replacement)).GetDecoder();
    buff = new char[bufferSize];
    // replacementChar stays zero unless this check passes, and zero turns off the substitution in
    // flush_buffer.
    if (StringUtil2.cF(encodingName, "utf-8") && !string.IsNullOrEmpty(replacement))
      replacementChar = replacement[0];
  }

  private ICharWriter writer;

  private System.Text.Decoder decoder;
  private byte[] dec_rem_buf;
  private char[] buff;
  private char replacementChar;

  public void Write(byte[] bytes, int pos, int len)
  {
    if (dec_rem_buf != null)
      flush();
    int count = len;
    bool completed = false;
    while (!completed && count > 0)
    {
      int bytesUsed;
      int charUsed;
      // Passing false keeps a multi-byte sequence that is split across Write calls pending in the
      // decoder. With a one-byte-per-char encoding, 10,000 bytes into 4096 chars take passes of
      // 4096, 4096 and 1808.
      decoder.Convert(bytes, pos, count, buff, 0, buff.Length, false, out bytesUsed, out charUsed, out completed);
      pos += bytesUsed;
      count -= bytesUsed;
      flush_buffer(charUsed);
    }
    if (count > 0)
    {
      dec_rem_buf = new byte[count];
      Array.Copy(bytes, pos, dec_rem_buf, 0, count);
    }
    else
    {
      dec_rem_buf = (byte[]) null;
    }
  }

  private bool HasReplacementChar()
  {
    return (int) replacementChar != 0;
  }

  private void flush()
  {
    bool completed = false;
    int bytesUsed;
    int charUsed;
    decoder.Convert(dec_rem_buf, 0, dec_rem_buf.Length, buff, 0, buff.Length, false, out bytesUsed, out charUsed, out completed);
    flush_buffer(charUsed);
  }

  private void flush_buffer(int len)
  {
    if (this.writer == null || len <= 0)
      return;
    for (int index = 0; HasReplacementChar() && index < len; ++index)
    {
      // 65533 is U+FFFD, the Unicode replacement character.
      if ((int) buff[index] == 65533)
        buff[index] = replacementChar;
    }
    this.writer.WriteChars(buff, 0, len);
  }
}
}
