/*
 * Supplies two query builders and two result-set wrappers for the LogMiner change reader.
 * PlainLogMinerSource and SyncLogMinerSource each turn a table, its requested columns and its
 * primary keys into one SELECT that mines V$LOGMNR_CONTENTS and keeps, per primary key value, only
 * the latest change after the bound SCN; they differ in the extra columns produced. TypedResultSet
 * wraps the raw rows, prefers the table's own column info for result columns that pair with a
 * table column, and converts each value by data type. SyncColumnResultSet wraps a TypedResultSet
 * and adds the active, start and end columns to its metadata.
 */
using System;
using System.Data;
using System.Text;

using EvdeFen.Sql;


namespace SqlFunctions
{
	internal class PlainLogMinerSource : LogMinerSourceBase
	{
		public PlainLogMinerSource(RealDbDataAccessBase c)
			: base(c)
		{
		}

		/// <summary>
		/// Produces SCN, a _cdatasync_deleted flag and the requested columns. subQuery1 yields
		/// every DML row of the table after the bound SCN, with its values; subQuery2 numbers each
		/// key's rows by SCN and SEQUENCE# descending and keeps number 1; the RIGHT JOIN keeps only
		/// those latest rows. If key 7 changed at SCN 100 and 105, only the SCN 105 row is
		/// returned.
		/// </summary>
		public override string BuildCdcQuery(string strSchema, string strTable, SqlCollection<SqlColumn> sqlColumns, PrimaryKeyInfo[] pkis)
		{
			// Escaped because schema and table are written into quoted literals, both in fromSql
			// and in the MINE_VALUE paths.
			strSchema = EscapeSqlLiteral(strSchema);
			strTable = EscapeSqlLiteral(strTable);
			// The same filter text is used in both subqueries, so subQuery2 numbers the same rows
			// subQuery1 can return; its SCN > ? placeholder therefore appears once in each.
			string fromSql = " FROM V$LOGMNR_CONTENTS WHERE SEG_OWNER = '{0}' AND SEG_NAME = '{1}' AND OPERATION IN ('DELETE','INSERT','UPDATE') AND " + ScnColumnName + " > ?";

			StringBuilder sql = new StringBuilder();
			sql.Append("SELECT ").Append(ScnColumnName).Append(", ");
			sql.Append("_cdatasync_deleted").Append(", ");
			for (int i = 0; i < sqlColumns.Size(); i++)
			{
				sql.Append(sqlColumns.Get(i).GetColumnName());
				if (i != sqlColumns.Size() - 1)
				{
					sql.Append(", ");
				}
			}
			sql.Append(" FROM (");
			sql.Append("SELECT ").Append(ScnColumnName);
			// A DELETE row gets 1 in the flag; INSERT and UPDATE rows get 0.
			sql.Append(", CASE WHEN OPERATION = 'DELETE' THEN 1 ELSE 0 END AS ");
			sql.Append("_cdatasync_deleted").Append(", ");
			sql.Append("SEQUENCE#, ");
			for (int i = 0; i < sqlColumns.Size(); i++)
			{
				// Deleted rows take values from UNDO_VALUE, which holds the row as it was before
				// the change, and other rows take them from REDO_VALUE, the new values; each value
				// is addressed as SCHEMA.TABLE.COLUMN.
				sql.Append("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
				sql.Append("'").Append(strSchema).Append(".").Append(strTable).Append(".").Append(sqlColumns.Get(i).GetColumnName()).Append("') ");
				sql.Append("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
				sql.Append("'").Append(strSchema).Append(".").Append(strTable).Append(".").Append(sqlColumns.Get(i).GetColumnName()).Append("') ");
				sql.Append("END AS ").Append(sqlColumns.Get(i).GetColumnName());
				if (i != sqlColumns.Size() - 1)
				{
					sql.Append(", ");
				}
			}
			sql.Append(StringUtil2.QG(fromSql, new string[] { strSchema, strTable }));
			sql.Append(") subQuery1 RIGHT JOIN (");

			// To get the last values for each pk, we must group by pk and get the first Values
			// If we don't order by SEQUENCE#, we don't get the neccessary last record
			// for subQuery2
			sql.Append("SELECT ").Append(ScnColumnName).Append(" AS LAST_SCN, SEQUENCE# AS LAST_SEQUENCE FROM (");
			sql.Append("SELECT ").Append(ScnColumnName).Append(", SEQUENCE#, ");
			sql.Append("ROW_NUMBER() OVER(PARTITION BY ");
			// The window is partitioned by all primary key columns, so each key value gets its own
			// numbering.
			for (int i = 0; i < pkis.Length; i++)
			{
				sql.Append(pkis[i].GetColumnName());
				if (i != pkis.Length - 1)
				{
					sql.Append(",");
				}
			}
			// Ordering by SCN and then SEQUENCE#, both descending, gives number 1 to the last
			// change; SEQUENCE# separates rows that share an SCN.
			sql.Append(" ORDER BY ").Append(ScnColumnName).Append(" desc, SEQUENCE# desc) AS _INDEX FROM (");
			sql.Append("SELECT ").Append(ScnColumnName).Append(", SEQUENCE#, ");
			for (int i = 0; i < pkis.Length; i++)
			{
				sql.Append("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
				sql.Append("'").Append(strSchema).Append(".").Append(strTable).Append(".").Append(pkis[i].GetColumnName()).Append("') ");
				sql.Append("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
				sql.Append("'").Append(strSchema).Append(".").Append(strTable).Append(".").Append(pkis[i].GetColumnName()).Append("') ");
				sql.Append("END AS ").Append(pkis[i].GetColumnName());
				if (i != pkis.Length - 1)
				{
					sql.Append(", ");
				}
			}
			sql.Append(StringUtil2.QG(fromSql, new string[] { strSchema, strTable }));
			sql.Append(")) WHERE _INDEX = 1");
			// Joining on both SCN and SEQUENCE# ties each kept number-1 row back to its full row
			// in subQuery1.
			sql.Append(") subQuery2 ON subQuery1.").Append(ScnColumnName).Append("  = subQuery2.LAST_SCN");
			sql.Append(" AND subQuery1.SEQUENCE# = subQuery2.LAST_SEQUENCE");

			return sql.ToString();
		}
	}

	/// <summary>
	/// Same query shape as PlainLogMinerSource, but it emits _cdatasync_active and _cdatasync_start
	/// after the columns and upper-cases the MINE_VALUE paths.
	/// </summary>
	internal sealed class SyncLogMinerSource : LogMinerSourceBase
	{
		public SyncLogMinerSource(RealDbDataAccessBase c)
			: base(c)
		{
		}

		public override IResultSet CreateResultSet(IDataStatement stmt, QueryParameterCollection notification)
		{
			// The cast holds because the base CreateResultSet always returns a TypedResultSet.
			return new SyncColumnResultSet((TypedResultSet)base.CreateResultSet(stmt, notification));
		}

		public override string BuildCdcQuery(string strSchema, string strTable, SqlCollection<SqlColumn> sqlColumns, PrimaryKeyInfo[] pkis)
		{
			strSchema = EscapeSqlLiteral(strSchema);
			strTable = EscapeSqlLiteral(strTable);
			string fromSql = " FROM V$LOGMNR_CONTENTS WHERE SEG_OWNER = '{0}' AND SEG_NAME = '{1}' AND OPERATION IN ('DELETE','INSERT','UPDATE') AND " + ScnColumnName + " > ?";

			StringBuilder sql = new StringBuilder();
			sql.Append("SELECT ").Append(ScnColumnName).Append(", ");
			for (int i = 0; i < sqlColumns.Size(); i++)
			{
				sql.Append(sqlColumns.Get(i).GetColumnName());
				if (i != sqlColumns.Size() - 1)
				{
					sql.Append(", ");
				}
			}
			// The two extra columns come last, matching the positions
			// SyncColumnResultSet.GetMetadata assigns them: with columns A and B the order is SCN,
			// A, B, _cdatasync_active, _cdatasync_start.
			sql.Append(" ,").Append("_cdatasync_active").Append(", ");
			sql.Append("_cdatasync_start");
			sql.Append(" FROM (");
			sql.Append("SELECT ").Append(ScnColumnName);
			// Inverse of the plain flag: 0 for DELETE, 1 for INSERT and UPDATE.
			sql.Append(", CASE WHEN OPERATION = 'DELETE' THEN 0 ELSE 1 END AS ");
			sql.Append("_cdatasync_active").Append(", ");
			sql.Append("SEQUENCE#, ");
			// The commit time is written as ISO-style text and read back as a UTC timestamp with
			// time zone.
			sql.Append("TO_UTC_TIMESTAMP_TZ(TO_CHAR(COMMIT_TIMESTAMP,'yyyy-mm-dd\"T\"HH24:MI:SS')) AS _cdatasync_start").Append(", ");
			for (int i = 0; i < sqlColumns.Size(); i++)
			{
				sql.Append("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
				// Only the path inside MINE_VALUE is upper-cased; the alias after END AS keeps the
				// requested case.
				sql.Append("'").Append(strSchema.ToUpper()).Append(".").Append(strTable.ToUpper()).Append(".").Append(sqlColumns.Get(i).GetColumnName().ToUpper()).Append("') ");
				sql.Append("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
				sql.Append("'").Append(strSchema.ToUpper()).Append(".").Append(strTable.ToUpper()).Append(".").Append(sqlColumns.Get(i).GetColumnName().ToUpper()).Append("') ");
				sql.Append("END AS ").Append(sqlColumns.Get(i).GetColumnName());
				if (i != sqlColumns.Size() - 1)
				{
					sql.Append(", ");
				}
			}
			sql.Append(StringUtil2.QG(fromSql, new string[] { strSchema, strTable }));
			sql.Append(") subQuery1 RIGHT JOIN (");

			// To get the last values for each pk, we must group by pk and get the first Values
			// If we don't order by SEQUENCE#, we don't get the neccessary last record
			// for subQuery2
			sql.Append("SELECT ").Append(ScnColumnName).Append(" AS LAST_SCN, SEQUENCE# AS LAST_SEQUENCE FROM (");
			sql.Append("SELECT ").Append(ScnColumnName).Append(", SEQUENCE#, ");
			sql.Append("ROW_NUMBER() OVER(PARTITION BY ");
			for (int i = 0; i < pkis.Length; i++)
			{
				sql.Append(pkis[i].GetColumnName());
				if (i != pkis.Length - 1)
				{
					sql.Append(",");
				}
			}
			sql.Append(" ORDER BY ").Append(ScnColumnName).Append(" desc, SEQUENCE# desc) AS _INDEX FROM (");
			sql.Append("SELECT ").Append(ScnColumnName).Append(", SEQUENCE#, ");
			for (int i = 0; i < pkis.Length; i++)
			{
				sql.Append("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
				// Key columns are upper-cased in the MINE_VALUE paths the same way as the value
				// columns in subQuery1.
				sql.Append("'").Append(strSchema.ToUpper()).Append(".").Append(strTable.ToUpper()).Append(".").Append(pkis[i].GetColumnName().ToUpper()).Append("') ");
				sql.Append("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
				sql.Append("'").Append(strSchema.ToUpper()).Append(".").Append(strTable.ToUpper()).Append(".").Append(pkis[i].GetColumnName().ToUpper()).Append("') ");
				sql.Append("END AS ").Append(pkis[i].GetColumnName());
				if (i != pkis.Length - 1)
				{
					sql.Append(", ");
				}
			}
			sql.Append(StringUtil2.QG(fromSql, new string[] { strSchema, strTable }));
			sql.Append(")) WHERE _INDEX = 1");
			sql.Append(") subQuery2 ON subQuery1.").Append(ScnColumnName).Append("  = subQuery2.LAST_SCN");
			sql.Append(" AND subQuery1.SEQUENCE# = subQuery2.LAST_SEQUENCE");

			return sql.ToString();
		}

	}

	/// <summary>
	/// Forward-only wrapper: Previous and Absolute always return false, and GetColumnCount and
	/// GetRowsAffected return 0.
	/// </summary>
	internal sealed class TypedResultSet : IResultSet
	{
		private IResultSet stmtRs = null;
		private MetaInfo[] columnMetaInfo = null;
		/// <summary>
		/// A clone of ConnectionTypeConverter.Default, held by each result set and used by
		/// ConvertValue.
		/// </summary>
		private ConnectionTypeConverter converter = null;
		/// <summary>
		/// Used together with DefaultPrecisionSize when a column of data type 7 reports no
		/// precision.
		/// </summary>
		private static int DefaultScaleSize = 0;
		private static int DefaultPrecisionSize = 38;

		/// <summary>
		/// pkts is the table's column list. Its first entry supplies catalog, schema, table and
		/// alias for every result column, so it must not be empty, and stmtRs must not be null
		/// because its metadata is read here.
		/// </summary>
		public TypedResultSet(IResultSet stmtRs, ColumnInfo[] pkts)
		{
			this.stmtRs = stmtRs;
			converter = ConnectionTypeConverter.Default.Clone();
			ColumnInfo[] srsmd = stmtRs.GetMetadata();
			columnMetaInfo = new MetaInfo[srsmd.Length];
			for (int i = 0; i < srsmd.Length; i++)
			{
				columnMetaInfo[i] = ConvertColumnInfoToColumnMetaInfo(srsmd[i], pkts[0].GetCatalogName(), pkts[0].GetSchemaName(), pkts[0].GetTableName(), pkts[0].GetTableAlias());
				for (int j = 0; j < pkts.Length; j++)
				{
					// When StringUtil2.ch returns true for the result column name and a table
					// column name, that table column's own info replaces the entry; columns with
					// no table counterpart keep the query's metadata.
					if (StringUtil2.ch(columnMetaInfo[i].GetColumnName(), pkts[j].GetColumnName()))
					{
						columnMetaInfo[i] = ConvertColumnInfoToColumnMetaInfo(pkts[j]);
						break;
					}
				}
			}
		}

		public bool Previous()
		{
			return false;
		}

		public bool Next()
		{
			return stmtRs.Next();
		}

		public bool Absolute(int idx)
		{
			return false;
		}

		public void Close()
		{
			if (stmtRs != null)
			{
				stmtRs.Close();
			}
		}

		public ColumnInfo[] GetMetadata()
		{
			return this.columnMetaInfo;
		}

		/// <summary>
		/// Converts using the data type recorded in columnMetaInfo for that column, so paired
		/// columns follow the table's types.
		/// </summary>
		public object GetValue(int idx)
		{
			return ConvertValue(stmtRs.GetValue(idx), columnMetaInfo[idx].GetDataType());
		}

		/// <summary>
		/// The caller's type overrides the recorded one.
		/// </summary>
		public object GetValue(int idx, int type)
		{
			return ConvertValue(stmtRs.GetValue(idx), type);
		}

		public int GetColumnCount()
		{
			return 0;
		}

		public int GetRowsAffected()
		{
			return 0;
		}

		public void AddNextPageWatcher(INextPageWatcher nextPageWatcher)
		{
		}

		/// <summary>
		/// null passes through. Type 16 goes through FormatObject, each other listed type is
		/// converted from the value's string form with a final argument of 0, and any unlisted type
		/// returns the raw value.
		/// </summary>
		private object ConvertValue(object value, int dataType)
		{
			if (value == null)
			{
				return null;
			}

			switch (dataType)
			{
				case 16:
					return converter.FormatObject(value);
				case 11:
					return converter.ConvertValue(value.ToString(), 11, 0);
				case 12:
					return converter.ConvertValue(value.ToString(), 12, 0);
				case 3:
					return converter.ConvertValue(value.ToString(), 3, 0);
				case 1:
					return converter.ConvertValue(value.ToString(), 1, 0);
				case 5:
					return converter.ConvertValue(value.ToString(), 5, 0);
				case 7:
					return converter.ConvertValue(value.ToString(), 7, 0);
				case 8:
					return converter.ConvertValue(value.ToString(), 8, 0);
				case 15:
					return converter.ConvertValue(value.ToString(), 15, 0);
				case 10:
					return converter.ConvertValue(value.ToString(), 10, 0);
				case 17:
					return converter.ConvertValue(value.ToString(), 17, 0);
				case 6:
					return converter.ConvertValue(value.ToString(), 6, 0);
				case 2:
					return converter.ConvertValue(value.ToString(), 2, 0);
				default:
					return value;
			}
		}

		// ColumnInfo => Interface
		// MetaInfo => Class
		protected internal MetaInfo ConvertColumnInfoToColumnMetaInfo(ColumnInfo ci)
		{
			// Data type 7 with precision 0 or less gets the defaults: precision -1 yields size 38,
			// precision 38 and scale 0. Every other column keeps its own size, precision and
			// scale.
			bool isSetSize = true;
			if (ci.GetDataType() == 7
				&& ci.GetPrecision() <= 0)
			{
				isSetSize = false;
			}

			return new MetaInfo(ci.GetOrdinal(), ci.GetCatalogName(), ci.GetSchemaName(), ci.GetTableName(), ci.GetTableName(), ci.GetColumnName(), ci.GetColumnName(), ci.GetDataType(),
				ci.GetBinaryDataType(), isSetSize ? ci.GetColumnSize() : DefaultPrecisionSize, isSetSize ? ci.GetPrecision() : DefaultPrecisionSize, isSetSize ? ci.GetScale() : DefaultScaleSize,
				false, false, false, true, false, false, false,
				ci.GetDescription(), ci.GetReference(), InfoUtilities.GetExtraInfo(ci));
		}

		/// <summary>
		/// Unlike the single-argument form, the table identity comes from the arguments, and a
		/// column named _cdatasync_deleted is forced to data type 3 in both type fields.
		/// </summary>
		protected internal MetaInfo ConvertColumnInfoToColumnMetaInfo(ColumnInfo ci, string catalogName, string schemaName, string tableName, string tableAlias)
		{
			bool isSetSize = true;
			if (ci.GetDataType() == 7
				&& ci.GetPrecision() <= 0)
			{
				isSetSize = false;
			}
			if (StringUtil2.ch(ci.GetColumnName(), "_cdatasync_deleted"))
			{
				return new MetaInfo(ci.GetOrdinal(), catalogName, schemaName, tableName, tableAlias, ci.GetColumnName(), ci.GetColumnName(), 3,
				3, isSetSize ? ci.GetColumnSize() : DefaultPrecisionSize, isSetSize ? ci.GetPrecision() : DefaultPrecisionSize, isSetSize ? ci.GetScale() : DefaultScaleSize,
				false, false, false, true, false, false, false,
				ci.GetDescription(), ci.GetReference(), InfoUtilities.GetExtraInfo(ci));
			}

			return new MetaInfo(ci.GetOrdinal(), catalogName, schemaName, tableName, tableAlias, ci.GetColumnName(), ci.GetColumnName(), ci.GetDataType(),
				ci.GetBinaryDataType(), isSetSize ? ci.GetColumnSize() : DefaultPrecisionSize, isSetSize ? ci.GetPrecision() : DefaultPrecisionSize, isSetSize ? ci.GetScale() : DefaultScaleSize,
				false, false, false, true, false, false, false,
				ci.GetDescription(), ci.GetReference(), InfoUtilities.GetExtraInfo(ci));
		}
	}

	/// <summary>
	/// Delegates rows and values to the wrapped TypedResultSet and only reshapes the metadata.
	/// </summary>
	internal sealed class SyncColumnResultSet : IResultSet
	{
		private TypedResultSet ocrs = null;
		private MetaInfo[] ocrsmd = null;

		public SyncColumnResultSet(TypedResultSet ocrs)
		{
			this.ocrs = ocrs;
		}

		public bool Previous()
		{
			return ocrs.Previous();
		}

		public bool Next()
		{
			return ocrs.Next();
		}

		public bool Absolute(int idx)
		{
			return ocrs.Absolute(idx);
		}

		public void Close()
		{
			if (ocrs != null)
			{
				ocrs.Close();
			}
		}

		/// <summary>
		/// Built once and cached. For n wrapped columns it returns n + 1 entries. With n = 5 (SCN,
		/// A, B, active, start), indexes 0 to 2 are re-derived, 3 and 4 get fixed metadata for
		/// _cdatasync_active and _cdatasync_start, and index 5 adds _cdatasync_end.
		/// </summary>
		public ColumnInfo[] GetMetadata()
		{
			if (ocrsmd == null)
			{
				ColumnInfo[] srsmd = ocrs.GetMetadata();
				ocrsmd = new MetaInfo[srsmd.Length + 1];
				for (int i = 0; i < srsmd.Length - 2; i++)
				{
					ocrsmd[i] = ConvertColumnInfoToColumnMetaInfo(srsmd[i], srsmd[0].GetCatalogName(), srsmd[0].GetSchemaName(), srsmd[0].GetTableName(), srsmd[0].GetTableAlias());
					// The inner loop replaces the entry with the single-argument conversion of the
					// first wrapped column that StringUtil2.ch pairs with its name.
					for (int j = 0; j < srsmd.Length; j++)
					{
						if (StringUtil2.ch(ocrsmd[i].GetColumnName(), srsmd[j].GetColumnName()))
						{ 
							ocrsmd[i] = ConvertColumnInfoToColumnMetaInfo(srsmd[j]);
							break;
						}
					}
				}
				// The fixed entries use data type 3 for the active column and 6 for both time
				// columns.
				ocrsmd[srsmd.Length - 2] = new MetaInfo(srsmd.Length - 2, srsmd[0].GetCatalogName(), srsmd[0].GetSchemaName(), srsmd[0].GetTableName(), srsmd[0].GetTableAlias(), "_cdatasync_active", "_cdatasync_active", 3,
					0, 5, 0, 0, false, false, false, true, false, false, false, null, null, null);
				ocrsmd[srsmd.Length - 1] = new MetaInfo(srsmd.Length - 1, srsmd[0].GetCatalogName(), srsmd[0].GetSchemaName(), srsmd[0].GetTableName(), srsmd[0].GetTableAlias(), "_cdatasync_start", "_cdatasync_start", 6,
					0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
				ocrsmd[srsmd.Length] = new MetaInfo(srsmd.Length, srsmd[0].GetCatalogName(), srsmd[0].GetSchemaName(), srsmd[0].GetTableName(), srsmd[0].GetTableAlias(), "_cdatasync_end", "_cdatasync_end", 6,
					0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
			}
			return ocrsmd;
		}

		public object GetValue(int idx)
		{
			return ocrs.GetValue(idx);
		}

		public object GetValue(int idx, int type)
		{
			return ocrs.GetValue(idx, type);
		}

		/// <summary>
		/// One more than the wrapped count, matching the extra _cdatasync_end entry in GetMetadata.
		/// </summary>
		public int GetColumnCount()
		{
			return ocrs.GetColumnCount() + 1;
		}

		public int GetRowsAffected()
		{
			return ocrs.GetRowsAffected();
		}

		public void AddNextPageWatcher(INextPageWatcher nextPageWatcher)
		{
			ocrs.AddNextPageWatcher(nextPageWatcher);
		}

		/// <summary>
		/// Both conversion helpers reuse TypedResultSet's rules, including the data type 7 defaults
		/// and the _cdatasync_deleted override.
		/// </summary>
		private MetaInfo ConvertColumnInfoToColumnMetaInfo(ColumnInfo ci)
		{
			return ocrs.ConvertColumnInfoToColumnMetaInfo(ci);
		}

		private MetaInfo ConvertColumnInfoToColumnMetaInfo(ColumnInfo ci, string catalogName, string schemaName, string tableName, string tableAlias)
		{
			return ocrs.ConvertColumnInfoToColumnMetaInfo(ci, catalogName, schemaName, tableName, tableAlias);
		}
	}
}
