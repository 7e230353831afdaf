namespace EvdeFen.Sql
{
	public abstract partial class SqlQueryStatement
	{
		private bool fromLast;

		/// <summary>Whether the query reads FROM LAST, the rows last written through the connection (the drivers answer
		/// it from those rows, or clear it to read the table itself); the engine's parser reads no FROM LAST.</summary>
		public bool GetFromLast()
		{
			return fromLast;
		}

		public void SetFromLast(bool fromLast)
		{
			this.fromLast = fromLast;
		}
	}
}
