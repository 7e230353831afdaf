/*
 * Base for elements whose content is a run of child elements, each created by the subclass's
 * CreateChild. DecodeContent decodes the children one after another and resumes a partly decoded
 * last child on the next call. AdvanceContent counts the bytes consumed so far to decide when the
 * parent is done.
 */
namespace DataAccess
{
	internal abstract class Asn1Constructed : Asn1Element
	{
		public Asn1Constructed()
		{
			ExpectedTag = 49;
		}

		public abstract override void Encode(Asn1Reader writer);

		public void AddChild(Asn1Element child)
		{
			this.Children.Add(child);
		}

		public int ChildCount()
		{
			return this.Children.Count;
		}

		public Asn1Element GetChild(int index)
		{
			return (Asn1Element)this.Children[index];
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			while (!this.Complete)
			{
				Asn1Element child;
				int count = this.Children.Count;
				if (count > 0 && !this.GetChild(count - 1).Complete)
				{
					child = this.GetChild(count - 1);
				}
				else
				{
					child = this.CreateChild();
					this.Children.Add(child);
				}
                // Child tags are not checked while decoding. Once a child is complete,
                // AdoptParsedTag keeps the tag that was actually read.
                child.SetValidateTag(false);
				offset = child.DecodeFrom(data, offset);
				if (!child.Complete)
				{
					return offset;
				}
                child.AdoptParsedTag();
				offset = this.AdvanceContent(child.HeaderLength + child.ContentLength, data, offset);
			}
			return offset;
		}

		/// <summary>
		/// With a definite length the parent finishes once the consumed bytes reach ContentLength;
		/// for example, two 3-byte children fill 6 bytes. With an indefinite length it finishes
		/// when 00 00 follows, and those two bytes are skipped.
		/// </summary>
		protected internal int AdvanceContent(int length, byte[] data, int offset)
		{
			this.consumedLength += length;
			if (this.Indefinite)
			{
				if (data.Length > offset + 1 && this.ReadByte(data, offset) == 0 && this.ReadByte(data, offset + 1) == 0)
				{
					this.Complete = true;
					offset += 2;
				}
			}
			else if (this.consumedLength >= this.ContentLength)
			{
				this.Complete = true;
			}
			return offset;
		}

		protected internal abstract Asn1Element CreateChild();

		internal ObjectList3 Children = new ObjectList3();

		private int consumedLength;
	}
}
