namespace DataAccess
{
	/// <summary>The count and the item at an index under the names of the item code's loops (MirorelItemView).</summary>
	internal partial class ObjectList2
	{
		public int C() { return GetCount(); }
		public object R(int index) { return GetAt(index); }
		public int Size() { return GetCount(); }
		public object Get(int index) { return GetAt(index); }
	}
}
