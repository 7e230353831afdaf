/*
 * Builds a change-tracking query that returns each change together with the selected columns and a
 * _cdatasync_deleted flag, which is 1 for a 'D' operation and 0 otherwise.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class DeletedFlagChangeProvider : ChangeTrackingBase
	{

		public DeletedFlagChangeProvider(RealDbDataAccessBase dataAccess) : base(dataAccess)
		{
		}

		protected internal override string BuildChangeQuery(ChangeTrackingBase.TableVersionInfo info, ColumnInfo[] columns)
		{
			TextBuilder joinCondition = new TextBuilder();
			TextBuilder sql = new TextBuilder();
			sql.oS("SELECT [B].[SYS_CHANGE_VERSION] AS ").oS("version").oS(", ");
			sql.oS("CAST ((CASE [B].[SYS_CHANGE_OPERATION] WHEN 'D' THEN 1 ELSE 0 END) AS BIT) AS ").oS("_cdatasync_deleted").oS(", ");
			for (int i = 0; i < columns.Length; i++)
			{
				// Key values come from the change row [B], so deleted rows, which find no [A] row
				// in the left join, keep their keys. Non-key values come from [A] and are null for
				// those rows.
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
			sql.n(sql.P() - 2);
			sql.oS(" FROM CHANGETABLE(CHANGES ");
			sql.oS(info.TableName).oS(", ").oS(info.MinValidVersion).oS(") AS [B]");
			sql.oS(" LEFT OUTER JOIN ").oS(info.TableName).oS(" AS [A]");
			sql.oS(" ON ").oS(joinCondition);
			return sql.ToString();
		}
	}
}
