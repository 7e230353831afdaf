/*
 * Defines the outer structure of a PKCS#12 container and its lists. PfxPdu is a SEQUENCE of
 * version, authSafe and optional macData. AuthSafeSequence holds a MacDigestInfo, an octet string
 * and an optional trailing integer. ContentInfoList and SafeContentsList are SEQUENCE OF lists of
 * CertBundleBuilder and SafeBag. Each optional part is detected by peeking at the next byte's tag
 * once per element, and a checked flag keeps that decision across calls that resume a partial
 * decode.
 */
using System;

namespace DataAccess
{
	internal sealed class PfxPdu : Asn1Element
	{
		private bool macDataChecked;
		internal PfxVersion version = new PfxVersion();
		internal CertBundleBuilder authSafe = new CertBundleBuilder();
		internal AuthSafeSequence macData = new AuthSafeSequence();
		public PfxPdu()
		{
			ExpectedTag = 48;
		}
		public override void Encode(Asn1Reader output)
		{
			Asn1Reader content = new Asn1Reader();
			this.version.Encode(content);
			this.authSafe.Encode(content);
			// Whether macData is written depends on its enabled flag, which decoding sets only
			// when a SEQUENCE follows authSafe.
			if (this.macData.IsEnabled())
			{
				this.macData.Encode(content);
			}
			content.k(ExpectedTag);
			output.T(content.pF());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.version.DecodeFrom(data, offset);
			if (!this.version.Complete)
			{
				return offset;
			}
			offset = this.authSafe.DecodeFrom(data, offset);
			if (!this.authSafe.Complete)
			{
				return offset;
			}
			// With no byte left after authSafe, the call returns before deciding, so the check
			// runs on a later call once more input is available.
			if (!this.macDataChecked)
			{
				if (offset >= data.Length)
				{
					return offset;
				}
				this.DetectMacData(data, offset);
			}
			if (this.macData.IsEnabled())
			{
				offset = this.macData.DecodeFrom(data, offset);
			}
			offset = DecodeEndOfContents(data, offset);
			return offset;
		}
		/// <summary>
		/// Enables macData only when the next byte is 48, the SEQUENCE tag; otherwise its enabled
		/// state is left as it was.
		/// </summary>
		private void DetectMacData(byte[] data, int offset)
		{
			if (ReadByte(data, offset) == 48)
			{
				this.macData.SetEnabled(true);
			}
			this.macDataChecked = true;
		}
	}
	internal sealed class AuthSafeSequence : Asn1Element
	{
		private bool contentChecked;
		/// <summary>
		/// Fields are encoded and decoded in the same order: the digest info, the octet string,
		/// then the optional integer.
		/// </summary>
		internal MacDigestInfo contentType = new MacDigestInfo();
		internal Asn1OctetString contentOid = new Asn1OctetString();
		internal Asn1Integer content = new Asn1Integer();
		public AuthSafeSequence()
		{
			ExpectedTag = 48;
		}
		public override void Encode(Asn1Reader output)
		{
			Asn1Reader encoded = new Asn1Reader();
			this.contentType.Encode(encoded);
			this.contentOid.Encode(encoded);
			if (this.content.IsEnabled())
			{
				this.content.Encode(encoded);
			}
			encoded.k(ExpectedTag);
			output.T(encoded.pF());
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.contentType.DecodeFrom(data, offset);
			if (!this.contentType.Complete)
			{
				return offset;
			}
			offset = this.contentOid.DecodeFrom(data, offset);
			if (!this.contentOid.Complete)
			{
				return offset;
			}
			if (!this.contentChecked)
			{
				if (offset >= data.Length)
				{
					return offset;
				}
				this.DetectContent(data, offset);
			}
			if (this.content.IsEnabled())
			{
				offset = this.content.DecodeFrom(data, offset);
			}
			offset = DecodeEndOfContents(data, offset);
			return offset;
		}
		/// <summary>
		/// The integer is enabled when the next byte is 2, the INTEGER tag, and disabled otherwise.
		/// </summary>
		private void DetectContent(byte[] data, int offset)
		{
			this.content.SetEnabled(ReadByte(data, offset) == 2);
			this.contentChecked = true;
		}
	}
	/// <summary>
	/// A SEQUENCE (tag 48) of CertBundleBuilder children; encoding rejects any other child type
	/// with code 222.
	/// </summary>
	internal sealed class ContentInfoList : Asn1Constructed
	{
		public ContentInfoList()
		{
			ExpectedTag = 48;
		}
		public override void Encode(Asn1Reader output)
		{
			Asn1Reader content = new Asn1Reader();
			for (int i = 0; i < this.Children.Count; i++)
			{
				if (!(Children[i] is CertBundleBuilder))
				{
					throw new EdiException(222, "Type validation error in ContentInfos.");
				}
				((CertBundleBuilder)this.Children[i]).Encode(content);
			}
			content.k(ExpectedTag);
			output.T(content.pF());
		}
		protected internal override Asn1Element CreateChild()
		{
			return new CertBundleBuilder();
		}
	}
	/// <summary>
	/// A SEQUENCE (tag 48) of SafeBag children; encoding rejects any other child type with code
	/// 222.
	/// </summary>
	internal sealed class SafeContentsList : Asn1Constructed
	{
		public SafeContentsList()
		{
			ExpectedTag = 48;
		}
		public override void Encode(Asn1Reader output)
		{
			Asn1Reader content = new Asn1Reader();
			for (int i = 0; i < this.Children.Count; i++)
			{
				if (!(Children[i] is SafeBag))
				{
					throw new EdiException(222, "Type validation error in SafeContents.");
				}
				((SafeBag)this.Children[i]).Encode(content);
			}
			content.k(ExpectedTag);
			output.T(content.pF());
		}
		protected internal override Asn1Element CreateChild()
		{
			return new SafeBag();
		}
	}
}
