namespace EvdeFen.Sql
{
	public partial class SqlCollection<T>
	{
		/// <summary>The item put at the index, the ones after it moving up (the planners put a column first or in the place of another).</summary>
		public void Add(int index, T item)
		{
			Insert(index, item);
		}
	}
}
