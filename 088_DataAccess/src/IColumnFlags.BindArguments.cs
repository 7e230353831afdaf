namespace DataAccess
{
	internal partial interface IColumnFlags
	{
		void BindArguments(IRowList row, int index, bool flag);
		bool UsesSumAccumulator();
		// FunctionColumn.BindArguments under the name JoinCursorBase calls: the aggregate's state is read from the group's row
		void N(ColumnItem group, int index, bool flag) => BindArguments(group, index, flag);
		// FunctionColumn.UsesSumAccumulator: the numeric sums (and the statistics on them) are the aggregates whose value is finished at the end
		bool Xt() => UsesSumAccumulator();
	}

	internal partial interface ColumnKey
	{
		// RowCursor.Advance: the first sub-key with true, the next with false, then null
		ColumnKey XG(bool restart) => Advance(restart);
	}
}
