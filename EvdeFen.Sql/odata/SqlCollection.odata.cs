namespace EvdeFen.Sql
{
	public partial class SqlCollection<T>
	{
		/// <summary>Puts item at index in place of the one there.</summary>
		public void Set(int index, T item)
		{
			this[index] = item;
		}
	}
}
