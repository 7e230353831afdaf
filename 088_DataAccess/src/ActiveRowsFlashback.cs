/*
 * Builds a flashback version query that returns one row per changed record in the table's SCN
 * window. Each row carries its start SCN aliased "version", the requested columns, an active flag
 * (0 for a delete, 1 otherwise), optionally the raw operation, and a GMT-tagged start time. The
 * base class runs the query and wraps the rows in a ColumnMappedResultSet; ExecuteReader then
 * wraps that in a SyncResultSet. SyncResultSet finds the extra columns by alias, so the alias
 * strings here must match the names it looks for.
 */
using System.Text;

namespace DataAccess {
	using ColumnInfo = EvdeFen.Sql.ColumnInfo;
	using IDataStatement = EvdeFen.Sql.IDataStatement;
	using IResultSet = EvdeFen.Sql.IResultSet;
	using QueryParameterCollection = EvdeFen.Sql.QueryParameterCollection;

	/// <summary>
	/// Flashback query strategy optimized for the use case of retrieving inserts, updates, and deletes
	/// </summary>
	/// <seealso cref="FlashbackProviderBase"/>
	internal sealed class ActiveRowsFlashback: FlashbackProviderBase {

		/// <summary>
		/// Passed on to SyncResultSet; together with fullWatch it also decides whether the raw
		/// versions_operation column is selected.
		/// </summary>
		private bool wantsOperations;
		private bool fullWatch;

		public ActiveRowsFlashback(RealDbDataAccess dataAccess, bool wantOperations, bool fullWatch)
			: base(dataAccess) {
			this.wantsOperations = wantOperations;
			this.fullWatch = fullWatch;
		}

		/// <summary>
		/// The cast holds because the base ExecuteReader returns a ColumnMappedResultSet on every
		/// path that returns.
		/// </summary>
		public override IResultSet ExecuteReader(IDataStatement updateColumnEntries, QueryParameterCollection parameters) {
			return new SyncResultSet((ColumnMappedResultSet)base.ExecuteReader(updateColumnEntries, parameters), this.wantsOperations, this.fullWatch);
		}

		protected internal override string BuildSelectQuery(FlashbackProviderBase.TableVersionInfo oldVersion, ColumnInfo[] infoCols) {
			StringBuilder sb = new StringBuilder();
			sb.Append("SELECT versions_startscn AS \"").Append("version").Append('"').Append(", ");

			for (int i = 0; i < infoCols.Length; i++) {
				sb.Append('"').Append(infoCols[i].GetColumnName()).Append('"');
				if (i < infoCols.Length - 1) {
					sb.Append(", ");
				}
			}
			sb.Append(", ");

			sb.Append("CASE versions_operation when 'D' THEN 0 ELSE 1 END AS \"").Append("_cdatasync_active").Append('"').Append(", ");

			// Both the operations layout and the full-watch layout in SyncResultSet look up
			// _cdatasync_operation, so either flag adds the column.
			if (this.wantsOperations || this.fullWatch)
				sb.Append("versions_operation AS \"_cdatasync_operation\", ");

			// Reformats the version start time and tags it as GMT. The TO_CHAR mask uses HH24
			// to match the mask it is read back with.
			sb.Append("FROM_TZ(TO_TIMESTAMP(TO_CHAR(versions_starttime, 'yyyy-mm-dd\"T\"HH24:MI:SS'), 'yyyy-mm-dd\"T\"HH24:MI:SS'), 'GMT') AS \"")
			  .Append("_cdatasync_start").Append('"');

			sb.Append(" FROM ").Append(oldVersion.TableName).Append(" VERSIONS BETWEEN SCN ");
			sb.Append(oldVersion.MinimumVersion).Append(" AND ").Append(oldVersion.CurrentVersion);
			// Keeps non-delete versions that have no end SCN and a transaction id, plus every
			// delete; the last clause then drops anything at or below the lower bound. Example:
			// MinimumVersion 100 and CurrentVersion 200 return versions starting at SCN 101
			// through 200.
			sb.Append(" where  ((versions_endscn IS NULL AND versions_xid IS NOT NULL AND versions_operation != 'D') or ");
			sb.Append(" (versions_operation = 'D')) ");
			sb.Append(" AND versions_startscn > ").Append(oldVersion.MinimumVersion);

			return sb.ToString();
		}
	}
}
