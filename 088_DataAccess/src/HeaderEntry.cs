/*
 * Holds one header field as a name, a value and an encoding kind, which defaults to 2.
 * JoseHeaderBase.ToString hands each field to EdiWriter.
 */
namespace DataAccess
{
	internal sealed class HeaderEntry : BaseCommand
	{
		/// <summary>
		/// JoseHeaderBase passes 1 for crit and x5c and 2 for the other standard fields.
		/// </summary>
		private int encodingKind;
		private ByteBuffer2 name = new ByteBuffer2();
		private ByteBuffer2 value = new ByteBuffer2();

		public HeaderEntry()
		{
			encodingKind = 2;
		}

		public string GetName()
		{
			return name.f();
		}

		public void SetName(string text)
		{
			name.M(text);
		}

		public string GetValue()
		{
			return value.f();
		}

		public void SetValue(string text)
		{
			value.M(text);
		}

		public int GetEncodingKind()
		{
			return encodingKind;
		}

		public void SetEncodingKind(int kind)
		{
			encodingKind = kind;
		}

		public override object Clone()
		{
			// MemberwiseClone would leave the copy sharing the name and value buffers, so the copy
			// gets fresh buffers filled from the original text.
			HeaderEntry copy = (HeaderEntry)MemberwiseClone();
			copy.name = new ByteBuffer2();
			copy.name.M(name.f());
			copy.value = new ByteBuffer2();
			copy.value.M(value.f());
			return copy;
		}

		public override bool Equals(object other)
		{
			if (other is HeaderEntry) {
				HeaderEntry entry = (HeaderEntry)other;
				// Two entries match only when name, value and encoding kind all agree. Objects of
				// other types fall back to the base comparison.
				return entry.name.uR(name.M()) && entry.value.uR(value.M()) && entry.encodingKind == encodingKind;
			}
			return base.Equals(other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
