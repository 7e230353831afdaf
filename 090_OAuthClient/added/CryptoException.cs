using System;
using System.Collections;

namespace OAuthClient
{
	/// <summary>The error of a protocol or crypto component, with its numeric code (-1 when it has none).</summary>
	internal partial class CryptoException : Exception
	{
		private readonly int code;

		public CryptoException(string message) : this(-1, message)
		{
		}

		public CryptoException(int code, string message) : base(message)
		{
			this.code = code;
		}

		/// <summary>Wraps another exception, keeping its code when it has one.</summary>
		public CryptoException(Exception inner) : base(inner.Message, inner)
		{
			this.code = g(inner);
		}

		public CryptoException(Exception inner, int code, string message) : base(message, inner)
		{
			this.code = code;
		}

		public int H() { return this.code; }
		public int Code() { return this.code; }
		public string g() { return this.Message; }

		/// <summary>The message of any exception.</summary>
		public static string H(Exception e) { return StringUtil2.wZ(e); }
		public static string GetMessage(Exception e) { return StringUtil2.wZ(e); }

		/// <summary>The code of an exception: its own when it is a CryptoException, otherwise -1.</summary>
		public static int g(Exception e)
		{
			CryptoException c = e as CryptoException;
			return c == null ? -1 : c.code;
		}
	}

	/// <summary>Array copies and the clock in milliseconds (the same helpers as BufferCopy, under the name other callers use).</summary>
	internal static class BufferCopier
	{
		public static void H(Array source, int sourceIndex, Array target, int targetIndex, int length) { Array.Copy(source, sourceIndex, target, targetIndex, length); }
		public static void Copy(Array source, int sourceIndex, Array target, int targetIndex, int length) { Array.Copy(source, sourceIndex, target, targetIndex, length); }
		public static long Y() { return BufferCopy.V(); }
		public static long CurrentTimeMillis() { return BufferCopy.V(); }
	}

	/// <summary>The message text of an exception.</summary>
	internal static class ErrorText
	{
		public static string H(Exception e) { return StringUtil2.wZ(e); }
		public static string GetMessage(Exception e) { return StringUtil2.wZ(e); }
	}

	/// <summary>A list of entries read by position: a .NET ArrayList with the inserts the callers name.</summary>
	internal class DirEntryList : ArrayList
	{
		/// <summary>Inserts the item at the index.</summary>
		public void ym(object item, int index) { this.Insert(index, item); }
		public void M(object item, int index) { this.Insert(index, item); }
		public void W(object item) { this.Add(item); }
	}
}
