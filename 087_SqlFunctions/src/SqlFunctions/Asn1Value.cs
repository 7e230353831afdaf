using System;
using System.IO;
using System.Text;

namespace SqlFunctions
{
	/// <summary>
	/// A BER/DER tag-length-value (HashHelper's PKCS#12 and CMS structures derive from it), like 088's Asn1Element, whose
	/// subclasses 088's PfxPdu, SafeBag, AlgorithmIdentifier, ... make the same calls at the same places as HashHelper's.
	/// The names map: Tag (ExpectedTag), ParsedTag (TagByte), ValueOffset (HeaderLength), Length (ContentLength),
	/// IndefiniteLength (Indefinite), RawValue (Content), IsDecoded (Complete), SetTag/SetCheckTag/SetPresent/IsPresent
	/// (SetExpectedTag/SetValidateTag/SetEnabled/IsEnabled), Decode(data, offset) (DecodeFrom), DecodeFrom(data) (Decode),
	/// PeekTag (ReadByte), CaptureRaw (AdoptParsedTag), FinishDecode (DecodeEndOfContents). A value may be decoded in
	/// several calls as bytes arrive: each returns the offset where the next one resumes.
	/// </summary>
	internal class Asn1Value
	{
		internal int Tag = 5;

		internal int ParsedTag;

		internal int ValueOffset;

		internal int Length;

		internal bool IndefiniteLength;

		internal byte[] RawValue = new byte[0];

		internal bool IsDecoded;

		private bool headerRead;

		private bool checkTag = true;

		private bool present = true;

		private int startOffset;

		public void SetTag(int tag) { this.Tag = tag; }

		public void SetCheckTag(bool check) { this.checkTag = check; }

		public void SetPresent(bool value) { this.present = value; }

		public bool IsPresent() { return this.present; }

		// 088's Asn1Element.Encode: the content under the tag
		public virtual void Encode(AsnEncoder output)
		{
			output.WriteTagged(this.RawValue, this.Tag);
		}

		// 088's Asn1Element.Decode(data): the whole value from the bytes; an error when they end before it
		public void DecodeFrom(byte[] data)
		{
			this.Decode(data, 0);
			if (!this.IsDecoded)
			{
				throw new CngException(447, "No more data.");
			}
		}

		// 088's Asn1Element.DecodeFrom: the header, then the content; a definite zero length completes at once
		public virtual int Decode(byte[] data, int offset)
		{
			if (this.IsDecoded)
			{
				return offset;
			}
			if (!this.headerRead)
			{
				this.startOffset = offset;
				offset = this.ReadHeader(data, offset);
				if (!this.headerRead)
				{
					return offset;
				}
				if (!this.IndefiniteLength && this.Length == 0)
				{
					this.IsDecoded = true;
					return offset;
				}
				if (this.checkTag && (this.ParsedTag & -33) != (this.Tag & -33))
				{
					throw new CngException(222, "ASN type mismatch. Expected: " + this.Tag + " Found: " + this.ParsedTag);
				}
			}
			offset = this.DecodeContent(data, offset);
			if (this.IsDecoded)
			{
				this.OnDecoded();
			}
			return offset;
		}

		// 088's Asn1Element.DecodeContent: waits until the whole content is there, then keeps it
		protected internal virtual int DecodeContent(byte[] data, int offset)
		{
			if (this.IndefiniteLength)
			{
				throw new CngException(702, "Not implemented.");
			}
			if (this.Length > data.Length - offset)
			{
				return offset;
			}
			this.RawValue = ByteUtility.Slice(data, offset, this.Length);
			this.IsDecoded = true;
			return this.FinishDecode(data, offset + this.Length);
		}

		// 088's Asn1Element.OnDecoded: the content is all read (the integer and the OID read their value here)
		protected internal virtual void OnDecoded()
		{
		}

		// 088's Asn1Element.ReadHeader: the tag and the length (at most 4 length bytes); nothing is consumed until the
		// header is all there; a zero tag and length mark the end of contents
		private int ReadHeader(byte[] data, int offset)
		{
			if (data.Length - offset < 2)
			{
				return offset;
			}
			this.ParsedTag = data[offset++];
			if ((this.ParsedTag & 31) == 31)
			{
				throw new CngException(305, "Unsupported version.");
			}
			int lengthByte = data[offset++];
			int headerLength = 2;
			this.IsDecoded = (this.ParsedTag & -33) == 0 && (lengthByte & -33) == 0;
			if (this.IsDecoded)
			{
				return offset;
			}
			if ((lengthByte & 128) != 0)
			{
				lengthByte &= 127;
				this.IndefiniteLength = lengthByte == 0;
				if (this.IndefiniteLength)
				{
					this.headerRead = true;
					return offset;
				}
				if (lengthByte > 4)
				{
					throw new CngException(446, "Error decoding.");
				}
				if (offset + lengthByte > data.Length)
				{
					return offset - 2;
				}
				this.Length = 0;
				for (int i = 0; i < lengthByte; i++)
				{
					this.Length = this.Length << 8 | data[offset++];
					headerLength++;
				}
				if (this.Length < 0)
				{
					throw new CngException(446, "Error decoding.");
				}
			}
			else
			{
				this.Length = lengthByte;
			}
			this.headerRead = true;
			this.ValueOffset = headerLength;
			return offset;
		}

		// 088's Asn1Element.ReadByte: the byte at the offset (the next value's tag)
		protected internal int PeekTag(byte[] data, int offset)
		{
			return data[offset] & 255;
		}

		// 088's Asn1Element.AdoptParsedTag: the value keeps the tag it was read with, so it is written back under it
		public void CaptureRaw()
		{
			this.Tag = this.ParsedTag;
		}

		// 088's Asn1Element.DecodeEndOfContents: an indefinite value ends with two zero bytes
		protected internal int FinishDecode(byte[] data, int offset)
		{
			if (this.IndefiniteLength)
			{
				if (offset + 1 >= data.Length)
				{
					return offset;
				}
				if (data[offset] != 0 || data[offset + 1] != 0)
				{
					throw new CngException(446, "Error decoding.");
				}
				offset += 2;
			}
			this.IsDecoded = true;
			return offset;
		}
	}

	/// <summary>
	/// A SET or SEQUENCE OF (tag 49 unless set), like 088's Asn1Constructed: its items in order, each made by CreateItem
	/// (CreateChild), decoded with no tag check and written back under the tag read; an unfinished last item is resumed.
	/// </summary>
	internal abstract class Asn1Collection : Asn1Value
	{
		internal ItemList<Asn1Value> Items = new ItemList<Asn1Value>();

		private int consumed;

		public Asn1Collection()
		{
			this.Tag = 49;
		}

		public abstract override void Encode(AsnEncoder output);

		protected internal abstract Asn1Value CreateItem();

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			while (!this.IsDecoded)
			{
				Asn1Value item;
				if (this.Items.Count > 0 && !this.Items.Get(this.Items.Count - 1).IsDecoded)
				{
					item = this.Items.Get(this.Items.Count - 1);
				}
				else
				{
					item = this.CreateItem();
					this.Items.Add(item);
				}
				item.SetCheckTag(false);
				offset = item.Decode(data, offset);
				if (!item.IsDecoded)
				{
					return offset;
				}
				item.CaptureRaw();
				this.consumed += item.ValueOffset + item.Length;
				if (this.IndefiniteLength)
				{
					if (data.Length > offset + 1 && data[offset] == 0 && data[offset + 1] == 0)
					{
						this.IsDecoded = true;
						offset += 2;
					}
				}
				else if (this.consumed >= this.Length)
				{
					this.IsDecoded = true;
				}
			}
			return offset;
		}
	}

	/// <summary>
	/// Writes DER, like 088's Asn1Reader: each call appends one value (or encoded bytes) to the buffer, WrapWithTag puts
	/// all written so far under one constructed tag (WrapAsSequence under SEQUENCE), ToArray gives the bytes.
	/// </summary>
	internal sealed class AsnEncoder
	{
		private MemoryStream buffer = new MemoryStream();

		// 088's Asn1Reader.S: a primitive value, the tag, the length and the content
		public void WriteTagged(byte[] content, int tag)
		{
			content = content ?? new byte[0];
			this.WriteHeader(tag, content.Length);
			this.buffer.Write(content, 0, content.Length);
		}

		// 088's Asn1Reader.b: an INTEGER in its shortest two's-complement form
		public void WriteInt(int value, int tag)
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
			this.WriteTagged(ByteUtility.Slice(bytes, start, 4 - start), tag);
		}

		// 088's Asn1Reader.D: an OBJECT IDENTIFIER from its dotted form
		public void WriteOid(string oid, int tag)
		{
			string[] parts = oid.Split('.');
			MemoryStream content = new MemoryStream();
			WriteBase128(content, long.Parse(parts[0]) * 40 + (parts.Length > 1 ? long.Parse(parts[1]) : 0));
			for (int i = 2; i < parts.Length; i++)
			{
				WriteBase128(content, long.Parse(parts[i]));
			}
			this.WriteTagged(content.ToArray(), tag);
		}

		// 088's Asn1Reader.k: all written so far under one constructed tag
		public void WrapWithTag(int tag)
		{
			byte[] content = this.buffer.ToArray();
			this.buffer = new MemoryStream();
			this.WriteHeader(tag, content.Length);
			this.buffer.Write(content, 0, content.Length);
		}

		// 088's Asn1Reader.pK: all written so far as one SEQUENCE
		public void WrapAsSequence()
		{
			this.WrapWithTag(48);
		}

		// 088's Asn1Reader.z and T: bytes already encoded
		public void Write(byte[] encoded)
		{
			this.buffer.Write(encoded, 0, encoded.Length);
		}

		public void WriteRaw(byte[] encoded)
		{
			this.Write(encoded);
		}

		// 088's Asn1Reader.pF().Y: the bytes written
		public byte[] ToArray()
		{
			return this.buffer.ToArray();
		}

		private void WriteHeader(int tag, int length)
		{
			this.buffer.WriteByte((byte)tag);
			if (length < 0x80)
			{
				this.buffer.WriteByte((byte)length);
				return;
			}
			int count = 0;
			for (int l = length; l > 0; l >>= 8)
			{
				count++;
			}
			this.buffer.WriteByte((byte)(0x80 | count));
			for (int i = count - 1; i >= 0; i--)
			{
				this.buffer.WriteByte((byte)(length >> (8 * i)));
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

	/// <summary>An OBJECT IDENTIFIER (tag 6) in its dotted form Oid, like 088's Asn1ObjectIdentifier.</summary>
	internal class EcPublicKeyParams : Asn1Value
	{
		internal string Oid;

		public EcPublicKeyParams()
		{
			this.Tag = 6;
		}

		public override void Encode(AsnEncoder output)
		{
			output.WriteOid(this.Oid, this.Tag);
		}

		protected internal override void OnDecoded()
		{
			this.DecodeOid();
		}

		// 088's Asn1ObjectIdentifier.OnDecoded: the subidentifiers (base 128), the first one holding the first two parts
		// (X.690 8.19.4: below 80 the first is 0 or 1, else 2)
		protected internal virtual void DecodeOid()
		{
			if (this.Length == 0)
			{
				throw new CngException(446, "Error decoding.");
			}
			StringBuilder text = new StringBuilder();
			long value = 0;
			bool first = true;
			for (int i = 0; i < this.Length; i++)
			{
				if ((value & -33554432L) != 0)
				{
					throw new CngException(446, "Error decoding: subidentifier too long.");
				}
				value = (value << 7) | (uint)(this.RawValue[i] & 127);
				if ((this.RawValue[i] & 128) != 0)
				{
					if (i == this.Length - 1)
					{
						throw new CngException(446, "Error decoding.");
					}
					continue;
				}
				text.Append(first ? (value < 80 ? (value / 40) + "." + (value % 40) : "2." + (value - 80)) : "." + value);
				first = false;
				value = 0;
			}
			this.Oid = text.ToString();
		}
	}

	/// <summary>An OCTET STRING (tag 4), its bytes RawValue, like 088's Asn1OctetString.</summary>
	internal class DigestAttribute : Asn1Value
	{
		public DigestAttribute()
		{
			this.Tag = 4;
		}
	}

	/// <summary>An INTEGER (tag 2) kept as its raw bytes, so any length is written back as read; like 088's
	/// Asn1BigInteger.</summary>
	internal class Asn1OctetString : Asn1Value
	{
		public Asn1OctetString()
		{
			this.Tag = 2;
		}
	}

	/// <summary>An INTEGER (tag 2) of 1 to 4 bytes read with its sign as Value, like 088's Asn1Integer.</summary>
	internal class Asn1Integer : Asn1Value
	{
		internal int Value;

		public Asn1Integer()
		{
			this.Tag = 2;
		}

		public override void Encode(AsnEncoder output)
		{
			output.WriteInt(this.Value, this.Tag);
		}

		protected internal override void OnDecoded()
		{
			if (this.Length == 0 || this.Length > 4 || this.RawValue.Length < this.Length)
			{
				throw new CngException(446, "Error decoding.");
			}
			this.Value = (this.RawValue[0] & 128) != 0 ? -1 : 0;
			for (int i = 0; i < this.Length; i++)
			{
				this.Value = this.Value << 8 | this.RawValue[i];
			}
		}
	}
}
