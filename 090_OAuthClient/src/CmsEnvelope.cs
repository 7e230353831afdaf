using System;
using System.Collections.Generic;

namespace OAuthClient
{
  // 088's CertBundleBuilder made with a ContentSink (DecodingWriter's and CmsDecryptor's ContentInfo): read as the bytes
  // come, BER's indefinite lengths too. EnvelopedData and AuthEnvelopedData are set in Y.t once all before their encrypted
  // content is read; that content, a compressedData's or a data's, goes to the sink piece by piece.
  internal sealed partial class Inflater
  {
    private readonly StreamProcessorBase sink;
    private byte[] buffer = new byte[0];
    private int count, pos;
    private long start;
    private IEnumerator<bool> steps;

    // 088's CertBundleBuilder.Complete: the whole ContentInfo read
    internal bool m;

    // 088's CertBundleBuilder(ContentSink)
    public Inflater(StreamProcessorBase sink) : this() { this.sink = sink; }

    // 088's CertBundleBuilder.DecodeFrom: the bytes from the offset read on; it keeps what a value still lacks, so all are taken
    public int bd(byte[] data, int offset)
    {
      int length = data.Length - offset;
      if (count + length > buffer.Length) Array.Resize(ref buffer, Math.Max(buffer.Length * 2, count + length));
      Array.Copy(data, offset, buffer, count, length);
      count += length;
      steps ??= Steps();
      if (!m) steps.MoveNext();
      Array.Copy(buffer, pos, buffer, 0, count - pos);
      start += pos;
      count -= pos;
      pos = 0;
      return length;
    }

    private IEnumerator<bool> Steps()
    {
      int[] h;
      byte[] whole;
      while ((h = Head()) == null) yield return false;
      long info = Enter(h);
      while ((whole = Whole()) == null) yield return false;
      Id.Read(whole, 0);
      while ((h = Head()) == null) yield return false;
      long content = Enter(h);
      IEnumerable<bool> inner;
      switch (Id.y)
      {
        case "1.2.840.113549.1.7.3": inner = Envelope(new EnvelopedData()); break;
        case "1.2.840.113549.1.9.16.1.23": inner = Envelope(new EnvelopedContent()); break;
        case "1.2.840.113549.1.9.16.1.9": inner = Compressed(); break;
        case "1.2.840.113549.1.7.1": inner = Stream(); break;
        default: inner = Skip(); break;
      }
      foreach (bool more in inner) yield return more;
      while (!Close(content)) yield return false;
      while (!Close(info)) yield return false;
      m = true;
    }

    // EnvelopedData (RFC 5652 6.1) or AuthEnvelopedData (RFC 5083): version, originatorInfo (skipped), recipientInfos, the
    // encrypted content info, then the authenticated attributes and MAC of the latter, the attributes not used
    private IEnumerable<bool> Envelope(EnvelopedData envelope)
    {
      int[] h;
      byte[] whole;
      int next;
      while ((h = Head()) == null) yield return false;
      long end = Enter(h);
      while ((whole = Whole()) == null) yield return false;
      envelope.Version.Read(whole, 0);
      while ((next = Next(end)) == -2) yield return false;
      if (next == 0xA0) while (Whole() == null) yield return false;
      while ((whole = Whole()) == null) yield return false;
      envelope.Y.Read(whole, 0);
      while ((h = Head()) == null) yield return false;
      long contentEnd = Enter(h);
      while ((whole = Whole()) == null) yield return false;
      envelope.X.c.Read(whole, 0);
      while ((whole = Whole()) == null) yield return false;
      envelope.X.q.Read(whole, 0);
      envelope.X.Settle();
      Y.t = envelope;
      while ((next = Next(contentEnd)) == -2) yield return false;
      if (next != -1) foreach (bool more in Stream()) yield return more;
      while (!Close(contentEnd)) yield return false;
      if (envelope is EnvelopedContent authenticated)
      {
        while ((next = Next(end)) == -2) yield return false;
        if (next == 0xA1)
        {
          while ((h = Head()) == null) yield return false;
          while ((whole = WholeRaw()) == null) yield return false;
          authenticated.w.H = whole.AsSpan(0, h[2]).ToArray();
          authenticated.w.n = whole.AsSpan(h[2], whole.Length - h[2] - (h[1] < 0 ? 2 : 0)).ToArray();
        }
        while ((whole = Whole()) == null) yield return false;
        authenticated.h.Read(whole, 0);
      }
      while (!Close(end)) yield return false;
    }

    // CompressedData (RFC 3274): version, compression algorithm, the encapsulated content info whose [0] OCTET STRING goes to the sink
    private IEnumerable<bool> Compressed()
    {
      int[] h;
      int next;
      while ((h = Head()) == null) yield return false;
      long end = Enter(h);
      while (WholeRaw() == null) yield return false;
      while (WholeRaw() == null) yield return false;
      while ((h = Head()) == null) yield return false;
      long encapsulated = Enter(h);
      while (WholeRaw() == null) yield return false;
      while ((next = Next(encapsulated)) == -2) yield return false;
      if (next == 0xA0)
      {
        while ((h = Head()) == null) yield return false;
        long explicitEnd = Enter(h);
        foreach (bool more in Stream()) yield return more;
        while (!Close(explicitEnd)) yield return false;
      }
      while (!Close(encapsulated)) yield return false;
      while (!Close(end)) yield return false;
    }

    // any other content, read whole into Y.t
    private IEnumerable<bool> Skip()
    {
      byte[] whole;
      while ((whole = Whole()) == null) yield return false;
      Y.t = new EncryptionParameters();
      Y.t.Read(whole, 0);
    }

    // an OCTET STRING's bytes (primitive, or constructed of pieces) handed to the sink as they come
    private IEnumerable<bool> Stream()
    {
      int[] h;
      while ((h = Head()) == null) yield return false;
      long end = Enter(h);
      if ((h[0] & 0x20) == 0)
      {
        for (long left = h[1]; left > 0; )
        {
          if (pos == count)
          {
            yield return false;
            continue;
          }
          int piece = (int)Math.Min(left, count - pos);
          sink?.Write(buffer, pos, piece);
          pos += piece;
          left -= piece;
        }
        yield break;
      }
      while (true)
      {
        int next;
        while ((next = Next(end)) == -2) yield return false;
        if (next == -1) break;
        foreach (bool more in Stream()) yield return more;
      }
      while (!Close(end)) yield return false;
    }

    // the tag, length (-1 indefinite) and header size of the value at the read position; null until they have come
    private int[] Head()
    {
      if (count - pos < 2) return null;
      int length = buffer[pos + 1], size = 2;
      if (length == 0x80) length = -1;
      else if ((length & 0x80) != 0)
      {
        int digits = length & 0x7F;
        if (count - pos < 2 + digits) return null;
        length = 0;
        for (int k = 0; k < digits; k++) length = (length << 8) | buffer[pos + 2 + k];
        size += digits;
      }
      return new[] { (int)buffer[pos], length, size };
    }

    // past a header: where its value ends (-1 when it ends with end-of-contents)
    private long Enter(int[] head)
    {
      pos += head[2];
      return head[1] < 0 ? -1 : start + pos + head[1];
    }

    // the next value's tag inside a value ending at end: -1 at its end, -2 until the bytes to tell have come
    private int Next(long end)
    {
      if (end >= 0) return start + pos >= end ? -1 : (pos < count ? buffer[pos] : -2);
      if (count - pos < 2) return -2;
      return buffer[pos] == 0 && buffer[pos + 1] == 0 ? -1 : buffer[pos];
    }

    // a value's end read: its end-of-contents, or what is left of a definite one skipped; false until the bytes have come
    private bool Close(long end)
    {
      if (end >= 0)
      {
        if (start + count < end) return false;
        pos = Math.Max(pos, (int)(end - start));
        return true;
      }
      if (count - pos < 2) return false;
      if (buffer[pos] != 0 || buffer[pos + 1] != 0) throw new CryptoException(222, "ASN end of contents expected.");
      pos += 2;
      return true;
    }

    // the next whole value as read, or null (nothing taken) until all of it has come
    private byte[] WholeRaw()
    {
      int end = WholeEnd(pos);
      if (end < 0) return null;
      byte[] value = buffer.AsSpan(pos, end - pos).ToArray();
      pos = end;
      return value;
    }

    // the next whole value with definite lengths (as EncryptionParameters reads them)
    private byte[] Whole()
    {
      byte[] raw = WholeRaw();
      if (raw == null) return null;
      int at = 0;
      return Definite(raw, ref at);
    }

    private int WholeEnd(int at)
    {
      if (count - at < 2) return -1;
      int length = buffer[at + 1];
      at += 2;
      if (length == 0x80)
      {
        while (true)
        {
          if (count - at < 2) return -1;
          if (buffer[at] == 0 && buffer[at + 1] == 0) return at + 2;
          if ((at = WholeEnd(at)) < 0) return -1;
        }
      }
      if ((length & 0x80) != 0)
      {
        int digits = length & 0x7F;
        if (count - at < digits) return -1;
        length = 0;
        while (digits-- > 0) length = (length << 8) | buffer[at++];
      }
      return count - at < length ? -1 : at + length;
    }

    private static byte[] Definite(byte[] data, ref int at)
    {
      int tag = data[at++];
      int length = data[at++];
      List<byte> body = new List<byte>();
      if (length == 0x80)
      {
        while (data[at] != 0 || data[at + 1] != 0) body.AddRange(Definite(data, ref at));
        at += 2;
        return Tlv(tag, body.ToArray());
      }
      if ((length & 0x80) != 0)
      {
        int digits = length & 0x7F;
        length = 0;
        while (digits-- > 0) length = (length << 8) | data[at++];
      }
      if ((tag & 0x20) == 0)
      {
        at += length;
        return Tlv(tag, data.AsSpan(at - length, length).ToArray());
      }
      for (int end = at + length; at < end; ) body.AddRange(Definite(data, ref at));
      return Tlv(tag, body.ToArray());
    }
  }

  // 088's EnvelopedDataStructure: version, the recipient infos Y (B the count, E one), the encrypted content info X
  internal class EnvelopedData : EncryptionParameters
  {
    internal AsnInt Version = new AsnInt();
    internal AsnList<RecipientInfo> Y = new AsnList<RecipientInfo>(49);
    internal EnvelopedContentInfo X = new EnvelopedContentInfo();

    public EnvelopedData() : base(48) { }
  }

  // 088's AuthenticatedEnvelope (AuthEnvelopedData): w the [1] authenticated attributes (H their header as read, n their
  // content; CmsDecryptor authenticates them as the GCM associated data), h the MAC (the GCM tag)
  internal sealed class EnvelopedContent : EnvelopedData
  {
    internal AuthAttributes w = new AuthAttributes();
    internal EncryptionParameters h = new EncryptionParameters(4);
  }

  // 088's AuthAttributes: H null when there are none
  internal sealed class AuthAttributes
  {
    internal byte[] H;
    internal byte[] n = new byte[0];
  }

  // 088's loq (EncryptedContentInfo): the content type c, the content-encryption algorithm q (AES-GCM's parameters read into AesParams)
  internal sealed class EnvelopedContentInfo
  {
    internal AsnOid c = new AsnOid();
    internal AsnAlgorithm q = new AsnAlgorithm();

    internal void Settle()
    {
      if (q.d.y == "2.16.840.1.101.3.4.1.6" || q.d.y == "2.16.840.1.101.3.4.1.26" || q.d.y == "2.16.840.1.101.3.4.1.46")
      {
        AesParams parameters = new AesParams();
        parameters.j(q.dqq.N());
        q.dqq = parameters;
      }
    }
  }

  // 088's KeyTransRecipientInfo: version q, the recipient as issuer and serial w or as subject key identifier c, the key
  // encryption algorithm dqr (RSAES-OAEP's parameters read into RsaOaepParams), the encrypted key dqs
  internal sealed class RecipientInfo : AsnSequence
  {
    internal AsnInt q = new AsnInt();
    internal RecipientIdentifier w = new RecipientIdentifier { Optional = true };
    internal EncryptionParameters c = new EncryptionParameters(0x80) { Optional = true };
    internal AsnAlgorithm dqr = new AsnAlgorithm();
    internal EncryptionParameters dqs = new EncryptionParameters(4);

    protected override EncryptionParameters[] Fields() { return new EncryptionParameters[] { q, w, c, dqr, dqs }; }

    protected override void Parse()
    {
      base.Parse();
      if (dqr.d.y == "1.2.840.113549.1.1.7")
      {
        RsaOaepParams parameters = new RsaOaepParams();
        if (dqr.dqq.Present && dqr.dqq.n.Length > 0) parameters.j(dqr.dqq.N());
        dqr.dqq = parameters;
      }
    }
  }

  // 088's EncryptedContentSequence (IssuerAndSerialNumber): the issuer V, the serial number d
  internal sealed class RecipientIdentifier : AsnSequence
  {
    internal AsnName V = new AsnName();
    internal EncryptionParameters d = new EncryptionParameters(2);

    protected override EncryptionParameters[] Fields() { return new EncryptionParameters[] { V, d }; }
  }

  // 088's Name: d its encoding
  internal sealed class AsnName : EncryptionParameters
  {
    public AsnName() : base(48) { }

    internal byte[] d { get { return N(); } }
  }

  // 088's PrivateKeyAlgorithm (RSAES-OAEP-params, RFC 4055): the [0] hash y, the [1] mask generation d (its hash e), the [2]
  // label source r (the label dqq.n); null when absent
  internal sealed class RsaOaepParams : EncryptionParameters
  {
    internal AsnAlgorithm y;
    internal OaepMaskGeneration d;
    internal AsnAlgorithm r;

    public RsaOaepParams() : base(48) { }

    protected override void Parse()
    {
      for (int at = 0; at < n.Length; )
      {
        EncryptionParameters tagged = new EncryptionParameters();
        at = tagged.Read(n, at);
        if (tagged.bqm == 0xA0) (y = new AsnAlgorithm()).Read(tagged.n, 0);
        else if (tagged.bqm == 0xA1) (d = new OaepMaskGeneration()).Read(tagged.n, 0);
        else if (tagged.bqm == 0xA2) (r = new AsnAlgorithm()).Read(tagged.n, 0);
      }
    }
  }

  // the mask generation algorithm (MGF1) and its hash e
  internal sealed class OaepMaskGeneration : AsnSequence
  {
    internal AsnOid d = new AsnOid();
    internal AsnAlgorithm e = new AsnAlgorithm();

    protected override EncryptionParameters[] Fields() { return new EncryptionParameters[] { d, e }; }
  }

  // 088's GCMParameters: the nonce d, the tag length
  internal sealed class AesParams : AsnSequence
  {
    internal EncryptionParameters d = new EncryptionParameters(4);
    internal AsnInt TagLength = new AsnInt { Optional = true };

    protected override EncryptionParameters[] Fields() { return new EncryptionParameters[] { d, TagLength }; }
  }

  // 088's Rc2Params: the version that tells the effective key size, the IV dqp
  internal sealed class RC2Params : AsnSequence
  {
    internal AsnInt Version = new AsnInt();
    internal EncryptionParameters dqp = new EncryptionParameters(4);

    protected override EncryptionParameters[] Fields() { return new EncryptionParameters[] { Version, dqp }; }

    // 088's Rc2Params.GetKeySize: the key size the version tells; other versions throw
    public int S()
    {
      switch (Version.y)
      {
        case 160: return 40;
        case 120: return 64;
        case 58: return 128;
        default: throw new CryptoException(223, "Unsupported key size for RC2.");
      }
    }
  }
}
