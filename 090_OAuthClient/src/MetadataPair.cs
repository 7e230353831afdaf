using System;
namespace OAuthClient
{
	// Metadata name and value pair
	internal sealed class MetadataPair : System.ICloneable
	{
		private ByteBuffer name = new ByteBuffer();
		private ByteBuffer value = new ByteBuffer();

		/// <summary>Returns stored value.</summary>
		public string MetadataName()
		{
			return name.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetMetadataName(string aa)
		{
			name.B(aa);
		}

		/// <summary>Returns stored value.</summary>
		public string MetadataValue()
		{
			return value.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetMetadataValue(string aa)
		{
			value.B(aa);
		}

		/// <summary>Creates a shallow copy of this pair.</summary>
		/// <returns>a copy of this pair.</returns>
		public object Clone()
		{
			// Shallow copy: the name and value buffers are shared with the original.
			return MemberwiseClone();
		}
	}
}
