namespace OAuthClient
{
	/// <summary>
	/// Per-request state holder; every field starts at the same value Reset assigns, so a new
	/// instance and a reset one are identical.
	/// </summary>
	internal sealed class RequestContext3
	{
		private bool isActive = false;
		private long byteCount = 0;
		private bool hasBody = false;
		private bool isCompleted = false;
		private int retryCount = 0;
		/// <summary>
		/// -1 means no index recorded yet; a valid index is never negative.
		/// </summary>
		private int lastIndex = -1;
		/// <summary>
		/// -1 means no range start has been set, which keeps it apart from a real start at offset
		/// 0.
		/// </summary>
		private long rangeStart = -1;
		private bool isLocked = false;
		private int errorCount = 0;
		private ByteBuffer targetPath = new ByteBuffer();
		private ByteBuffer shareName = new ByteBuffer();
		private ByteBuffer fileName = new ByteBuffer();
		private ByteBuffer directoryName = new ByteBuffer();
		private ByteBuffer endpoint = new ByteBuffer();
		private ByteBuffer sourcePath = new ByteBuffer();
		private ByteBuffer sasToken = new ByteBuffer();
		private ByteBuffer leaseId = new ByteBuffer();
		private ByteBuffer errorCode = new ByteBuffer();
		private ByteBuffer errorMessage = new ByteBuffer();
		private ByteBuffer contentType = new ByteBuffer();
		private ByteBuffer etag = new ByteBuffer();
		private ByteBuffer md5 = new ByteBuffer();
		private ByteBuffer lastModified = new ByteBuffer();
		private ByteBuffer copyId = new ByteBuffer();
		private ByteBuffer headerText = new ByteBuffer();

		// Initializes all fields to their defaults.
		public RequestContext3()
		{
			// Calling Reset here keeps one source of default values, so a field added later only
			// needs to be cleared in one place.
			Reset();
		}

		/// <summary>Reset all fields to their initial state.</summary>
		public void Reset()
		{
			isActive = false;
			byteCount = 0;
			hasBody = false;
			isCompleted = false;
			retryCount = 0;
			lastIndex = -1;
			rangeStart = -1;
			isLocked = false;
			errorCount = 0;
			// Buffers are cleared in place rather than replaced, so the same buffer objects stay
			// in use across resets.
			targetPath.o();
			shareName.o();
			fileName.o();
			directoryName.o();
			endpoint.o();
			sourcePath.o();
			sasToken.o();
			leaseId.o();
			errorCode.o();
			errorMessage.o();
			contentType.o();
			etag.o();
			md5.o();
			lastModified.o();
			copyId.o();
			headerText.o();
		}

		/// <summary>Returns stored value.</summary>
		public string TargetPath()
		{
			return targetPath.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetTargetPath(string aa)
		{
			targetPath.B(aa);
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
		public bool IsActive()
		{
			return isActive;
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetActive(bool aa)
		{
			isActive = aa;
		}

		/// <summary>Returns stored value.</summary>
		public string FileName()
		{
			return fileName.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetFileName(string aa)
		{
			fileName.B(aa);
		}

		/// <summary>Returns stored value.</summary>
		public string DirectoryName()
		{
			return directoryName.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetDirectoryName(string aa)
		{
			directoryName.B(aa);
		}

		/// <summary>Returns stored value.</summary>
		public string Endpoint()
		{
			return endpoint.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetEndpoint(string aa)
		{
			endpoint.B(aa);
		}

		/// <summary>Returns stored value.</summary>
		public string SourcePath()
		{
			return sourcePath.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetSourcePath(string aa)
		{
			sourcePath.B(aa);
		}

		/// <summary>Returns stored value.</summary>
		public string SasToken()
		{
			return sasToken.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetSasToken(string aa)
		{
			sasToken.B(aa);
		}

		/// <summary>Returns stored value.</summary>
		public string LeaseId()
		{
			return leaseId.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetLeaseId(string aa)
		{
			leaseId.B(aa);
		}

		/// <summary>Returns stored value.</summary>
		public long ByteCount()
		{
			return byteCount;
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetByteCount(long aa)
		{
			byteCount = aa;
		}

		/// <summary>Returns stored value.</summary>
		public string ErrorCode()
		{
			return errorCode.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetErrorCode(string aa)
		{
			errorCode.B(aa);
		}

		/// <summary>Returns stored value.</summary>
		public string ErrorMessage()
		{
			return errorMessage.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetErrorMessage(string aa)
		{
			errorMessage.B(aa);
		}

		/// <summary>Returns stored value.</summary>
		public string ContentType()
		{
			return contentType.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetContentType(string aa)
		{
			contentType.B(aa);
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
		public bool HasBody()
		{
			return hasBody;
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetHasBody(bool aa)
		{
			hasBody = aa;
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetIsCompleted(bool aa)
		{
			isCompleted = aa;
		}

		/// <summary>Returns stored value.</summary>
		public int RetryCount()
		{
			return retryCount;
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetRetryCount(int aa)
		{
			retryCount = aa;
		}

		/// <summary>Returns stored value.</summary>
		public int LastIndex()
		{
			return lastIndex;
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetLastIndex(int aa)
		{
			lastIndex = aa;
		}

		/// <summary>Returns stored value.</summary>
		public string Md5()
		{
			return md5.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetMd5(string aa)
		{
			md5.B(aa);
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

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetRangeStart(long aa)
		{
			rangeStart = aa;
		}

		/// <summary>Returns stored value.</summary>
		public string CopyId()
		{
			return copyId.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetCopyId(string aa)
		{
			copyId.B(aa);
		}

		/// <summary>Returns stored value.</summary>
		public bool IsLocked()
		{
			return isLocked;
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetLocked(bool aa)
		{
			isLocked = aa;
		}

		/// <summary>Returns stored value.</summary>
		public string HeaderText()
		{
			return headerText.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetHeaderText(string aa)
		{
			headerText.B(aa);
		}

		/// <summary>Returns stored value.</summary>
		public int ErrorCount()
		{
			return errorCount;
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetErrorCount(int aa)
		{
			errorCount = aa;
		}

		/// <summary>Creates a shallow copy of this object.</summary>
		/// <returns>a copy of this object.</returns>
		public object Snapshot()
		{
			// MemberwiseClone copies the references, so the copy and the original share the same
			// buffer objects; a later Set on either one changes both.
			return MemberwiseClone();
		}
	}
}
