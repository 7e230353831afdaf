/*
 * For the table named by the context's "tablename", writes one row per column whose
 * other:isnavigation value passes StringUtil.Tx with default false. Each row carries the column's
 * other:internalcolumnname and other:navgationreftable; every other column is skipped.
 */
namespace ODataProvider
{
	internal class NavigationColumnsWriter : ODataRequestBuilder, CommandBase
	{
		public string GetDescription()
		{
			return "";
		}

		void CommandBase.Execute(IStreamContext context) { WriteMetadata(context); }
		public void WriteMetadata(IStreamContext context)
		{
			Initialize(context);
			WriteNavigationColumns(context);
		}

		public void WriteNavigationColumns(IStreamContext context)
		{
			EvdeFen.Sql.ColumnInfo[] columns = HashUtil.o(Connection, context.pp("tablename"));
			for (int i = 0; i < columns.Length; ++i)
			{
				if (StringUtil.Tx(columns[i].GetExtraInfo("other:isnavigation"), false))
				{
					context.hz("name", columns[i].GetExtraInfo("other:internalcolumnname"));
					context.hz("associatedtable", columns[i].GetExtraInfo("other:navgationreftable"));
					context.pY();
				}
			}
		}
	}
}
