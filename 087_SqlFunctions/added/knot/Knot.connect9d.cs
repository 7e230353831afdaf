namespace SqlFunctions
{
	internal partial interface IRow
	{
		/// <summary>The row's number, as ROW_NUMBER() reads it (RowNumberColumn): the sequence that the join cursor gives each
		/// row it makes with SetMaximum (rowSequence + 1, index + 1), read back by GetMaximum.</summary>
		int GetRowNumber() { return this.GetMaximum(); }
	}
}
