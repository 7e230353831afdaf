namespace DataAccess
{
	// The runtime helpers' members under the names of their callers out of the build, one line each over their own: the
	// time now in Unix milliseconds (Clock.GetTime: ConnectionPool's expiry of a pooled connection), the length of a text
	// buffer (TextBuffer2.GetLength) and an item put at an index of a list (ObjectList3.InsertAt(item, index): the queue of
	// FileHelpers' packets).
	internal sealed partial class Clock
	{
		internal static long GetTime() { return UnixTimeMillis(); }
	}

	internal partial class TextBuffer2
	{
		public int GetLength() { return a(); }
	}

	internal partial class ObjectList3
	{
		public void InsertAt(object item, int index) { Insert(index, item); }
	}
}
