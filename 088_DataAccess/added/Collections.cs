namespace DataAccess
{
	// The short names under which callers reach the collection and text helpers of this folder.

	internal sealed partial class Clock
	{
		internal static void Y(System.Array a, int b, System.Array d, int e, int f) { CopyArray(a, b, d, e, f); }
		/// <summary>The current time in milliseconds since 1970 (UTC).</summary>
		internal static long Y() { return UnixTimeMillis(); }
		/// <summary>The current time in ticks (100 ns).</summary>
		internal static long GetTicks() { return System.DateTime.Now.Ticks; }
		internal static long CurrentTimeMillis() { return UnixTimeMillis(); }
	}

	public partial class ColumnIndex
	{
		public object Y(object a, object d) { return Put(a, d); }
		public object T(object a) { return GetValue(a); }
		public int b() { return GetCount(); }
		public object Get(object a) { return GetValue(a); }
		public object Set(object a, object d) { return Put(a, d); }
		public DictionaryEnumerator C() { return GetCursor(); }
		public DictionaryEnumerator GetKeys() { return GetCursor(); }
		public int Size() { return GetCount(); }
	}

	internal partial class ItemList<T>
	{
		public int Y() { return GetCount(); }
		public T S(int d) { return GetAt(d); }
		// Removes the item at d and gives it back (MetadataDataAccess.cs's CollectAndValues takes the head of its queue with a(0)).
		public T a(int d) { T item = GetAt(d); DeleteAt(d); return item; }
		public void a(T d, int e) { InsertAt(d, e); }
		public bool V(T d) { return RemoveItem(d); }
		public void b(int d, T e) { SetItem(e, d); }
		public int Size() { return GetCount(); }
		public T Get(int d) { return GetAt(d); }
		public T GetItem(int d) { return GetAt(d); }
		public void Set(T e, int d) { SetItem(e, d); }
	}

	public partial class ItemList2<T>
	{
		public int tG() { return GetCount(); }
		public int Size() { return GetCount(); }
		public T yG(int d) { return GetAt(d); }
		public T Get(int d) { return GetAt(d); }
		public T ItemAt(int d) { return GetAt(d); }
		public void n(int d, T e) { SetAt(d, e); }
		public void Set(int d, T e) { SetAt(d, e); }
		public ItemEnumerator<T> i() { return GetCursor(); }
		public ItemEnumerator<T> Iterator() { return GetCursor(); }
		public ItemEnumerator<T> GetItemEnumerator() { return GetCursor(); }
		public ItemEnumerator<T> Iterate() { return GetCursor(); }
		public ItemEnumerator<T> GetItems() { return GetCursor(); }
		public ItemEnumerator<T> GetIterator() { return GetCursor(); }
		public void Y(System.Collections.Generic.ICollection<T> d) { AddAll(d); }
		public T GetItem(int d) { return GetAt(d); }
		public T GetRowAt(int d) { return GetAt(d); }
		public int GetSize() { return GetCount(); }
		public void RemoveItemAt(int d) { RemoveAt(d); }
		public void SetItemAt(int d, T e) { SetAt(d, e); }
	}

	public partial class KeyValueMap<TKey, TValue>
	{
		public TValue J(TKey a) { return Get(a); }
		public TValue x(TKey a, TValue d) { return Put(a, d); }
		public int f() { return GetCount(); }
		public TValue k(TKey a) { return Extract(a); }
		public TValue GetValue(TKey a) { return Get(a); }
		public int Size() { return GetCount(); }
		public DictionaryEnumerator R() { return GetCursor(); }
		public DictionaryEnumerator KeyIterator() { return GetCursor(); }
		public DictionaryEnumerator GetKeyEnumerator() { return GetCursor(); }
		public System.Collections.Generic.ICollection<TKey> b() { return GetKeyList(); }
		public System.Collections.Generic.ICollection<TKey> i() { return GetKeyList(); }
		public System.Collections.Generic.ICollection<TValue> GetValues() { return GetValueList(); }
	}

	internal partial class ObjectList
	{
		public int f() { return GetCount(); }
		public object f(int a) { return GetAt(a); }
		public void D(int a) { Resize(a); }
		public void b(System.Collections.ICollection a) { AppendAll(a); }
		public void w(object a, int d) { SetItem(a, d); }
		public void S(int a, object d) { SetAt(a, d); }
		public object h(int a) { return GetAt(a); }
		public void x(object a) { Append(a); }
		public void Y(object a, int d) { InsertItem(a, d); }
		public DictionaryEnumerator C() { return GetCursor(); }
		public int Size() { return GetCount(); }
	}

	internal sealed partial class ObjectStack
	{
		public int Xtt() { return GetCount(); }
		public object Xty() { return Pop(); }
		public void h(object a) { Push(a); }
	}

	internal partial class StringSlicer
	{
		public static string T(string a, int d) { return TailOf(a, d); }
		public static string T(string a, int d, int e) { return Range(a, d, e); }
		public static string Substring(string a, int d, int e) { return Range(a, d, e); }
		public static string Substring(string a, int d) { return TailOf(a, d); }
		public static string i(TextBuffer a, int d, int e) { return SliceText(a, d, e); }
		public static string SliceBuffer(TextBuffer a, int d, int e) { return SliceText(a, d, e); }
		public static byte[] b(string a) { return GetBytes2(a); }
		public static byte[] b(string a, string d) { return GetBytesWithCharset(a, d); }
		public static System.Text.Encoding f() { return GetDefaultEncoding(); }
		public static bool AreEqual(string a, string d) { return a == null ? d == null : a.Equals(d); }
		public static bool Matches(string a, string d) { return EqualsIgnoreCase(a, d); }
		public static bool o(string a, string d) { return EqualsIgnoreCase(a, d); }
		public static string Slice(string a, int d, int e) { return Range(a, d, e); }
		public static string Slice(string a, int d) { return TailOf(a, d); }
		public static string[] C(string a, string d) { return Split(a, d); }
	}

	public partial class TextBuffer
	{
		public char Y(int index) { return CharAt(index); }
		public char GetChar(int index) { return CharAt(index); }
		public char CodeAt(int index) { return CharAt(index); }
	}

	// T is the lists' type parameter, so the members named T are extensions.
	internal static partial class ListExtensions
	{
		public static U T<U>(this ItemList<U> a, int d) { return a.TakeAt(d); }
		/// <summary>The items as an array of the type (ColumnMap's columns).</summary>
		public static U[] T<U>(this ItemList2<U> a, System.Type d) { return a.ToArray(d); }
		public static U[] T<U>(this ItemList2<U> a) { return a.ToArray(); }
	}
}
