namespace DataAccess
{
	/// <summary>
	/// A row that stands as one value of a join's match: ResultSetRowSource's row of NULLs, a RowContext (its only
	/// implementer), built by Xr one value at a time and returned as the row's value; JoinCursorBase reads a row-set item's
	/// value that is a RowSource as Unknown. 087's twin is MatchValue (AddItem), implemented by RowValueRef.
	/// </summary>
	internal interface RowSource : IRowItem
	{
		void Xr(IRowItem value);
	}

	/// <summary>
	/// A source of rows that takes part in a join: ResultSetRowSource; JoinCursorBase asks it of an item. 087's twin
	/// JoinPredicate (ResultSetSource, asked so by JoinCursor) holds no member either.
	/// </summary>
	internal interface IRowSet
	{
	}

	internal partial class RowValue
	{
		/// <summary>A value added to the row: ResultSetRowSource builds its rows with Xr where JoinCursorBase adds a
		/// row's values with InsertRow; 087's twin RowValue adds them by TypeList.AddItem, which InsertRow is.</summary>
		public void Xr(IRowItem value)
		{
			InsertRow(value);
		}
	}

	/// <summary>
	/// RowCursor, ColumnKey's one implementer, is a ValueList (an IValueSink), and ExpressionMap keys a
	/// ComparableDictionary (TKey : IValueSink) by ColumnKey, comparing its keys by CompareRows.
	/// </summary>
	internal partial interface ColumnKey : IValueSink
	{
	}
}
