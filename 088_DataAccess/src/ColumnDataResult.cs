namespace DataAccess
{
	/// <summary>
	/// The result of a cache write (the back-ends' MapRow and the row writers' batches), like 087's readable twin
	/// ValidationResult: the rows written (l, AffectedRows) and the last error (s, Error); Y adds another result's
	/// rows and takes its error when it has one, as ValidationResult.MergeFrom at the same calls.
	/// </summary>
	internal class ColumnDataResult
	{
		public int l;
		public System.Exception s;

		public int AffectedRows { get { return l; } set { l = value; } }
		public System.Exception Error { get { return s; } set { s = value; } }

		public void Y(ColumnDataResult other)
		{
			this.l += other.l;
			if (other.s != null)
			{
				this.s = other.s;
			}
		}
	}
}
