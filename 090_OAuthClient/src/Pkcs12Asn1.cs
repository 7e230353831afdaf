using System;
using System.Collections.Generic;
using System.Numerics;

namespace OAuthClient
{
	// 088's Asn1Element: a DER tag-length-value; bqm its tag (after decoding the tag read), n its content, j decodes, N encodes.
	// A value made without a tag takes any tag (the attribute values, an algorithm's parameters).
	internal class EncryptionParameters
	{
		internal int bqm = 5;
		internal byte[] n = new byte[0];
		internal bool AnyTag;
		internal bool Optional;
		internal bool Present = true;

		public EncryptionParameters() { AnyTag = true; }

		public EncryptionParameters(int tag) { bqm = tag; }

		// 088's Asn1Element.Decode
		public void j(byte[] data) { Read(data, 0); }

		// one value at the offset; the offset after it
		internal int Read(byte[] data, int offset)
		{
			if (data == null || data.Length - offset < 2) throw new CryptoException(447, "No more data.");
			int tag = data[offset++];
			int length = data[offset++];
			if ((length & 128) != 0)
			{
				int count = length & 127;
				if (count > 4) throw new CryptoException(222, "Unsupported length.");
				for (length = 0; count > 0; count--) length = (length << 8) | data[offset++];
			}
			if (length < 0 || length > data.Length - offset) throw new CryptoException(447, "No more data.");
			if (!AnyTag && (tag & ~32) != (bqm & ~32)) throw new CryptoException(222, "ASN type mismatch. Expected: " + bqm + " Found: " + tag);
			bqm = tag;
			n = new byte[length];
			Array.Copy(data, offset, n, 0, length);
			Present = true;
			Parse();
			return offset + length;
		}

		// a structured value reads its fields from n
		protected virtual void Parse() { }

		// 088's Asn1Element.GetEncoded
		public virtual byte[] N() { return Tlv(bqm, Body()); }

		protected virtual byte[] Body() { return n; }

		internal static byte[] Tlv(int tag, byte[] body)
		{
			List<byte> output = new List<byte> { (byte)tag };
			if (body.Length < 128) output.Add((byte)body.Length);
			else
			{
				byte[] length = new BigInteger(body.Length).ToByteArray(true, true);
				output.Add((byte)(128 | length.Length));
				output.AddRange(length);
			}
			output.AddRange(body);
			return output.ToArray();
		}
	}

	// 088's Asn1Constructed: a SEQUENCE of fields read in order; an optional field is absent when its tag does not come next
	internal abstract class AsnSequence : EncryptionParameters
	{
		protected int end;

		protected AsnSequence() : base(48) { }

		protected abstract EncryptionParameters[] Fields();

		protected override void Parse()
		{
			end = 0;
			foreach (EncryptionParameters field in Fields())
			{
				if (field.Optional && (end >= n.Length || (!field.AnyTag && (n[end] & ~32) != (field.bqm & ~32))))
					field.Present = false;
				else
					end = field.Read(n, end);
			}
		}

		protected override byte[] Body()
		{
			List<byte> body = new List<byte>();
			foreach (EncryptionParameters field in Fields())
				if (field.Present) body.AddRange(field.N());
			return body.ToArray();
		}
	}

	// 088's Asn1Constructed children: a SEQUENCE OF or SET OF; R the values, B their count, E one of them
	internal class AsnList<T> : EncryptionParameters where T : EncryptionParameters, new()
	{
		internal DirEntryList R = new DirEntryList();

		public AsnList(int tag) : base(tag) { }

		public int B() { return R.Count; }

		public EncryptionParameters E(int index) { return (EncryptionParameters)R[index]; }

		protected override void Parse()
		{
			R.Clear();
			for (int offset = 0; offset < n.Length; )
			{
				T item = new T();
				offset = item.Read(n, offset);
				R.Add(item);
			}
		}

		protected override byte[] Body()
		{
			List<byte> body = new List<byte>();
			foreach (EncryptionParameters item in R) body.AddRange(item.N());
			return body.ToArray();
		}
	}

	// 088's explicit [0] holder (CertBundleBuilder.T, SafeBag.bagValue): t the value inside, of the type its owner's OID names
	internal sealed class AsnExplicit : EncryptionParameters
	{
		internal EncryptionParameters t;
		private readonly Func<EncryptionParameters> make;

		public AsnExplicit(Func<EncryptionParameters> make) : base(160) { this.make = make; }

		protected override void Parse()
		{
			t = make();
			t.Read(n, 0);
		}

		protected override byte[] Body() { return t.N(); }
	}

	// 088's ObjectIdentifier: y the dotted OID
	internal sealed class AsnOid : EncryptionParameters
	{
		internal string y = "";

		public AsnOid() : base(6) { }

		protected override void Parse()
		{
			List<string> parts = new List<string>();
			BigInteger value = 0;
			for (int i = 0; i < n.Length; i++)
			{
				value = (value << 7) | (n[i] & 127);
				if ((n[i] & 128) != 0) continue;
				if (parts.Count == 0)
				{
					int first = value < 80 ? (int)(value / 40) : 2;
					parts.Add(first.ToString());
					value -= first * 40;
				}
				parts.Add(value.ToString());
				value = 0;
			}
			y = string.Join(".", parts);
		}

		protected override byte[] Body()
		{
			string[] parts = y.Split('.');
			List<byte> body = new List<byte>();
			for (int i = 1; i < parts.Length; i++)
			{
				BigInteger value = BigInteger.Parse(parts[i]) + (i == 1 ? int.Parse(parts[0]) * 40 : 0);
				List<byte> digits = new List<byte> { (byte)(value & 127) };
				for (value >>= 7; value > 0; value >>= 7) digits.Insert(0, (byte)((value & 127) | 128));
				body.AddRange(digits);
			}
			return body.ToArray();
		}
	}

	// 088's Asn1Integer with IntegerValue: y the value as an int
	internal sealed class AsnInt : EncryptionParameters
	{
		internal int y;

		public AsnInt() : base(2) { }

		protected override void Parse() { y = (int)new BigInteger(n, false, true); }

		protected override byte[] Body() { return new BigInteger(y).ToByteArray(false, true); }
	}

	// 088's AlgorithmIdentifier: d the algorithm's OID, dqq its parameters (NULL unless read otherwise)
	internal sealed class AsnAlgorithm : AsnSequence
	{
		internal AsnOid d = new AsnOid();
		internal EncryptionParameters dqq = new EncryptionParameters { Optional = true };

		protected override EncryptionParameters[] Fields() { return new[] { d, dqq }; }
	}

	// 088's NullContent: a data content's OCTET STRING
	internal sealed class ssI : EncryptionParameters { public ssI() : base(4) { } }

	// 088's SecretBagValue: a certBag's certificate as an OCTET STRING
	internal sealed class shG : EncryptionParameters { public shG() : base(4) { } }

	// 088's ZeroInteger: an INTEGER's bytes
	internal sealed class sQL : EncryptionParameters { public sQL() : base(2) { } }

	// 088's CertBundleBuilder (ContentInfo): Y holds data (ssI), encryptedData (EncryptedData) or, for any other type, the value as read
	internal sealed partial class Inflater : AsnSequence
	{
		internal AsnOid Id = new AsnOid();
		internal AsnExplicit Y;

		public Inflater()
		{
			Y = new AsnExplicit(() => Id.y == "1.2.840.113549.1.7.1" ? new ssI() : Id.y == "1.2.840.113549.1.7.6" ? new EncryptedData() : new EncryptionParameters());
		}

		protected override EncryptionParameters[] Fields() { return new EncryptionParameters[] { Id, Y }; }
	}

	// 088's PfxPdu: u the authenticated safe (a ContentInfo), then the MAC data, which is not checked
	internal sealed class PfxPdu : AsnSequence
	{
		internal AsnInt Version = new AsnInt();
		internal Inflater u = new Inflater();
		internal EncryptionParameters Mac = new EncryptionParameters { Optional = true };

		protected override EncryptionParameters[] Fields() { return new EncryptionParameters[] { Version, u, Mac }; }
	}

	// 088's ContentInfoList: the authenticated safe's ContentInfos
	internal sealed class ContentInfoList : AsnList<Inflater> { public ContentInfoList() : base(48) { } }

	// 088's SafeContentsList: the SafeBags
	internal sealed class SafeContentsList : AsnList<SafeBag> { public SafeContentsList() : base(48) { } }

	// 088's VersionedSequence (EncryptedData): w the encrypted content info
	internal sealed class EncryptedData : AsnSequence
	{
		internal AsnInt Version = new AsnInt();
		internal EncryptedContent w = new EncryptedContent();

		protected override EncryptionParameters[] Fields() { return new EncryptionParameters[] { Version, w }; }
	}

	// 088's VersionedSequence.Payload (EncryptedContentInfo): q the encryption algorithm, w the [0] encrypted content
	internal sealed class EncryptedContent : AsnSequence
	{
		internal AsnOid Type = new AsnOid();
		internal AsnAlgorithm q = new AsnAlgorithm();
		internal EncryptionParameters w = new EncryptionParameters(128) { Optional = true };

		protected override EncryptionParameters[] Fields() { return new EncryptionParameters[] { Type, q, w }; }
	}

	// 088's SafeBag: H holds keyBag (PlainKeyBag), pkcs8ShroudedKeyBag (ShroudedKeyBag), certBag (CertBag) or another bag as read; dql its attributes
	internal sealed class SafeBag : AsnSequence
	{
		internal AsnOid Id = new AsnOid();
		internal AsnExplicit H;
		internal AsnList<BagAttribute> dql = new AsnList<BagAttribute>(49) { Optional = true };

		public SafeBag()
		{
			H = new AsnExplicit(() => Id.y == "1.2.840.113549.1.12.10.1.1" ? new PlainKeyBag() : Id.y == "1.2.840.113549.1.12.10.1.2" ? new ShroudedKeyBag() : Id.y == "1.2.840.113549.1.12.10.1.3" ? new CertBag() : new EncryptionParameters());
		}

		protected override EncryptionParameters[] Fields() { return new EncryptionParameters[] { Id, H, dql }; }
	}

	// 088's SecretBag (CertBag): H the certificate type, dqn its [0] value (shG)
	internal sealed class CertBag : AsnSequence
	{
		internal AsnOid H = new AsnOid();
		internal AsnExplicit dqn = new AsnExplicit(() => new shG());

		protected override EncryptionParameters[] Fields() { return new EncryptionParameters[] { H, dqn }; }
	}

	// 088's ShroudedKeyBag (EncryptedPrivateKeyInfo): Q the encryption algorithm, S the encrypted key
	internal partial class ShroudedKeyBag : AsnSequence
	{
		internal AsnAlgorithm Q = new AsnAlgorithm();
		internal EncryptionParameters S = new EncryptionParameters(4);

		protected override EncryptionParameters[] Fields() { return new EncryptionParameters[] { Q, S }; }
	}

	// 088's KeyBag: a plain PrivateKeyInfo
	internal partial class PlainKeyBag : PrivateKeyInfo { }

	// 088's BagAttribute: H its type, d its SET of values
	internal sealed class BagAttribute : AsnSequence
	{
		internal AsnOid H = new AsnOid();
		internal AsnList<EncryptionParameters> d = new AsnList<EncryptionParameters>(49);

		protected override EncryptionParameters[] Fields() { return new EncryptionParameters[] { H, d }; }
	}

	// 088's PrivateKeyInfo (pkcs-12PbeParams): H the salt, O the iteration count
	internal sealed class Pkcs12PbeParams : AsnSequence
	{
		internal EncryptionParameters H = new EncryptionParameters(4);
		internal AsnInt O = new AsnInt();

		protected override EncryptionParameters[] Fields() { return new EncryptionParameters[] { H, O }; }
	}

	// 088's SignedPayload (PKCS#8 PrivateKeyInfo / OneAsymmetricKey): F the version, H the key algorithm, drg the key, then
	// the [0] attributes and dri, the bytes after them (the [1] public key)
	internal class PrivateKeyInfo : AsnSequence
	{
		internal AsnInt F = new AsnInt();
		internal AsnAlgorithm H = new AsnAlgorithm();
		internal EncryptionParameters drg = new EncryptionParameters(4);
		internal EncryptionParameters Attributes = new EncryptionParameters(160) { Optional = true, Present = false };
		internal byte[] dri;

		protected override EncryptionParameters[] Fields() { return new EncryptionParameters[] { F, H, drg, Attributes }; }

		protected override void Parse()
		{
			base.Parse();
			dri = StringUtil.P(n, end, n.Length - end);
		}

		protected override byte[] Body()
		{
			byte[] fields = base.Body();
			byte[] rest = dri ?? new byte[0];
			byte[] body = new byte[fields.Length + rest.Length];
			fields.CopyTo(body, 0);
			rest.CopyTo(body, fields.Length);
			return body;
		}
	}

	// 088's RsaPrivateKey (PKCS#1): the modulus (drj), exponents (y public, g private), primes (S, f), CRT exponents (O, e) and coefficient (i)
	internal sealed class RsaPrivateKey : AsnSequence
	{
		internal AsnInt Version = new AsnInt();
		internal sQL drj = new sQL(), y = new sQL(), g = new sQL(), S = new sQL(), f = new sQL(), O = new sQL(), e = new sQL(), i = new sQL();

		protected override EncryptionParameters[] Fields() { return new EncryptionParameters[] { Version, drj, y, g, S, f, O, e, i }; }
	}

	// 088's IntegerTriple (Dss-Parms): H p, y q, g g
	internal sealed class DssParms : AsnSequence
	{
		internal sQL H = new sQL(), y = new sQL(), g = new sQL();

		protected override EncryptionParameters[] Fields() { return new EncryptionParameters[] { H, y, g }; }
	}
}
