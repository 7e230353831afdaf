using System;
namespace OAuthClient
{
	// Share information such as name, quota and other properties
	internal sealed class ShareEntry : System.ICloneable
	{
		private int quota = 0;
		private int shareState = 0;
		private ByteBuffer etag = new ByteBuffer();
		private ByteBuffer lastModified = new ByteBuffer();
		private ByteBuffer shareName = new ByteBuffer();

		// Initializes all fields to their defaults.
		public ShareEntry()
		{
			Reset();
		}

		/// <summary>Reset all fields to their initial state.</summary>
		public void Reset()
		{
			quota = 0;
			shareState = 0;
			etag.o();
			lastModified.o();
			shareName.o();
		}

		/// <summary>Returns stored value.</summary>
		public string Etag()
		{
			return etag.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetEtag(string aa)
		{
			etag.B(aa);
		}

		/// <summary>Returns stored value.</summary>
		public string LastModified()
		{
			return lastModified.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetLastModified(string aa)
		{
			lastModified.B(aa);
		}

		/// <summary>Returns stored value.</summary>
		public string ShareName()
		{
			return shareName.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetShareName(string aa)
		{
			shareName.B(aa);
		}

		/// <summary>Returns stored value.</summary>
		public int Quota()
		{
			return quota;
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetQuota(int aa)
		{
			quota = aa;
		}

		/// <summary>Creates a shallow copy of this share entry.</summary>
		/// <returns>a copy of this share entry.</returns>
		public object Clone()
		{
			// Shallow copy: the name, etag and date buffers are shared with the original.
			return MemberwiseClone();
		}
	}
}
