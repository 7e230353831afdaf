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
	}
}
