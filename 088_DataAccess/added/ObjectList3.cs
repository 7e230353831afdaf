// ObjectList3 is ObjectList2: the same list of objects read by index (MimeEntity keeps its headers as an ObjectList2 that
// MultipartMessage reads as an ObjectList3; OptionPair.ParseParameters gives an ObjectList3 that MimeEntity reads as an ObjectList2).
global using ObjectList3 = DataAccess.ObjectList2;

namespace DataAccess
{
	/// <summary>
	/// A growable list of objects (headers, nodes, parts, algorithm names ...), read by index.
	/// V sets the item at an index; re removes an item.
	/// </summary>
	internal partial class ObjectList2
	{
		public ObjectList2(System.Collections.ICollection a) : base(a) { }

		public void V(object a, int b) { this[b] = a; }

		public void re(object a) { Remove(a); }
		public void f(int a) { RemoveAt(a); }
		/// <summary>Whether the list is empty.</summary>
		public bool i() { return Count == 0; }
		public object GetItem(int a) { return this[a]; }
		public object q(int a) { return this[a]; }
		public void RemoveItem(int a) { RemoveAt(a); }
		public void SetAt(object a, int b) { this[b] = a; }
		public void yd(object a, int b) { Insert(b, a); }
	}
}

namespace DataAccess
{
	/// <summary>List helpers: f() (GetLast, Last) is the last item of a list.</summary>
	internal static class CollectionHelper
	{
		public static object f(System.Collections.IList a) { return a[a.Count - 1]; }
		public static object GetLast(System.Collections.IList a) { return f(a); }
		public static object Last(System.Collections.IList a) { return f(a); }
	}
}
