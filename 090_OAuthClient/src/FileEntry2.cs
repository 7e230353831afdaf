using System;
namespace OAuthClient
{
	// File or folder information such as name and other properties
	internal sealed class FileEntry2 : System.ICloneable
	{
		private long contentLength = 0;
		private ByteBuffer contentMd5 = new ByteBuffer();
		private ByteBuffer contentTypeValue = new ByteBuffer();
		private ByteBuffer etag = new ByteBuffer();
		private ByteBuffer lastModified = new ByteBuffer();

		private ByteBuffer entryName = new ByteBuffer();
		private ByteBuffer parentPath = new ByteBuffer();
		private ByteBuffer directoryUrl = new ByteBuffer();
		private int entryType = 0;
		
		/// <summary>Initializes all fields to their defaults.</summary>
		public FileEntry2()
		{
			Reset();
		}

		/// <summary>Reset all fields to their initial state.</summary>
		public void Reset()
		{
			contentLength = 0;
			entryType = 0;
			contentMd5.o();
			contentTypeValue.o();
			etag.o();
			lastModified.o();
			entryName.o();
			parentPath.o();
			directoryUrl.o();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetContentMd5(string aa)
		{
			contentMd5.B(aa);
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetContentTypeValue(string aa)
		{
			contentTypeValue.B(aa);
		}

		/// <summary>Returns stored value.</summary>
		public string ETag()
		{
			return etag.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetETag(string aa)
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
		public string EntryName()
		{
			return entryName.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetEntryName(string aa)
		{
			entryName.B(aa);
		}

		/// <summary>Returns stored value.</summary>
		public string ParentPath()
		{
			return parentPath.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetParentPath(string aa)
		{
			parentPath.B(aa);
		}

		/// <summary>Returns stored value.</summary>
		public string DirectoryUrl()
		{
			return directoryUrl.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetDirectoryUrl(string aa)
		{
			directoryUrl.B(aa);
		}

		/// <summary>Returns stored value.</summary>
		public long ContentLength()
		{
			return contentLength;
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetContentLength(long aa)
		{
			contentLength = aa;
		}

		/// <summary>Returns stored value.</summary>
		public int EntryType()
		{
			return entryType;
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetEntryType(int aa)
		{
			entryType = aa;
		}

		/// <summary>Creates a shallow copy of this entry.</summary>
		/// <returns>a copy of this entry.</returns>
		public object Clone()
		{
			// Shallow copy: the string buffers are shared with the original, so changing one
			// entry's fields also changes its clone.
			return MemberwiseClone();
		}
	}
}
