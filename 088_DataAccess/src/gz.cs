namespace DataAccess
{
	/// <summary>
	/// A constant's column, which takes the table of the join that reads it: JoinCursorBase.BindTables gives the
	/// root of each select item that is a gz its table by yc, where 087's twin JoinCursor.BindTableColumns calls
	/// ValueColumnNode.SetTable at the same step; AliasedColumn, its one implementer, keeps that table by SetTable2.
	/// </summary>
	internal interface gz
	{
		void SetTable2(EvdeFen.Sql.SqlTable table);

		void yc(EvdeFen.Sql.SqlTable table) { SetTable2(table); }
	}
}
