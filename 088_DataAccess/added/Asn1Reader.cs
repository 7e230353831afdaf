using System;
using System.IO;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// An encoded ASN.1 (DER) node: its bytes (Y) and the offset where its content starts (V).
	/// </summary>
	internal sealed class SignedCms
	{
		public byte[] Y;
		public int V;

		public SignedCms(byte[] encoded, int contentOffset)
		{
			Y = encoded;
			V = contentOffset;
		}

		public byte[] Encoded { get { return Y; } }
		public int ContentOffset { get { return V; } }
	}

	/// <summary>
	/// Builds DER-encoded ASN.1: each call appends one tag-length-value to the buffer; k() wraps what was written so
	/// far into one constructed value, and pF() gives the encoded node.
	/// </summary>
	internal sealed partial class Asn1Reader
	{
		private MemoryStream buffer = new MemoryStream();
		private int contentOffset;

		public Asn1Reader()
		{
		}

		/// <summary>A primitive value: the tag, the length and the content bytes.</summary>
		public void S(byte[] content, int tag)
		{
			if (content == null)
			{
				content = new byte[0];
			}
			WriteHeader(tag, content.Length);
			buffer.Write(content, 0, content.Length);
		}

		/// <summary>An INTEGER from its big-endian two's-complement bytes.</summary>
		public void l(byte[] value, int tag)
		{
			S(value, tag);
		}

		/// <summary>A BIT STRING whose content already holds its unused-bits byte.</summary>
		public void vv(byte[] value, int tag)
		{
			S(value, tag);
		}

		/// <summary>An INTEGER in its shortest two's-complement form.</summary>
		public void b(int value, int tag)
		{
			byte[] bytes = BitConverter.GetBytes(value);
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(bytes);
			}
			int start = 0;
			while (start < 3 && ((bytes[start] == 0 && (bytes[start + 1] & 0x80) == 0) || (bytes[start] == 0xFF && (bytes[start + 1] & 0x80) != 0)))
			{
				start++;
			}
			byte[] content = new byte[4 - start];
			Array.Copy(bytes, start, content, 0, content.Length);
			S(content, tag);
		}

		/// <summary>A NULL: the tag and a zero length.</summary>
		public void GW(int tag)
		{
			WriteHeader(tag, 0);
		}

		/// <summary>An OBJECT IDENTIFIER from its dotted form ("1.2.840.113549").</summary>
		public void D(string oid, int tag)
		{
			string[] parts = oid.Split('.');
			MemoryStream content = new MemoryStream();
			long first = long.Parse(parts[0]) * 40 + (parts.Length > 1 ? long.Parse(parts[1]) : 0);
			WriteBase128(content, first);
			for (int i = 2; i < parts.Length; i++)
			{
				WriteBase128(content, long.Parse(parts[i]));
			}
			S(content.ToArray(), tag);
		}

		/// <summary>Wraps everything written so far into one constructed value with the given tag.</summary>
		public void k(int tag)
		{
			byte[] content = buffer.ToArray();
			buffer = new MemoryStream();
			WriteHeader(tag, content.Length);
			contentOffset = (int)buffer.Length;
			buffer.Write(content, 0, content.Length);
		}

		/// <summary>Wraps everything written so far into one SEQUENCE.</summary>
		public void pK()
		{
			k(0x30);
		}

		/// <summary>Appends bytes that are already DER-encoded.</summary>
		public void z(byte[] encoded)
		{
			buffer.Write(encoded, 0, encoded.Length);
		}

		/// <summary>Appends an already encoded node.</summary>
		public void T(SignedCms node)
		{
			buffer.Write(node.Y, 0, node.Y.Length);
		}

		/// <summary>The encoded bytes written so far.</summary>
		public SignedCms pF()
		{
			return new SignedCms(buffer.ToArray(), contentOffset);
		}

		private void WriteHeader(int tag, int length)
		{
			buffer.WriteByte((byte)tag);
			if (length < 0x80)
			{
				buffer.WriteByte((byte)length);
				return;
			}
			int count = 0;
			for (int l = length; l > 0; l >>= 8)
			{
				count++;
			}
			buffer.WriteByte((byte)(0x80 | count));
			for (int i = count - 1; i >= 0; i--)
			{
				buffer.WriteByte((byte)(length >> (8 * i)));
			}
		}

		private static void WriteBase128(MemoryStream output, long value)
		{
			int groups = 1;
			for (long v = value >> 7; v > 0; v >>= 7)
			{
				groups++;
			}
			for (int i = groups - 1; i >= 0; i--)
			{
				int b = (int)((value >> (7 * i)) & 0x7F);
				output.WriteByte((byte)(i > 0 ? b | 0x80 : b));
			}
		}
	}
}

namespace DataAccess
{
	/// <summary>
	/// An explicitly tagged ASN.1 value ([n] { inner }): the tag given at creation, and the inner element A.
	/// </summary>
	internal sealed class Asn1ExplicitTag : Asn1Element
	{
		internal Asn1Element A;

		public Asn1ExplicitTag(int tag)
		{
			ExpectedTag = tag;
		}

		public override void Encode(Asn1Reader writer)
		{
			Asn1Reader content = new Asn1Reader();
			if (A != null)
			{
				A.Encode(content);
			}
			content.k(ExpectedTag);
			writer.T(content.pF());
		}

		/// <summary>
		/// Decodes the explicit tag's header, then the inner element given (which becomes A). Like DecodeFrom, it
		/// returns the offset reached and may be called again with more data until Complete.
		/// </summary>
		public int b(byte[] data, int offset, Asn1Element inner)
		{
			if (!HeaderParsed)
			{
				A = inner;
				offset = ReadHeader(data, offset);
				if (!HeaderParsed)
				{
					return offset;
				}
				if (ValidateTag)
				{
					CheckTag();
				}
			}
			offset = A.DecodeFrom(data, offset);
			if (A.Complete)
			{
				Complete = true;
				offset = DecodeEndOfContents(data, offset);
			}
			return offset;
		}
	}
}

namespace DataAccess
{
	/// <summary>
	/// The mask generation algorithm of RSA OAEP and PSS (RFC 8017): SEQUENCE { algorithm OID, hash algorithm Y };
	/// MGF1 with SHA-1 by default.
	/// </summary>
	internal sealed class MaskGenAlgorithm : Asn1Element
	{
		internal Asn1ObjectIdentifier algorithmOid = new Asn1ObjectIdentifier();
		internal AlgorithmIdentifier Y = new AlgorithmIdentifier();

		public MaskGenAlgorithm()
		{
			ExpectedTag = 48;
			algorithmOid.OidValue = "1.2.840.113549.1.1.8";
			Y.algorithmOid.OidValue = "1.3.14.3.2.26";
		}

		public override void Encode(Asn1Reader output)
		{
			Asn1Reader content = new Asn1Reader();
			algorithmOid.Encode(content);
			Y.Encode(content);
			content.k(ExpectedTag);
			output.T(content.pF());
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = algorithmOid.DecodeFrom(data, offset);
			if (!algorithmOid.Complete)
			{
				return offset;
			}
			offset = Y.DecodeFrom(data, offset);
			if (!Y.Complete)
			{
				return offset;
			}
			return DecodeEndOfContents(data, offset);
		}
	}

	/// <summary>
	/// The parameters of RSASSA-PSS (RFC 8017): SEQUENCE { [0] hash algorithm, [1] mask generation algorithm,
	/// [2] salt length, [3] trailer field }, each optional, with SHA-1, MGF1-SHA-1, 20 and 1 by default.
	/// </summary>
	internal sealed class RsaPssParameters : Asn1Element
	{
		internal AlgorithmIdentifier hashAlgorithm = new AlgorithmIdentifier();
		internal MaskGenAlgorithm maskGenAlgorithm = new MaskGenAlgorithm();
		internal int saltLength = 20;
		internal int trailerField = 1;

		public RsaPssParameters()
		{
			ExpectedTag = 48;
			hashAlgorithm.algorithmOid.OidValue = "1.3.14.3.2.26";
		}

		public override void Encode(Asn1Reader output)
		{
			Asn1Reader content = new Asn1Reader();
			if (!hashAlgorithm.algorithmOid.OidValue.Equals("1.3.14.3.2.26"))
			{
				Asn1Reader tagged = new Asn1Reader();
				hashAlgorithm.Encode(tagged);
				tagged.k(160);
				content.T(tagged.pF());
			}
			if (!maskGenAlgorithm.Y.algorithmOid.OidValue.Equals("1.3.14.3.2.26"))
			{
				Asn1Reader tagged = new Asn1Reader();
				maskGenAlgorithm.Encode(tagged);
				tagged.k(161);
				content.T(tagged.pF());
			}
			if (saltLength != 20)
			{
				Asn1Reader tagged = new Asn1Reader();
				tagged.b(saltLength, 2);
				tagged.k(162);
				content.T(tagged.pF());
			}
			if (trailerField != 1)
			{
				Asn1Reader tagged = new Asn1Reader();
				tagged.b(trailerField, 2);
				tagged.k(163);
				content.T(tagged.pF());
			}
			content.k(ExpectedTag);
			output.T(content.pF());
		}

		/// <summary>Each field is present only when its context tag (160 to 163) comes next.</summary>
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			if (offset < data.Length && ReadByte(data, offset) == 160)
			{
				hashAlgorithm = new AlgorithmIdentifier();
				hashAlgorithm.Decode(ReadTagged(data, ref offset, 160));
			}
			if (offset < data.Length && ReadByte(data, offset) == 161)
			{
				maskGenAlgorithm = new MaskGenAlgorithm();
				maskGenAlgorithm.Decode(ReadTagged(data, ref offset, 161));
			}
			if (offset < data.Length && ReadByte(data, offset) == 162)
			{
				Asn1Integer value = new Asn1Integer();
				value.Decode(ReadTagged(data, ref offset, 162));
				saltLength = value.IntegerValue;
			}
			if (offset < data.Length && ReadByte(data, offset) == 163)
			{
				Asn1Integer value = new Asn1Integer();
				value.Decode(ReadTagged(data, ref offset, 163));
				trailerField = value.IntegerValue;
			}
			return DecodeEndOfContents(data, offset);
		}

		private static byte[] ReadTagged(byte[] data, ref int offset, int tag)
		{
			Asn1Element element = new Asn1Element();
			element.SetExpectedTag(tag);
			offset = element.DecodeFrom(data, offset);
			return element.Content;
		}
	}
}
