/*
 * Builds a change-tracking query for one tracked table and wraps every result set read through
 * this runner in a CdcResultSet. The two constructor flags serve both steps: either one adds the
 * raw operation column to the query text, and both are passed on to the result-set wrapper. Rows
 * come from CHANGETABLE(CHANGES) joined to commit times, then left-joined to the live table on the
 * key columns.
 */
using EvdeFen.Sql;

#pragma warning disable 0168

namespace DataAccess
{
	internal sealed class ChangeTrackingAccess : ChangeTrackingReplicatorBase, IDbCommandRunner
	{
		private bool includeOperation;
		private bool includeHistory;

		public ChangeTrackingAccess(RealDbDataAccess paramDataAccess, bool paramBoolean1, bool paramBoolean2) : base(paramDataAccess)
		{
			this.includeOperation = paramBoolean1;
			this.includeHistory = paramBoolean2;
		}

		public override IResultSet ExecuteReader(IDataStatement paramIDataStatement, QueryParameterCollection paramQueryParameterCollection)
		{
			// The base runner executes the statement; the rows it returns are then exposed through
			// the wrapper with the same two flags.
			IResultSet localIResultSet = base.ExecuteReader(paramIDataStatement, paramQueryParameterCollection);

			return new CdcResultSet(localIResultSet, this.includeOperation, this.includeHistory);
		}

		protected internal override string BuildChangeTrackingQuery(ChangeTrackingReplicatorBase.TrackedTable paramTrackedTable, EvdeFen.Sql.ColumnInfo[] paramArrayOfColumnInfo)
		{
			TextBuffer localTextBuffer1 = new TextBuffer();
			TextBuffer localTextBuffer2 = new TextBuffer();

			localTextBuffer2.Append("SELECT [B].[SYS_CHANGE_VERSION] AS ");
			localTextBuffer2.Append("version");
			localTextBuffer2.Append(", ");
			// Key columns come from the change side [B], so a deleted row, which has no match in
			// [A], still carries its key; other columns come from [A] and are null for such rows.
			// Example: Id as key plus Name give [B].[Id], [A].[Name] and the join [A].[Id] =
			// [B].[Id].
			for (int i = 0; i < paramArrayOfColumnInfo.Length; i++)
			{
				if (paramArrayOfColumnInfo[i].GetIsKey())
				{
					localTextBuffer2.Append("[B].[");
					localTextBuffer2.Append(paramArrayOfColumnInfo[i].GetColumnName());
					localTextBuffer2.Append("], ");
					// The separator goes only between conditions, so two keys give [A].[K1] =
					// [B].[K1] AND [A].[K2] = [B].[K2].
					if (localTextBuffer1.GetLength() > 0)
					{
						localTextBuffer1.Append(" AND ");
					}
					localTextBuffer1.Append("[A].[");
					localTextBuffer1.Append(paramArrayOfColumnInfo[i].GetColumnName());
					localTextBuffer1.Append("] = [B].[");
					localTextBuffer1.Append(paramArrayOfColumnInfo[i].GetColumnName());
					localTextBuffer1.Append("]");
				}
				else
				{
					localTextBuffer2.Append("[A].[");
					localTextBuffer2.Append(paramArrayOfColumnInfo[i].GetColumnName());
					localTextBuffer2.Append("], ");
				}
			}
			// A delete maps to 0 and any other operation maps to 1.
			localTextBuffer2.Append("CAST ((CASE [B].[SYS_CHANGE_OPERATION] WHEN 'D' THEN 0 ELSE 1 END) AS BIT) AS ");
			localTextBuffer2.Append("_cdatasync_active");
			localTextBuffer2.Append(", ");
			if ((this.includeOperation) || (this.includeHistory))
			{
				localTextBuffer2.Append("[B].[SYS_CHANGE_OPERATION] AS ");
				localTextBuffer2.Append("_cdatasync_operation");
				localTextBuffer2.Append(", ");
			}
			localTextBuffer2.Append("TODATETIMEOFFSET([B].[commit_time], 0) AS ");
			localTextBuffer2.Append("_cdatasync_start");
			localTextBuffer2.Append(" FROM (SELECT * FROM CHANGETABLE(CHANGES ");
			localTextBuffer2.Append(paramTrackedTable.Key);
			localTextBuffer2.Append(", ");
			localTextBuffer2.Append(paramTrackedTable.MinVersion);
			localTextBuffer2.Append(") AS [C] JOIN sys.dm_tran_commit_table AS [D] ON [C].[SYS_CHANGE_VERSION] = [D].[commit_ts]) AS [B]");
			localTextBuffer2.Append(" LEFT OUTER JOIN ");
			localTextBuffer2.Append(paramTrackedTable.Key);
			localTextBuffer2.Append(" AS [A]");
			localTextBuffer2.Append(" ON ");
			localTextBuffer2.Append(localTextBuffer1);
			return localTextBuffer2.ToString();
		}
	}
}
