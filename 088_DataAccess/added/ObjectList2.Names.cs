namespace DataAccess
{
	/// <summary>The count and the item at an index under the names of the item code's loops (MirorelItemView).</summary>
	internal partial class ObjectList2
	{
		public int C() { return Count; }
		public object R(int index) { return this[index]; }
		public int Size() { return Count; }
		public object Get(int index) { return this[index]; }
	}
}
