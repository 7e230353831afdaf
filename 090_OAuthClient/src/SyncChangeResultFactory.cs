/*
 * Reads SQL Server change tracking for one table and returns its rows in the shape the sync
 * expects. BuildTrackingQuery produces a single SELECT that joins CHANGETABLE output to the live
 * table. ExecuteSelect wraps every result from the base class in a CdcResultSet that receives the
 * two flags given to the constructor.
 */
using System.Data.Common;
using System.Data.SqlTypes;
using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// Queries the SQL Server change tracking table.
	/// </summary>
	internal sealed class SyncChangeResultFactory : ChangeTrackingBase, ISyncHandler
	{
		private bool showUpdateOperation;
		private bool showVersion;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="conn">Connection</param>
		/// <param name="showUpdateOperation">Whether to show the UPDATE operation</param>
		/// <param name="showVersion">Whether to show the CDC version</param>
		public SyncChangeResultFactory(DataAccessBase conn, bool showUpdateOperation, bool showVersion) : base(conn)
		{
			this.showUpdateOperation = showUpdateOperation;
			this.showVersion = showVersion;
		}

		public override EvdeFen.Sql.IResultSet ExecuteSelect(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.QueryParameterCollection paraColl)
		{
			return new CdcResultSet(base.ExecuteSelect(statement, paraColl), showUpdateOperation, showVersion);
		}

		protected internal override string BuildTrackingQuery(ChangeTrackingBase.TrackingTableInfo ci, EvdeFen.Sql.ColumnInfo[] cols)
		{
			var joinedCondition = new TextBuilder2();

			var cdcFieldsString = new TextBuilder2();
			// Key columns are read from the change row [B], so they still appear for deleted rows.
			// Other columns come from the live table [A] through a LEFT OUTER JOIN and are NULL
			// when the row no longer exists. Example: id as key and name as the other column give
			// [B].[id], [A].[name] and ON [A].[id] = [B].[id].
			cdcFieldsString.nwd("SELECT [B].[SYS_CHANGE_VERSION] AS ").nwd("_cdatasync_checkcolumn").nwd(", ");
			for (int c = 0; c < cols.Length; c++)
			{
				if (cols[c].GetIsKey())
				{
					cdcFieldsString.nwd("[B].[").nwd(cols[c].GetColumnName()).nwd("], ");
					if (joinedCondition.t() > 0)
					{
						joinedCondition.nwd(" AND ");
					}
					joinedCondition.nwd("[A].[").nwd(cols[c].GetColumnName());
					joinedCondition.nwd("] = [B].[").nwd(cols[c].GetColumnName()).nwd("]");
				}
				else
				{
					cdcFieldsString.nwd("[A].[").nwd(cols[c].GetColumnName()).nwd("], ");
				}
			}
			cdcFieldsString.nwd("CAST ((CASE [B].[SYS_CHANGE_OPERATION] WHEN 'D' THEN 0 ELSE 1 END) AS BIT) AS ").nwd("_cdatasync_active").nwd(", ");
			// The raw operation column is added when either flag is set.
			if (showUpdateOperation || showVersion)
			{
				cdcFieldsString.nwd("[B].[SYS_CHANGE_OPERATION] AS ").nwd("_cdatasync_operation").nwd(", ");
			}
			cdcFieldsString.nwd("TODATETIMEOFFSET([B].[commit_time], 0) AS ").nwd("_cdatasync_start");

			cdcFieldsString.nwd(" FROM (SELECT * FROM CHANGETABLE(CHANGES ");
			cdcFieldsString.nwd(ci.qualifiedName).nwd(", ").nwd((object)ci.minValidVersion).nwd(") AS [C] JOIN ");
			// Commit rows are numbered within each commit_ts, highest xdes_id first, and only
			// RowNum 1 is kept, so each change version joins to one commit time.
			cdcFieldsString.nwd("(SELECT commit_ts, xdes_id, commit_time, ROW_NUMBER() OVER (PARTITION BY commit_ts ORDER BY xdes_id DESC) AS RowNum FROM sys.dm_tran_commit_table) AS [D]");
			cdcFieldsString.nwd("ON [C].[SYS_CHANGE_VERSION] = [D].[commit_ts] WHERE [D].RowNum = 1) AS [B]");

			cdcFieldsString.nwd(" LEFT OUTER JOIN ").nwd(ci.qualifiedName).nwd(" AS [A]");
			cdcFieldsString.nwd(" ON ").nwd(joinedCondition);

			return cdcFieldsString.ToString();
		}
	}
}
