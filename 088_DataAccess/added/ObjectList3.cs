namespace DataAccess
{
	/// <summary>
	/// A growable list of objects (headers, nodes, parts, algorithm names ...), read by index.
	/// V sets the item at an index; re removes an item.
	/// </summary>
	internal partial class ObjectList3 : System.Collections.ArrayList
	{
		public ObjectList3() { }

		public ObjectList3(System.Collections.ICollection a) : base(a) { }

		public void V(object a, int b) { this[b] = a; }

		public void re(object a) { Remove(a); }
		public void f(int a) { RemoveAt(a); }
		/// <summary>Whether the list is empty.</summary>
		public bool i() { return Count == 0; }
		public int GetCount() { return Count; }
		public object Get(int a) { return this[a]; }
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
