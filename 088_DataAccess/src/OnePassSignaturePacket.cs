/*
 * Holds the fields of a packet with tag 4 and converts them to and from the body in a fixed order:
 * version, signature type, hash algorithm, public-key algorithm, an 8-byte key ID and a nested
 * flag byte. Getters call EnsureDecoded first, so appended bytes are parsed lazily. Setters call
 * base.MarkDirty only when the value changes, so GetEncoded rebuilds the body. Several accessors
 * hide base members under other meanings: GetTag returns version, IsCritical returns
 * signatureType, SetVersion sets signatureType and MarkDirty returns hashAlgorithm. ToString
 * depends on these meanings.
 */
using System;

namespace DataAccess
{
	internal sealed class OnePassSignaturePacket : ContainedPacket
	{
		private int version;
		private int signatureType;
		private int publicKeyAlgorithm;
		private int hashAlgorithm;
		/// <summary>
		/// Stored inverted on the wire: byte 0 means true.
		/// </summary>
		private bool nested;
		private ByteBuffer2 keyId = new ByteBuffer2();
		public OnePassSignaturePacket()
		{
			SetTag(4);
			version = 3;
			signatureType = 0;
			publicKeyAlgorithm = 1;
			hashAlgorithm = 2;
			nested = false;
		}
		/// <summary>
		/// Returns the decoded version field and hides the base tag accessor within this class.
		/// </summary>
		public int GetTag()
		{
			this.EnsureDecoded();
			return version;
		}
		public int IsCritical()
		{
			this.EnsureDecoded();
			return signatureType;
		}
		/// <summary>
		/// Assigns signatureType, which IsCritical returns.
		/// </summary>
		public void SetVersion(int value)
		{
			if (signatureType != value)
			{
				signatureType = value;
				base.MarkDirty();
			}
		}
		public int GetPublicKeyAlgorithm()
		{
			this.EnsureDecoded();
			return publicKeyAlgorithm;
		}
		public void SetPublicKeyAlgorithm(int value)
		{
			if (publicKeyAlgorithm != value)
			{
				publicKeyAlgorithm = value;
				base.MarkDirty();
			}
		}
		/// <summary>
		/// Returns the decoded hash algorithm; setters call base.MarkDirty explicitly because this
		/// name resolves here.
		/// </summary>
		public int MarkDirty()
		{
			this.EnsureDecoded();
			return hashAlgorithm;
		}
		public void SetHashAlgorithm(int value)
		{
			if (hashAlgorithm != value)
			{
				hashAlgorithm = value;
				base.MarkDirty();
			}
		}
		public byte[] GetKeyId()
		{
			this.EnsureDecoded();
			return keyId.M();
		}
		/**
		* Set the 8-octet KeyID
		*/
		public void SetKeyId(byte[] data, int length)
		{
			// The key is replaced and the packet marked dirty only when T reports false.
			if (!keyId.T(data, length))
			{
				keyId.a(data, length);
				base.MarkDirty();
			}
		}
		public bool IsNested()
		{
			this.EnsureDecoded();
			return nested;
		}
		public void SetNested(bool value)
		{
			if (nested != value)
			{
				nested = value;
				base.MarkDirty();
			}
		}
		/// <summary>
		/// Hash algorithm is written before public-key algorithm, matching the order DecodeBody
		/// reads them in; an empty key ID gives error 114, and any length other than 8 gives 106 in
		/// WriteKeyId.
		/// </summary>
		protected internal override void EncodeBody(ByteBuffer2 output)
		{
			ContainedPacket.WriteUnsignedInt(output, version, 1);
			ContainedPacket.WriteUnsignedInt(output, signatureType, 1);
			ContainedPacket.WriteUnsignedInt(output, hashAlgorithm, 1);
			ContainedPacket.WriteUnsignedInt(output, publicKeyAlgorithm, 1);
			if (keyId.k() <= 0)
			{
				throw new EdiException(114, OpenPgpUtil.GetErrorMessage(114));
			}
			ContainedPacket.WriteKeyId(output, keyId.M(), keyId.k());
			ContainedPacket.WriteUnsignedInt(output, nested ? 0 : 1, 1);
		}
		/// <summary>
		/// Any version other than 3 is rejected with error 108 before the other fields are read.
		/// </summary>
		protected internal override void DecodeBody()
		{
			version = this.ReadUnsignedInt(1);
			if (version != 3)
			{
				throw new EdiException(108, "Unsupport version of One-Pass Signature Packet.");
			}
			signatureType = this.ReadUnsignedInt(1);
			hashAlgorithm = this.ReadUnsignedInt(1);
			publicKeyAlgorithm = this.ReadUnsignedInt(1);
			keyId.l();
			this.ReadKeyId(keyId);
			nested = this.ReadUnsignedInt(1) == 0;
		}
		/// <summary>
		/// base.ToString fills DescriptionBuffer with the header line, and the field lines are
		/// appended to it; each getter may trigger decoding.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			DescriptionBuffer.x("\r\n\tVersion: ");
			DescriptionBuffer.R(GetTag());
			DescriptionBuffer.x("\r\n\tSignature Type: ");
			DescriptionBuffer.R(IsCritical());
			DescriptionBuffer.x(", ");
			DescriptionBuffer.x(OpenPgpUtil.DescribeSignatureType(IsCritical()));
			DescriptionBuffer.x("\r\n\tHash Algorithm: ");
			DescriptionBuffer.x(OpenPgpUtil.GetHashAlgorithmName(MarkDirty()));
			DescriptionBuffer.x("\r\n\tPublic-key Algorithm: ");
			DescriptionBuffer.x(OpenPgpUtil.GetPublicKeyAlgorithmName(this.GetPublicKeyAlgorithm()));
			DescriptionBuffer.x("\r\n\tKeyId: ");
			OpenPgpUtil.AppendChecksumBytes(this.GetKeyId(), 8, DescriptionBuffer);
			DescriptionBuffer.x("\r\n\tNested: ");
			DescriptionBuffer.x(this.IsNested() ? "True" : "False");
			return DescriptionBuffer.f();
		}
	}
}
