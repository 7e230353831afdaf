namespace DataAccess
{
	internal abstract partial class ValueList
	{
		// ReplaceChild "inserts the new node at the index of the removed one", OrderByClause moves an item to the front: ItemList2.Insert(index, item).
		public void l(int index, IRowItem item) => Insert(index, item);
	}
}
