/*
 * Turns a change-tracking read into a query that joins each change row with the current table row,
 * marks deletes as inactive and adds each change's commit time. It then wraps the result so that
 * an extra end column follows the selected columns.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class ActiveWindowChangeProvider : ChangeTrackingBase, IReplicator
	{

		public ActiveWindowChangeProvider(RealDbDataAccessBase dataAccess) : base(dataAccess)
		{
		}

		public override IResultSet ExecuteChangeQuery(IDataStatement statement, QueryParameterCollection parameters)
		{
			// The wrapper appends a _cdatasync_end column after the columns this query selects,
			// and that column reads null once metadata has been fetched.
			return new SentinelResultSet(base.ExecuteChangeQuery(statement, parameters));
		}

		protected internal override string BuildChangeQuery(ChangeTrackingBase.TableVersionInfo info, ColumnInfo[] columns)
		{
			TextBuilder joinCondition = new TextBuilder();
			TextBuilder sql = new TextBuilder();
			sql.oS("SELECT [B].[SYS_CHANGE_VERSION] AS ").oS("version").oS(", ");
			for (int i = 0; i < columns.Length; i++)
			{
				// Key values come from the change row [B], so deleted rows still carry their key
				// even though their [A] side is null after the left join. Each key also adds an
				// equality to the join condition.
				if (columns[i].GetIsKey())
				{
					sql.oS("[B].[").oS(columns[i].GetColumnName()).oS("], ");
					if (joinCondition.P() > 0)
					{
						joinCondition.oS(" AND ");
					}
					joinCondition.oS("[A].[").oS(columns[i].GetColumnName());
					joinCondition.oS("] = [B].[").oS(columns[i].GetColumnName()).oS("]");
				}
				else
				{
					sql.oS("[A].[").oS(columns[i].GetColumnName()).oS("], ");
				}
			}
			// A 'D' operation gives _cdatasync_active 0 and any other operation gives 1. The
			// commit time comes from joining sys.dm_tran_commit_table on commit_ts.
			sql.oS("CAST ((CASE [B].[SYS_CHANGE_OPERATION] WHEN 'D' THEN 0 ELSE 1 END) AS BIT) AS ").oS("_cdatasync_active").oS(", ");
			sql.oS("TODATETIMEOFFSET([B].[commit_time], 0) AS ").oS("_cdatasync_start");
			sql.oS(" FROM (SELECT * FROM CHANGETABLE(CHANGES ");
			sql.oS(info.TableName).oS(", ").oS(info.MinValidVersion).oS(") AS [C] JOIN sys.dm_tran_commit_table AS [D] ON [C].[SYS_CHANGE_VERSION] = [D].[commit_ts]) AS [B]");
			sql.oS(" LEFT OUTER JOIN ").oS(info.TableName).oS(" AS [A]");
			sql.oS(" ON ").oS(joinCondition);
			return sql.ToString();
		}
	}
}
