namespace DataAccess
{
	internal static partial class ArrayUtil
	{
		/// <summary>The digest's client nonce seed: the current time, as 089's and 090's twins append Clock2.Now2() and
		/// BufferCopier.Y() (the same class of array copy and clock) at the same step of the digest authentication.</summary>
		public static long RandomBytes() { return o(); }
	}

	internal partial class ByteBuilder
	{
		/// <summary>A number appended as its text in the builder's charset, as the digest seed takes the time above.</summary>
		public void AppendEncoded(long value) { l(value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
	}

	internal partial class DataStream
	{
		/// <summary>The stream under the DataStream, as the mail session tests it for reading; StreamConnection's UnderlyingStream.</summary>
		public System.IO.Stream BaseStream { get { return InnerStream; } }
	}
}
