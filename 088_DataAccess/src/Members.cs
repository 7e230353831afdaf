namespace DataAccess
{
	internal partial class EmptyBytes
	{
		// 090's Compare (CloudFileClient's, B2ApiClient's base): the ordinal order of two texts (WebDavFileSystem tests a status
		// code against "404", BucketFileSystem a path against "/" and an action against "start"), as StringUtil.IZ
		public int Y(string first, string second) { return StringUtil.IZ(first, second); }
	}

	internal partial class ComponentBase
	{
		// 090's CloudFileClient/B2ApiClient/FileServiceClient/BlobServiceClient argument check: the value, else error 604 naming
		// the argument (BlobClientBase, BucketClientBase and FileClientBase share it)
		protected internal static string Required(string value, string name)
		{
			if (string.IsNullOrEmpty(value)) throw new EdiException(604, name + " must be specified when calling this method.");
			return value;
		}
	}

	internal sealed partial class ByteBuffer2
	{
		// the number's text in place of the content (BucketFileSystem's timestamp falls back to the raw milliseconds)
		public void T(long value) { M(value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
	}
}

namespace DataAccess
{
	internal sealed partial class DateFormatter
	{
		// sets the time to that many milliseconds after 1970-01-01, kept in UTC (BucketFileSystem's FormatTimestamp, whose
		// pattern ends in 'Z')
		public void q(long milliseconds) { value = Epoch.AddMilliseconds(milliseconds); }

		// the time's text in the pattern into the buffer, "xxx" read as the milliseconds (BucketFileSystem's "ss.xxx'Z'" of
		// an ISO-style timestamp)
		public void Y(ByteBuffer2 target, string pattern) { target.M(Format(pattern.Replace("xxx", "fff"))); }
	}
}
