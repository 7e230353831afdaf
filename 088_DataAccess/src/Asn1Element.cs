/*
 * Base BER element that decodes step by step from a byte array and encodes through an Asn1Reader.
 * DecodeFrom runs ReadHeader to parse the tag byte and the short or long length form. It can then
 * check the tag against ExpectedTag and calls the virtual DecodeContent, while subclasses read
 * Content in OnDecoded. HeaderParsed, Complete, the offsets and the lengths persist between calls.
 * A decode that runs short of data can therefore be repeated at the returned offset once more
 * bytes are available.
 */
using System.Text;

namespace DataAccess
{
	internal class Asn1Element
	{
		public void SetExpectedTag(int tag)
		{
			this.ExpectedTag = tag;
		}

		public void SetValidateTag(bool validate)
		{
			this.ValidateTag = validate;
		}

		public void SetEnabled(bool enabled)
		{
			this.Enabled = enabled;
		}

		public bool IsEnabled()
		{
			return this.Enabled;
		}

		public virtual void Encode(Asn1Reader writer)
		{
			writer.S(this.Content, this.ExpectedTag);
		}

		/// <summary>
		/// Any element left incomplete from offset 0 is reported as error 447.
		/// </summary>
		public void Decode(byte[] data)
		{
			this.DecodeFrom(data, 0);
			if (!this.Complete)
			{
				throw new EdiException(447, "No more data.");
			}
		}

		/// <summary>
		/// Returns the offset after the bytes consumed, or the offset unchanged if the element was
		/// already complete. A zero-length definite element finishes here and never reaches
		/// DecodeContent or OnDecoded.
		/// </summary>
		public virtual int DecodeFrom(byte[] data, int offset)
		{
			if (this.Complete)
			{
				return offset;
			}
			if (!this.HeaderParsed)
			{
				this.startOffset = offset;
				offset = this.ReadHeader(data, offset);
				if (!this.HeaderParsed)
				{
					return offset;
				}
				if (!this.Indefinite && this.ContentLength == 0)
				{
					this.Complete = true;
					this.endOffset = offset;
					return offset;
				}
				// Runs once, straight after the header is parsed.
				if (this.ValidateTag)
				{
					this.CheckTag();
				}
			}
			offset = this.DecodeContent(data, offset);
			if (this.Complete)
			{
				this.OnDecoded();
			}
			return offset;
		}

		/// <summary>
		/// Size of the tag byte plus the length bytes; for example, the header 04 82 01 F4 gives 4.
		/// </summary>
		internal int HeaderLength;

		internal int TagByte;

		internal int ContentLength;

		internal bool Indefinite;

		/// <summary>
		/// Tag that Encode writes and CheckTag compares against; it is 5 unless a subclass changes
		/// it.
		/// </summary>
		internal int ExpectedTag = 5;

		internal byte[] Content = new byte[0];

		internal bool ValidateTag = true;

		internal bool Enabled = true;

		private int startOffset;

		private int endOffset;

		internal bool HeaderParsed;

		internal bool Complete;

		/// <summary>
		/// Handles definite lengths only. When all ContentLength bytes are present, Content is
		/// taken from StringUtil2.a and DecodeEndOfContents finishes the element. Otherwise offset
		/// is returned unchanged so that a later call can retry.
		/// </summary>
		protected internal virtual int DecodeContent(byte[] data, int offset)
		{
			if (this.Indefinite)
			{
				throw new EdiException(702, "Not implemented.");
			}
			if (this.HeaderParsed && this.ContentLength <= data.Length - offset)
			{
				this.Content = StringUtil2.a(data, offset, this.ContentLength);
				offset += this.ContentLength;
				this.Complete = true;
			}
			else
			{
				return offset;
			}
			offset = this.DecodeEndOfContents(data, offset);
			return offset;
		}

		protected internal virtual void OnDecoded()
		{
		}

		/// <summary>
		/// Relies on endOffset, which is set by DecodeEndOfContents or by the zero-length path in
		/// DecodeFrom.
		/// </summary>
		public byte[] GetRawBytes(byte[] data)
		{
			return StringUtil2.a(data, this.startOffset, this.endOffset - this.startOffset);
		}

		public int ReadHeader(byte[] data, int offset)
		{
			// With fewer than two bytes, HeaderParsed stays false and the caller can retry later.
			if (data.Length - offset < 2)
			{
				return offset;
			}
			this.TagByte = this.ReadByte(data, offset++);
			int headerLength = 1;
			// Tag bytes whose low five bits are all set, the multi-byte tag form, are rejected.
			if ((this.TagByte & 31) == 31)
			{
				throw new EdiException(305, "Unsupported version.");
			}
			int lengthByte = this.ReadByte(data, offset++);
			headerLength++;
			// A tag byte and a length byte that are zero apart from bit 0x20, such as 00 00,
			// finish the element at once without setting HeaderParsed.
			this.Complete = ((this.TagByte & -33) == 0 && (lengthByte & -33) == 0);
			if (this.Complete)
			{
				return offset;
			}
			// In the long form, the low seven bits give the number of length bytes that follow, at
			// most 4; for example, 82 01 F4 gives ContentLength 500. A value of 0 in those bits
			// means indefinite length.
			if ((lengthByte & 128) > 0)
			{
				lengthByte = (byte)(lengthByte & -129);
				this.Indefinite = (lengthByte == 0);
				if (this.Indefinite)
				{
					this.HeaderParsed = true;
					return offset;
				}
				if (lengthByte > 4)
				{
					throw new EdiException(446, "Error decoding.");
				}
				this.ContentLength = 0;
				if (offset + lengthByte > data.Length)
				{
					// The length bytes are not all present yet, so the method rewinds to the tag
					// byte for a retry.
					return offset - 2;
				}
				for (int i = 0; i < lengthByte; i++)
				{
					this.ContentLength = (this.ContentLength << 8 | this.ReadByte(data, offset++));
					headerLength++;
				}
				// Four length bytes with the top bit set shift into a negative int, which is
				// rejected.
				if (this.ContentLength < 0)
				{
					throw new EdiException(446, "Error decoding.");
				}
			}
			else
			{
				this.ContentLength = lengthByte;
			}
			this.HeaderParsed = true;
			this.HeaderLength = headerLength;
			return offset;
		}

		protected internal int ReadByte(byte[] data, int offset)
		{
			return (int)data[offset] & 255;
		}

		public virtual byte[] GetEncoded()
		{
			return this.ToEncodedNode().Y;
		}

		public SignedCms ToEncodedNode()
		{
			Asn1Reader writer = new Asn1Reader();
			this.Encode(writer);
			return writer.pF();
		}

		protected internal void CheckTag()
		{
			// Bit 0x20 is masked on both sides, so an expected tag of 4 also accepts 0x24.
			if ((this.TagByte & -33) != (this.ExpectedTag & -33))
			{
				throw new EdiException(222, new StringBuilder().Append("ASN type mismatch. Expected: ").Append(this.ExpectedTag).Append(" Found: ").Append(this.TagByte).ToString());
			}
		}

		public void AdoptParsedTag()
		{
			this.ExpectedTag = this.TagByte;
		}

		/// <summary>
		/// With an indefinite length, the next two bytes must be 00 00 and are skipped. If fewer
		/// than two bytes remain, the method returns without completing. With a definite length it
		/// only records completion and endOffset.
		/// </summary>
		public int DecodeEndOfContents(byte[] data, int offset)
		{
			if (this.Indefinite)
			{
				if (offset + 1 >= data.Length)
				{
					return offset;
				}
				if (this.ReadByte(data, offset) == 0 && this.ReadByte(data, offset + 1) == 0)
				{
					offset += 2;
				}
				else
				{
					throw new EdiException(446, "Error decoding.");
				}
			}
			this.Complete = true;
			this.endOffset = offset;
			return offset;
		}

		/// <summary>
		/// With an indefinite length, returns true when the next two bytes are both zero. With a
		/// definite length, returns true while offset is below startOffset + HeaderLength +
		/// ContentLength; for example, start 10, header 2 and content 5 give 17.
		/// </summary>
		public bool HasMoreData(byte[] data, int offset)
		{
			if (this.Indefinite)
			{
				return offset + 1 < data.Length && ((int)data[offset] & 255) == 0 && ((int)data[offset + 1] & 255) == 0;
			}
			return offset < this.startOffset + this.HeaderLength + this.ContentLength;
		}
	}
}
