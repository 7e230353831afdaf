/*
 * Builds a flashback version query over the same SCN window and row filter as the active-rows
 * variant. Instead of an active flag, it exposes a _cdatasync_deleted flag (1 for a delete
 * version, 0 otherwise) ahead of the requested columns. There is no ExecuteReader override, so
 * rows come back in the base ColumnMappedResultSet, which gives the deleted flag type code 3.
 */
using System.Text;
using EvdeFen.Sql;

namespace DataAccess {
	using ColumnInfo = EvdeFen.Sql.ColumnInfo;
	using IResultSet = EvdeFen.Sql.IResultSet;

	internal sealed class DeletedRowsFlashback: FlashbackProviderBase {

		public DeletedRowsFlashback(RealDbDataAccess dataAccess)
			: base(dataAccess) {
		}

		protected internal override string BuildSelectQuery(FlashbackProviderBase.TableVersionInfo oldVersion, ColumnInfo[] infoCols) {
			StringBuilder sb = new StringBuilder();
			//This query is used to populate the
			//version and
			//deleted
			//metadata columns as well as the columns in the column entries
			sb.Append("SELECT versions_startscn AS \"").Append("version").Append('"').Append(", ");
			// This is the inverse of the active flag in the active-rows query: here 1 marks a
			// delete.
			sb.Append("CASE versions_operation when 'D' THEN 1 ELSE 0 END AS \"").Append("_cdatasync_deleted").Append('"').Append(", ");

			for (int i = 0; i < infoCols.Length; i++) {
				sb.Append('"').Append(infoCols[i].GetColumnName()).Append('"');
				if (i < infoCols.Length - 1) {
					sb.Append(", ");
				}
			}

			sb.Append(" FROM ").Append(oldVersion.TableName).Append(" VERSIONS BETWEEN SCN ");
			sb.Append(oldVersion.MinimumVersion).Append(" AND ").Append(oldVersion.CurrentVersion);
			sb.Append(" where  ((versions_endscn IS NULL AND versions_xid IS NOT NULL AND versions_operation != 'D') or ");
			sb.Append(" (versions_operation = 'D')) ");
			sb.Append(" AND versions_startscn > ").Append(oldVersion.MinimumVersion);
			return sb.ToString();
		}
	}
}
