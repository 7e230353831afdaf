namespace SqlFunctions
{
	public partial class ItemList<T>
	{
		public void f(int index, T item) { this.InsertAt(index, item); }
	}
}
