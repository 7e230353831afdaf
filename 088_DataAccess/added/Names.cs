namespace DataAccess
{
	// The runtime helpers' members under the names of their callers out of the build, one line each over their own: the
	// time now in Unix milliseconds (Clock.GetTime: ConnectionPool's expiry of a pooled connection), the length of a text
	// buffer (TextBuffer2.GetLength) and an item put at an index of a list (ObjectList3.InsertAt(item, index): the queue of
	// FileHelpers' packets), the empty byte array (EmptyBytes.Bytes), an EDI error's text (EdiException.GetText and GetErrorText,
	// its message), a temporary file's length (TempFile.GetLength) and the kind of a date value (DateTimeValue.SetType and
	// SetCDataType: the kind that its GetDataType/GetKind give back), a number as so many big-endian bytes
	// (StringUtil2.IntToBytes: a key usage's two bytes, the digest's four-byte nonce count), and a setting request's parts as
	// SecureServer reads them (fetchAlias: the bracketed argument, the connection a setting is for; fetchString,
	// fetchRawString and fetchBoolean: its value), and EdiHelper.isEmpty (EdiXmlWriter's name of IsNullOrEmpty).
	internal sealed partial class Clock
	{
		internal static long GetTime() { return UnixTimeMillis(); }
	}

	internal partial class TextBuffer2
	{
		public int GetLength() { return a(); }
	}

	internal partial class ObjectList2
	{
		public void InsertAt(object item, int index) { Insert(index, item); }
	}

	internal partial class EmptyBytes
	{
		public static readonly byte[] Bytes = hmj;
	}

	internal partial class EdiException
	{
		public string GetText() { return Message; }

		public string GetErrorText() { return Message; }
	}

	internal partial class TempFile
	{
		public long GetLength() { return a(); }
	}

	internal partial class DateTimeValue
	{
		public void SetType(int type) { SetKind(type); }

		public void SetCDataType(int type) { SetKind(type); }
	}

	internal static partial class StringUtil2
	{
		public static byte[] IntToBytes(int value, int count) { return GJ(value, count); }
	}

	internal sealed partial class SettingRequest
	{
		public string fetchAlias() { return Y(); }

		public string fetchString() { return GetString(); }

		public string fetchRawString() { return GetRawString(); }

		public bool fetchBoolean() { return GetBool(); }
	}

	internal static partial class EdiHelper
	{
		public static bool isEmpty(string s) { return IsNullOrEmpty(s); }
	}
}
